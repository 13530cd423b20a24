/*
 * Connects a browser view control with the rest of the suite through a view model that holds the
 * current URL, navigation state, options, download directory and commands. The control side pushes
 * its abilities in as delegates through the IWebBrowserInverse setters (initialization, cookies,
 * reload, logout, back and forward) and reports navigation, resource requests and logout back
 * through the explicit On methods. The public async methods call those delegates and fall back to
 * a null result, a no-op or a pending flag when a delegate is missing. LazyInitialize must run
 * once to take the base URL and options and to resolve a download directory. InitializeAsync may
 * run before the control has supplied its init delegate, and then waits for that delegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
///     Represents the View Model of the WebBrowser.
/// </summary>
[ViewModelExport(typeof(IWebBrowserUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class WebBrowserViewModel : ValidationViewModel, IWebBrowserInverse, IWebBrowserUiContract,
    ILazyInitialization<(string baseUrl, bool areCleanupCookiesAfterwards, bool deleteCookiesOnInitialization,
        WebBrowserDownloadLocation downloadFileLocation, bool isGoBackContextMenuEntryAvailable,
        bool isGoForwardContextMenuEntryAvailable, IList<string> extraParams)>
{
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
    private readonly IRegistryServiceContract _RegistryService;
    private readonly ILogger<WebBrowserViewModel> _Logger;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteProtocolServiceContract _SuiteProtocolService;
    private readonly INetworkStateServiceContract _NetworkStateService;
    private readonly IFileServiceContract _FileService;

    /// <summary>
    /// Wires the services and builds the commands; only back, forward and open-in-browser get a
    /// CanExecute check, so home and copy are always enabled.
    /// </summary>
    [ImportingConstructor]
    public WebBrowserViewModel(
        IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
        IRegistryServiceContract registryService,
        ILoggerFactory loggerFactory,
        IEnvironmentServiceContract environmentService,
        ISettingsServiceContract settingsService,
        ISuiteProtocolServiceContract suiteProtocolService,
        INetworkStateServiceContract networkStateService,
        IFileServiceContract fileService)
    {
        _DefaultApplicationLauncher = defaultApplicationLauncher;
        _RegistryService = registryService;
        // The logger is built from the factory here, so its category is this view model's type.
        _Logger = new Logger<WebBrowserViewModel>(loggerFactory);
        _EnvironmentService = environmentService;
        _SettingsService = settingsService;
        _SuiteProtocolService = suiteProtocolService;
        _NetworkStateService = networkStateService;
        _FileService = fileService;

        // The back and forward commands are kept in typed fields so later code can call
        // RaiseCanExecuteChanged when the control's delegates or the navigation state change.
        _GoBackCommand = new DelegateCommand(OnGoBack, CanGoBack);
        _GoForwardCommand = new DelegateCommand(OnGoForward, CanGoForward);
        NavigateHomeCommand = new DelegateCommand(NavigateToBaseUrl);
        CopyUrlToClipboardCommand = new DelegateCommand(CopyUrlToClipboard);
        OpenUrlInBrowserCommand = new DelegateCommand(OpenUrlInBrowser, CanOpenUrlInBrowser);
    }

    /// <summary>
    /// Caches the task from the control's init delegate, so repeated InitializeAsync calls await
    /// one run instead of starting the initialization again.
    /// </summary>
    private Task _InitTask;
    private string _Url;
    private bool _IsNavigating;
    private bool _DeleteCookiesOnInitialization;
    private bool _AreCleanupCookiesAfterwards;
    private bool _IsGoBackContextMenuEntryAvailable;
    private bool _IsGoForwardContextMenuEntryAvailable;

    /// <summary>
    /// Set by LogoutAsync when no control is attached yet, and cleared only when the control
    /// reports through OnLogoutExecuted.
    /// </summary>
    private bool _LogoutPending;
    private Func<Task> _InitTaskFunc;
    private Func<string, Task> _DeleteCookiesTaskFunc;
    private Func<string, Task<IEnumerable<Cookie>>> _GetCookiesTaskFunc;
    private Action<bool> _ReloadFunc;
    private Func<Task> _LogoutFunc;
    private double _ScrollYOffset;
    private Func<string, Task<string>> _ExecuteScriptFunc;
    private Action _GetGoBackFunc;
    private Action _GetGoForwardFunc;
    private Func<bool> _GetCanGoBackFunc;
    private Func<bool> _GetCanGoForwardFunc;

    private readonly DelegateCommand _GoBackCommand;
    private readonly DelegateCommand _GoForwardCommand;

    private Func<Task> _ScrollToTopFunc;
    /// <summary>
    /// Lets InitializeAsync wait until the control hands over its init delegate; it is completed by
    /// the InitTaskFunc setter.
    /// </summary>
    private TaskCompletionSource<bool> _IsInitTaskFuncSet;

    public event Action<WebBrowserNavigationStartingEventArgs> NavigationStarting;
    public event Action<WebBrowserNavigationCompletedEventArgs> NavigationCompleted;
    /// <summary>
    /// When several handlers are attached, the multicast invoke returns only the last handler's
    /// result.
    /// </summary>
    public event Func<WebResourceRequestedEventArgs, bool> WebResourceRequested;
    public event Action<string> DownloadCompleted;
    /// <summary>
    /// The string returned by the handler becomes the result of OnDownloadStarted; with no handler
    /// that result is null.
    /// </summary>
    public event Func<string, string> DownloadStarted;

    /// <summary>
    /// Filled from the extraParams item of the LazyInitialize tuple.
    /// </summary>
    public IList<string> CustomSchemaAllowedOrigins { get; private set; }

    [ExcludeFromCodeCoverage]
    public string Url
    {
        get => _Url;
        set
        {
            var prevUrl = _Url;
            // The comparison ignores case, so a value differing from the current URL only in
            // letter case changes nothing and raises no notification.
            if (!string.Equals(_Url, value, StringComparison.InvariantCultureIgnoreCase))
            {
                _Url = value;
                // While IsNavigating is true the field is updated silently, so URLs taken over
                // from a navigation the control already started raise no Url change.
                if (!IsNavigating)
                    OnPropertyChanged(nameof(Url));
                // The first non-empty URL also becomes the base URL; it writes the field directly,
                // so no BaseUrl notification is raised, and it overwrites a base URL set earlier
                // by LazyInitialize if Url was still null then.
                if (string.IsNullOrEmpty(prevUrl))
                    _BaseUrl = _Url;
            }
            else
            {
                // Example: with _Url "about:blank", assigning "ABOUT:BLANK" takes this branch and
                // sets the base URL to "about:blank".
                if (prevUrl == "about:blank")
                    _BaseUrl = _Url;
            }
        }
    }

    public double ScrollYOffset
    {
        get => _ScrollYOffset;
        set => SetProperty(ref _ScrollYOffset, value);
    }

    public WebBrowserDownloadLocation DownloadFileLocation { get; private set; }

    public string DownloadDirectoryPath { get; private set; }

    
    private string _BaseUrl;

    [ExcludeFromCodeCoverage]
    public string BaseUrl
    {
        get => _BaseUrl;
        private set => SetProperty(ref _BaseUrl, value);
    }

    [ExcludeFromCodeCoverage]
    public WebBrowserRedirect? OneTimeRedirect { get; set; }

    [ExcludeFromCodeCoverage]
    public bool IsNavigating
    {
        get => _IsNavigating;
        private set => SetProperty(ref _IsNavigating, value);
    }

    [ExcludeFromCodeCoverage]
    public bool DeleteCookiesOnInitialization
    {
        get => _DeleteCookiesOnInitialization;
        private set => SetProperty(ref _DeleteCookiesOnInitialization, value);
    }

    [ExcludeFromCodeCoverage]
    public bool AreCleanupCookiesAfterwards
    {
        get => _AreCleanupCookiesAfterwards;
        private set => SetProperty(ref _AreCleanupCookiesAfterwards, value);
    }

    [ExcludeFromCodeCoverage]
    public bool IsGoBackContextMenuEntryAvailable
    {
        get => _IsGoBackContextMenuEntryAvailable;
        private set => SetProperty(ref _IsGoBackContextMenuEntryAvailable, value);
    }

    [ExcludeFromCodeCoverage]
    public bool IsGoForwardContextMenuEntryAvailable
    {
        get => _IsGoForwardContextMenuEntryAvailable;
        private set => SetProperty(ref _IsGoForwardContextMenuEntryAvailable, value);
    }

    [ExcludeFromCodeCoverage]
    public bool LogoutPending
    {
        get => _LogoutPending;
        private set => SetProperty(ref _LogoutPending, value);
    }

    public ICommand NavigateHomeCommand { get; }

    public ICommand CopyUrlToClipboardCommand { get; }

    public ICommand OpenUrlInBrowserCommand { get; }

    public ICommand GoBackCommand => _GoBackCommand;

    public ICommand GoForwardCommand => _GoForwardCommand;

    /// <summary>
    /// Runs once: the IsInitialized guard makes later calls no-ops, while a Custom download
    /// location throws in SetDownloadDirectory before the flag is set, so a later call runs the
    /// whole setup again.
    /// </summary>
    public void LazyInitialize(
        (string baseUrl, bool areCleanupCookiesAfterwards, bool deleteCookiesOnInitialization,
        WebBrowserDownloadLocation downloadFileLocation, bool isGoBackContextMenuEntryAvailable,
        bool isGoForwardContextMenuEntryAvailable,
        IList<string> extraParams) parameters)
    {
        if (IsInitialized)
            return;

        BaseUrl = parameters.baseUrl;

        // Only a blank page is replaced by the base URL; since the previous URL is then not empty,
        // the Url setter leaves the base URL as it is.
        if (string.Equals(Url, "about:blank", StringComparison.InvariantCultureIgnoreCase))
            Url = BaseUrl;

        AreCleanupCookiesAfterwards = parameters.areCleanupCookiesAfterwards;
        DeleteCookiesOnInitialization = parameters.deleteCookiesOnInitialization;
        DownloadFileLocation = parameters.downloadFileLocation;
        IsGoBackContextMenuEntryAvailable = parameters.isGoBackContextMenuEntryAvailable;
        IsGoForwardContextMenuEntryAvailable = parameters.isGoForwardContextMenuEntryAvailable;
        CustomSchemaAllowedOrigins = parameters.extraParams;

        // Must follow the assignment of DownloadFileLocation, because the directory choice depends
        // on it.
        SetDownloadDirectory();

        IsInitialized = true;
        _Logger.LogTrace("ViewModel is lazy initialized");
    }

    [ExcludeFromCodeCoverage]
    public async Task InitializeAsync()
    {
        // With no init delegate yet, the call waits on the completion source until the control
        // sets InitTaskFunc.
        if (_InitTaskFunc == null)
        {
            _Logger.LogTrace("Init func is null");

            // Concurrent waiters share the pending source; a completed one left from an earlier
            // wait is replaced, so this wait does not end at once.
            if (_IsInitTaskFuncSet == null || _IsInitTaskFuncSet.Task.IsCompleted)
                _IsInitTaskFuncSet = new TaskCompletionSource<bool>();
            // A completed wait that still finds no delegate throws; this happens outside the try
            // below, so the exception reaches the caller instead of being logged and swallowed.
            if (!await _IsInitTaskFuncSet.Task.ConfigureAwait(false) || _InitTaskFunc == null)
            {
                _Logger.LogError("Could not init browser: Init task func is not set");

                throw new NullReferenceException("Init task func is not set");
            }

            // Clearing the source lets a later missing delegate start a fresh wait.
            _IsInitTaskFuncSet = null;
        }

        // Errors from the control's initialization are logged and swallowed, so callers cannot
        // tell success from failure; a faulted cached task is awaited again, and logged again, on
        // every later call.
        try
        {
            if (_InitTask == null)
                _InitTask = _InitTaskFunc();

            await _InitTask.ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Error during Browser initialization");
        }

        _Logger.LogTrace("Browser initialized");
    }

    [ExcludeFromCodeCoverage]
    public Task DeleteCookiesAsync(string url)
    {
        // Without a delete delegate this returns a null Task, not a completed one, so callers must
        // check the result before awaiting it.
        return _DeleteCookiesTaskFunc?.Invoke(url);
    }

    [ExcludeFromCodeCoverage]
    bool IWebBrowserInverse.OnWebResourceRequested(WebResourceRequestedEventArgs args)
    {
        // With no subscriber the request is reported as not handled (false).
        return WebResourceRequested?.Invoke(args) ?? false;
    }

    [ExcludeFromCodeCoverage]
    void IWebBrowserInverse.OnNavigationStarting(WebBrowserNavigationStartingEventArgs args)
    {
        // Suite protocol links never navigate: they go to the protocol service and are cancelled
        // even when parsing or execution fails, and IsNavigating stays unchanged for them.
        if (_SuiteProtocolService.IsSeltenixProtocol(args.Uri))
        {
            _Logger.LogTrace("try to execute to zqs link");

            if (!_SuiteProtocolService.ParseAndExecute(args.Uri, false))
            {
                _Logger.LogWarning("Could not parse or execute {uri}", args.Uri);
            }

            args.Cancel = true;
        }
        else
        {
            // Handlers run first and may set Cancel; IsNavigating is set before Url, so the Url
            // setter stores the new address without a change notification.
            NavigationStarting?.Invoke(args);

            IsNavigating = true;

            if (!args.Cancel)
                Url = args.Uri;

            // Only the back command is refreshed here; the forward command is refreshed only when
            // its delegates are set.
            _GoBackCommand.RaiseCanExecuteChanged();
        }
    }

    [ExcludeFromCodeCoverage]
    void IWebBrowserInverse.OnNavigationCompleted(WebBrowserNavigationCompletedEventArgs args)
    {
        // Cleared before the handlers run, so they already see the finished state.
        IsNavigating = false;

        NavigationCompleted?.Invoke(args);

        _GoBackCommand.RaiseCanExecuteChanged();
    }

    [ExcludeFromCodeCoverage]
    void IWebBrowserInverse.OnLogoutExecuted()
    {
        _Logger.LogDebug("Log out in browser executed resetting pending log out");

        LogoutPending = false;
    }

    /// <summary>
    /// Public read access to the task the control stores through the explicit interface property.
    /// </summary>
    public Task StoreCookiesTask => ((IWebBrowserInverse)this).StoreCookiesTask;

    [ExcludeFromCodeCoverage]
    Task IWebBrowserInverse.StoreCookiesTask { get; set; }

    [ExcludeFromCodeCoverage]
    Func<Task> IWebBrowserInverse.InitTaskFunc
    {
        set
        {
            // The pending wait in InitializeAsync is completed only when SetProperty reports a
            // change; setting the same delegate again does not complete it.
            if (SetProperty(ref _InitTaskFunc, value))
                _IsInitTaskFuncSet?.SetResult(true);
        }
    }

    [ExcludeFromCodeCoverage]
    Func<string, Task> IWebBrowserInverse.DeleteCookiesTaskFunc
    {
        set => SetProperty(ref _DeleteCookiesTaskFunc, value);
    }

    [ExcludeFromCodeCoverage]
    Func<string, Task<IEnumerable<Cookie>>> IWebBrowserInverse.GetCookiesTaskFunc
    {
        set => SetProperty(ref _GetCookiesTaskFunc, value);
    }

    [ExcludeFromCodeCoverage]
    Action<bool> IWebBrowserInverse.ReloadFunc
    {
        set => SetProperty(ref _ReloadFunc, value);
    }

    [ExcludeFromCodeCoverage]
    Func<Task> IWebBrowserInverse.LogoutFunc
    {
        set => SetProperty(ref _LogoutFunc, value);
    }

    public Func<string, Task<string>> ExecuteScriptFunc
    {
        set => SetProperty(ref _ExecuteScriptFunc, value);
    }

    [ExcludeFromCodeCoverage]
    public Task DeleteAllCookiesAsync()
    {
        return _DeleteCookiesTaskFunc?.Invoke(string.Empty);
    }

    [ExcludeFromCodeCoverage]
    public IEnumerable<Cookie> GetSavedLoginCookies()
    {
        return _SettingsService.GetCookiesSettings();
    }

    [ExcludeFromCodeCoverage]
    public async Task LogoutAsync()
    {
        // Without a control logout delegate the logout is deferred by setting LogoutPending, which
        // stays set until the control calls OnLogoutExecuted.
        if (_LogoutFunc is not null)
        {
            _Logger.LogDebug("Executing browser log out");
            await _LogoutFunc().ConfigureAwait(false);
        }
        else
        {
            _Logger.LogDebug("Browser not available setting log out pending for next browser visit");
            LogoutPending = true;
        }
    }

    [ExcludeFromCodeCoverage]
    public Task<IEnumerable<Cookie>> GetCookiesAsync(string url)
    {
        // Returns a null Task when the control has not set its cookie delegate.
        return _GetCookiesTaskFunc?.Invoke(url);
    }

    [ExcludeFromCodeCoverage]
    public async Task<string> ExecuteScriptAsync(string script)
    {
        // Unlike the cookie methods, this always returns a task, whose result is null when no
        // script delegate is set.
        if (_ExecuteScriptFunc is not null)
        {
            return await _ExecuteScriptFunc(script).ConfigureAwait(false);
        }

        return null;
    }

    [ExcludeFromCodeCoverage]
    public async Task ScrollToTopAsync()
    {
        if (_ScrollToTopFunc is not null)
        {
            await _ScrollToTopFunc().ConfigureAwait(false);
        }
    }

    [ExcludeFromCodeCoverage]
    public Func<Task> ScrollToTopFunc
    {
        set => SetProperty(ref _ScrollToTopFunc, value);
    }

    [ExcludeFromCodeCoverage]
    public void Reload(bool setLoginCookies = false)
    {
        // Does nothing until the control has set its reload delegate.
        _ReloadFunc?.Invoke(setLoginCookies);
    }

    [ExcludeFromCodeCoverage]
    Action IWebBrowserInverse.GetGoBackFunc
    {
        set
        {
            // Setting a new back or forward delegate refreshes the matching command, so buttons
            // bound to it are re-evaluated right away.
            if (SetProperty(ref _GetGoBackFunc, value))
                _GoBackCommand.RaiseCanExecuteChanged();
        }
    }

    [ExcludeFromCodeCoverage]
    Action IWebBrowserInverse.GetGoForwardFunc
    {
        set
        {
            if (SetProperty(ref _GetGoForwardFunc, value))
            {
                _GoForwardCommand.RaiseCanExecuteChanged();
            }
        }
    }

    [ExcludeFromCodeCoverage]
    Func<bool> IWebBrowserInverse.GetCanGoBackFunc
    {
        set
        {
            if (SetProperty(ref _GetCanGoBackFunc, value))
                _GoBackCommand.RaiseCanExecuteChanged();
        }
    }

    [ExcludeFromCodeCoverage]
    Func<bool> IWebBrowserInverse.GetCanGoForwardFunc
    {
        set
        {
            if (SetProperty(ref _GetCanGoForwardFunc, value))
                _GoForwardCommand.RaiseCanExecuteChanged();
        }
    }

    [ExcludeFromCodeCoverage]
    public void OnDownloadCompleted(string localFilePath)
    {
        DownloadCompleted?.Invoke(localFilePath);
    }

    [ExcludeFromCodeCoverage]
    public string OnDownloadStarted(string resultFilePath)
    {
        // Returns the handler's path, or null when no one is subscribed.
        return DownloadStarted?.Invoke(resultFilePath);
    }

    /// <summary>
    /// Picks the browser download directory in three steps: a base path from the configured
    /// location, a mapped drive turned into its UNC form, then an access check that falls back to
    /// the suite user directory.
    /// </summary>
    private void SetDownloadDirectory()
    {
        _Logger.LogDebug("Set browser download directory");
        string path;
        switch (DownloadFileLocation)
        {
            case WebBrowserDownloadLocation.Download:
                var downloadsDirectory = _EnvironmentService.UserDownloadsDirectory;
                // A missing user downloads directory falls back to the suite temp directory, which
                // is also the default for every other location but Custom.
                if (downloadsDirectory == null)
                {
                    path = _EnvironmentService.SuiteTempDirectory;
                    _Logger.LogWarning(
                        "The download location for the WebView cannot be properly initialized because the user download location doesn't exist or is not reachable");
                }
                else
                {
                    path = downloadsDirectory;
                }

                break;
            case WebBrowserDownloadLocation.Custom:
                throw new NotSupportedException("Custom download locations feature is currently not implemented.");
            default:
                path = _EnvironmentService.SuiteTempDirectory;
                break;
        }

        // In case the downloads location is a mapped network drive, replace the path with the UNC-path in order to avoid issues.
        if (!PathHelpers.IsUncPath(path))
        {
            _Logger.LogDebug("Check if download directory path is as network drive mapping");
            var driveLetter = PathHelpers.GetDriveLetter(path);
            var rootDirectoryPath = Path.GetPathRoot(path);
            string restPath = null;
            if (!string.IsNullOrEmpty(rootDirectoryPath)) restPath = path.Substring(rootDirectoryPath.Length);
            var uncPath = _RegistryService.GetCurrentUserNetworkDriveUncPath(driveLetter);
            if (!string.IsNullOrEmpty(uncPath)) path = string.IsNullOrEmpty(restPath) ? uncPath : Path.Combine(uncPath, restPath);
        }

        // -1 marks "not checked"; if the check throws before writing a level, this value remains
        // and the path counts as invalid.
        var iLevelOfAccess = -1;
        try
        {
            _Logger.LogDebug("Check access for download directory");
            // Checks if the path exists and if the user has the authorization to save the content here.
            DirectoryHelpers.CheckDirectoryAccess(path, FileSystemRights.Modify, out iLevelOfAccess);
        }
        catch (Exception exc)
        {
            _Logger.LogError(exc, "Error during access check for the download directory during browser initialization");
        }

        // A negative level and a level of zero both end in the suite user directory; only a
        // positive level keeps the chosen path, and the fallback directory is taken without a
        // second check.
        if (iLevelOfAccess < 0)
        {
            // Path is invalid, make temporary downloads directory (independent user)
            path = _EnvironmentService.SuiteAppUserDirectory;
            _Logger.LogWarning("The download directory for the Browser does not exist");
        }

        // If there are no access rights to the directory in question, the temporary user downloads directory will be set.
        if (iLevelOfAccess == 0)
        {
            // Path exists but no modify access, set path in user downloads directory
            path = _EnvironmentService.SuiteAppUserDirectory;
            _Logger.LogWarning(
                "Access authorization for the download directory '{path}' for the Browser is insufficient. is set to ",
                path);
        }

        DownloadDirectoryPath = path;
    }

    private void OnGoBack()
    {
        _GetGoBackFunc?.Invoke();
    }

    private void OnGoForward()
    {
        _GetGoForwardFunc?.Invoke();
    }

    private bool CanGoBack()
    {
        // Both delegates must be present; a missing CanGoBack delegate yields null, which the
        // comparison with true turns into false.
        return _GetGoBackFunc is not null && _GetCanGoBackFunc?.Invoke() == true;
    }

    private bool CanGoForward()
    {
        return _GetGoForwardFunc is not null && _GetCanGoForwardFunc?.Invoke() == true;
    }

    private void NavigateToBaseUrl()
    {
        // If the URL already equals the base URL ignoring case, the setter changes nothing, so no
        // navigation is triggered.
        Url = _BaseUrl;
    }

    private void CopyUrlToClipboard()
    {
        Clipboard.SetText(Url);
    }

    private void OpenUrlInBrowser()
    {
        // Same guard as CanOpenUrlInBrowser, repeated because Execute can be called without
        // checking CanExecute.
        if (!string.IsNullOrEmpty(Url) && Url != "about:blank")
        {
                // In a service-only connection state just existing local files are opened, through
                // the offline HTML launcher; any other URL is only logged and not opened.
                if (_NetworkStateService.InternetConnectionState ==
                    NetworkState.ServiceConnectionOnly)
                {
                    // browser tries to open a local *.html file in the context of a internet-less session but has now access to the underlying server
                    // cannot open in the internal browser due to security restrictions.
                    var itemUri = new Uri(Url);
                if (itemUri.IsFile &&
                    _FileService.Exists(itemUri.LocalPath))
                {
                    _DefaultApplicationLauncher.OpenOfflineHtmlPage(itemUri.LocalPath);
                    _Logger.LogTrace("Open offline page in external browser: {uri}", Url);

                    return;
                }

                _Logger.LogWarning("Could not open offline page in external browser: {uri}", Url);

                return;
            }

            // In every other network state the URL goes to the default system browser.
            _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(Url, null);
        }
    }

    private bool CanOpenUrlInBrowser()
    {
        return !string.IsNullOrEmpty(Url) && Url != "about:blank";
    }
}
