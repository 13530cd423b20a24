/*
 * Shows the software store as a sign-in step that requires a login and downloads into the Download
 * location. A weak listener on the store site service moves the browser to LastRequestedUrl
 * whenever that property changes. Any change of internet connection state resets the view to the
 * site's base URL. After a user change, selecting the step loads a store URL built from the user's
 * country. Downloads of files the legacy add-on installer supports keep their path without a save
 * dialog, and every completed download is passed to that installer.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ISoftwareStoreStepUiContract))]
    internal class SoftwareStoreStepViewModel : SsoStepViewModel<ISoftwareStoreStepUiContract>, ISoftwareStoreStepUiContract
    {
        private readonly ILoginServiceContract _LoginService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISoftwareStoreSiteServiceContract _SoftwareStoreSiteService;
        private readonly ILegacyAddOnInstallerServiceContract _LegacyAddOnInstallerService;
        private readonly INetworkStateServiceContract _NetworkStateService;
        private readonly IUIWeakPropertyEventListener _WeakEventListener;
        private readonly ILogger<SoftwareStoreStepViewModel> _Logger;

        /// <summary>
        /// Base arguments: login required, downloads go to WebBrowserDownloadLocation.Download, the
        /// base URL comes from the site service through a null-conditional, and cookies are not
        /// deleted on initialization.
        /// </summary>
        [global::System.ComponentModel.Composition.ImportingConstructor]
        public SoftwareStoreStepViewModel([global::System.ComponentModel.Composition.Import] ILoginServiceContract loginService, [global::System.ComponentModel.Composition.Import] ISettingsServiceContract settingsService, [global::System.ComponentModel.Composition.Import] ISoftwareStoreSiteServiceContract softwareStoreSiteService, [global::System.ComponentModel.Composition.Import] IUIWeakEventListenerService weakEventListenerService, [global::System.ComponentModel.Composition.Import] IRegionNavigationServiceContract regionNavigationService, [global::System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory, [global::System.ComponentModel.Composition.Import] ISimpleComponentModelServiceContract simpleComponentModelService, [global::System.ComponentModel.Composition.Import] INetworkStateServiceContract networkStateService, [global::System.ComponentModel.Composition.Import] ILegacyAddOnInstallerServiceContract legacyAddOnInstallerService, [global::System.ComponentModel.Composition.Import] IMainThreadServiceContract mainThreadService, [global::System.ComponentModel.Composition.Import] ITelemetryLoggerFactory telemetryLoggerFactory, [global::System.ComponentModel.Composition.Import] ISuiteDialogServiceContract suiteDialogService)
          : base(Resources.LocalizationKey.SoftwareStore, RegionConstants.SOFTWARE_STORE_NAME, SuiteIcons.SoftwareStore, StepGroup.Changeable, true, WebBrowserDownloadLocation.Download, loginService, weakEventListenerService, softwareStoreSiteService?.BaseUrl, settingsService, regionNavigationService, false, loggerFactory, simpleComponentModelService, networkStateService, mainThreadService, telemetryLoggerFactory, suiteDialogService)
        {
            _LoginService = loginService;
            _SettingsService = settingsService;
            _SoftwareStoreSiteService = softwareStoreSiteService;
            _LegacyAddOnInstallerService = legacyAddOnInstallerService;
            _NetworkStateService = networkStateService;
            _WeakEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            // The handler is attached before registration, and OnPropertyChanged filters by name,
            // so only LastRequestedUrl changes reach the browser.
            _WeakEventListener.PropertyChanged += OnPropertyChanged;
            _WeakEventListener.Register(_SoftwareStoreSiteService, nameof(_SoftwareStoreSiteService.LastRequestedUrl));

            this.Index = 310;

            // Unlike the site service, the network state service is subscribed directly rather
            // than through the weak listener.
            _NetworkStateService.PropertyChanged += OnNetworkStateServiceContractPropertyChanged;

            _Logger = new Logger<SoftwareStoreStepViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// Runs once per view model, because the base Browser property caches the first browser it
        /// creates, so the install hook is attached only once.
        /// </summary>
        protected override IWebBrowser CreateBrowser()
        {
            IWebBrowser browser = base.CreateBrowser();
            browser.DownloadCompleted += OnDownloadCompleted;
            return browser;
        }

        public override async void ResetView()
        {
            // NavigateToAsync scrolls to the top when the browser already shows the base URL, and
            // sets Url otherwise.
            await NavigateToAsync(_SoftwareStoreSiteService.BaseUrl).ConfigureAwait(continueOnCapturedContext: false);
        }

        protected override void OnSelection()
        {
            // When the user changed and someone is logged in, the country-specific URL replaces
            // the current page. Clearing _UserChanged first makes the base OnSelection skip its
            // reload, so the new navigation is not reloaded over. If no user is logged in, the
            // flag stays set and the base reloads the page instead.
            if (_UserChanged && _LoginService.User != null)
            {
                _UserChanged = false;
                Browser.Url = _SettingsService.AzureAdConfig.GetSoftwareStoreUrl(_LoginService.User.Country);
            }
            base.OnSelection();
        }

        /// <summary>
        /// Hooked to the browser's DownloadCompleted in CreateBrowser; the installer receives the
        /// local path of the finished file.
        /// </summary>
        private async void OnDownloadCompleted(string localFilePath)
        {
            await _LegacyAddOnInstallerService.InstallAddOnAsync(localFilePath).ConfigureAwait(false);
        } 

        protected override string OnDownloadStarted(string resultFilePath)
        {
            // A supported add-on keeps its original path, so no dialog is shown. Any other file
            // goes through the base save dialog, which returns an empty string when the user
            // cancels.
            if (_LegacyAddOnInstallerService.IsFileSupported(resultFilePath))
            {
                return resultFilePath;
            }

            return base.OnDownloadStarted(resultFilePath);
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name check keeps changes to other properties from moving the browser.
            if (e.PropertyName == nameof(_SoftwareStoreSiteService.LastRequestedUrl))
            {
                this.Browser.Url = _SoftwareStoreSiteService.LastRequestedUrl;
            }
        }

        private void OnNetworkStateServiceContractPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both going online and going offline trigger a reset to the base URL; the property
            // name is compared ordinally and case-sensitively.
            if (string.Equals(e.PropertyName, nameof(INetworkStateServiceContract.InternetConnectionState), StringComparison.InvariantCulture))
            {
                this.ResetView();
            }
        }
    }
}
