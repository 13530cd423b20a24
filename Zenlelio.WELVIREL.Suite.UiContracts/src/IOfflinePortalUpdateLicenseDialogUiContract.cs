namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (OfflinePortalUpdateLicenseDialogViewModel).
    /// </summary>
    public interface IOfflinePortalUpdateLicenseDialogUiContract : IUpdateLicenseDialogUiContract
    {
    }
}
