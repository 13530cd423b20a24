namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentNewsViewModel).
    /// </summary>
    public interface IContentNewsUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        void ResetView();

        bool IsApplicationAreaVisible { get; set; }

        IWebBrowserUiContract Browser { get; }

        bool IsInitialized { get; }
    }
}
