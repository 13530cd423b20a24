namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Logging.Abstractions;

    using Zenlelio.WELVIREL.Suite.Base;
    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Zenlelio.WELVIREL.Suite.Resources;

    /// <summary>
    /// Used to update the installed software in memory after successful installation.
    /// </summary>
    [Serializable]
    internal class UpdateSoftwareStage
              : InstallationStage<UpdateSoftwareStage>, IInstallationStage
    {
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly INotificationServiceContract _NotificationService;
        private readonly ISoftwareSerializationServiceContract _SoftwareSerializationService;
        private readonly Func<Task> _PreserveLocalReleaseNotesAsync;
        private double _Progress;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateSoftwareStage"/> class.
        /// </summary>
        /// <param name="softwareDataService">The software data service. Should manage the data of software.</param>
        /// <param name="loggerFactory">The logger factory instance.</param>
        /// <param name="notificationService">The service used to create notifcations on errors.</param>
        /// <param name="softwareSerializationService">The service for serialization of the software installation data.</param>
        /// <param name="preserveLocalReleaseNotesAsync">The action to preserve local release notes after software refresh.</param>
        /// <param name="installedSoftware">Function to get the parent's installed software.</param>
        /// <param name="installedVersion">Function to get the parent's installed version.</param>
        /// <param name="executionCondition">The execution condition for this stage.</param>
        /// <exception cref="ArgumentNullException">If any of the arguments is <c>null</c>.</exception>
        public UpdateSoftwareStage([DisallowNull] ISoftwareDataServiceContract softwareDataService,
             ILoggerFactory loggerFactory, [DisallowNull] INotificationServiceContract notificationService, [DisallowNull] ISoftwareSerializationServiceContract softwareSerializationService, [DisallowNull] Func<Task> preserveLocalReleaseNotesAsync,
             [DisallowNull] Func<object> installedSoftware, [DisallowNull] Func<string> installedVersion, StageExecution executionCondition = StageExecution.OnlineAndOffline)
            : base(InstallationState.Updating, loggerFactory, installedSoftware, installedVersion, executionCondition)
        {
            _SoftwareDataService = softwareDataService ?? throw new ArgumentNullException(nameof(softwareDataService));
            _NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _SoftwareSerializationService = softwareSerializationService ?? throw new ArgumentNullException(nameof(softwareSerializationService));
            _PreserveLocalReleaseNotesAsync = preserveLocalReleaseNotesAsync ?? throw new ArgumentNullException(nameof(preserveLocalReleaseNotesAsync));
        }

        /// <summary>
        /// Execute the stage.
        /// </summary>
        /// <returns>The job status.</returns>
        public async Task<JobState> ExecuteAsync()
        {
            Logger.LogInformation("Executing update software after installation for {software} {version}", InstalledSoftware, InstalledVersion);
            State = InstallationState.UpdatingSoftware;

            try
            {
                Logger.LogDebug("update software list");
                Progress = 10;
                // The list of installed software is refreshed first, so that the release notes are
                // preserved and serialization happens against the new list.
                await _SoftwareDataService.RefreshAsync(true, true).ConfigureAwait(false);

                Progress = 50;
                // Local release notes are restored after the refresh, which would otherwise
                // replace them.
                await _PreserveLocalReleaseNotesAsync().ConfigureAwait(false);

                Progress = 70;
                // Serialization runs last so the saved data includes the refreshed list and
                // preserved notes.
                await _SoftwareSerializationService.SerializeInstalledSoftwareAsync().ConfigureAwait(false);

                State = InstallationState.Completed;
                return JobState.Successful;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "update failed for installation {software} - {version}", InstalledSoftware, InstalledVersion);
                // A failure here is only a Warning, since the installation itself has already
                // finished; the stage still reports Failed.
                _NotificationService.AddNotification(
                    new NotificationData(
                        NotificationType.Warning,
                        new ResourcesSerializableLocalizationData(LocalizationKey.UpdateSoftwareStageFailedCaption),
                        new ResourcesSerializableLocalizationData(LocalizationKey.UpdateSoftwareStageFailedText), false),
                    true);
                State = InstallationState.Failed;
                return JobState.Failed;
            }
            finally
            {
                Logger.LogInformation("Finished update after installation {software} - {version}", InstalledSoftware, InstalledVersion);
                // Progress is set to 100 in every outcome, including failure.
                Progress = 100;
            }
        }

        /// <summary>
        /// Cancels the installation and reverts all done changes.
        /// Not supported by this stage.
        /// </summary>
        public void Cancel()
        {
            Logger.LogDebug("Trying to cancel installation in update step for {software} {version}", InstalledSoftware, InstalledVersion);
            // This stage cannot be cancelled; callers must expect the exception in any state.
            throw new InvalidOperationException($"You cannot cancel the installation in the state {State}");
        }

        /// <summary>
        /// Gets progress.
        /// </summary>
        public double Progress
        {
            get { return _Progress; }
            private set { this.SetProperty(ref this._Progress, value); }
        }
    }
}
