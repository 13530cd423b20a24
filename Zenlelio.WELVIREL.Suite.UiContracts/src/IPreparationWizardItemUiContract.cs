using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (PreparationViewModel).
    /// </summary>
    public interface IPreparationWizardItemUiContract : IUIWizardItem
    {
        Boolean IsInitialized { get; }

        Boolean ShowDetails { get; set; }

        String ZenlelioPortalLicenseActivationUrl { get; }

        ICommand OpenHyperlinkToZenlelioPortalLicenseActivationCommand { get; }
    }
}
