namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SelectActivateTransferLocationViewModel).
    /// </summary>
    public interface ISelectActivateTransferLocationWizardItemUiContract : ISelectTransferLocationWizardItemUiContract
    {
        IReadOnlyList<IAssignLicenseProductUiContract> ActivatableIdsToAssign { get; }
    }
}
