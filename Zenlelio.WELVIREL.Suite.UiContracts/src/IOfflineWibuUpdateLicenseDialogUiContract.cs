namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (OfflineWibuUpdateLicenseDialogViewModel).
    /// </summary>
    public interface IOfflineWibuUpdateLicenseDialogUiContract : IUpdateLicenseDialogUiContract
    {
    }
}
