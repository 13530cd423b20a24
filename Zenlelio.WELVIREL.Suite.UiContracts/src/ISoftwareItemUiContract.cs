namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface ISoftwareItemUiContract : IHeaderedItems
    {
        new IReadOnlyList<ISolutionUiContract> Items { get; }
    }
}
