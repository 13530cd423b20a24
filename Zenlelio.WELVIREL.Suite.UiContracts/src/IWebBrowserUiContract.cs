using System.Net;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (WebBrowserViewModel).
    /// </summary>
    public interface IWebBrowserUiContract : IWebBrowser
    {
        IEnumerable<Cookie> GetSavedLoginCookies();

        Task<IEnumerable<Cookie>> GetCookiesAsync(string url);
    }
}
