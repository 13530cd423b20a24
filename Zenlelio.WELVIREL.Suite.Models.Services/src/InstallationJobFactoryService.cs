namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.Extensions.Logging;

    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Helpers;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;

    /// <summary>
    /// class <c>InstallationJobFactoryService</c> provides a factory for all kind of installation jobs.
    /// </summary>
    [Export(typeof(IInstallationJobFactoryServiceContract))]
    [ExcludeFromCodeCoverage]
    internal class InstallationJobFactoryService : NotifyPropertyChanged, IInstallationJobFactoryServiceContract
    {
        #region fields

        /// <summary>
        /// All services below are captured once at composition time and passed unchanged into every
        /// job; none of them is created per job.
        /// </summary>
        private readonly IProcessServiceContract _ProcessService;
        private readonly IElevatedJobFactoryServiceContract _ElevatedJobFactoryService;
        private readonly ILoggerFactory _LoggerFactory;
        private readonly INotificationServiceContract _NotificationService;
        private readonly INotificationPersistenceRuleFactoryServiceContract _NotificationPersistenceRuleFactoryService;
        private readonly IWmiServiceContract _WmiService;
        private readonly ISuiteMessageBoxDialogServiceContract _SuiteDialogService;
        /// <summary>
        /// Always overwritten in the constructor; the default only keeps the nullable analysis
        /// satisfied until then.
        /// </summary>
        private readonly ILogger<InstallationJobFactoryService> _Logger = default!;
        private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;
        private readonly IFileVerificationServiceContract _FileVerificationService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IProcessMonitorFactoryServiceContract _ProcessMonitorFactoryService;

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor of <see cref="InstallationJobFactoryService"/>
        /// </summary>
        /// <param name="applicationService">The application service.</param>
        /// <param name="fileService">The file service.</param>
        /// <param name="processService">The process service.</param>
        /// <param name="wmiService">The wmi service.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="settingsService">The settings service</param>
        /// <param name="suiteDialogService">The suite dialog service.</param>
        /// <param name="telemetryLoggerFactory">The telemetry logger factory.</param>
        /// <param name="fileVerificationService">The file verification service.</param>
        /// <param name="elevatedJobFactoryService">The elevated job factory service.</param>
        /// <param name="notificationPersistenceRuleFactoryService">The notification persistence rule factory service.</param>
        /// <param name="processMonitorFactoryService">The process monitor factory service.</param>
        [ImportingConstructor]
        public InstallationJobFactoryService(
           [Import] IProcessServiceContract processService,
           [Import] IElevatedJobFactoryServiceContract elevatedJobFactoryService,
           [Import] ILoggerFactory loggerFactory,
           [Import] INotificationServiceContract notificationService,
           [Import] INotificationPersistenceRuleFactoryServiceContract notificationPersistenceRuleFactoryService,
           [Import] IWmiServiceContract wmiService,
           [Import] ISuiteMessageBoxDialogServiceContract suiteDialogService,
           [Import] IApplicationServiceContract applicationService,
           [Import] IFileServiceContract fileService,
           [Import] ISettingsServiceContract settingsService,
           [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
           [Import] IFileVerificationServiceContract fileVerificationService,
           [Import] IProcessMonitorFactoryServiceContract processMonitorFactoryService)
        {
            // The application and file services are imported but not stored; they never reach the
            // jobs, so the composition container must still be able to supply them for this
            // constructor to run.
            this._ProcessService = processService;
            this._ElevatedJobFactoryService = elevatedJobFactoryService;
            this._LoggerFactory = loggerFactory;
            this._NotificationService = notificationService;
            this._NotificationPersistenceRuleFactoryService = notificationPersistenceRuleFactoryService;
            this._WmiService = wmiService;
            this._SuiteDialogService = suiteDialogService;
            this._SettingsService = settingsService;
            this._TelemetryLoggerFactory = telemetryLoggerFactory;
            this._FileVerificationService = fileVerificationService;
            this._ProcessMonitorFactoryService = processMonitorFactoryService;

            // The logger is built from the same factory that is handed on to every job, so the
            // factory's providers and filters apply to this service and its jobs alike.
            this._Logger = new Logger<InstallationJobFactoryService>(loggerFactory);
            // Written once per instance, when the container constructs this export.
            this._Logger.LogTrace("Service is started");
        }
        #endregion constructors

        #region Implementation of IInstallationJobFactoryService

        /// <summary>
        /// Creates an installation job.
        /// </summary>
        /// <param name="requestingServiceName">The name of the windows service requesting this job.</param>
        /// <param name="runAsAdmin">The run as admin flag.</param>
        /// <param name="basePathToSetup">The base path to setup.</param>
        /// <param name="installationFilesContent">The installation files content.</param>
        /// <param name="isRelevantDataSigned">flag that signals if the relevant data is signed</param>
        /// <returns>
        /// The installation job.
        /// </returns>
        public IInstallationJob CreateInstallationJob(
            string requestingServiceName,
            bool runAsAdmin,
            string basePathToSetup,
            string installationFilesContent,
            bool isRelevantDataSigned)
        {
            // Each call returns a new job holding the same shared service instances; the factory
            // keeps no reference to the jobs it creates.
            return new InstallationJob(
                requestingServiceName,
                this._ProcessService,
                this._ElevatedJobFactoryService,
                this._LoggerFactory,
                this._NotificationService,
                this._NotificationPersistenceRuleFactoryService,
                this._WmiService,
                this._SuiteDialogService,
                this._SettingsService,
                this._TelemetryLoggerFactory,
                this._FileVerificationService,
                this._ProcessMonitorFactoryService,
                isRelevantDataSigned,
                runAsAdmin,
                true,
                false,
                basePathToSetup,
                installationFilesContent);
        }

        /// <summary>
        /// Creates an uninstall job.
        /// </summary>
        /// <param name="requestingServiceName">The name of the windows service requesting this job.</param>
        /// <param name="runAsAdmin">The run as admin flag.</param>
        /// <param name="installationFilesContent">The installation files content.</param>
        /// <param name="dependenciesContent">The dependencies content.</param>
        /// <param name="softwareContent">The json that contains the software</param>
        /// <param name="isRelevantDataSigned">flag that signals if the relevant data is signed</param>
        /// <returns>
        /// The installation job.
        /// </returns>
        public IInstallationJob CreateUninstallJob(
            string requestingServiceName,
            bool runAsAdmin,
            string installationFilesContent,
            string dependenciesContent,
            string softwareContent,
            bool isRelevantDataSigned)
        {
            // Differs from the install call only in the fourth flag (true here, false there), a
            // null setup base path, and the extra dependency and software content; keep the
            // argument order aligned with the other constructor.
            return new InstallationJob(
                requestingServiceName,
                this._ProcessService,
                this._ElevatedJobFactoryService,
                this._LoggerFactory,
                this._NotificationService,
                this._NotificationPersistenceRuleFactoryService,
                this._WmiService,
                this._SuiteDialogService,
                this._SettingsService,
                this._TelemetryLoggerFactory,
                this._FileVerificationService,
                this._ProcessMonitorFactoryService,
                isRelevantDataSigned,
                runAsAdmin,
                true,
                true,
                null,
                installationFilesContent,
                dependenciesContent,
                softwareContent);
        }

        #endregion Implementation of IInstallationJobFactoryService
    }
}
