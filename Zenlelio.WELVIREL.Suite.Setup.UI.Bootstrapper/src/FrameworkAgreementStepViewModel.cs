/*
 * Drives the wizard step where the user accepts the framework agreement. The forward button is
 * labelled Accept and carries the UAC shield icon. That button is enabled only while the step's
 * custom navigation area reports acceptance. The step listens to that area's property changes to
 * keep CanLeave in step with it. It also exposes a command that opens the data-protection page
 * through the shell.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.Suite.Resources;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;
using static Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Resources.SetupIcons;

using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using ICommand = System.Windows.Input.ICommand;

using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    internal class FrameworkAgreementStepViewModel : WizardStepViewModelBase, IFrameworkAgreementStepUiContract
    {
        private readonly DelegateCommand _OpenDataProtectionLinkCommand;

        private readonly FrameworkAgreementNavigationAreaViewModel _CustomArea;

        public FrameworkAgreementStepViewModel(IWizardUiContractEx parent) : base(parent)
        {
            ForwardHereButtonText = new ResourcesLocalizationData(Accept);
            ForwardHereButtonIcon = UacShield;
            BackwardHereButtonText = new ResourcesLocalizationData(SuiteSetup_Back_Button);
            _OpenDataProtectionLinkCommand = new DelegateCommand(OnOpenDataProtectionLink);
            // The area is created and owned by this step; the subscription below keeps CanLeave
            // tracking its acceptance flag after the step has been entered.
            _CustomArea = new FrameworkAgreementNavigationAreaViewModel();

            ((IWizardCustomAreaUiContract)_CustomArea).PropertyChanged += OnCustomAreaPropertyChanged;
        }

        #region WizardStepViewModelBase

        public override bool OnEnter(IWizardStepUiContract leavingStep)
        {
            // Acceptance is re-read on each entry, so coming back to this step keeps an earlier
            // acceptance and the forward button stays enabled without accepting again.
            CanLeave = _CustomArea.HasFrameworkAgreementAccepted;
            return base.OnEnter(leavingStep);
        }

        public override bool OnLeave(IWizardStepUiContract enteringStep)
        {
            // Moving on to the options step marks this step as enterable again and allows the move
            // at once, skipping the base class handling; any other target goes through the base
            // handling.
            if (enteringStep is IOptionsStepUiContract)
            {
                CanEnter = true;
                return true;
            }

            return base.OnLeave(enteringStep);
        }

        #region Event handling

        private void OnCustomAreaPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null PropertyName makes the ?. yield null and ?? turn it into false, so such
            // notifications are ignored; only the acceptance property updates CanLeave.
            if (e.PropertyName?.Equals(nameof(_CustomArea.HasFrameworkAgreementAccepted)) ?? false)
            {
                CanLeave = _CustomArea.HasFrameworkAgreementAccepted;
            }
        }

        [ExcludeFromCodeCoverage]
        private void OnOpenDataProtectionLink(object obj)
        {
            const string dataProtectionLinkAddress = "https://www.vendor.example/data-protection/int/home.html";

            // UseShellExecute with the open verb hands the address to the shell, which starts the
            // application registered for it rather than a specific executable.
            var dataProtectionBrowser = new Process
            {
                StartInfo = new ProcessStartInfo(dataProtectionLinkAddress)
                {
                    UseShellExecute = true,
                    Verb = "open"
                }
            };
            dataProtectionBrowser.Start();
        }

        #endregion
        #endregion

        #region IFrameworkAgreementStepUiContract
        public ICommand OpenDataProtectionLinkCommand => _OpenDataProtectionLinkCommand;
        #endregion

        #region IWizardStepUiContract

        public override IWizardCustomAreaUiContract CustomArea => _CustomArea;
        #endregion
    }
}
