using System.Diagnostics.CodeAnalysis;
using VelvoTro.TelemetryNetCommon;

namespace VelvoTro.TelemetryNetReader
{
    /// <summary>
    /// Holds the directory to poll and the minimum age of unzipped log files; both values are fixed
    /// after construction.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TelemetryReaderConfiguration
    {
        public TelemetryReaderConfiguration(string telemetryLogDirectory, int minutesToWaitBeforeProcessingFile)
        {
            TelemetryLogDirectory = telemetryLogDirectory;
            MinutesToWaitBeforeProcessingFile = minutesToWaitBeforeProcessingFile;
        }

        internal static TelemetryReaderConfiguration CreateDefaultConfiguration()
        {
            // By default unzipped log files must be at least 4 minutes old before they are read.
            return new TelemetryReaderConfiguration(TelemetryDefaultSettings.GetPathValue(), 4);
        }

        /// <summary>
        /// the path, where the logged telemetry data are written
        /// </summary>
        public string TelemetryLogDirectory { get; }

        /// <summary>
        /// the minutes an unzipped log file must exist before it is processed
        /// </summary>
        public int MinutesToWaitBeforeProcessingFile { get; }
    }
}
