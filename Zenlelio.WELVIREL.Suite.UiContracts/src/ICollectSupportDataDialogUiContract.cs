using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (CollectSupportDataDialogViewModel).
    /// </summary>
    public interface ICollectSupportDataDialogUiContract : ICollectSupportDataDialog
    {
        ICommand SelectPathCommand { get; }

        ICommand AddAdditionalFilesCommand { get; }

        /// <summary>
        /// Takes the path string of the entry to remove from AdditionalFiles.
        /// </summary>
        ICommand<string> RemoveAdditionalFileCommand { get; }

        ICommand OpenTermsAndConditionsCommand { get; }

        string FolderPath { get; set; }

        bool AreTermsAndConditionsAccepted { get; set; }

        string FileName { get; set; }

        string Description { get; set; }

        string FilePath { get; set; }

        /// <summary>
        /// Read-only to the view, so changes go through the commands or OnFilesDropped.
        /// </summary>
        IReadOnlyObservableCollection<string> AdditionalFiles { get; }

        bool IsEnabled { get; }

        /// <summary>
        /// Receives the dropped paths as a sequence, which may be empty.
        /// </summary>
        void OnFilesDropped(IEnumerable<string> files);
    }
}
