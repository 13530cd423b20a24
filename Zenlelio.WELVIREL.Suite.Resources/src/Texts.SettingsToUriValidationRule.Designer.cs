namespace Zenlelio.WELVIREL.Suite.Resources {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen vorzunehmen, bearbeiten Sie die .ResX-Datei und führen Sie ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    public partial class Texts {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string Settings_Header {
            get {
                return ResourceManager.GetString("Settings_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string Settings_Tooltip {
            get {
                return ResourceManager.GetString("Settings_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No other Software Packages are installed ähnelt.
        /// </summary>
        public static string Software_Empty_InstalledSoftware_Header {
            get {
                return ResourceManager.GetString("Software_Empty_InstalledSoftware_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There is Additional Software from the ZENLELIO Suite which are currently not installed on your
        ///or are not installable on your ähnelt.
        /// </summary>
        public static string Software_Empty_InstalledSoftware_Message {
            get {
                return ResourceManager.GetString("Software_Empty_InstalledSoftware_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software Store ähnelt.
        /// </summary>
        public static string SoftwareStore_Header {
            get {
                return ResourceManager.GetString("SoftwareStore_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suite MTC License (Free/Trial) ähnelt.
        /// </summary>
        public static string SolutionFreeLicense {
            get {
                return ResourceManager.GetString("SolutionFreeLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO Suite MTC License (Pro) ähnelt.
        /// </summary>
        public static string SolutionProLicense {
            get {
                return ResourceManager.GetString("SolutionProLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Start solution ähnelt.
        /// </summary>
        public static string SolutionStepItem_StartSolution_ToolTip {
            get {
                return ResourceManager.GetString("SolutionStepItem_StartSolution_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suite MTC License (Trial) ähnelt.
        /// </summary>
        public static string SolutionTrialLicense {
            get {
                return ResourceManager.GetString("SolutionTrialLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO Suite MTC License (Viewer) ähnelt.
        /// </summary>
        public static string SolutionViewerLicense {
            get {
                return ResourceManager.GetString("SolutionViewerLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Check license tickets ähnelt.
        /// </summary>
        public static string SplashScreen_Message_CheckLicenseTickets {
            get {
                return ResourceManager.GetString("SplashScreen_Message_CheckLicenseTickets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create persistence file ähnelt.
        /// </summary>
        public static string SplashScreen_Message_CreatePersistence {
            get {
                return ResourceManager.GetString("SplashScreen_Message_CreatePersistence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initializing application services ähnelt.
        /// </summary>
        public static string SplashScreen_Message_InitializeApplication {
            get {
                return ResourceManager.GetString("SplashScreen_Message_InitializeApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initializing CodeMeter gateway ähnelt.
        /// </summary>
        public static string SplashScreen_Message_InitializeCodemeterGateway {
            get {
                return ResourceManager.GetString("SplashScreen_Message_InitializeCodemeterGateway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initializing background services ähnelt.
        /// </summary>
        public static string SplashScreen_Message_InitializeServices {
            get {
                return ResourceManager.GetString("SplashScreen_Message_InitializeServices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Resume the following software setup ähnelt.
        /// </summary>
        public static string SplashScreen_Message_ResumeSoftwareInstallation {
            get {
                return ResourceManager.GetString("SplashScreen_Message_ResumeSoftwareInstallation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update software store ähnelt.
        /// </summary>
        public static string SplashScreen_Message_UpdateSoftwareStore {
            get {
                return ResourceManager.GetString("SplashScreen_Message_UpdateSoftwareStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Certificate error. ähnelt.
        /// </summary>
        public static string SslTcpServer_CertificateError_Header {
            get {
                return ResourceManager.GetString("SslTcpServer_CertificateError_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Certificate [] is not imported in current context. Could not create test setup agent. ähnelt.
        /// </summary>
        public static string SslTcpServer_CertificateError_Message {
            get {
                return ResourceManager.GetString("SslTcpServer_CertificateError_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die String must not be empty. ähnelt.
        /// </summary>
        public static string StringNotEmptyRule_Error_Header {
            get {
                return ResourceManager.GetString("StringNotEmptyRule_Error_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die String must not be empty and should contain at least one character. ähnelt.
        /// </summary>
        public static string StringNotEmptyRule_Error_Message {
            get {
                return ResourceManager.GetString("StringNotEmptyRule_Error_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Back ähnelt.
        /// </summary>
        public static string SuiteSetup_Back_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Back_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string SuiteSetup_Cancel_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Cancel_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure you want to cancel the installation? ähnelt.
        /// </summary>
        public static string SuiteSetup_CancelSetupMessage_Message {
            get {
                return ResourceManager.GetString("SuiteSetup_CancelSetupMessage_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO MiQroscopy Suite Setup ähnelt.
        /// </summary>
        public static string SuiteSetup_CancelSetupMessage_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_CancelSetupMessage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Close ähnelt.
        /// </summary>
        public static string SuiteSetup_Close_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Close_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please close Windows Explorer and retry. ähnelt.
        /// </summary>
        public static string SuiteSetup_CloseExplorer_Message {
            get {
                return ResourceManager.GetString("SuiteSetup_CloseExplorer_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not remove all files of old version ähnelt.
        /// </summary>
        public static string SuiteSetup_CloseExplorer_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_CloseExplorer_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installing this product will downgrade already installed components.Please update already installed components to the latest version first. ähnelt.
        /// </summary>
        public static string SuiteSetup_DowngradeDetectedMessage {
            get {
                return ResourceManager.GetString("SuiteSetup_DowngradeDetectedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Downgrade detected ähnelt.
        /// </summary>
        public static string SuiteSetup_DowngradeDetectedTitle {
            get {
                return ResourceManager.GetString("SuiteSetup_DowngradeDetectedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abort ähnelt.
        /// </summary>
        public static string SuiteSetup_ErrorDialog_AbortButton {
            get {
                return ResourceManager.GetString("SuiteSetup_ErrorDialog_AbortButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ignore ähnelt.
        /// </summary>
        public static string SuiteSetup_ErrorDialog_IgnoreButton {
            get {
                return ResourceManager.GetString("SuiteSetup_ErrorDialog_IgnoreButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die I agree to the terms of the above mentioned data protection information ähnelt.
        /// </summary>
        public static string SuiteSetup_FrameworkAgreementStep_Accept_CheckBox {
            get {
                return ResourceManager.GetString("SuiteSetup_FrameworkAgreementStep_Accept_CheckBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die data protection information ähnelt.
        /// </summary>
        public static string SuiteSetup_FrameworkAgreementStep_DataProtection_LinkText {
            get {
                return ResourceManager.GetString("SuiteSetup_FrameworkAgreementStep_DataProtection_LinkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An unexpected error occurred. ähnelt.
        /// </summary>
        public static string SuiteSetup_GenericError {
            get {
                return ResourceManager.GetString("SuiteSetup_GenericError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Generic error ähnelt.
        /// </summary>
        public static string SuiteSetup_GenericError_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_GenericError_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A text string of additional value identifiers which should be included in the final bundle setup.
        ///Additional values can not overwrite already existing setup variables. ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_AdditionalValues_Description {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_AdditionalValues_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CreateDesktopShortcut ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_CreateDesktopShortcutVariable {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_CreateDesktopShortcutVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Install ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_InstallOption {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_InstallOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die /log &lt;Path to logfile&gt; ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_LogOption {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_LogOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die /norestart ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_NoRestartOption {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_NoRestartOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Options ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_OptionsVariable {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_OptionsVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die /quiet ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_QuietOption {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_QuietOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Command line options: ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die UpdateServer ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_UpdateServerVariable {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_UpdateServerVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die UseLegacyFileVerification ähnelt.
        /// </summary>
        public static string SuiteSetup_Help_UseLegacyFileVerificationVariable {
            get {
                return ResourceManager.GetString("SuiteSetup_Help_UseLegacyFileVerificationVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Install ähnelt.
        /// </summary>
        public static string SuiteSetup_Install_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Install_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancelling installation... ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_Cancelling {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_Cancelling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Download of required framework failed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_ExecuteExePackage_DownloadFailed {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_ExecuteExePackage_DownloadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A WebView2 Runtime (version: ${Version}) for your user is already installed ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_ExecuteExePackage_WebView_InstalledPerUser {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_ExecuteExePackage_WebView_InstalledPerUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No WebView2 Runtime (min. version: ${MinVersion}) found. Start installation of required software. ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_ExecuteExePackage_WebView_NotInstalled {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_ExecuteExePackage_WebView_NotInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installation of required framework failed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_ExecutePackageFailed {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_ExecutePackageFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initializing installation... ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_Initializing {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_Initializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installation canceled! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_InstallCanceled {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_InstallCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installation completed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_InstallCompleted {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_InstallCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installation failed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_InstallFailed {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_InstallFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Processing... ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_Processing {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_Processing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Repair canceled! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_RepairCanceled {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_RepairCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Repair completed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_RepairCompleted {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_RepairCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Repair failed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_RepairFailed {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_RepairFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO Suite Setup ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_SetupProgress_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_SetupProgress_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uninstallation canceled! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_UninstallCanceled {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_UninstallCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uninstallation completed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_UninstallCompleted {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_UninstallCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uninstallation failed! ähnelt.
        /// </summary>
        public static string SuiteSetup_InstallActionStep_UninstallFailed {
            get {
                return ResourceManager.GetString("SuiteSetup_InstallActionStep_UninstallFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO Suite Modify ähnelt.
        /// </summary>
        public static string SuiteSetup_ModifyStep_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_ModifyStep_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Next ähnelt.
        /// </summary>
        public static string SuiteSetup_Next_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Next_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create desktop icon ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_CreateDesktopShortcut {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_CreateDesktopShortcut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Install update service ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_InstallUpdateService {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_InstallUpdateService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Options ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use custom server: ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_Custom {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select custom update server ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_Custom_Tooltip {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_Custom_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select the default update source for ZENLELIO MiQroscopy Suite components. ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_Description {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update source ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_Header {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use public Internet server ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_Internet {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_Internet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No updates ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_None {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use default installation server: ${DefaultUpdateSourcePath} ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UpdateSource_Path {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UpdateSource_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use legacy file verification and service (for internal use, no restart needed) ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UseLegacyFileVerification {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UseLegacyFileVerification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enable this option only if requested by ZENLELIO or when FileVerificationService fails to start, otherwise leave this unchecked. ähnelt.
        /// </summary>
        public static string SuiteSetup_OptionsStep_UseLegacyFileVerificationTooltip {
            get {
                return ResourceManager.GetString("SuiteSetup_OptionsStep_UseLegacyFileVerificationTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The setup could not be finished. [Rest der Zeichenfolge wurde abgeschnitten]&quot;; ähnelt.
        /// </summary>
        public static string SuiteSetup_ProcessStillRunning_Message {
            get {
                return ResourceManager.GetString("SuiteSetup_ProcessStillRunning_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suite components are still running ähnelt.
        /// </summary>
        public static string SuiteSetup_ProcessStillRunning_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_ProcessStillRunning_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Repair ähnelt.
        /// </summary>
        public static string SuiteSetup_Repair_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Repair_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO MiQroscopy Suite Setup ähnelt.
        /// </summary>
        public static string SuiteSetup_Title {
            get {
                return ResourceManager.GetString("SuiteSetup_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uninstall ähnelt.
        /// </summary>
        public static string SuiteSetup_Uninstall_Button {
            get {
                return ResourceManager.GetString("SuiteSetup_Uninstall_Button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version ${Major}.${Minor}.${Revision} ähnelt.
        /// </summary>
        public static string SuiteSetup_Version {
            get {
                return ResourceManager.GetString("SuiteSetup_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The software you are trying to start did not start. 
        ///Please contact your software administrator to get the software started. ähnelt.
        /// </summary>
        public static string SuiteStart_ExecuteSoftware_MessageBox_Error_Instruction {
            get {
                return ResourceManager.GetString("SuiteStart_ExecuteSoftware_MessageBox_Error_Instruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unable to start ähnelt.
        /// </summary>
        public static string SuiteStart_ExecuteSoftware_MessageBox_Error_Text {
            get {
                return ResourceManager.GetString("SuiteStart_ExecuteSoftware_MessageBox_Error_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Starting ähnelt.
        /// </summary>
        public static string SuiteStart_ExecuteSoftware_SplashScreen_Header_Text {
            get {
                return ResourceManager.GetString("SuiteStart_ExecuteSoftware_SplashScreen_Header_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not close all instances of the suite ähnelt.
        /// </summary>
        public static string SuiteUpdater_ErrorMessage_CouldNotCloseSuite {
            get {
                return ResourceManager.GetString("SuiteUpdater_ErrorMessage_CouldNotCloseSuite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not restart the suite. The update was successful, please restart the suite manually.
        ///
        ///If it does not start please reinstall from the installation pack. ähnelt.
        /// </summary>
        public static string SuiteUpdater_ErrorMessage_CouldNotRestartSuite {
            get {
                return ResourceManager.GetString("SuiteUpdater_ErrorMessage_CouldNotRestartSuite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Too many instances of suite have been started. ähnelt.
        /// </summary>
        public static string SuiteUpdater_ErrorMessage_TooManySuiteInstances {
            get {
                return ResourceManager.GetString("SuiteUpdater_ErrorMessage_TooManySuiteInstances", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not install the update. Please try again later. ähnelt.
        /// </summary>
        public static string SuiteUpdater_ErrorMessage_UpdateFailed {
            get {
                return ResourceManager.GetString("SuiteUpdater_ErrorMessage_UpdateFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update installed ähnelt.
        /// </summary>
        public static string SuiteUpdater_Header_UpdateSuccess {
            get {
                return ResourceManager.GetString("SuiteUpdater_Header_UpdateSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Closing app... ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_ClosingApp {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_ClosingApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_ErrorTitle {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_ErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initializing update... ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_InitializingUpdate {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_InitializingUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installing update... ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_InstallingUpdate {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_InstallingUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Starting ZENLELIO MiQroscopy Suite... ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_StartingSuite {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_StartingSuite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The package was installed successfully. ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_UpdateSuccess {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_UpdateSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installing Update ähnelt.
        /// </summary>
        public static string SuiteUpdater_Message_Updating {
            get {
                return ResourceManager.GetString("SuiteUpdater_Message_Updating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Updating ZENLELIO MiQroscopy Suite requires a system reboot. Please reboot your system.
        ///
        ///After the system has rebooted the installation will continue automatically. ähnelt.
        /// </summary>
        public static string SuiteUpdater_Reboot_Required_Message {
            get {
                return ResourceManager.GetString("SuiteUpdater_Reboot_Required_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create ZENLELIO Suite Support Report ähnelt.
        /// </summary>
        public static string Support_CollectSupportData {
            get {
                return ResourceManager.GetString("Support_CollectSupportData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The ZENLELIO MiQroscopy Suite support report is being created.
        ///
        ///It might take a few minutes... ähnelt.
        /// </summary>
        public static string Support_CollectSupportData_Collecting_Message {
            get {
                return ResourceManager.GetString("Support_CollectSupportData_Collecting_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Support report finished ähnelt.
        /// </summary>
        public static string Support_CollectSupportData_Done_Header {
            get {
                return ResourceManager.GetString("Support_CollectSupportData_Done_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The ZENLELIO MiQroscopy Suite support report was created successfully.
        ///Please send this to software support. ähnelt.
        /// </summary>
        public static string Support_CollectSupportData_Done_Message {
            get {
                return ResourceManager.GetString("Support_CollectSupportData_Done_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Laptop computer ähnelt.
        /// </summary>
        public static string Support_DeviceType_CustomerLaptop {
            get {
                return ResourceManager.GetString("Support_DeviceType_CustomerLaptop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Desktop computer ähnelt.
        /// </summary>
        public static string Support_DeviceType_CustomerPc {
            get {
                return ResourceManager.GetString("Support_DeviceType_CustomerPc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die unknown ähnelt.
        /// </summary>
        public static string Support_DeviceType_Unknown {
            get {
                return ResourceManager.GetString("Support_DeviceType_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Support ähnelt.
        /// </summary>
        public static string Support_Header {
            get {
                return ResourceManager.GetString("Support_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Remote Support ähnelt.
        /// </summary>
        public static string Support_RemoteSupport {
            get {
                return ResourceManager.GetString("Support_RemoteSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Service Tag: {0} ähnelt.
        /// </summary>
        public static string Support_ServiceTag {
            get {
                return ResourceManager.GetString("Support_ServiceTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ZENLELIO MiQroscopy Suite Support Report ähnelt.
        /// </summary>
        public static string Support_SoftwareSupport_CustomerSupport {
            get {
                return ResourceManager.GetString("Support_SoftwareSupport_CustomerSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Additional support contact ähnelt.
        /// </summary>
        public static string Support_SoftwareSupport_CustomerSupport_Page {
            get {
                return ResourceManager.GetString("Support_SoftwareSupport_CustomerSupport_Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Support contact ähnelt.
        /// </summary>
        public static string Support_SoftwareSupport_Header {
            get {
                return ResourceManager.GetString("Support_SoftwareSupport_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device Model: ähnelt.
        /// </summary>
        public static string Support_SystemInformation_DeviceModel {
            get {
                return ResourceManager.GetString("Support_SystemInformation_DeviceModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device Type: ähnelt.
        /// </summary>
        public static string Support_SystemInformation_DeviceType {
            get {
                return ResourceManager.GetString("Support_SystemInformation_DeviceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System Information ähnelt.
        /// </summary>
        public static string Support_SystemInformation_Header {
            get {
                return ResourceManager.GetString("Support_SystemInformation_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Operating System: ähnelt.
        /// </summary>
        public static string Support_SystemInformation_OperatingSystem {
            get {
                return ResourceManager.GetString("Support_SystemInformation_OperatingSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error ähnelt.
        /// </summary>
        public static string SystemNotification_NotificationType_Error {
            get {
                return ResourceManager.GetString("SystemNotification_NotificationType_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Information ähnelt.
        /// </summary>
        public static string SystemNotification_NotificationType_Information {
            get {
                return ResourceManager.GetString("SystemNotification_NotificationType_Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Success ähnelt.
        /// </summary>
        public static string SystemNotification_NotificationType_Success {
            get {
                return ResourceManager.GetString("SystemNotification_NotificationType_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warning ähnelt.
        /// </summary>
        public static string SystemNotification_NotificationType_Warning {
            get {
                return ResourceManager.GetString("SystemNotification_NotificationType_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tech Guide ähnelt.
        /// </summary>
        public static string TechGuide_Header {
            get {
                return ResourceManager.GetString("TechGuide_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Button_No_Text {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Button_No_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activate and Retry ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Button_Yes_Text {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Button_Yes_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activation still failed ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Failed_Header {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Failed_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Some of your licences are not activated on this machine but could not be activated. ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Failed_Message {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Failed_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No valid software license key found ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Header {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die It appears that some or all of your licences are not activated on this machine. ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Message {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you want to activate and retry? ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Question {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activation successful ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Solved_Header {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Solved_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Your licences were activated on this machine. Please restart the suite. ähnelt.
        /// </summary>
        public static string Thales_Persistence_Error_Solved_Message {
            get {
                return ResourceManager.GetString("Thales_Persistence_Error_Solved_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activation ID ähnelt.
        /// </summary>
        public static string ThalesLicenseProduct_AdditionalValue_ActivationId {
            get {
                return ResourceManager.GetString("ThalesLicenseProduct_AdditionalValue_ActivationId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Consumed ähnelt.
        /// </summary>
        public static string ThalesLicenseProduct_AdditionalValue_Consumed {
            get {
                return ResourceManager.GetString("ThalesLicenseProduct_AdditionalValue_Consumed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License Mode ähnelt.
        /// </summary>
        public static string ThalesLicenseProduct_AdditionalValue_LicenseMode {
            get {
                return ResourceManager.GetString("ThalesLicenseProduct_AdditionalValue_LicenseMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Source ähnelt.
        /// </summary>
        public static string ThalesLicenseProduct_AdditionalValue_Source {
            get {
                return ResourceManager.GetString("ThalesLicenseProduct_AdditionalValue_Source", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Start Date ähnelt.
        /// </summary>
        public static string ThalesLicenseProduct_AdditionalValue_StartDate {
            get {
                return ResourceManager.GetString("ThalesLicenseProduct_AdditionalValue_StartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software license key format is invalid ähnelt.
        /// </summary>
        public static string TicketKeyValidationRule_InvalidFormatError_Header {
            get {
                return ResourceManager.GetString("TicketKeyValidationRule_InvalidFormatError_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License ticket key is not in the correct XXXX-XXXX-XXXX10 or XXXX-XXXX-XXXXXXXXXX12 format ähnelt.
        /// </summary>
        public static string TicketKeyValidationRule_InvalidFormatError_Message {
            get {
                return ResourceManager.GetString("TicketKeyValidationRule_InvalidFormatError_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Training ähnelt.
        /// </summary>
        public static string Training_Header {
            get {
                return ResourceManager.GetString("Training_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die About ähnelt.
        /// </summary>
        public static string Tray_About {
            get {
                return ResourceManager.GetString("Tray_About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Exit ähnelt.
        /// </summary>
        public static string Tray_Exit {
            get {
                return ResourceManager.GetString("Tray_Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Open ähnelt.
        /// </summary>
        public static string Tray_Open {
            get {
                return ResourceManager.GetString("Tray_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string Tray_Settings {
            get {
                return ResourceManager.GetString("Tray_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unsigned integer out of range ähnelt.
        /// </summary>
        public static string UnsignedShortIntegerValidationRule_Header {
            get {
                return ResourceManager.GetString("UnsignedShortIntegerValidationRule_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unsigned integer out of range (0&lt;=r&lt;=65535) ähnelt.
        /// </summary>
        public static string UnsignedShortIntegerValidationRule_Message {
            get {
                return ResourceManager.GetString("UnsignedShortIntegerValidationRule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hide details  ähnelt.
        /// </summary>
        public static string UpdateLicenseDialog_HideDetails {
            get {
                return ResourceManager.GetString("UpdateLicenseDialog_HideDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show details ähnelt.
        /// </summary>
        public static string UpdateLicenseDialog_ShowDetails {
            get {
                return ResourceManager.GetString("UpdateLicenseDialog_ShowDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 1 ähnelt.
        /// </summary>
        public static string UpdateLicenseDialog_Step1_Header_Number {
            get {
                return ResourceManager.GetString("UpdateLicenseDialog_Step1_Header_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 2 ähnelt.
        /// </summary>
        public static string UpdateLicenseDialog_Step2_Header_Number {
            get {
                return ResourceManager.GetString("UpdateLicenseDialog_Step2_Header_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 3 ähnelt.
        /// </summary>
        public static string UpdateLicenseDialog_Step3_Header_Number {
            get {
                return ResourceManager.GetString("UpdateLicenseDialog_Step3_Header_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License update required ähnelt.
        /// </summary>
        public static string UpdateLicenseDialog_Title {
            get {
                return ResourceManager.GetString("UpdateLicenseDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software Updates ähnelt.
        /// </summary>
        public static string UpdateSettingsStep_Header {
            get {
                return ResourceManager.GetString("UpdateSettingsStep_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die If you do not have administration rights the settings will only be valid for the current user. ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_AdminInfo {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_AdminInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show also pre-releases ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_AvailableVersion {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_AvailableVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Current version ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_CurrentVersion {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_CurrentVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use custom server: ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_Custom {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select custom update server ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_Custom_ToolTip {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_Custom_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update channel ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_Installation_Header {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_Installation_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Request updates from the public ZENLELIO server ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_Internet {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_Internet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No updates ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_None {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use default server: ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_Path {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Refreshing software list ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_RefreshingSoftwareList {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_RefreshingSoftwareList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die View Release Notes ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_ReleaseNotes_Tooltip {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_ReleaseNotes_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Checking for security updates ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_SecurityUpdate {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_SecurityUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software installation in progress ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_SoftwareInstallationInProgress {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_SoftwareInstallationInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Everything up to date ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_SoftwareUpToDate {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_SoftwareUpToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This operation needs administration rights. An UAC dialog might show up. ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_UacIcon_ToolTip {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_UacIcon_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_Update_Header {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_Update_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The necessary file verification service will be installed at next start ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_UpdateServiceNotRunning_Info {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_UpdateServiceNotRunning_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The file verification service is running and will be updated on demand ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_UpdateServiceRunning_Info {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_UpdateServiceRunning_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use legacy file verification ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_UseLegacyFileVerification {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_UseLegacyFileVerification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enable legacy file verification process. If enabled the ZENLELIO Suite update process will be run by the current user and only your profile will be synchronized. ähnelt.
        /// </summary>
        public static string UpdateSettingsStepItem_UseLegacyFileVerification_ToolTip {
            get {
                return ResourceManager.GetString("UpdateSettingsStepItem_UseLegacyFileVerification_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uri validation error ähnelt.
        /// </summary>
        public static string UriValidationRule_UriParseError_Header {
            get {
                return ResourceManager.GetString("UriValidationRule_UriParseError_Header", resourceCulture);
            }
        }
    }
}
