/*
 * Copies the suite updater out of its install location so it can be run from elsewhere. The
 * updater executable is first verified through the file verification service. Its whole containing
 * directory is then copied into a randomly named subdirectory of the working directory, and the
 * copied executable's path is stored as the settings service's UpdaterPath. The work runs on a
 * worker thread and returns Finished, or Failed on a verification result other than Success or on
 * any exception. Cancel is not supported.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    internal class CopySuiteUpdaterStage : InstallationStage<CopySuiteUpdaterStage>, IInstallationStage, INotifyPropertyChanged
    {
        /// <summary>
        /// Combined with the source directory constant, this forms the relative tool path passed to
        /// verification; it is also the file name appended to the copy's directory.
        /// </summary>
        private const String _SUITE_UPDATER = "SuiteUpdater.exe";
        private const String _SUITE_UPDATER_SOURCE_DIRECTORY = "updater";
        /// <summary>
        /// Parent for each copy; every execution combines it with a fresh random name, so repeated
        /// runs do not share a target directory.
        /// </summary>
        private readonly String _WorkingDirectory;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly IFileVerificationServiceContract _FileVerificationService;
        private Double _Progress;
        
        public CopySuiteUpdaterStage(String workingDirectory, IEnvironmentServiceContract environmentService, ISettingsServiceContract settingsService,
            IDirectoryServiceContract directoryService, IFileVerificationServiceContract fileVerificationService, ILoggerFactory loggerFactory, Func<Object> installedSoftware,
            Func<String> installedVersion, StageExecution executionCondition = StageExecution.WhenSuccessful) :
            base(InstallationState.CopySuiteUpdater, loggerFactory, installedSoftware, installedVersion, executionCondition)
        {
            _WorkingDirectory = workingDirectory ?? throw new ArgumentNullException(nameof(workingDirectory));
            _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
            _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
            _FileVerificationService = fileVerificationService ?? throw new ArgumentNullException(nameof(fileVerificationService));
        }

        public async Task<JobState> ExecuteAsync()
        {
            Logger.LogInformation("Copying Suite updater to temp directory for {software} {version}", InstalledSoftware, InstalledVersion);

            State = InstallationState.CopySuiteUpdaterRunning;

            Progress = START_PROGRESS_VALUE;

            return await Task.Run(async () =>
            {
                try
                {
                    (String path, String version, FileVerificationResult verificationResult, String verificationDetails) =
                        await _FileVerificationService.GetValidToolPathAsync(Path.Combine(_SUITE_UPDATER_SOURCE_DIRECTORY, _SUITE_UPDATER), String.Empty);

                    // Anything other than Success fails the stage, but State is left at the
                    // running value and no exception is logged.
                    if (verificationResult != FileVerificationResult.Success)
                    {
                        Logger.LogError("Verification if updater failed. {error} {details}", verificationResult, verificationDetails);

                        return JobState.Failed;
                    }

                    // The verified path's directory is what gets copied, so every file beside the
                    // executable travels with it; the returned version is not used.
                    String updaterDirectory = Path.GetDirectoryName(path);
                    // Example: a working directory W and a random name R give W\R as the copy
                    // target and W\R\SuiteUpdater.exe as the stored UpdaterPath.
                    String tempDirectory = Path.Combine(_WorkingDirectory, _EnvironmentService.GetRandomFileName());

                    Logger.LogDebug("Copying content from {source} to {destination}", updaterDirectory, tempDirectory);

                    // An exception from the copy lands in the catch and fails the stage before
                    // UpdaterPath is touched.
                    _DirectoryService.CopyDirectory(updaterDirectory, tempDirectory, true);

                    // Written only after CopyDirectory returns without throwing, so a failed copy
                    // leaves the previous UpdaterPath in place.
                    _SettingsService.UpdaterPath = Path.Combine(tempDirectory, _SUITE_UPDATER);

                    // Progress reaches full only here; on both failure paths it stays at the start
                    // value.
                    Progress = FULL_PROGRESS_VALUE;
                    State = InstallationState.Finished;

                    return JobState.Finished;
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to copy Suite updater to temp directory {software} {version}", InstalledSoftware, InstalledVersion);

                    // Unlike the verification failure path, an exception also moves State to
                    // Failed.
                    State = InstallationState.Failed;

                    return JobState.Failed;
                }
                finally
                {
                    Logger.LogInformation("Done copying Suite updater to temp directory for {software} {version}", InstalledSoftware, InstalledVersion);
                }
            });
        }

        public void Cancel()
        {
            Logger.LogDebug("Trying to cancel installation job for {software} {version}", InstalledSoftware, InstalledVersion);

            // Every call throws, and the message includes the current State.
            throw new InvalidOperationException($"You cannot cancel the Suite update in the state {State}");
        }

        public Double Progress
        {
            get
            {
                return _Progress;
            }
            private set
            {
                SetProperty(ref _Progress, value);
            }
        }
    }
}
