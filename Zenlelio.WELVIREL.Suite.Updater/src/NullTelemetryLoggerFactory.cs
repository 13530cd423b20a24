/*
 * Gives the updater a telemetry logger factory whose CreateLogger overloads all return one shared
 * logger that does nothing: Log ignores its input, IsEnabled is false for every level and
 * BeginScope returns null. AddProvider and Dispose are empty, so added providers are discarded and
 * the factory holds nothing to release.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Updater
{
    /// <summary>
    /// Telemetry logger factory of the updater: its loggers drop every entry, so the updater sends
    /// no telemetry.
    /// </summary>
    internal sealed class NullTelemetryLoggerFactory : ITelemetryLoggerFactory
    {
        #region ITelemetryLoggerFactory implementation

        public ITelemetryLogger CreateLogger(string categoryName) => NullTelemetryLogger.Instance;

        public ITelemetryLogger CreateLogger(Type hostingType) => NullTelemetryLogger.Instance;

        /// <summary>
        /// Explicit, so a caller holding only ILoggerFactory gets the same shared instance typed as
        /// ILogger.
        /// </summary>
        ILogger ILoggerFactory.CreateLogger(string categoryName) => NullTelemetryLogger.Instance;

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public void Dispose()
        {
        }

        #endregion

        #region Nested Types

        private sealed class NullTelemetryLogger : ITelemetryLogger
        {
            public static NullTelemetryLogger Instance { get; } = new();

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
            }

            public bool IsEnabled(LogLevel logLevel) => false;

            public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
        }

        #endregion
    }
}
