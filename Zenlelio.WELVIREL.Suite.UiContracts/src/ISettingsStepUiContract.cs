using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SettingsStepViewModel).
    /// </summary>
    public interface ISettingsStepUiContract : IStep, IHeaderedItems
    {
        new IReadOnlyObservableCollection<ISettingsStepItem> Items { get; }

        ISettingsStepItem SelectedItem { get; set; }

        double ExplorerAreaWidth { get; set; }
    }
}
