/*
 * Lays out a software entry of a dialog: its solution items and configurations, version strings
 * for display and sorting, a tab index the view can set, and refresh and availability flags.
 */
namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (DialogSoftwareItemViewModel).
    /// </summary>
    public interface IDialogSoftwareItemUiContract : IHeaderedItems
    {
        /// <summary>
        /// Has the same name as IHeadered Items from IHeaderedItems but a different element type,
        /// so it hides the inherited member and an implementation must supply both.
        /// </summary>
        IReadOnlyList<IDialogSolutionItemUiContract> Items { get; }

        string DisplayMajorVersion { get; }

        string SortingMajorVersion { get; }

        string MajorVersion { get; }

        string? VersionString { get; }

        string? DisplayVersionString { get; }

        IReadOnlyList<IDialogConfigurationItemUiContract> Configurations { get; }

        int SelectedTabIndex { get; set; }

        bool IsRefreshingLicense { get; }

        bool AreConfigurationsAvailable { get; }

        /// <summary>
        /// Returns a Version, which compares numerically, unlike the SortingMajorVersion string.
        /// </summary>
        Version GetSortingMajorVersionAsVersion();
    }
}
