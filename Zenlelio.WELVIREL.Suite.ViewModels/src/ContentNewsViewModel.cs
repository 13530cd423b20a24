/*
 * Shows a solution's news page in an embedded browser view model. When the machine is not online,
 * it switches to a local HTML file in the current language. LazyInitialize must run first: it
 * stores the solution, registers listeners for license, culture and network changes, and creates
 * the browser only when the solution has a news URL. Each of those changes, and ResetView,
 * re-resolves the URL through GetNewsUrl. Browser scroll offset and network state together drive
 * IsApplicationAreaVisible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
   [ViewModelExport(typeof(IContentNewsUiContract))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   internal class ContentNewsViewModel : UIViewModel, IContentNewsUiContract, ILazyInitialization<Tuple<ISolution>>
   {
      private ISolution _Solution;
      private readonly ILicenseServiceContract _LicenseService;
      private readonly ISettingsServiceContract _SettingsService;
      private readonly INetworkStateServiceContract _NetworkStateService;
      private readonly IEnvironmentServiceContract _EnvironmentService;
      private readonly IFileServiceContract _FileService;
      private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
      private readonly IUIWeakPropertyEventListener _LicenseRefreshListener;
      private readonly IUIWeakPropertyEventListener _CultureListener;
      private readonly IUIWeakPropertyEventListener _NetworkListener;
      private readonly ILogger<ContentNewsViewModel> _Logger;

      /// <summary>
      /// Starts true, so the area is visible before any scroll event arrives.
      /// </summary>
      private bool _ApplicationAreaVisibility = true;

      [ImportingConstructor]
      public ContentNewsViewModel(
         [Import] IUIWeakEventListenerService weakEventListenerService,
         [Import] ILicenseServiceContract licenseService,
         [Import] ISettingsServiceContract settingsService,
         [Import] INetworkStateServiceContract networkStateService,
         [Import] IEnvironmentServiceContract environmentService,
         [Import] IFileServiceContract fileService,
         [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
         [Import] ILoggerFactory loggerFactory)
      {
         _LicenseService = licenseService;
         _SettingsService = settingsService;
         _NetworkStateService = networkStateService;
         _EnvironmentService = environmentService;
         _FileService = fileService;
         _SimpleComponentModelService = simpleComponentModelService;

         _LicenseRefreshListener = weakEventListenerService.CreateWeakPropertyEventListener();
         _LicenseRefreshListener.PropertyChanged += OnLicenseRefreshListenerPropertyChanged;
         _CultureListener = weakEventListenerService.CreateWeakPropertyEventListener();
         _CultureListener.PropertyChanged += OnCultureListenerPropertyChanged;
         _NetworkListener = weakEventListenerService.CreateWeakPropertyEventListener();
         _NetworkListener.PropertyChanged += OnNetworkListenerPropertyChanged;

         _Logger = new Logger<ContentNewsViewModel>(loggerFactory);
         _Logger.LogTrace("ViewModel is created");
      }

      public void LazyInitialize(Tuple<ISolution> parameters)
      {
         if (IsInitialized)
         {
            return;
         }
         // A null Item1 throws before any listener is registered. A null tuple fails on the
         // property access itself.
         _Solution = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), "Item1 was null.");

         _LicenseRefreshListener.Register(_LicenseService, nameof(_LicenseService.ActiveLicenses));
         _CultureListener.Register(_SettingsService, nameof(_SettingsService.Culture));
         _NetworkListener.Register(_NetworkStateService, nameof(_NetworkStateService.InternetConnectionState));
         // When the solution has no news URL, Browser stays null. ResetView, RefreshNewsUrl and
         // OnBrowserPropertyChanged then all return early.
         var url = GetNewsUrl();
         if (!string.IsNullOrWhiteSpace(url))
         {
            // The parameters are positional, so their count and order must match what the
            // IWebBrowserUiContract implementation expects.
            Browser = _SimpleComponentModelService.
                           GetContractedViewModelLazyInitialize<IWebBrowserUiContract>().
                           AddLazyParameter(url).
                           AddLazyParameter(false).
                           AddLazyParameter(true).
                           AddLazyParameter(WebBrowserDownloadLocation.SuiteTemp).
                           AddLazyParameter(true).
                           AddLazyParameter(true).
                           AddLazyParameter((IList<string>)new List<string>()).
                           LazyInitialize();
            Browser.PropertyChanged += OnBrowserPropertyChanged;
         }
         IsInitialized = true;
         _Logger.LogTrace("ViewModel is lazy initialized");
      }

      public async void ResetView()
      {
         _Logger.LogDebug("Reset the view");

         // Nothing to reset when LazyInitialize created no browser.
         if (Browser == null)
         {
            _Logger.LogDebug("Browser to reset is null");
            return;
         }
         // If the current url is the base url, some resources are not found if we change the culture.
         // Therefore we have to reload it.
         if (Browser.Url == Browser.BaseUrl)
         {
            Browser.Reload(false);
         }
         else
         {
            RefreshNewsUrl();
         }
         // Scrolling to the top runs after either reload path, so the reset view always starts at
         // the page top.
         await Browser.ScrollToTopAsync().ConfigureAwait(false);
      }

      private void OnBrowserPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only scroll-offset changes matter here; every other browser property is ignored.
         if (e.PropertyName != nameof(Browser.ScrollYOffset) || Browser == null)
         {
            return;
         }

         // Online, the area is visible only near the top. An offset of 0.05 gives true, while 12
         // gives false. When not online, it is always true.
         IsApplicationAreaVisible = _NetworkStateService.InternetConnectionState != NetworkState.Online ||
                                    Browser.ScrollYOffset <= 0.1;
      }

      private void OnNetworkListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Forcing visibility when not online comes first. RefreshNewsUrl then swaps between the
         // online page and the local file.
         if (_NetworkStateService.InternetConnectionState != NetworkState.Online)
         {
            // No scroll value
            IsApplicationAreaVisible = true;
         }
         // Runs on every network change, in either direction.
         RefreshNewsUrl();
      }

      private void OnCultureListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         RefreshNewsUrl();
      }

      private void OnLicenseRefreshListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         RefreshNewsUrl();
      }

      /// <summary>
      /// A blank resolved URL leaves the browser on its current page instead of clearing it.
      /// </summary>
      private void RefreshNewsUrl()
      {
         if (Browser == null)
         {
            return;
         }
         var url = GetNewsUrl();
         if (!string.IsNullOrWhiteSpace(url))
         {
            Browser.Url = url;
         }
      }

      private string GetNewsUrl()
      {
         // A solution without a news URL gets no page at all, not even the offline file.
         if (string.IsNullOrWhiteSpace(_Solution.NewsUrl))
         {
            return null;
         }
         // No internet access show local html
         if (_NetworkStateService.InternetConnectionState != NetworkState.Online)
         {
            // The {lang} placeholder is filled with the culture's ToString. A culture whose string
            // is "fr" gives AppBaseDirectory\Resources\offline-product-news_fr.html.
            var resourceFilePath = Path.Combine(_EnvironmentService.AppBaseDirectory, "Resources\\offline-product-news_{lang}.html");
            var resourceFilePathLang = resourceFilePath.Replace("{lang}", _SettingsService.Culture.ToString(), StringComparison.InvariantCulture);
            if (!_FileService.Exists(resourceFilePathLang))
            {
               // Use english fallback language
               resourceFilePathLang = resourceFilePath.Replace("{lang}", "en", StringComparison.InvariantCulture);
            }
            return resourceFilePathLang;
         }

         // Online, the solution's own URL is used unchanged.
         return _Solution.NewsUrl;
      }

      public bool IsApplicationAreaVisible
      {
         get { return _ApplicationAreaVisibility; }
         set { SetProperty(ref _ApplicationAreaVisibility, value); }
      }

      public IWebBrowserUiContract Browser { get; private set; }

      public bool IsInitialized { get; private set; }
   }
}
