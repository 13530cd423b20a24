/*
 * Declares the activation wizard's secondary content that switches between online and offline
 * activation and imports a license file, with flags for being enabled and initialized, for lease
 * licenses and for showing the switch and import button.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SwitchOnlineOfflineActivationSecondaryContentViewModel).
    /// </summary>
    public interface ISwitchOnlineOfflineActivationSecondaryContentUiContract : IUIWizardItemSecondaryContent
    {
        bool IsEnabled { get; }

        ICommand SwitchBetweenOnlineOfflineCommand { get; }

        ICommand ImportLicenseFileCommand { get; }

        bool IsOnline { get; set; }

        bool IsImportButtonVisible { get; }

        bool IsSwitchVisible { get; }

        bool IsInitialized { get; }

        bool AnyLeaseLicenses { get; }
    }
}
