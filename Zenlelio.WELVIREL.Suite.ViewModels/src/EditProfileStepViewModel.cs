using System;
using System.Collections.Generic;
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

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Edit profile step view model
/// </summary>
[ViewModelExport(typeof(IEditProfileStepUiContract))]
internal class EditProfileStepViewModel : StepViewModel<IEditProfileStepUiContract>, IEditProfileStepUiContract
{
    /// <summary>
    /// <see cref="ILoginServiceContract"/>
    /// </summary>
    private readonly ILoginServiceContract _LoginService;

    /// <summary>
    /// <see cref="ISettingsServiceContract"/>
    /// </summary>
    private readonly ISettingsServiceContract _SettingsService;

    /// <summary>
    /// <see cref="IRegionNavigationServiceContract"/>
    /// </summary>
    private readonly IRegionNavigationServiceContract _RegionNavigationService;

    /// <summary>
    /// <see cref="ISimpleComponentModelServiceContract"/>
    /// </summary>
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

    /// <summary>
    /// Browser for the main page with <see cref="_SettingsService"/> AzureAdConfig EditProfileUrl
    /// </summary>
    private IWebBrowserUiContract? _Browser;

    /// <summary>
    /// User changed event listener
    /// </summary>
    private readonly IUIWeakPropertyEventListener _LoginUserListener;

    /// <summary>
    /// Logger
    /// </summary>
    private readonly ILogger<EditProfileStepViewModel> _Logger;

    /// <summary>
    /// User changed
    /// </summary>
    private bool _UserChanged;

    /// <summary>
    /// Initializes new instance of <see cref="EditProfileStepViewModel"/>
    /// </summary>
    /// <param name="loginService">instance of type <see cref="ILoginServiceContract"/></param>
    /// <param name="settingsService">instance of type <see cref="ISettingsServiceContract"/></param>
    /// <param name="weakEventListenerService">instance of type <see cref="IUIWeakEventListenerService"/></param>
    /// <param name="regionNavigationService">instance of type <see cref="IRegionNavigationServiceContract"/></param>
    /// <param name="loggerFactory">instance of type <see cref="ILoggerFactory"/></param>
    /// <param name="simpleComponentModelService">instance of type <see cref="ISimpleComponentModelServiceContract"/></param>
    /// <param name="telemetryLoggerFactory">instance of type <see cref="ITelemetryLoggerFactory"/></param>
    [ImportingConstructor]
    public EditProfileStepViewModel(
        [Import] ILoginServiceContract loginService,
        [Import] ISettingsServiceContract settingsService,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] IRegionNavigationServiceContract regionNavigationService,
        [Import] ILoggerFactory loggerFactory,
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
        : base(LocalizationKey.EditProfileViewModel_Title, "EditProfile", EUIZuiIcons.ContactCard, StepGroup.Login, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
    {
        // The logger is created first so it exists before the initial user check below.
        _Logger = new Logger<EditProfileStepViewModel>(loggerFactory);
        _LoginService = loginService;
        _SettingsService = settingsService;
        _RegionNavigationService = regionNavigationService;
        _SimpleComponentModelService = simpleComponentModelService;

        Index = 1;

        // Applies the current user once before listening, so the step starts hidden when nobody is
        // signed in and the first selection loads the page.
        OnUserChanged(loginService, new PropertyChangedEventArgs(nameof(ILoginServiceContract.User)));
        // A weak listener lets the login service outlive this view model without holding it alive.
        _LoginUserListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LoginUserListener.PropertyChanged += OnUserChanged;
        _LoginUserListener.Register(loginService, nameof(ILoginServiceContract.User));

        Command = new DelegateCommand(() => { IsSelected = true; });

        _Logger.LogTrace("ViewModel is created");
    }

    /// <inheritdoc/>
    public override void OnIsSelectedChanged()
    {
        // The page is only reloaded when the step is shown after a user change, so switching steps
        // without a new sign-in keeps the page state.
        if (IsSelected && _UserChanged)
        {
            // Pointing at the current address picks up a configuration that changed since the
            // browser was created; a null configuration sets a null address.
            Browser.Url = _SettingsService.AzureAdConfig?.LoginInformation.EditProfileUrl;
            Browser.Reload();
            // Cleared only after the reload, so a failed reload does not hide later user changes.
            _UserChanged = false;
        }
    }

    /// <summary>
    /// Create browser
    /// </summary>
    /// <returns>instance of type <see cref="IWebBrowserUiContract"/></returns>
    private IWebBrowserUiContract CreateBrowser()
    {
        // The browser is built on first access with the profile address as it is at that moment;
        // the remaining positional parameters must stay in the order the browser contract expects.
        var result = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IWebBrowserUiContract>()
                                                 .AddLazyParameter(_SettingsService.AzureAdConfig?.LoginInformation.EditProfileUrl)
                                                 .AddLazyParameter(false)
                                                 .AddLazyParameter(true)
                                                 .AddLazyParameter(WebBrowserDownloadLocation.SuiteTemp)
                                                 .AddLazyParameter(false)
                                                 .AddLazyParameter(false)
                                                 .AddLazyParameter<IList<string>>(new List<string>())
                                                 .LazyInitialize();
        // Attached once per browser because Browser caches the instance.
        result.NavigationStarting += OnBrowserNavigationStarting;
        return result;
    }

    /// <summary>
    /// <see cref="IUIWeakPropertyEventListener.PropertyChanged"/>
    /// </summary>
    /// <param name="sender">WEEK EVENT listener</param>
    /// <param name="args"><see cref="PropertyChangedEventArgs"/></param>
    private void OnUserChanged(object? sender, PropertyChangedEventArgs args)
    {
        // Any property other than User is ignored, including events raised with a null name.
        if (args.PropertyName == nameof(ILoginServiceContract.User))
        {
            if (sender is ILoginServiceContract loginService)
            {
                // The step is hidden while no user is signed in and shown again after sign-in.
                IsHidden = loginService.User == default;
                // Set for every User notification, including logout, so the next selection always
                // reloads.
                _UserChanged = true;
            }
        }
    }

    /// <summary>
    /// <see cref="IWebBrowser.NavigationStarting"/>
    /// </summary>
    /// <param name="args"><see cref="WebBrowserNavigationStartingEventArgs"/></param>
    private void OnBrowserNavigationStarting(WebBrowserNavigationStartingEventArgs args)
    {
        // if edit profile form logout button was pressed then navigate to the login form
        if (_LoginService.IsLogoutUrl(args.Uri))
        {
            // The logout page itself is never loaded in the embedded browser; the application
            // takes over and shows its own sign-in.
            args.Cancel = true;
            // The continuation logs whether activation succeeded or failed, and its result is not
            // awaited.
            _RegionNavigationService.ActivateAsync("\\Login").ContinueWith(_ => { _Logger.LogTrace("Logout on edit profile page"); });
        }
    }

    /// <inheritdoc/>
    public IWebBrowserUiContract Browser => _Browser ??= CreateBrowser();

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
}
