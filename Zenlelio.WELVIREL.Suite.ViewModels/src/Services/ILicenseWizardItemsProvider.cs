using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Base interface for any component that creates a collection of UI instances based on an <see cref="ILicenseWizardEx"/> context.
/// </summary>
internal interface ILicenseWizardItemsProvider
{
    /// <summary>
    /// Creates a collection of UI instances for a wizard that handles the online activation process.
    /// </summary>
    /// <param name="licenseWizard">The <see cref="ILicenseWizardEx"/> instance containing the data for a new online activation wizard.</param>
    /// <returns>A collection of UI instances for a wizard that handles the online activation process.</returns>
    IEnumerable<UIWizardItemViewModel> ProvideOnlineActivationWizardItems(ILicenseWizardEx licenseWizard);

    /// <summary>
    /// Creates a collection of UI instances for a wizard that handles the offline activation first steps when a user wants to initiate the offline activation process.
    /// </summary>
    /// <param name="licenseWizard">The <see cref="ILicenseWizardEx"/> instance containing the data for a new online activation wizard.</param>
    /// <returns>A collection of UI instances for a wizard that handles the online activation process.</returns>
    IEnumerable<UIWizardItemViewModel> ProvideOfflineActivationExportWizardItems(ILicenseWizardEx licenseWizard);

    /// <summary>
    /// Creates a collection of UI instances for a wizard that handles the offline activation last steps when a user wants to continue the offline activation process and import their response file.
    /// </summary>
    /// <param name="licenseWizard">The <see cref="ILicenseWizardEx"/> instance containing the data for a new online activation wizard.</param>
    /// <returns>A collection of UI instances for a wizard that handles the online activation process.</returns>
    IEnumerable<UIWizardItemViewModel> ProvideResponseFileImportWizardItems(ILicenseWizardEx licenseWizard);

    /// <summary>
    /// Creates a collection of UI instances for a wizard that handles the online revocation process.
    /// </summary>
    /// <param name="licenseWizard">The <see cref="ILicenseWizardEx"/> instance containing the data for a new online activation wizard.</param>
    /// <param name="activationId">The license activation id.</param>
    /// <param name="entitlementId">The license entitlement id.</param>
    /// <returns>A collection of UI instances for a wizard that handles the online activation process.</returns>
    IEnumerable<UIWizardItemViewModel> ProvideOnlineRevocationWizardItems(ILicenseWizardEx licenseWizard, string activationId, string entitlementId);

    /// <summary>
    /// Creates a collection of UI instances for a wizard that handles the automatic online activation process.
    /// </summary>
    /// <param name="licenseWizard">The <see cref="ILicenseWizardEx"/> instance containing the data for a new online automatic activation wizard.</param>
    /// <returns>A collection of UI instances for a wizard that handles the automatic online activation process.</returns>
    IEnumerable<UIWizardItemViewModel> ProvideOnlineAutomaticActivationWizardItems(ILicenseWizardEx licenseWizard);

    /// <summary>
    /// Creates a collection of UI instances for a wizard that handles the offline revocation process.
    /// </summary>
    /// <param name="licenseWizard">The <see cref="ILicenseWizardEx"/> instance containing the data for a new online activation wizard.</param>
    /// <param name="activationId">The license activation id.</param>
    /// <returns>A collection of UI instances for a wizard that handles the offline revocation process.</returns>
    IEnumerable<UIWizardItemViewModel> ProvideOfflineRevocationWizardItems(ILicenseWizardEx licenseWizard, string activationId);
}
