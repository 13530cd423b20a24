namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (OnlinePortalUpdateLicenseDialogViewModel).
    /// </summary>
    public interface IOnlinePortalUpdateLicenseDialogUiContract : IUpdateLicenseDialogUiContract
    {
    }
}
