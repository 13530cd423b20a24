using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (UpdateLicenseDialogViewModel).
    /// </summary>
    public interface IUpdateLicenseDialogUiContract : ISuiteModalDialog<Boolean>
    {
        Boolean ShowDetails { get; set; }

        String Url { get; }

        ICommand OpenCommand { get; }
    }
}
