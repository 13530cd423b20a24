using Microsoft.Extensions.Logging;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    /// <summary>
    /// Implementation of <see cref="ISuiteProcess" /> to use the real process.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the Process class for mocking.")]
    internal sealed class SuiteProcess : ISuiteProcess
    {
        private readonly Process _Process;

        /// <summary>
        /// Occurs when [exited].
        /// </summary>
        public event EventHandler? Exited
        {
            // Handlers attach straight to the wrapped Process and fire only while
            // EnableRaisingEvents is true.
            add => _Process.Exited += value;
            remove => _Process.Exited -= value;
        }

        /// <summary>
        /// This native call ties TryMoveMainWindowToForegroundAsync to Windows.
        /// </summary>
        [DllImport("USER32.DLL")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private readonly ILogger<SuiteProcess> _Logger;
        /// <summary>
        /// The file name and arguments captured at validation time. IsValid compares them with the
        /// current StartInfo, so changing either after validation voids the result.
        /// </summary>
        private string? _FileNameBeforeValidation;
        private string? _ArgumentsBeforeValidation;
        private bool _IsValid;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuiteProcess" /> class.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        public SuiteProcess(Process process,
            ILoggerFactory loggerFactory)
        {
            ArgumentNullException.ThrowIfNull(loggerFactory);

            _Process = process ?? throw new ArgumentNullException(nameof(process));
            _Logger = new Logger<SuiteProcess>(loggerFactory);
        }

        /// <summary>
        /// Releases the resources used by this <see cref="SuiteProcess" /> instance.
        /// </summary>
        public void Dispose()
        {
            // Disposing releases the Process handle only. A started process keeps running.
            _Process.Dispose();
        }

        /// <summary>
        /// Validates the certificate.
        /// </summary>
        /// <returns><c>true</c> if the certificate is valid, else <c>false</c>.</returns>
        public bool ValidateCertificate()
        {
            var fileName = _Process.StartInfo.FileName;

            _Logger.LogInformation("Validating application {filePath}", fileName);

            try
            {
                // The snapshot is taken first, so even a failed or throwing validation records the
                // values it judged.
                _FileNameBeforeValidation = StartInfo.FileName;
                _ArgumentsBeforeValidation = StartInfo.Arguments;

                // Only these exact, case-sensitive bare names skip the signature check. A full
                // path or different casing goes through the certificate check.
                if (string.Equals(fileName, "explorer.exe", StringComparison.InvariantCulture)
                    || string.Equals(fileName, "msiexec", StringComparison.InvariantCulture))
                {
                    // we know that these applications/operating system tool are valid
                    _IsValid = true;
                    _Logger.LogInformation("Application {filePath} is known valid application", fileName);

                    return IsValid;
                }

                var cert = SignedBinaryHelpers.GetSignerCertificate(fileName);

                var chain = new System.Security.Cryptography.X509Certificates.X509Chain();

                // Revocation is not checked, so building the chain needs no network access.
                chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
                // Expired or not-yet-valid certificates in the chain do not fail the build, so
                // binaries signed with a since-expired certificate still validate.
                chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreNotTimeValid;

                // This is true only when a chain to a root trusted on this machine can be built
                // under the policy above.
                var isValid = chain.Build(cert);

                if (isValid)
                {
                    // workaround for problem with issuer and subject name escaping
                    // https://github.com/dotnet/runtime/issues/61490
                    var expectedSignatures = new[]
                        {
                        ("CN=DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1, O=\"DigiCert, Inc.\", C=US", "CN=Example Vendor Inc, OU=IQR, O=Example Vendor Inc, L=Exampleville, C=DE"),
                        ("CN=DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1, O=\"DigiCert, Inc.\", C=US", "CN=Example Vendor Inc, O=Example Vendor Inc, L=Exampleville, C=DE"),
                        ("CN=DigiCert SHA2 Assured ID Code Signing CA, OU=www.digicert.com, O=DigiCert Inc, C=US", "CN=Example Vendor Inc, OU=IQR, O=Example Vendor Inc, L=Exampleville, C=DE"),
                        ("CN=DigiCert Trusted G4 Code Signing Europe RSA4096 SHA384 2023 CA1, O=\"DigiCert, Inc.\", C=US", "CN=Example Vendor Inc, O=Example Vendor Inc, L=Exampleville, C=DE"),
                        ("CN=DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1, O=\"DigiCert, Inc.\", C=US", "CN=Example Metrology Inc, O=Example Metrology Inc, L=Exampleville, C=DE, SERIALNUMBER=HRB 000000, OID.2.5.4.15=Private Organization, OID.1.3.6.1.4.1.311.60.2.1.1=Examplecity, OID.1.3.6.1.4.1.311.60.2.1.2=Example State, OID.1.3.6.1.4.1.311.60.2.1.3=DE")
                        };

                    // A trusted chain alone would accept any publicly issued signing certificate,
                    // so the issuer and subject must also match one listed pair. They are compared
                    // as whole strings, so any difference in order, spacing or quoting rejects the
                    // file.
                    if (!expectedSignatures.Any(t => t.Item1.Equals(cert.Issuer, StringComparison.InvariantCulture) && t.Item2.Equals(cert.Subject, StringComparison.InvariantCulture)))
                    {
                        _Logger.LogWarning("Application issuer and subject validation failed for {filePath}: {issuer} {subject}", fileName, cert.Issuer, cert.Subject);
                        isValid = false;
                    }
                }

                if (!isValid)
                {
                    // ChainStatus is empty when the chain built but the name pair did not match,
                    // so in that case only the certificate line below is logged.
                    foreach (var s in chain.ChainStatus)
                    {
                        _Logger.LogWarning("Application validation failed for {filePath}: {status}", fileName, s.Status);
                    }

                    _Logger.LogWarning("Application certificate validation failed for {filePath}: {cert}", fileName, cert.ToString());
                }

                _IsValid = isValid;
                _Logger.LogInformation("Application validation result for {filePath}: {isValid}", fileName, isValid);

                return IsValid;
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                // Cryptographic and argument errors count as invalid. Any other exception type
                // propagates to the caller with _IsValid unchanged.
                _Logger.LogWarning(ex, "Application validation failed for {filePath}", fileName);
            }
            catch (ArgumentException ex)
            {
                _Logger.LogWarning(ex, "Application validation failed for {filePath}", fileName);
            }

            // Reached only from the catch blocks above.
            _IsValid = false;

            return IsValid;
        }

        /// <summary>
        /// Waits for the process to exit.
        /// </summary>
        public void WaitForExit()
        {
            _Process.WaitForExit();
        }

        /// <summary>
        /// This makes at most five attempts with a one-second delay after each failure, so it
        /// returns false after about five seconds.
        /// </summary>
        public async Task<bool> TryMoveMainWindowToForegroundAsync()
        {
            int retryCount = 0;
            while (retryCount < 5)
            {
                if (SetForegroundWindow(_Process.MainWindowHandle))
                {
                    return true;
                }

                // The continuation may resume off the calling thread, such as the UI thread.
                await Task.Delay(1000).ConfigureAwait(false);
                retryCount++;
            }
            return false;
        }

        /// <summary>
        /// Waits for the process to exit.
        /// </summary>
        /// <param name="milliseconds">The milliseconds to wait.</param>
        /// <returns><c>true</c> if the process exited, else <c>false</c>.</returns>
        public bool WaitForExit(int milliseconds)
        {
            return _Process.WaitForExit(milliseconds);
        }

        /// <summary>
        /// Asynchronously waits for the associated process to exit. 
        /// </summary>
        /// <param name="cancellationToken">A cancellation token that will propagate a notification that operations should be canceled.</param>
        /// <returns>A task that represents the asynchronous wait operation.</returns>
        public async Task WaitForExitAsync(CancellationToken cancellationToken = default)
        {
            await _Process.WaitForExitAsync(cancellationToken);
        }

        /// <summary>
        /// Kills this instance.
        /// </summary>
        public void Kill()
        {
            _Process.Kill();
        }

        /// <summary>
        /// Starts the validated.
        /// </summary>
        /// <returns><c>true</c> if the process was started, else <c>false</c>.</returns>
        public bool StartValidated()
        {
            // A cached success is reused only while the file name and arguments are unchanged
            // since validation; otherwise the file is validated again.
            if (!IsValid && !ValidateCertificate())
            {
                return false;
            }

            _Logger.LogInformation("Starting validated process {fileName} with arguments {arguments}", StartInfo.FileName, StartInfo.Arguments);
            return StartProcess();
        }

        /// <summary>
        /// Starts the unsafe.
        /// </summary>
        /// <returns><c>true</c> if the process was started, else <c>false</c>.</returns>
        public bool StartUnsafe()
        {
            // No check is done here. The validation state is logged for diagnostics only.
            _Logger.LogInformation("Starting process {fileName} with arguments {arguments} without validation check, validation state is: {isValid}", StartInfo.FileName, StartInfo.Arguments, IsValid);
            return StartProcess();
        }

        /// <summary>
        /// Start separate process.
        /// </summary>
        private bool StartProcess()
        {
            try
            {
                // This can return false without throwing when no new process is started.
                return _Process.Start();
            }
            catch (Win32Exception ex)
            {
                _Logger.LogDebug(ex, "Failed to start process {file} with arguments {args}", _Process.StartInfo.FileName, _Process.StartInfo.Arguments);

                // For the error handled here, the start is retried once through the shell. Any
                // other Win32 error just returns false.
                if (ex.NativeErrorCode == 740)
                {
                    try
                    {
                        // process requires elevated rights
                        _Process.StartInfo.Verb = "runas";
                        // The runas verb takes effect only with UseShellExecute. Both settings
                        // stay on StartInfo for later starts, while FileName and Arguments remain
                        // unchanged, so IsValid is unaffected.
                        _Process.StartInfo.UseShellExecute = true;

                        return _Process.Start();
                    }
                    catch (Win32Exception innerEx)
                    {
                        _Logger.LogDebug(innerEx, "Failed to start process {file} with arguments {args} with elevated rights", _Process.StartInfo.FileName, _Process.StartInfo.Arguments);
                    }
                }

                // Exceptions other than Win32Exception are not caught and reach the caller.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this process is valid.
        /// </summary>
        /// <value><c>true</c> if is valid; otherwise, <c>false</c>.</value>
        public bool IsValid => _IsValid && string.Equals(_FileNameBeforeValidation, _Process.StartInfo.FileName, StringComparison.InvariantCulture) && string.Equals(_ArgumentsBeforeValidation, _Process.StartInfo.Arguments, StringComparison.InvariantCulture);

        /// <summary>
        /// Gets the exit code.
        /// </summary>
        /// <value>The exit code.</value>
        public int ExitCode => _Process.ExitCode;

        /// <summary>
        /// Gets or sets a value indicating whether the exited event should be raised when the process terminates.
        /// </summary>
        /// <value>True to raise the exited event when the process terminates; false not to.The default is false.</value>
        public bool EnableRaisingEvents
        {
            get => _Process.EnableRaisingEvents;
            set => _Process.EnableRaisingEvents = value;
        }

        /// <summary>
        /// Gets a value indicating whether the process has exited.
        /// </summary>
        /// <value><c>true</c> if the process has exited; otherwise, <c>false</c>.</value>
        public bool HasExited => _Process.HasExited;

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime => _Process.StartTime;

        /// <summary>
        /// Gets the exit time.
        /// </summary>
        /// <value>The exit time.</value>
        public DateTime ExitTime => _Process.ExitTime;

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public int Id => _Process.Id;

        /// <summary>
        /// Gets the name of the machine.
        /// </summary>
        /// <value>The name of the machine.</value>
        public string MachineName => _Process.MachineName;

        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        /// <value>The name of the process.</value>
        public string ProcessName => _Process.ProcessName;

        /// <summary>
        /// Gets the session ID.
        /// </summary>
        /// <value>The session id.</value>
        public int SessionId => _Process.SessionId;

        /// <summary>
        /// Gets the start information.
        /// </summary>
        /// <value>The start information.</value>
        public ProcessStartInfo StartInfo => _Process.StartInfo;

        /// <summary>
        /// Gets the standard input stream.
        /// </summary>
        /// <value>The standard input stream.</value>
        public StreamWriter StandardInput => _Process.StandardInput;

        /// <summary>
        /// Gets the standard output stream.
        /// </summary>
        /// <value>The standard output stream.</value>
        public StreamReader StandardOutput => _Process.StandardOutput;

        /// <summary>
        /// Gets the standard error stream.
        /// </summary>
        /// <value>The standard error stream.</value>
        public StreamReader StandardError => _Process.StandardError;

        /// <summary>
        /// Gets the main module of the process.
        /// </summary>
        /// <value>The main module.</value>
        public ProcessModule? MainModule => _Process.MainModule;

        /// <summary>
        /// Gets the title of the main window.
        /// </summary>
        /// <value>The title of the main window.</value>
        public string MainWindowTitle => _Process.MainWindowTitle;
    }
}
