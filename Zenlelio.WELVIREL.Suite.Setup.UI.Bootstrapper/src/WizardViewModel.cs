/*
 * Drives the setup wizard through an ordered list of step view models and the step currently
 * selected. The forward, backward and direct-jump commands ask the leaving step's OnLeave and then
 * the target step's OnEnter before switching. The bootstrapper's detection events build the step
 * list: DetectBegin chooses modify or install steps, the related-bundle and package callbacks can
 * record the first error, and DetectComplete trims the list and selects its first step. Property
 * changes of the selected step are passed on to the wizard's button text, icons, visibility and
 * command state, and State governs closing and cancel confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using System.Windows.Input;
using WixToolset.BootstrapperApplicationApi;


namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    internal class WizardViewModel : UIViewModel, IWizardUiContractEx
    {
        /// <summary>
        /// Burn's built-in variable holding this bundle's version, read through
        /// BundleVersionVariableValue.
        /// </summary>
        private const string _BUNDLE_VERSION_VARIABLE = "WixBundleVersion";
        /// <summary>
        /// Name of the bundle variable checked in OnDetectComplete; when it equals the next
        /// constant, ignoring case, the options step is removed from the list.
        /// </summary>
        private const string _STRING_VARIABLE_UPDATE_INITIATOR = "UPDATE_INITIATOR";
        private const string _STRING_VARIABLE_UPDATE_INITIATOR_VALUE_ZQS = "ZQS";

        /// <summary>
        /// Manager for warning dialog on cancel in <see cref="SetupState.InProgress"/>
        /// </summary>
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Setup variable service for checking option and update
        /// </summary>
        private readonly ISetupVariableServiceContract _SetupVariableService;

        /// <summary>
        /// Stores the items (Steps) of the Wizard
        /// </summary>
        private readonly List<WizardStepViewModelBase> _Items = new();

        /// <summary>
        /// Window home button refernces to back home
        /// </summary>
        private UIWindowHomeButtonViewModel _WindowHomeButton;

        /// <summary>
        /// The options step of an install, kept so OnDetectComplete can remove it; it stays null
        /// until DetectBegin builds the install steps.
        /// </summary>
        private OptionsStepViewModel _Options;

        /// <summary>
        /// Stores the command to forward the <see cref="WizardViewModel"/>
        /// </summary>
        private readonly DelegateCommand _ForwardCommand;

        /// <summary>
        /// Stores the command to backward the<see cref = "WizardViewModel" />
        /// </summary>
        private readonly DelegateCommand _BackwardCommand;

        /// <summary>
        /// Stores the command to directly execute to a specific <see cref="IWizardStepUiContract"/>
        /// </summary>
        private readonly DelegateCommand<IWizardStepUiContract> _DirectActivateCommand;

        /// <summary>
        /// Is the dialog visible?
        /// </summary>
        private bool _IsDialogVisible;

        /// <summary>
        /// Stores the current selected step
        /// </summary>
        private WizardStepViewModelBase _SelectedItem;

        /// <summary>
        /// Backs IsCanceling, which OnClosing sets only while the cancel confirmation is open.
        /// </summary>
        private bool _IsCanceling;

        /// <summary>
        /// Stores the setup state
        /// </summary>
        private SetupState _State;

        /// <summary>
        /// Stores the services and model without null checks and builds the three navigation
        /// commands. It then either builds a help-only wizard or subscribes to the detection events
        /// that build the real step list.
        /// </summary>
        public WizardViewModel(ISuiteSetupModel setupModel, IDialogService dialogService, ISetupVariableServiceContract setupVariableService)
        {
            _DialogService = dialogService;
            _SetupVariableService = setupVariableService;
            Model = setupModel;

            // Forward asks the current step to leave, then either enters the next enabled step or,
            // when there is none, calls OnFinish; SelectedItem changes only if that returns true.
            // It can execute while the current step allows leaving and the next step, if any, does
            // not refuse entry, so on the last step the command stays available and finishes the
            // wizard.
            _ForwardCommand = new DelegateCommand(() =>
            {
                var nextItem = GetNextItem();

                // A step that refuses to leave stops the move before the target's OnEnter is
                // called; with no selected step the check passes.
                if (_SelectedItem?.OnLeave(nextItem) == false) return;

                // OnEnter receives the step being left; in the finish case the selection becomes
                // null once OnFinish returns true.
                if (nextItem != null ? nextItem.OnEnter(SelectedItem) : OnFinish())
                {
                    SelectedItem = nextItem;
                }
            }, () => _SelectedItem?.CanLeave == true && GetNextItem()?.CanEnter != false);

            // Backward mirrors forward toward the nearest earlier enabled step. It can execute
            // only when such a step exists and its CanEnter is true, and it checks the current
            // step only through OnLeave, not CanLeave.
            _BackwardCommand = new DelegateCommand(() =>
            {
                var prevItem = GetPrevItem();

                if (_SelectedItem?.OnLeave(prevItem) == false) return;

                if (prevItem.OnEnter(SelectedItem))
                {
                    SelectedItem = prevItem;
                }
            }, () => GetPrevItem()?.CanEnter == true);

            // Jumps straight to a given step with the same leave-then-enter handshake. The step is
            // cast to WizardStepViewModelBase, which the can-execute check requires along with its
            // CanEnter and the current step's CanLeave.
            _DirectActivateCommand = new DelegateCommand<IWizardStepUiContract>(step =>
            {
                if (_SelectedItem?.OnLeave(step) == false) return;

                if (((WizardStepViewModelBase)step).OnEnter(SelectedItem))
                {
                    SelectedItem = step;
                }
            }, step => _SelectedItem?.CanLeave == true && step is WizardStepViewModelBase wizardStep && wizardStep.CanEnter);

            // In help mode the wizard is the help step alone, entered at once with no leaving
            // step. The constructor returns before subscribing to detection events, so this list
            // never changes.
            if (Model.BootstrapperCommand.Action == LaunchAction.Help)
            {
                _Items.Add(new HelpStepViewModel(this));
                SelectedItem = _Items.First();
                _SelectedItem.OnEnter(null);
                return;
            }

            // Until detection rebuilds the list, the wizard holds only a result step, and this is
            // the step OnDetectComplete would select if DetectBegin never rebuilt the list.
            _Items.Add(new ResultStepViewModel(this));

            // Burn raises DetectBegin first, then the related-bundle and package callbacks, then
            // DetectComplete, so the steps exist before one is selected.
            Model.Bootstrapper.DetectBegin += OnDetectBegin;
            Model.Bootstrapper.DetectComplete += OnDetectComplete;

            Model.Bootstrapper.DetectRelatedBundle += OnDetectRelatedBundle;
            Model.Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;

        }


        /// <summary>
        /// Called when the window closes. While setup is in progress it asks the user to confirm
        /// cancelling, and OK switches State to Cancelling. Returns true when setup was in
        /// progress, whatever the answer, or is already cancelling, and false in every other state.
        /// </summary>
        public bool OnClosing()
        {
            var result = false;

            if (State == SetupState.InProgress)
            {
                IsCanceling = true;

                var dialog = _DialogService.CreateUIMessageBox();
                dialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_CancelSetupMessage_Title);
                dialog.Text = ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_CancelSetupMessage_Message);
                dialog.Icon = EUIMessageBoxIcon.WARNING;
                dialog.QuestionText = ResourcesLocalization.Localize(LocalizationKey.MessageBox_Question_Default);

                dialog.Buttons.Add(
                    new UIMessageBoxButton(EUIMessageBoxButton.OK,
                        ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Ok)));

                dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL,
                    ResourcesLocalization.Localize(LocalizationKey.MessageBox_Button_Cancel)));

                dialog.ShowDialog();

                if (dialog.Result == EUIMessageBoxResult.OK)
                {
                    State = SetupState.Cancelling;
                }

                IsCanceling = false;
                result = true;
            }

            // Also reached when the confirmation just set Cancelling or an earlier close already
            // did.
            if (State == SetupState.Cancelling)
            {
                return true;
            }

            return result;
        }

        /// <summary>
        /// Called when the bundle detection phase is complete.
        /// </summary>
        /// <param name="sender">who raised the event.</param>
        /// <param name="e"><see cref="DetectCompleteEventArgs"/> includes the status be set with the result.</param>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // A failed detection status goes through SetError, which keeps only the first error
            // and ignores errors once cancelling.
            if (!e.Status.Succeeded())
            {
                SetError(ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError_Title),
                    ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError), e.Status);
            }

            // An error from this status or from an earlier callback, such as a downgrade, replaces
            // the whole list with a single result step and resets the launch action to Unknown.
            if (State == SetupState.Error)
            {
                Model.LaunchAction = LaunchAction.Unknown;

                _Items.Clear();
                _Items.Add(new ResultStepViewModel(this));
            }
            // Check if the UPDATE_INITIATOR variable was set to 'ZQS' and remove the OptionsStepViewModel
            else if (string.Compare(GetVariable(_STRING_VARIABLE_UPDATE_INITIATOR), _STRING_VARIABLE_UPDATE_INITIATOR_VALUE_ZQS, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // When _Options is null, as after a full registration, Remove does nothing and
                // returns false. GetVariable returns null for a missing variable, and
                // string.Compare of null against the constant is non-zero, so nothing is removed
                // then.
                _Items.Remove(_Options);
            }

            // Every path leaves at least the result step in the list, so First() finds an item;
            // that step is entered with no leaving step.
            SelectedItem = _Items.First();
            _SelectedItem.OnEnter(null);
        }

        /// <summary>
        /// Sets the action to be performed by the bootstrapper and builds the wizard steps.
        /// </summary>
        /// <param name="sender">who raised the event.</param>
        /// <param name="e"><see cref="DetectBeginEventArgs"/> holding information regarding DetectBegin event.</param>
        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            Log($"Executing {nameof(OnDetectBegin)} RegistrationType: {e.RegistrationType} PackageCount: {e.PackageCount} Cached: {e.Cached} HResult: {e.HResult}");
           

            // A full registration gives Modify, InstallAction, Result; any other type sets the
            // Install action and gives Options, FrameworkAgreement, InstallAction, Result. On the
            // modify path the launch action stays as it is until the modify area's Repair or
            // Uninstall command sets it.
            if (e.RegistrationType == RegistrationType.Full)
            {
                _Items.Clear();
                _Items.Add(new ModifyStepViewModel(this));
            }
            else
            {
                Model.LaunchAction = LaunchAction.Install;
                _Items.Clear();
                // Kept so OnDetectComplete can drop this step later; it is assigned only here, so
                // it stays null on a first pass down the modify path.
                _Options = new OptionsStepViewModel(this, _DialogService, _SetupVariableService);
                _Items.Add(_Options);
                _Items.Add(new FrameworkAgreementStepViewModel(this));
            }

            _Items.Add(new InstallActionStepViewModel(this, _DialogService));
            _Items.Add(new ResultStepViewModel(this));
        }

        /// <summary>
        /// Get a value of the variable if it exists, null otherwise
        /// </summary>
        /// <param name="variableName">The variable to get</param>
        /// <returns>the value of the variable, null otherwise</returns>
        private string GetVariable(string variableName)
        {
            // Engine may be null, and the variable is read only when it exists, so a missing
            // engine or variable yields null.
            var engine = Model.Engine;
            string variableValue = null;

            if (engine?.ContainsVariable(variableName) == true)
            {
                variableValue = engine.GetVariableString(variableName);
            }

            return variableValue;
        }

        /// <summary>
        /// Called for every detected related bundle. 
        /// </summary>
        /// <param name="sender">who raised the event.</param>
        /// <param name="e"><see cref="DetectRelatedBundleEventArgs"/> contains the bundle id in ProductCode and registration type in Operation that was detected.</param>
        private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Log($"Executing {nameof(OnDetectRelatedBundle)} BundleTag: {e.BundleTag} RelationType: {e.RelationType} Version: {e.Version}");


            // Only upgrade relations are examined; every other relation type returns right after
            // logging.
            if (e.RelationType != RelationType.Upgrade)
            {
                return;
            }

            // Check if setup version is lower than installed version (Downgrade)
            if (Model.Engine.CompareVersions(BundleVersionVariableValue, e.Version) < 0)
            {
                // CompareVersions is negative when this setup's bundle version is lower than the
                // related bundle's, e.g. setup 2.0 against installed 3.1, which records a
                // downgrade error with status code 0.
                Log("Downgrade detected! Installed Version: " + e.Version + ", Setup Version " + BundleVersionVariableValue);
                SetError(ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_DowngradeDetectedTitle),
                    ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_DowngradeDetectedMessage), 0);

                // Returning here skips adding the related bundle as a package.
                return;
            }

            // Checked by product code, so a bundle already in the package list is not added twice.
            if (!Model.Data.Bundle.Packages.ContainsKey(e.ProductCode))
            {
                // Add the package to the bundle package list. This causes the Detect package state to change if the related bundle
                // has already been installed. This doesn't impact the plan because that happens after this method.
                Model.Data.Bundle.AddRelatedBundleAsPackage(e.ProductCode, e.RelationType, e.PerMachine, e.Version);
            }
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            Log($"Executing {nameof(OnDetectPackageComplete)} for package {e.PackageId} with status {e.Status} and package state {e.State}");
            
            // Sets the model's upgrade flag when the package with that exe id is reported absent;
            // nothing here ever clears the flag.
            if (e.PackageId == ExePackageIds.CODEMETER && e.State == PackageState.Absent)
            {
                Model.CodemeterUpgradeDetected = true;
            }

            // A failed package status goes through SetError like a failed detection, so only the
            // first error is kept.
            if (!e.Status.Succeeded())
            {
                SetError(ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError_Title),
                    ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_GenericError), e.Status);
            }
        }

        /// <summary>
        /// Records only the first error: once State is Error, or the user has confirmed cancelling,
        /// later calls only log. The status code, 0 by default, becomes the model's exit code,
        /// which the result step formats when it does not count as succeeded.
        /// </summary>
        private void SetError(string errorTitle, string errorMessage, int statusCode = 0)
        {
            Log($"{nameof(SetError)}: errorTitle: {errorTitle}, errorMessage: {errorMessage}, statusCode: {statusCode}");
            
            // If we have already set the error state or try to cancel the installation, don't deal with the error.
            if (State == SetupState.Error || ShouldCancelInstallation) return;

            // State changes first, which raises IsForwardButtonVisible, before the model's title,
            // message and exit code are filled in.
            State = SetupState.Error;
            Model.ErrorTitle = errorTitle;
            Model.ErrorMessage = errorMessage;

            Model.ExitCode = statusCode;
        }

        private void Log(string message)
        {
            // With no engine the message is dropped silently.
            Model.Engine?.Log(LogLevel.Standard, "[WizardViewModel]: " + message);
        }

        /// <summary>
        /// Passes property changes of the selected step, the only one subscribed, on to the
        /// wizard's own properties. Dispatcher.Invoke runs the body on the dispatcher thread and
        /// blocks the raising thread until it finishes.
        /// </summary>
        private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Explicitly switch to main thread
            Model.Dispatcher.Invoke(() =>
            {
                switch (e.PropertyName)
                {
                    // A change to entering or leaving permission queues a can-execute refresh of
                    // all three commands on the dispatcher and re-raises both button visibilities,
                    // which depend on the same flags.
                    case nameof(WizardStepViewModelBase.CanEnter):
                    case nameof(WizardStepViewModelBase.CanLeave):
                        Model.Dispatcher.InvokeAsync(() =>
                        {
                            _ForwardCommand.RaiseCanExecuteChanged();
                            _BackwardCommand.RaiseCanExecuteChanged();
                            _DirectActivateCommand.RaiseCanExecuteChanged();
                        });

                        OnPropertyChanged(nameof(IsForwardButtonVisible));
                        OnPropertyChanged(nameof(IsBackwardButtonVisible));
                        break;

                    // UI element texts
                    case nameof(WizardStepViewModelBase.ForwardHereButtonText):
                        OnPropertyChanged(nameof(ForwardButtonText));
                        break;

                    case nameof(WizardStepViewModelBase.BackwardHereButtonText):
                        OnPropertyChanged(nameof(BackwardButtonText));
                        break;

                    // UI element icons
                    case nameof(WizardStepViewModelBase.ForwardHereButtonIcon):
                        OnPropertyChanged(nameof(ForwardButtonIcon));
                        break;

                    case nameof(WizardStepViewModelBase.BackwardHereButtonIcon):
                        OnPropertyChanged(nameof(BackwardButtonIcon));
                        break;

                    case nameof(WizardStepViewModelBase.CustomArea):
                        OnPropertyChanged(nameof(CustomArea));
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Shuts down the dispatcher and returns true, so the forward command then sets
        /// SelectedItem to null.
        /// </summary>
        private bool OnFinish()
        {
            Model.Dispatcher.InvokeShutdown();
            return true;
        }

        /// <summary>
        /// Returns the first enabled step after the selected one, or null at the end or when
        /// nothing is selected; e.g. with Options, a disabled Agreement and InstallAction, and
        /// Options selected, the result is InstallAction. A selected step missing from the list
        /// throws IndexOutOfRangeException.
        /// </summary>
        private WizardStepViewModelBase GetNextItem()
        {
            if (_SelectedItem == null) return null;

            var index = _Items.IndexOf(_SelectedItem);
            if (index < 0) throw new IndexOutOfRangeException(nameof(SelectedItem));

            return _Items.Skip(index + 1).FirstOrDefault(step => step.IsEnabled);
        }

        /// <summary>
        /// Take(index) keeps only the steps before the selected one, and LastOrDefault picks the
        /// nearest enabled one; in the example above it returns Options from InstallAction.
        /// </summary>
        private WizardStepViewModelBase GetPrevItem()
        {
            if (_SelectedItem == null) return null;

            var index = _Items.IndexOf(_SelectedItem);
            if (index < 0) throw new IndexOutOfRangeException(nameof(SelectedItem));

            return _Items.Take(index).LastOrDefault(step => step.IsEnabled);
        }

        #region IMessageDialogServiceClient

        /// <inheritdoc />
        public bool IsDialogVisible
        {
            get => _IsDialogVisible;
            set
            {
                // IsEnabled is the inverse of this flag, so each real change also notifies
                // IsEnabled.
                if (SetProperty(ref _IsDialogVisible, value))
                {
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <inheritdoc />
        public bool IsEnabled => !IsDialogVisible;

        #endregion

        #region IWizzardUiContract

        /// <inheritdoc />
        public IWizardStepUiContract SelectedItem
        {
            get => _SelectedItem;
            set
            {
                IWizardStepUiContract oldItem = _SelectedItem;
                // A value that is not a WizardStepViewModelBase is stored as null. On a real
                // change the PropertyChanged handler moves from the old step to the new one, so
                // only the selected step's changes are passed on.
                if (SetProperty(ref _SelectedItem, value as WizardStepViewModelBase))
                {
                    if (oldItem != null) oldItem.PropertyChanged -= OnItemPropertyChanged;
                    if (_SelectedItem != null) SelectedItem.PropertyChanged += OnItemPropertyChanged;

                    // Every button property derived from the selected step is re-raised, and the
                    // command refresh is queued on the dispatcher instead of running inline.
                    OnPropertyChanged(nameof(CustomArea));

                    OnPropertyChanged(nameof(ForwardButtonText));
                    OnPropertyChanged(nameof(BackwardButtonText));

                    OnPropertyChanged(nameof(ForwardButtonIcon));
                    OnPropertyChanged(nameof(BackwardButtonIcon));

                    OnPropertyChanged(nameof(IsForwardButtonVisible));
                    OnPropertyChanged(nameof(IsBackwardButtonVisible));

                    OnPropertyChanged(nameof(ForwardButtonMode));
                    OnPropertyChanged(nameof(BackwardButtonMode));

                    Model.Dispatcher.InvokeAsync(() =>
                    {
                        _ForwardCommand.RaiseCanExecuteChanged();
                        _BackwardCommand.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<IWizardStepUiContract> Items => _Items;

        /// <inheritdoc />
        public ICommand ForwardCommand => _ForwardCommand;

        /// <inheritdoc />
        public ICommand BackwardCommand => _BackwardCommand;

        /// <inheritdoc />
        public Zenlelio.WELVIREL.UI.ICommand<IWizardStepUiContract> DirectActivateCommand => _DirectActivateCommand;

        /// <inheritdoc />
        public ILocalizationData ForwardButtonText => _SelectedItem?.ForwardHereButtonText ?? FinishForwardButtonText;

        /// <inheritdoc />
        public ILocalizationData BackwardButtonText => _SelectedItem?.BackwardHereButtonText;

        /// <inheritdoc />
        public Enum ForwardButtonIcon => _SelectedItem?.ForwardHereButtonIcon ?? FinishForwardButtonIcon;

        /// <inheritdoc />
        public Enum BackwardButtonIcon => _SelectedItem?.BackwardHereButtonIcon;

        /// <inheritdoc />
        public bool IsForwardButtonVisible
        {
            get
            {
                bool result = true;
                // The forward button hides only when the current step refuses to leave and either
                // no enabled step follows or setup is in progress, cancelling or failed. A last
                // step whose CanLeave is false hides it, while a step that can leave always shows
                // it, including the last one, where forward finishes.
                if (_SelectedItem?.CanLeave == false)
                {
                    var nextStep = GetNextItem();
                    if (nextStep == null || State is SetupState.InProgress or SetupState.Cancelling or SetupState.Error)
                        result = false;
                }
                return result;
            }
        }

        /// <inheritdoc />
        public EButtonMode ForwardButtonMode => _SelectedItem is ModifyStepViewModel
            ? EButtonMode.DefaultSmall
            : EButtonMode.PrimarySmall;

        /// <inheritdoc />
        public EButtonMode BackwardButtonMode => EButtonMode.DefaultSmall;

        /// <inheritdoc />
        public bool IsBackwardButtonVisible => GetPrevItem()?.CanEnter ?? false;

        /// <inheritdoc />
        public IWizardCustomAreaUiContract CustomArea => _SelectedItem?.CustomArea;

        /// <inheritdoc />
        public ISuiteSetupModel Model { get; }

        /// <inheritdoc />
        public string BundleName => Model.Data.Bundle.Name;

        /// <inheritdoc />
        public string BundleVersion => ResourcesLocalization.Localize(LocalizationKey.SuiteSetup_Version, BundleVersionVariableValue);

        /// <inheritdoc />
        public bool IsCanceling
        {
            // Bound state for the cancel confirmation; OnClosing sets it back to false once the
            // message box closes.
            get => _IsCanceling;
            set => SetProperty(ref _IsCanceling, value);
        }

        /// <inheritdoc />
        public bool ShouldCancelInstallation => State == SetupState.Cancelling;

        /// <inheritdoc />
        public SetupState State
        {
            get => _State;
            set
            {
                // ShouldCancelInstallation is notified only when a change crosses the Cancelling
                // boundary, e.g. InProgress to Cancelling but not InProgress to Error;
                // IsForwardButtonVisible is re-raised on every change.
                var wasCancelling = ShouldCancelInstallation;
                if (SetProperty(ref _State, value))
                {
                    OnPropertyChanged(nameof(IsForwardButtonVisible));
                    if (wasCancelling != ShouldCancelInstallation)
                    {
                        OnPropertyChanged(nameof(ShouldCancelInstallation));
                    }
                }
            }
        }

        /// <inheritdoc />
        public IUIWindowHomeButton WindowHomeButton => _WindowHomeButton ??= new UIWindowHomeButtonViewModel
        {
            IsEnabled = false,
            IsSelected = false
        };

        /// <summary>
        /// Read from the engine on every access and used both for the downgrade comparison and for
        /// the displayed version text; it needs a non-null engine.
        /// </summary>
        private string BundleVersionVariableValue =>
            Model.Engine.GetVariableVersion(_BUNDLE_VERSION_VARIABLE);

        #endregion

        #region UI Helper

        /// <summary>
        /// Unified access of proceed localization for the <see cref="InstallActionStepViewModel"/>.
        /// <para>
        /// Returns never <see langword="null"/>.
        /// </para>
        /// </summary>
        private ILocalizationData FinishForwardButtonText =>
            new ResourcesLocalizationData(LocalizationKey.InstallForward);

        /// <summary>
        /// Unified access of proceed localization for the <see cref="InstallActionStepViewModel"/>.
        /// <para>
        /// Returns never <see langword="null"/>.
        /// </para>
        /// </summary>
        /// <alert type="note">
        /// The variant <see cref="InstallActionStepViewModel"/> does not contain an icon.
        /// It always retruns always <see langword="null"/>.
        /// </alert>
        private Enum FinishForwardButtonIcon =>
            // No _Parent.ForwardButtonIcon on this step!
            null;

        #endregion
    }
}
