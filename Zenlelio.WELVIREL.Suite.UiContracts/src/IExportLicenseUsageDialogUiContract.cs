using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ExportLicenseUsageDialogViewModel).
    /// </summary>
    public interface IExportLicenseUsageDialogUiContract : ISuiteModalDialog<bool>
    {
        bool DoNotShowDialogAgain { get; set; }
    }
}
