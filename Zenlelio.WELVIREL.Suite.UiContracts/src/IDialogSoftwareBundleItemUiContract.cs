namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (DialogSoftwareBundleItemViewModel).
    /// </summary>
    public interface IDialogSoftwareBundleItemUiContract : IHeaderedItems
    {
        IReadOnlyList<IDialogSoftwareItemUiContract> Items { get; }

        string Name { get; }

        IDialogSoftwareItemUiContract SelectedItem { get; set; }
    }
}
