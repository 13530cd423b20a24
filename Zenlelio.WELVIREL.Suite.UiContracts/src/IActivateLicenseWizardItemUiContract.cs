using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ActivateLicenseWizardItemViewModel).
    /// </summary>
    public interface IActivateLicenseWizardItemUiContract : IUIWizardItem
    {
        double Progress { get; }

        /// <summary>
        /// May be null, so the view must handle an empty wizard state.
        /// </summary>
        IEnumerable<IActivatedProductUiContract>? ItemsToActivate { get; }

        /// <summary>
        /// Settable, so the view can change which product is shown as current.
        /// </summary>
        IActivatedProductUiContract? CurrentlyActivatedItem { get; set; }

        ILocalizationData? CurrentStep { get; }

        bool ShowDetails { get; set; }

        LicenseActionState ActivationState { get; }

        /// <summary>
        /// May be null when no state message applies.
        /// </summary>
        ILocalizationData? ActivationStateMessage { get; }

        ICommand RetryActivationCommand { get; }

        ILocalizationData? Title { get; }

        bool IsInitialized { get; }
    }
}
