using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides methods for creating loggers and logger factories suitable for export telemetry output.
/// </summary>
public interface ITelemetryLoggerFactoryServiceContract
{
    /// <summary>
    /// Creates a new logger factory configured to export log messages at or above the specified log level.
    /// </summary>
    /// <param name="minimumLogLogLevel">The minimum log level for messages to be exported. Messages with a lower log level will be ignored.</param>
    /// <returns>A telemetry logger factory that exports log messages at or above the specified minimum log level.</returns>
    Common.ITelemetryLoggerFactory ExportLoggerFactory(LogLevel minimumLogLogLevel);
}
