using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Logger whose entries go to the telemetry, created by <see cref="ITelemetryLoggerFactory"/>.
/// </summary>
public interface ITelemetryLogger : ILogger
{
}

/// <summary>
/// Telemetry logger whose category is the name of <typeparamref name="T"/>.
/// </summary>
public interface ITelemetryLogger<out T> : ITelemetryLogger, ILogger<T>
{
}
