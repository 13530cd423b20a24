/*
 * Seventeen notification contexts numbered 0 to 16 in order. Uninstall (10) and Uninstallation
 * (11) are separate values, so matching one never matches the other.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum NotificationContext
    {
        Default,
        AutomaticLicenseActivation,
        ElevationService,
        Installation,
        LegacyAddOnInstaller,
        Maintenance,
        NetworkStateService,
        OpenIdService,
        SoftwareDataService,
        SupportData,
        Uninstall,
        Uninstallation,
        SecurityUpdate,
        InstalledSoftware,
        LicenseWizard,
        UI,
        Global
    }
}
