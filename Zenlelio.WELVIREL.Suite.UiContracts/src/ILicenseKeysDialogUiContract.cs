using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseKeysDialogViewModel).
    /// </summary>
    public interface ILicenseKeysDialogUiContract : ILicenseKeysDialog
    {
        IEnumerable<ILicenseTicket> Licenses { get; }
    }
}
