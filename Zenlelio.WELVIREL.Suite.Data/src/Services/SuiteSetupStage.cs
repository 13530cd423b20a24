/*
 * Hands a Suite update over to an external updater process. ExecuteAsync runs on a thread-pool
 * task and reads the updater path from settings. It passes the installer directory, the Base64
 * installation-file content, a log-file path, the elevation flag, and the current culture and log
 * level as arguments. It then starts the process and waits up to a minute for it. Every path that
 * returns ends with JobState.Error and InstallationFailed, since reaching the end means this
 * process is still running after the wait. Cancel is not supported and always throws.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

internal class SuiteSetupStage : InstallationStage<SetupStage>, IInstallationStage
{
    /// <summary>
    /// Milliseconds passed to WaitForExit: 60000 ms is one minute.
    /// </summary>
    private const int _TIMEOUT_FOR_UPDATER_WAIT = 60000;
    private readonly ISoftwareExt _Software;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IProcessServiceContract _ProcessService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ILoggerFactoryServiceContract _LoggerFactoryService;
    private double _Progress;

    public SuiteSetupStage(ISoftwareExt software, ISettingsServiceContract settingsService, IProcessServiceContract processService, IEnvironmentServiceContract environmentService, ILoggerFactoryServiceContract loggerFactoryService, ILoggerFactory loggerFactory, Func<object?> installedSoftware, Func<string?> installedVersion, StageExecution executionCondition = StageExecution.NewInstallation) : base(InstallationState.NotInstalled, loggerFactory, installedSoftware, installedVersion, executionCondition)
    {
        _Software = software ?? throw new ArgumentNullException(nameof(software));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
        _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        _LoggerFactoryService = loggerFactoryService ?? throw new ArgumentNullException(nameof(loggerFactoryService));
    }

    public async Task<JobState> ExecuteAsync()
    {
        Logger.LogInformation("Executing Suite updater for {software} {version}", InstalledSoftware, InstalledVersion);
        State = InstallationState.Installing;
        Progress = 10;
        return await Task.Run(delegate
        {
            try
            {
                // An empty or missing updater path fails before anything is launched; this return
                // skips the common ending below, so Progress stays at 10.
                if (string.IsNullOrEmpty(_SettingsService.UpdaterPath))
                {
                    Logger.LogError("Path to SuiteUpdater was not found in the registry");
                    State = InstallationState.InstallationFailed;
                    return JobState.Error;
                }
                // The installer file is matched by exact name; with no match the local path, and
                // so the directory passed to the normalizer, is null.
                string normalizedSetupPath = PathHelpers.NormalizePathOrUrl(Path.GetDirectoryName(_Software.InstallationFiles.Files.FirstOrDefault(delegate (IInstallationFileExt f)
                {
                    return f.Name.Equals(_Software.InstallationFiles.Installer, StringComparison.InvariantCulture);
                })?.LocalPath));
                // The raw content is UTF-8 encoded and then Base64 encoded so it travels as one
                // plain argument. For example, "ab" becomes bytes 61 62 and then "YWI=". Null
                // content makes GetBytes throw, which ends in the catch.
                string encodedInstallationFile = Convert.ToBase64String(Encoding.UTF8.GetBytes(_Software.GetInstallationFilesRawContent()));
                // Path.GetFileName drops any directory part of the installer name, so
                // "sub\setup.exe" gives "setup.exe.log" inside the app log directory.
                string logFile = Path.Combine(_EnvironmentService.AppLogDirectory, Path.GetFileName(_Software.InstallationFiles.Installer + ".log"));
                ProcessStartInfo startInfo = new ProcessStartInfo(_SettingsService.UpdaterPath)
                {
                    ArgumentList = { $"--culture={_SettingsService.Culture}", $"--processId={Environment.ProcessId}", "--basePathToSetup=\"" + normalizedSetupPath + "\"", "--installationFilesContent=" + encodedInstallationFile, "--installerLogFile=\"" + logFile + "\"", $"--useElevationService={_Software.InstallationFiles.InstallAsAdmin}", $"--loglevel={_LoggerFactoryService.MinimumLogLevel}" }
                };
                Logger.LogDebug("Start Suite update at {updater} with arguments {arguments}", _SettingsService.UpdaterPath, string.Join(" ", startInfo.ArgumentList));
                ISuiteProcess suiteProcess = _ProcessService.Create(startInfo);
                suiteProcess.StartUnsafe();
                // State reads Installed while the updater runs; it is overwritten with
                // InstallationFailed if control comes back here.
                State = InstallationState.Installed;
                suiteProcess.WaitForExit(_TIMEOUT_FOR_UPDATER_WAIT);
                // Reaching this line means the wait ended, by exit or after the minute, with this
                // process still alive; "X" formats the exit code in hexadecimal, e.g. 255 as FF.
                Logger.LogError("The Suite update should have closed this Suite instance. Process ended with exit code {hexCode}({exitCode})", suiteProcess.ExitCode.ToString("X", CultureInfo.InvariantCulture), suiteProcess.ExitCode);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Failed to execute Suite update {software} {version}", InstalledSoftware, InstalledVersion);
            }
            finally
            {
                Logger.LogInformation("Done executing Suite update for {software} {version}", InstalledSoftware, InstalledVersion);
            }
            // Both the normal path after the wait and the catch arrive here.
            Progress = 100;
            State = InstallationState.InstallationFailed;
            return JobState.Error;
        });
    }

    public void Cancel()
    {
        Logger.LogDebug("Trying to cancel suite setup job for {software} {version}", InstalledSoftware, InstalledVersion);
        // Logs the attempt, then always throws, whatever the state.
        throw new InvalidOperationException($"You cannot cancel the Suite update in the state {State}");
    }

    public double Progress
    {
        get => _Progress;
        private set
        {
            SetProperty(ref _Progress, value, "Progress");
        }
    }
}
