/*
 * Provides a login-group step that opens the license management URL from the Azure AD config in
 * the default browser instead of showing content in the app. The command is enabled through
 * CanOpenLink, which is true only when that URL is non-empty. When the settings service reports an
 * AzureAdConfig change, the handler asks the command to re-evaluate its enabled state on the main
 * thread, and a Culture change re-localizes the tooltip instead. OpenLink reads the URL again and
 * logs an error rather than throwing when it is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Manage licenses step view model
/// </summary>
[ViewModelExport(typeof(IManageLicenseStepUiContract))]
internal class ManageLicensesViewModel : StepViewModel<IManageLicenseStepUiContract>, IManageLicenseStepUiContract
{
    /// <summary>
    /// <see cref="ISettingsServiceContract"/>
    /// </summary>
    private readonly ISettingsServiceContract _SettingsService;

    /// <summary>
    /// <see cref="IDefaultApplicationLauncherServiceContract"/>
    /// </summary>
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;

    /// <summary>
    /// <see cref="IMainThreadServiceContract"/>
    /// </summary>
    private readonly IMainThreadServiceContract _MainThreadService;

    /// <summary>
    /// Logger
    /// </summary>
    private readonly ILogger<ManageLicensesViewModel> _Logger;

    /// <summary>
    /// Initializes new instance of <see cref="ManageLicensesViewModel"/>
    /// </summary>
    /// <param name="settingsService">instance of type <see cref="ISettingsServiceContract"/></param>
    /// <param name="weakEventListenerService">instance of type <see cref="IUIWeakEventListenerService"/></param>
    /// <param name="defaultApplicationLauncher">instance of type <see cref="IDefaultApplicationLauncherServiceContract"/></param>
    /// <param name="mainThreadService">instance of type <see cref="IMainThreadServiceContract"/></param>
    /// <param name="loggerFactory">instance of type <see cref="ILoggerFactory"/></param>
    /// <param name="telemetryLoggerFactory">instance of type <see cref="ITelemetryLoggerFactory"/></param>
    [ImportingConstructor]
    public ManageLicensesViewModel(
        [Import] ISettingsServiceContract settingsService,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
        [Import] IMainThreadServiceContract mainThreadService,
        [Import] ILoggerFactory loggerFactory,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
        : base(LocalizationKey.ManageLicensesViewModel_Title, "LicenseOverview", EUIZuiIcons.PenDocument, StepGroup.Login, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
    {
        _SettingsService = settingsService;
        _DefaultApplicationLauncher = defaultApplicationLauncher;
        _MainThreadService = mainThreadService;
        _Logger = new Logger<ManageLicensesViewModel>(loggerFactory);

        Index = 1;

        ToolTip = ResourcesLocalization.Localize(LocalizationKey.ManageLicensesViewModel_ToolTip_Display, _SettingsService.CultureInfo);
        // The command re-checks CanOpenLink only when RaiseCanExecuteChanged is called from the
        // settings handler, so a new URL enables the button only after an AzureAdConfig change
        // notification.
        Command = new DelegateCommand(OpenLink, CanOpenLink);

        _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

        _Logger.LogTrace("ViewModel is created");
    }

    /// <summary>
    /// Can open link
    /// </summary>
    /// <returns>true when it can be opened; otherwise false</returns>
    private bool CanOpenLink()
    {
        // A null config and a null or empty URL all give false. For example, AzureAdConfig null
        // makes the expression null, IsNullOrEmpty returns true, and the result is false.
        return !string.IsNullOrEmpty(_SettingsService.AzureAdConfig?.LicenseManagementUrl);
    }

    /// <summary>
    /// Open link
    /// </summary>
    private void OpenLink()
    {
        // The URL is read again at execution time rather than relying on the earlier CanOpenLink
        // result, because the config can change between the enable check and the click.
        var url = _SettingsService.AzureAdConfig?.LicenseManagementUrl;

        if (string.IsNullOrEmpty(url))
        {
            // A missing URL is only logged and the method returns without opening anything, so the
            // command never throws for this case.
            _Logger.LogError("No LicenseManagementUrl is set in ClientConfig.json - cant open url");
            return;
        }

        // The only check made on the URL is that it is non-empty; it is passed to the launcher
        // exactly as configured.
        _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(url);
    }

    /// <summary>
    /// <see cref="ISettingsServiceContract.PropertyChanged"/>
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSettingsServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The names are compared with InvariantCulture. A null property name matches neither
        // branch, so such a notification changes nothing.
        if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.Culture), StringComparison.InvariantCulture))
        {
            ToolTip = ResourcesLocalization.Localize(LocalizationKey.ManageLicensesViewModel_ToolTip_Display, _SettingsService.CultureInfo);
        }
        else if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.AzureAdConfig), StringComparison.InvariantCulture))
        {
            // The cast relies on Command still being the DelegateCommand set in the constructor.
            // The refresh is sent through the main thread service at Render priority because the
            // settings event is raised on whatever thread the service uses. The returned task is
            // not awaited, so the handler returns before the refresh runs.
            _MainThreadService.CheckAccessAndInvokeAsync(() => { ((DelegateCommand)Command).RaiseCanExecuteChanged(); }, MainThreadPriority.Render);
        }
    }

    /// <inheritdoc/>
    [ExcludeFromCodeCoverage]
    public IEnumerable<IUIMenuGenericItem> ItemsSource => Array.Empty<IUIMenuGenericItem>();

    /// <inheritdoc/>
    [ExcludeFromCodeCoverage]
    public bool IsChecked { get; set; }

    /// <inheritdoc/>
    [ExcludeFromCodeCoverage]
    public bool IsCheckable => false;

    /// <inheritdoc/>
    [ExcludeFromCodeCoverage]
    public string? InputGestureText => default;

    /// <inheritdoc/>
    public Enum SecondaryIcon => EUIZuiIcons.Link;
}
