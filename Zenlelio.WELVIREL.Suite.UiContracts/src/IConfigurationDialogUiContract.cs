using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationDialogViewModel).
    /// </summary>
    public interface IConfigurationDialogUiContract : IConfigurationDialog
    {
        bool IsEnabled { get; }

        /// <summary>
        /// Settable by the view, and the license selection receives this flag as the isInExpertMode
        /// argument.
        /// </summary>
        bool IsInExpertMode { get; set; }

        bool IsExpertModeVisible { get; }

        bool IsRefreshing { get; }

        /// <summary>
        /// Kept apart from IsRefreshing, so app loading can be shown on its own.
        /// </summary>
        bool IsRefreshingApps { get; }

        IReadOnlyCollection<IConfigurationSolutionUiContract> Solutions { get; }

        IConfigurationSolutionUiContract SelectedSolution { get; set; }

        IConfigurationLicenseSelectionUiContract LicenseSelection { get; }

        IConfigurationAppSelectionUiContract AppSelection { get; }

        string ConfigurationName { get; set; }
    }
}
