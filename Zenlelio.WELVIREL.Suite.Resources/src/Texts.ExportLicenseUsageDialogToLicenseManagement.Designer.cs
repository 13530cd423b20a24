namespace Zenlelio.WELVIREL.Suite.Resources {
    public partial class Texts {

        public static string ExportLicenseUsageDialog_DoNotShowAgain {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_DoNotShowAgain", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_ExportLicenseFile_Button {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_ExportLicenseFile_Button", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Step1_Body {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Step1_Body", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Step1_Header_Number {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Step1_Header_Number", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Step1_Header_Text {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Step1_Header_Text", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Step2_Body {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Step2_Body", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Step2_Header_Number {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Step2_Header_Number", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Step2_Header_Text {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Step2_Header_Text", resourceCulture);
            }
        }
        
        public static string FileNameValidationRule_EmptyFileName_Header {
            get {
                return ResourceManager.GetString("FileNameValidationRule_EmptyFileName_Header", resourceCulture);
            }
        }
        
        public static string FileNameValidationRule_EmptyFileName_Message {
            get {
                return ResourceManager.GetString("FileNameValidationRule_EmptyFileName_Message", resourceCulture);
            }
        }
        
        public static string FileNameValidationRule_FileNameTaken_Header {
            get {
                return ResourceManager.GetString("FileNameValidationRule_FileNameTaken_Header", resourceCulture);
            }
        }
        
        public static string FileNameValidationRule_FileNameTaken_Message {
            get {
                return ResourceManager.GetString("FileNameValidationRule_FileNameTaken_Message", resourceCulture);
            }
        }
        
        public static string FileNameValidationRule_InvalidCharacters_Header {
            get {
                return ResourceManager.GetString("FileNameValidationRule_InvalidCharacters_Header", resourceCulture);
            }
        }
        
        public static string FileNameValidationRule_InvalidCharacters_Message {
            get {
                return ResourceManager.GetString("FileNameValidationRule_InvalidCharacters_Message", resourceCulture);
            }
        }
        
        public static string FolderPathValidationRule_DirectoryPathNotExist_Header {
            get {
                return ResourceManager.GetString("FolderPathValidationRule_DirectoryPathNotExist_Header", resourceCulture);
            }
        }
        
        public static string FolderPathValidationRule_DirectoryPathNotExist_Message {
            get {
                return ResourceManager.GetString("FolderPathValidationRule_DirectoryPathNotExist_Message", resourceCulture);
            }
        }
        
        public static string FolderPathValidationRule_WrongFormat_Header {
            get {
                return ResourceManager.GetString("FolderPathValidationRule_WrongFormat_Header", resourceCulture);
            }
        }
        
        public static string FolderPathValidationRule_WrongFormat_Message {
            get {
                return ResourceManager.GetString("FolderPathValidationRule_WrongFormat_Message", resourceCulture);
            }
        }
        
        public static string Forum_Header {
            get {
                return ResourceManager.GetString("Forum_Header", resourceCulture);
            }
        }
        
        public static string FrameworkAgreementScreen_AgreementCheckBox_Text {
            get {
                return ResourceManager.GetString("FrameworkAgreementScreen_AgreementCheckBox_Text", resourceCulture);
            }
        }
        
        public static string FrameworkAgreementScreen_CancelButton {
            get {
                return ResourceManager.GetString("FrameworkAgreementScreen_CancelButton", resourceCulture);
            }
        }
        
        public static string FrameworkAgreementScreen_ContinueButton {
            get {
                return ResourceManager.GetString("FrameworkAgreementScreen_ContinueButton", resourceCulture);
            }
        }
        
        public static string FrameworkAgreementScreen_Header {
            get {
                return ResourceManager.GetString("FrameworkAgreementScreen_Header", resourceCulture);
            }
        }
        
        public static string FrameworkAgreementScreen_ReadAgreementPrompt {
            get {
                return ResourceManager.GetString("FrameworkAgreementScreen_ReadAgreementPrompt", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStep_Header {
            get {
                return ResourceManager.GetString("GeneralSettingsStep_Header", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart_None {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart_None", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart_None_Text {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart_None_Text", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart_System_Tray {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart_System_Tray", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart_System_Tray_Text {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart_System_Tray_Text", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart_Window {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart_Window", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Autostart_Window_Text {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Autostart_Window_Text", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_cs {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_cs", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_de {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_de", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_en {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_en", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_es {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_es", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_fr {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_fr", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_it {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_it", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_ja {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_ja", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_ko {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_ko", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_pl {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_pl", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_pt {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_pt", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_vi {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_vi", resourceCulture);
            }
        }
        
        public static string GeneralSettingsStepItem_Language_zh {
            get {
                return ResourceManager.GetString("GeneralSettingsStepItem_Language_zh", resourceCulture);
            }
        }
        
        public static string Installation_Canceled {
            get {
                return ResourceManager.GetString("Installation_Canceled", resourceCulture);
            }
        }
        
        public static string Installation_Canceling {
            get {
                return ResourceManager.GetString("Installation_Canceling", resourceCulture);
            }
        }
        
        public static string Installation_Cleanup {
            get {
                return ResourceManager.GetString("Installation_Cleanup", resourceCulture);
            }
        }
        
        public static string Installation_Done {
            get {
                return ResourceManager.GetString("Installation_Done", resourceCulture);
            }
        }
        
        public static string Installation_Downloading {
            get {
                return ResourceManager.GetString("Installation_Downloading", resourceCulture);
            }
        }
        
        public static string Installation_Error {
            get {
                return ResourceManager.GetString("Installation_Error", resourceCulture);
            }
        }
        
        public static string Installation_Installing {
            get {
                return ResourceManager.GetString("Installation_Installing", resourceCulture);
            }
        }
        
        public static string Installation_Pending {
            get {
                return ResourceManager.GetString("Installation_Pending", resourceCulture);
            }
        }
        
        public static string Installation_PendingCleanup {
            get {
                return ResourceManager.GetString("Installation_PendingCleanup", resourceCulture);
            }
        }
        
        public static string Installation_PendingDownload {
            get {
                return ResourceManager.GetString("Installation_PendingDownload", resourceCulture);
            }
        }
        
        public static string Installation_PendingInstallation {
            get {
                return ResourceManager.GetString("Installation_PendingInstallation", resourceCulture);
            }
        }
        
        public static string Installation_PendingUninstall {
            get {
                return ResourceManager.GetString("Installation_PendingUninstall", resourceCulture);
            }
        }
        
        public static string Installation_PendingValidation {
            get {
                return ResourceManager.GetString("Installation_PendingValidation", resourceCulture);
            }
        }
        
        public static string Installation_Uninstalling {
            get {
                return ResourceManager.GetString("Installation_Uninstalling", resourceCulture);
            }
        }
        
        public static string Installation_Validating {
            get {
                return ResourceManager.GetString("Installation_Validating", resourceCulture);
            }
        }
        
        public static string InstallationJob_LegacyFileVerificationDisabled_Instruction {
            get {
                return ResourceManager.GetString("InstallationJob_LegacyFileVerificationDisabled_Instruction", resourceCulture);
            }
        }
        
        public static string InstallationJob_LegacyFileVerificationDisabled_QuestionText {
            get {
                return ResourceManager.GetString("InstallationJob_LegacyFileVerificationDisabled_QuestionText", resourceCulture);
            }
        }
        
        public static string InstallationJob_LegacyFileVerificationDisabled_Text {
            get {
                return ResourceManager.GetString("InstallationJob_LegacyFileVerificationDisabled_Text", resourceCulture);
            }
        }
        
        public static string InstallationJob_VerificationFailed_DetailsCollapsed {
            get {
                return ResourceManager.GetString("InstallationJob_VerificationFailed_DetailsCollapsed", resourceCulture);
            }
        }
        
        public static string InstallationJob_VerificationFailed_DetailsExpanded {
            get {
                return ResourceManager.GetString("InstallationJob_VerificationFailed_DetailsExpanded", resourceCulture);
            }
        }
        
        public static string InstallationJob_VerificationFailed_Instruction {
            get {
                return ResourceManager.GetString("InstallationJob_VerificationFailed_Instruction", resourceCulture);
            }
        }
        
        public static string InstallationJob_VerificationFailed_QuestionText {
            get {
                return ResourceManager.GetString("InstallationJob_VerificationFailed_QuestionText", resourceCulture);
            }
        }
        
        public static string InstallationJob_VerificationFailed_Text {
            get {
                return ResourceManager.GetString("InstallationJob_VerificationFailed_Text", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_AdditionalInformation_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_AdditionalInformation_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Author_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Author_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_CompatibleSoftware_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_CompatibleSoftware_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Description_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Description_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Documents_CanNotBeOpened_Notification_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Documents_CanNotBeOpened_Notification_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Documents_CanNotBeOpened_Notification_Text {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Documents_CanNotBeOpened_Notification_Text", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Documents_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Documents_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Documents_NoDocuments_Text {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Documents_NoDocuments_Text", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Documents_NotAccessible_Tooltip {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Documents_NotAccessible_Tooltip", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_RequiredAppLicenses_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_RequiredAppLicenses_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_RequiredAppLicenses_NoLicensesRequired_Text {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_RequiredAppLicenses_NoLicensesRequired_Text", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_RequiredAppLicenses_RefreshButton_Tooltip {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_RequiredAppLicenses_RefreshButton_Tooltip", resourceCulture);
            }
        }
        
        public static string InstalledApp_ContentPage_Version_Caption {
            get {
                return ResourceManager.GetString("InstalledApp_ContentPage_Version_Caption", resourceCulture);
            }
        }
        
        public static string InstalledApp_Documents_Tooltip {
            get {
                return ResourceManager.GetString("InstalledApp_Documents_Tooltip", resourceCulture);
            }
        }
        
        public static string InstalledApp_LicenseWarning_Header {
            get {
                return ResourceManager.GetString("InstalledApp_LicenseWarning_Header", resourceCulture);
            }
        }
        
        public static string InstalledApp_Products_Tooltip_Header {
            get {
                return ResourceManager.GetString("InstalledApp_Products_Tooltip_Header", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Apps {
            get {
                return ResourceManager.GetString("InstalledSoftware_Apps", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Configurations {
            get {
                return ResourceManager.GetString("InstalledSoftware_Configurations", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Drivers {
            get {
                return ResourceManager.GetString("InstalledSoftware_Drivers", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Drivers_SecurityUpdate {
            get {
                return ResourceManager.GetString("InstalledSoftware_Drivers_SecurityUpdate", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_InfoPanel_SecurityUpdateAvailable_Button_Text {
            get {
                return ResourceManager.GetString("InstalledSoftware_InfoPanel_SecurityUpdateAvailable_Button_Text", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_InfoPanel_SecurityUpdateAvailable_Text {
            get {
                return ResourceManager.GetString("InstalledSoftware_InfoPanel_SecurityUpdateAvailable_Text", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Maintenance {
            get {
                return ResourceManager.GetString("InstalledSoftware_Maintenance", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Maintenance_NavigateToDriverUpdates {
            get {
                return ResourceManager.GetString("InstalledSoftware_Maintenance_NavigateToDriverUpdates", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Maintenance_Refresh {
            get {
                return ResourceManager.GetString("InstalledSoftware_Maintenance_Refresh", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Maintenance_ResetFirewall {
            get {
                return ResourceManager.GetString("InstalledSoftware_Maintenance_ResetFirewall", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Maintenance_ResetUSB {
            get {
                return ResourceManager.GetString("InstalledSoftware_Maintenance_ResetUSB", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Maintenance_Resolve {
            get {
                return ResourceManager.GetString("InstalledSoftware_Maintenance_Resolve", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_MissingDrivers_Message {
            get {
                return ResourceManager.GetString("InstalledSoftware_MissingDrivers_Message", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoApps_Button {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoApps_Button", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoApps_Button_Tooltip {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoApps_Button_Tooltip", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoApps_Caption {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoApps_Caption", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoApps_Description {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoApps_Description", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoDrivers_Caption {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoDrivers_Caption", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoDrivers_Description {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoDrivers_Description", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoMaintenance_Caption {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoMaintenance_Caption", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoMaintenance_Description {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoMaintenance_Description", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_NoTools {
            get {
                return ResourceManager.GetString("InstalledSoftware_NoTools", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Products {
            get {
                return ResourceManager.GetString("InstalledSoftware_Products", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_RunningApplication_Tooltip {
            get {
                return ResourceManager.GetString("InstalledSoftware_RunningApplication_Tooltip", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Tools {
            get {
                return ResourceManager.GetString("InstalledSoftware_Tools", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Uninstall_Menu_UninstallItem {
            get {
                return ResourceManager.GetString("InstalledSoftware_Uninstall_Menu_UninstallItem", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Uninstall_MessageBox_CancelButton {
            get {
                return ResourceManager.GetString("InstalledSoftware_Uninstall_MessageBox_CancelButton", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Uninstall_MessageBox_Description {
            get {
                return ResourceManager.GetString("InstalledSoftware_Uninstall_MessageBox_Description", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Uninstall_MessageBox_Header {
            get {
                return ResourceManager.GetString("InstalledSoftware_Uninstall_MessageBox_Header", resourceCulture);
            }
        }
        
        public static string InstalledSoftware_Uninstall_MessageBox_UninstallButton {
            get {
                return ResourceManager.GetString("InstalledSoftware_Uninstall_MessageBox_UninstallButton", resourceCulture);
            }
        }
        
        public static string InstalledSolution_AddFavorite {
            get {
                return ResourceManager.GetString("InstalledSolution_AddFavorite", resourceCulture);
            }
        }
        
        public static string InstalledSolution_CreateShortcut {
            get {
                return ResourceManager.GetString("InstalledSolution_CreateShortcut", resourceCulture);
            }
        }
        
        public static string InstalledSolution_RemoveFavorite {
            get {
                return ResourceManager.GetString("InstalledSolution_RemoveFavorite", resourceCulture);
            }
        }
        
        public static string License_Tooltip {
            get {
                return ResourceManager.GetString("License_Tooltip", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_ActivateKey {
            get {
                return ResourceManager.GetString("LicenseActivationStep_ActivateKey", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_EmptyTickets {
            get {
                return ResourceManager.GetString("LicenseActivationStep_EmptyTickets", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_LicenseOverview_Expired {
            get {
                return ResourceManager.GetString("LicenseActivationStep_LicenseOverview_Expired", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_Licenses_Active {
            get {
                return ResourceManager.GetString("LicenseActivationStep_Licenses_Active", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_Licenses_Header {
            get {
                return ResourceManager.GetString("LicenseActivationStep_Licenses_Header", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_Licenses_ManageAll {
            get {
                return ResourceManager.GetString("LicenseActivationStep_Licenses_ManageAll", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_Licenses_RefreshAll {
            get {
                return ResourceManager.GetString("LicenseActivationStep_Licenses_RefreshAll", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_TicketState_NoCodemeter {
            get {
                return ResourceManager.GetString("LicenseActivationStep_TicketState_NoCodemeter", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_TicketState_TicketNotExisting {
            get {
                return ResourceManager.GetString("LicenseActivationStep_TicketState_TicketNotExisting", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_TicketState_TicketNotSupported {
            get {
                return ResourceManager.GetString("LicenseActivationStep_TicketState_TicketNotSupported", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_TicketState_UnknownContainer {
            get {
                return ResourceManager.GetString("LicenseActivationStep_TicketState_UnknownContainer", resourceCulture);
            }
        }
        
        public static string LicenseActivationStep_TicketState_UpdateFailed {
            get {
                return ResourceManager.GetString("LicenseActivationStep_TicketState_UpdateFailed", resourceCulture);
            }
        }
        
        public static string LicenseDetails_Actions_Header {
            get {
                return ResourceManager.GetString("LicenseDetails_Actions_Header", resourceCulture);
            }
        }
        
        public static string LicenseDetails_AdditionalInfo_Header {
            get {
                return ResourceManager.GetString("LicenseDetails_AdditionalInfo_Header", resourceCulture);
            }
        }
        
        public static string LicenseDetails_EntitlementId_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_EntitlementId_Label", resourceCulture);
            }
        }
        
        public static string LicenseDetails_ExpirationDate_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_ExpirationDate_Label", resourceCulture);
            }
        }
        
        public static string LicenseDetails_ExportLicense_Failed_MessageBox_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_ExportLicense_Failed_MessageBox_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_ExportLogfilesAction_Button {
            get {
                return ResourceManager.GetString("LicenseDetails_ExportLogfilesAction_Button", resourceCulture);
            }
        }
        
        public static string LicenseDetails_ExportLogfilesAction_Description {
            get {
                return ResourceManager.GetString("LicenseDetails_ExportLogfilesAction_Description", resourceCulture);
            }
        }
        
        public static string LicenseDetails_ExportLogfilesAction_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_ExportLogfilesAction_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_FeaturesTable_Features {
            get {
                return ResourceManager.GetString("LicenseDetails_FeaturesTable_Features", resourceCulture);
            }
        }
        
        public static string LicenseDetails_FeaturesTable_Quantity {
            get {
                return ResourceManager.GetString("LicenseDetails_FeaturesTable_Quantity", resourceCulture);
            }
        }
        
        public static string LicenseDetails_FeaturesTable_Version {
            get {
                return ResourceManager.GetString("LicenseDetails_FeaturesTable_Version", resourceCulture);
            }
        }
        
        public static string LicenseDetails_General_Header {
            get {
                return ResourceManager.GetString("LicenseDetails_General_Header", resourceCulture);
            }
        }
        
        public static string LicenseDetails_LicenseUsageAction_Description {
            get {
                return ResourceManager.GetString("LicenseDetails_LicenseUsageAction_Description", resourceCulture);
            }
        }
        
        public static string LicenseDetails_LicenseUsageAction_ExportLicenseUsage_Button {
            get {
                return ResourceManager.GetString("LicenseDetails_LicenseUsageAction_ExportLicenseUsage_Button", resourceCulture);
            }
        }
        
        public static string LicenseDetails_LicenseUsageAction_LicenseUsageOptions_Button {
            get {
                return ResourceManager.GetString("LicenseDetails_LicenseUsageAction_LicenseUsageOptions_Button", resourceCulture);
            }
        }
        
        public static string LicenseDetails_LicenseUsageAction_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_LicenseUsageAction_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_LockType_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_LockType_Label", resourceCulture);
            }
        }
        
        public static string LicenseDetails_MangeLicenseAction_Button {
            get {
                return ResourceManager.GetString("LicenseDetails_MangeLicenseAction_Button", resourceCulture);
            }
        }
        
        public static string LicenseDetails_MangeLicenseAction_Description {
            get {
                return ResourceManager.GetString("LicenseDetails_MangeLicenseAction_Description", resourceCulture);
            }
        }
        
        public static string LicenseDetails_MangeLicenseAction_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_MangeLicenseAction_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_Product_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_Product_Label", resourceCulture);
            }
        }
        
        public static string LicenseDetails_ProductKey_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_ProductKey_Label", resourceCulture);
            }
        }
        
        public static string LicenseDetails_RevokeLicenseAction_Button {
            get {
                return ResourceManager.GetString("LicenseDetails_RevokeLicenseAction_Button", resourceCulture);
            }
        }
        
        public static string LicenseDetails_RevokeLicenseAction_Description {
            get {
                return ResourceManager.GetString("LicenseDetails_RevokeLicenseAction_Description", resourceCulture);
            }
        }
        
        public static string LicenseDetails_RevokeLicenseAction_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_RevokeLicenseAction_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_State_Active {
            get {
                return ResourceManager.GetString("LicenseDetails_State_Active", resourceCulture);
            }
        }
        
        public static string LicenseDetails_State_Inactive {
            get {
                return ResourceManager.GetString("LicenseDetails_State_Inactive", resourceCulture);
            }
        }
        
        public static string LicenseDetails_State_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_State_Label", resourceCulture);
            }
        }
        
        public static string LicenseDetails_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_UpdateLicense_Button {
            get {
                return ResourceManager.GetString("LicenseDetails_UpdateLicense_Button", resourceCulture);
            }
        }
        
        public static string LicenseDetails_UpdateLicense_Description_Thales {
            get {
                return ResourceManager.GetString("LicenseDetails_UpdateLicense_Description_Thales", resourceCulture);
            }
        }
        
        public static string LicenseDetails_UpdateLicense_Description_Wibu {
            get {
                return ResourceManager.GetString("LicenseDetails_UpdateLicense_Description_Wibu", resourceCulture);
            }
        }
        
        public static string LicenseDetails_UpdateLicense_Title {
            get {
                return ResourceManager.GetString("LicenseDetails_UpdateLicense_Title", resourceCulture);
            }
        }
        
        public static string LicenseDetails_Version_Label {
            get {
                return ResourceManager.GetString("LicenseDetails_Version_Label", resourceCulture);
            }
        }
        
        public static string LicenseExpiration_Expired {
            get {
                return ResourceManager.GetString("LicenseExpiration_Expired", resourceCulture);
            }
        }
        
        public static string LicenseExpiration_Permanent {
            get {
                return ResourceManager.GetString("LicenseExpiration_Permanent", resourceCulture);
            }
        }
        
        public static string LicenseKeysDialog_Description {
            get {
                return ResourceManager.GetString("LicenseKeysDialog_Description", resourceCulture);
            }
        }
        
        public static string LicenseKeysDialog_Header {
            get {
                return ResourceManager.GetString("LicenseKeysDialog_Header", resourceCulture);
            }
        }
        
        public static string LicenseKeysDialog_Table_State {
            get {
                return ResourceManager.GetString("LicenseKeysDialog_Table_State", resourceCulture);
            }
        }
        
        public static string LicenseKeysDialog_Table_TicketId {
            get {
                return ResourceManager.GetString("LicenseKeysDialog_Table_TicketId", resourceCulture);
            }
        }
        
        public static string LicenseManagement_LicenseActivated_Header {
            get {
                return ResourceManager.GetString("LicenseManagement_LicenseActivated_Header", resourceCulture);
            }
        }
        
        public static string LicenseManagement_LicenseActivated_Message {
            get {
                return ResourceManager.GetString("LicenseManagement_LicenseActivated_Message", resourceCulture);
            }
        }
        
        public static string LicenseManagement_LicenseActivation {
            get {
                return ResourceManager.GetString("LicenseManagement_LicenseActivation", resourceCulture);
            }
        }
    }
}
