/*
 * Nine wizard modes, numbered from OnlineActivation = 0 to NoLicense = 8.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum LicenseWizardMode { OnlineActivation, OfflineActivationExport, OfflineActivationImport, OnlineRevocation, OfflineRevocation, OnlineAutomaticActivation, Active, TimeLimit, NoLicense }
}
