using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;


namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    internal class OptionsStepViewModel : WizardStepViewModelBase, IOptionsStepUiContract
    {
        /// <summary>
        /// Service for opening dialogs
        /// </summary>
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Setup variable service for updates
        /// </summary>
        private readonly ISetupVariableServiceContract _SetupVariableService;

        /// <summary>
        /// Stores user defined update path
        /// </summary>
        private string _CustomPath;

        /// <summary>
        /// Update source type: Internet, User defined path or none
        /// </summary>
        private UpdateSourceType _UpdateSourceType;

        public OptionsStepViewModel(IWizardUiContractEx parent, IDialogService dialogService, ISetupVariableServiceContract setupVariableService) : base(parent)
        {
            _DialogService = dialogService;
            _SetupVariableService = setupVariableService;
            // Label that the wizard shows on its forward button while this step is selected.
            ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.SuiteSetup_Next_Button);
            CanLeave = true;
            CanEnter = true;
            // Starts empty rather than null, so the whitespace checks and the path dialog have a
            // defined value before OnEnter loads the stored path.
            CustomPath = string.Empty;

            SelectPathCommand = new DelegateCommand(OnSelectPath);
        }

        public override bool OnLeave(IWizardStepUiContract enteringStep)
        {
            // OnLeave decides the outcome of leaving and always returns true; CanEnter is set so
            // the step can be revisited with Back or direct activation.
            CanEnter = true;
            // The chosen source type is saved on every exit, whether the wizard moves forward or
            // back.
            _SetupVariableService.UpdateSourceType = UpdateSourceType;

            if (UpdateSourceType == UpdateSourceType.UserDefinedPath)
            {
                // The path is written only for a user-defined source; for the other types the
                // service keeps whatever path it held before.
                _SetupVariableService.UpdateSourcePath = CustomPath;
            }

            return true;
        }

        public override bool OnEnter(IWizardStepUiContract leavingStep)
        {
            // Set before the setters below run; UpdateCanLeave can then set it back to false when
            // a user-defined source has no path.
            CanLeave = true;
            // Loading goes through the property setters, which raise the radio-button
            // notifications and recompute CanLeave for the stored values.
            UpdateSourceType = _SetupVariableService.UpdateSourceType;
            CustomPath = _SetupVariableService.UpdateSourcePath;
            return true;
        }

        private void OnSelectPath()
        {
            var dialog = _DialogService.CreateFolderBrowserDialog();

            // Preselects the current path only when it has visible characters, so the dialog keeps
            // its own default for an empty or blank path.
            if (!string.IsNullOrWhiteSpace(CustomPath))
            {
                dialog.SelectedPath = CustomPath;
            }

            // ShowDialog returns a nullable bool; a cancelled or closed dialog leaves CustomPath
            // unchanged.
            if (dialog.ShowDialog() == true)
            {
                CustomPath = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Shall create desktop shortcut.
        /// </summary>
        public bool CreateDesktopShortcut
        {
            get => _SetupVariableService.CreateDesktopShortcut;
            set => _SetupVariableService.CreateDesktopShortcut = value;
        }

        /// <inheritdoc />
        public bool InstallUpdateService
        {
            get => _SetupVariableService.InstallUpdateService;
            set => _SetupVariableService.InstallUpdateService = value;
        }

        /// <inheritdoc />
        public bool UseLegacyFileVerification
        {
            get => _SetupVariableService.UseLegacyFileVerification;
            set => _SetupVariableService.UseLegacyFileVerification = value;
        }


        /// <summary>
        /// Source for Updates and Service Packs is "None"
        /// </summary>
        public bool UpdateSourceIsNone
        {
            get => UpdateSourceType == UpdateSourceType.None;
            set
            {
                // Only a true value changes the type: a radio button being cleared sends false,
                // and acting on it would undo the choice made by its sibling.
                if (value) UpdateSourceType = UpdateSourceType.None;
            }
        }

        /// <summary>
        /// Source for Updates and Service Packs is "Internet"
        /// </summary>
        public bool UpdateSourceIsInternet
        {
            get => UpdateSourceType == UpdateSourceType.Internet;
            set
            {
                if (value) UpdateSourceType = UpdateSourceType.Internet;
            }
        }

        /// <summary>
        /// Source for Updates and Service Packs is "User defined path"
        /// </summary>
        public bool UpdateSourceIsUserDefined
        {
            get => UpdateSourceType == UpdateSourceType.UserDefinedPath;
            set
            {
                if (value) UpdateSourceType = UpdateSourceType.UserDefinedPath;
            }
        }

        /// <summary>
        /// User defined update path
        /// </summary>
        /// <remarks>Only used if UpdateSourceType is UserDefinedPath. If set to another type, any path given will be ignored.</remarks>
        public string CustomPath
        {
            get => _CustomPath;
            set
            {
                if (SetProperty(ref _CustomPath, value))
                {
                    UpdateCanLeave();
                }
            }
        }

        private UpdateSourceType UpdateSourceType
        {
            get => _UpdateSourceType;
            set
            {
                if (SetProperty(ref _UpdateSourceType, value))
                {
                    // The three radio properties all derive from this one field, so a change has
                    // to refresh all of them together.
                    OnPropertyChanged(nameof(UpdateSourceIsNone));
                    OnPropertyChanged(nameof(UpdateSourceIsInternet));
                    OnPropertyChanged(nameof(UpdateSourceIsUserDefined));
                    UpdateCanLeave();
                }
            }
        }

        private void UpdateCanLeave()
        {
            // Leaving is blocked only when a user-defined source has no path; an empty or
            // whitespace path with None or Internet does not block it.
            if (UpdateSourceType == UpdateSourceType.UserDefinedPath && string.IsNullOrWhiteSpace(CustomPath))
            {
                CanLeave = false;
            }
            else
            {
                CanLeave = true;
            }
        }

        /// <summary>
        /// Opens a folder browser dialog to select the user defined update path
        /// </summary>
        public ICommand SelectPathCommand { get; }
    }
}
