using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between the side panel of the request file page and its view model: where the
    /// request file was written, and a command that shows it in the file explorer.
    /// </summary>
    public interface IGenerateRequestFileSecondaryContentUiContract : IUIWizardItemSecondaryContent
    {
        string FileName { get; }

        string StorageLocation { get; }

        ICommand GoToFileCommand { get; }
    }
}
