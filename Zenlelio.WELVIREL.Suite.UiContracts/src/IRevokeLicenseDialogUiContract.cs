using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (RevokeLicenseDialogViewModel).
    /// </summary>
    public interface IRevokeLicenseDialogUiContract : ILicenseDialog
    {
        bool IsInitialized { get; }
    }
}
