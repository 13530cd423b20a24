using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A page of the settings step; pages are ordered by Index and may hold pages of their own.
    /// </summary>
    public interface ISettingsStepItem : IExplorerAreaItem, IHeaderedItems, IMainAreaItem, IUiContract
    {
        int Index { get; }

        new IReadOnlyObservableCollection<ISettingsStepItem> Items { get; }
    }
}
