using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Side panel of the request file page once the file is written: the file's name and folder, and a
/// command that opens the file explorer on it. Non-shared: each written file gets its own panel.
/// </summary>
[ViewModelExport(typeof(IGenerateRequestFileSecondaryContentUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class GenerateRequestFileSecondaryContentViewModel : UIWizardItemSecondaryContentViewModel, IGenerateRequestFileSecondaryContentUiContract, ILazyInitialization<(string StorageLocation, string FileName)>
{
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;

    [ImportingConstructor]
    public GenerateRequestFileSecondaryContentViewModel([Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher)
    {
        _DefaultApplicationLauncher = defaultApplicationLauncher;
        GoToFileCommand = new DelegateCommand(OnGoToFile);
    }

    public void LazyInitialize((string StorageLocation, string FileName) parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        StorageLocation = parameters.StorageLocation;
        FileName = parameters.FileName;
        IsInitialized = true;
    }

    /// <summary>
    /// Given the full path of a file, the explorer opens its folder with the file selected.
    /// </summary>
    private void OnGoToFile()
    {
        _DefaultApplicationLauncher.OpenWindowsExplorer(Path.Combine(StorageLocation, FileName));
    }

    public bool IsInitialized { get; private set; }

    public string FileName { get; private set; }

    public string StorageLocation { get; private set; }

    public ICommand GoToFileCommand { get; }
}
