using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (RevokePreparationViewModel).
    /// </summary>
    public interface IRevokePreparationWizardItemUiContract : IUIWizardItem
    {
        bool IsInitialized { get; }

        bool ShowDetails { get; set; }

        string ZenlelioPortalLicenseActivationUrl { get; }

        ICommand OpenHyperlinkToZenlelioPortalLicenseActivationCommand { get; }
    }
}
