using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AutomaticLicenseDialogViewModel).
    /// </summary>
    public interface IAutomaticLicenseDialogUiContract : ILicenseDialog
    {
        bool IsInitialized { get; }
    }
}
