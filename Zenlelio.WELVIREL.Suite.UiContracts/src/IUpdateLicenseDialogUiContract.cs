using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (UpdateLicenseDialogViewModel). Its view model is
    /// abstract: the view models are exported for the online/offline contracts derived from it.
    /// </summary>
    [ExcludeFromUIContracts]
    public interface IUpdateLicenseDialogUiContract : ISuiteModalDialog<Boolean>
    {
        Boolean ShowDetails { get; set; }

        String Url { get; }

        ICommand OpenCommand { get; }
    }
}
