using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// The step is exported without a creation policy, so MEF's default sharing applies to it.
    /// </summary>
    [ViewModelExport(typeof(IActivateLicenseStepUiContract))]
    [ExcludeFromCodeCoverage]
    internal class ActivateLicensesViewModel : StepViewModel<IActivateLicenseStepUiContract>, IActivateLicenseStepUiContract
    {
        /// <summary>
        /// _SettingsService
        /// </summary>
        private readonly ISettingsServiceContract _SettingsService;

        /// <summary>
        /// _LicenseService
        /// </summary>
        private readonly ILicenseServiceContract _LicenseService;

        /// <summary>
        /// _MainThreadService
        /// </summary>
        private readonly IMainThreadServiceContract _MainThreadService;

        /// <summary>
        /// _SuiteDialogService
        /// </summary>
        private readonly ISuiteDialogServiceContract _SuiteDialogService;

        /// <summary>
        /// _Logger
        /// </summary>
        private readonly ILogger<ManageLicensesViewModel> _Logger;

        /// <summary>
        /// _OpenWizardCommand
        /// </summary>
        private readonly DelegateCommand _OpenWizardCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivateLicensesViewModel"/> class
        /// </summary>
        /// <param name="settingsService">An instance of <see cref="ISettingsServiceContract"/></param>
        /// <param name="licenseService">An instance of <see cref="ILicenseServiceContract"/></param>
        /// <param name="weakEventListenerService">An instance of <see cref="IUIWeakEventListenerService"/></param>
        /// <param name="loggerFactory">An instance of <see cref="ILoggerFactory"/></param>
        /// <param name="mainThreadService">An instance of <see cref="IMainThreadServiceContract"/></param>
        /// <param name="telemetryLoggerFactory">An instanceo of <see cref="ITelemetryLoggerFactory"/></param>
        /// <param name="suiteDialogService">An instance of <see cref="ISuiteDialogServiceContract"/></param>
        [ImportingConstructor]
        public ActivateLicensesViewModel([Import] ISettingsServiceContract settingsService,
            [Import] ILicenseServiceContract licenseService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ILoggerFactory loggerFactory,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
            [Import] ISuiteDialogServiceContract suiteDialogService)
            : base(LocalizationKey.ManageLicense,
                  string.Empty,
                  EUIZuiIcons.budicon_main_manage_license_24,
                  (StepGroup)(-2),
                  settingsService,
                  weakEventListenerService,
                  loggerFactory,
                  telemetryLoggerFactory)
        {
            _SettingsService = settingsService;
            _LicenseService = licenseService;
            _MainThreadService = mainThreadService;
            _SuiteDialogService = suiteDialogService;

            // The logger is categorized under ManageLicensesViewModel, not under this class.
            _Logger = new Logger<ManageLicensesViewModel>(loggerFactory);

            // This step's index is always 0.
            Index = 0;

            // The tooltip is localized once here with the current culture and again in
            // OnSettingsServicePropertyChanged whenever Culture changes.
            ToolTip = ResourcesLocalization.Localize(LocalizationKey.ManageLicenseToolTip, _SettingsService.CultureInfo);

            // The wizard cannot open while the license service is refreshing; CanOpenWizard reads
            // IsRefreshing each time the command is queried.
            _OpenWizardCommand = new DelegateCommand(OpenWizard, CanOpenWizard);

            Command = _OpenWizardCommand;

            // These are plain strong event subscriptions and are never removed, so the services
            // keep this view model alive while they live.
            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

            _LicenseService.PropertyChanged += OnLicenseServicePropertyChanged;

            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// OnSettingsServicePropertyChanged
        /// </summary>
        /// <param name="sender">An instance of <see cref="object"/></param>
        /// <param name="e">An instance of <see cref="PropertyChangedEventArgs"/></param>
        private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ISettingsServiceContract.Culture):
                    ToolTip = ResourcesLocalization.Localize(LocalizationKey.ManageLicenseToolTip, _SettingsService.CultureInfo);
                    break;
            }
        }

        /// <summary>
        /// CanOpenWizard
        /// </summary>
        /// <returns>true if wizard can be opened otherwise false</returns>
        private bool CanOpenWizard()
        {
            return !_LicenseService.IsRefreshing;
        }

        /// <summary>
        /// OnLicenseServicePropertyChanged
        /// </summary>
        /// <param name="sender">An instance of <see cref="object"/></param>
        /// <param name="e">An instance of <see cref="PropertyChangedEventArgs"/></param>
        private void OnLicenseServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ILicenseServiceContract.IsRefreshing):
                    // IsRefreshing may change off the UI thread, so CanExecuteChanged is raised
                    // through the main thread service. The returned task is not awaited, so this
                    // handler returns before the command state is updated.
                    _MainThreadService.CheckAccessAndInvokeAsync(() => { _OpenWizardCommand.RaiseCanExecuteChanged(); }, MainThreadPriority.Normal).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// OpenWizard
        /// </summary>
        private void OpenWizard()
        {
            _Logger.LogTrace("Open Wizard");

            // ShowDialog is modal, so this call blocks until the license wizard closes.
            _SuiteDialogService.CreateLicenseDialog(LicenseWizardMode.OnlineActivation).ShowDialog();
        }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public IEnumerable<IUIMenuGenericItem> ItemsSource => [];

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public bool IsChecked { get; set; }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public bool IsCheckable => false;

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public string InputGestureText => null;

        /// <inheritdoc />
        public Enum SecondaryIcon => EUIZuiIcons.budicon_system_show_24;
    }
}
