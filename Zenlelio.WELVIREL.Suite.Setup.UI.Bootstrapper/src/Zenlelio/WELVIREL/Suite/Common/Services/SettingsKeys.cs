/*
 * Collects registry key paths and value names as compile-time constants in four nested classes:
 * current per-user, legacy per-user, legacy machine-wide and current machine-wide. Subkey paths
 * are interpolated from BASE_KEY inside each class, so one edit to BASE_KEY moves every subkey of
 * that class. Legacy value names are built from a private prefix constant, while current ones are
 * bare names. The class holds no logic, and SETTINGS_VERSION is a plain number beside the key
 * strings.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    internal static class SettingsKeys
    {
        public const int SETTINGS_VERSION = 1;

        /// <summary>
        /// Per-user group: SETTINGS_KEY, TELEMETRY_KEY, CQD_KEY and FAVORITES_KEY each add one
        /// segment to BASE_KEY.
        /// </summary>
        public static class CurrentUser
        {
            #region Keys

            public const string BASE_KEY = @"SOFTWARE\Zenlelio\QualitySuite";
            /// <summary>
            /// Constant string interpolation with a verbatim prefix keeps the backslash literal, so
            /// this equals BASE_KEY followed by a backslash and Settings.
            /// </summary>
            public const string SETTINGS_KEY = $@"{BASE_KEY}\Settings";
            public const string TELEMETRY_KEY = $@"{BASE_KEY}\Telemetry";
            public const string CQD_KEY = $@"{BASE_KEY}\ConnectedQuality";
            public const string FAVORITES_KEY = $@"{BASE_KEY}\Favorites";

            /// <summary>
            /// This is a standalone path, not derived from BASE_KEY. It starts with Software rather
            /// than SOFTWARE, which reaches the same key because registry key names ignore case.
            /// Its last segment matches the value of the next constant.
            /// </summary>
            public const string THALES_LICENSE_SERVER_REGISTRY_PATH = @"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_REGISTRY_KEY = @"ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_DISTRIBUTED_REGISTRY_KEY = @"ZENLELIO_LICENSE_SERVER_DISTRIBUTED";

            /// <summary>
            /// Bare names with no key path attached in this class.
            /// </summary>
            public const string BASE_COOKIE = "Cookies";
            public const string BASE_TOKEN = "Token";

            // Settings
            public const string SETTING_LOCALIZATION = "Localization";
            /// <summary>
            /// These strings are matched against data already in the registry, so changing any of
            /// them stops existing saved values from being found.
            /// </summary>
            public const string SETTING_PROXY_MODE = "ProxyMode";
            public const string SETTING_PROXY_ADDRESS = "ManualProxyAddress";
            public const string SETTING_PROXY_PORT = "ManualProxyPort";
            public const string SETTING_USE_PROXY_AUTHENTICATION = "ProxyUseAuthentication";
            public const string SETTING_PROXY_USER_NAME = "ProxyUserName";
            public const string SETTING_PROXY_USER_PASSWORD = "ProxyUserPassword";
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
            public const string SETTING_SHOW_ONLY_UNREAD_NOTIFICATIONS = "ShowOnlyUneadNotifications";

            // Connected Quality Dashboards
            public const string CQD_NAME = "DisplayName";
            public const string CQD_URL = "Url";
            public const string CQD_TOKEN = "Token";
            
            // Favorites
            public const string FAVORITE_IS_FAVORITE = "IsFavorite";
            public const string FAVORITE_NAME = "Name";
            public const string FAVORITE_TYPE = "Type";
            public const string FAVORITE_INDEX = "Index";

            #endregion
        }

        public static class LegacyCurrentUser
        {
            #region Keys

            /// <summary>
            /// Every legacy value name is prefixed with "DALNETROSuite.", for example
            /// "DALNETROSuite.localization".
            /// </summary>
            public const string SETTINGS_KEY = @"SOFTWARE\DALNETRO\DALNETROSuite";

            /// <summary>
            /// Private, so only this class's constants use it; changing it renames every legacy
            /// per-user value name at once.
            /// </summary>
            private const string _VALUE_BASE = "DALNETROSuite.";

            // Settings
            public const string SETTING_LOCALIZATION = $"{_VALUE_BASE}localization";
            /// <summary>
            /// Legacy per-user names use a lower-case letter after the prefix, for example the
            /// prefix plus manualProxyAddress, unlike the current PascalCase names.
            /// </summary>
            public const string SETTING_PROXY_ADDRESS = $"{_VALUE_BASE}manualProxyAddress";
            public const string SETTING_PROXY_MODE = $"{_VALUE_BASE}proxyMode";
            public const string SETTING_PROXY_PORT = $"{_VALUE_BASE}manualProxyPort";
            public const string SETTING_USE_PROXY_AUTHENTICATION = $"{_VALUE_BASE}proxyUseAuthentication";
            public const string SETTING_PROXY_USER_NAME = $"{_VALUE_BASE}proxyUserName";
            public const string SETTING_PROXY_USER_PASSWORD = $"{_VALUE_BASE}proxyUserPassword";
            #endregion Keys

            /// <summary>
            /// These four sit after the closing Keys region but follow the same prefix rule.
            /// </summary>
            public const string SETTING_AZURE_AD_CONFIG = $"{_VALUE_BASE}azureAdConfig";
            public const string SETTING_ACTIVE_INSTALLATION_WORKING_DIR = $"{_VALUE_BASE}activeInstallationWorkingDirectory";
            public const string SETTING_TELEMETRY_CONSENT = $"{_VALUE_BASE}telemetryConsent";
            public const string SETTING_TCP_PORT = $"{_VALUE_BASE}tcpPort";
        }

        /// <summary>
        /// Repeats the legacy key path and prefix text from LegacyCurrentUser as separate
        /// constants, so editing one class does not change the other.
        /// </summary>
        public static class LegacyLocalMachine
        {
            #region Keys

            public const string SETTINGS_KEY = @"SOFTWARE\DALNETRO\DALNETROSuite";

            // Settings
            private const string _VALUE_BASE = "DALNETROSuite.";
            /// <summary>
            /// Here the name after the prefix starts upper-case, for example the prefix plus
            /// CreateDesktopShortcut.
            /// </summary>
            public const string SETTING_CREATE_DESKTOP_SHORTCUT = $"{_VALUE_BASE}CreateDesktopShortcut";
            public const string SETTING_INSTALL_CODEMETER = $"{_VALUE_BASE}InstallCodeMeter";
            public const string SETTING_INSTALL_UPDATE_SERVICE = $"{_VALUE_BASE}InstallUpdateService";
            public const string SETTING_UPDATE_SOURCE_MODE = $"{_VALUE_BASE}UpdateSourceMode";
            public const string SETTING_UPDATE_SOURCE_USER_DEFINED_PATH = $"{_VALUE_BASE}UpdateSourceUserDefinedPath";
            public const string SETTING_DEFAULT_SOFTWARE_DOWNLOAD_DIRECTORY = $"{_VALUE_BASE}DefaultSoftwareDownloadDirectory";

            public const string SETTING_PATH = $"{_VALUE_BASE}Path";

            #endregion Keys
        }

        /// <summary>
        /// Current machine-wide group; BASE_KEY and the license-server entries repeat the
        /// CurrentUser text as independent constants.
        /// </summary>
        public static class LocalMachine
        {
            #region Keys

            /// <summary>
            /// The Windows Run key, whose values start programs at user logon.
            /// </summary>
            public const string AUTOSTART_SETTINGS_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

            public const string BASE_KEY = @"SOFTWARE\Zenlelio\QualitySuite";
            public const string SETTINGS_KEY = $@"{BASE_KEY}\Settings";
            public const string TELEMETRY_KEY = $@"{BASE_KEY}\Telemetry";

            public const string THALES_LICENSE_SERVER_REGISTRY_PATH = @"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_REGISTRY_KEY = @"ZENLELIO_LICENSE_SERVER";
            public const string THALES_LICENSE_SERVER_DISTRIBUTED_REGISTRY_KEY = @"ZENLELIO_LICENSE_SERVER_DISTRIBUTED";

            // Settings
            public const string SETTING_AUTO_START = "AutoStart";
            /// <summary>
            /// These installer value names mirror properties of ISetupVariableServiceContract, such
            /// as CreateDesktopShortcut and UseLegacyFileVerification.
            /// </summary>
            public const string SETTING_CREATE_DESKTOP_SHORTCUT = "CreateDesktopShortcut";
            public const string SETTING_UPDATE_SOURCE_MODE = "UpdateSourceMode";
            public const string SETTING_UPDATE_SOURCE_USER_DEFINED_PATH = "UpdateSourceUserDefinedPath";
            public const string SETTING_DEFAULT_SOFTWARE_DOWNLOAD_DIRECTORY = "DefaultSoftwareDownloadDirectory";
            public const string SETTING_SETTINGS_VERSION = "SettingsVersion";
            /// <summary>
            /// The same suffix appears in LegacyLocalMachine with the prefix, so a reader must use
            /// the form that matches the key it opens.
            /// </summary>
            public const string SETTING_INSTALL_CODEMETER = "InstallCodeMeter";
            public const string SETTING_INSTALL_UPDATE_SERVICE = "InstallUpdateService";
            public const string SETTING_PATH = "Path";
            public const string SETTING_EXECUTABLE = "Executable";
            public const string SETTING_USE_LEGACY_FILE_VERIFICATION = "UseLegacyFileVerification";

            // Telemetry
            public const string TELEMETRY_NO_TELEMETRY_DATA_REGISTRY = "NoTelemetryData";

            #endregion Keys
        }
    }
}
