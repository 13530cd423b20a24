using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SelectBaseTransferLocationViewModel).
    /// </summary>
    public interface ISelectTransferLocationWizardItemUiContract : IUIWizardItem
    {
        bool IsInitialized { get; }

        string FolderPath { get; set; }

        ILocalizationData InvalidFolderPathMessage { get; }

        ICommand SelectPathCommand { get; }
    }
}
