using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseUsageOptionsDialogViewModel).
    /// </summary>
    public interface ILicenseUsageOptionsDialogUiContract : ISuiteModalDialog<bool>
    {
        string Url { get; }

        System.Windows.Input.ICommand OpenCommand { get; }
    }
}
