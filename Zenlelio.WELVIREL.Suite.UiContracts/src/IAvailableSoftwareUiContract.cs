using System.Windows;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AvailableSoftwareItemViewModel).
    /// </summary>
    public interface IAvailableSoftwareUiContract : ISoftwareItemUiContract, IRegionLifecycleManagement
    {
        /// <summary>
        /// Returns a Version, which compares numerically: 10.0 sorts after 9.0, while the strings
        /// "10" and "9" sort the other way.
        /// </summary>
        Version GetSortingMajorVersionAsVersion();

        ICommand OpenReleaseNotesCommand { get; }

        bool HasReleaseNotes { get; }

        IInstallButtonUiContract InstallButton { get; }

        Visibility BadgeVisibility { get; }

        string BadgeText { get; }

        /// <summary>
        /// Display, sorting and raw major versions are separate strings and need not be equal.
        /// </summary>
        string DisplayMajorVersion { get; }

        string SortingMajorVersion { get; }

        string MajorVersion { get; }

        Version Version { get; }

        string VersionString { get; }

        IEnumerable<IUIMenuGenericItem> Menu { get; }

        bool RequiresAdministrativeRights { get; }

        bool IsDownloadingReleaseNotes { get; }

        bool IsSecurityUpdateAvailable { get; }

        IRegion Region { get; }

        string RegionName { get; }
    }
}
