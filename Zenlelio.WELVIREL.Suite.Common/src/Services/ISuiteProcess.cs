using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// A process started or found through <see cref="IProcessServiceContract"/>; wraps
    /// <see cref="Process"/> and checks the signature of the executable before it starts.
    /// </summary>
    public interface ISuiteProcess : IDisposable
    {
        #region Events

        event EventHandler Exited;

        #endregion Events
        #region Methods

        /// <summary>
        /// Checks that the executable is signed with an expected certificate.
        /// </summary>
        bool ValidateCertificate();

        void WaitForExit();

        bool WaitForExit(int milliseconds);

        Task WaitForExitAsync(CancellationToken cancellationToken = default);

        Task<bool> TryMoveMainWindowToForegroundAsync();

        void Kill();

        /// <summary>
        /// Starts the process only when its certificate was validated.
        /// </summary>
        bool StartValidated();

        /// <summary>
        /// Starts the process without a certificate check.
        /// </summary>
        bool StartUnsafe();

        #endregion Methods
        #region Properties

        bool IsValid { get; }
        int ExitCode { get; }
        bool EnableRaisingEvents { get; set; }
        bool HasExited { get; }
        DateTime StartTime { get; }
        DateTime ExitTime { get; }
        int Id { get; }
        string MachineName { get; }
        string ProcessName { get; }
        int SessionId { get; }
        ProcessStartInfo StartInfo { get; }
        StreamWriter StandardInput { get; }
        StreamReader StandardOutput { get; }
        StreamReader StandardError { get; }
        ProcessModule MainModule { get; }
        string MainWindowTitle { get; }

        #endregion Properties
    }
}
