/*
 * Backs a modal license-usage dialog whose bool-typed base handles showing and closing, offering a
 * cancel button that just closes and a default button that opens the customer support page from
 * the settings service's AzureAdConfig and then closes. The support button's command can run only
 * while AzureAdConfig is non-null, and a weak property listener on the settings service re-queries
 * that rule on the main thread whenever AzureAdConfig changes. A separate OpenCommand opens a
 * fixed URL that depends on the command-line environment and leaves the dialog open.
 */
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(ILicenseUsageOptionsDialogUiContract))]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal class LicenseUsageOptionsDialogViewModel : SuiteModalDialogViewModel<bool>, ILicenseUsageOptionsDialogUiContract
{
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IMainThreadServiceContract _MainThreadService;
    /// <summary>
    /// Filled on first read of Caption and reused, so the caption is localized only once per
    /// instance.
    /// </summary>
    private string _Caption;
    /// <summary>
    /// Shared by the Administrator button and by the settings handler, which must be able to raise
    /// its CanExecuteChanged.
    /// </summary>
    private readonly DelegateCommand<IDialogButtonViewModel> _OpenSupportCommand;
    private readonly IUIWeakPropertyEventListener _SettingsEventListener;

    [System.ComponentModel.Composition.ImportingConstructor]
    protected LicenseUsageOptionsDialogViewModel(
        [System.ComponentModel.Composition.Import] ISuiteDialogServiceExContract suiteDialogService,
        [System.ComponentModel.Composition.Import] ICommandLineOptionsServiceContract commandLineOptionsService,
        [System.ComponentModel.Composition.Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
        [System.ComponentModel.Composition.Import] ISettingsServiceContract settingsService,
        [System.ComponentModel.Composition.Import] IUIWeakEventListenerService weakEventListenerService,
        [System.ComponentModel.Composition.Import] IMainThreadServiceContract mainThreadService)
        : base(suiteDialogService)
    {
        this._DefaultApplicationLauncher = defaultApplicationLauncher;
        this._SettingsService = settingsService;
        this._MainThreadService = mainThreadService;
        // Chosen once at construction: the Production environment gets the offline-license address
        // and every other environment gets the staging activation page, and the value cannot
        // change afterwards.
        this.Url = commandLineOptionsService.Environment == ApplicationEnvironment.Production
            ? "https://offline-license.example/"
            : "https://portal-stage.example/software-license/activation";

        // Create a weak event listener for the settings changed event, to avoid memory leaks.
        this._SettingsEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        this._SettingsEventListener.PropertyChanged += this.OnSettingsEventListenerPropertyChanged;
        // Only the AzureAdConfig property is registered, because it is the sole input to
        // CanOpenSupport.
        this._SettingsEventListener.Register(settingsService, nameof(ISettingsServiceContract.AzureAdConfig));
        
        this.OpenCommand = new DelegateCommand(this.OnOpen);
        // Gating the command with CanOpenSupport keeps the default button disabled until
        // AzureAdConfig is available.
        this._OpenSupportCommand = new DelegateCommand<IDialogButtonViewModel>(this.OpenSupport, this.CanOpenSupport);
    }

    private void OnSettingsEventListenerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The name is checked again here so that any other notification from the listener leaves
        // the command alone.
        if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.AzureAdConfig), StringComparison.InvariantCulture))
        {
            // The settings change may not arrive on the UI thread, so the re-query of CanExecute
            // goes through the main-thread service at background priority before the button's
            // enabled state is refreshed.
            this._MainThreadService.CheckAccessAndInvokeAsync(() => this._OpenSupportCommand.RaiseCanExecuteChanged(), MainThreadPriority.Background);
        }
    }

    private void OnOpen()
    {
        this._DefaultApplicationLauncher.OpenUrlInDefaultBrowser(this.Url, null);
    }

    private bool CanOpenSupport(IDialogButtonViewModel parameter)
    {
        // Null means no support URL is known yet, so the command reports false until settings
        // supply a config.
        return this._SettingsService.AzureAdConfig != null;
    }

    private void OpenSupport(IDialogButtonViewModel parameter)
    {
        // The URL is read when the command runs, so a config replaced after the dialog opened is
        // still honoured.
        this._DefaultApplicationLauncher.OpenUrlInDefaultBrowser(this._SettingsService.AzureAdConfig?.CustomerSupportUrl, null);
        // Close is queued after the browser launch request, so the dialog closes only once the
        // support page has been asked for.
        this._MainThreadService.InvokeAsync(this.Close, MainThreadPriority.Background);
    }

    /// <inheritdoc/>
    public override IList<IUIDialogButton> Buttons => 
    [
        new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.LicenseUsageOptionsDialogMyself), _ => this.Close(), isDefault: false, isCancel: true),
        new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.LicenseUsageOptionsDialogAdministrator), this._OpenSupportCommand, isDefault: true, isCancel: false)
    ];

    public string Url { get; }

    /// <summary>
    /// Opens Url in the browser; unlike the Administrator button, it does not close the dialog.
    /// </summary>
    public System.Windows.Input.ICommand OpenCommand { get; }

    /// <inheritdoc/>
    public override string Caption => this._Caption ??= ResourcesLocalization.Localize(LocalizationKey.LicenseUsageOptionsDialogCaption);
}
