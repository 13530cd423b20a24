namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (InstalledApplicationsStepAreaViewModel).
    /// </summary>
    public interface IInstalledApplicationsStepAreaUiContract : IApplicationsStepArea
    {
        IInstalledSoftwareBundleItemUiContract SelectedItem { get; set; }

        void ScrollToTop();
    }
}
