using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SupportSecondaryContentViewModel).
    /// </summary>
    public interface ISupportSecondaryContentUiContract : IUIWizardItemSecondaryContent
    {
        ICommand CollectSupportDataCommand { get; }

        ICommand OpenCustomerSupportPageCommand { get; }

        bool IsCollectingSupportData { get; }

        bool IsEnabled { get; }
    }
}
