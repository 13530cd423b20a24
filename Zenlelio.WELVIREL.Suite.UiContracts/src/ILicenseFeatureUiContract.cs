namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseFeatureViewModel).
    /// </summary>
    public interface ILicenseFeatureUiContract
    {
        string Name { get; }

        string Version { get; }

        uint Quantity { get; }
    }
}
