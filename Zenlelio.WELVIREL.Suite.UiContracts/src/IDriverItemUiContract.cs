/*
 * Lays out a driver entry as a headered item whose content sits in a region. It has installation,
 * update and security-update flags, installed and available versions, localized action texts and
 * messages with an icon, a menu, install and cancel commands, and a badge visibility.
 */
using System.Windows;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (DriverItemViewModel).
    /// </summary>
    public interface IDriverItemUiContract : IHeadered, IRegionLifecycleManagement
    {
        bool IsInstalled { get; }

        bool IsSecurityUpdateAvailable { get; }

        bool IsUpdateAvailable { get; }

        bool IsUpdating { get; }

        IEnumerable<IUIMenuGenericItem> Menu { get; }

        ILocalizationData ActionTitle { get; }

        ILocalizationData ActionDescription { get; }

        ICommand InstallCommand { get; }

        ICommand CancelCommand { get; }

        ILocalizationData ShortMessage { get; }

        ILocalizationData LongMessage { get; }

        /// <summary>
        /// Typed as the base Enum, so any icon enumeration can be returned and the view has to deal
        /// with the concrete type.
        /// </summary>
        Enum MessageIcon { get; }

        bool RequiresAdministrativeRights { get; }

        IRegion Region { get; }

        string RegionName { get; }

        /// <summary>
        /// A WPF Visibility rather than a bool, so it can be bound directly to an element's
        /// visibility.
        /// </summary>
        Visibility BadgeVisibility { get; }

        string InstalledVersion { get; }

        string AvailableVersion { get; }
    }
}
