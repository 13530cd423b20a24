/*
 * Hosts a WebView2 browser inside a WPF view and exposes its operations to whatever view model is
 * set as DataContext, by assigning delegates such as cookie, reload, logout and script functions
 * onto it. InitializeBrowser builds the browser with proxy and language arguments taken from
 * settings, and a change of either setting disposes the instance and builds a new one, postponed
 * while a download is running. Navigation, resource, message, authentication, download and
 * context-menu events from WebView2 are forwarded to the view model, and URIs of accepted
 * navigations are collected so their cookies can be deleted later. The nested download view model
 * tracks one download operation for the progress indicator and reports its end back to the view.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Views.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.Suite.Views
{
  [ViewExport(typeof(IWebBrowserUiContract))]
  [ExcludeFromCodeCoverage]
  public partial class WebBrowserView : AutomationUserControl
  {
    /// <summary>
    /// URIs of every navigation the view model did not cancel, gathered in OnNavigationStarting and
    /// drained by DeleteCookiesForVisitedSites; the same URI can appear more than once.
    /// </summary>
    private readonly ConcurrentBag<string> _VisitedUrisBag = new ConcurrentBag<string>();
    private readonly ILoggerFactory _LoggerFactory;
    private readonly IApplicationServiceContract _ApplicationService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ILogger<WebBrowserView> _Logger;
    /// <summary>
    /// Guards InitializeBrowser so only one WebView2 is built per instance; ReplaceBrowserInstance
    /// clears it before building the next one.
    /// </summary>
    private bool _IsBrowserInitialized;
    /// <summary>
    /// Set when a proxy or culture change arrives during a download; DownloadFinished then runs the
    /// postponed replacement once.
    /// </summary>
    private bool _DeferredBrowserReplacement;

    /// <summary>
    /// Backing value for BrowserInitializing, 1 while InitializeBrowser is working and 0 otherwise,
    /// kept as a long for the interlocked helpers.
    /// </summary>
    private long _BrowserInitializing;

    private WebView2 _Browser;
    /// <summary>
    /// Cached cookie manager of the current CoreWebView2; null before initialization and after a
    /// replacement, which DeleteCookies checks.
    /// </summary>
    private CoreWebView2CookieManager _BrowserCookieManager;
    private readonly ICommandLineOptionsServiceContract _CommandLineOptionsService;
    private readonly ILoginServiceContract _LoginService;
    private readonly IUIWeakPropertyEventListeners _SettingsEventListener;

    [ImportingConstructor]
    public WebBrowserView(
      [Import] ILoggerFactory loggerFactory, [Import] IApplicationServiceContract applicationService,
      [Import] ISettingsServiceContract settingsService, [Import] IMainThreadServiceContract mainThreadService,
      [Import] IEnvironmentServiceContract environmentService,
      [Import] ICommandLineOptionsServiceContract commandLineOptionsService,
      [Import] IUIWeakEventListenerService weakEventListenerService,
      [Import] ILoginServiceContract loginService)
    {
      _LoggerFactory = loggerFactory;
      _ApplicationService = applicationService;
      _SettingsService = settingsService;
      _MainThreadService = mainThreadService;
      _CommandLineOptionsService = commandLineOptionsService;
      _LoginService = loginService;
      _Logger = new Logger<WebBrowserView>(loggerFactory);
      // The weak listener watches only ProxySettings and Culture, both of which are fixed when the
      // WebView2 environment is created, so either change leads to a new browser instance.
      _SettingsEventListener = weakEventListenerService.CreateWeakPropertyEventListeners();
      _SettingsEventListener.PropertyChanged += OnSettingsServicePropertyChanged;
      _SettingsEventListener.Register(new[] {settingsService}, nameof(ISettingsServiceContract.ProxySettings),
        nameof(ISettingsServiceContract.Culture));

      DataContextChanged += OnDataContextChanged;
      InitializeComponent();
      // Starts with an idle download view model so DownLoadViewModel has a value; a running
      // download later swaps in one bound to its operation.
      DownloadProgressIndicator.DataContext = new WebBrowserDownloadViewModel(this, _SettingsService, loggerFactory);
      // The visibility handler is attached only after Loaded, so visibility changes before the
      // view is in the tree do not pause videos or fetch cookies.
      Loaded += (_, _) => { IsVisibleChanged += OnVisibilityChanged; };
      Unloaded += OnUnloaded;
      _Logger.LogTrace("View is created");
    }

    /// <summary>
    ///   Takes the available cultures selected in security settings and converts them to Items containing:
    ///   1. Item1 : Name of the culture
    ///   2. Item2 : Header string for the Accept-Language HTTP Header.
    ///   The string contains the culture itself followed by the first of the other available cultures with a weight of 0.5 and, where there is one, the second with a weight of 0.3.
    ///   These weights are separated from the language with a ";" (https://> developer.mozilla.org/en-US/docs/Web/HTTP/> Headers/Accept-Language)
    ///   For example: es-ES, de-DE;q=0.5, en-US;q=0.3
    /// </summary>
    /// <param name="availableCultures">the setting contained in Settings.xml under AvailableCultures</param>
    internal static IEnumerable<(string, string)> GetLanguages(IReadOnlyList<SuiteCulture> availableCultures)
    {
      // Traced with cultures es-ES, de-DE, en-US: index 0 gives "es-ES, de-DE;q=0.5", index 1
      // gives "de-DE, es-ES;q=0.5" and index 2 gives "en-US, es-ES;q=0.5, de-DE;q=0.3"; every
      // index from 2 on names the first two cultures. With a single culture the header is just
      // that culture, and an empty list yields no items.
      return availableCultures.Select((culture, index) => index switch
      {
        0 => (culture.ToString(),
          availableCultures.Count > 1
            ? $"{culture.ToString()}, {availableCultures[1]}{";q=0.5"}"
            : culture.ToString()),
        1 => (culture.ToString(), $"{culture.ToString()}, {availableCultures[0]}{";q=0.5"}"),
        _ => (culture.ToString(), $"{culture.ToString()}, {availableCultures[0]}{";q=0.5"}, {availableCultures[1]}{";q=0.3"}")
      });
    }

    /// <summary>
    /// Handles only the change to hidden: when the browser disappears, videos are paused and the
    /// current cookies are read so they can be stored in settings.
    /// </summary>
    private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // e.NewValue is true when the control became visible, which needs no work here.
      if ((bool)e.NewValue)
      {
        return;
      }

      // The view model is captured now so the cookie task is stored on the one that was active
      // when the browser was hidden, even if DataContext changes meanwhile.
      var viewModel = ViewModel;
      _Browser.PauseVideos();

      _Logger.LogTrace("start get cookies after browser is hidden");
      // An empty URL asks the WebView2 cookie manager for all cookies of the profile; the
      // continuation writes them to settings only while a user is logged in.
      var cookiesTask = OnGetCookiesAsync(string.Empty).ContinueWith(t =>
      {
        _Logger.LogTrace("finished get cookies after browser is hidden");
        if (_LoginService.User != null)
        {
          _SettingsService.SetCookiesSettings(t.Result);
        }
      });

      if (viewModel != null)
      {
        _Logger.LogTrace("store task get cookies in vm after browser is hidden");
        // The view model can await StoreCookiesTask to know the cookies are saved; once the chain
        // finishes it resets the property to a completed task.
        viewModel.StoreCookiesTask = cookiesTask.ContinueWith(_ =>
        {
          _Logger.LogTrace("Set StoreCookiesTask to completed");
          viewModel.StoreCookiesTask = Task.CompletedTask;
        });
      }
    }

    /// <summary>
    /// Called by the download view model after it has cleared its operation, so IsDownloading is
    /// already false here and a postponed replacement can proceed.
    /// </summary>
    private void DownloadFinished(string filePath, CoreWebView2DownloadState state)
    {
      // Only completed downloads reach the view model; interrupted ones still release a deferred
      // replacement below.
      if (state == CoreWebView2DownloadState.Completed)
      {
        ViewModel.OnDownloadCompleted(filePath);
      }

      if (_DeferredBrowserReplacement)
      {
        // The flag is reset before the replacement starts so it runs once even if another download
        // finishes later.
        _DeferredBrowserReplacement = false;
        _ = ReplaceBrowserInstance();
      }
    }

    private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // Proxy arguments and language are passed to the WebView2 environment at creation, so they
        // only take effect in a new browser instance.
        case nameof(ISettingsServiceContract.ProxySettings):
        case nameof(ISettingsServiceContract.Culture):
          _ = ReplaceBrowserInstance();
          break;
      }
    }

    /// <summary>
    /// Tears down the current WebView2 and builds a new one through InitializeBrowser; during a
    /// download it only marks the replacement as deferred and returns.
    /// </summary>
    private async Task ReplaceBrowserInstance()
    {
      if (DownLoadViewModel.IsDownloading)
      {
        _DeferredBrowserReplacement = true;
        return;
      }

      if (_Browser != null)
      {
        // Handlers are detached before disposing so the old instance cannot call into this view;
        // the new instance attaches its own in InitializeBrowser.
        _Browser.NavigationStarting -= OnNavigationStarting;
        _Browser.NavigationCompleted -= OnNavigationCompleted;
        if (_Browser.CoreWebView2 != null)
        {
          _Browser.CoreWebView2.ContextMenuRequested -= OnContextMenuRequested;
          _Browser.CoreWebView2.BasicAuthenticationRequested -= OnBasicAuthenticationRequested;
          _Browser.CoreWebView2.WebMessageReceived -= OnCoreWebView2WebMessageReceived;
          _Browser.CoreWebView2.WebResourceRequested -= OnCoreWebView2WebResourceRequested;
          _Browser.CoreWebView2.DownloadStarting -= OnCoreWebView2DownloadStarting;
        }

        try
        {
          BindingOperations.ClearAllBindings(_Browser);
        }
        catch (NotImplementedException)
        {
          //Since we need netcore for this method, we look for the exception and do nothing
          _Logger.LogTrace("Browser value reset failed");
        }

        // The browser is removed from the visual tree before Dispose, and the cached cookie
        // manager is dropped with it, so cookie deletion logs and returns until the new instance
        // exists.
        BrowserContainer.Content = null;
        _Browser.Dispose();
        _Browser = null;
        _BrowserCookieManager = null;
      }

      // Without resetting the flag InitializeBrowser would skip building and only check
      // LogoutPending.
      _IsBrowserInitialized = false;
      await InitializeBrowser().ConfigureAwait(false);
    }

    /// <summary>
    /// Moves the delegate wiring from the old view model to the new one and starts browser
    /// initialization for the new one; it is async void because it is an event handler.
    /// </summary>
    private async void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (e.OldValue is IWebBrowserInverse oldVm)
      {
        // Nulling the delegates stops the old view model from driving this view after it is
        // replaced; StoreCookiesTask is set complete so nothing waits on a task from this view.
        oldVm.InitTaskFunc = null;
        oldVm.DeleteCookiesTaskFunc = null;
        oldVm.GetCookiesTaskFunc = null;
        oldVm.ReloadFunc = null;
        oldVm.LogoutFunc = null;
        oldVm.ExecuteScriptFunc = null;
        oldVm.ScrollToTopFunc = null;
        oldVm.StoreCookiesTask = Task.CompletedTask;

        // Cookies of visited sites are deleted only when the old view model asks for cleanup,
        // which also empties the visited URI bag.
        if (oldVm.AreCleanupCookiesAfterwards)
        {
          await DeleteCookiesForVisitedSites().ConfigureAwait(false);
        }
      }
      if (e.NewValue is IWebBrowserInverse newVm)
      {
        // Dispatcher.Invoke runs the async lambda on the UI thread and returns its task, so the
        // caller can await until the CoreWebView2 exists and the cookie manager is cached.
        newVm.InitTaskFunc = () => Dispatcher.Invoke(async () =>
                                                     {
                                                       await _Browser.EnsureCoreWebView2Async();
                                                       _BrowserCookieManager = _Browser.CoreWebView2.CookieManager;
                                                     });
        newVm.DeleteCookiesTaskFunc = OnDeleteCookies;
        newVm.GetCookiesTaskFunc = OnGetCookiesAsync;

        newVm.LogoutFunc = LogoutAsync;
        newVm.ExecuteScriptFunc = ExecuteScriptAsync;
        newVm.ScrollToTopFunc = ScrollToTopAsync;
        newVm.StoreCookiesTask = Task.CompletedTask;
        // Marshals to the UI thread at ContentRendering priority; with setCookies true the saved
        // login cookies are queued first, and the reload is skipped while InitializeBrowser is
        // still running.
        newVm.ReloadFunc = setCookies =>
        {
          _ = _MainThreadService.CheckAccessAndInvokeAsync(() =>
          {
            if (setCookies)
            {
              OnSetCookies(ViewModel.GetSavedLoginCookies());
            }

            if (!BrowserInitializing)
            {
              _Browser.CoreWebView2?.Reload();
            }
          }, MainThreadPriority.ContentRendering);
        };
        // Back and forward are dispatched to the UI thread and do nothing when no browser exists;
        // the Can functions report false in that case.
        newVm.GetGoBackFunc = () => _ = _MainThreadService.CheckAccessAndInvokeAsync(() => _Browser?.GoBack(), MainThreadPriority.ContentRendering);
        newVm.GetCanGoBackFunc = () => _Browser?.CanGoBack ?? false;
        newVm.GetGoForwardFunc = () => _ = _MainThreadService.CheckAccessAndInvokeAsync(() => _Browser?.GoForward(), MainThreadPriority.ContentRendering);
        newVm.GetCanGoForwardFunc = () => _Browser?.CanGoForward ?? false;

        // Initialization builds a browser only once per instance, so a later view model reuses the
        // existing browser and only the logout check in InitializeBrowser applies.
        await InitializeBrowser().ConfigureAwait(false);
      }
    }

    private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
      _Logger.LogDebug(
        "Navigating, {navigationId}:, NavigationKind: {navigationKind}, {url} IsRedirected: {isRedirected}, RequestHeader: {requestHeaders}",
        e.NavigationId, e.NavigationKind, e.Uri, e.IsRedirected, e.RequestHeaders);

      // Back and forward navigations, including those from the mouse or keyboard, are cancelled
      // unless at least one of the context menu entries is available.
      if (e.NavigationKind == CoreWebView2NavigationKind.BackOrForward)
      {
        if (!ViewModel.IsGoBackContextMenuEntryAvailable && !ViewModel.IsGoForwardContextMenuEntryAvailable)
        {
          e.Cancel = true;
          return;
        }
      }

      // The view model sees the target URI and may cancel; a cancellation is copied to the
      // WebView2 event so the navigation does not happen.
      var args = new WebBrowserNavigationStartingEventArgs() {Uri = e.Uri};
      ViewModel?.OnNavigationStarting(args);
      if (args.Cancel)
      {
        _Logger.LogInformation("Navigation canceled");
        e.Cancel = args.Cancel;
        return;
      }

      // Only navigations that were not cancelled are recorded for later cookie deletion.
      _VisitedUrisBag.Add(e.Uri);
    }

    /// <summary>
    /// Stores the current scroll position, reports success and error state to the view model and
    /// performs a pending one-time redirect.
    /// </summary>
    private async void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
    {
      _Logger.LogDebug("Navigation finished, {navigationId}:, Success:{success}, WebErrorStatus:{webErrorStatus}",
        e.NavigationId, e.IsSuccess, e.WebErrorStatus);

      if (ViewModel != null)
      {
        try
        {
          // The view model is kept in a local so the offset read after the await is written to the
          // same view model even if DataContext changes meanwhile; a failure to read it is logged
          // and the rest still runs.
          var oldVm = ViewModel;
          var yScrollOffset = await _Browser.GetYScrollOffsetAsync();
          oldVm.ScrollYOffset = yScrollOffset;
        }
        catch (Exception ex)
        {
          _Logger.LogError(ex, "GetYScrollOffsetAsync");
        }
      }

      if (ViewModel != null)
      {
        // WebView2 error statuses are translated into the view model's WebErrorState; any status
        // not listed, including success, becomes None, and ValidProxyAuthenticationRequired maps
        // to ValidProxyAuthenticationCredentialsRequired.
        ViewModel.OnNavigationCompleted(
          new WebBrowserNavigationCompletedEventArgs
                       {
                         Success = e.IsSuccess,
                         WebErrorStatus = e.WebErrorStatus switch
                                          {
                                            CoreWebView2WebErrorStatus.CertificateCommonNameIsIncorrect =>
                                              WebErrorState.CertificateCommonNameIsIncorrect,
                                            CoreWebView2WebErrorStatus.CertificateExpired => WebErrorState
                                              .CertificateExpired,
                                            CoreWebView2WebErrorStatus.ClientCertificateContainsErrors =>
                                              WebErrorState.ClientCertificateContainsErrors,
                                            CoreWebView2WebErrorStatus.CertificateRevoked => WebErrorState
                                              .CertificateRevoked,
                                            CoreWebView2WebErrorStatus.CertificateIsInvalid => WebErrorState
                                              .CertificateIsInvalid,
                                            CoreWebView2WebErrorStatus.ServerUnreachable => WebErrorState
                                              .ServerUnreachable,
                                            CoreWebView2WebErrorStatus.Timeout => WebErrorState.Timeout,
                                            CoreWebView2WebErrorStatus.ErrorHttpInvalidServerResponse => WebErrorState
                                              .ErrorHttpInvalidServerResponse,
                                            CoreWebView2WebErrorStatus.ConnectionAborted => WebErrorState
                                              .ConnectionAborted,
                                            CoreWebView2WebErrorStatus.ConnectionReset => WebErrorState
                                              .ConnectionReset,
                                            CoreWebView2WebErrorStatus.Disconnected => WebErrorState.Disconnected,
                                            CoreWebView2WebErrorStatus.CannotConnect => WebErrorState.CannotConnect,
                                            CoreWebView2WebErrorStatus.HostNameNotResolved => WebErrorState
                                              .HostNameNotResolved,
                                            CoreWebView2WebErrorStatus.OperationCanceled => WebErrorState
                                              .OperationCanceled,
                                            CoreWebView2WebErrorStatus.RedirectFailed => WebErrorState.RedirectFailed,
                                            CoreWebView2WebErrorStatus.UnexpectedError => WebErrorState.UnexpectedError,
                                            CoreWebView2WebErrorStatus.ValidAuthenticationCredentialsRequired => WebErrorState
                                              .ValidAuthenticationCredentialsRequired,
                                            CoreWebView2WebErrorStatus.ValidProxyAuthenticationRequired => WebErrorState
                                              .ValidProxyAuthenticationCredentialsRequired,
                                            _ => WebErrorState.None
                                          }
                       });

      }

      // Example: with OneTimeRedirect from A to B and Url equal to A, the redirect is cleared and
      // B is loaded; when B completes, OneTimeRedirect is null and nothing further happens.
      // Clearing it before Navigate is what stops the redirect from repeating.
      if (ViewModel?.OneTimeRedirect != null && ViewModel.Url == ViewModel.OneTimeRedirect.Value.FromUrl)
      {
        _Logger.LogDebug("One time redirect from, {from} to {to}", ViewModel.OneTimeRedirect.Value.FromUrl, ViewModel.OneTimeRedirect.Value.ToUrl);
        var targetUrl = ViewModel.OneTimeRedirect.Value.ToUrl;
        ViewModel.OneTimeRedirect = null;
        _Browser.CoreWebView2.Navigate(targetUrl);
      }
    }

    /// <summary>
    /// Returns null when there is no browser core yet; otherwise WebView2 returns the script result
    /// encoded as JSON text.
    /// </summary>
    private async Task<string> ExecuteScriptAsync(string script)
    {
      if (_Browser?.CoreWebView2 == null)
      {
        return null;
      }

      return await _Browser.ExecuteScriptAsync(script).ConfigureAwait(false);
    }

    /// <summary>
    /// Without a CoreWebView2 it returns without notifying the view model, so LogoutPending stays
    /// set and InitializeBrowser repeats the logout after it finishes.
    /// </summary>
    private async Task LogoutAsync()
    {
      if (_Browser.CoreWebView2 == null)
      {
        return;
      }

      // Delete the cookies
      _Logger.LogDebug("Deleting cookies after log out");
      // The empty URL selects all cookies of the profile; afterwards all profile data is cleared
      // and only then is the view model told the logout ran.
      await DeleteCookies(string.Empty);

      // Clear browser data
      _Logger.LogDebug("Clearing browser data after log out");
      await _Browser.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.AllProfile);

      ViewModel.OnLogoutExecuted();
    }

    /// <summary>
    /// A null or empty URL deletes cookies of every visited site collected so far; any other URL
    /// deletes only the cookies that apply to it.
    /// </summary>
    private async Task OnDeleteCookies(string url)
    {
      if (string.IsNullOrEmpty(url))
      {
        await DeleteCookiesForVisitedSites().ConfigureAwait(false);
        return;
      }

      await DeleteCookies(url).ConfigureAwait(false);
    }

    /// <summary>
    /// Drains the visited URI bag into a list first and then deletes cookies per URI, so the bag is
    /// empty afterwards and a second call finds nothing until new navigations happen.
    /// </summary>
    private async Task DeleteCookiesForVisitedSites()
    {
      var uris = new List<string>();
      while (!_VisitedUrisBag.IsEmpty)
      {
        if (_VisitedUrisBag.TryTake(out var bagUri))
        {
          uris.Add(bagUri);
        }
        else
        {
          // A failed take while the bag still reports items waits a millisecond and tries again
          // rather than ending the loop early.
          await Task.Delay(1).ConfigureAwait(false);
        }
      }

      foreach (var uri in uris)
      {
        await DeleteCookies(uri).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Runs on the UI thread through the dispatcher because WebView2 objects, including the cookie
    /// manager, belong to the thread that created them.
    /// </summary>
    private async Task DeleteCookies(string url)
    {
      await Dispatcher.InvokeAsync(async () =>
      {
        // When no browser has been initialized, or one is being replaced, the deletion is logged
        // and skipped.
        if (_BrowserCookieManager == null)
        {
          _Logger.LogInformation("No browser available cannot delete cookies for url {url}", url);
          return;
        }

        _Logger.LogInformation("Deleting cookies for url {url}", url);
        var cookies = await _BrowserCookieManager.GetCookiesAsync(url);
        foreach (var cookie in cookies)
        {
          _BrowserCookieManager.DeleteCookie(cookie);
        }
      });
    }

    private async Task<IEnumerable<Cookie>> OnGetCookiesAsync(string url)
    {
      // The dispatcher call yields the task of the async lambda, so the double await waits for the
      // cookie list itself; the cookies are converted to System.Net cookies.
      return await await Dispatcher.InvokeAsync(async () =>
      {
        // Cancelled or failed reads return null instead of throwing, so callers such as the hide
        // handler receive null rather than an exception.
        try
        {
          _Logger.LogDebug("try get cookies from url: {url}", url);
          return (await _BrowserCookieManager.GetCookiesAsync(url))
            .Select(cookie => cookie.ToSystemNetCookie()).ToList();
        }
        catch (OperationCanceledException)
        {
          _Logger.LogDebug("User closed the suite so the dispatcher canceled the action (get cookies)");
          return null;
        }
        catch (Exception e)
        {
          _Logger.LogError(e, "Exception on get cookies from url: {url}", url);
          return null;
        }
      });
    }

    private async Task ScrollToTopAsync()
    {
      // Runs the scroll script on the UI thread; it does nothing when the browser has no core.
      await Dispatcher.InvokeAsync(async () => { _Browser.CoreWebView2?.ExecuteScriptAsync("window.scrollTo(0, 0)"); });
    }

    private void OnSetCookies(IEnumerable<Cookie> cookies)
    {
      // Fire-and-Forget: We don't want to wait for the task and create deadlocks (stop thread)
      _ = Dispatcher.InvokeAsync(async () =>
      {
        // A null list leaves the browser's cookies unchanged, including skipping
        // DeleteCookiesOnInitialization.
        if (cookies == null)
        {
          return;
        }

        // Awaiting EnsureCoreWebView2Async makes sure a core exists, and ConfigureAwait(true)
        // keeps the rest on the UI thread, which the cookie manager calls below need.
        await _Browser.EnsureCoreWebView2Async().ConfigureAwait(true);
        _BrowserCookieManager = _Browser.CoreWebView2.CookieManager;
        // With DeleteCookiesOnInitialization all existing cookies are removed so only the given
        // cookies remain.
        if (ViewModel.DeleteCookiesOnInitialization)
        {
          _Browser.CoreWebView2.CookieManager.DeleteAllCookies();
        }

        // Each System.Net cookie is converted to a WebView2 cookie and added, replacing one that
        // already exists with the same identity.
        foreach (var systemNetCookie in cookies.Select(cookie =>
                                                         _Browser.CoreWebView2.CookieManager
                                                           .CreateCookieWithSystemNetCookie(cookie)))
        {
          _Browser.CoreWebView2.CookieManager.AddOrUpdateCookie(systemNetCookie);
        }
      });
    }

    /// <summary>
    /// Data context of the progress indicator, which the constructor sets and a starting download
    /// replaces.
    /// </summary>
    private WebBrowserDownloadViewModel DownLoadViewModel => DownloadProgressIndicator.DataContext as WebBrowserDownloadViewModel;

    /// <summary>
    /// Builds and configures the WebView2 once per instance and then performs a pending logout,
    /// whether or not a new browser was built.
    /// </summary>
    private async Task InitializeBrowser()
    {
      if (!_IsBrowserInitialized)
      {
        // The flag is set before the first await so a second call during creation, for example
        // from a settings change, does not build another browser.
        _IsBrowserInitialized = true;
        BrowserInitializing = true;
        UISettings.SetVariable1(BusyIndicator, true);
        _Browser = new WebView2();
        BrowserContainer.Content = _Browser;
        _Browser.NavigationStarting += OnNavigationStarting;
        _Browser.NavigationCompleted += OnNavigationCompleted;
        _Browser.AllowExternalDrop = false;
        // The browser is collapsed while the view model's IsNavigating is true and visible
        // otherwise.
        _Browser.SetBinding(VisibilityProperty,
                            new Binding("IsNavigating")
                            {
                              Converter = BoolToVisibilityCollapsed.Instance, ConverterParameter = "negate"
                            });

        try
        {
          var customSchemeRegistrations = new List<CoreWebView2CustomSchemeRegistration>
                                            {
                                              new CoreWebView2CustomSchemeRegistration("gomsuite")
                                              {
                                                // gomsuite URLs have a host part, and only the
                                                // configured origins may use them. seltenix URLs have
                                                // no host part.
                                                HasAuthorityComponent = true, TreatAsSecure = true,
                                                AllowedOrigins = ViewModel.CustomSchemaAllowedOrigins.ToList()
                                              },
                                              new CoreWebView2CustomSchemeRegistration("seltenix")
                                              {
                                                HasAuthorityComponent = false, TreatAsSecure = true
                                              }
                                            };
          // Proxy arguments and language are fixed into the environment here, which is why
          // OnSettingsServicePropertyChanged has to replace the browser when they change; the user
          // data folder comes from settings.
          CoreWebView2EnvironmentOptions environmentOptions = new CoreWebView2EnvironmentOptions(null, null, null, false, customSchemeRegistrations);
          environmentOptions.AdditionalBrowserArguments = GetProxySettings();
          environmentOptions.Language = _SettingsService.Culture.ToString();
          CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, _SettingsService.BrowserDataDirectory, environmentOptions);

          await _Browser.EnsureCoreWebView2Async(environment);
          _BrowserCookieManager = _Browser.CoreWebView2.CookieManager;

          // Clear browser data before loading the website
          await _Browser.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.DiskCache |
                                                                     CoreWebView2BrowsingDataKinds.BrowsingHistory);

          // The application version is appended to the default user agent on every new instance.
          _Browser.CoreWebView2.Settings.UserAgent += $" SELTENIX/{_ApplicationService.Version}";
          _Browser.CoreWebView2.ContextMenuRequested += OnContextMenuRequested;
          _Browser.CoreWebView2.BasicAuthenticationRequested += OnBasicAuthenticationRequested;
          _Browser.CoreWebView2.WebMessageReceived += OnCoreWebView2WebMessageReceived;
          _Browser.CoreWebView2.DownloadStarting += OnCoreWebView2DownloadStarting;

          // Developer tools are available only when the command line option enables them.
          _Browser.CoreWebView2.Settings.AreDevToolsEnabled = _CommandLineOptionsService.EnableDevTools;

          try
          {
            // A download folder that cannot be set is logged, and the folder WebView2 already has
            // stays in effect.
            _Browser.CoreWebView2.Profile.DefaultDownloadFolderPath = ViewModel.DownloadDirectoryPath;
            _Logger.LogTrace("Set the default download folder path to: {path}", _Browser.CoreWebView2.Profile.DefaultDownloadFolderPath);
          }
          catch (Exception e)
          {
            _Logger.LogError(e,
                             "Error setting new DefaultDownloadFolderPath to '{newPath}'. DefaultDownloadFolderPath will remain on '{currentPath}'",
                             ViewModel.DownloadDirectoryPath, _Browser.CoreWebView2.Profile.DefaultDownloadFolderPath);
          }

          // The filter routes document requests of every URL to
          // OnCoreWebView2WebResourceRequested, where the Accept-Language header is set and login
          // requests may be intercepted.
          _Browser.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Document);
          _Browser.CoreWebView2.WebResourceRequested += OnCoreWebView2WebResourceRequested;

          // Runs after every document loads, so each new page gets the scrollbar style and scroll
          // listener again.
          _Browser.CoreWebView2.DOMContentLoaded += async (_, _) =>
          {
            await _Browser.AdaptScrollbarStyleAsync();
            await _Browser.AddScrollListenerAsync();
          };

          // Saved login cookies are queued on the dispatcher before the Source binding below is
          // set.
          OnSetCookies(ViewModel.GetSavedLoginCookies());

          // The two-way binding lets the view model navigate by setting Url and receive the
          // address of navigations the browser starts itself.
          BindingOperations.SetBinding(_Browser, WebView2.SourceProperty,
                                       new Binding(nameof(IWebBrowser.Url))
                                       {
                                         Mode = BindingMode.TwoWay,
                                         Converter = NullToAboutBlankUriConverter.Instance
                                       });



        }
        catch (Exception ex)
        {
          // Any failure is logged and leaves a browser without the remaining setup;
          // _IsBrowserInitialized stays true, so only ReplaceBrowserInstance builds a new one.
          _Logger.LogError(ex, "Error during Browser initialization");
        }
        finally
        {
          // Runs on success and failure alike, so BrowserInitializing cannot stay true and block
          // ReloadFunc.
          UISettings.SetVariable1(BusyIndicator, false);
          BrowserInitializing = false;
        }
      }

      if (ViewModel.LogoutPending)
      {
        await LogoutAsync();
      }
    }

    private void OnCoreWebView2DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
    {
      // The deferral keeps WebView2 waiting while the decision is posted to the UI synchronization
      // context; disposing it at the end of the using block lets the download go on.
      var deferral = e.GetDeferral();
      SynchronizationContext.Current.Post(
        _ =>
        {
          using (deferral)
          {
            // The view model returns the target path; null or empty cancels the download,
            // otherwise the path replaces the suggested one and Handled suppresses WebView2's own
            // download UI.
            var filePath = ViewModel.OnDownloadStarted(e.ResultFilePath);
            if (!string.IsNullOrEmpty(filePath))
            {
              e.ResultFilePath = filePath;
              _Logger.LogDebug("Download to {filePath}", filePath);
              e.Handled = true;

              // The new download view model makes IsDownloading true, so ReplaceBrowserInstance
              // defers until DownloadFinished.
              DownloadProgressIndicator.DataContext = new WebBrowserDownloadViewModel(this, e.DownloadOperation, _SettingsService, _LoggerFactory);
            }
            else
            {
              _Logger.LogDebug("Download canceled");
              e.Cancel = true;
            }
          }
        }, null);
    }

    private void OnCoreWebView2WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
    {
      // When the current culture is not among the available ones, FirstOrDefault yields a default
      // tuple whose Item2 is null, and the header falls back to "en". Example: culture de-DE with
      // available es-ES, de-DE gives "de-DE, es-ES;q=0.5".
      var language = GetLanguages(_SettingsService.AvailableCultures)
            .FirstOrDefault(tuple => string.Equals(tuple.Item1, _SettingsService.Culture.ToString(), StringComparison.InvariantCultureIgnoreCase));
          e.Request.Headers.SetHeader("Accept-Language", language.Item2 ?? "en");

      // When the view model reports the request as intercepted, WebView2 gets an empty 204
      // response instead of loading the resource.
      if (ViewModel?.OnWebResourceRequested(new WebResourceRequestedEventArgs {Content = e.Request.Content}) == true)
      {
        _Logger.LogDebug("Web request for login intercepted and response with no content returned");
        e.Response = _Browser.CoreWebView2.Environment.CreateWebResourceResponse(Stream.Null, 204, "No Content", string.Empty);
      }
    }

    private void OnCoreWebView2WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
      // Only a message shaped like {"EventName":"scroll","Value":number} updates the view model's
      // scroll offset; other messages are ignored.
      var webMessageAsJson = JsonConvert.DeserializeObject<JObject>(e.WebMessageAsJson);
      if (ViewModel != null && webMessageAsJson?.TryGetValue("EventName", StringComparison.InvariantCulture, out var eventName) == true &&
          eventName.Value<string>() == "scroll" && webMessageAsJson.TryGetValue("Value", StringComparison.InvariantCulture, out var yScrollOffset))
      {
        var yOffset = yScrollOffset.Value<double>();
        ViewModel.ScrollYOffset = yOffset;
      }
    }

    private void OnBasicAuthenticationRequested(object sender, CoreWebView2BasicAuthenticationRequestedEventArgs e)
    {
      // Supplies proxy credentials from settings when the authentication request comes from the
      // configured proxy itself; the deferral holds WebView2 until the posted callback finishes.
      var deferral = e.GetDeferral();
      SynchronizationContext.Current.Post(
        _ =>
        {
          using (deferral)
          {
            string proxyUri = null;
            // try to get the proxy to see if we have to authenticate there
            var proxy = HttpClient.DefaultProxy?.GetProxy(new Uri(e.Uri));
            if (proxy != null)
            {
              proxyUri = proxy.OriginalString;
            }

            // if the requested address is the same as the proxy address and we have a proxy username use it instead of the saved Cookies
            if (e.Uri == proxyUri && _SettingsService.ProxySettings.UseProxyAuthentication && !string.IsNullOrWhiteSpace(_SettingsService.ProxySettings.ProxyUserName))
            {
              // The password is copied into a new string inside the Use callback; when no
              // credentials are set, the response is left as WebView2 made it.
              _SettingsService.GetProxyUserPassword().Use(pw =>
              {
                e.Response.UserName = _SettingsService.ProxySettings.ProxyUserName;
                e.Response.Password = new string(pw.ToCharArray());
              });
            }
          }
        }, null);
    }

    private string GetProxySettings()
    {
      // SYSTEM_PROXY and unknown types pass no argument, so the system proxy settings apply.
      return _SettingsService.ProxySettings.Type switch
      {
        ProxyType.NO_PROXY => "--no-proxy-server",
        ProxyType.SYSTEM_PROXY => string.Empty,
        ProxyType.MANUAL_PROXY => $"--proxy-server=\"{_SettingsService.ProxySettings.Address}:{_SettingsService.ProxySettings.Port}\"",
        _ => string.Empty
      };
    }

    private void OnContextMenuRequested(object sender, CoreWebView2ContextMenuRequestedEventArgs e)
    {
      // Replaces WebView2's context menu with a WPF one; the deferral keeps the native request
      // open until the menu closes so a chosen native command can still be applied.
      var deferral = e.GetDeferral();
      e.Handled =
        true; // If we do not handle it the browser cannot request the focus because we are not really focused anymore. So it is better to handle it and create a new context menu instead.

      var contextMenu = new UIContextMenu();
      contextMenu.Closed += (_, _) =>
      {
        deferral
          .Complete(); // deferral has to be ended before disposing of the items, because the user could have chosen an action from the menu.
        // Menu items that are IDisposable are disposed together with the menu once it has closed.
        var items = contextMenu.Items;
        if (items != null)
        {
          items.OfType<IDisposable>().ToList().ForEach(item => item.Dispose());
        }

        contextMenu.Dispose();
      };

      if (ViewModel != null)
      {
        PopulateContextMenu(contextMenu, e);
      }

      // An empty menu is never shown, and the deferral is completed at once so WebView2 is not
      // left waiting.
      if (contextMenu.Items.Count > 0)
      {
        contextMenu.IsOpen = true;
      }
      else
      {
        deferral.Complete();
      }
    }

    private void PopulateContextMenu(UIContextMenu contextMenu, CoreWebView2ContextMenuRequestedEventArgs args)
    {
      // Fills the menu in a fixed order: back and forward when the view model allows them, then
      // home, copy URL and open in browser, then WebView2's own copy and paste entries.
      var navigateMenuItem = new UIMenuItem
                             {
                               Header = ResourcesLocalization.Localize(LocalizationKey.T300_Web_Browser_Go_Back_To_Start,
                                                                       _SettingsService.CultureInfo),
                               Command = ViewModel.NavigateHomeCommand
                             };
      var copyUrlToClipboardMenuItem = new UIMenuItem
                                       {
                                         Header =
                                           ResourcesLocalization.Localize(LocalizationKey.T299_Web_Browser_Copy_URL,
                                                                          _SettingsService.CultureInfo),
                                         Command = ViewModel.CopyUrlToClipboardCommand
                                       };
      var openInBrowserMenuItem = new UIMenuItem()
                                  {
                                    Header =
                                      ResourcesLocalization.Localize(LocalizationKey.T301_Web_Browser_Open_URL_In_Browser,
                                                                     _SettingsService.CultureInfo),
                                    Command = ViewModel.OpenUrlInBrowserCommand
                                  };

      if (ViewModel.IsGoBackContextMenuEntryAvailable)
      {
        var goBackMenuItem = new UIMenuItem
                             {
                               Header = ResourcesLocalization.Localize(LocalizationKey.T416_Web_Browser_Go_Back),
                               Command = ViewModel.GoBackCommand,
                               InputGestureText = ResourcesLocalization.Localize(LocalizationKey.T417_Web_Browser_Go_Back_Gesture_Alt_Left)
                             };
        contextMenu.Items.Add(goBackMenuItem);
      }
      if (ViewModel.IsGoForwardContextMenuEntryAvailable)
      {
        var goForwardMenuItem = new UIMenuItem
                                {
                                  Header = ResourcesLocalization.Localize(LocalizationKey.T740_Web_Browser_Go_Forward),
                                  Command = ViewModel.GoForwardCommand,
                                  InputGestureText = ResourcesLocalization.Localize(LocalizationKey.T741_Web_Browser_Go_Forward_Gesture_Alt_Right)
                                };
        contextMenu.Items.Add(goForwardMenuItem);
      }
      
      contextMenu.Items.Add(navigateMenuItem);
      contextMenu.Items.Add(copyUrlToClipboardMenuItem);
      contextMenu.Items.Add(openInBrowserMenuItem);

      // Only command items named copy or paste are taken over from WebView2's menu; all other
      // entries are dropped.
      foreach (var item in args.MenuItems)
      {
        if (item.Kind != CoreWebView2ContextMenuItemKind.Command)
        {
          continue;
        }
        
        if (item.Name != "copy" && item.Name != "paste")
        {
          continue;
        }

        // WPF uses '_' as its access key marker where WebView2 labels use '&', so the label is
        // converted; enabled state and shortcut text come from the native item.
        var menuItem = new UIMenuItem
        {
          Header = item.Label.Replace('&', '_'),
          InputGestureText = item.ShortcutKeyDescription,
          IsEnabled = item.IsEnabled
        };

        // Selecting the item sets SelectedCommandId, which WebView2 applies when the deferral
        // completes on menu close.
        menuItem.Click += (_, _) => { args.SelectedCommandId = item.CommandId; };

        contextMenu.Items.Add(menuItem);
      }
    }

    private async void OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Mirrors the old view model cleanup in OnDataContextChanged: cookies of visited sites are
      // deleted when requested, then the delegates are removed.
      if (ViewModel != null)
      {
        if (ViewModel.AreCleanupCookiesAfterwards)
        {
          await DeleteCookiesForVisitedSites().ConfigureAwait(false);
        }

        ViewModel.InitTaskFunc = null;
        ViewModel.ExecuteScriptFunc = null;
        ViewModel.DeleteCookiesTaskFunc = null;
        ViewModel.GetCookiesTaskFunc = null;
        ViewModel.ReloadFunc = null;
        ViewModel.LogoutFunc = null;
        ViewModel.ScrollToTopFunc = null;
        ViewModel.StoreCookiesTask = Task.CompletedTask;
      }
    }

    /// <summary>
    /// Read and written through interlocked helpers because ReloadFunc reads it from dispatched
    /// callbacks while InitializeBrowser changes it; true is stored as 1.
    /// </summary>
    private bool BrowserInitializing
    {
      get => InterlockedHelpers.GetLongThreadSafe(ref _BrowserInitializing) != 0;
      set => InterlockedHelpers.ExchangeLongThreadSafe(ref _BrowserInitializing, value ? 1 : 0);
    }

    /// <summary>
    /// Null when the DataContext does not implement IWebBrowserInverse.
    /// </summary>
    private IWebBrowserInverse ViewModel => DataContext as IWebBrowserInverse;

    /// <summary>
    /// Progress model for the download indicator: without an operation it reports no download, and
    /// with one it follows bytes, estimated end time and state until the download completes or is
    /// interrupted.
    /// </summary>
    internal class WebBrowserDownloadViewModel : UIViewModel, IUIProgressInfo
    {
      private const int _REMAINING_TIME_REFRESH_RATE_SECONDS = 5;
      private readonly WebBrowserView _Parent;
      private DelegateCommand _CancelCommand;
      private string _DownloadedFile;
      private bool _IsCancelling;
      private readonly ILogger _Logger;
      /// <summary>
      /// MinValue makes the first estimated-end-time event always pass the refresh throttle.
      /// </summary>
      private DateTime _LastTimeUpdate = DateTime.MinValue;
      /// <summary>
      /// MaxValue stands for no estimate until a download supplies one.
      /// </summary>
      private DateTime _EstimatedEndTime = DateTime.MaxValue;

      public WebBrowserDownloadViewModel(WebBrowserView parent, ISettingsServiceContract settingsService, ILoggerFactory loggerFactory)
      {
        _Parent = parent;
        _Logger = new Logger<WebBrowserView>(loggerFactory);
        settingsService.PropertyChanged += OnSettingsPropertyChanged;

        // Cancelling is allowed only while the wrapped download is in progress; cancel also sets
        // IsCancelling for the view.
        _CancelCommand = new DelegateCommand(
          () =>
          {
            _Download?.Cancel();
            IsCancelling = true;
          }, () => _Download?.State == CoreWebView2DownloadState.InProgress);
      }

      /// <summary>
      /// Chains to the idle constructor for logger, settings and cancel command, then subscribes to
      /// the download's events and takes its file name and first estimate.
      /// </summary>
      public WebBrowserDownloadViewModel(WebBrowserView parent, CoreWebView2DownloadOperation download, ISettingsServiceContract settingsService, ILoggerFactory loggerFactory) : this(parent, settingsService, loggerFactory)
      {
        _Download = download;
        _DownloadedFile = Path.GetFileName(_Download.ResultFilePath);
        download.BytesReceivedChanged += OnBytesReceivedChanged;
        download.EstimatedEndTimeChanged += OnEstimatedEndTimeChanged;
        download.StateChanged += OnStateChanged;
        _EstimatedEndTime = _Download.EstimatedEndTime;
        _Logger.LogInformation("Started download of {url} to {file}", _DownloadedFile, _Download.ResultFilePath);
      }

      private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        // CancelText and Instruction are localized, so a culture change raises their notifications
        // to refresh the texts.
        if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
        {
          OnPropertyChanged(nameof(CancelText));
          OnPropertyChanged(nameof(Instruction));
        }
      }

      private void OnStateChanged(object sender, object e)
      {
        _Logger.LogDebug("Download state changed to {state}", _Download.State);
        // At the end of the download _Download is cleared before the parent is told, so
        // IsDownloading is already false when a replacement the parent deferred is started.
        if (_Download.State is CoreWebView2DownloadState.Completed or CoreWebView2DownloadState.Interrupted)
        {
          var finishedDownload = _Download;
          _Download = null;
          _Parent.DownloadFinished(finishedDownload.ResultFilePath, finishedDownload.State);
        }

        // After each state change IsDownloading, Percentage and the cancel command's availability
        // are refreshed.
        OnPropertyChanged(nameof(IsDownloading));
        OnPropertyChanged(nameof(Percentage));
        _CancelCommand.RaiseCanExecuteChanged();
      }

      private void OnEstimatedEndTimeChanged(object sender, object e)
      {
        // Throttles estimate updates to one every five seconds. Example: with an update accepted
        // at 0 s, an event at 3 s is dropped and one at 6 s is applied.
        if ((DateTime.Now - _LastTimeUpdate).TotalSeconds < _REMAINING_TIME_REFRESH_RATE_SECONDS)
        {
          return;
        }

        _EstimatedEndTime = _Download.EstimatedEndTime;
        _Logger.LogDebug("Time estimation updated to {estimation}", TimeLeft);
        _LastTimeUpdate = DateTime.Now;
        OnPropertyChanged(nameof(Instruction));
      }

      private void OnBytesReceivedChanged(object sender, object e)
      {
        // Each received-bytes event refreshes the percentage and the instruction text.
        _Logger.LogDebug("Download progress is {currentBytes} of {totalBytes} ({percent})", _Download.BytesReceived, _Download.TotalBytesToReceive, Percentage);
        OnPropertyChanged(nameof(Percentage));
        OnPropertyChanged(nameof(Instruction));
      }

      private CoreWebView2DownloadOperation _Download;
      public bool IsDownloading => _Download != null;

      public ICommand CancelCommand => _CancelCommand;
      public string CancelText => ResourcesLocalization.Localize(LocalizationKey.T318_Web_Browser_Cancel_Download);
      public bool IsCancelling { get => _IsCancelling; private set => SetProperty(ref _IsCancelling, value); }
      /// <summary>
      /// Two line breaks separate the localized time left from the downloaded file name.
      /// </summary>
      public string Instruction => FormatTimeLeft() + Environment.NewLine + Environment.NewLine + _DownloadedFile;
      public byte? Percentage => CalculateProgress();

      string IUIMessageInfo.Caption => null;

      #region Calculations

      private string FormatTimeLeft()
      {
        return ResourcesLocalization.Localize(LocalizationKey.T319_Web_Browser_Estimated_Time_Left, TimeLeft.ToString(@"hh\:mm\:ss", CultureInfo.CurrentCulture));
      }

      /// <summary>
      /// Time left is measured from now, so it shrinks between estimate updates.
      /// </summary>
      private TimeSpan TimeLeft => _EstimatedEndTime - DateTime.Now;

      private byte? CalculateProgress()
      {
        // Example: 200 bytes expected and 50 received gives 100.0 / 200 * 50 = 25; an unknown
        // total, no download or more bytes received than expected gives 0.
        if ((_Download?.TotalBytesToReceive.HasValue ?? false))
        {
          if (_Download.TotalBytesToReceive.Value >= (ulong)_Download.BytesReceived)
          {
            return (byte)((100.0 / _Download.TotalBytesToReceive.Value) * (ulong)_Download.BytesReceived);
          }
        }

        return 0;
      }

      #endregion
    }
  }
}
