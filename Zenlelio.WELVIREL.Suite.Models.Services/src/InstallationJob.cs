/*
 * Runs one installation or uninstallation of a setup and turns its outcome into a JobState.
 * ExecuteAsync picks the elevated path through an elevated job from the factory, or the local path
 * that starts the verified setup file directly. The elevated path falls back to the local path
 * when no elevated job can be created, or when it ends with an install-failure code and the user
 * agrees to continue. Both paths wait for the setup through a process monitor or by other means,
 * then pass the exit code to ValidateExitCode, which maps it to a state and raises user
 * notifications. Cancel works only while the job has not yet been started.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.ServiceModel;
	using System.Threading;
	using System.Threading.Tasks;
	using Microsoft.Extensions.Logging;
	using Suite.Base;
	using Suite.Common;
	using Suite.Common.Helpers;
	using Suite.Common.Services;
	using Suite.Contracts.Services;
	using Suite.Models.Helpers;
	using Suite.Resources;
	using UI;
	using FileVerificationResult = Suite.Contracts.Services.FileVerificationResult;

	/// <summary>
	/// JobState changes go through SetProperty of the base class, so every state change made here
	/// goes through that single setter.
	/// </summary>
	internal class InstallationJob : NotifyPropertyChanged, IInstallationJob
	{
		/// <summary>
		/// Milliseconds that WaitForChildProcesses sleeps between polls of the child process list.
		/// </summary>
		private const int _CHILDREN_WAIT_TIME = 1000;

		private readonly string _RequestingServiceName;
		private readonly IProcessServiceContract _ProcessService;
		private readonly IElevatedJobFactoryServiceContract _ElevatedJobFactory;
		private readonly INotificationServiceContract _NotificationService;
		private readonly INotificationPersistenceRuleFactoryServiceContract _NotificationPersistenceRuleFactoryService;
		private readonly IWmiServiceContract _WmiService;
		private readonly ISuiteMessageBoxDialogServiceContract _SuiteDialogService;
		private readonly IFileVerificationServiceContract _FileVerificationService;
		private readonly ISettingsServiceContract _SettingsService;
		private readonly IProcessMonitorFactoryServiceContract _ProcessMonitorFactoryService;

		/// <summary>
		/// When true, the elevated-job path is tried first, and any local start also gets the runas
		/// verb in CreateProcessStartInfo.
		/// </summary>
		private readonly bool _RunAsAdmin;
		private readonly bool _UseShellExecute;
		private readonly bool _IsUninstall;
		/// <summary>
		/// Only decides which telemetry event LogLegacyFileVerificationTelemetryIfRequired writes;
		/// when true, no such event is written.
		/// </summary>
		private readonly bool _IsRelevantDataSigned;
		private readonly string _BasePathToSetup;
		/// <summary>
		/// Passed to both the install and the uninstall verification and to the elevated job, but
		/// required non-empty only for installs.
		/// </summary>
		private readonly string _InstallationFilesContent;
		private readonly string _DependenciesContent;
		private readonly string _SoftwareContent;

		private JobState _JobState;

		private readonly ILogger<InstallationJob> _Logger;
		private readonly ITelemetryLogger<InstallationJob> _TelemetryLogger;

		public JobState JobState
		{
			get => _JobState;
			private set => SetProperty(ref _JobState, value);
		}

		/// <summary>
		/// Every service dependency except loggerFactory is rejected with ArgumentNullException
		/// when null. The content arguments depend on the mode: an install needs basePathToSetup
		/// and installationFilesContent, and an uninstall needs dependenciesContent and
		/// softwareContent. For example, isUninstall true with softwareContent null throws
		/// ArgumentException. The job starts in the default JobState and does no work until
		/// ExecuteAsync is called.
		/// </summary>
		public InstallationJob(string requestingServiceName,
			IProcessServiceContract processService,
			IElevatedJobFactoryServiceContract elevatedJobFactory,
			ILoggerFactory loggerFactory,
			INotificationServiceContract notificationService,
			INotificationPersistenceRuleFactoryServiceContract notificationPersistenceRuleFactoryService,
			IWmiServiceContract wmiService,
			ISuiteMessageBoxDialogServiceContract suiteDialogService,
			ISettingsServiceContract settingsService,
			ITelemetryLoggerFactory telemetryLoggerFactory,
			IFileVerificationServiceContract fileVerificationService,
			IProcessMonitorFactoryServiceContract processMonitorFactoryService,
			bool isRelevantDataSigned,
			bool runAsAdmin,
			bool useShellExecute = true,
			bool isUninstall = false,
			string basePathToSetup = null,
			string installationFilesContent = null,
			string dependenciesContent = null,
			string softwareContent = null)
		{
			_Logger = new Logger<InstallationJob>(loggerFactory);
			_SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
			_TelemetryLogger = new TelemetryLogger<InstallationJob>(telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory)));
			_RequestingServiceName = requestingServiceName ?? throw new ArgumentNullException(nameof(requestingServiceName));
			_ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
			_ElevatedJobFactory = elevatedJobFactory ?? throw new ArgumentNullException(nameof(elevatedJobFactory));
			_NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
			_NotificationPersistenceRuleFactoryService = notificationPersistenceRuleFactoryService ?? throw new ArgumentNullException(nameof(notificationPersistenceRuleFactoryService));
			_WmiService = wmiService ?? throw new ArgumentNullException(nameof(wmiService));
			_SuiteDialogService = suiteDialogService ?? throw new ArgumentNullException(nameof(suiteDialogService));
			_FileVerificationService = fileVerificationService ?? throw new ArgumentNullException(nameof(fileVerificationService));
			_ProcessMonitorFactoryService = processMonitorFactoryService ?? throw new ArgumentNullException(nameof(processMonitorFactoryService));

			_RunAsAdmin = runAsAdmin;
			_IsRelevantDataSigned = isRelevantDataSigned;
			_UseShellExecute = useShellExecute;
			_IsUninstall = isUninstall;
			_BasePathToSetup = basePathToSetup;
			_InstallationFilesContent = installationFilesContent;
			_DependenciesContent = dependenciesContent;
			_SoftwareContent = softwareContent;

			// Null was already rejected above, so this check only catches an empty string.
			if (string.IsNullOrEmpty(requestingServiceName))
			{
				throw new ArgumentException("An empty service name is not allowed.", nameof(requestingServiceName));
			}

			if (isUninstall == false && (string.IsNullOrEmpty(installationFilesContent) || string.IsNullOrEmpty(basePathToSetup)))
			{
				throw new ArgumentException("An empty basePathToSetup or installation files content is not allowed.", nameof(installationFilesContent));
			}

			if (isUninstall && (string.IsNullOrEmpty(dependenciesContent) || string.IsNullOrEmpty(softwareContent)))
			{
				throw new ArgumentException("An empty dependencies or software content is not allowed for uninstall.");
			}

			_Logger.LogDebug("{requestingServiceName}: Created installation job for {path}", _RequestingServiceName, _BasePathToSetup);
		}

		/// <summary>
		/// A job canceled beforehand returns Canceled without running. Setting InProgress before
		/// any work begins makes later Cancel calls throw. Exceptions from either path are turned
		/// into states here and do not reach the caller. Win32Exception is split by native code,
		/// and every other exception becomes Failed with a generic error notification.
		/// </summary>
		public async Task<JobState> ExecuteAsync()
		{
			if (JobState == JobState.Canceled)
			{
				_Logger.LogDebug("{requestingServiceName}: Job already canceled, cannot start installation", _RequestingServiceName);
				return JobState;
			}

			JobState installerJobState;
			try
			{
				JobState = JobState.InProgress;

				installerJobState = _RunAsAdmin
					? await RunAsAdminProcess()
						.ConfigureAwait(false)
					: await RunAsLocalProcess()
						.ConfigureAwait(false);
			}
			catch (Win32Exception ex)
			{
				switch ((uint)ex.NativeErrorCode)
				{
					// Process.Start with the runas verb raises this code when the elevation prompt
					// is declined, so the case is treated as a user cancel without a notification.
					case ExitCodes.Win32ErrorCodes.ERROR_CANCELED:
						_Logger.LogInformation(ex, "{requestingServiceName}: Installation canceled by user ({exitCode})", _RequestingServiceName, ex.NativeErrorCode);
						installerJobState = JobState.Canceled;
						break;
					// A reboot-required Win32 error counts as a finished run. The notification
					// text depends on the mode, and its persistence rule comes from the factory's
					// system-rebooted rule.
					case ExitCodes.Win32ErrorCodes.ERROR_SUCCESS_REBOOT_REQUIRED:
						if (_IsUninstall)
						{
							_Logger.LogInformation("Uninstall done but reboot is required");
							_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Information,
								new ResourcesSerializableLocalizationData(LocalizationKey.Key_RebootRequiredForUninstall),
								new ResourcesSerializableLocalizationData(LocalizationKey.Key_RebootRequiredForUninstallText),
								persistenceRule: _NotificationPersistenceRuleFactoryService.CreateSystemRebootedNotificationPersistenceRule()),
								true);
						}
						else
						{
							_Logger.LogInformation("Installation done but reboot is required");
							_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Information,
								new ResourcesSerializableLocalizationData(LocalizationKey.Key_Information),
								new ResourcesSerializableLocalizationData(LocalizationKey.Key_RebootRequiredForInstallationText),
								persistenceRule: _NotificationPersistenceRuleFactoryService.CreateSystemRebootedNotificationPersistenceRule()),
								true);
						}

						return JobState.Rebooting;
					// The error notification shows the native error code formatted with the
					// invariant culture.
					default:
						installerJobState = JobState.Failed;
						_Logger.LogError(ex, "{requestingServiceName}: Installation failed", _RequestingServiceName);
						_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
							new ResourcesSerializableLocalizationData(LocalizationKey.Key_Error),
							new ResourcesSerializableLocalizationData(LocalizationKey.Key_StandardError, new StringSerializableLocalizationData(ex.NativeErrorCode.ToString(CultureInfo.InvariantCulture)))),
							true);
						break;
				}
			}
			catch (Exception ex)
			{
				installerJobState = JobState.Failed;
				_Logger.LogError(ex, "{requestingServiceName}: Installation failed", _RequestingServiceName);
				_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_Error),
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_StandardException)),
					true);
			}

			// Publishes the final state through the property so listeners see the change, then
			// returns the same value.
			JobState = installerJobState;
			return JobState;
		}

		/// <summary>
		/// Builds an elevated job named after the operation and passes it the current process's
		/// session id as a string. An uninstall passes the software, dependencies and installation
		/// files content. An install passes the base path and the installation files content.
		/// </summary>
		private async Task<JobState> RunAsAdminProcess()
		{
			IElevatedJob elevatedJob;
			if (_IsUninstall)
			{
				_Logger.LogInformation("{requestingServiceName}: Generating uninstall job to run with elevated rights", _RequestingServiceName);
				elevatedJob = await _ElevatedJobFactory.CreateElevatedJobAsync("Uninstallation",
					Process.GetCurrentProcess().SessionId.ToString(CultureInfo.InvariantCulture),
					_SoftwareContent,
					_DependenciesContent,
					_InstallationFilesContent)
					.ConfigureAwait(false);
			}
			else
			{
				_Logger.LogInformation("{requestingServiceName}: Generating install job to run with elevated rights", _RequestingServiceName);
				elevatedJob = await _ElevatedJobFactory.CreateElevatedJobAsync("Installation",
					Process.GetCurrentProcess().SessionId.ToString(CultureInfo.InvariantCulture),
					_BasePathToSetup,
					_InstallationFilesContent)
					.ConfigureAwait(false);
			}

			// A null job means elevation could not be set up, so the same work runs through the
			// local path, which still asks for elevation through the runas verb.
			if (elevatedJob is null)
			{
				_Logger.LogError("{requestingServiceName}: Could not create elevated job. Executing with local rights", _RequestingServiceName);
				return await RunAsLocalProcess()
					.ConfigureAwait(false);
			}

			LogLegacyFileVerificationTelemetryIfRequired();

			uint exitCode;
			// The monitor is created and started before the elevated job runs. The flag StartAsync
			// returns decides how the exit code is obtained later. The monitor is disposed when
			// this block ends.
			using (var monitor = _ProcessMonitorFactoryService.CreateProcessMonitor())
			{
				CreateProcessMonitorWarning(monitor.EventWatcherCreated);
				var mustSearchForProcess = await monitor.StartAsync(true)
					.ConfigureAwait(false);
				var (executed, pid) = await elevatedJob.ExecuteAndGetPidAsync()
					.ConfigureAwait(false);
				// A job that did not execute is given the install-failure code, which leads to the
				// dialog below that offers the local path.
				if (executed == false)
				{
					exitCode = ExitCodes.MsiExitCodes.ERROR_INSTALL_FAILURE;
				}
				else
				{
					// Bringing the started process's main window to the front is best effort: a
					// missing process or an unmoved window is only logged.
					var suiteProcess = _ProcessService.GetProcessById(pid);
					if (suiteProcess is null)
					{
						_Logger.LogWarning("Process '{pid}' could not found", pid);
					}
					else
					{
						var suiteProcessMainWindowMoved = await suiteProcess.TryMoveMainWindowToForegroundAsync()
							.ConfigureAwait(false);
						if (suiteProcessMainWindowMoved == false)
						{
							_Logger.LogWarning("Main window of process '{pid}' could not be moved to foreground", pid);
						}
					}

					// When the monitor reports it must search for the process, it also supplies
					// the exit code. Otherwise a second elevated job named WaitForProcess is
					// created with the pid, and the second item of its result is used as the exit
					// code. For example, a result of (true, 5) gives exit code 5, and (false,
					// anything) gives the install-failure code.
					if (mustSearchForProcess)
					{
						exitCode = await monitor.WaitForExitAsync(pid)
							.ConfigureAwait(false);
					}
					else
					{
						elevatedJob = await _ElevatedJobFactory.CreateElevatedJobAsync("WaitForProcess", pid.ToString(CultureInfo.InvariantCulture))
							.ConfigureAwait(false);
						(executed, pid) = await elevatedJob.ExecuteAndGetPidAsync()
							.ConfigureAwait(false);
						exitCode = executed ? (uint)pid : ExitCodes.MsiExitCodes.ERROR_INSTALL_FAILURE;
					}
				}
			}

			_Logger.LogDebug("{requestingServiceName}: un/installation exit code: {exitCode}", _RequestingServiceName, exitCode);
			// Any install-failure code lands here, whether it came from the elevated job not
			// running or from the installer itself. The dialog asks whether to run locally
			// instead. Cancel ends the job as Canceled, and OK reruns the work through
			// RunAsLocalProcess.
			if (exitCode == ExitCodes.MsiExitCodes.ERROR_INSTALL_FAILURE)
			{
				var messageBox = _SuiteDialogService.CreateUIMessageBox();
				if (_IsUninstall)
				{
					messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.Key_UninstallationRequiresAdministrativeRights);
					messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.Key_StartUninstallerForLocalPcText);
				}
				else
				{
					messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.Key_InstallationRequiresAdministrativeRights);
					messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.Key_StartInstallerForLocalPcText);
				}

				messageBox.Instruction = ResourcesLocalization.Localize(_IsUninstall ? LocalizationKey.Key_UninstallationRequiresAdministrativeRights : LocalizationKey.Key_InstallationRequiresAdministrativeRights);
				messageBox.Text = ResourcesLocalization.Localize(_IsUninstall ? LocalizationKey.Key_StartUninstallerForLocalPcText : LocalizationKey.Key_StartInstallerForLocalPcText);
				messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK));
				messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL));
				messageBox.Icon = EUIMessageBoxIcon.WARNING;
				messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.Key_ProceedQuestion, CultureInfo.CurrentCulture);
				messageBox.ShowDialog();

				if (messageBox.Result == EUIMessageBoxResult.CANCEL)
				{
					JobState = JobState.Canceled;
					return JobState;
				}

				return await RunAsLocalProcess()
					.ConfigureAwait(false);
			}

			// Every other code, including success, is mapped by ValidateExitCode.
			return ValidateExitCode(exitCode);
		}

		/// <summary>
		/// Only a NotStarted job can be canceled. For example, a second Cancel call sees Canceled
		/// rather than NotStarted and throws, just like a call made after ExecuteAsync has started.
		/// </summary>
		public void Cancel()
		{
			if (JobState == JobState.NotStarted)
			{
				JobState = JobState.Canceled;
			}
			else
			{
				throw new InvalidOperationException("You can't cancel an already started installation.");
			}
		}

		/// <summary>
		/// Writes telemetry only for data that is not signed. The event records whether legacy file
		/// verification was used, or would have been needed, according to the setting. Both paths
		/// call this only after launching: after the elevated job is created, or after the local
		/// process has started.
		/// </summary>
		private void LogLegacyFileVerificationTelemetryIfRequired()
		{
			if (_IsRelevantDataSigned)
			{
				return;
			}

			if (_SettingsService.UseLegacyFileVerification)
			{
				_TelemetryLogger.LogInformation(TelemetryEventIds.LegacyFileVerificationUsedId,
					"Legacy file verification was used for {operation}",
					_IsUninstall ? "uninstallation" : "installation");
			}
			else
			{
				_TelemetryLogger.LogInformation(TelemetryEventIds.LegacyFileVerificationWouldBeNecessaryId,
					"Legacy file verification would be necessary for {operation}",
					_IsUninstall ? "uninstallation" : "installation");
			}
		}

		/// <summary>
		/// A missing event watcher does not stop the run. The user gets a warning notification with
		/// no persistence rule and the false flag, and a telemetry warning is written.
		/// </summary>
		private void CreateProcessMonitorWarning(bool created)
		{
			if (created == false)
			{
				_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Warning,
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_NotificationCaption_SetupProcessInformationNotAvailable),
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_WmiServiceNotAvailableForSetupText),
					persistenceRule: null),
					false);
				_TelemetryLogger.LogWarning(TelemetryEventIds.WmiServiceNotAvailable, "Event watcher could not be created. Process monitor will not work as expected");
			}
		}

		/// <summary>
		/// Verifies the setup file first and returns Canceled when verification or the user rejects
		/// it. It then starts the file through the process service while a monitor runs. If the
		/// start fails, it returns Failed with an error notification, and the using block disposes
		/// the monitor. Otherwise the exit code is passed to ValidateExitCode.
		/// </summary>
		private async Task<JobState> RunAsLocalProcess()
		{
			var (success, fileToExecute, arguments) = await IsExecutionAllowed()
				.ConfigureAwait(false);

			if (success == false)
			{
				return JobState.Canceled;
			}

			var startInfo = CreateProcessStartInfo(fileToExecute, arguments);

			uint exitCode;
			using (var monitor = _ProcessMonitorFactoryService.CreateProcessMonitor())
			{
				CreateProcessMonitorWarning(monitor.EventWatcherCreated);
				var mustSetProcessMonitorFunctionExitCode = await monitor.StartAsync(false)
					.ConfigureAwait(false);

				_Logger.LogInformation("{requestingServiceName}: Starting file {file} with arguments {arguments}", _RequestingServiceName, startInfo.FileName, startInfo.Arguments);
				var process = _ProcessService.Create(startInfo);

				if (process.StartUnsafe() == false)
				{
					_Logger.LogError("{requestingServiceName}: Installation could not be started", _RequestingServiceName);
					_NotificationService.AddNotification(new NotificationData(NotificationType.Error,
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_Error),
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_InstallationDidntStart)),
						true);
					return JobState.Failed;
				}

				LogLegacyFileVerificationTelemetryIfRequired();

				_Logger.LogInformation("{requestingServiceName} with process id {pid}: Waiting for installation execution to finish", _RequestingServiceName, process.Id);
				// The flag returned by StartAsync(false) decides whether the monitor supplies the
				// exit code or whether the code waits on the process itself.
				if (mustSetProcessMonitorFunctionExitCode)
				{
					exitCode = await monitor.WaitForExitAsync(process.Id)
						.ConfigureAwait(false);
				}
				else
				{
					await process.WaitForExitAsync().ConfigureAwait(false);

					// After the main process exits, the code also waits for the processes it
					// spawned, so the job does not finish while they are still running.
					WaitForChildProcesses(process.Id);

					// The int exit code is cast to uint, so negative codes wrap around. For
					// example, -1 becomes uint.MaxValue, which ValidateExitCode treats as an
					// abort.
					exitCode = (uint)process.ExitCode;
				}

				_Logger.LogInformation("{requestingServiceName} with process id {pid}: Finished process execution", _RequestingServiceName, process.Id);
			}

			return ValidateExitCode(exitCode);
		}

		/// <summary>
		/// Asks the file verification service for the executable and its arguments; the uninstall
		/// and install variants receive different content. Success returns the path as given. On
		/// failure with an empty path, an error notification is raised and execution is refused. On
		/// any other failure the user decides through a dialog, and a YES answer runs the
		/// unverified path.
		/// </summary>
		private async Task<(bool success, string fileName, string arguments)> IsExecutionAllowed()
		{
			var validationResult = _IsUninstall
				? await _FileVerificationService.GetValidUninstallerPathAsync(_SoftwareContent, _DependenciesContent, _InstallationFilesContent)
					.ConfigureAwait(false)
				: await _FileVerificationService.GetValidInstallerPathAsync(_BasePathToSetup, _InstallationFilesContent)
					.ConfigureAwait(false);

			if (validationResult.result != FileVerificationResult.Success)
			{
				if (string.IsNullOrWhiteSpace(validationResult.fileName))
				{
					_Logger.LogError("Path to executable is empty");
					_NotificationService.AddNotification(new NotificationData(NotificationType.Error,
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_Error),
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_InstallationDidntStart)),
						true);
					return (false, null, null);
				}

				_Logger.LogWarning("Certificate validation failed with {error}: {errorMessage}", validationResult.result, validationResult.signerErrorMessage);

				// OldFormatError gets the outdated-signature dialog; every other failure result
				// gets the detailed verification-failed dialog.
				var signerCertificateValidationSucceeded = validationResult.result is FileVerificationResult.OldFormatError
					? ShowOldFormatErrorMessageBox()
					: ShowVerificationFailedMessageBox(validationResult);

				if (signerCertificateValidationSucceeded == false)
				{
					_Logger.LogInformation("Execution for {fileName} declined by user", validationResult.fileName);
					return (false, null, null);
				}
			}

			return (true, validationResult.fileName, validationResult.arguments);
		}

		/// <summary>
		/// Waits depth-first: it first recurses into each child of pid, then sleeps and polls the
		/// child list again. It returns once the WMI service reports no children, or null, for pid.
		/// The calling thread is blocked for the whole wait.
		/// </summary>
		private void WaitForChildProcesses(int pid)
		{
			var processes = _WmiService.GetAllChildProcesses(pid)?.ToList();
			while (processes?.Count > 0)
			{
				foreach (var process in processes)
				{
					WaitForChildProcesses(process.Id);
				}

				_Logger.LogDebug("Wait for children of process {pid} to be finished", pid);
				Thread.Sleep(_CHILDREN_WAIT_TIME);

				processes = _WmiService.GetAllChildProcesses(pid)?.ToList();
			}
		}

		/// <summary>
		/// The checks run in a fixed order. Success gives Completed, user exit gives Canceled,
		/// reboot-required gives Rebooting, and uint.MaxValue gives Canceled with an information
		/// notification. A code outside ExitCodesToIgnore gives Failed with an error notification,
		/// and an ignored code gives Completed with no notification.
		/// </summary>
		private JobState ValidateExitCode(uint exitCode)
		{
			_Logger.LogDebug("{requestingServiceName}: un/installation exit code: {exitCode}", _RequestingServiceName, exitCode);
			if (exitCode == ExitCodes.MsiExitCodes.ERROR_SUCCESS)
			{
				return JobState.Completed;
			}

			if (exitCode == ExitCodes.MsiExitCodes.ERROR_INSTALL_USEREXIT)
			{
				_Logger.LogInformation("{requestingServiceName}: Installation canceled by user ({exitCode})", _RequestingServiceName, exitCode);
				return JobState.Canceled;
			}

			if (exitCode == ExitCodes.Win32ErrorCodes.ERROR_SUCCESS_REBOOT_REQUIRED)
			{
				if (_IsUninstall)
				{
					_Logger.LogInformation("Uninstall done but reboot is required");
					_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Information,
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_RebootRequiredForUninstall),
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_RebootRequiredForUninstallText),
						persistenceRule: _NotificationPersistenceRuleFactoryService.CreateSystemRebootedNotificationPersistenceRule()),
						true);
				}
				else
				{
					_Logger.LogInformation("Installation done but reboot is required");
					_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Information,
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_Information),
						new ResourcesSerializableLocalizationData(LocalizationKey.Key_RebootRequiredForInstallationText),
						persistenceRule: _NotificationPersistenceRuleFactoryService.CreateSystemRebootedNotificationPersistenceRule()),
						true);
				}

				return JobState.Rebooting;
			}

			if (exitCode == uint.MaxValue)
			{
				_Logger.LogInformation("Installation aborted ({exitCode})", exitCode);
				_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Information,
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_Information),
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_StandardError,
						new StringSerializableLocalizationData(exitCode.ToString(CultureInfo.InvariantCulture)))),
					true);
				return JobState.Canceled;
			}

			// The log shows the code both in hex and in decimal; for example, 255 is logged as FF
			// (255).
			if (ExitCodes.ExitCodesToIgnore.All(code => code != exitCode))
			{
				_Logger.LogError("{requestingServiceName}: Installation failed with exit code #{hexCode} ({exitCode})", _RequestingServiceName, exitCode.ToString("X", CultureInfo.InvariantCulture), exitCode);
				_NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_Error),
					new ResourcesSerializableLocalizationData(LocalizationKey.Key_StandardError,
						new StringSerializableLocalizationData(exitCode.ToString(CultureInfo.InvariantCulture)))),
					true);
				return JobState.Failed;
			}

			return JobState.Completed;
		}

		/// <summary>
		/// NO is added before YES. The expanded details list the file name and, when present, the
		/// arguments. Only a YES result allows execution, so any other result counts as a refusal.
		/// </summary>
		private bool ShowVerificationFailedMessageBox((string fileName, string arguments, Suite.Contracts.Services.FileVerificationResult result, string signerErrorMessage) validationResult)
		{
			var dialog = _SuiteDialogService.CreateUIMessageBox();
			dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO));
			dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES));
			dialog.QuestionText = UILocalization.Localize(LocalizationKey.Key_InstallationSignerVerificationFailedMessageBoxQuestionText);
			dialog.Text = UILocalization.Localize(LocalizationKey.Key_InstallationSignerVerificationFailedMessageBoxText);
			dialog.Instruction = UILocalization.Localize(LocalizationKey.Key_InstallationSignerVerificationFailedMessageBoxInstructionText);
			dialog.Icon = EUIMessageBoxIcon.WARNING;

			dialog.DetailsExpandedTexts.Add(validationResult.fileName);
			if (string.IsNullOrEmpty(validationResult.arguments) == false)
			{
				dialog.DetailsExpandedTexts.Add(validationResult.arguments);
			}

			dialog.DetailsExpandedLabel = UILocalization.Localize(LocalizationKey.Key_ValidationResultMessageBoxDetailsExpandedToggleLabel);
			dialog.DetailsCollapsedLabel = UILocalization.Localize(LocalizationKey.Key_ValidationResultMessageBoxDetailsCollapsedToggleLabel);
			dialog.IsDetailsExpanded = true;
			dialog.ShowDialog();

			return dialog.Result == EUIMessageBoxResult.YES;
		}

		/// <summary>
		/// Uses the same YES/NO rule as the verification-failed dialog, but shows no details,
		/// because it is only reached for the old-format result.
		/// </summary>
		private bool ShowOldFormatErrorMessageBox()
		{
			var dialog = _SuiteDialogService.CreateUIMessageBox();
			dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO));
			dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES));
			dialog.Instruction = UILocalization.Localize(LocalizationKey.Key_OutdatedSignatureErrorTitle);
			dialog.Text = UILocalization.Localize(LocalizationKey.Key_OutdatedSignatureErrorText);
			dialog.QuestionText = UILocalization.Localize(LocalizationKey.Key_OutdatedSignatureErrorQuestionText);
			dialog.Icon = EUIMessageBoxIcon.WARNING;

			dialog.ShowDialog();

			return dialog.Result == EUIMessageBoxResult.YES;

		}

		/// <summary>
		/// The runas verb asks the shell for elevation, which only takes effect when
		/// UseShellExecute is true. This is also how the local fallback from RunAsAdminProcess
		/// still requests administrator rights.
		/// </summary>
		private ProcessStartInfo CreateProcessStartInfo(string file, string arguments)
		{
			var startInfo = new ProcessStartInfo(file)
			{
				Arguments = arguments,
				UseShellExecute = _UseShellExecute,
			};

			if (_RunAsAdmin)
			{
				startInfo.Verb = "runas";
			}

			return startInfo;
		}
	}
}
