using System.Windows.Threading;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Factory for all launcher dialogs; the Create methods return models the caller shows.
    /// </summary>
    public interface ISuiteDialogServiceContract : ISuiteMessageBoxDialogServiceContract
    {
        #region Mehtods

        IFolderBrowserDialog CreateFolderBrowserDialog();

        IOpenFileDialog CreateOpenFileDialog();

        ISaveFileDialog CreateSaveFileDialog();

        IUIProgressIndicator CreateUIProgressIndicator();

        ISplashScreenDialog CreateSplashScreenDialog();

        ISplashScreenDialog CreateStartApplicationSplashScreenDialog();

        IDataAcquisitionDialog CreateDataAcquisitionDialog();

        ILicenseDialog CreateLicenseDialog(LicenseWizardMode mode);

        /// <summary>
        /// Revocation needs the activation and entitlement ids of the license to revoke.
        /// </summary>
        ILicenseDialog CreateRevokeLicenseDialog(LicenseWizardMode mode, string activationId, string productEntitlementId);

        ILicenseDialog CreateAutomaticLicenseDialog(string automaticActivationId);

        /// <summary>
        /// Online variants take the portal URL; the offline ones need none.
        /// </summary>
        ISuiteModalDialog<bool> CreateOnlinePortalUpdateLicenseDialog(string url);

        ISuiteModalDialog<bool> CreateOfflinePortalUpdateLicenseDialog();

        ISuiteModalDialog<bool> CreateOnlineWibuUpdateLicenseDialog(string url);

        ISuiteModalDialog<bool> CreateOfflineWibuUpdateLicenseDialog();

        ISuiteModalDialog<bool> CreateExportLicenseUsageDialog();

        ISuiteModalDialog<bool> CreateLicenseUsageOptionsDialog();

        ICollectSupportDataDialog CreateCollectSupportDataDialog();

        IGetLicenseDialog CreateGetLicenseDialog();

        /// <summary>
        /// The software name, major version and configuration id select which configuration the
        /// dialog edits.
        /// </summary>
        IConfigurationDialog CreateConfigurationDialog(ConfigurationDialogMode dialogMode, string softwareName, string majorVersion, string configurationId);

        IRetryExportDialog CreateRetryExportDialog(string exportDirectory);

        ILicenseKeysDialog CreateLicenseKeysDialog();

        IMessageBoxDialog CreateUIMessageBoxStandalone();

        /// <summary>
        /// Pass both major versions: the internal one and the one shown to the user.
        /// </summary>
        ICreateShortcutDialog CreateShortcutDialog(string productId, 
            string productName, 
            string productMajorVersion, 
            string productDisplayMajorVersion, 
            string pathToExecutable);

        IAboutShortcutDialog CreateAboutShortcutDialog();

        /// <summary>
        /// Creates an Open Project File Dialog.
        /// </summary>
        /// <param name="projectFilePath">The path to the project file.</param>
        /// <returns>An Open File Dialog model, that needs to be initialized.</returns>
        IOpenProjectFileDialog CreateOpenProjectFileDialog(string projectFilePath);

        /// <summary>
        /// Creates an Open Project File Dialog.
        /// </summary>
        /// <param name="projectFilePath">The path to the project file.</param>
        /// <param name="softwareName">The name of the software.</param>
        /// <param name="majorVersion">The major version of the software.</param>
        /// <param name="id">The id of the software.</param>
        /// <param name="displayName">The display name of the software.</param>
        /// <returns>An Open File Dialog model, that needs to be initialized.</returns>
        IOpenProjectFileDialog CreateEditProjectFileAssociationDialog(string projectFilePath, string softwareName, string majorVersion, string id, string displayName);

        #endregion Mehtods
    }
}
