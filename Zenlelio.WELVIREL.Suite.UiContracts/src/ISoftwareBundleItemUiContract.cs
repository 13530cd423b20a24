namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface ISoftwareBundleItemUiContract : IHeaderedItems, IRegionLifecycleManagement
    {
        ISoftwareItemUiContract SelectedItem { get; set; }

        new IReadOnlyList<ISoftwareItemUiContract> Items { get; }

        new string Header { get; }
    }
}
