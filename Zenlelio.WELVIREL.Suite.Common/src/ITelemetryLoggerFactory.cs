namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Suite Logger factory to be used internally.
/// See <see cref="Microsoft.Extensions.Logging.ILoggerFactory"/>
/// </summary>
public interface ITelemetryLoggerFactory : Microsoft.Extensions.Logging.ILoggerFactory
{
    /// <summary>
    /// Hides the base CreateLogger, so calls through this interface return ITelemetryLogger.
    /// </summary>
    new ITelemetryLogger CreateLogger(string categoryName);

    /// <summary>
    /// This overload takes the hosting type instead of a category name.
    /// </summary>
    ITelemetryLogger CreateLogger(Type hostingType);
}
