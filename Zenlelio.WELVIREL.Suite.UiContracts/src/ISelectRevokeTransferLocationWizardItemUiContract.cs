namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SelectRevokeTransferLocationViewModel).
    /// </summary>
    public interface ISelectRevokeTransferLocationWizardItemUiContract : ISelectTransferLocationWizardItemUiContract
    {
        IReadOnlyList<ILicenseRevocableProductUiContract> Products { get; }
    }
}
