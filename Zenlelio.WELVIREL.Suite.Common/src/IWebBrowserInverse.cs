using System.ComponentModel;
using System.Net;

namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Per the member docs, the web browser itself calls this side of IWebBrowser. Each On* method
    /// takes the same argument and return types as the matching IWebBrowser event, for example bool
    /// for WebResourceRequested and string for DownloadStarted. Each setter-only delegate has the
    /// signature of an IWebBrowser method, for example ReloadFunc as Action&lt;bool&gt; for
    /// Reload(bool). ScrollYOffset and StoreCookiesTask are redeclared with new to add setters. The
    /// redeclared ScrollYOffset hides the inherited getter, so through an IWebBrowserInverse
    /// reference it can only be read after casting to IWebBrowser. The setter-only delegates can
    /// never be read back through this interface.
    /// </summary>
    public interface IWebBrowserInverse : IWebBrowser, INotifyPropertyChanged
    {
        /// <summary>
        /// Used by the web browser to signal that a navigation is starting
        /// </summary>
        void OnNavigationStarting(WebBrowserNavigationStartingEventArgs args);

        /// <summary>
        /// Used by the web browser to signal that a navigation is completed
        /// </summary>
        void OnNavigationCompleted(WebBrowserNavigationCompletedEventArgs args);

        /// <summary>
        /// Used by the web browser to signal that a web resource was requested
        /// </summary>
        bool OnWebResourceRequested(WebResourceRequestedEventArgs args);

        /// <summary>
        /// Used by the web browser to signal that a download is completed
        /// </summary>
        void OnDownloadCompleted(string localFilePath);

        /// <summary>
        /// Used by the web browser to signal that a download is started
        /// </summary>
        string OnDownloadStarted(string resultFilePath);
        /// <summary>
        /// Used by the browser to signal that logout was executed
        /// </summary>
        void OnLogoutExecuted();
        /// <summary>
        /// Gets all cookies from a certain url
        /// </summary>
        /// <param name="url"></param>
        /// <returns>Task that returns an Enumerable of the found cookies</returns>
        Task<IEnumerable<Cookie>> GetCookiesAsync(string url);
        /// <summary>
        /// The current offset to the top of the current web page.
        /// </summary>
        new double ScrollYOffset { set; }
        /// <summary>
        /// Async task to initialize the browser object. Always call this before further loading functions
        /// </summary>
        Func<Task> InitTaskFunc { set; }
        /// <summary>
        /// Async Task to delete the cookies of the url
        /// </summary>
        Func<string, Task> DeleteCookiesTaskFunc { set; }
        /// <summary>
        /// Gets all cookies from a certain url
        /// </summary>
        Func<string, Task<IEnumerable<Cookie>>> GetCookiesTaskFunc { set; }
        /// <summary>
        /// Reloads the current URL. At the end of the reload, cookies needed for login are also saved
        /// </summary>
        Action<bool> ReloadFunc { set; }
        /// <summary>
        /// Logs out from the current web page
        /// </summary>
        Func<Task> LogoutFunc { set; }
        /// <summary>
        /// Async Task to execute a JavaScript on the current web page
        /// </summary>
        Func<string, Task<string>> ExecuteScriptFunc { set; }
        /// <summary>
        /// Async Task to execute a navigation to the previous item in the urls list.
        /// </summary>
        Action GetGoBackFunc { set; }
        /// <summary>
        /// Async Task to execute a navigation to the next item in the urls list.
        /// </summary>
        Action GetGoForwardFunc { set; }
        /// <summary>
        /// Gets a bool representing whether executing back navigation is possible.
        /// </summary>
        Func<bool> GetCanGoBackFunc { set; }
        /// <summary>
        /// Gets a bool representing whether executing forward navigation is possible.
        /// </summary>
        Func<bool> GetCanGoForwardFunc { set; }
        /// <summary>
        /// Async Task to scroll to the top of the current web page
        /// </summary>
        Func<Task> ScrollToTopFunc { set; }
        /// <summary>
        /// Store cookies for the current website to working order on next start
        /// </summary>
        new Task StoreCookiesTask { get; set; }

        /// <summary>
        /// Gets the saved login cookies
        /// </summary>
        IEnumerable<Cookie> GetSavedLoginCookies();
    }
}
