/*
 * Runs the cleanup step after installation. When the software's installation files are flagged for
 * deletion, it deletes their download location on a worker thread; otherwise it finishes at once.
 * State moves from the running value to Finished or Failed. Progress goes from the start value to
 * full only on the deletion path. A failure is logged and also raised as an error notification,
 * and Cancel always throws because this step cannot be cancelled.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    [Serializable]
    internal class CleanupStage : InstallationStage<CleanupStage>, IInstallationStage, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of both settings ExecuteAsync reads: the delete-after-installation flag and the
        /// download location.
        /// </summary>
        private readonly ISoftwareExt _Software;
        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly INotificationServiceContract _NotificationService;
        private Double _Progress;
        
        public CleanupStage(ISoftwareExt software, IDirectoryServiceContract directoryService, ILoggerFactory loggerFactory, INotificationServiceContract notificationService,
            Func<Object> installedSoftware, Func<String> installedVersion, StageExecution executionCondition = StageExecution.WhenSuccessful) :
            base(InstallationState.Cleanup, loggerFactory, installedSoftware, installedVersion, executionCondition)
        {
            _Software = software ?? throw new ArgumentNullException(nameof(software));
            _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
            _NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        }

        public async Task<JobState> ExecuteAsync()
        {
            State = InstallationState.CleanupRunning;

            Logger.LogInformation("Executing cleanup after installation for {software} {version}", InstalledSoftware, InstalledVersion);

            Progress = START_PROGRESS_VALUE;
            // A null InstallationFiles is only logged. Execution falls through to the final lines,
            // still reports Finished, and leaves Progress at the start value.
            if (_Software.InstallationFiles is null)
            {
                Logger.LogWarning("Installation files are null. Software is not refreshed properly");
            }
            else if (_Software.InstallationFiles.DeleteFilesAfterInstallation)
            {
                // The directory removal runs inside Task.Run, and the JobState returned by the
                // lambda becomes this method's result.
                return await Task.Run(() =>
                {
                    try
                    {
                        Logger.LogDebug("Deleting download directory {directory} for {software} {version}", _Software.InstallationFiles.DownloadLocation, InstalledSoftware, InstalledVersion);

                        // delete download directory
                        if (!String.IsNullOrWhiteSpace(_Software.InstallationFiles.DownloadLocation))
                        {
                            // Reached only for a non-blank location; a blank one skips deletion
                            // but still counts as success.
                            _DirectoryService.Delete(_Software.InstallationFiles.DownloadLocation, true);
                        }

                        State = InstallationState.Finished;

                        return JobState.Finished;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Cleanup failed for installation {software} - {version}", InstalledSoftware, InstalledVersion);

                        // Built from the localized Error and ErrorCleanup resource keys, with
                        // removeAutomatically set to false for this notification.
                        _NotificationService.AddNotification(new NotificationData(NotificationType.Error, new ResourcesSerializableLocalizationData(LocalizationKey.Error),
                            new ResourcesSerializableLocalizationData(LocalizationKey.ErrorCleanup)), removeAutomatically: false);
                        State = InstallationState.Failed;

                        return JobState.Failed;
                    }
                    finally
                    {
                        Logger.LogInformation("Finished cleanup for installation {software} - {version}", InstalledSoftware, InstalledVersion);

                        // Runs after success and failure alike, so Progress reaches full after any
                        // deletion attempt.
                        Progress = FULL_PROGRESS_VALUE;
                    }
                });
            }

            // Reached when InstallationFiles is null or DeleteFilesAfterInstallation is false.
            State = InstallationState.Finished;

            return JobState.Finished;
        }

        public void Cancel()
        {
            Logger.LogDebug("Trying to cancel installation in cleanup step for {software} {version}", InstalledSoftware, InstalledVersion);

            // Every call throws after logging, and the message carries the current State.
            throw new InvalidOperationException($"You cannot cancel the installation in the state {State}");
        }

        public Double Progress
        {
            get
            {
                return _Progress;
            }
            private set
            {
                // The private setter goes through SetProperty so that listeners attached through
                // INotifyPropertyChanged see each progress step.
                SetProperty(ref _Progress, value);
            }
        }
    }
}
