using System.Windows;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// An item of an explorer area (a list of pages with a region each).
    /// </summary>
    public interface IExplorerAreaItem : IHeadered, IUISelectableItem, IRegionLifecycleManagement
    {
        string RegionName { get; }

        string BadgeText { get; }

        Visibility BadgeVisibility { get; }
    }
}
