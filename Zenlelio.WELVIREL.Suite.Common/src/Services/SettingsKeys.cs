/*
 * Registry key paths and value names for the suite's settings, kept as constants in nested
 * classes. There are current user and local machine sets for present settings and legacy sets for
 * older stored values. The paths carry no hive, so each caller opens them under the hive it
 * chooses. Nested keys spell out the base path in full rather than building on BASE_KEY.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public static class SettingsKeys
    {
        /// <summary>
        /// A public const is copied into every assembly that reads it at compile time, so a new
        /// number takes effect in other assemblies only after they are rebuilt.
        /// </summary>
        public const int SETTINGS_VERSION = 1;

        public static class CurrentUser
        {
            /// <summary>
            /// Verbatim strings keep each backslash literal, so these are relative subkey paths.
            /// The local machine set uses the same literals.
            /// </summary>
            public const string BASE_KEY = @"SOFTWARE\Zenlelio\QualitySuite";
            public const string SETTINGS_KEY = @"SOFTWARE\Zenlelio\QualitySuite\Settings";
            public const string TELEMETRY_KEY = @"SOFTWARE\Zenlelio\QualitySuite\Telemetry";
            public const string CQD_KEY = @"SOFTWARE\Zenlelio\QualitySuite\ConnectedQuality";
            public const string FAVORITES_KEY = @"SOFTWARE\Zenlelio\QualitySuite\Favorites";

            /// <summary>
            /// Bare names with no backslash, unlike the full paths above.
            /// </summary>
            public const string BASE_COOKIE = "Cookies";
            public const string BASE_TOKEN = "Token";

            /// <summary>
            /// Value names under a settings key. Registry value names are case-insensitive, so
            /// changing only the case of a literal still finds existing data.
            /// </summary>
            public const string SETTING_LOCALIZATION = "Localization";
            public const string SETTING_PROXY_MODE = "ProxyMode";
            public const string SETTING_PROXY_ADDRESS = "ManualProxyAddress";
            public const string SETTING_PROXY_PORT = "ManualProxyPort";
            public const string SETTING_USE_PROXY_AUTHENTICATION = "ProxyUseAuthentication";
            public const string SETTING_PROXY_USER_NAME = "ProxyUserName";
            public const string SETTING_PROXY_USER_PASSWORD = "ProxyUserPassword";

            /// <summary>
            /// SettingsVersion appears here and in the local machine set under the same literal.
            /// </summary>
            public const string SETTING_SETTINGS_VERSION = "SettingsVersion";
            public const string SETTING_AZURE_AD_CONFIG = "AzureAdConfig";
            public const string SETTING_ACTIVE_INSTALLATION_WORKING_DIR = "ActiveInstallationWorkingDirectory";
            public const string SETTING_TELEMETRY_CONSENT = "TelemetryConsent";
            public const string SETTING_UPDATE_SOURCE_REFRESH_RATE = "UpdateSourceRefreshRate";
            public const string SETTING_IS_MENU_BAR_EXPANDED = "IsMenuBarExpanded";
            public const string SETTING_LAST_VISITED_REGION_PATH = "LastVisitedRegionPath";
            public const string SETTING_WINDOW_STATE = "WindowState";
            public const string SETTING_WINDOW_BOUNDS = "WindowBounds";
            public const string SETTING_WINDOW_DISPLAY_ID = "WindowDisplayId";
            public const string SETTING_ONBOARDING_DO_NOT_SHOW = "OnboardingDoNotShow";
            public const string SETTING_ONBOARDING_VERSION = "OnboardingVersion";
            public const string SETTING_FRAMEWORK_AGREEMENT_AGREED = "FrameworkAgreementAgreed";
            public const string SETTING_FRAMEWORK_AGREEMENT_VERSION = "FrameworkAgreementVersion";
            public const string SETTING_UPDATER_PATH = "UpdaterPath";
            public const string SETTING_TCP_PORT = "TcpPort";
            public const string SETTING_LICENSE_ENFORCEMENT_STAGE_KEY = "LicenseEnforcementStageKey";

            public const string SETTING_EXPORT_LICENSE_USAGE_DO_NOT_SHOW = "ExportLicenseUsageDoNotShow";
            /// <summary>
            /// Lookups use this literal, not the constant's name, so existing values stay readable
            /// only while this exact spelling is kept.
            /// </summary>
            public const string SETTING_SHOW_ONLY_UNREAD_NOTIFICATIONS = "ShowOnlyUneadNotifications";

            /// <summary>
            /// Value names for connected quality entries. CQD_TOKEN and BASE_TOKEN hold the same
            /// text, "Token", as separate constants.
            /// </summary>
            public const string CQD_NAME = "DisplayName";
            public const string CQD_URL = "Url";
            public const string CQD_TOKEN = "Token";

            /// <summary>
            /// Value names stored for each favorite.
            /// </summary>
            public const string FAVORITE_IS_FAVORITE = "IsFavorite";
            public const string FAVORITE_NAME = "Name";
            public const string FAVORITE_TYPE = "Type";
            public const string FAVORITE_INDEX = "Index";

            /// <summary>
            /// The path ends in the same segment as THALES_LICENSE_SERVER_REGISTRY_KEY. It starts
            /// with "Software" in a different case from the other paths, which the registry treats
            /// alike.
            /// </summary>
            public const string THALES_LICENSE_SERVER_REGISTRY_PATH = @"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_REGISTRY_KEY = "ZENLELIO_LICENSE_SERVER";
            /// <summary>
            /// The distributed value name is the plain one with a "_DISTRIBUTED" suffix added.
            /// </summary>
            public const string THALES_LICENSE_SERVER_DISTRIBUTED_REGISTRY_KEY = "ZENLELIO_LICENSE_SERVER_DISTRIBUTED";
        }

        public static class LocalMachine
        {
            /// <summary>
            /// The standard Windows Run key, whose values name programs that Windows starts at user
            /// logon.
            /// </summary>
            public const string AUTOSTART_SETTINGS_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
            /// <summary>
            /// These are the same literals as in the current user set; only the hive the caller
            /// opens tells them apart.
            /// </summary>
            public const string BASE_KEY = @"SOFTWARE\Zenlelio\QualitySuite";
            public const string SETTINGS_KEY = @"SOFTWARE\Zenlelio\QualitySuite\Settings";
            public const string TELEMETRY_KEY = @"SOFTWARE\Zenlelio\QualitySuite\Telemetry";
            public const string SETTING_AUTO_START = "AutoStart";
            public const string SETTING_CREATE_DESKTOP_SHORTCUT = "CreateDesktopShortcut";
            public const string SETTING_UPDATE_SOURCE_MODE = "UpdateSourceMode";
            public const string SETTING_UPDATE_SOURCE_USER_DEFINED_PATH = "UpdateSourceUserDefinedPath";
            public const string SETTING_DEFAULT_SOFTWARE_DOWNLOAD_DIRECTORY = "DefaultSoftwareDownloadDirectory";
            public const string SETTING_SETTINGS_VERSION = "SettingsVersion";
            public const string SETTING_INSTALL_CODEMETER = "InstallCodeMeter";
            public const string SETTING_INSTALL_UPDATE_SERVICE = "InstallUpdateService";
            public const string SETTING_PATH = "Path";
            public const string SETTING_EXECUTABLE = "Executable";
            public const string SETTING_USE_LEGACY_FILE_VERIFICATION = "UseLegacyFileVerification";
            public const string TELEMETRY_NO_TELEMETRY_DATA_REGISTRY = "NoTelemetryData";
            /// <summary>
            /// Identical to the current user license server constants.
            /// </summary>
            public const string THALES_LICENSE_SERVER_REGISTRY_PATH = @"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_REGISTRY_KEY = "ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_DISTRIBUTED_REGISTRY_KEY = "ZENLELIO_LICENSE_SERVER_DISTRIBUTED";
        }

        /// <summary>
        /// Old key and value names, read when migrating older settings. The prefix gives, for
        /// example, "DALNETROSuite.proxyMode".
        /// </summary>
        public static class LegacyCurrentUser
        {
            /// <summary>
            /// Both legacy classes point at this same key; only their sets of value names differ.
            /// </summary>
            public const string SETTINGS_KEY = @"SOFTWARE\DALNETRO\DALNETROSuite";

            /// <summary>
            /// Private, so callers see only the finished names. The constants are joined at compile
            /// time, so the next line gives "DALNETROSuite.localization".
            /// </summary>
            private const string _VALUE_BASE = "DALNETROSuite.";
            public const string SETTING_LOCALIZATION = _VALUE_BASE + "localization";
            public const string SETTING_PROXY_ADDRESS = _VALUE_BASE + "manualProxyAddress";
            public const string SETTING_PROXY_MODE = _VALUE_BASE + "proxyMode";
            public const string SETTING_PROXY_PORT = _VALUE_BASE + "manualProxyPort";
            public const string SETTING_USE_PROXY_AUTHENTICATION = _VALUE_BASE + "proxyUseAuthentication";
            public const string SETTING_PROXY_USER_NAME = _VALUE_BASE + "proxyUserName";
            public const string SETTING_PROXY_USER_PASSWORD = _VALUE_BASE + "proxyUserPassword";
            public const string SETTING_AZURE_AD_CONFIG = _VALUE_BASE + "azureAdConfig";
            public const string SETTING_ACTIVE_INSTALLATION_WORKING_DIR = _VALUE_BASE + "activeInstallationWorkingDirectory";
            public const string SETTING_TELEMETRY_CONSENT = _VALUE_BASE + "telemetryConsent";

            /// <summary>
            /// Carries the same prefix as the rest, giving "DALNETROSuite.tcpPort".
            /// </summary>
            public const string SETTING_TCP_PORT = _VALUE_BASE + "tcpPort";
        }

        public static class LegacyLocalMachine
        {
            /// <summary>
            /// Same key as LegacyCurrentUser.SETTINGS_KEY; the caller's hive keeps the two apart.
            /// </summary>
            public const string SETTINGS_KEY = @"SOFTWARE\DALNETRO\DALNETROSuite";

            /// <summary>
            /// Same prefix as the legacy current user names, but the part after it starts with a
            /// capital, as in "DALNETROSuite.CreateDesktopShortcut", while legacy current user
            /// names start in lowercase.
            /// </summary>
            private const string _VALUE_BASE = "DALNETROSuite.";
            public const string SETTING_CREATE_DESKTOP_SHORTCUT = _VALUE_BASE + "CreateDesktopShortcut";
            public const string SETTING_INSTALL_CODEMETER = _VALUE_BASE + "InstallCodeMeter";
            public const string SETTING_INSTALL_UPDATE_SERVICE = _VALUE_BASE + "InstallUpdateService";
            public const string SETTING_UPDATE_SOURCE_MODE = _VALUE_BASE + "UpdateSourceMode";
            public const string SETTING_UPDATE_SOURCE_USER_DEFINED_PATH = _VALUE_BASE + "UpdateSourceUserDefinedPath";
            public const string SETTING_DEFAULT_SOFTWARE_DOWNLOAD_DIRECTORY = _VALUE_BASE + "DefaultSoftwareDownloadDirectory";
            public const string SETTING_PATH = _VALUE_BASE + "Path";
        }
    }
}
