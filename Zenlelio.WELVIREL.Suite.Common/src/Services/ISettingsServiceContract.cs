/*
 * Contract for reading and writing the suite's settings: proxy details and password, connected
 * quality entries, favorites, cookies, culture, update source, autostart, window placement,
 * onboarding and agreement flags, license server names and telemetry. Settable properties sit
 * beside read-only ones, and INotifyPropertyChanged lets views follow changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Security;
using System.Windows;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISettingsServiceContract : INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// The password is read back as a SecureString but written as a plain string through
        /// SetProxyUserPassword.
        /// </summary>
        SecureString GetProxyUserPassword();

        void SetProxyUserPassword(string password);

        void SetConnectedQualitySettingsEntry(ConnectedQualityEntryData entry);

        /// <summary>
        /// Entries are added and removed by passing the ConnectedQualityEntryData itself, and the
        /// current set is read through ConnectedQualitySettings.
        /// </summary>
        void RemoveConnectedQualitySettingsEntry(ConnectedQualityEntryData entry);

        IReadOnlyList<FavoriteSetting> GetFavoritesSettings();

        void SetFavoriteSettings(FavoriteSetting setting);

        /// <summary>
        /// Favorites are written as a whole FavoriteSetting but removed by their id string alone.
        /// </summary>
        void RemoveFavoriteSettings(string favoriteId);

        void VerifyCulture();

        void SetCookiesSettings(IEnumerable<Cookie> cookies);

        IEnumerable<Cookie> GetCookiesSettings();

        bool IsFrameworkAgreementVersionNewerOrEqual();

        #endregion Methods

        #region Properties

        /// <summary>
        /// Culture is the settable enum choice, CultureInfo can only be read, and AvailableCultures
        /// lists the SuiteCulture values on offer.
        /// </summary>
        SuiteCulture Culture { get; set; }

        CultureInfo CultureInfo { get; }

        IReadOnlyList<SuiteCulture> AvailableCultures { get; }

        ProxySettings ProxySettings { get; set; }

        string UpdateSourcePath { get; set; }

        UpdateSourceType UpdateSourceType { get; set; }

        AutostartType AutostartType { get; set; }

        string UpdateSourceInternetPath { get; }

        string DefaultSoftwareDownloadDirectory { get; }

        int TcpPort { get; set; }

        string FrameworkAgreementFileName { get; }

        string LicenseInfoFileName { get; }

        string UpdaterPath { get; set; }

        string ActiveInstallationWorkingDirectory { get; set; }

        IAzureAdConfig AzureAdConfig { get; set; }

        string BrowserDataDirectory { get; }

        string LastVisitedRegionPath { get; set; }

        bool CollectTelemetryData { get; }

        int UpdateSourceRefreshRate { get; }

        bool IsMenuBarExpanded { get; set; }

        bool OnboardingDoNotShow { get; set; }

        string OnboardingVersion { get; set; }

        bool IsLoginForSoftwareInstallationNecessary { get; }

        bool FrameworkVersionAgreed { get; set; }

        string FrameworkAgreementVersion { get; set; }

        WindowState WindowState { get; set; }

        Rect WindowBounds { get; set; }

        string WindowDisplayId { get; set; }

        IReadOnlyList<ConnectedQualityEntryData> ConnectedQualitySettings { get; }

        /// <summary>
        /// The license server names come in local machine and current user pairs, and only the two
        /// non-distributed ones are settable.
        /// </summary>
        string ThalesLicenseServerLocalMachine { get; set; }

        string ThalesLicenseServerCurrentUser { get; set; }

        string ThalesLicenseServerDistributedLocalMachine { get; }

        string ThalesLicenseServerDistributedCurrentUser { get; }

        string LicenseEnforcementStageKey { get; }

        bool ExportLicenseUsageDoNotShow { get; set; }

        bool ShowOnlyUnreadNotifications { get; set; }

        string UpdateSource { get; }

        bool InstallUpdateService { get; }

        bool UseLegacyFileVerification { get; set; }

        #endregion Properties
    }
}
