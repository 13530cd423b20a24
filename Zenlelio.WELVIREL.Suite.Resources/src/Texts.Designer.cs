namespace Zenlelio.WELVIREL.Suite.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zenlelio.WELVIREL.Suite.Resources.Text.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About_3rdPartyLicense_Header {
            get {
                return ResourceManager.GetString("About_3rdPartyLicense_Header", resourceCulture);
            }
        }
        
        public static string About_ApiServer_Name {
            get {
                return ResourceManager.GetString("About_ApiServer_Name", resourceCulture);
            }
        }
        
        public static string About_Copyright {
            get {
                return ResourceManager.GetString("About_Copyright", resourceCulture);
            }
        }
        
        public static string About_DataAcquisition_Header {
            get {
                return ResourceManager.GetString("About_DataAcquisition_Header", resourceCulture);
            }
        }
        
        public static string About_FrameworkAgreement_Header {
            get {
                return ResourceManager.GetString("About_FrameworkAgreement_Header", resourceCulture);
            }
        }
        
        public static string About_Header {
            get {
                return ResourceManager.GetString("About_Header", resourceCulture);
            }
        }
        
        public static string About_NoApiVersion {
            get {
                return ResourceManager.GetString("About_NoApiVersion", resourceCulture);
            }
        }

        public static string About_Version_Header {
            get {
                return ResourceManager.GetString("About_Version_Header", resourceCulture);
            }
        }
        
        public static string About_Version_WithNumber {
            get {
                return ResourceManager.GetString("About_Version_WithNumber", resourceCulture);
            }
        }

        public static string AboutShortcutDialogViewModel_Caption {
            get {
                return ResourceManager.GetString("AboutShortcutDialogViewModel_Caption", resourceCulture);
            }
        }
        
        public static string AboutShortcutDialogViewModel_Text {
            get {
                return ResourceManager.GetString("AboutShortcutDialogViewModel_Text", resourceCulture);
            }
        }

        public static string ActivateLicense_Header {
            get {
                return ResourceManager.GetString("ActivateLicense_Header", resourceCulture);
            }
        }
        
        public static string ActivateLicense_Tooltip {
            get {
                return ResourceManager.GetString("ActivateLicense_Tooltip", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_Activate_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Activate_Button", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_Activate_Duplicate_Error {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Activate_Duplicate_Error", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_Activate_Mixed_Technology_Error {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Activate_Mixed_Technology_Error", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Failed_StatusText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Failed_StatusText", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Header", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_InProgress_StatusText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_InProgress_StatusText", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Product_Action_ActionFailed {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Action_ActionFailed", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Product_Action_ActionStarted {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Action_ActionStarted", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Product_Action_ActionSucceeded {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Action_ActionSucceeded", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Product_Action_ActionUnknown {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Action_ActionUnknown", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Product_Activation_Failed_MessageBox_Text {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Activation_Failed_MessageBox_Text", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Product_Activation_Failed_MessageBox_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Activation_Failed_MessageBox_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Product_Header_ActivationFailed {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Header_ActivationFailed", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Product_Header_ActivationInProgress {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Header_ActivationInProgress", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Product_Header_ActivationSucceeded {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Header_ActivationSucceeded", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Product_Header_WaitingForActivation {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Product_Header_WaitingForActivation", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Successfully_StatusText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Successfully_StatusText", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchTo_Online_Tooltip {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchTo_Online_Tooltip", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchTo_Tooltip {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchTo_Tooltip", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchToHint_Part1 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchToHint_Part1", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchToHint_Part2 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchToHint_Part2", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_SwitchToOffline {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchToOffline", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchToOffline_Forbidden {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchToOffline_Forbidden", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchToOnline {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchToOnline", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_SwitchToOnline_Forbidden {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_SwitchToOnline_Forbidden", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Table_ActivationSource {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_ActivationSource", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Table_ActivationType {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_ActivationType", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Table_EntitlementId {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_EntitlementId", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Table_Key_Id {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_Key_Id", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicense_Table_ProductKey {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_ProductKey", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Table_ProductType {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_ProductType", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Table_Version {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Table_Version", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicense_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicense_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicenseFailed_CollectSupportData_Tooltip {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicenseFailed_CollectSupportData_Tooltip", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicenseFailed_NeedHelp_Part1 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicenseFailed_NeedHelp_Part1", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivateLicenseFailed_NeedHelp_Part2 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicenseFailed_NeedHelp_Part2", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivateLicenseFailed_NeedHelp_Part4 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivateLicenseFailed_NeedHelp_Part4", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationCode_EmptyLabel {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationCode_EmptyLabel", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationCode_EmptyLabel_Disabled {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationCode_EmptyLabel_Disabled", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationCode_Label {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationCode_Label", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationCode_Tooltip {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationCode_Tooltip", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivationFailed_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationFailed_Message", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivationFailedWibuTicket_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationFailedWibuTicket_Message", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivationPartiallyFailed_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationPartiallyFailed_Message", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationSources_Offline_Subtitle {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationSources_Offline_Subtitle", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationSources_Subtitle {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationSources_Subtitle", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_ActivationSuccessfully_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationSuccessfully_Message", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_ActivationTarget_PC {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_ActivationTarget_PC", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_Add_NoProduct_ErrorMessage {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Add_NoProduct_ErrorMessage", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_Add_OnlyOffline_ErrorMessage {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Add_OnlyOffline_ErrorMessage", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_AddActivationCode_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_AddActivationCode_Button", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_AssignLicense_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_AssignLicense_Header", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_AssignLicense_Offline_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_AssignLicense_Offline_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_AssignLicense_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_AssignLicense_Title", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_Back_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Back_Button", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_CanNotClose_MessageBox_Text {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_CanNotClose_MessageBox_Text", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_CanNotClose_MessageBox_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_CanNotClose_MessageBox_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_Close_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Close_Button", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_DeleteMessageBox_Description {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_Description", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_DeleteMessageBox_EntitlementButton {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_EntitlementButton", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_DeleteMessageBox_HideProducts {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_HideProducts", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_DeleteMessageBox_ProductButton {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_ProductButton", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_DeleteMessageBox_Question {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_Question", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_DeleteMessageBox_ShowProducts {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_ShowProducts", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_DeleteMessageBox_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_DeleteMessageBox_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_EnterLicense_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_EnterLicense_Header", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_EnterLicense_Offline_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_EnterLicense_Offline_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_EnterLicense_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_EnterLicense_Title", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_Finish_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Finish_Button", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_GenerateRequestFile_ForwardHereButtonText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_GenerateRequestFile_ForwardHereButtonText", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_HideDetails {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_HideDetails", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_LockCriteria_Dongle {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_LockCriteria_Dongle", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_LockCriteria_Dongles_Tooltip {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_LockCriteria_Dongles_Tooltip", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_LockCriteria_DonglesNotAvailable {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_LockCriteria_DonglesNotAvailable", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_LockCriteria_PC {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_LockCriteria_PC", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_Next_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_Next_Button", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_NoActivationCodeEntered {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_NoActivationCodeEntered", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_NoDongleSelected_ActivationSource {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_NoDongleSelected_ActivationSource", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_NoDongleSelected_Hint {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_NoDongleSelected_Hint", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_NothingToDo {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_NothingToDo", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Add_Wibu_Error {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Add_Wibu_Error", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_Finish_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Finish_Button", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_ContentNotGenerated {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_ContentNotGenerated", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_DirectoryNotFound {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_DirectoryNotFound", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_EmptyContent {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_EmptyContent", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_EmptyIdList {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_EmptyIdList", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_FileNotWritten {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_FileNotWritten", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_IOError {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_IOError", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_PathTooLong {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_PathTooLong", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_StatusText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_StatusText", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_UnauthorizedAccess {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_UnauthorizedAccess", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_WibuNotSupported {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Failed_WibuNotSupported", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_FileName {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_FileName", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_GoToFile {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_GoToFile", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Header", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_InProgress_StatusText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_InProgress_StatusText", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_NextSteps {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_NextSteps", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Cancel {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Cancel", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Caption {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Caption", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Header", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_SaveRetry {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_SaveRetry", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Header", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Hyperlink {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Hyperlink", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Message", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Number {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepOne_Number", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepThree_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepThree_Header", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepThree_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepThree_Message", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepThree_Number {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepThree_Number", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepTwo_Header {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepTwo_Header", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepTwo_Message {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepTwo_Message", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepTwo_Number {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StepTwo_Number", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StorageLocation {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_StorageLocation", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Success_StatusText {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Success_StatusText", resourceCulture);
            }
        }

        public static string ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Title {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Title", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_ImportLicenseFile_Button {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_ImportLicenseFile_Button", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Preparation_BasicCondition1 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Preparation_BasicCondition1", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Preparation_BasicCondition2 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Preparation_BasicCondition2", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Preparation_BasicCondition3 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Preparation_BasicCondition3", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Preparation_Continue {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Preparation_Continue", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Preparation_Enumeration_1 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Preparation_Enumeration_1", resourceCulture);
            }
        }
        
        public static string ActivateLicenseWizard_OfflineActivation_Preparation_Enumeration_2 {
            get {
                return ResourceManager.GetString("ActivateLicenseWizard_OfflineActivation_Preparation_Enumeration_2", resourceCulture);
            }
        }
    }
}
