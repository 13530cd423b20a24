using System.Windows;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// An area of the applications step (installed or available software bundles).
    /// </summary>
    public interface IApplicationsStepArea : IHeadered, IUISelectableItem, IRegionLifecycleManagement
    {
        string RegionName { get; }

        string BadgeText { get; }

        Visibility BadgeVisibility { get; }

        IReadOnlyList<ISoftwareBundleItemUiContract> Items { get; }

        void OnIsSelectedChanged();

        void Update();
    }
}
