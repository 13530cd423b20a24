using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AutomaticLicenseDialogViewMode).
    /// </summary>
    public interface IAutomaticLicenseDialogUiContract : ILicenseDialog
    {
        bool IsInitialized { get; }
    }
}
