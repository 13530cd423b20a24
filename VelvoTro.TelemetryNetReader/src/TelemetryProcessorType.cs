namespace VelvoTro.TelemetryNetReader
{
    /// <summary>
    /// The kinds of telemetry processors <see cref="TelemetryProcessorFactory"/> creates.
    /// </summary>
    public enum TelemetryProcessorType
    {
        /// <summary>
        /// Sends the log entries to Application Insights, with the instrumentation key configured
        /// for the application id of the file.
        /// </summary>
        ApplicationInsights
    }
}
