namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (OnlineWibuUpdateLicenseDialogViewModel).
    /// </summary>
    public interface IOnlineWibuUpdateLicenseDialogUiContract : IUpdateLicenseDialogUiContract
    {
    }
}
