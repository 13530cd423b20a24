/*
 * Shows the TechGuide site in the step's browser and switches between an online and an offline
 * TechGuide. _CurrentBaseUrl records the base URL now applied to the browser. When the site
 * service's BaseUrl differs from it (on selection, on network changes or after a failed
 * navigation), ResetUrl swaps that base inside the current URL so the page path is kept, while
 * ResetView starts over at the base URL. Navigation events of each created browser drive the
 * offline switch and, once the offline page signals readiness, the injection of license roles from
 * installed software. Weak listeners follow requested URLs, network state and license refreshes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ITechGuideStepUiContract))]
    internal class TechGuideStepViewModel : SsoStepViewModel<ITechGuideStepUiContract>, ITechGuideStepUiContract
    {
        private readonly ITechGuideSiteServiceContract _TechGuideSiteService;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly INetworkStateServiceContract _NetworkStateService;
        /// <summary>
        /// Each weak listener follows one property of one service: LastRequestedUrl of the
        /// TechGuide site service here, then InternetConnectionState and the license service's
        /// IsRefreshing.
        /// </summary>
        private readonly IUIWeakPropertyEventListener _WeakEventListener;
        private readonly IUIWeakPropertyEventListener _NetworkListener;
        private readonly IUIWeakPropertyEventListener _LicenseListener;
        /// <summary>
        /// The base URL currently applied to the browser. ResetUrl searches the browser URL for
        /// this exact text, ignoring case; if the text is not found, Replace leaves the URL
        /// unchanged.
        /// </summary>
        private string _CurrentBaseUrl;
        private readonly ILogger<TechGuideStepViewModel> _Logger;

        [System.ComponentModel.Composition.ImportingConstructor]
        public TechGuideStepViewModel(
            [System.ComponentModel.Composition.Import] ILoginServiceContract loginService,
            [System.ComponentModel.Composition.Import] ISettingsServiceContract settingsService,
            [System.ComponentModel.Composition.Import] IUIWeakEventListenerService weakEventListenerService,
            [System.ComponentModel.Composition.Import] ITechGuideSiteServiceContract techGuideSiteService,
            [System.ComponentModel.Composition.Import] IRegionNavigationServiceContract regionNavigationService,
            [System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory,
            [System.ComponentModel.Composition.Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [System.ComponentModel.Composition.Import] INetworkStateServiceContract networkStateService,
            [System.ComponentModel.Composition.Import] ISoftwareDataServiceContract softwareDataService,
            [System.ComponentModel.Composition.Import] ILicenseServiceContract licenseService,
            [System.ComponentModel.Composition.Import] IMainThreadServiceContract mainThreadService,
            [System.ComponentModel.Composition.Import] ITelemetryLoggerFactory telemetryLoggerFactory,
            [System.ComponentModel.Composition.Import] ISuiteDialogServiceContract suiteDialogService)
            : base(LocalizationKey.PERVIEW_SOFTWARE_LINK_TECH_GUIDE,
                   "TechGuide",
                   SuiteIcons.TechGuide,
                   StepGroup.Support,
                   true,
                   WebBrowserDownloadLocation.Download,
                   loginService,
                   weakEventListenerService,
                   techGuideSiteService.BaseUrl,
                   settingsService,
                   regionNavigationService,
                   false,
                   loggerFactory,
                   simpleComponentModelService,
                   networkStateService,
                   mainThreadService,
                   telemetryLoggerFactory,
                   suiteDialogService)
        {
            _Logger = loggerFactory.CreateLogger<TechGuideStepViewModel>();
            _TechGuideSiteService = techGuideSiteService;
            _NetworkStateService = networkStateService;
            _SoftwareDataService = softwareDataService;
            _LicenseService = licenseService;
            _WeakEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _WeakEventListener.PropertyChanged += OnWeakEventListenerPropertyChanged;
            _WeakEventListener.Register(_TechGuideSiteService, nameof(ITechGuideSiteServiceContract.LastRequestedUrl));

            _NetworkListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _NetworkListener.PropertyChanged += OnNetworkListenerPropertyChanged;
            // A change of InternetConnectionState leads to ResetUrl through this listener and to
            // ResetView through the direct subscription further down.
            _NetworkListener.Register(networkStateService, nameof(INetworkStateServiceContract.InternetConnectionState));

            _LicenseListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LicenseListener.PropertyChanged += OnLicenseListenerPropertyChanged;
            _LicenseListener.Register(licenseService, nameof(ILicenseServiceContract.IsRefreshing));

            // Starts equal to the URL passed to the base constructor, so the first selection finds
            // no change unless the service's BaseUrl has moved since then.
            _CurrentBaseUrl = techGuideSiteService.BaseUrl;
            _NetworkStateService = networkStateService;
            Index = 350;
            _NetworkStateService.PropertyChanged += OnNetworkStateServiceContractPropertyChanged;
            _Logger.LogTrace("ViewModel is created");

            settingsService.PropertyChanged += OnSettingsServiceOnPropertyChanged;
        }

        /// <summary>
        /// Every browser the base class creates gets these navigation handlers, which drive the
        /// offline fallback and the role submission.
        /// </summary>
        protected override IWebBrowser CreateBrowser()
        {
            IWebBrowser webBrowser = base.CreateBrowser();
            webBrowser.NavigationCompleted += OnBrowserNavigationCompleted;
            webBrowser.NavigationStarting += OnBrowserNavigationStarting;
            return webBrowser;
        }

        /// <summary>
        /// A culture change restarts at the base URL through ResetView, dropping the current page
        /// path.
        /// </summary>
        private void OnSettingsServiceOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
            {
                ResetView();
            }
        }

        /// <summary>
        /// After the base selection handling, a base URL that is unchanged (compared ignoring case)
        /// keeps the current page; otherwise ResetUrl moves the page to the new base.
        /// </summary>
        protected override void OnSelection()
        {
            base.OnSelection();
            if (string.Equals(_TechGuideSiteService.BaseUrl, _CurrentBaseUrl,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            ResetUrl();
        }

        /// <summary>
        /// Navigates to the bare base URL, so the current page path is lost.
        /// </summary>
        public override async void ResetView()
        {
            _Logger.LogDebug("Reset view for TechGuide");
            await NavigateToAsync(_TechGuideSiteService.BaseUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Gathers the LicenseRoles of every installed software entry into a set, so each role
        /// appears once, and calls window.submitUserRoles in the page. Roles A and B give
        /// (function() { window.submitUserRoles(['A', 'B']); })();. With no roles the call still
        /// runs with an empty array, after a debug log.
        /// </summary>
        private async Task SubmitRolesToOfflineTechGuideAsync(IWebBrowser webBrowser)
        {
            if (webBrowser is null)
            {
                return;
            }

            _Logger.LogInformation("Submit roles to offline TechGuide");
            var uniqueRoles = _SoftwareDataService.SoftwareList.ToArray()
                                                  .Where(s => s.IsInstalled)
                                                  .SelectMany(s => s.LicenseRoles)
                                                  .ToHashSet();
            if (!uniqueRoles.Any())
            {
                _Logger.LogDebug("Roles from wibu are empty");
            }

            // Each role is escaped with JavaScriptStringEncode before being wrapped in single
            // quotes, so quotes or backslashes inside a role cannot end the string literal early.
            string rolesString = string.Join(", ", uniqueRoles.Select(r => $"'{HttpUtility.JavaScriptStringEncode(r)}'"));
            string scriptContent =
                $"(function() {{" +
                $" window.submitUserRoles([{rolesString}]);" +
                $" }})();";
            _Logger.LogDebug("Offline TechGuide call: {func}", scriptContent);
            await webBrowser.ExecuteScriptAsync(scriptContent)
                            .ConfigureAwait(false);
        }

        /// <summary>
        /// Applies only when an offline TechGuide path is known. A navigation whose decoded URI
        /// starts with that path (ignoring case) and whose raw URI ends with __app_ready is treated
        /// as the page's readiness signal: the roles are sent to the current browser and the
        /// navigation is cancelled.
        /// </summary>
        private void OnBrowserNavigationStarting(WebBrowserNavigationStartingEventArgs args)
        {
            if (_TechGuideSiteService.OfflineTechGuidePath is not null)
            {
                // Decoding lets the prefix comparison match a path that appears percent-encoded in
                // the URI. A null result makes the ?. check compare unequal to true.
                var request = HttpUtility.UrlDecode(args.Uri);
                if (request?.StartsWith(
                        _TechGuideSiteService.OfflineTechGuidePath,
                        StringComparison.InvariantCultureIgnoreCase) ==
                    true
                 && args.Uri.EndsWith("__app_ready", StringComparison.InvariantCultureIgnoreCase))
                {
                    SubmitRolesToOfflineTechGuideAsync(Browser);
                    args.Cancel = true;
                }
            }
        }

        private void OnBrowserNavigationCompleted(WebBrowserNavigationCompletedEventArgs args)
        {
            // A failure while an offline path exists and the browser is not on that path means the
            // online site failed. The offline TechGuide is turned on, the URL is re-based, and the
            // handler returns.
            if (!args.Success)
            {
                if (_TechGuideSiteService.OfflineTechGuidePath is not null
                 && !HttpUtility.UrlDecode(Browser.Url).StartsWith(
                        _TechGuideSiteService.OfflineTechGuidePath,
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    _Logger.LogError(
                        "Failed to navigate to online tech guide and is not offline tech guide");
                    _TechGuideSiteService.UseOfflineTechGuide = true;
                    ResetUrl();
                    return;
                }

                // Cancelled navigations leave the mode and the URL as they are; any other failure
                // switches back to the online TechGuide and re-bases the URL.
                if (args.WebErrorStatus != WebErrorState.OperationCanceled)
                {
                    _Logger.LogError("Failed to navigate to offline tech guide");
                    _TechGuideSiteService.UseOfflineTechGuide = false;
                    ResetUrl();
                }
            }
            else
            {
                _TechGuideSiteService.UseOfflineTechGuide = false;
            }
        }

        private void OnNetworkListenerPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            ResetUrl();
        }

        /// <summary>
        /// Acts only once a license refresh has finished and the browser is showing the offline
        /// TechGuide; the reload loads that page again after the license data has changed.
        /// </summary>
        private void OnLicenseListenerPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!_LicenseService.IsRefreshing)
            {
                if (!string.IsNullOrWhiteSpace(_TechGuideSiteService.OfflineTechGuidePath)
                    && HttpUtility.UrlDecode(Browser.Url).StartsWith(_TechGuideSiteService.OfflineTechGuidePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    Browser.Reload(false);
                }
            }
        }

        /// <summary>
        /// If the service marks the new base as a fallback URL, the browser goes straight to it.
        /// Otherwise the old base inside the current URL is replaced, ignoring case: with old base
        /// base1, new base base2 and current URL base1/guide/topic, the result is
        /// base2/guide/topic.
        /// </summary>
        private void ResetUrl()
        {
            string newUrl = _TechGuideSiteService.BaseUrl;
            Browser.Url =
                _TechGuideSiteService.IsFallbackUrl(newUrl)
                    ? newUrl
                    : Browser.Url.Replace(_CurrentBaseUrl, newUrl, StringComparison.InvariantCultureIgnoreCase);
            _Logger.LogDebug("Replacing techguide url {current} to {new}, end url is {browser}", _CurrentBaseUrl, newUrl, Browser.Url);
            // Recorded after the replacement, so the next call searches for the base now in use.
            _CurrentBaseUrl = newUrl;
        }

        /// <summary>
        /// Whenever the site service records a newly requested URL, the browser is pointed at it.
        /// </summary>
        private void OnWeakEventListenerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ITechGuideSiteServiceContract.LastRequestedUrl))
            {
                Browser.Url = _TechGuideSiteService.LastRequestedUrl;
            }
        }

        /// <summary>
        /// A change of InternetConnectionState restarts the view at the base URL; other properties
        /// are ignored.
        /// </summary>
        private void OnNetworkStateServiceContractPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(INetworkStateServiceContract.InternetConnectionState),
                    StringComparison.InvariantCulture))
            {
                ResetView();
            }
        }
    }
}
