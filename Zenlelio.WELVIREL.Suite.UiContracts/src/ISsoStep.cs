using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A step that shows a web site in a browser after single sign-on.
    /// </summary>
    public interface ISsoStep : IStep, IMainAreaItem
    {
        IWebBrowser Browser { get; }
    }
}
