/*
 * Creates disposable scopes that time an operation: the start message is logged when the scope is
 * created, and the stop message with the elapsed milliseconds is logged when it is disposed, both
 * at the level the method chooses.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Timed log scopes: the start message is logged at once, and disposing the returned scope logs
    /// the stop message with the elapsed time at the same level.
    /// </summary>
    public static class LoggerExtensions
    {
        public static IDisposable LogTraceStopwatch(this ILogger logger, string startMessage, object[] startArgs, string stopMessage, object[] stopArgs)
            => new StopwatchScope(logger, LogLevel.Trace, startMessage, startArgs, stopMessage, stopArgs);

        public static IDisposable LogDebugStopwatch(this ILogger logger, string operation)
            => LogDebugStopwatch(logger, "{operation} started", [operation], "{operation} finished", [operation]);

        public static IDisposable LogDebugStopwatch(this ILogger logger, string startMessage, object[] startArgs, string stopMessage, object[] stopArgs)
            => new StopwatchScope(logger, LogLevel.Debug, startMessage, startArgs, stopMessage, stopArgs);

        public static IDisposable LogInformationStopwatch(this ILogger logger, string operation)
            => LogInformationStopwatch(logger, "{operation} started", [operation], "{operation} finished", [operation]);

        public static IDisposable LogInformationStopwatch(this ILogger logger, string startMessage, object[] startArgs, string stopMessage, object[] stopArgs)
            => new StopwatchScope(logger, LogLevel.Information, startMessage, startArgs, stopMessage, stopArgs);

        private sealed class StopwatchScope : IDisposable
        {
            private readonly ILogger _Logger;
            private readonly LogLevel _Level;
            private readonly string _StopMessage;
            // Read only when the scope ends, so a caller may fill it in while the scope runs.
            private readonly object[] _StopArgs;
            /// <summary>
            /// The stopwatch starts when the field is initialized, before the constructor body
            /// runs, so the measured time includes logging the start message.
            /// </summary>
            private readonly Stopwatch _Stopwatch = Stopwatch.StartNew();

            public StopwatchScope(ILogger logger, LogLevel level, string startMessage, object[] startArgs, string stopMessage, object[] stopArgs)
            {
                _Logger = logger;
                _Level = level;
                _StopMessage = stopMessage;
                _StopArgs = stopArgs ?? [];
                // The start message is logged right here, so the timing begins as soon as the
                // scope exists. Null argument arrays are replaced by empty ones.
                _Logger.Log(_Level, startMessage, startArgs ?? []);
            }

            public void Dispose()
            {
                _Stopwatch.Stop();
                // The elapsed time is added after the stop arguments, so it fills the appended
                // {elapsedMilliseconds} placeholder: for ["Load"] and 42 ms, the arguments are
                // ["Load", 42].
                _Logger.Log(_Level, _StopMessage + " ({elapsedMilliseconds} ms)", [.. _StopArgs, _Stopwatch.ElapsedMilliseconds]);
            }
        }
    }
}
