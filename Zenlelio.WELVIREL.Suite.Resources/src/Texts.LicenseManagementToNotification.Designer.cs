namespace Zenlelio.WELVIREL.Suite.Resources {
    public partial class Texts {
        
        public static string LicenseManagement_LicenseActivationError_Header {
            get {
                return ResourceManager.GetString("LicenseManagement_LicenseActivationError_Header", resourceCulture);
            }
        }
        
        public static string LicenseManagement_ManageLicenses {
            get {
                return ResourceManager.GetString("LicenseManagement_ManageLicenses", resourceCulture);
            }
        }
        
        public static string LicenseManagement_RefreshingLicenses {
            get {
                return ResourceManager.GetString("LicenseManagement_RefreshingLicenses", resourceCulture);
            }
        }
        
        public static string LicenseManagement_RefreshLicenses {
            get {
                return ResourceManager.GetString("LicenseManagement_RefreshLicenses", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Show_Activation_Keys {
            get {
                return ResourceManager.GetString("LicenseManagement_Show_Activation_Keys", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_Details_Features {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_Details_Features", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_Details_Version {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_Details_Version", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_DetailsValue {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_DetailsValue", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_EntitlementId {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_EntitlementId", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_Expires {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_Expires", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_NA {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_NA", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_ProductKey {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_ProductKey", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_ProductType {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_ProductType", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_State {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_State", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_State_Active {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_State_Active", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_State_Inactive {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_State_Inactive", resourceCulture);
            }
        }
        
        public static string LicenseManagement_Table_Version {
            get {
                return ResourceManager.GetString("LicenseManagement_Table_Version", resourceCulture);
            }
        }
        
        public static string LicenseName_Dongle {
            get {
                return ResourceManager.GetString("LicenseName_Dongle", resourceCulture);
            }
        }
        
        public static string LicenseName_Floating {
            get {
                return ResourceManager.GetString("LicenseName_Floating", resourceCulture);
            }
        }
        
        public static string LicenseName_Pc {
            get {
                return ResourceManager.GetString("LicenseName_Pc", resourceCulture);
            }
        }
        
        public static string LicenseName_Subscription {
            get {
                return ResourceManager.GetString("LicenseName_Subscription", resourceCulture);
            }
        }
        
        public static string LicenseName_Unknown {
            get {
                return ResourceManager.GetString("LicenseName_Unknown", resourceCulture);
            }
        }
        
        public static string LicenseOverview_Tooltip {
            get {
                return ResourceManager.GetString("LicenseOverview_Tooltip", resourceCulture);
            }
        }
        
        public static string LicenseOverView_VersionRange_AllVersions {
            get {
                return ResourceManager.GetString("LicenseOverView_VersionRange_AllVersions", resourceCulture);
            }
        }
        
        public static string LicenseOverview_VersionRange_Invalid {
            get {
                return ResourceManager.GetString("LicenseOverview_VersionRange_Invalid", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Distributed_Servers_Info {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Distributed_Servers_Info", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Distributed_Servers_Info_Additional {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Distributed_Servers_Info_Additional", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Enter_Server {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Enter_Server", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Error_DuplicateServer {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Error_DuplicateServer", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Error_EmptyServer {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Error_EmptyServer", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Header {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Header", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Header_CurrentUser {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Header_CurrentUser", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Header_LocalMachine {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Header_LocalMachine", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Header_State {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Header_State", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Server_Available {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Server_Available", resourceCulture);
            }
        }
        
        public static string LicenseServerSettingsStep_Server_NotAvailable {
            get {
                return ResourceManager.GetString("LicenseServerSettingsStep_Server_NotAvailable", resourceCulture);
            }
        }
        
        public static string LicenseUsageDialog_Title {
            get {
                return ResourceManager.GetString("LicenseUsageDialog_Title", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_GoToSupport_Button {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_GoToSupport_Button", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_Ok_Button {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_Ok_Button", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_Option1_Body_Prefix {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_Option1_Body_Prefix", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_Option1_Body_Suffix {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_Option1_Body_Suffix", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_Option1_Header_Text {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_Option1_Header_Text", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_Option2_Body {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_Option2_Body", resourceCulture);
            }
        }
        
        public static string LicenseUsageOptionsDialog_Option2_Header_Text {
            get {
                return ResourceManager.GetString("LicenseUsageOptionsDialog_Option2_Header_Text", resourceCulture);
            }
        }
        
        public static string Login_Description {
            get {
                return ResourceManager.GetString("Login_Description", resourceCulture);
            }
        }
        
        public static string Login_Failed_Header {
            get {
                return ResourceManager.GetString("Login_Failed_Header", resourceCulture);
            }
        }
        
        public static string Login_Failed_Message {
            get {
                return ResourceManager.GetString("Login_Failed_Message", resourceCulture);
            }
        }
        
        public static string Login_Failed_WrongSystemTime_Message {
            get {
                return ResourceManager.GetString("Login_Failed_WrongSystemTime_Message", resourceCulture);
            }
        }
        
        public static string Login_Header {
            get {
                return ResourceManager.GetString("Login_Header", resourceCulture);
            }
        }
        
        public static string Login_Tooltip {
            get {
                return ResourceManager.GetString("Login_Tooltip", resourceCulture);
            }
        }
        
        public static string Logout_Description {
            get {
                return ResourceManager.GetString("Logout_Description", resourceCulture);
            }
        }
        
        public static string Logout_Header {
            get {
                return ResourceManager.GetString("Logout_Header", resourceCulture);
            }
        }
        
        public static string Maintenance_NotSupported {
            get {
                return ResourceManager.GetString("Maintenance_NotSupported", resourceCulture);
            }
        }
        
        public static string MenuBar_StepGroup_Applications_Header {
            get {
                return ResourceManager.GetString("MenuBar_StepGroup_Applications_Header", resourceCulture);
            }
        }
        
        public static string MenuBar_StepGroup_Favorites_Header {
            get {
                return ResourceManager.GetString("MenuBar_StepGroup_Favorites_Header", resourceCulture);
            }
        }
        
        public static string MenuBar_StepGroup_Resources_Header {
            get {
                return ResourceManager.GetString("MenuBar_StepGroup_Resources_Header", resourceCulture);
            }
        }
        
        public static string MessageBox_Button_Cancel {
            get {
                return ResourceManager.GetString("MessageBox_Button_Cancel", resourceCulture);
            }
        }
        
        public static string MessageBox_Button_Cancel_Installation {
            get {
                return ResourceManager.GetString("MessageBox_Button_Cancel_Installation", resourceCulture);
            }
        }
        
        public static string MessageBox_Button_Continue {
            get {
                return ResourceManager.GetString("MessageBox_Button_Continue", resourceCulture);
            }
        }
        
        public static string MessageBox_Button_No {
            get {
                return ResourceManager.GetString("MessageBox_Button_No", resourceCulture);
            }
        }
        
        public static string MessageBox_Button_Ok {
            get {
                return ResourceManager.GetString("MessageBox_Button_Ok", resourceCulture);
            }
        }
        
        public static string MessageBox_Button_Yes {
            get {
                return ResourceManager.GetString("MessageBox_Button_Yes", resourceCulture);
            }
        }
        
        public static string MessageBox_Installation_Information_Instruction {
            get {
                return ResourceManager.GetString("MessageBox_Installation_Information_Instruction", resourceCulture);
            }
        }
        
        public static string MessageBox_Installation_Information_QuestionText {
            get {
                return ResourceManager.GetString("MessageBox_Installation_Information_QuestionText", resourceCulture);
            }
        }
        
        public static string MessageBox_Installation_Information_Text {
            get {
                return ResourceManager.GetString("MessageBox_Installation_Information_Text", resourceCulture);
            }
        }
        
        public static string MessageBox_NavigateToPrivacyPolicy_NotAvailable_Header {
            get {
                return ResourceManager.GetString("MessageBox_NavigateToPrivacyPolicy_NotAvailable_Header", resourceCulture);
            }
        }
        
        public static string MessageBox_NavigateToPrivacyPolicy_NotAvailable_Text {
            get {
                return ResourceManager.GetString("MessageBox_NavigateToPrivacyPolicy_NotAvailable_Text", resourceCulture);
            }
        }
        
        public static string MessageBox_Question_Default {
            get {
                return ResourceManager.GetString("MessageBox_Question_Default", resourceCulture);
            }
        }
        
        public static string MessageBox_Question_Default_OneButton {
            get {
                return ResourceManager.GetString("MessageBox_Question_Default_OneButton", resourceCulture);
            }
        }
        
        public static string MessageBox_Uninstallation_Information_Instruction {
            get {
                return ResourceManager.GetString("MessageBox_Uninstallation_Information_Instruction", resourceCulture);
            }
        }
        
        public static string MessageBox_Uninstallation_Information_Text {
            get {
                return ResourceManager.GetString("MessageBox_Uninstallation_Information_Text", resourceCulture);
            }
        }
        
        public static string NetworkState_Offline {
            get {
                return ResourceManager.GetString("NetworkState_Offline", resourceCulture);
            }
        }
        
        public static string NetworkState_Online {
            get {
                return ResourceManager.GetString("NetworkState_Online", resourceCulture);
            }
        }
        
        public static string NetworkState_Pending {
            get {
                return ResourceManager.GetString("NetworkState_Pending", resourceCulture);
            }
        }
        
        public static string Notification_Activation_Error_Header {
            get {
                return ResourceManager.GetString("Notification_Activation_Error_Header", resourceCulture);
            }
        }
        
        public static string Notification_AutomaticLicenseActivation_Failed_Caption {
            get {
                return ResourceManager.GetString("Notification_AutomaticLicenseActivation_Failed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_AutomaticLicenseActivation_Failed_Text {
            get {
                return ResourceManager.GetString("Notification_AutomaticLicenseActivation_Failed_Text", resourceCulture);
            }
        }
        
        public static string Notification_AutomaticLicenseActivation_Started_Caption {
            get {
                return ResourceManager.GetString("Notification_AutomaticLicenseActivation_Started_Caption", resourceCulture);
            }
        }
        
        public static string Notification_AutomaticLicenseActivation_Started_Text {
            get {
                return ResourceManager.GetString("Notification_AutomaticLicenseActivation_Started_Text", resourceCulture);
            }
        }
        
        public static string Notification_CloseButton_Text {
            get {
                return ResourceManager.GetString("Notification_CloseButton_Text", resourceCulture);
            }
        }
        
        public static string Notification_CloseButton_Tooltip {
            get {
                return ResourceManager.GetString("Notification_CloseButton_Tooltip", resourceCulture);
            }
        }
        
        public static string Notification_CreateShortcut_CreationFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_CreateShortcut_CreationFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_CreateShortcut_CreationFailed_Text {
            get {
                return ResourceManager.GetString("Notification_CreateShortcut_CreationFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_CreateShortcut_CreationSucceeded_Caption {
            get {
                return ResourceManager.GetString("Notification_CreateShortcut_CreationSucceeded_Caption", resourceCulture);
            }
        }
        
        public static string Notification_CreateShortcut_CreationSucceeded_Text {
            get {
                return ResourceManager.GetString("Notification_CreateShortcut_CreationSucceeded_Text", resourceCulture);
            }
        }
        
        public static string Notification_ElevatedJob_Error_Caption {
            get {
                return ResourceManager.GetString("Notification_ElevatedJob_Error_Caption", resourceCulture);
            }
        }
        
        public static string Notification_ElevatedJob_FailedExecution {
            get {
                return ResourceManager.GetString("Notification_ElevatedJob_FailedExecution", resourceCulture);
            }
        }
        
        public static string Notification_ElevatedJob_FailedInitialization_Text {
            get {
                return ResourceManager.GetString("Notification_ElevatedJob_FailedInitialization_Text", resourceCulture);
            }
        }
        
        public static string Notification_ElevatedJob_FailedVerification_Text {
            get {
                return ResourceManager.GetString("Notification_ElevatedJob_FailedVerification_Text", resourceCulture);
            }
        }
        
        public static string Notification_ElevationService_Availability_Caption {
            get {
                return ResourceManager.GetString("Notification_ElevationService_Availability_Caption", resourceCulture);
            }
        }
        
        public static string Notification_ElevationService_Available_Text {
            get {
                return ResourceManager.GetString("Notification_ElevationService_Available_Text", resourceCulture);
            }
        }
        
        public static string Notification_ElevationService_NotAvailable_Text {
            get {
                return ResourceManager.GetString("Notification_ElevationService_NotAvailable_Text", resourceCulture);
            }
        }
        
        public static string Notification_Execute_ZQSUri_Blocked_Caption {
            get {
                return ResourceManager.GetString("Notification_Execute_ZQSUri_Blocked_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Execute_ZQSUri_Blocked_Text {
            get {
                return ResourceManager.GetString("Notification_Execute_ZQSUri_Blocked_Text", resourceCulture);
            }
        }
        
        public static string Notification_Execute_ZQSUri_Failed_Caption {
            get {
                return ResourceManager.GetString("Notification_Execute_ZQSUri_Failed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Execute_ZQSUri_Failed_Text {
            get {
                return ResourceManager.GetString("Notification_Execute_ZQSUri_Failed_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_BadRequest_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_BadRequest_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_BadRequest_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_BadRequest_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_Forbidden_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_Forbidden_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_Forbidden_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_Forbidden_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_NotFound_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_NotFound_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_NotFound_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_NotFound_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_PreconditionFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_PreconditionFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_PreconditionFailed_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_PreconditionFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_ProxyAuth_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_ProxyAuth_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_ProxyAuth_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_ProxyAuth_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_RequestTimeout_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_RequestTimeout_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_RequestTimeout_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_RequestTimeout_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_ServerError_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_ServerError_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_ServerError_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_ServerError_Text", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_Unauthorized_Caption {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_Unauthorized_Caption", resourceCulture);
            }
        }
        
        public static string Notification_HttpClientDownloadJob_Unauthorized_Text {
            get {
                return ResourceManager.GetString("Notification_HttpClientDownloadJob_Unauthorized_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_CleanupFailed_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_CleanupFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_CleanupInterrupted_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_CleanupInterrupted_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_DownloadFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_Installation_DownloadFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Installation_DownloadFailed_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_DownloadFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_Error_Caption {
            get {
                return ResourceManager.GetString("Notification_Installation_Error_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Installation_Failed_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_Failed_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_FailedSoftware_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_FailedSoftware_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_FailedWithExitCode_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_FailedWithExitCode_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_Information_Caption {
            get {
                return ResourceManager.GetString("Notification_Installation_Information_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Installation_LoginCancelled_Caption {
            get {
                return ResourceManager.GetString("Notification_Installation_LoginCancelled_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Installation_LoginCancelled_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_LoginCancelled_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_NotStarted_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_NotStarted_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ProcessMonitorNotStarted_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_ProcessMonitorNotStarted_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_RebootRequired_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_RebootRequired_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ResumeInstallation_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_ResumeInstallation_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ValidationFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_Installation_ValidationFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ValidationFailedChecksumDiffers_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_ValidationFailedChecksumDiffers_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ValidationFailedChecksumEmpty_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_ValidationFailedChecksumEmpty_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ValidationFailedRefresh_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_ValidationFailedRefresh_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_ValidationFailedUnexpectedly_Text {
            get {
                return ResourceManager.GetString("Notification_Installation_ValidationFailedUnexpectedly_Text", resourceCulture);
            }
        }
        
        public static string Notification_Installation_Warning_Caption {
            get {
                return ResourceManager.GetString("Notification_Installation_Warning_Caption", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_CorruptedAddOn_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_CorruptedAddOn_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallAddOnException_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallAddOnException_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallAddOnFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallAddOnFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallCompleted_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallCompleted_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallingAddOn_Caption {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallingAddOn_Caption", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallingAddOn_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallingAddOn_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallSuccess_Caption {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallSuccess_Caption", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_InstallSuccess_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_InstallSuccess_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_NotEnoughDiscSpace_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_NotEnoughDiscSpace_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_TargetSoftwareNotAvailableAnymore_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_TargetSoftwareNotAvailableAnymore_Text", resourceCulture);
            }
        }
        
        public static string Notification_LegacyAddOnInstaller_TargetVersionNotDetected_Text {
            get {
                return ResourceManager.GetString("Notification_LegacyAddOnInstaller_TargetVersionNotDetected_Text", resourceCulture);
            }
        }
        
        public static string Notification_LicenseService_RefreshError_Caption {
            get {
                return ResourceManager.GetString("Notification_LicenseService_RefreshError_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Login_Failed_Caption {
            get {
                return ResourceManager.GetString("Notification_Login_Failed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Login_Failed_Text {
            get {
                return ResourceManager.GetString("Notification_Login_Failed_Text", resourceCulture);
            }
        }
        
        public static string Notification_Login_Refresh_Failed_Caption {
            get {
                return ResourceManager.GetString("Notification_Login_Refresh_Failed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_Login_Refresh_Failed_Text {
            get {
                return ResourceManager.GetString("Notification_Login_Refresh_Failed_Text", resourceCulture);
            }
        }
        
        public static string Notification_Maintenance_CorrectSystemFailed_Text {
            get {
                return ResourceManager.GetString("Notification_Maintenance_CorrectSystemFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_Maintenance_CorrectSystemSuccessful_Text {
            get {
                return ResourceManager.GetString("Notification_Maintenance_CorrectSystemSuccessful_Text", resourceCulture);
            }
        }
        
        public static string Notification_MaintenanceStatus_RefreshFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_MaintenanceStatus_RefreshFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_MaintenanceStatus_RefreshFailed_Text {
            get {
                return ResourceManager.GetString("Notification_MaintenanceStatus_RefreshFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_NetworkStateService_Internet_Caption {
            get {
                return ResourceManager.GetString("Notification_NetworkStateService_Internet_Caption", resourceCulture);
            }
        }
        
        public static string Notification_NetworkStateService_Internet_Text {
            get {
                return ResourceManager.GetString("Notification_NetworkStateService_Internet_Text", resourceCulture);
            }
        }
        
        public static string Notification_NetworkStateService_NoInternet_Caption {
            get {
                return ResourceManager.GetString("Notification_NetworkStateService_NoInternet_Caption", resourceCulture);
            }
        }
        
        public static string Notification_NetworkStateService_NoInternet_Text {
            get {
                return ResourceManager.GetString("Notification_NetworkStateService_NoInternet_Text", resourceCulture);
            }
        }
        
        public static string Notification_OpenButton_Text {
            get {
                return ResourceManager.GetString("Notification_OpenButton_Text", resourceCulture);
            }
        }
        
        public static string Notification_OpenIdService_LoginCancel_Caption {
            get {
                return ResourceManager.GetString("Notification_OpenIdService_LoginCancel_Caption", resourceCulture);
            }
        }
        
        public static string Notification_OpenIdService_LoginCancel_Text {
            get {
                return ResourceManager.GetString("Notification_OpenIdService_LoginCancel_Text", resourceCulture);
            }
        }
        
        public static string Notification_OpenProjectFile_DialogOpen_Caption {
            get {
                return ResourceManager.GetString("Notification_OpenProjectFile_DialogOpen_Caption", resourceCulture);
            }
        }
        
        public static string Notification_OpenProjectFile_DialogOpen_Text {
            get {
                return ResourceManager.GetString("Notification_OpenProjectFile_DialogOpen_Text", resourceCulture);
            }
        }
        
        public static string Notification_ProjectFileAssociations_DeleteItemFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_ProjectFileAssociations_DeleteItemFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_ProjectFileAssociations_DeleteItemFailed_Text {
            get {
                return ResourceManager.GetString("Notification_ProjectFileAssociations_DeleteItemFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_ProjectFileAssociations_EditItemFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_ProjectFileAssociations_EditItemFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_ProjectFileAssociations_EditItemFailed_Text {
            get {
                return ResourceManager.GetString("Notification_ProjectFileAssociations_EditItemFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_ProjectFileAssociations_OpenItemFailed_Caption {
            get {
                return ResourceManager.GetString("Notification_ProjectFileAssociations_OpenItemFailed_Caption", resourceCulture);
            }
        }
        
        public static string Notification_ProjectFileAssociations_OpenItemFailed_Text {
            get {
                return ResourceManager.GetString("Notification_ProjectFileAssociations_OpenItemFailed_Text", resourceCulture);
            }
        }
        
        public static string Notification_SoftwareDataService_SecurityUpdate_Caption {
            get {
                return ResourceManager.GetString("Notification_SoftwareDataService_SecurityUpdate_Caption", resourceCulture);
            }
        }
        
        public static string Notification_SoftwareDataService_SecurityUpdate_Instruction {
            get {
                return ResourceManager.GetString("Notification_SoftwareDataService_SecurityUpdate_Instruction", resourceCulture);
            }
        }
    }
}
