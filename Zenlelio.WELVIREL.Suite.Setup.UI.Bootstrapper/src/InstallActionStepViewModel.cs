/*
 * Runs the install step of a WiX-based setup wizard. Entering the step attaches handlers to the
 * bootstrapper events and asks the engine to plan the launch action per machine. A successful plan
 * completion then starts Apply. During Apply the handlers call SuiteProcessKiller, offer the
 * Explorer-restart choice, update the progress text and percentage, turn package and engine errors
 * into dialogs and engine results, and cancel at progress callbacks once the parent wizard
 * requests it. Errors go through SetErrorState, which keeps only the first one; apply completion
 * sets the final state and moves the wizard forward.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Win32;
using WixToolset.BootstrapperApplicationApi;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
	/// <summary>
	/// Wizard step that plans and applies the bundle and reports the progress of the installation.
	/// </summary>
	internal class InstallActionStepViewModel : WizardStepViewModelBase, IInstallActionStepUiContract
	{
		#region Fields

		/// <summary>
		/// Engine variable that is read only after the WebView2 package fails with the special
		/// status; a value of 1 selects the per-user-runtime message instead of the not-installed
		/// one.
		/// </summary>
		private const string _WEB_VIEW2_USER_RUNTIME_VAR = "WebView2UserRuntimeVar";
		/// <summary>
		/// Registry key under HKEY_CLASSES_ROOT whose mere presence IsWibuShellExtensionInstalled
		/// tests.
		/// </summary>
		private const string _WIBU_SHELL_EXTENSION_REGISTRY_PATH = "CLSID\\{00020000-0000-1011-8004-0000C06B5161}";
		/// <summary>
		/// Engine string variable that CodemeterWillBeInstalled reads.
		/// </summary>
		private const string _INSTALL_CODEMETER_VARIABLE = "INSTALL_CODEMETER";
		/// <summary>
		/// Status that OnExecutePackageComplete compares against for the WebView2 package, to show
		/// its dedicated dialog instead of the generic package-failure message.
		/// </summary>
		private const int _WEB_VIEW2_INSTALL_FAILURE_STATUS = -2147219455;

		private readonly IDialogService _DialogService;
		private int _ProgressPercentage;
		private string _ProgressDescription;

		/// <summary>
		/// Navigation area returned by CustomArea; OnApplyComplete disables it once the engine has
		/// finished.
		/// </summary>
		private readonly InstallActionStepNavigationArea _CustomArea;
		/// <summary>
		/// Serializes the cancel check and the setting of e.Cancel in CancelSetupIfCanceledByUser.
		/// </summary>
		private readonly object _CancelLock = new object();

		#endregion

		#region Ctor

		public InstallActionStepViewModel(IWizardUiContractEx parent, IDialogService dialogService) : base(parent)
		{
			_DialogService = dialogService;

			_CustomArea = new InstallActionStepNavigationArea(dialogService, parent);
			// The step cannot be left until OnApplyComplete sets CanLeave back to true.
			CanLeave = false;
			// Lets parent changes reach this step: a cancel request updates the progress text, and
			// a State change is re-raised because State here is only a view of the parent's.
			parent.PropertyChanged += OnParentPropertyChanged;
		}

		#endregion

		#region Methods

		/// <inheritdoc />
		public override bool OnEnter(IWizardStepUiContract leavingStep)
		{
			ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.SetupApply);
			// Reset on every entry so a second visit starts locked again.
			CanLeave = false;
			// Handlers are attached before Plan is called so that PlanComplete, which triggers
			// Apply, has a listener.
			SubscribeEvents(_Parent.Model.Bootstrapper);

			_Parent.State = SetupState.InProgress;
			// Only plans; Apply is started later by OnPlanComplete when the plan status succeeds.
			_Parent.Model.Engine.Plan(LaunchAction, BundleScope.PerMachine);

			return base.OnEnter(leavingStep);
		}

		public override bool OnLeave(IWizardStepUiContract enteringStep)
		{
			// Detaches the same eight handlers SubscribeEvents attached, so a later visit does not
			// receive each event twice.
			UnsubscribeEvents(_Parent.Model.Bootstrapper);
			return base.OnLeave(enteringStep);
		}

		private static bool IsWibuShellExtensionInstalled()
		{
			// OpenSubKey yields null when the key is absent; the key itself is not used beyond
			// this test.
			return Registry.ClassesRoot.OpenSubKey(_WIBU_SHELL_EXTENSION_REGISTRY_PATH) != null;
		}

		private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A cancel request only changes the text here; the actual cancel happens at the next
			// progress callback through CancelSetupIfCanceledByUser.
			if (e.PropertyName?.Equals(nameof(_Parent.ShouldCancelInstallation), StringComparison.InvariantCulture) == true)
			{
				ProgressDescription = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_InstallActionStep_Cancelling);

				return;
			}

			if (e.PropertyName?.Equals(nameof(State), StringComparison.InvariantCulture) == true)
			{
				// Re-raises the change under this view model's own State name so bindings to State
				// refresh.
				OnPropertyChanged(nameof(State));
			}
		}

		private void SubscribeEvents(ISuiteSetupBootstrapper bootstrapper)
		{
			// Each handler here has a matching removal in UnsubscribeEvents; keep both lists in
			// step when adding events.
			bootstrapper.PlanComplete += OnPlanComplete;
			bootstrapper.ApplyBegin += OnApplyBegin;
			bootstrapper.ApplyComplete += OnApplyComplete;
			bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
			bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
			bootstrapper.ExecuteMsiMessage += OnExecuteMsiMessage;
			bootstrapper.Progress += OnProgress;
			bootstrapper.Error += OnError;
		}

		private void OnApplyBegin(object sender, ApplyBeginEventArgs e)
		{
			// Any result other than ExitCodes.SUCCESS cancels Apply before any package runs, and
			// that result is handed to the engine as the HResult.
			int applicationUseResult = SuiteProcessKiller.KillProcess();

			if (applicationUseResult != ExitCodes.SUCCESS)
			{
				e.Cancel = true;
				e.HResult = applicationUseResult;
				Log($"Execution of action {LaunchAction} not possible because ZQS is still running");

				IUIMessageBox messageBox = _DialogService.CreateUIMessageBox();
				messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_ProcessStillRunning_Title);
				messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_ProcessStillRunning_Message);
				messageBox.Icon = EUIMessageBoxIcon.WARNING;
				messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default_OneButton, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok));
				messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok)));
				messageBox.ShowDialog();

				return;
			}

			// Both conditions must hold: CodemeterWillBeInstalled and an existing shell-extension
			// key. Only then is the user asked whether the Explorer restart may happen.
			if (CodemeterWillBeInstalled() && IsWibuShellExtensionInstalled())
			{
				IUIMessageBox messageBox = _DialogService.CreateUIMessageBox();
				messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_CloseExplorer_Title);
				messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_CloseExplorer_Message);
				messageBox.Icon = EUIMessageBoxIcon.QUESTION;
				messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default);
				messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.SetupCodemeterShellExtensionDetectedButtonRestart)));
				messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, ResourcesLocalization.Localize(LocalizationKey.SetupCodemeterShellExtensionDetectedButtonSkip)));
				messageBox.ShowDialog();

				// Only the CANCEL button (labelled skip) stops Apply and moves the parent to
				// Cancelling; OK, or closing with any other result, lets Apply continue.
				if (messageBox.Result == EUIMessageBoxResult.CANCEL)
				{
					Log($"Execution of action {LaunchAction} was cancelled by user. Because WIBU requires a restart of Windows Explorer, where all opened Windows Explorer windows are closed");
					_Parent.State = SetupState.Cancelling;
					e.Cancel = true;
				}
			}
		}

		private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
		{
			// The display name, looked up by package id, feeds both the log line and the
			// user-facing messages below.
			string packageName = _Parent.Model.Data.Bundle.Packages[e.PackageId].DisplayName;
			Log($"Executing {nameof(OnExecutePackageComplete)} PackageId: {e.PackageId}={packageName}, Action: {e.Action}, Restart: {e.Restart}, Result: {e.HResult}, Status: {e.Status}");

			// Once cancel is requested, package failures are neither shown nor recorded, so the
			// final state can become Canceled instead of Error.
			if (_Parent.ShouldCancelInstallation)
			{
				return;
			}

			// The WebView2 failure gets a warning dialog and then the error state. The return
			// skips the generic check below, so the error is not recorded twice with a different
			// message.
			if (e.PackageId == ExePackageIds.WEB_VIEW2 && e.Status == _WEB_VIEW2_INSTALL_FAILURE_STATUS)
			{
				long isWebView2RuntimeInstalledPerUser = _Parent.Model.Engine.GetVariableNumeric(_WEB_VIEW2_USER_RUNTIME_VAR);
				string message = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_InstallActionStep_ExecuteExePackage_DownloadFailed, packageName);
				LocalizationKey errorLocalizationKey = LocalizationKey.SuiteSetup_InstallActionStep_ExecuteExePackage_WebView_NotInstalled;

				// Any value other than 1, including 0, keeps the not-installed message.
				if (isWebView2RuntimeInstalledPerUser == 1)
				{
					errorLocalizationKey = LocalizationKey.SuiteSetup_InstallActionStep_ExecuteExePackage_WebView_InstalledPerUser;
				}

				string additionalMessage = ResourcesLocalization.Localize(errorLocalizationKey, packageName);

				IUIMessageBox messageBox = _DialogService.CreateUIMessageBox();
				messageBox.Instruction = message;
				messageBox.Text = additionalMessage;
				messageBox.Icon = EUIMessageBoxIcon.WARNING;
				messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default_OneButton,
					ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok));
				messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK,
					ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok)));
				messageBox.ShowDialog();

				SetErrorState(e.Status, message);

				return;
			}

			// Every other failed package status records a package-specific message; successful
			// statuses change nothing.
			if (!ExitCodes.Succeeded(e.Status))
			{
				string message = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_InstallActionStep_ExecutePackageFailed, packageName);
				SetErrorState(e.Status, message);
			}
		}

		private void UnsubscribeEvents(ISuiteSetupBootstrapper bootstrapper)
		{
			bootstrapper.PlanComplete -= OnPlanComplete;
			bootstrapper.ApplyComplete -= OnApplyComplete;
			bootstrapper.ApplyBegin -= OnApplyBegin;
			bootstrapper.ExecutePackageBegin -= OnExecutePackageBegin;
			bootstrapper.ExecutePackageComplete -= OnExecutePackageComplete;
			bootstrapper.ExecuteMsiMessage -= OnExecuteMsiMessage;
			bootstrapper.Progress -= OnProgress;
			bootstrapper.Error -= OnError;
		}

		private void OnError(object sender, ErrorEventArgs e)
		{
			Log($"Executing {nameof(OnError)} ErrorCode: {e.ErrorCode}, ErrorType: {e.ErrorType}, ErrorMessage: {e.ErrorMessage}, Data: {e.Data} Result: {e.HResult}");

			// Under a cancel request every error is answered with Cancel and no error state is
			// recorded.
			if (_Parent.ShouldCancelInstallation)
			{
				e.Result = Result.Cancel;

				return;
			}

			// Dialogs and the auth retry apply only in full display mode; in other modes the
			// engine's result is left as it came and only the check below runs.
			if (_Parent.Model.BootstrapperCommand.Display == Display.Full)
			{
				switch (e.ErrorType)
				{
					// Server and proxy authentication errors are answered with TryAgain without
					// asking the user, so the check below does not record them.
					case ErrorType.HttpServerAuthentication:
					case ErrorType.HttpProxyAuthentication:
						e.Result = Result.TryAgain;

						break;
					default:
						// Elevation errors and a cancelled elevation get no dialog, but they still
						// reach SetErrorState below unless their result is a retry or ignore
						// value.
						if (e.ErrorType != ErrorType.Elevate && e.ErrorCode != ExitCodes.USER_CANCELED_ELEVATION)
						{
							ShowErrorDialog(e);
						}

						break;
				}
			}

			// Runs for every error the engine does not try again or ignore; SetErrorState ignores
			// all but the first.
			if (e.Result != Result.Retry && e.Result != Result.TryAgain && e.Result != Result.Ignore)
			{
				SetErrorState(e.ErrorCode, e.ErrorMessage);
			}
		}

		private bool CodemeterWillBeInstalled()
		{
			string codemeterInstallValue = _Parent.Model.Engine.GetVariableString(_INSTALL_CODEMETER_VARIABLE);

			// Only the exact string "0" means no; "1", any other text, and null (which the discard
			// pattern also matches) count as yes.
			bool codemeterReallyWillBeInstalled = codemeterInstallValue switch
			{
				"1" => true,
				"0" => false,
				_ => true
			};

			// Even when the variable says yes, the result is true only if the model also reports
			// CodemeterUpgradeDetected; for example "1" with no upgrade detected gives false.
			return codemeterReallyWillBeInstalled && _Parent.Model.CodemeterUpgradeDetected;
		}

		private void ShowErrorDialog(ErrorEventArgs e)
		{
			// Set only for UI hints outside the known button sets; in that case the engine's own
			// result is kept after the dialog closes.
			bool showDefaultSuccessResult = false;

			IUIMessageBox messageBox = _DialogService.CreateUIMessageBox();
			messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError_Title);
			messageBox.Text = e.ErrorMessage;
			messageBox.Icon = EUIMessageBoxIcon.WARNING;
			Result result = Result.None;

			// The button-type bits of the engine's UI hint choose which button set the dialog
			// offers.
			switch (e.UIHint & MessageBehaviorFlags.MB_TYPE_MASK)
			{
				case MessageBehaviorFlags.MB_OK:
					messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default_OneButton, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok)));

					break;
				case MessageBehaviorFlags.MB_OKCANCEL:
					messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default);
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok)));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Cancel)));

					break;
				case MessageBehaviorFlags.MB_ABORTRETRYIGNORE:
					messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default);
					// The custom Abort and Ignore buttons set result inside their click actions
					// and close with ABORT. The ABORT case below leaves result untouched, so those
					// actions decide the engine result.
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIZuiIcons.Warning, ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_ErrorDialog_AbortButton), ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_ErrorDialog_AbortButton), mb =>
					{
						result = Result.Abort;
						mb.Close(EUIMessageBoxResult.ABORT);
					}));
					// Standard Retry button: its RETRY dialog result maps to Result.Retry below,
					// which the engine takes as a request to try the failed step again.
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.RETRY));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIZuiIcons.Warning, ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_ErrorDialog_IgnoreButton), ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_ErrorDialog_IgnoreButton), mb =>
					{
						result = Result.Ignore;
						// Closes with ABORT rather than IGNORE so that the result Ignore set just
						// above survives the mapping below.
						mb.Close(EUIMessageBoxResult.ABORT);
					}));

					break;
				case MessageBehaviorFlags.MB_YESNOCANCEL:
					messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default);
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Yes)));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_No)));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Cancel)));

					break;
				case MessageBehaviorFlags.MB_YESNO:
					messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default);
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Yes)));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_No)));

					break;
				default:
					showDefaultSuccessResult = true;
					messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default_OneButton, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok));
					messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok)));

					break;
			}

			// Explicitly show UIMessageBox from STA thread.
			_Parent.Model.Dispatcher.Invoke(() => messageBox.ShowDialog());

			// Maps the dialog's closing result to the engine's Result; for example Yes becomes
			// Result.Yes and an unknown value becomes Result.None.
			switch (messageBox.Result)
			{
				case EUIMessageBoxResult.NONE:
					result = Result.None;

					break;
				case EUIMessageBoxResult.OK:
					result = Result.Ok;

					break;
				case EUIMessageBoxResult.CANCEL:
					result = Result.Cancel;

					break;
				// Deliberately empty: keeps whatever a custom button action stored.
				case EUIMessageBoxResult.ABORT:
					break;
				case EUIMessageBoxResult.RETRY:
					result = Result.Retry;

					break;
				case EUIMessageBoxResult.IGNORE:
					result = Result.Ignore;

					break;
				case EUIMessageBoxResult.YES:
					result = Result.Yes;

					break;
				case EUIMessageBoxResult.NO:
					result = Result.No;

					break;
				default:
					result = Result.None;

					break;
			}

			// The chosen button becomes the engine's error result for the known button sets; for
			// other hints the engine keeps its own result.
			if (!showDefaultSuccessResult)
			{
				e.Result = result;
			}
		}

		private void SetErrorState(int errorCode, string errorMessage)
		{
			Log($"{nameof(SetErrorState)}: errorCode: {errorCode}, errorMessage: {errorMessage}");

			// First error wins: later calls only log. A pending cancel request also suppresses the
			// error state so the run can end as Canceled.
			if (State == SetupState.Error || _Parent.ShouldCancelInstallation)
			{
				return;
			}

			// Writes state, message and exit code onto the shared parent model; State in this
			// class reads the same parent value.
			_Parent.State = SetupState.Error;
			_Parent.Model.ErrorMessage = errorMessage;
			_Parent.Model.ExitCode = errorCode;
		}

		private void OnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
		{
			// Logging only; it neither alters the message result nor touches the progress text.
			Log($"Executing {nameof(OnExecuteMsiMessage)} PackageId: {e.PackageId}={_Parent.Model.Data.Bundle.Packages[e.PackageId].DisplayName}, MessageType: {e.MessageType}, Message: {e.Message}, Data: {e.Data} Result: {e.HResult}");
		}

		private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
		{
			Log($"Executing {nameof(OnExecutePackageBegin)} PackageId: {e.PackageId}={_Parent.Model.Data.Bundle.Packages[e.PackageId].DisplayName}, Action: {e.Action}, ShouldExecute: {e.ShouldExecute}, Result: {e.HResult}");
			// Shows which package is running, using the same id lookup as the log line above.
			ProgressDescription = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_InstallActionStep_Processing, _Parent.Model.Data.Bundle.Packages[e.PackageId].DisplayName);
		}

		private void OnProgress(object sender, ProgressEventArgs e)
		{
			// Blocks the engine's progress callback in 50 ms steps while the parent reports
			// IsCanceling, so no progress is applied or answered during that time.
			while (_Parent.IsCanceling)
			{
				Task.Delay(50).Wait();
			}

			// OverallPercentage drives the bar; the cancel check then runs on every progress
			// callback, which is where a user cancel actually takes effect.
			ProgressPercentage = e.OverallPercentage;
			CancelSetupIfCanceledByUser(e);
		}

		private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
		{
			Log($"Executing {nameof(OnPlanComplete)} with status {e.Status}");

			// Apply starts only after a successful plan, with the main window handle as parent; a
			// failed plan goes straight to the error state and Apply never runs.
			if (ExitCodes.Succeeded(e.Status))
			{
				_Parent.Model.Engine.Apply(_Parent.Model.MainWindowHandle);
				ProgressDescription = ResourcesLocalization.Localize(LocalizationKey.SetupInstallation);
			}
			else
			{
				SetErrorState(e.Status, ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError));
			}

			Log("Done executing OnPlanComplete");
		}

		private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
		{
			Log($"Executing {nameof(OnApplyComplete)} with restart {e.Restart}, status {e.Status} and result {e.HResult}");
			// Navigation is frozen and the forward label removed, since after apply the only way
			// on is the automatic forward below.
			_CustomArea.IsEnabled = false;
			ForwardHereButtonText = null;

			// A failed final status becomes an error only if no earlier error or cancel request
			// was recorded, because SetErrorState guards both.
			if (!ExitCodes.Succeeded(e.Status))
			{
				SetErrorState(e.Status, ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError));
			}

			// An earlier error is kept; otherwise the final state is Canceled or Completed depending on
			// the cancel request.
			if (State != SetupState.Error)
			{
				_Parent.State = _Parent.ShouldCancelInstallation ? SetupState.Canceled : SetupState.Completed;
			}

			// Opened before the forward command runs so the wizard can leave this step.
			CanLeave = true;

			// Explicitly run update code on main thread.
			_Parent.Model.Dispatcher.Invoke(() => _Parent.ForwardCommand.Execute(null));

			Log("Done executing OnApplyComplete");
		}

		private void CancelSetupIfCanceledByUser(CancellableHResultEventArgs e)
		{
			lock (_CancelLock)
			{
				// Without a cancel request nothing is changed and the engine continues.
				if (!_Parent.ShouldCancelInstallation)
				{
					return;
				}

				Log($"{nameof(CancelSetupIfCanceledByUser)}->{e.GetType().Name} canceled");

				// Only progress events carry percentages worth logging; other argument types log
				// just their type name.
				if (e is ProgressEventArgs progress)
				{
					Log($"Cancel installation OverallPercentage: {progress.OverallPercentage}, ProgressPercentage: {progress.ProgressPercentage}");
				}

				// Setting Cancel on the event arguments makes the engine stop the current
				// operation.
				e.Cancel = true;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Exposes the navigation area built in the constructor.
		/// </summary>
		public override IWizardCustomAreaUiContract CustomArea => _CustomArea;

		public int ProgressPercentage
		{
			get => _ProgressPercentage;
			set => SetProperty(ref _ProgressPercentage, value);
		}

		public string ProgressDescription
		{
			get => _ProgressDescription;
			set => SetProperty(ref _ProgressDescription, value);
		}

		/// <summary>
		/// Not stored here; reads the parent's state, so change notifications come from
		/// OnParentPropertyChanged.
		/// </summary>
		public SetupState State => _Parent.State;

		/// <summary>
		/// Taken from the model each time it is read; OnEnter passes it to Plan and the handlers
		/// use it in log messages.
		/// </summary>
		public LaunchAction LaunchAction => _Parent.Model.LaunchAction;

		#endregion
	}
}
