/*
 * Verifies downloaded installation files against their expected checksums before the installation
 * continues, as one stage of a larger installation flow. ExecuteAsync hashes each file on a
 * thread-pool thread and compares the result with the file's expected hash. It stops at the first
 * empty or mismatching hash with an error notification and a Failed result. Cancel only sets State
 * to Cancelling; the loop reads State before each file and after the loop, so cancellation takes
 * effect between files and never during a hash calculation. Progress grows by an equal share per
 * validated file and ends at 100 on success.
 */
namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    using Microsoft.Extensions.Logging;

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;

    using Zenlelio.WELVIREL.Suite.Base;
    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Zenlelio.WELVIREL.Suite.Resources;

    /// <summary>
    /// A stage for an installation that will validate if all files are downloaded.
    /// </summary>
    internal class ValidationStage
        : InstallationStage<ValidationStage>, IInstallationStage
    {
        #region Fields

        /// <summary>
        /// The software to download.
        /// </summary>
        private readonly ISoftwareExt _Software;

        /// <summary>
        /// The service to calculate check sums.
        /// </summary>
        private readonly ICheckSumServiceContract _CheckSumService;

        /// <summary>
        /// The service to create notifications.
        /// </summary>
        private readonly INotificationServiceContract _NotificationService;

        /// <summary>
        /// The service to create notification actions.
        /// </summary>
        private readonly INotificationActionFactoryServiceContract _NotificationActionFactoryService;

        /// <summary>
        /// The progress in percent.
        /// </summary>
        private double _Progress;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationStage"/> class.
        /// </summary>
        /// <param name="software">The software to download.</param>
        /// <param name="checkSumService">The service to calculate check sums.</param>
        /// <param name="notificationService">The service to create notifications.</param>
        /// <param name="notificationActionFactoryService">The service to create notification actions.</param>
        /// <param name="loggerFactory">The logger factory instance.</param>
        /// <param name="installedSoftware">Function to get the parent's installed software.</param>
        /// <param name="installedVersion">Function to get the parent's installed version.</param>
        /// <param name="executionCondition">The execution condition for this stage.</param>
        /// <exception cref="ArgumentNullException">If any of the arguments is <c>null</c>.</exception>
        public ValidationStage([DisallowNull] ISoftwareExt software, [DisallowNull] ICheckSumServiceContract checkSumService, [DisallowNull] INotificationServiceContract notificationService, [DisallowNull] INotificationActionFactoryServiceContract notificationActionFactoryService, ILoggerFactory loggerFactory, [DisallowNull] Func<object> installedSoftware, [DisallowNull] Func<string> installedVersion, StageExecution executionCondition = StageExecution.Online)
            : base(InstallationState.Validate, loggerFactory, installedSoftware, installedVersion, executionCondition)
        {
            _Software = software ?? throw new ArgumentNullException(nameof(software));
            _CheckSumService = checkSumService ?? throw new ArgumentNullException(nameof(checkSumService));
            _NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _NotificationActionFactoryService = notificationActionFactoryService ?? throw new ArgumentNullException(nameof(notificationActionFactoryService));
        }

        #endregion

        #region ISimpleJob<JobResult> implementation

        /// <summary>
        /// Execute the stage.
        /// </summary>
        /// <returns>The job status.</returns>
        public async Task<JobState> ExecuteAsync()
        {
            // Handles a Cancel call made before execution began: no file is hashed and the stage
            // reports Canceled.
            if (State is InstallationState.Canceled or InstallationState.Cancelling)
            {
                State = InstallationState.Canceled;
                return JobState.Canceled;
            }

            Logger.LogInformation("Validating downloaded files for {software} {version}", InstalledSoftware, InstalledVersion);

            State = InstallationState.Validating;
            // Progress starts at zero before the per-file increments are added to it.
            Progress = 0;

            try
            {
                // Hashing runs inside Task.Run so the caller's thread is not blocked while
                // checksums are calculated. Exceptions thrown inside, such as from
                // CalculateCheckSum, come back through the await and reach the catch block below.
                return await Task.Run(() =>
                {
                    // The file list is copied into an array once, so the increment calculation and
                    // the loop work on the same snapshot and count.
                    var files = _Software.InstallationFiles.Files.ToArray();
                    // Each validated file adds an equal share of 100; four files give 25 per file.
                    // Math.Max keeps an empty list from dividing by zero. With no files the loop
                    // is skipped, Progress is set to 100 and the stage completes.
                    var increment = 100d / Math.Max(files.Length, 1);

                    foreach (var file in files)
                    {
                        // Cancel can change State from another thread, so State is read again
                        // before each file; a pending cancellation stops the loop before the next
                        // hash is calculated.
                        switch (State)
                        {
                            case InstallationState.Canceled:
                            case InstallationState.Cancelling:
                                State = InstallationState.Canceled;
                                return JobState.Canceled;
                            default:
                                break;
                        }

                        var downloadedHash = _CheckSumService.CalculateCheckSum(file.LocalPath);

                        // A null or empty hash means no checksum could be produced for the local
                        // file, so there is nothing to compare; the stage reports a checksum error
                        // and returns Failed at once.
                        if (string.IsNullOrEmpty(downloadedHash))
                        {
                            Logger.LogWarning("Calculated hash value of downloaded file {file} - {downloadedHash} was empty, cannot execute validation", file.LocalPath, downloadedHash);

                            _NotificationService.AddNotification(new ExtendedNotificationData(
                            NotificationType.Error,
                            new ResourcesSerializableLocalizationData(LocalizationKey.ValidationStageFailedCaption),
                            new ResourcesSerializableLocalizationData(LocalizationKey.ValidationStageCheckSumError),
                            null,
                            null,
                            null,
                            null,
                            false),
                            true);
                            return JobState.Failed;
                        }

                        // The comparison ignores case under the invariant culture, so an expected
                        // hash of "AB12" matches a calculated "ab12".
                        if (string.Compare(downloadedHash, file.Hash, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            Logger.LogWarning("Hash value of downloaded file {file} - {downloadedHash} differs from expected {expectedHash}", file.LocalPath, downloadedHash, file.Hash);

                            // On a mismatch the notification offers navigation to support; the
                            // stage sets State to Failed and returns Failed.
                            _NotificationService.AddNotification(new ExtendedNotificationData(
                            NotificationType.Error,
                            new ResourcesSerializableLocalizationData(LocalizationKey.ValidationStageFailedCaption),
                            new ResourcesSerializableLocalizationData(LocalizationKey.ValidationStageHashError),
                            null,
                            null,
                            new[]
                            {
                                _NotificationActionFactoryService.CreateNavigateToSupportNotificationAction()
                            },
                            null,
                            false),
                            true);
                            State = InstallationState.Failed;
                            return JobState.Failed;
                        }
                        else
                        {
                            // Repeated addition of a fraction such as 100/3 may not land exactly
                            // on 100, so Progress is set to 100 explicitly after the loop.
                            Progress += increment;
                        }
                    }

                    Progress = 100;

                    // Catches a Cancel that arrived while the last file was being hashed, so the
                    // cancellation is still reported even though every file passed.
                    switch (State)
                    {
                        case InstallationState.Canceled:
                        case InstallationState.Cancelling:
                            return JobState.Canceled;
                        default:
                            break;
                    }

                    // Reached only when every file matched and no cancellation was seen.
                    State = InstallationState.Completed;
                    return JobState.Successful;
                });
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-file checks, for example an exception from the
                // checksum service. These get a generic validation-failed text rather than the
                // checksum or hash messages.
                Logger.LogError(ex, "Failed to validate files for {software} {version}", InstalledSoftware, InstalledVersion);
                _NotificationService.AddNotification(new ExtendedNotificationData(
                NotificationType.Error,
                new ResourcesSerializableLocalizationData(LocalizationKey.ValidationStageFailedCaption),
                new ResourcesSerializableLocalizationData(LocalizationKey.ValidationStageFailedText),
                null,
                null,
                null,
                null,
                false),
                true);
                State = InstallationState.Failed;
                return JobState.Failed;
            }
            finally
            {
                Logger.LogInformation("Done validating downloaded files for {software} {version}", InstalledSoftware, InstalledVersion);
            }
        }

        /// <summary>
        /// Cancels the installation.
        /// </summary>
        public void Cancel()
        {
            Logger.LogInformation("Canceling validation of downloaded files for {software} {version}", InstalledSoftware, InstalledVersion);
            // Only marks the request. A running loop in ExecuteAsync sees it before the next file
            // or after the last one, and a stage that has not started turns it into Canceled when
            // ExecuteAsync begins.
            State = InstallationState.Cancelling;
        }

        #endregion

        /// <summary>
        /// Gets progress.
        /// </summary>
        public double Progress
        {
            get { return _Progress; }
            // Writes go through SetProperty, and only the stage itself can change the value.
            private set { this.SetProperty(ref this._Progress, value); }
        }
    }
}
