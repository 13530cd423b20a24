/*
 * Queues software install, suite-update and uninstall jobs and runs them one at a time, each job
 * being a SoftwareInstallation that executes an ordered array of stages. The enqueue, continue,
 * cancel and resume methods take one SemaphoreSlim lock. Inside it, the enqueue methods reject
 * software that is already queued or active, build the stage array, append the job to _Jobs and
 * call StartNextSoftwareInstallation. That method takes the head of the list when no job is
 * active, stores its working directory in settings and awaits its execution. When a job ends, it
 * retakes the lock, deletes the directory, clears the active job and starts the next one.
 * ResumeAsync rebuilds an interrupted job from the directory kept in settings, and
 * PrevalidateAsync checks installer or uninstaller files without touching the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

/// <summary>
/// Exported class for the software installation service.
/// </summary>
[Export(typeof(ISoftwareInstallationServiceContract))]
[Export(typeof(ISoftwareInstallationServiceContractExt))]
internal class SoftwareInstallationService : NotifyPropertyChanged, ISoftwareInstallationServiceContractExt
{
    #region Fields

    private const string _ALL_APPLICATIONS_ID = "All Applications";
    /// <summary>
    /// Passed as the first argument to the download, setup and uninstall-setup stages.
    /// </summary>
    private const string _ALL_APPLICATION_SOFTWARE = "All Applications - Setup";
    /// <summary>
    /// Bounds only the first login-state query in EnqueueAsync: after 2 minutes the token is
    /// cancelled.
    /// </summary>
    private const int _LOGIN_STATE_TIMEOUT_MINUTES = 2;

    private readonly IDownloadJobServiceContract _DownloadJobService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly IInstallationJobFactoryServiceContract _InstallationJobFactoryService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly IFileServiceContract _FileService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ICheckSumServiceContract _CheckSumService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly IProcessServiceContract _ProcessService;
    private readonly IDataEncryptionServiceContract _DataEncryptionService;
    private readonly ILoggerFactoryServiceContract _LoggerFactoryService;
    private readonly INotificationServiceContract _NotificationService;
    private readonly INotificationActionFactoryServiceContract _NotificationActionFactoryService;
    private readonly IRegistryServiceContract _RegistryService;
    private readonly IRegionNavigationServiceContract _RegionNavigationService;
    private readonly ISoftwareSerializationServiceContract _SoftwareSerializationService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IFileVerificationServiceContract _FileVerificationService;
    private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;
    /// <summary>
    /// Used only by UpdateSoftwareStage, to preserve local release notes for the software's name,
    /// major version and full version.
    /// </summary>
    private readonly IRootExternal _RootModel;
    private readonly ILogger<SoftwareInstallationService> _Logger;
    private readonly ITelemetryLogger<SoftwareInstallationService> _TelemetryLogger;


    /// <summary>
    /// Not imported through the constructor: EnqueueAsync fetches it from the component model the
    /// first time it runs and keeps it here for later calls.
    /// </summary>
    private ILoginServiceContract _LoginService;
    /// <summary>
    /// With an initial and maximum count of 1, this acts as a mutual-exclusion lock over _Jobs,
    /// _ActiveInstallation and the working-directory setting. SemaphoreSlim is not reentrant, so
    /// code that already holds it must not call Wait or WaitAsync on it again on the same path.
    /// </summary>
    private readonly SemaphoreSlim _Semaphore = new SemaphoreSlim(1, 1);
    /// <summary>
    /// First-in, first-out queue of jobs waiting to run. It never contains the active job, because
    /// StartNextSoftwareInstallation removes the head before executing it.
    /// </summary>
    private readonly List<SoftwareInstallation> _Jobs = new List<SoftwareInstallation>();
    /// <summary>
    /// Job that is currently executing, or null when idle. It is changed only through
    /// SetNewInstallationInfo, so that listeners of ActiveInstallation are notified.
    /// </summary>
    private SoftwareInstallation _ActiveInstallation;
    #endregion

    #region Constructors
    /// <summary>
    /// MEF builds the service with this constructor and supplies every parameter as an import.
    /// </summary>
    [ImportingConstructor]
    public SoftwareInstallationService([Import] IDownloadJobServiceContract downloadJobService,
                                       [Import] ISoftwareDataServiceContract softwareDataService,
                                       [Import] IInstallationJobFactoryServiceContract installationJobFactoryService,
                                       [Import] ILoggerFactory loggerFactory,
                                       [Import] IFileServiceContract fileService,
                                       [Import] IDirectoryServiceContract directoryService,
                                       [Import] ISettingsServiceContract settingsService,
                                       [Import] ICheckSumServiceContract checkSumService,
                                       [Import] IEnvironmentServiceContract environmentService,
                                       [Import] IProcessServiceContract processService,
                                       [Import] IDataEncryptionServiceContract dataEncryptionService,
                                       [Import] ILoggerFactoryServiceContract loggerFactoryService,
                                       [Import] INotificationServiceContract notificationService,
                                       [Import] INotificationActionFactoryServiceContract notificationActionFactoryService,
                                       [Import] IRegistryServiceContract registryService,
                                       [Import] IRegionNavigationServiceContract regionNavigationService,
                                       [Import] ISoftwareSerializationServiceContract softwareSerializationService,
                                       [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
                                       [Import] IFileVerificationServiceContract fileVerificationService,
                                       [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
                                       [Import] IRootExternal rootModel)
    {
        _DownloadJobService = downloadJobService;
        _SoftwareDataService = softwareDataService;
        _InstallationJobFactoryService = installationJobFactoryService;
        _LoggerFactory = loggerFactory;
        _FileService = fileService;
        _DirectoryService = directoryService;
        _SettingsService = settingsService;
        _CheckSumService = checkSumService;
        _EnvironmentService = environmentService;
        _ProcessService = processService;
        _DataEncryptionService = dataEncryptionService;
        _LoggerFactoryService = loggerFactoryService;
        _NotificationService = notificationService;
        _NotificationActionFactoryService = notificationActionFactoryService;
        _RegistryService = registryService;
        _RegionNavigationService = regionNavigationService;
        _SoftwareSerializationService = softwareSerializationService;
        _SimpleComponentModelService = simpleComponentModelService;
        _FileVerificationService = fileVerificationService;
        _TelemetryLoggerFactory = telemetryLoggerFactory;
        _RootModel = rootModel;

        // This telemetry logger is later handed to SoftwareInstallation.Deserialize when an
        // interrupted job is resumed.
        _TelemetryLogger = new TelemetryLogger<SoftwareInstallationService>(_TelemetryLoggerFactory);
        _Logger = new Logger<SoftwareInstallationService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns null when login is required and the user does not log in. Otherwise it returns the
    /// queued job, or throws for suite items, for a running suite update and for duplicates.
    /// </summary>
    public async Task<ISoftwareInstallation> EnqueueAsync(ISoftwareExt software)
    {
        try
        {
            // The lock is taken before validation, so the duplicate check and the append to _Jobs
            // cannot interleave with another enqueue or with the runner's bookkeeping.
            await WaitForSemaphoreAsync().ConfigureAwait(false);
            // Throws ArgumentNullException or InvalidOperationException. The surrounding finally
            // still releases the lock.
            ValidateParameters(software);
            _Logger.LogInformation("EnqueueAsync entered for software {software} - {version}. loginRequired={loginRequired}",
                software.Name, software.MajorVersion, _SettingsService.IsLoginForSoftwareInstallationNecessary);

            _LoginService ??= _SimpleComponentModelService.GetExportedValue<ILoginServiceContract>();

            // The token applies to this first query only. The second GetLoginStateAsync call
            // below, after navigation, runs without a timeout.
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(_LOGIN_STATE_TIMEOUT_MINUTES)))
            {
                var loginState = await _LoginService.GetLoginStateAsync(cts.Token).ConfigureAwait(false);
                _Logger.LogInformation("Initial login state before enqueue for software {software} - {version}: {isLoggedIn}",
                    software.Name, software.MajorVersion, loginState);

                // Login is enforced only when the setting demands it and the user is not logged
                // in. Otherwise the method goes straight to the type checks.
                if (_SettingsService.IsLoginForSoftwareInstallationNecessary && !loginState)
                {
                    _Logger.LogInformation("Navigating to login page before installation of software {software} - {version}",
                        software.Name, software.MajorVersion);
                    // The flag is raised just around the navigation. The finally block lowers it
                    // again whether login succeeds, fails or throws, so later visits to the login
                    // view are not affected.
                    _LoginService.StartInteractiveLoginOnNextSelection = true;
                    try
                    {
                        // Awaited without ConfigureAwait(false), unlike the surrounding calls, so
                        // the continuation resumes on the captured context.
                        await _RegionNavigationService.ActivateAsync("\\Login");
                        var loginResult = await _LoginService.GetLoginStateAsync().ConfigureAwait(false);
                        _Logger.LogInformation("Login result after navigation for software {software} - {version}: {loginResult}",
                            software.Name, software.MajorVersion, loginResult);

                        // A failed login is not an error: the user gets an alert toast and the
                        // method returns null. The finally blocks still reset the flag and release
                        // the lock.
                        if (!loginResult)
                        {
                            _Logger.LogInformation("EnqueueAsync exits without installation for software {software} - {version} because loginResult was false",
                                software.Name, software.MajorVersion);
                            _NotificationService.AddNotification(
                                new ExtendedNotificationData(
                                    NotificationType.Alert,
                                    new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_LOGIN_REQUIRED_TITLE),
                                    new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_LOGIN_REQUIRED_INSTALLATION_MSG)),
                                removeNotificationToastItemAutomatically: true);
                            return null;
                        }
                    }
                    finally
                    {
                        _LoginService.StartInteractiveLoginOnNextSelection = false;
                    }
                }

                // The type checks run after the login step, so a suite item may still pass through
                // login before it is rejected here.
                if (software.Type == SoftwareType.Suite)
                {
                    _Logger.LogError("Tried to enqueue Suite update into wrong job queue");
                    throw new InvalidOperationException("Suite update cannot be queued here. Use correct enqueue mechanics.");
                }

                // While a suite update is the active job, every other install request is refused
                // rather than queued.
                if (ActiveInstallation?.SoftwareIndexType == SoftwareType.Suite)
                {
                    _Logger.LogError("Tried to execute software installation while Suite update is executed");
                    throw new InvalidOperationException("Software installations cannot be executed while Suite update is running.");
                }

                var stages = CreateSoftwareInstallationStages(software);

                _Logger.LogInformation("Enqueueing installation for software {software} - {version}", software.Name, software.MajorVersion);
                // Builds the SoftwareInstallation, queues it and may start it at once if nothing
                // is running.
                return EnqueueInstallation(stages, software);
            }
        }
        finally
        {
            ReleaseSemaphore();
        }
    }

    /// <summary>
    /// Uses the synchronous Wait. A suite update is accepted only when no job is active, and only
    /// for items of type Suite. Queued entries of the same software are still rejected by
    /// ValidateParameters.
    /// </summary>
    public ISoftwareInstallation EnqueueSuiteUpdate(ISoftwareExt software)
    {
        try
        {
            WaitForSemaphore();
            ValidateParameters(software);

            if (ActiveInstallation != null)
            {
                _Logger.LogError("Tried to execute suite update while other installations of type {type} are executed",
                    ActiveInstallation.SoftwareIndexType);
                throw new InvalidOperationException("Suite update cannot be executed while other software installations or updates are running.");
            }

            if (software.Type != SoftwareType.Suite)
            {
                _Logger.LogError("Tried to execute software installation of type {type} as Suite update ",
                                 software.Type);
                throw new InvalidOperationException("Suite update can only be execute for the suite. Any other software type should be queued by using Enqueue.");
            }

            // The suite stage array copies and runs the suite updater instead of the regular setup
            // stage.
            var stages = CreateSuiteUpdateStages(software);

            var download = EnqueueInstallation(stages, software);
            return download;
        }
        finally
        {
            ReleaseSemaphore();
        }
    }

    /// <summary>
    /// Public, locked wrapper around ContinueInt. The installation must be a SoftwareInstallation,
    /// because ContinueInt casts it.
    /// </summary>
    public void Continue(ISoftwareInstallation installation,
                         ISoftwareExt software)
    {
        try
        {
            WaitForSemaphore();
            ContinueInt(installation, software);
        }
        finally
        {
            ReleaseSemaphore();
        }
    }

    /// <summary>
    /// A queued job is cancelled and removed from _Jobs. When the software is not in the queue, the
    /// call cancels the active job, if any; the active job's software is not compared here.
    /// </summary>
    public void Cancel(ISoftwareExt software)
    {
        try
        {
            WaitForSemaphore();
            SoftwareInstallation installation = _Jobs.FirstOrDefault(job => object.Equals(job.Software, software));
            if (installation != null)
            {
                _Logger.LogDebug("Removed {software} {version} from download queue", software.Name, software.MajorVersion);
                installation.Cancel();
                _Jobs.Remove(installation);
            }
            else
            {
                _Logger.LogDebug("Canceling download for {software} {version}", software.Name, software.MajorVersion);
                _ActiveInstallation?.Cancel();
            }
        }
        finally
        {
            ReleaseSemaphore();
        }
    }

    public async Task ResumeAsync()
    {
        // Checked before the lock is taken. With no stored working directory there is nothing to
        // resume, and the finally block is never reached, so nothing is released either.
        if (string.IsNullOrEmpty(_SettingsService.ActiveInstallationWorkingDirectory))
        {
            return;
        }

        try
        {
            await WaitForSemaphoreAsync().ConfigureAwait(false);
            _Logger.LogInformation("Resuming installation in workspace \"{workspace}\"",
                                    _SettingsService.ActiveInstallationWorkingDirectory);
            // A stored directory that no longer exists clears both the working-directory and
            // updater-path settings, so the next start does not try again.
            if (!_DirectoryService.Exists(_SettingsService.ActiveInstallationWorkingDirectory))
            {
                _Logger.LogWarning("Workspace directory \"{workspace}\" to resume interrupted installation did not exist. Resetting values",
                                   _SettingsService.ActiveInstallationWorkingDirectory);
                _SettingsService.ActiveInstallationWorkingDirectory = string.Empty;
                _SettingsService.UpdaterPath = string.Empty;
                return;
            }

            // Rebuilds the job from the files in the stored directory. A null result means the
            // content could not be used, and the directory is then deleted.
            SoftwareInstallation interruptedInstallation = SoftwareInstallation.Deserialize(_DataEncryptionService,
                                                                                            _FileService,
                                                                                            _SettingsService.ActiveInstallationWorkingDirectory,
                                                                                            _TelemetryLogger);
            if (interruptedInstallation == null)
            {
                _Logger.LogWarning("Workspace directory \"{workspace}\" to resume interrupted installation did not contain valid information, cannot resume installation and cleaning up directory",
                                   _SettingsService.ActiveInstallationWorkingDirectory);
                ClearWorkingDirectory();
                return;
            }

            _Logger.LogDebug("Found software {software} - {version} to resume installation for, waiting for bundle service to update software list",
                                interruptedInstallation.SoftwareName,
                                interruptedInstallation.InstalledFullVersion);
            // Refreshes the software list first, so that the item recorded in the interrupted job
            // can be found in it.
            await _SoftwareDataService.RefreshAsync(false, true).ConfigureAwait(false);

            ISoftwareExt software;
            // Suite jobs match on type and version alone, while add-in and program jobs also need
            // the name to match. Versions are compared as strings: a job stored with version 3.2.1
            // only matches an item whose Version.ToString() gives exactly 3.2.1. Each branch
            // searches a snapshot array of the list.
            switch (interruptedInstallation.SoftwareIndexType)
            {
                case SoftwareType.Suite:
                    software = _SoftwareDataService.SoftwareList.ToArray()
                                                  .FirstOrDefault(s => s.Type == SoftwareType.Suite &&
                                                                       s.Version.ToString() == interruptedInstallation.InstalledFullVersion) as ISoftwareExt;
                    break;
                case SoftwareType.Addin:
                case SoftwareType.Program:
                    software = _SoftwareDataService.SoftwareList.ToArray()
                                                  .FirstOrDefault(s => s.Name == interruptedInstallation.SoftwareName &&
                                                                       s.Version.ToString() == interruptedInstallation.InstalledFullVersion) as ISoftwareExt;
                    break;
                // Any other software type cannot be rebuilt into stages. The user is warned and
                // the directory is removed.
                default:
                    _Logger.LogError("Resume of installation of software type {type} is currently not supported. Cleaning up directory",
                                     interruptedInstallation.SoftwareIndexType);
                    _NotificationService.AddNotification(
                        new ExtendedNotificationData(
                            NotificationType.Warning,
                            new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_INFO_TITLE),
                            new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_RESUMEINFO_FAIL_MSG)),

                        removeNotificationToastItemAutomatically: true);
                    ClearWorkingDirectory();
                    return;
            }

            if (software == null)
            {
                _Logger.LogError("Could not find software to continue installation. Cleaning up directory");
                _NotificationService.AddNotification(
                    new ExtendedNotificationData(
                        NotificationType.Warning,
                        new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_INFO_TITLE),
                        new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_RESUMEINFO_FAIL_MSG)),

                    removeNotificationToastItemAutomatically: true);
                ClearWorkingDirectory();
                return;
            }

            _Logger.LogDebug("Queueing software installation to continue");
            // Called while this method still holds the lock, so ContinueInt and the synchronous
            // start of the job run under it.
            ContinueInt(interruptedInstallation, software);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex,
                             "Failed to resume the interrupted software installation as working directory \"{workspace}\". Cleaning up workspace",
                             _SettingsService.ActiveInstallationWorkingDirectory);
            _NotificationService.AddNotification(
                new ExtendedNotificationData(
                    NotificationType.Warning,
                    new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_INFO_TITLE),
                    new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_RESUMEINFO_FAIL_MSG)),

                removeNotificationToastItemAutomatically: true);
            ClearWorkingDirectory();
        }
        finally
        {
            ReleaseSemaphore();
        }
    }

    /// <summary>
    /// Suite items cannot be uninstalled. Otherwise this builds uninstall stages and queues the job
    /// the same way EnqueueInstallation does, differing only in its log message.
    /// </summary>
    public ISoftwareInstallation EnqueueUninstall(ISoftwareExt software, SoftwareDataSet softwareDataSet)
    {
        try
        {
            WaitForSemaphore();
            ValidateParameters(software);

            if (software.Type == SoftwareType.Suite)
            {
                _Logger.LogError("Tried to execute software uninstall of type {type}",
                                 software.Type);
                throw new InvalidOperationException("Suite can not be uninstalled via the suite");
            }

            var stages = CreateSoftwareUninstallStages(software, softwareDataSet);

            _Logger.LogInformation("Enqueue {software} {version} for uninstall", software.Name, software.MajorVersion);
            // Each job gets its own randomly named subdirectory under the user installations
            // directory. That path is later saved in settings so the job can be resumed.
            var download = new SoftwareInstallation(Path.Combine(WorkingDirectory, _EnvironmentService.GetRandomFileName()),
                                                    stages,
                                                    _DataEncryptionService,
                                                    software.Version.ToString(), // Specifically to match the installed software
                                                    software,
                                                    _FileService,
                                                    _DirectoryService,
                                                    _LoggerFactory);

            _Jobs.Add(download);

            // May start the job at once; the lock held here covers the synchronous part of that
            // start.
            StartNextSoftwareInstallation();
            return download;
        }
        finally
        {
            ReleaseSemaphore();
        }
    }

    /// <summary>
    /// Performs prevalidation for installations and uninstallations. To prevalidate for an installation, this function needs
    /// to be called a first time with isUninstallation = false, and after a successful validation and download with
    /// isUninstallation = true.
    /// </summary>
    /// <param name="software">Software to install/uninstall.</param>
    /// <param name="isUninstallation">Flag indicating an uninstallation check.</param>
    /// <returns>True, in case of succeeding prevalidation, otherwise false.</returns>
    public async Task<bool> PrevalidateAsync(ISoftwareExt software, bool isUninstallation)
    {
        _Logger.LogInformation("Prevalidating {software} ({application} {version}), isUninstallation: {isUninstallation}",
                               software.Version,
                               software.Name,
                               software.MajorVersion, isUninstallation);

        // The raw content of the installation-files description is needed by both branches.
        var installationFiles = software.GetInstallationFilesRawContent();

        FileVerificationResult result;

        // The uninstall check works from the software XML and dependency content; the install
        // check works from the installer's local directory. Only the result element of the
        // returned data is used.
        if (isUninstallation)
        {
            string dependencies = software.GetDependenciesRawContent();
            string xmlContent = software.GetSoftwareRawContent();

            _Logger.LogInformation("Prevalidating uninstallation for {software}", software.Name);
            var uninstallerData = await _FileVerificationService.GetValidUninstallerPathAsync(xmlContent, dependencies, installationFiles).ConfigureAwait(false);
            result = uninstallerData.result;
        }
        else
        {
            // Finds the file whose name equals the installer name, using a culture-invariant,
            // case-sensitive comparison, and takes the directory of its local path. When no file
            // matches, ?. yields null and Path.GetDirectoryName passes the null on.
            string path = PathHelpers.NormalizePathOrUrl(Path.GetDirectoryName(software.InstallationFiles.Files
                                          .FirstOrDefault(f => f.Name.Equals(software.InstallationFiles.Installer, StringComparison.InvariantCulture))?.LocalPath));

            _Logger.LogInformation("Prevalidating installation for {software}", software.Name);
            var installerData = await _FileVerificationService.GetValidInstallerPathAsync(path, installationFiles).ConfigureAwait(false);
            result = installerData.result;
        }

        _Logger.LogInformation("Prevalidation has result: {result}", result);

        // Only FileVerificationResult.Success counts as success. Every other result, including
        // warnings, returns false.
        return result == FileVerificationResult.Success;
    }
    /// <summary>
    /// Caller must hold the lock. The installation is cast to the concrete SoftwareInstallation, so
    /// any other implementation throws InvalidCastException. Stages are rebuilt from the current
    /// software item and attached with Initialize before the job is queued and possibly started.
    /// </summary>
    private void ContinueInt(ISoftwareInstallation installation, ISoftwareExt software)
    {
        _Logger.LogInformation("Continuing installation of software {software} {version}", software.Name, installation.InstalledFullVersion);

        SoftwareInstallation restoredInstallation = (SoftwareInstallation)installation;

        IInstallationStage[] stages;
        switch (installation.SoftwareIndexType)
        {
            case SoftwareType.Suite:
                stages = CreateSuiteUpdateStages(software);
                break;
            case SoftwareType.Addin:
            case SoftwareType.Program:
                stages = CreateSoftwareInstallationStages(software);
                break;
            default:
                _Logger.LogError("The software type {type} is unknown and cannot be continued",
                                 installation.SoftwareIndexType);
                // Throwing here lets ResumeAsync's catch warn the user and clear the directory.
                // Continue passes the exception to its caller after releasing the lock.
                throw new InvalidOperationException($"The software type {installation.SoftwareIndexType} is unknown and cannot be continued.");
        }

        restoredInstallation.Initialize(stages, _DataEncryptionService, software, _FileService, _DirectoryService, _LoggerFactory);
        _Jobs.Add(restoredInstallation);

        StartNextSoftwareInstallation();
    }

    /// <summary>
    /// Stage order: download, validate the downloaded files, run setup, clean up, then refresh the
    /// software list. Only the last stage uses StageExecution.Regular. The name and version lambdas
    /// are evaluated when a stage calls them, so the display name follows the culture setting
    /// current at that time.
    /// </summary>
    private IInstallationStage[] CreateSoftwareInstallationStages(ISoftwareExt software)
    {
        return
        [
            new DownloadStage(_ALL_APPLICATION_SOFTWARE,
                              software,
                              _FileService,
                              _CheckSumService,
                              _DownloadJobService,
                              _NotificationService,
                              _LoggerFactory,
                              () => software.OneLineDisplayName[_SettingsService.Culture],
                              () => software.Version.ToString(),
                              StageExecution.Important),
            new ValidationStage(software,
                                _CheckSumService,
                                _NotificationService,
                                _NotificationActionFactoryService,
                                _LoggerFactory,
                                () => software.OneLineDisplayName[_SettingsService.Culture],
                                () => software.Version.ToString(),
                                StageExecution.Important),
            new SetupStage(_ALL_APPLICATION_SOFTWARE,
                           software,
                           _InstallationJobFactoryService,
                           _LoggerFactory,
                           _EnvironmentService,
                           _RegistryService,
                           () => software.OneLineDisplayName[_SettingsService.Culture],
                           () => software.Version.ToString(),
                           StageExecution.Important),
            new CleanupStage(software,
                             _DirectoryService,
                             _LoggerFactory,
                             _NotificationService,
                             () => software.OneLineDisplayName[_SettingsService.Culture],
                             () => software.Version.ToString(),
                             StageExecution.Important),
            new UpdateSoftwareStage(_SoftwareDataService,
                                    _LoggerFactory,
                                    _NotificationService,
                                    _SoftwareSerializationService,
                                    preserveLocalReleaseNotesAsync: () => _RootModel.PreserveLocalReleaseNotesAsync(software.Name, software.MajorVersion, software.Version.ToString()),
                                    () => software.OneLineDisplayName[_SettingsService.Culture],
                                    () => software.Version.ToString(),
                                    StageExecution.Regular),
        ];
    }

    /// <summary>
    /// Same download and validation start as a normal install. The updater is then copied into the
    /// working directory, the suite setup runs and the copied updater is cleaned up before the
    /// general cleanup. Every stage is Important, and no stage refreshes the software list.
    /// </summary>
    private IInstallationStage[] CreateSuiteUpdateStages(ISoftwareExt software)
    {
        return
        [
            new DownloadStage(_ALL_APPLICATION_SOFTWARE,
                              software,
                              _FileService,
                              _CheckSumService,
                              _DownloadJobService,
                              _NotificationService,
                              _LoggerFactory,
                              () => software.OneLineDisplayName[_SettingsService.Culture],
                              () => software.Version.ToString(),
                              StageExecution.Important),
            new ValidationStage(software,
                                _CheckSumService,
                                _NotificationService,
                                _NotificationActionFactoryService,
                                _LoggerFactory,
                                () => software.OneLineDisplayName[_SettingsService.Culture],
                                () => software.Version.ToString(),
                                StageExecution.Important),
            new CopySuiteUpdaterStage(WorkingDirectory,
                                      _EnvironmentService,
                                      _SettingsService,
                                      _DirectoryService,
                                      _FileVerificationService,
                                      _LoggerFactory,
                                      () => software.OneLineDisplayName[_SettingsService.Culture],
                                      () => software.Version.ToString(),
                                      StageExecution.Important),
            new SuiteSetupStage(software,
                                _SettingsService,
                                _ProcessService,
                                _EnvironmentService,
                                _LoggerFactoryService,
                                _LoggerFactory,
                                () => software.OneLineDisplayName[_SettingsService.Culture],
                                () => software.Version.ToString(),
                                StageExecution.Important),
            new SuiteUpdaterCleanupStage(_SettingsService,
                                         _DirectoryService,
                                         _LoggerFactory,
                                         () => software.OneLineDisplayName[_SettingsService.Culture],
                                         () => software.Version.ToString(),
                                         StageExecution.Important),
            new CleanupStage(software,
                             _DirectoryService,
                             _LoggerFactory,
                             _NotificationService,
                             () => software.OneLineDisplayName[_SettingsService.Culture],
                             () => software.Version.ToString(),
                             StageExecution.Important),
        ];
    }

    /// <summary>
    /// Only two stages change the system, uninstall setup and uninstall cleanup, followed by a list
    /// refresh. The lambdas tolerate a null software item: the release-notes callback returns a
    /// completed task and the name and version resolve to null.
    /// </summary>
    private IInstallationStage[] CreateSoftwareUninstallStages(ISoftwareExt software, SoftwareDataSet softwareDataSet)
    {
        return
        [
            new UninstallSetupStage(_ALL_APPLICATION_SOFTWARE,
                                    software,
                                    _InstallationJobFactoryService,
                                    _LoggerFactory,
                                    _RegistryService,
                                    _TelemetryLoggerFactory,
                                    _NotificationService,
                                    () => ((ISoftwareItemName)software)?.OneLineDisplayName[_SettingsService.Culture],
                                    () => software?.Version.ToString(),
                                    StageExecution.Important),

            new UninstallCleanupStage(software,
                                      softwareDataSet,
                                      _DirectoryService,
                                      _FileService,
                                      _RegistryService,
                                      _EnvironmentService,
                                      _SettingsService,
                                      _LoggerFactory,
                                      () => ((ISoftwareItemName)software)?.OneLineDisplayName[_SettingsService.Culture],
                                      () => software?.Version.ToString(),
                                      StageExecution.Important),

            new UpdateSoftwareStage(_SoftwareDataService,
                                    _LoggerFactory,
                                    _NotificationService,
                                    _SoftwareSerializationService,
                                    preserveLocalReleaseNotesAsync: () => software == null ? Task.CompletedTask :  _RootModel.PreserveLocalReleaseNotesAsync(software.Name, software.MajorVersion, software.Version.ToString()),
                                    () => ((ISoftwareItemName)software)?.OneLineDisplayName[_SettingsService.Culture],
                                    () => software?.Version.ToString(),
                                    StageExecution.Regular),
        ];
    }

    /// <summary>
    /// Creates the job in a random subdirectory of WorkingDirectory, appends it to _Jobs and tries
    /// to start it. Caller must hold the lock.
    /// </summary>
    private SoftwareInstallation EnqueueInstallation(IInstallationStage[] stages, ISoftwareExt software)
    {
        _Logger.LogInformation("Enqueue {software} {version} for download and installation",
                               software.Name, software.Version);
        var download = new SoftwareInstallation(Path.Combine(WorkingDirectory, _EnvironmentService.GetRandomFileName()),
                                                stages,
                                                _DataEncryptionService,
                                                software.Version.ToString(), // Specifically to match the installed software
                                                software,
                                                _FileService,
                                                _DirectoryService,
                                                _LoggerFactory);

        _Jobs.Add(download);

        StartNextSoftwareInstallation();
        return download;
    }

    /// <summary>
    /// Caller must hold the lock, since it reads _Jobs and the active job. Software counts as a
    /// duplicate when object.Equals, which defers to the type's Equals override, matches any queued
    /// job or the active job.
    /// </summary>
    private void ValidateParameters(ISoftwareExt software)
    {
        ArgumentNullException.ThrowIfNull(software, nameof(software));

        SoftwareInstallation activeInstallation = (SoftwareInstallation)ActiveInstallation;

        if (_Jobs.Any(job => object.Equals(job.Software, software)) ||
            (activeInstallation != null &&
            object.Equals(activeInstallation.Software, software)))
        {
            throw new InvalidOperationException($"There is already an active installation for this the software {software.Name}.");
        }
    }

    /// <summary>
    /// Enqueue paths call this without awaiting it while they hold the lock. It runs synchronously
    /// up to the first incomplete await, so taking the head of _Jobs and setting the active job
    /// happen under the caller's lock. Exceptions rethrown below surface only through the returned
    /// task.
    /// </summary>
    private async Task StartNextSoftwareInstallation()
    {
        SoftwareInstallation softwareInstallation = _ActiveInstallation;
        _Logger.LogDebug("Checking for queued install or uninstall jobs");

        // Starts something only when nothing is active and the queue is not empty; otherwise the
        // call only logs.
        if (softwareInstallation == null &&
            _Jobs.Count > 0)
        {
            _Logger.LogDebug("Found {count} of open install or uninstall jobs, trying to start next job", _Jobs.Count);

            // Stays false until just before ExecuteAsync. The catch blocks notify the user only
            // for failures that happen once execution has begun.
            bool installationExecutionStarted = false;
            try
            {
                _Logger.LogDebug("Trying to get next queued installation command");
                softwareInstallation = _Jobs[0];
                // Removing the head before execution keeps the running job out of _Jobs.
                // ValidateParameters therefore checks the active job separately.
                _Jobs.RemoveAt(0);

                _Logger.LogInformation("Starting installation for {software} {version}",
                                      softwareInstallation.Software.Name,
                                      softwareInstallation.InstalledFullVersion);
                // Setting the active job before execution lets concurrent enqueues see it.
                // EnqueueSuiteUpdate uses it to refuse work, and EnqueueAsync uses it to refuse
                // work while a suite update runs.
                SetNewInstallationInfo(softwareInstallation);

                _Logger.LogDebug("Setting active installation working directory to {directory}",
                                 softwareInstallation.WorkingDirectory);
                // Persisting the directory lets ResumeAsync find and rebuild the job if the
                // process stops before the finally block clears it.
                _SettingsService.ActiveInstallationWorkingDirectory = softwareInstallation.WorkingDirectory;

                _Logger.LogDebug("Executing installation for {software} {version} and waiting for it to finish",
                                    softwareInstallation.Software.Name, softwareInstallation.InstalledFullVersion);
                installationExecutionStarted = true;
                // From here the job runs outside the lock: the enqueueing caller releases the lock
                // once this method returns at its first pending await.
                await softwareInstallation.ExecuteAsync();
                _Logger.LogDebug("Installation of {software} finished with state {state}",
                                 ActiveInstallation.SoftwareName, ActiveInstallation.State);
            }
            catch (AggregateException ex)
            {
                _Logger.LogError(ex,
                                 "Failed to execute installation for {application} - {version}",
                                 softwareInstallation?.Software.Name,
                                 softwareInstallation?.Software.Version);

                if (installationExecutionStarted)
                {
                    _NotificationService.AddNotification(
                        new ExtendedNotificationData(
                            NotificationType.Warning,
                            new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_INFO_TITLE),
                            new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_NOK, new StringSerializableLocalizationData(softwareInstallation.Software.Name))),
                        removeNotificationToastItemAutomatically: true);
                }

                if (ex.InnerException is InvalidOperationException)
                {
                    throw;
                }
            }
            catch (InvalidOperationException ex)
            {
                _Logger.LogError(ex,
                                 "Failed to execute installation for {application} - {version}",
                                 softwareInstallation?.Software.Name,
                                 softwareInstallation?.Software.Version);
                throw;
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex,
                                 "Failed to execute installation for {application} - {version}",
                                 softwareInstallation?.Software.Name,
                                 softwareInstallation?.Software.Version);
                if (installationExecutionStarted)
                {
                    _NotificationService.AddNotification(
                        new ExtendedNotificationData(
                            NotificationType.Warning,
                            new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_INFO_TITLE),
                            new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_NOK, new StringSerializableLocalizationData(softwareInstallation.Software.Name))),
                        removeNotificationToastItemAutomatically: true);
                }
            }
            finally
            {
                // Retakes the lock before touching shared state. Because WaitAsync is used, a job
                // that finished synchronously waits here until the enqueueing caller has released
                // the lock.
                await WaitForSemaphoreAsync().ConfigureAwait(false);
                try
                {
                    if (softwareInstallation != null)
                    {
                        _Logger.LogInformation("Finished installation {software} {version} with state {state}",
                                               softwareInstallation.Software.Name,
                                               softwareInstallation.InstalledFullVersion,
                                               softwareInstallation.State);
                    }

                    _Logger.LogDebug("Deleting active installation working directory at {directory}",
                                     (_SettingsService.ActiveInstallationWorkingDirectory));
                    try
                    {
                        // A failed delete is only logged. The setting is cleared on the next line
                        // anyway, so the directory is not offered for resume again.
                        _DirectoryService.Delete(_SettingsService.ActiveInstallationWorkingDirectory, true);
                    }
                    catch (Exception ex)
                    {
                        _Logger.LogError(ex, "Deleting active installation working directory at {directory} failed",
                                         _SettingsService.ActiveInstallationWorkingDirectory);
                    }
                    _SettingsService.ActiveInstallationWorkingDirectory = string.Empty;

                    // Clearing the active job before the recursive call below is what lets that
                    // call pick the next queued job.
                    SetNewInstallationInfo(null);

                    // Starts the next job while this block holds the lock, just as the enqueue
                    // paths do. The lock is released in the inner finally when the call returns.
                    StartNextSoftwareInstallation();
                }
                finally
                {
                    ReleaseSemaphore();
                }
            }
        }
        else
        {
            _Logger.LogDebug("No queued install or uninstall jobs or another job is running: {count} jobs queued, active installation: {installation}", _Jobs.Count, softwareInstallation?.SoftwareName);
        }
    }

    /// <summary>
    /// Exceptions thrown by property-changed listeners are caught and logged, so a failing listener
    /// cannot stop the active job from being set or the queue from advancing.
    /// </summary>
    private void SetNewInstallationInfo(SoftwareInstallation softwareInstallation)
    {
        string fromInfo = _ActiveInstallation?.SoftwareName;
        string toInfo = softwareInstallation?.SoftwareName;
        _Logger.LogDebug("Setting active installation state from {from} to {to}", fromInfo, toInfo);
        _ActiveInstallation = softwareInstallation;
        try
        {
            OnPropertyChanged(nameof(ActiveInstallation));
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to notify listeners about active installation change from {from} to {to}", fromInfo, toInfo);
        }
    }

    /// <summary>
    /// The finally block resets both the working-directory and updater-path settings even when
    /// deletion fails. The user is then alerted, but ResumeAsync will not try the same directory
    /// again.
    /// </summary>
    private void ClearWorkingDirectory()
    {
        try
        {
            _Logger.LogDebug("Cleanup installation working directory");
            _DirectoryService.Delete(_SettingsService.ActiveInstallationWorkingDirectory, true);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Cleanup of interrupted installation at {workspace} failed",
                                 _SettingsService.ActiveInstallationWorkingDirectory);
            _NotificationService.AddNotification(
                new NotificationData(
                    NotificationType.Alert,
                    new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_INFO_TITLE),
                    new ResourcesSerializableLocalizationData(LocalizationKey.KSID_NTF_INSTALLATION_RESUMEINFO_CLEANUP_FAIL_MSG)));
        }
        finally
        {
            _SettingsService.ActiveInstallationWorkingDirectory = string.Empty;
            _SettingsService.UpdaterPath = string.Empty;
        }
    }

    private void ReleaseSemaphore()
    {
        // Each Release must pair with one completed Wait or WaitAsync. An extra release exceeds
        // the maximum count of 1 and throws SemaphoreFullException.
        _Semaphore.Release();
    }

    private async Task WaitForSemaphoreAsync()
    {
        await _Semaphore.WaitAsync().ConfigureAwait(false);
    }

    private void WaitForSemaphore()
    {
        _Semaphore.Wait();
    }
    #endregion

    #region Properties
    public ISoftwareInstallation ActiveInstallation
    {
        get { return _ActiveInstallation; }
    }

    /// <summary>
    /// Parent directory of every job's randomly named working directory. The suite updater stages
    /// also receive it.
    /// </summary>
    private string WorkingDirectory => _EnvironmentService.SuiteAppUserInstallationsDirectory;
    #endregion
}
