using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (GetLicenseDialogViewModel).
    /// </summary>
    public interface IGetLicenseDialogUiContract : IGetLicenseDialog
    {
        IWebBrowserUiContract Browser { get; }

        void UpdateStoreUrl(string storeBaseUrl,string storeProductId);
    }
}
