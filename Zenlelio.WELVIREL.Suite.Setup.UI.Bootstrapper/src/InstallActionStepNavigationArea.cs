/*
 * Supplies the cancel command for the wizard's navigation area during the install step. It listens
 * to the wizard's property changes, so the command re-checks its availability whenever IsCanceling
 * or ShouldCancelInstallation changes. The command is unavailable while either of those is true.
 * Running it marks the wizard as canceling and asks for confirmation in a warning message box from
 * the dialog service. The wizard state switches to Cancelling only on Yes, and the canceling flag
 * is cleared afterwards.
 */
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

using Zenlelio.WELVIREL.UI;

using static Zenlelio.WELVIREL.Suite.Resources.ResourcesLocalization;
using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;
using static Zenlelio.WELVIREL.UI.EUIMessageBoxIcon;

using ICommand = System.Windows.Input.ICommand;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    internal class InstallActionStepNavigationArea : UIViewModel, IWizardCustomAreaUiContract
    {
        #region Fields

        private readonly IDialogService _DialogService;
        private readonly IWizardUiContractEx _WizardViewModel;

        private readonly DelegateCommand _CancelCommand;

        private bool _IsEnabled = true;

        #endregion

        public InstallActionStepNavigationArea(IDialogService dialogService, IWizardUiContractEx wizardViewModel)
        {
            _DialogService = dialogService;
            _WizardViewModel = wizardViewModel;

            // The CanCancel predicate gates the command, and its result is re-queried through
            // RaiseCanExecuteChanged, hence the wizard subscription below.
            _CancelCommand = new DelegateCommand(OnCancel, CanCancel);

            _WizardViewModel.PropertyChanged += OnWizardViewModelPropertyChanged;
        }

        private void OnWizardViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications without a property name are dropped here, because the Equals calls
            // below need a non-null name.
            if (e.PropertyName == null)
            {
                return;
            }

            if (e.PropertyName.Equals(nameof(IWizardUiContractEx.IsCanceling)) ||
                e.PropertyName.Equals(nameof(IWizardUiContractEx.ShouldCancelInstallation)))
            {
                _CancelCommand.RaiseCanExecuteChanged();
            }
        }

        #region Get/Set properties

        public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value); }

        #endregion

        #region IWizardCustomAreaUiContract

        public ICommand CancelCommand => _CancelCommand;

        #region Event handling

        #region Cancel

        private bool CanCancel()
        {
            return !_WizardViewModel.IsCanceling && !_WizardViewModel.ShouldCancelInstallation;
        }

        private void OnCancel()
        {
            // Setting IsCanceling before the dialog makes CanCancel report false while the
            // confirmation is open.
            _WizardViewModel.IsCanceling = true;
            var msg = _DialogService.CreateUIMessageBox();
            msg.Instruction = Localize(SuiteSetup_CancelSetupMessage_Title);
            msg.Text = Localize(SuiteSetup_CancelSetupMessage_Message);
            msg.Icon = WARNING;
            msg.QuestionText = Localize(MessageBox_Question_Default);
            msg.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO, Localize(MessageBox_Button_No)));
            msg.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, Localize(MessageBox_Button_Yes)));
            // ShowDialog waits for the user's answer; No is added before Yes, and any result other
            // than YES leaves the setup state unchanged.
            msg.ShowDialog();

            if (msg.Result == EUIMessageBoxResult.YES)
            {
                _WizardViewModel.State = SetupState.Cancelling;
            }

            // The command is re-queried here while IsCanceling is still true, and the flag is
            // cleared afterwards whichever answer was given.
            _CancelCommand.RaiseCanExecuteChanged();
            _WizardViewModel.IsCanceling = false;
        }

        #endregion

        #endregion

        #endregion
    }
}
