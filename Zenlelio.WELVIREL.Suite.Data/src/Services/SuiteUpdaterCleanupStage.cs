/*
 * Deletes the Suite updater's directory after an installation and clears the stored updater path.
 * When settings hold no updater path, the stage finishes at once as Installed. Otherwise the
 * deletion runs on a thread-pool task, with success mapped to Finished and any exception to Error
 * with InstallationFailed. Cancel is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

[Serializable]
internal class SuiteUpdaterCleanupStage : InstallationStage<SuiteUpdaterCleanupStage>, IInstallationStage
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private double _Progress;

    /// <summary>
    /// The stage starts in the Uninstalled state, which is handed to the base class.
    /// </summary>
    public SuiteUpdaterCleanupStage(ISettingsServiceContract settingsService, IDirectoryServiceContract directoryService, ILoggerFactory loggerFactory, Func<object?> installedSoftware, Func<string?> installedVersion, StageExecution executionCondition = StageExecution.NewInstallation) : base(InstallationState.Uninstalled, loggerFactory, installedSoftware, installedVersion, executionCondition)
    {
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
    }

    public async Task<JobState> ExecuteAsync()
    {
        State = InstallationState.CleaningUp;
        Progress = 10;
        // With an empty path nothing is deleted and the code falls through to the end, leaving
        // Progress at 10.
        if (!string.IsNullOrEmpty(_SettingsService.UpdaterPath))
        {
            Logger.LogInformation("Executing cleanup after Suite installation for {software} {version}", InstalledSoftware, InstalledVersion);
            return await Task.Run(delegate
            {
                try
                {
                    // The whole folder holding the updater is removed, e.g. "C:\Upd\Updater.exe"
                    // gives "C:\Upd", which is deleted recursively with all its contents.
                    string updaterDirectory = Path.GetDirectoryName(_SettingsService.UpdaterPath);
                    Logger.LogDebug("Deleting Suite updater directory {directory} for {software} {version}", updaterDirectory, InstalledSoftware, InstalledVersion);
                    if (_DirectoryService.Exists(updaterDirectory))
                    {
                        _DirectoryService.Delete(updaterDirectory, recursive: true);
                    }
                    // Cleared only after deletion succeeds, so a later run takes the empty-path
                    // branch; an exception above leaves the path stored.
                    _SettingsService.UpdaterPath = string.Empty;
                    State = InstallationState.Installed;
                    return JobState.Finished;
                }
                catch (Exception exception)
                {
                    Logger.LogError(exception, "Cleanup failed for installation {software} - {version}", InstalledSoftware, InstalledVersion);
                    State = InstallationState.InstallationFailed;
                    return JobState.Error;
                }
                finally
                {
                    Logger.LogInformation("Finished cleanup for Suite installation {software} - {version}", InstalledSoftware, InstalledVersion);
                    // Runs after both the success and the error return, so either way Progress
                    // ends at 100.
                    Progress = 100;
                }
            });
        }
        State = InstallationState.Installed;
        return JobState.Finished;
    }

    public void Cancel()
    {
        Logger.LogDebug("Trying to cancel installation in cleanup step for {software} {version}", InstalledSoftware, InstalledVersion);
        // Always throws after logging; the cleanup has no cancel path.
        throw new InvalidOperationException($"You cannot cancel the installation in the state {State}");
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
