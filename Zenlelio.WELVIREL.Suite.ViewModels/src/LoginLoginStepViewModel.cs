/*
 * Runs the login step of a step navigation: it owns a lazily created web browser and runs login or
 * logout through the login service when the step is selected, or when its command is invoked while
 * the step is already selected. Deselecting the step cancels any pending login. LogInOut keeps the
 * running work in _LogInOutTask, so a second call cancels the first login before starting again.
 * On the first selection, the browser is initialized and the step may navigate back to the last
 * visited region instead of prompting. Header, icon and tooltip follow the login state through
 * UpdateUI.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ILoginLoginStepUiContract))]
    class LoginLoginStepViewModel : StepViewModel<ILoginLoginStepUiContract>, ILoginLoginStepUiContract
    {
        #region Fields

        private readonly ILoginServiceContract _LoginService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly IRegionNavigationServiceContract _RegionNavigationService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly INotificationServiceContract _NotificationService;
        /// <summary>
        /// Stays null until the Browser property is first read. OnClosingAsync reads this field
        /// instead of the property, so closing never creates a browser.
        /// </summary>
        private IWebBrowserUiContract? _Browser;
        private readonly IUIWeakPropertyEventListeners _LoginUserListener;
        private readonly ILogger<LoginLoginStepViewModel> _Logger;
        private readonly ITelemetryLogger _TelemetryLogger;
        /// <summary>
        /// Set to false only after the browser's InitializeAsync completes. If initialization
        /// throws, the next run repeats the first-selection branch.
        /// </summary>
        private bool _IsFirstTimeSelected = true;
        /// <summary>
        /// Starts out completed, so the first LogInOut call does not see a run in progress.
        /// </summary>
        private Task _LogInOutTask = System.Threading.Tasks.Task.CompletedTask;
        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public LoginLoginStepViewModel(
            [Import] ILoginServiceContract loginService,
            [Import] ISettingsServiceContract settingsService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ISuiteDialogServiceContract suiteDialogService,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] IRegionNavigationServiceContract regionNavigationService,
            [Import] ILoggerFactory loggerFactory,
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
            [Import] IEnvironmentServiceContract environmentService,
            [Import] INotificationServiceContract notificationService)
            : base(
                  LocalizationKey.LoginStepHeader,
                  "Login",
                  EUIZuiIcons.UserCircle2,
                  StepGroup.Login,
                  settingsService,
                  weakEventListenerService,
                  loggerFactory,
                  telemetryLoggerFactory)
        {
            _LoginService = loginService;
            _SettingsService = settingsService;
            _SuiteDialogService = suiteDialogService;
            _MainThreadService = mainThreadService;
            _RegionNavigationService = regionNavigationService;
            _SimpleComponentModelService = simpleComponentModelService;
            _EnvironmentService = environmentService;
            _NotificationService = notificationService;

            Index = 2;
            // A culture change re-localizes the header and tooltip through
            // OnSettingsServicePropertyChanged.
            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

            // When the step is already selected, the command starts LogInOut itself and discards
            // the task. In both cases it then sets IsSelected to true.
            Command = new DelegateCommand(() =>
            {
                if (IsSelected)
                {
                    _ = LogInOut();
                }

                IsSelected = true;                
            }, () => true);
            // Sets the header, icon and tooltip for the current user before the listener exists,
            // so the initial state is correct even if User never changes.
            UpdateUI(_LoginService.User != null);

            _LoginUserListener = weakEventListenerService.CreateWeakPropertyEventListeners();
            _LoginUserListener.PropertyChanged += OnLoginServiceUserChanged;
            // One listener watches both User and UpdatingConfiguration. OnLoginServiceUserChanged
            // tells them apart by property name.
            _LoginUserListener.Register([_LoginService], nameof(_LoginService.User), nameof(_LoginService.UpdatingConfiguration));

            _TelemetryLogger = new TelemetryLogger<LoginLoginStepViewModel>(telemetryLoggerFactory);
            _Logger = new Microsoft.Extensions.Logging.Logger<LoginLoginStepViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Selecting the step awaits the login or logout flow. Deselecting only asks the login
        /// service to cancel a login in progress.
        /// </summary>
        public override async void OnIsSelectedChanged()
        {
            if (IsSelected)
            {
                await LogInOut().ConfigureAwait(false);
            }
            else
            {
                _LoginService.CancelLogin();
            }
        }


        /// <summary>
        /// Only acts when a user is logged in. It waits for the browser's cookie storage, then
        /// refreshes tokens through that browser. Any exception is logged and closing continues. If
        /// no browser was ever created, only a trace and a telemetry warning are written.
        /// </summary>
        public override async Task<bool> OnClosingAsync()
        {
            if (_LoginService.User != null)
            {
                if (_Browser == null)
                {
                    _Logger.LogTrace("Browser is null on closing");
                    _TelemetryLogger.LogWarning(TelemetryEventIds.ApplicationExitId, "Browser is null");
                }
                else
                {
                    _Logger.LogTrace("refresh and save login information before closing the suite");
                    try
                    {
                        await _Browser.StoreCookiesTask.ConfigureAwait(false);
                        await _LoginService.InitializeBrowserAndRefreshTokenAsync(_Browser).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _Logger.LogError(e, "could not close login step properly");
                    }
                }
            }

            // The result always comes from the base implementation, whatever the refresh outcome.
            return await base.OnClosingAsync();
        }

        /// <summary>
        /// A User change refreshes the header, icon and tooltip. An UpdatingConfiguration change is
        /// re-raised as this view model's own UpdatingConfiguration, which only forwards the
        /// service value.
        /// </summary>
        private void OnLoginServiceUserChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(_LoginService.User):
                    UpdateUI(_LoginService.User != null);
                    break;

                case nameof(_LoginService.UpdatingConfiguration):
                    OnPropertyChanged(nameof(UpdatingConfiguration));
                    break;
            }
        }

        /// <summary>
        /// Builds the browser through the component model service with a fixed parameter list: it
        /// starts on about:blank, downloads go to SuiteTemp, and the last parameter is an empty
        /// string list.
        /// </summary>
        private IWebBrowserUiContract CreateBrowser()
        {
            var browser = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IWebBrowserUiContract>()
                .AddLazyParameter("about:blank")
                .AddLazyParameter(false)
                .AddLazyParameter(true)
                .AddLazyParameter(WebBrowserDownloadLocation.SuiteTemp)
                .AddLazyParameter(false)
                .AddLazyParameter(false)
                .AddLazyParameter<IList<string>>(new List<string>())
                .LazyInitialize();
            _Logger.LogTrace("login browser created {browser}", browser);
            return browser;
        }

        /// <summary>
        /// If the previous run has not finished, this only cancels its login and does not wait for
        /// it. A new run then starts, and _LogInOutTask always holds the latest one.
        /// </summary>
        private async Task LogInOut()
        {
            if (!_LogInOutTask.IsCompleted)
            {
                _Logger.LogDebug("LogInOut already in progress, skipping concurrent call");
                _LoginService.CancelLogin();
            }
            _LogInOutTask = LogInOutIntAsync();
            await _LogInOutTask.ConfigureAwait(false);
        }


        /// <summary>
        /// On the first selection the browser is initialized. If a user already exists, a token
        /// refresh starts without being awaited and the step navigates to the last visited region.
        /// If there is no user and the service has no pending interactive login request, it also
        /// navigates back. Only otherwise does the regular flow below run.
        /// </summary>
        private async Task LogInOutIntAsync()
        {
            if (_IsFirstTimeSelected)
            {
                _Logger.LogInformation("Login page selected for the first time");
                await Browser.InitializeAsync().ConfigureAwait(false);
                _Logger.LogInformation("Browser initialization finished on first login page selection. userLoggedIn={userLoggedIn}", _LoginService.User != null);
                _IsFirstTimeSelected = false;

                if (_LoginService.User != null)
                {
                    _ = _LoginService.InitializeBrowserAndRefreshTokenAsync(Browser);
                    _Logger.LogInformation("Browser is initialized and cookie refresh started");
                    _Logger.LogInformation("Navigating back to last visited region after first login page selection: {lastVisitedRegionPath}", _SettingsService.LastVisitedRegionPath);
                    await _RegionNavigationService.ActivateAsync(_SettingsService.LastVisitedRegionPath).ConfigureAwait(false);
                    return;
                }

                if (!_LoginService.StartInteractiveLoginOnNextSelection)
                {
                    _Logger.LogInformation("No interactive login requested on first login page selection. Navigating back to last visited region: {lastVisitedRegionPath}", _SettingsService.LastVisitedRegionPath);
                    await _RegionNavigationService.ActivateAsync(_SettingsService.LastVisitedRegionPath).ConfigureAwait(false);
                    return;
                }

                _Logger.LogInformation("Interactive login requested on first login page selection. Continuing with regular login flow");
            }

            // A logged-in user is logged out here and is not returned from. Invoking the step
            // while logged in therefore logs out and then immediately starts a new login.
            if (_LoginService.User != null)
            {
                _Logger.LogInformation("User is logging out");
                await _LoginService.LogoutAsync();
                UpdateUI(_LoginService.User != null);
                _Logger.LogInformation("Logout finished. userLoggedIn={userLoggedIn}", _LoginService.User != null);
            }

            _Logger.LogInformation("No user logged in, starting login attempt");
            // Failed attempts are reported through LoginErrorCallback, which reacts per result
            // type.
            var loginSuccess = await _LoginService.LoginAsync(Browser, LoginErrorCallback);
            _Logger.LogInformation("LoginAsync returned. loginSucceeded={loginSucceeded}, userLoggedIn={userLoggedIn}", loginSuccess, _LoginService.User != null);

            if (loginSuccess)
            {
                _Logger.LogInformation("New user logged in");
                UpdateUI(_LoginService.User != null);

                // The navigation is started but not awaited. It is skipped when the path is null
                // or empty.
                if (!string.IsNullOrEmpty(_SettingsService.LastVisitedRegionPath))
                {
                    _Logger.LogInformation("Navigating back to {lastVisitedPage} after successful login", _SettingsService.LastVisitedRegionPath);
                    _ = _RegionNavigationService.ActivateAsync(_SettingsService.LastVisitedRegionPath);
                }
            }
        }
        /// <summary>
        /// Each listed failure gets its own reaction. Any other result type is only logged as a
        /// warning.
        /// </summary>
        private async Task LoginErrorCallback(LoginResultType loginResult)
        {
            _Logger.LogWarning("Login attempt failed with login result:{loginResult}", loginResult);
            switch (loginResult)
            {
                case LoginResultType.LoginPermissionDeniedTemporarilyException:
                    // Shows the localized error box on the main thread with Send priority and
                    // awaits it. The code then logs out and navigates to the last visited region.
                    await _MainThreadService.CheckAccessAndInvokeAsync(() => _SuiteDialogService.ShowUIMessageBox(
                                    ResourcesLocalization.Localize(LocalizationKey.CommonError, _SettingsService.CultureInfo),
                                        ResourcesLocalization.Localize(LocalizationKey.LoginExceptionLocksMessageId, _SettingsService.CultureInfo),
                                        EUIMessageBoxButton.OK,
                                        EUIMessageBoxIcon.ERROR), MainThreadPriority.Send);

                                // The login permission is restricted anymore so navigate to last valid region
                    await _LoginService.LogoutAsync();
                    await _RegionNavigationService.ActivateAsync(_SettingsService.LastVisitedRegionPath).ConfigureAwait(false);                    
                    break;

                case LoginResultType.LoginNoNetworkManagementPermissionException:
                    // Shows a localized error box on the main thread, with no logout and no
                    // navigation.
                    await _MainThreadService.CheckAccessAndInvokeAsync(() => _SuiteDialogService.ShowUIMessageBox(
                                                        ResourcesLocalization.Localize(LocalizationKey.CommonError, _SettingsService.CultureInfo),
                                                        ResourcesLocalization.Localize(LocalizationKey.LoginNoNetworkManagementPermissionMessageId, _SettingsService.CultureInfo),
                                                        EUIMessageBoxButton.OK,
                                                        EUIMessageBoxIcon.ERROR), MainThreadPriority.Send);
                    break;

                case LoginResultType.LoginFailed:
                    // This failure is reported as an error notification rather than a modal
                    // dialog.
                    _NotificationService.AddNotification(new ExtendedNotificationData(
                                    NotificationType.Error,
                                    new ResourcesSerializableLocalizationData(
                                        LocalizationKey.LoginStepLoginExceptionNotification),
                                    new ResourcesSerializableLocalizationData(
                                        LocalizationKey.LoginStepLoginExceptionNotificationDescription)), true);
                    break;

                case LoginResultType.NoInternet:                
                        // With no internet, the browser loads a local fallback page from the
                        // application base directory.
                        Browser.Url = Path.Combine(_EnvironmentService.AppBaseDirectory,
                            @"Resources\FallbackPages\login.html");
                    break;
            }            
        }

        /// <summary>
        /// Picks either the logged-in or the logged-out resources in the current culture. For
        /// example, true gives the LoginStepHeaderLoggedIn header, the UserCheck icon and the
        /// LoginStepToolTipLoggedIn tooltip.
        /// </summary>
        private void UpdateUI(bool isLoggedIn)
        {
            Header = (isLoggedIn) ? ResourcesLocalization.Localize(LocalizationKey.LoginStepHeaderLoggedIn, _SettingsService.CultureInfo) : ResourcesLocalization.Localize(LocalizationKey.LoginStepHeader, _SettingsService.CultureInfo);
            Icon = (isLoggedIn) ? EUIZuiIcons.UserCheck : EUIZuiIcons.UserCircle2;
            ToolTip = (isLoggedIn) ? ResourcesLocalization.Localize(LocalizationKey.LoginStepToolTipLoggedIn, _SettingsService.CultureInfo) : ResourcesLocalization.Localize(LocalizationKey.LoginStepToolTip, _SettingsService.CultureInfo);
        }

        private void OnSettingsServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_SettingsService.Culture))
            {
                UpdateUI(_LoginService.User != null);
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Creates the browser on first read and caches it in _Browser.
        /// </summary>
        public IWebBrowserUiContract Browser => _Browser ?? (_Browser = CreateBrowser());

        /// <summary>
        /// Reads the login service each time. Change notification comes from
        /// OnLoginServiceUserChanged.
        /// </summary>
        public bool UpdatingConfiguration => _LoginService.UpdatingConfiguration;

        /// <summary>
        /// The menu members have fixed values: no items, not checkable and no gesture text.
        /// IsChecked is a plain auto-property.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IEnumerable<IUIMenuGenericItem> ItemsSource => Array.Empty<IUIMenuGenericItem>();

        [ExcludeFromCodeCoverage]
        public bool IsChecked { get; set; }

        [ExcludeFromCodeCoverage]
        public bool IsCheckable => false;

        [ExcludeFromCodeCoverage]
        public string? InputGestureText => null;

        #endregion Properties
    }
}
