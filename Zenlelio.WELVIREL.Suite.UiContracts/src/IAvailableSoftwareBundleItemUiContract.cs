using System.Windows;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AvailableSoftwareBundleItemViewModel).
    /// </summary>
    public interface IAvailableSoftwareBundleItemUiContract : ISoftwareBundleItemUiContract
    {
        /// <summary>
        /// Updates this item from the ISoftware sequence that makes up the bundle.
        /// </summary>
        void Update(IEnumerable<ISoftware> bundle);

        string RegionName { get; }

        string Name { get; }

        Visibility BadgeVisibility { get; }

        string BadgeText { get; }

        bool HasSecurityUpdatesInOtherMajorVersions { get; }

        /// <summary>
        /// Selected entry within this bundle, settable so the view can change it.
        /// </summary>
        IAvailableSoftwareUiContract SelectedItem { get; set; }

        /// <summary>
        /// A Region together with its RegionName, which come from IRegionLifecycleManagement
        /// members elsewhere.
        /// </summary>
        IRegion Region { get; }
    }
}
