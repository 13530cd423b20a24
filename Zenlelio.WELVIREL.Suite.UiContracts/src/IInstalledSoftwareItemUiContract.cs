/*
 * Lays out the detail view of one installed software version, as a software item whose content
 * sits in a region. It groups read-only lists of tools, drivers, configurations, apps, maintenance
 * results and system-correction items. It also has commands to add configurations, refresh
 * maintenance status and go to apps, version strings for display and sorting, and flags for
 * refreshing, updating, uninstalling and dependencies.
 */
using System.Windows;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (InstalledSoftwareItemViewModel).
    /// </summary>
    public interface IInstalledSoftwareItemUiContract : ISoftwareItemUiContract, IRegionLifecycleManagement
    {
        /// <summary>
        /// Returns a Task that callers can await, unlike RefreshMaintenanceStatusCommand, whose
        /// ICommand.Execute returns void.
        /// </summary>
        Task RefreshMaintenanceStatusAsync();

        /// <summary>
        /// Also declared on IDialogSoftwareItemUiContract. It returns a Version, which compares
        /// numerically, unlike the version strings.
        /// </summary>
        Version GetSortingMajorVersionAsVersion();

        bool HasTools { get; }

        IReadOnlyList<IInstalledSolutionUiContract> Tools { get; }

        IReadOnlyList<IDriverItemUiContract> Drivers { get; }

        IReadOnlyList<IConfigurationItemUiContract> Configurations { get; }

        IReadOnlyList<ISoftwareAppUiContract> Apps { get; }

        ICommand AddNewConfigurationCommand { get; }

        ILocalizationData AddNewConfigurationDescription { get; }

        IReadOnlyList<IMaintenanceStatusItemUiContract> MaintenanceStatusResults { get; }

        IReadOnlyList<IMaintenanceCorrectSystemItemUiContract> CorrectSystemItems { get; }

        ICommand RefreshMaintenanceStatusCommand { get; }

        bool IsMaintenanceStatusRefreshing { get; }

        bool IsRefreshing { get; }

        bool MissingDependency { get; }

        IEnumerable<IUIMenuGenericItem> Menu { get; }

        bool IsRefreshingLicense { get; }

        bool IsSoftwareAdapterRunning { get; }

        string DisplayMajorVersion { get; }

        string SortingMajorVersion { get; }

        string MajorVersion { get; }

        Version Version { get; }

        string VersionString { get; }

        string DisplayVersionString { get; }

        bool IsDriversBadgeVisible { get; }

        bool IsUpdating { get; }

        bool IsUninstalling { get; }

        bool AreConfigurationsAvailable { get; }

        bool HasLegacySoftwareAdapter { get; }

        bool HasDependencies { get; }

        /// <summary>
        /// The only settable member declared here, so the view can write back which tab is shown.
        /// </summary>
        int SelectedTabIndex { get; set; }

        ICommand GotoAppsCommand { get; }

        IRegion Region { get; }

        string RegionName { get; }

        Visibility BadgeVisibility { get; }
    }
}
