namespace Zenlelio.WELVIREL.Suite.Resources {
    public partial class Texts {
        
        public static string Application_QualitySuite_UpdateNeededOfflineMessage_QuestionText {
            get {
                return ResourceManager.GetString("Application_QualitySuite_UpdateNeededOfflineMessage_QuestionText", resourceCulture);
            }
        }
        
        public static string Application_QualitySuite_UpdateNotPossible_Instruction {
            get {
                return ResourceManager.GetString("Application_QualitySuite_UpdateNotPossible_Instruction", resourceCulture);
            }
        }
        
        public static string Application_QualitySuite_UpdateNotPossible_Text {
            get {
                return ResourceManager.GetString("Application_QualitySuite_UpdateNotPossible_Text", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_AnotherInstallationActive {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_AnotherInstallationActive", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_Cancel {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_Cancel", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_Install {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_Install", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_InstallDescription {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_InstallDescription", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_Installed {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_Installed", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_OlderVersions {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_OlderVersions", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_OtherVersions {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_OtherVersions", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_ReleaseNotes {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_ReleaseNotes", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_Uninstall {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_Uninstall", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_Update {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_Update", resourceCulture);
            }
        }
        
        public static string Application_SoftwareItem_UpdateDescription {
            get {
                return ResourceManager.GetString("Application_SoftwareItem_UpdateDescription", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_ExpiredLicense {
            get {
                return ResourceManager.GetString("Application_SolutionItem_ExpiredLicense", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_GetLicense {
            get {
                return ResourceManager.GetString("Application_SolutionItem_GetLicense", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_LicenseAlreadyAvailable {
            get {
                return ResourceManager.GetString("Application_SolutionItem_LicenseAlreadyAvailable", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_LicenseNotAvailableForCountry {
            get {
                return ResourceManager.GetString("Application_SolutionItem_LicenseNotAvailableForCountry", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_LicenseToolTip {
            get {
                return ResourceManager.GetString("Application_SolutionItem_LicenseToolTip", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_LoginFirst {
            get {
                return ResourceManager.GetString("Application_SolutionItem_LoginFirst", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_MissingLicenseUrl {
            get {
                return ResourceManager.GetString("Application_SolutionItem_MissingLicenseUrl", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_Start {
            get {
                return ResourceManager.GetString("Application_SolutionItem_Start", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_Starting {
            get {
                return ResourceManager.GetString("Application_SolutionItem_Starting", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_UpdateLicenseToolTip {
            get {
                return ResourceManager.GetString("Application_SolutionItem_UpdateLicenseToolTip", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_Version {
            get {
                return ResourceManager.GetString("Application_SolutionItem_Version", resourceCulture);
            }
        }
        
        public static string Application_SolutionItem_Warning_ExecutableNotFound {
            get {
                return ResourceManager.GetString("Application_SolutionItem_Warning_ExecutableNotFound", resourceCulture);
            }
        }
        
        public static string ApplicationBar_GlobalRefresh_Button_Tooltip_Available {
            get {
                return ResourceManager.GetString("ApplicationBar_GlobalRefresh_Button_Tooltip_Available", resourceCulture);
            }
        }
        
        public static string ApplicationBar_GlobalRefresh_Button_Tooltip_Unavailable {
            get {
                return ResourceManager.GetString("ApplicationBar_GlobalRefresh_Button_Tooltip_Unavailable", resourceCulture);
            }
        }
        
        public static string ApplicationBar_GlobalRefresh_Indicator_Tooltip {
            get {
                return ResourceManager.GetString("ApplicationBar_GlobalRefresh_Indicator_Tooltip", resourceCulture);
            }
        }
        
        public static string ApplicationLauncher_VerificationFailed_DetailsCollapsed {
            get {
                return ResourceManager.GetString("ApplicationLauncher_VerificationFailed_DetailsCollapsed", resourceCulture);
            }
        }
        
        public static string ApplicationLauncher_VerificationFailed_DetailsExpanded {
            get {
                return ResourceManager.GetString("ApplicationLauncher_VerificationFailed_DetailsExpanded", resourceCulture);
            }
        }
        
        public static string ApplicationLauncher_VerificationFailed_Instruction {
            get {
                return ResourceManager.GetString("ApplicationLauncher_VerificationFailed_Instruction", resourceCulture);
            }
        }
        
        public static string ApplicationLauncher_VerificationFailed_QuestionText {
            get {
                return ResourceManager.GetString("ApplicationLauncher_VerificationFailed_QuestionText", resourceCulture);
            }
        }
        
        public static string ApplicationLauncher_VerificationFailed_Text {
            get {
                return ResourceManager.GetString("ApplicationLauncher_VerificationFailed_Text", resourceCulture);
            }
        }
        
        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        public static string ApplicationNameWithMajorVersion {
            get {
                return ResourceManager.GetString("ApplicationNameWithMajorVersion", resourceCulture);
            }
        }
        
        public static string ApplicationStart_Updating_Description {
            get {
                return ResourceManager.GetString("ApplicationStart_Updating_Description", resourceCulture);
            }
        }
        
        public static string AvailableItem_SecurityUpdate {
            get {
                return ResourceManager.GetString("AvailableItem_SecurityUpdate", resourceCulture);
            }
        }
        
        public static string Browser_Menu_CopyUrl {
            get {
                return ResourceManager.GetString("Browser_Menu_CopyUrl", resourceCulture);
            }
        }
        
        public static string Browser_Menu_GoBack {
            get {
                return ResourceManager.GetString("Browser_Menu_GoBack", resourceCulture);
            }
        }
        
        public static string Browser_Menu_GoBack_Gesture {
            get {
                return ResourceManager.GetString("Browser_Menu_GoBack_Gesture", resourceCulture);
            }
        }
        
        public static string Browser_Menu_GoForward {
            get {
                return ResourceManager.GetString("Browser_Menu_GoForward", resourceCulture);
            }
        }
        
        public static string Browser_Menu_GoForward_Gesture {
            get {
                return ResourceManager.GetString("Browser_Menu_GoForward_Gesture", resourceCulture);
            }
        }
        
        public static string Browser_Menu_Home {
            get {
                return ResourceManager.GetString("Browser_Menu_Home", resourceCulture);
            }
        }
        
        public static string Browser_Menu_OpenInBrowser {
            get {
                return ResourceManager.GetString("Browser_Menu_OpenInBrowser", resourceCulture);
            }
        }
        
        public static string CodeMeter_Missing_Header {
            get {
                return ResourceManager.GetString("CodeMeter_Missing_Header", resourceCulture);
            }
        }
        
        public static string CodeMeter_Missing_Message {
            get {
                return ResourceManager.GetString("CodeMeter_Missing_Message", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_AdditionalFileNameAlreadyExistMessageBox_InstructionText {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_AdditionalFileNameAlreadyExistMessageBox_InstructionText", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_AdditionalFileNameAlreadyExistMessageBox_QuestionText {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_AdditionalFileNameAlreadyExistMessageBox_QuestionText", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_AdditionalFiles {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_AdditionalFiles", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_Description {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_Description", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_Description_Hint {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_Description_Hint", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_DestinationFolder {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_DestinationFolder", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_DragDropHint {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_DragDropHint", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_FileName {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_FileName", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_Options {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_Options", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_SaveAs {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_SaveAs", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_ZipFileAlreadyExistMessageBox_InstructionText {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_ZipFileAlreadyExistMessageBox_InstructionText", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialog_ZipFileAlreadyExistMessageBox_QuestionText {
            get {
                return ResourceManager.GetString("CollectSupportDataDialog_ZipFileAlreadyExistMessageBox_QuestionText", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialogViewModel_Cancel {
            get {
                return ResourceManager.GetString("CollectSupportDataDialogViewModel_Cancel", resourceCulture);
            }
        }
        
        public static string CollectSupportDataDialogViewModel_Save {
            get {
                return ResourceManager.GetString("CollectSupportDataDialogViewModel_Save", resourceCulture);
            }
        }
        
        public static string CollectSupportDataView_Caption {
            get {
                return ResourceManager.GetString("CollectSupportDataView_Caption", resourceCulture);
            }
        }
        
        public static string CollectSupportDataView_TermsAndAgreementTextFrontPart {
            get {
                return ResourceManager.GetString("CollectSupportDataView_TermsAndAgreementTextFrontPart", resourceCulture);
            }
        }
        
        public static string CollectSupportDataView_TermsAndAgreementTextLinkPart {
            get {
                return ResourceManager.GetString("CollectSupportDataView_TermsAndAgreementTextLinkPart", resourceCulture);
            }
        }
        
        public static string Configuration_ConfigurationItem_Delete {
            get {
                return ResourceManager.GetString("Configuration_ConfigurationItem_Delete", resourceCulture);
            }
        }
        
        public static string Configuration_ConfigurationItem_Duplicate {
            get {
                return ResourceManager.GetString("Configuration_ConfigurationItem_Duplicate", resourceCulture);
            }
        }
        
        public static string Configuration_ConfigurationItem_Edit {
            get {
                return ResourceManager.GetString("Configuration_ConfigurationItem_Edit", resourceCulture);
            }
        }
        
        public static string Configuration_DeleteConfirmationMessage_Instruction {
            get {
                return ResourceManager.GetString("Configuration_DeleteConfirmationMessage_Instruction", resourceCulture);
            }
        }
        
        public static string Configuration_DeleteConfirmationMessage_Text {
            get {
                return ResourceManager.GetString("Configuration_DeleteConfirmationMessage_Text", resourceCulture);
            }
        }
        
        public static string Configuration_DeleteErrorMessage_Instruction {
            get {
                return ResourceManager.GetString("Configuration_DeleteErrorMessage_Instruction", resourceCulture);
            }
        }
        
        public static string Configuration_DeleteErrorMessage_Text {
            get {
                return ResourceManager.GetString("Configuration_DeleteErrorMessage_Text", resourceCulture);
            }
        }
        
        public static string Configuration_NewConfiguration {
            get {
                return ResourceManager.GetString("Configuration_NewConfiguration", resourceCulture);
            }
        }
        
        public static string Configuration_NewConfiguration_RefreshingAll {
            get {
                return ResourceManager.GetString("Configuration_NewConfiguration_RefreshingAll", resourceCulture);
            }
        }
        
        public static string Configuration_NewConfiguration_RefreshingLicenses {
            get {
                return ResourceManager.GetString("Configuration_NewConfiguration_RefreshingLicenses", resourceCulture);
            }
        }
        
        public static string Configuration_NewConfiguration_RefreshingSoftwareList {
            get {
                return ResourceManager.GetString("Configuration_NewConfiguration_RefreshingSoftwareList", resourceCulture);
            }
        }
        
        public static string Configuration_NotSupported {
            get {
                return ResourceManager.GetString("Configuration_NotSupported", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_CopyDisplayName {
            get {
                return ResourceManager.GetString("ConfigurationDialog_CopyDisplayName", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_DuplicateConfiguration {
            get {
                return ResourceManager.GetString("ConfigurationDialog_DuplicateConfiguration", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_EditConfiguration {
            get {
                return ResourceManager.GetString("ConfigurationDialog_EditConfiguration", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertModeSwitch_Msg_CancelButton {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertModeSwitch_Msg_CancelButton", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertModeSwitch_Msg_CancelButton_Text {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertModeSwitch_Msg_CancelButton_Text", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertModeSwitch_Msg_Header {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertModeSwitch_Msg_Header", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertModeSwitch_Msg_Message {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertModeSwitch_Msg_Message", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertModeSwitch_Msg_ResetButton {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertModeSwitch_Msg_ResetButton", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertModeSwitch_Msg_ResetButton_Text {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertModeSwitch_Msg_ResetButton_Text", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertSettingInfo {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertSettingInfo", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_ExpertSettings {
            get {
                return ResourceManager.GetString("ConfigurationDialog_ExpertSettings", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_InstalledAddOns {
            get {
                return ResourceManager.GetString("ConfigurationDialog_InstalledAddOns", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_License_LicenseMissingToolTip {
            get {
                return ResourceManager.GetString("ConfigurationDialog_License_LicenseMissingToolTip", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_Name {
            get {
                return ResourceManager.GetString("ConfigurationDialog_Name", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_Name_Hint {
            get {
                return ResourceManager.GetString("ConfigurationDialog_Name_Hint", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_NewConfiguration {
            get {
                return ResourceManager.GetString("ConfigurationDialog_NewConfiguration", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_Preselection {
            get {
                return ResourceManager.GetString("ConfigurationDialog_Preselection", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_Preset_Individual {
            get {
                return ResourceManager.GetString("ConfigurationDialog_Preset_Individual", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_Product_Hint {
            get {
                return ResourceManager.GetString("ConfigurationDialog_Product_Hint", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_RefreshButton_Tooltip {
            get {
                return ResourceManager.GetString("ConfigurationDialog_RefreshButton_Tooltip", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_Section_LicenseMissingToolTip {
            get {
                return ResourceManager.GetString("ConfigurationDialog_Section_LicenseMissingToolTip", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_TabItem_AddOns {
            get {
                return ResourceManager.GetString("ConfigurationDialog_TabItem_AddOns", resourceCulture);
            }
        }
        
        public static string ConfigurationDialog_TabItem_AppsAndDrivers {
            get {
                return ResourceManager.GetString("ConfigurationDialog_TabItem_AppsAndDrivers", resourceCulture);
            }
        }
        
        public static string ConfigurationDialogViewModel_Cancel {
            get {
                return ResourceManager.GetString("ConfigurationDialogViewModel_Cancel", resourceCulture);
            }
        }
        
        public static string ConfigurationDialogViewModel_CommonGroupText {
            get {
                return ResourceManager.GetString("ConfigurationDialogViewModel_CommonGroupText", resourceCulture);
            }
        }
        
        public static string ConfigurationDialogViewModel_CommonSectionText {
            get {
                return ResourceManager.GetString("ConfigurationDialogViewModel_CommonSectionText", resourceCulture);
            }
        }
        
        public static string ConfigurationDialogViewModel_NoAddOns {
            get {
                return ResourceManager.GetString("ConfigurationDialogViewModel_NoAddOns", resourceCulture);
            }
        }
        
        public static string ConfigurationDialogViewModel_Save {
            get {
                return ResourceManager.GetString("ConfigurationDialogViewModel_Save", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_CheckingStatus_Tooltip {
            get {
                return ResourceManager.GetString("ConnectedQuality_CheckingStatus_Tooltip", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_ConnectedQuality_Header {
            get {
                return ResourceManager.GetString("ConnectedQuality_ConnectedQuality_Header", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Authenticate {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Authenticate", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Logout {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Logout", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Name {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Name", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Url {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Url", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Url_Authenticate {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Url_Authenticate", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Url_Authenticated {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Url_Authenticated", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Url_NotReachable {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Url_NotReachable", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_Connection_Url_Reachable {
            get {
                return ResourceManager.GetString("ConnectedQuality_Connection_Url_Reachable", resourceCulture);
            }
        }
        
        public static string ConnectedQuality_SettingsItem_DeleteToolTip {
            get {
                return ResourceManager.GetString("ConnectedQuality_SettingsItem_DeleteToolTip", resourceCulture);
            }
        }
        
        public static string ConnectedQualityStep_Header {
            get {
                return ResourceManager.GetString("ConnectedQualityStep_Header", resourceCulture);
            }
        }
        
        public static string ConnectedQualityStep_InvalidOperationException_Header {
            get {
                return ResourceManager.GetString("ConnectedQualityStep_InvalidOperationException_Header", resourceCulture);
            }
        }
        
        public static string ConnectedQualityStep_InvalidOperationException_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityStep_InvalidOperationException_Message", resourceCulture);
            }
        }
        
        public static string ConnectedQualityStep_LoginException_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityStep_LoginException_Message", resourceCulture);
            }
        }
        
        public static string ConnectedQualityStep_LoginFailed_Header {
            get {
                return ResourceManager.GetString("ConnectedQualityStep_LoginFailed_Header", resourceCulture);
            }
        }
        
        public static string ConnectedQualityUrlConnectionRule_CertificateError_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityUrlConnectionRule_CertificateError_Message", resourceCulture);
            }
        }
        
        public static string ConnectedQualityUrlConnectionRule_Error_Header {
            get {
                return ResourceManager.GetString("ConnectedQualityUrlConnectionRule_Error_Header", resourceCulture);
            }
        }
        
        public static string ConnectedQualityUrlConnectionRule_InvalidUrlError_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityUrlConnectionRule_InvalidUrlError_Message", resourceCulture);
            }
        }
        
        public static string ConnectedQualityUrlConnectionRule_NotReachableError_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityUrlConnectionRule_NotReachableError_Message", resourceCulture);
            }
        }
        
        public static string ConnectedQualityUrlConnectionRule_OfflineError_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityUrlConnectionRule_OfflineError_Message", resourceCulture);
            }
        }
        
        public static string ConnectedQualityUrlConnectionRule_UnknownError_Message {
            get {
                return ResourceManager.GetString("ConnectedQualityUrlConnectionRule_UnknownError_Message", resourceCulture);
            }
        }
        
        public static string ContentPage_AvailableVersion {
            get {
                return ResourceManager.GetString("ContentPage_AvailableVersion", resourceCulture);
            }
        }
        
        public static string ContentPage_Configuration_AddOnDetailsLabel {
            get {
                return ResourceManager.GetString("ContentPage_Configuration_AddOnDetailsLabel", resourceCulture);
            }
        }
        
        public static string ContentPage_Configuration_AddOnMissing {
            get {
                return ResourceManager.GetString("ContentPage_Configuration_AddOnMissing", resourceCulture);
            }
        }
        
        public static string ContentPage_Configuration_DetailsLabel {
            get {
                return ResourceManager.GetString("ContentPage_Configuration_DetailsLabel", resourceCulture);
            }
        }
        
        public static string ContentPage_Configuration_EmptyDetails_Message {
            get {
                return ResourceManager.GetString("ContentPage_Configuration_EmptyDetails_Message", resourceCulture);
            }
        }
        
        public static string ContentPage_Configuration_LicenseDetailsLabel {
            get {
                return ResourceManager.GetString("ContentPage_Configuration_LicenseDetailsLabel", resourceCulture);
            }
        }
        
        public static string ContentPage_Configuration_LicenseMissingToolTip {
            get {
                return ResourceManager.GetString("ContentPage_Configuration_LicenseMissingToolTip", resourceCulture);
            }
        }
        
        public static string ContentPage_News_Header {
            get {
                return ResourceManager.GetString("ContentPage_News_Header", resourceCulture);
            }
        }
        
        public static string ContentPage_SoftwareVersion_Header {
            get {
                return ResourceManager.GetString("ContentPage_SoftwareVersion_Header", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogView_ChangeSymbol_Button_Tooltip {
            get {
                return ResourceManager.GetString("CreateShortcutDialogView_ChangeSymbol_Button_Tooltip", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogView_Info_Description {
            get {
                return ResourceManager.GetString("CreateShortcutDialogView_Info_Description", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogView_ShortcutName_Label {
            get {
                return ResourceManager.GetString("CreateShortcutDialogView_ShortcutName_Label", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogView_ShortcutSymbol_Label {
            get {
                return ResourceManager.GetString("CreateShortcutDialogView_ShortcutSymbol_Label", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogView_SymbolIcon_Tooltip {
            get {
                return ResourceManager.GetString("CreateShortcutDialogView_SymbolIcon_Tooltip", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogViewModel_Button_CreateShortcut {
            get {
                return ResourceManager.GetString("CreateShortcutDialogViewModel_Button_CreateShortcut", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogViewModel_Button_CreateShortcut_Tooltip {
            get {
                return ResourceManager.GetString("CreateShortcutDialogViewModel_Button_CreateShortcut_Tooltip", resourceCulture);
            }
        }
        
        public static string CreateShortcutDialogViewModel_Caption {
            get {
                return ResourceManager.GetString("CreateShortcutDialogViewModel_Caption", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part1 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part1", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part10 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part10", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part2 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part2", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part3 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part3", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part4 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part4", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part5 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part5", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part6 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part6", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part7 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part7", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part8 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part8", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Long_Part9 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Long_Part9", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Short_Part1 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Short_Part1", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogView_Short_Part2 {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogView_Short_Part2", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogViewModel_Accept {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogViewModel_Accept", resourceCulture);
            }
        }
        
        public static string DataAcquisitionDialogViewModel_Decline {
            get {
                return ResourceManager.GetString("DataAcquisitionDialogViewModel_Decline", resourceCulture);
            }
        }
        
        public static string DirectoryValidation_InvalidPath {
            get {
                return ResourceManager.GetString("DirectoryValidation_InvalidPath", resourceCulture);
            }
        }
        
        public static string DirectoryValidation_NotExisting {
            get {
                return ResourceManager.GetString("DirectoryValidation_NotExisting", resourceCulture);
            }
        }
        
        public static string DirectoryValidation_PathNotWritable {
            get {
                return ResourceManager.GetString("DirectoryValidation_PathNotWritable", resourceCulture);
            }
        }
        
        public static string DirectoryValidation_PathTooLong {
            get {
                return ResourceManager.GetString("DirectoryValidation_PathTooLong", resourceCulture);
            }
        }
        
        public static string EditProfile_Header {
            get {
                return ResourceManager.GetString("EditProfile_Header", resourceCulture);
            }
        }
        
        public static string EditProjectFile_FileNotFoundMessage_Instruction {
            get {
                return ResourceManager.GetString("EditProjectFile_FileNotFoundMessage_Instruction", resourceCulture);
            }
        }
        
        public static string ExportActivatedInformation_Failed_CopyWasNotPossible {
            get {
                return ResourceManager.GetString("ExportActivatedInformation_Failed_CopyWasNotPossible", resourceCulture);
            }
        }
        
        public static string ExportActivatedInformation_Failed_EmptyExportPath {
            get {
                return ResourceManager.GetString("ExportActivatedInformation_Failed_EmptyExportPath", resourceCulture);
            }
        }
        
        public static string ExportActivatedInformation_Failed_NoProduct {
            get {
                return ResourceManager.GetString("ExportActivatedInformation_Failed_NoProduct", resourceCulture);
            }
        }
        
        public static string ExportActivatedInformation_Failed_SourceFileNotFound {
            get {
                return ResourceManager.GetString("ExportActivatedInformation_Failed_SourceFileNotFound", resourceCulture);
            }
        }
        
        public static string ExportActivatedInformation_Failed_WibuNotSupported {
            get {
                return ResourceManager.GetString("ExportActivatedInformation_Failed_WibuNotSupported", resourceCulture);
            }
        }
        
        public static string ExportLicenseUsageDialog_Cancel_Button {
            get {
                return ResourceManager.GetString("ExportLicenseUsageDialog_Cancel_Button", resourceCulture);
            }
        }
    }
}
