using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (PrivacyPolicySettingsStepItemViewModel).
    /// </summary>
    public interface IPrivacyPolicySettingsStepItemUiContract : ISettingsStepItem
    {
        bool? TelemetryConsent { get; set; }

        bool IsTelemetryConsentAvailable { get; }

        ICommand OpenDataProtectionPageInBrowserCommand { get; }
    }
}
