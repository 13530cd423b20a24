namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AvailableApplicationsStepAreaViewModel).
    /// </summary>
    public interface IAvailableApplicationsStepAreaUiContract : IApplicationsStepArea
    {
        new IReadOnlyList<IAvailableSoftwareBundleItemUiContract> Items { get; }

        bool IsRefreshing { get; }

        IAvailableSoftwareBundleItemUiContract SelectedItem { get; set; }

        void ScrollToTop();
    }
}
