/*
 * Lays out the wizard page for importing license files. The names of the files to import sit in a
 * thread-safe observable collection, files can be passed in through OnFilesDropped, and
 * RemoveCommand takes a string argument.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ImportLicenseWizardItemViewModel).
    /// </summary>
    public interface IImportLicenseWizardItemUiContract : IUIWizardItem
    {
        void OnFilesDropped(IEnumerable<string> files);

        bool IsInitialized { get; }

        ICommand AddFileToImportCommand { get; }

        IThreadSafeObservableCollection<string> ImportFileNames { get; }

        ICommand<string> RemoveCommand { get; }
    }
}
