using System;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows;
using System.Windows.Input;
using WixToolset.BootstrapperApplicationApi;


namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// ViewModel of custom area in Modify Mode
    /// </summary>
    internal class ModifyStepNavigationAreaViewModel : UIViewModel, IWizardCustomAreaUiContract
    {
        /// <summary>
        /// A <see cref="RelayCommand"/> to proceed the installer with the Repair action
        /// </summary>
        private readonly RelayCommand _RepairCommand;

        /// <summary>
        /// A <see cref="RelayCommand"/> to proceed the installer with the Uninstall action
        /// </summary>
        private readonly RelayCommand _UninstallCommand;

        /// <summary>
        /// Reference to the <see cref="WizardViewModel"/> which holds the forward and backward <see cref="ICommand"/>s
        /// </summary>
        private readonly IWizardUiContract _WizardViewModel;

        /// <summary>
        /// Stores the IsEnabled value
        /// </summary>
        private bool _IsEnabled;

        /// <summary>
        /// Sets the repair and uninstall commands
        /// </summary>
        /// <param name="wizardViewModel">Set the IWizardUiContract</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ModifyStepNavigationAreaViewModel(IWizardUiContract wizardViewModel)
        {
            // Both commands write to this wizard's model and drive its forward command, so a null
            // reference is rejected here instead of failing on the first button press.
            _WizardViewModel = wizardViewModel ?? throw new ArgumentNullException(nameof(wizardViewModel));

            _RepairCommand = new RelayCommand(OnRepair);
            _UninstallCommand = new RelayCommand(OnUninstall);
        }

        /// <summary>
        /// Before the forward command is executed, the Action property must be set to the LaunchAction.Uninstall
        /// </summary>
        private void OnUninstall()
        {
            // The action is written to the shared model before moving on, so the steps entered
            // next see Uninstall rather than the previously set action.
            _WizardViewModel.Model.LaunchAction = LaunchAction.Uninstall;
            // Reuses the wizard's forward navigation, so the current step's OnLeave and the next
            // step's OnEnter still run as for the normal forward button.
            _WizardViewModel.ForwardCommand.Execute(null);
        }

        /// <summary>
        /// Before the forward command is executed, the Action property must be set to the LaunchAction.Repair
        /// </summary>
        private void OnRepair()
        {
            // Same order as uninstall: the model must hold Repair before the forward command
            // leaves this step.
            _WizardViewModel.Model.LaunchAction = LaunchAction.Repair;
            _WizardViewModel.ForwardCommand.Execute(null);
        }

        /// <inheritdoc />
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }

        /// <summary>
        /// The execute delegate of a <see cref="RelayCommand"/>
        /// </summary>
        public ICommand RepairCommand => _RepairCommand;

        /// <summary>
        /// The execute delegate of a <see cref="RelayCommand"/>
        /// </summary>
        public ICommand UninstallCommand => _UninstallCommand;
    }
}
