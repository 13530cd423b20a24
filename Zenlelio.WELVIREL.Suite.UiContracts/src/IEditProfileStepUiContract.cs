using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (EditProfileStepViewModel).
    /// </summary>
    public interface IEditProfileStepUiContract : ILoginItemStep, IMainAreaItem
    {
        IWebBrowserUiContract Browser { get; }

        IEnumerable<IUIMenuGenericItem> ItemsSource { get; }

        bool IsChecked { get; set; }

        bool IsCheckable { get; }

        string? InputGestureText { get; }
    }
}
