/*
 * Wraps one TelemetryClient, with its own configuration that sends to the given instrumentation
 * key, behind ITelemetryTracker.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using VelvoTro.TelemetryNetReader.Contracts;

namespace VelvoTro.TelemetryNetReader
{
    /// <summary>
    /// Sends telemetry to the Application Insights resource of one instrumentation key; disposing
    /// it sends what is still buffered.
    /// </summary>
    internal sealed class ApplicationInsightsTelemetryTracker : ITelemetryTracker
    {
        private readonly TelemetryConfiguration _Configuration;
        private readonly TelemetryClient _Client;

        public ApplicationInsightsTelemetryTracker(string instrumentationKey)
        {
            // The key is passed in as a connection string, so each tracker sends only to its own
            // resource.
            _Configuration = new TelemetryConfiguration { ConnectionString = $"InstrumentationKey={instrumentationKey}" };
            _Client = new TelemetryClient(_Configuration);
        }

        public void TrackTrace(TraceTelemetry telemetry) => _Client.TrackTrace(telemetry);

        public void TrackException(ExceptionTelemetry telemetry) => _Client.TrackException(telemetry);

        public void Dispose()
        {
            // The flush has to come before the configuration is disposed, so that buffered items
            // are sent while the channel still exists.
            _Client.Flush();
            _Configuration.Dispose();
        }
    }
}
