namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// An item that owns a region below the region of its parent.
    /// </summary>
    public interface IRegionLifecycleManagement
    {
        IRegion Region { get; }

        bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null);

        Task<bool> OnClosingAsync();
    }
}
