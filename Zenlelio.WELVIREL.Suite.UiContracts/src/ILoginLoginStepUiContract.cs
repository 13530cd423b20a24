using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LoginLoginStepViewModel).
    /// </summary>
    public interface ILoginLoginStepUiContract : ILoginItemStep, IMainAreaItem
    {
        IWebBrowserUiContract Browser { get; }

        bool UpdatingConfiguration { get; }

        IEnumerable<IUIMenuGenericItem> ItemsSource { get; }

        bool IsChecked { get; set; }

        bool IsCheckable { get; }

        string? InputGestureText { get; }
    }
}
