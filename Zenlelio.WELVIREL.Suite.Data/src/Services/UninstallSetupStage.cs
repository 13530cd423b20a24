/*
 * Runs the uninstaller of one installed software package as a stage of a larger installation flow,
 * and reports the outcome as a JobState. ExecuteAsync builds an uninstall job from the software's
 * raw data through the job factory, runs it, and maps its result onto State. A registry lookup
 * separates an uninstall that left the software in place from a general failure. Cancel may be
 * called while ExecuteAsync runs; it forwards to the job once the job exists, and both methods
 * share the _UninstallJob field and the State property for this. Progress moves through 10, 50 and
 * 100 as the steps complete.
 */
namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    using Zenlelio.WELVIREL.Suite.Base;
    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Zenlelio.WELVIREL.Suite.Resources;

    /// <summary>
    /// The uninstall stage for an installation.
    /// </summary>
    internal class UninstallSetupStage
           : InstallationStage<UninstallSetupStage>, IInstallationStage
    {
        private readonly string _RequestingServiceName;
        private readonly ISoftwareExt _Software;
        private readonly IInstallationJobFactoryServiceContract _InstallationJobFactoryService;
        private readonly Zenlelio.WELVIREL.Suite.Common.Services.IRegistryServiceContract _RegistryService;
        private readonly INotificationServiceContract _NotificationService;
        /// <summary>
        /// Stays null until ExecuteAsync creates the job, and remains null when the software lacks
        /// dependency or software raw content; Cancel and ExecuteAsync both tolerate the null.
        /// </summary>
        private IInstallationJob? _UninstallJob;
        private double _Progress;
        private readonly TelemetryLogger<UninstallSetupStage> _TelemetryLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="UninstallSetupStage"/> class.
        /// </summary>
        /// <param name="requestingServiceName">The name of the service that requested the uninstallation.</param>
        /// <param name="software">The installed software.</param>
        /// <param name="installationJobFactoryService">The installation job factory service.</param>
        /// <param name="loggerFactory">The logger factory instance.</param>
        /// <param name="registryService">The registry service.</param>
        /// <param name="telemetryLoggerFactory">The telemetry logger factory.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="installedSoftware">Function to get the parent's installed software.</param>
        /// <param name="installedVersion">Function to get the parent's installed version.</param>
        /// <param name="executionCondition">The execution condition for this stage.</param>
        /// <exception cref="ArgumentNullException">If any of the arguments is <c>null</c>.</exception>
        public UninstallSetupStage([DisallowNull] string requestingServiceName, [DisallowNull] ISoftwareExt software, [DisallowNull] IInstallationJobFactoryServiceContract installationJobFactoryService,
                                    ILoggerFactory loggerFactory, Common.Services.IRegistryServiceContract registryService, [DisallowNull] ITelemetryLoggerFactory telemetryLoggerFactory, [DisallowNull] INotificationServiceContract notificationService,
                                    [DisallowNull] Func<object> installedSoftware, [DisallowNull] Func<string> installedVersion, StageExecution executionCondition = StageExecution.Online)
                   : base(InstallationState.Uninstall, loggerFactory, installedSoftware, installedVersion, executionCondition)
        {
            _RequestingServiceName = requestingServiceName ?? throw new ArgumentNullException(nameof(requestingServiceName));
            _Software = software ?? throw new ArgumentNullException(nameof(software));
            _InstallationJobFactoryService = installationJobFactoryService ?? throw new ArgumentNullException(nameof(installationJobFactoryService));
            _RegistryService = registryService ?? throw new ArgumentNullException(nameof(registryService));
            _NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _TelemetryLogger = new TelemetryLogger<UninstallSetupStage>(telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory)));
        }

        /// <summary>
        /// Execute the stage.
        /// </summary>
        /// <returns>The job status.</returns>
        public async Task<JobState> ExecuteAsync()
        {
            // A Cancel call made before the stage started leaves Cancelling or Canceled behind;
            // the stage then skips the uninstaller entirely and settles on Canceled.
            if (State is InstallationState.Canceled or InstallationState.Cancelling)
            {
                State = InstallationState.Canceled;
                return JobState.Canceled;
            }

            Logger.LogInformation("Executing uninstaller for {software} {version}", InstalledSoftware, InstalledVersion);
            State = InstallationState.Uninstalling;

            JobState result = JobState.Successful;

            try
            {
                Progress = 10;
                Logger.LogDebug("Create uninstall job");

                // The installation files content is passed on even if null; only the dependency
                // and software content are required for a job to be built.
                var installationFilesRawContent = _Software.GetInstallationFilesRawContent();
                var dependenciesRawContent = _Software.GetDependenciesRawContent();
                var softwareRawContent = _Software.GetSoftwareRawContent();
                // When either piece is missing no job is created. Because result starts as
                // Successful, the stage then ends as Completed and logs telemetry, although no
                // uninstaller ran.
                if (dependenciesRawContent != null && softwareRawContent != null)
                {
                    var isDataSigned = _Software.IsDataSigned();
                    // When InstallationFiles is null, the null-coalescing falls back to true, so
                    // the job is requested with admin rights.
                    _UninstallJob = _InstallationJobFactoryService.CreateUninstallJob(_RequestingServiceName, _Software.InstallationFiles?.InstallAsAdmin ?? true, installationFilesRawContent, dependenciesRawContent, softwareRawContent, isDataSigned);
                }

                Progress = 50;
                if (_UninstallJob is not null)
                {
                    Logger.LogDebug("Start uninstall job");
                    result = await _UninstallJob.ExecuteAsync().ConfigureAwait(false);
                    Logger.LogDebug("Finished uninstall job with {result}", result);
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the software data, creating the job or running it
                // lands here. The user gets an error notification naming the software, and result
                // becomes Failed so the check below derives the final State.
                Logger.LogError(ex, "Uninstall failed for {software} - {version}", InstalledSoftware, InstalledVersion);
                result = JobState.Failed;
                _NotificationService.AddNotification(
                    new ExtendedNotificationData(
                        NotificationType.Error,
                        new ResourcesSerializableLocalizationData(LocalizationKey.ARPRemove_Button),
                        new ResourcesSerializableLocalizationData(LocalizationKey.CouldNotUninstallSoftware, new StringSerializableLocalizationData(InstalledSoftware.ToString()!)),
                        null,
                        null,
                        null,
                        null,
                        false),
                        true);
            }
            finally
            {
                // Runs on every path, so Progress reaches 100 even after an exception.
                Progress = 100;
                Logger.LogInformation("Done executing uninstaller for {software} {version}", InstalledSoftware, InstalledVersion);
            }

            // SuccessfulWithWarnings counts as success and is reported to the caller as plain
            // Successful.
            if (result != JobState.Successful && result != JobState.SuccessfulWithWarnings)
            {
                // A Canceled job result gives Canceled; otherwise the registry decides. If a
                // DisplayName entry for the software is still found, State is UninstallFailed,
                // else Failed. For example, a job result of Failed with the software still
                // registered yields UninstallFailed, while Failed with no registry entry yields
                // Failed.
                State = result == JobState.Canceled ? InstallationState.Canceled : this.CheckSoftwareInstallation(_Software.InstallerDisplayName) ? InstallationState.UninstallFailed : InstallationState.Failed;
                return result;
            }
            else
            {
                // Telemetry is written only on the successful branch, using the name and version
                // from the software object rather than the InstalledSoftware and InstalledVersion
                // delegates used in the log messages.
                _TelemetryLogger.LogInformation(TelemetryEventIds.UninstallSoftware, "uninstalled software:{softwareName} {version}", _Software.Name, _Software.Version);
                State = InstallationState.Completed;
                return JobState.Successful;
            }

        }

        /// <summary>
        /// Cancels the installation and reverts all done changes.
        /// </summary>
        public void Cancel()
        {
            Logger.LogDebug("Trying to cancel uninstall job for {software} {version}", InstalledSoftware, InstalledVersion);
            // Before ExecuteAsync has created the job there is nothing to forward, so only State
            // changes.
            _UninstallJob?.Cancel();

            // If State still holds Uninstall, the value given to the base constructor, it becomes
            // Canceled at once; in any other state it becomes Cancelling. A Cancelling set while
            // the job runs is later replaced by the result mapping in ExecuteAsync.
            State = State == InstallationState.Uninstall ? InstallationState.Canceled : InstallationState.Cancelling;
        }

        /// <summary>
        /// Check Software installation
        /// </summary>
        /// <returns>The result of the check.</returns>
        private bool CheckSoftwareInstallation(string installerDisplayName)
        {
            Logger.LogDebug("Check software installation");

            // Looks up the DisplayName value for the installer display name, narrowed by the
            // software's registry version information and the installed version. Any non-empty
            // value counts as still installed, while null or empty counts as removed.
            return !string.IsNullOrEmpty(_RegistryService.FindRegistryValueOfInstalledSoftware(installerDisplayName, "DisplayName", _Software.VersionInformationInRegistry, this.InstalledVersion));
        }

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
