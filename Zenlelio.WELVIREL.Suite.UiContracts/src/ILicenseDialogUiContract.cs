using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseDialogViewModel).
    /// </summary>
    public interface ILicenseDialogUiContract : ILicenseDialog
    {
        bool IsInitialized { get; }
    }
}
