namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A headered item with headered children.
    /// </summary>
    public interface IHeaderedItems : IHeadered
    {
        IReadOnlyList<IHeadered> Items { get; }
    }
}
