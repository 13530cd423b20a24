using Newtonsoft.Json.Linq;

namespace VelvoTro.TelemetryNetCommon.Contracts
{
    /// <summary>
    /// Processes the content of one telemetry log file.
    /// </summary>
    public interface ITelemetryProcessor
    {
        void Process(JObject telemetryData);
    }
}
