using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SwitchOnlineOfflineRevocationSecondaryContentViewModel).
    /// </summary>
    public interface ISwitchOnlineOfflineRevocationSecondaryContentUiContract : IUIWizardItemSecondaryContent
    {
        bool IsEnabled { get; }

        ICommand SwitchBetweenOnlineOfflineCommand { get; }

        bool IsOnline { get; set; }

        bool IsInitialized { get; }

        bool AnyLeaseLicenses { get; }
    }
}
