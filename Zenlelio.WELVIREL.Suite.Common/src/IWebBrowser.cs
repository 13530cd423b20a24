using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Contract for an embedded web browser control
    /// </summary>
    public interface IWebBrowser : INotifyPropertyChanged
    {
        /// <summary>
        /// Event that a navigation is starting
        /// </summary>
        event Action<WebBrowserNavigationStartingEventArgs> NavigationStarting;
        /// <summary>
        /// Event that a navigation has completed
        /// </summary>
        event Action<WebBrowserNavigationCompletedEventArgs> NavigationCompleted;
        /// <summary>
        /// Event that a navigation was redirected
        /// </summary>
        event Func<WebResourceRequestedEventArgs, bool> WebResourceRequested;
        /// <summary>
        /// Event that a download has completed
        /// </summary>
        event Action<string> DownloadCompleted;
        /// <summary>
        /// Event that a download has started
        /// </summary>
        event Func<string, string> DownloadStarted;
        /// <summary>
        /// Async Task to initialize the browser object. Always call this before further loading functions
        /// </summary>
        Task InitializeAsync();
        /// <summary>
        /// Async Task to delete the cookies of the url
        /// </summary>
        Task DeleteCookiesAsync(string url);
        /// <summary>
        /// Async Task to delete all cookies
        /// </summary>
        Task DeleteAllCookiesAsync();
        /// <summary>
        /// Reloads the current URL. Note that at the end of the reload, cookies needed for login are also saved
        /// </summary>
        void Reload(bool setLoginCookies = false);
        /// <summary>
        /// Logs out from the current web page adn deletes the cookies if <see cref="AreCleanupCookiesAfterwards"/> is true
        /// </summary>
        /// <returns> Task that the logout is completed</returns>
        Task LogoutAsync();
        /// <summary>
        /// Async Task to execute a JavaScript on the current web page
        /// </summary>
        /// <param name="script">the java script to execute</param>
        Task<string> ExecuteScriptAsync(string script);
        /// <summary>
        /// Async Task to scroll to the top of the current web page
        /// </summary>
        Task ScrollToTopAsync();

        /// <summary>
        /// A Url the web browser navigates to
        /// </summary>
        string Url { get; set; }
        /// <summary>
        /// The base url the browser can be routed to. Any navigation from different base urls will cause a power off
        /// </summary>
        string BaseUrl { get; }
        /// <summary>
        /// The current offset to the top of the current web page.
        /// </summary>
        double ScrollYOffset { get; }
        /// <summary>
        /// The download location
        /// </summary>
        WebBrowserDownloadLocation DownloadFileLocation { get; }
        /// <summary>
        /// The directory path where the webbrowser downloads the file and if it exists, the file
        /// In case <see cref="DownloadFileLocation"/> is not set, then a temp folder is created
        /// </summary>
        string DownloadDirectoryPath { get; }
        /// <summary>
        /// Sets the parameters for one time redirection if <see cref="WebBrowserNavigationCompletedEventArgs.RedirectedNavigation" /> occurs
        /// </summary>
        WebBrowserRedirect? OneTimeRedirect { get; set; }
        /// <summary>
        /// If true, <see cref="LogoutAsync"/> , cookies are cleaned up afterwards, so no login is possible. If false, the login cookies are still saved and a re-login is possible 
        /// </summary>
        bool AreCleanupCookiesAfterwards { get; }
        /// <summary>
        /// Signals, whether the GoBack contextmenu entry should be enabled
        /// </summary>
        bool IsGoBackContextMenuEntryAvailable { get; }
        /// <summary>
        /// Signals, whether the GoForward contextmenu entry should be enabled
        /// </summary>
        bool IsGoForwardContextMenuEntryAvailable { get; }
        /// <summary>
        /// Signals whether the web browser is currently loading an URL
        /// </summary>
        bool IsNavigating { get; }
        /// <summary>
        /// Signals that the cookies should be deleted on initialization. Used for testing only
        /// </summary>
        bool DeleteCookiesOnInitialization { get; }
        /// <summary>
        /// True until the logout completes after <see cref="LogoutAsync"/>
        /// </summary>
        bool LogoutPending { get; }
        /// <summary>
        /// The allowed origins for a custom Webbrowser Scheme
        /// </summary>
        IList<string> CustomSchemaAllowedOrigins { get; }
        /// <summary>
        /// The Command to Navigate to browsers home url. 
        /// </summary>
        ICommand NavigateHomeCommand { get; }
        /// <summary>
        /// The Command to copy the current url to clipboard.
        /// </summary>
        ICommand CopyUrlToClipboardCommand { get; }
        /// <summary>
        /// The Command to open the current url in the default browser.
        /// </summary>
        ICommand OpenUrlInBrowserCommand { get; }
        /// <summary>
        /// The Command to navigate to the previous url in the browser history.
        /// </summary>
        ICommand GoBackCommand { get; }
        /// <summary>
        /// The Command to navigate to the next url in the browser history.
        /// </summary>
        ICommand GoForwardCommand { get; }
        /// <summary>
        /// Store cookies for the current website to working order on next start
        /// </summary>
        Task StoreCookiesTask { get; }
    }
}
