/*
 * Provides the shared base for steps that show web content in an embedded browser tied to the
 * login service. The browser is built lazily on the first Browser access through the component
 * model service and starts at about:blank. When the step is selected while online, with a login
 * required and no user, it deselects itself and activates the login region. Otherwise it navigates
 * home from blank and calls OnSelection. A user change sets _UserChanged so the next selection
 * reloads the page, and a logout also deletes cookies. On closing, the browser's cookie storing is
 * awaited when a user is logged in.
 */
using System.IO;
using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    internal abstract class SsoStepViewModel<TItem> : StepViewModel<TItem> where TItem : class, ISsoStep
    {
        /// <summary>
        /// Set by OnUserChanged and cleared in OnSelection once the page is reloaded. It is
        /// protected so that derived steps can consume the flag first, as the store step does with
        /// its own navigation.
        /// </summary>
        protected bool _UserChanged;

        private readonly bool _LoginNecessary;
        private readonly WebBrowserDownloadLocation _DownloadLocation;
        private readonly ILoginServiceContract _LoginService;
        private readonly string _BaseUrl;
        private readonly IRegionNavigationServiceContract _RegionNavigationService;
        private readonly bool _DeleteCookiesOnInitialization;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly INetworkStateServiceContract _NetworkStateService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;

        /// <summary>
        /// Stays null until Browser is first read; OnClosingAsync checks the field directly, so
        /// closing never creates a browser.
        /// </summary>
        private IWebBrowser _Browser;
        private readonly ILogger<SsoStepViewModel<TItem>> _Logger;
        private readonly IUIWeakPropertyEventListener _LoginUserListener;

        protected SsoStepViewModel(object header, string regionName, Enum icon, StepGroup stepGroup, bool loginNecessary, WebBrowserDownloadLocation downloadLocation, ILoginServiceContract loginService, IUIWeakEventListenerService weakEventListenerService, string baseUrl, ISettingsServiceContract settingsService, IRegionNavigationServiceContract regionNavigationService, bool deleteCookiesOnInitialization, ILoggerFactory loggerFactory, ISimpleComponentModelServiceContract simpleComponentModelService, INetworkStateServiceContract networkStateService, IMainThreadServiceContract mainThreadService, ITelemetryLoggerFactory telemetryLoggerFactory, ISuiteDialogServiceContract suiteDialogService)
          : base(header, regionName, icon, stepGroup, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
        {
            _LoginService = loginService;
            _BaseUrl = baseUrl;
            _RegionNavigationService = regionNavigationService;
            _DeleteCookiesOnInitialization = deleteCookiesOnInitialization;
            _SimpleComponentModelService = simpleComponentModelService;
            _NetworkStateService = networkStateService;
            // Only this dependency is checked eagerly; a null in any other service surfaces later,
            // when it is first used.
            _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
            _SuiteDialogService = suiteDialogService;
            _LoginNecessary = loginNecessary;
            _DownloadLocation = downloadLocation;

            _LoginUserListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LoginUserListener.PropertyChanged += OnUserChanged;
            // Listens only to the User property of the login service passed in.
            _LoginUserListener.Register(loginService, nameof(ILoginServiceContract.User));

            _Logger = new Logger<SsoStepViewModel<TItem>>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        public override async Task<bool> OnClosingAsync()
        {
            // The cookie store is awaited only when a user is logged in and a browser already
            // exists; the base closing result is then returned.
            if (_LoginService.User != null)
            {
                if (_Browser != null)
                {
                    await _Browser.StoreCookiesTask.ConfigureAwait(false);
                }
            }

            return await base.OnClosingAsync();
        }

        public override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            if (this.IsSelected)
            {
                // The check and any navigation are handed to the main thread service at Normal
                // priority.
                _MainThreadService.CheckAccessAndInvoke(() =>
                  {
                      // All three conditions must hold. For example, when the network is offline
                      // and no user is logged in, the else branch runs and the browser is shown
                      // without a redirect.
                      if (_NetworkStateService.InternetConnectionState == NetworkState.Online && _LoginNecessary && _LoginService.User == null)
                      {
                          _Logger.LogDebug("Redirecting to login page");
                          // The step is deselected before the login region is activated, so it
                          // does not stay selected behind the login page.
                          this.IsSelected = false;

                          _RegionNavigationService.ActivateAsync(@"\Login").Wait();
                      }
                      else
                      {
                          // about:blank is the URL CreateBrowser sets, so matching it means
                          // nothing has loaded yet. NavigateHomeCommand is invoked
                          // null-conditionally.
                          if (string.Equals(this.Browser.Url, "about:blank", StringComparison.InvariantCulture))
                          {
                              _Logger.LogDebug("Navigating to home page");
                              this.Browser.NavigateHomeCommand?.Execute(null);
                          }

                          this.OnSelection();
                      }
                  }, MainThreadPriority.Normal);
            }
        }

        protected virtual IWebBrowser CreateBrowser()
        {
            // The lazy parameters are positional, so their order must match the browser view
            // model's constructor: base URL first, then the flags, the download location and an
            // empty string list.
            IWebBrowser browser = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IWebBrowserUiContract>()
                                                                           .AddLazyParameter(_BaseUrl)
                                                                           .AddLazyParameter(false)
                                                                           .AddLazyParameter(_DeleteCookiesOnInitialization) // isPrivate, if you delete the cookie in the login windows, then the login does'nt get active after the cookie was deleted
                                                                           .AddLazyParameter(_DownloadLocation)
                                                                           .AddLazyParameter(true)
                                                                           .AddLazyParameter(true)
                                                                           .AddLazyParameter<IList<string>>([])
                                                                           .LazyInitialize();


            // This starting value is what OnIsSelectedChanged tests to trigger the first home
            // navigation.
            browser.Url = "about:blank";
            // The browser uses the returned path as the save location; derived classes can
            // override OnDownloadStarted to skip the dialog.
            browser.DownloadStarted += OnDownloadStarted;

            return browser;
        }

        protected virtual void OnSelection()
        {
            if (_UserChanged) // User was changed, so the restored cookies are not valide anymore, and we have to reload the active page once
            {
                _Logger.LogDebug("OnSelection of step: User changed before Url: {url}", this.Browser.Url);
                // Reload is called with false, after which the flag is cleared so the reload
                // happens once per user change.
                this.Browser.Reload(false);

                _UserChanged = false;
            }
        }

        protected async Task NavigateToAsync(string homeUrl)
        {
            if (this.Browser.Url == homeUrl)
            {
                await this.Browser.ScrollToTopAsync().ConfigureAwait(false);
            }
            else
            {
                this.Browser.Url = homeUrl;
            }
        }

        protected virtual string OnDownloadStarted(string resultFilePath)
        {
            ISaveFileDialog fileDialog = _SuiteDialogService.CreateSaveFileDialog();
            FileInfo fileInfo = new FileInfo(resultFilePath);
            fileDialog.FileName = fileInfo.Name;

            // ShowDialog returns a nullable bool; both false and null give an empty string as the
            // cancel result.
            if (fileDialog.ShowDialog() != true)
            {
                return string.Empty;
            }

            // Returns the file name left in the dialog, which the user may have changed from the
            // suggested name.
            return fileDialog.FileName;
        }

        void OnUserChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ILoginServiceContract.User))
            {
                // The sender must be a login service, because its User value decides whether
                // cookies are deleted.
                if (sender is ILoginServiceContract loginService)
                {
                    _Logger.LogDebug("User changed");
                    _UserChanged = true;

                    // Reading Browser here creates the browser if none exists yet; the cookie
                    // deletion is started without being awaited.
                    if (loginService.User == null)
                    {
                        //workaround for OnlineHelp, delete all cookies if the user logout
                        this.Browser.DeleteAllCookiesAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Caches the result of the virtual CreateBrowser, so overrides in derived classes run
        /// once, on first access.
        /// </summary>
        public IWebBrowser Browser => _Browser ?? (_Browser = CreateBrowser());
    }
}
