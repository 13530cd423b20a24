namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ApplicationsStepViewModel).
    /// </summary>
    public interface IApplicationsStepUiContract : IStep, IHeaderedItems, IMainAreaItem
    {
        Task RefreshAsync();

        string Name { get; }

        bool IsRefreshing { get; }

        IActiveSoftwareInstallationUiContract ActiveSoftwareInstallation { get; }

        bool IsExecutingSuiteUpdate { get; }

        bool IsElevationServiceAvailable { get; }

        /// <summary>
        /// Nullable, because there may be no selected solution.
        /// </summary>
        ISolutionUiContract? SelectedSolution { get; }

        /// <summary>
        /// Hides IHeaderedItems.Items with `new`, so a caller typed as IHeaderedItems gets the base
        /// getter, not this one.
        /// </summary>
        new IReadOnlyList<IApplicationsStepArea> Items { get; }

        IApplicationsStepArea SelectedItem { get; set; }
    }
}
