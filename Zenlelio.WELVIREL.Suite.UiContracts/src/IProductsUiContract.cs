namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between the products view (region 17, the plain list beside the extended one of
    /// region 18) and the assign-license page (AssignLicenseWizardItemViewModel).
    /// </summary>
    public interface IProductsUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        IReadOnlyList<IAssignLicenseProductUiContract>? ActivatableIdsToAssign { get; }
    }
}
