using System;
using System.Threading.Tasks;

namespace VelvoTro.TelemetryNetCommon.Contracts
{
    /// <summary>
    /// Reads the telemetry log files written by the telemetry writers and passes them on.
    /// </summary>
    public interface ITelemetryReader
    {
        /// <summary>
        /// Starts reading; the returned task ends when the reader is stopped.
        /// </summary>
        Task RunAsync();

        /// <summary>
        /// Stops reading and waits at most the given timeout for the running task.
        /// </summary>
        Task StopAsync(TimeSpan timeout);

        /// <summary>
        /// True while the reader is running/scheduled.
        /// </summary>
        bool IsRunning { get; }
    }
}
