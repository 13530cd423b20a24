using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SelectLicenseToRevokeViewModel).
    /// </summary>
    public interface ISelectLicenseToRevokeWizardItemUiContract : IUIWizardItem
    {
        bool? SelectAllRevocableProducts { get; set; }

        bool IsInitialized { get; set; }

        bool IsOnline { get; }

        IReadOnlyList<ILicenseRevocableProductUiContract> RevocableProducts { get; }

        IReadOnlyList<ILicenseRevocableProductUiContract> SelectedProducts { get; }
    }
}
