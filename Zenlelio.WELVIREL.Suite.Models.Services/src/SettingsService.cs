/*
 * Stores the suite's user and machine settings in the Windows registry and exposes them as
 * change-notifying properties, exported through MEF as ISettingsServiceContract. Many properties
 * read their registry value on first access, cache it in a nullable field and write through on
 * set. Several setters read the value back so the cache holds what the registry actually stored.
 * Favorites, connected quality connections and cookies are kept as registry subkeys or encrypted
 * blobs; the connected quality list is loaded once in the constructor and then kept in step by the
 * add and remove methods. Update source, autostart, menu bar and last visited region changes are
 * also reported to logging or telemetry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using VelvoTro.TelemetryNetCommon;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    /// <summary>
    /// NotifyPropertyChanged supplies the OnPropertyChanged and SetProperty calls the setters rely
    /// on; the ImportingConstructor below receives every service from the composition container.
    /// </summary>
    [Export(typeof(ISettingsServiceContract))]
    internal class SettingsService : NotifyPropertyChanged, ISettingsServiceContract
    {
        #region fields

        #region service

        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly IRegistryServiceContract _RegistryService;
        private readonly IDataEncryptionServiceContract _DataEncryptionService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly IFileServiceContract _FileService;
        /// <summary>
        /// Not readonly: the SoftwareDataService property resolves it on first use instead of
        /// importing it in the constructor.
        /// </summary>
        private ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ILogger<SettingsService> _Logger;

        #endregion

        #region constants

        /// <summary>
        /// Combined with a culture name to build the framework agreement file name, for example
        /// prefix + "en" + ".rtf" for English.
        /// </summary>
        internal const string FRAMEWORK_AGREEMENT_FILE_NAME_PREFIX = "ZENLELIO_Framework_Agreement_ZQS_";
        internal const string FRAMEWORK_AGREEMENT_FILE_EXTENSION = ".rtf";
        internal const string BROWSER_DATA_FOLDER_SEGMENT = "Zenlelio\\QualitySuite\\Browser";
        internal const string COMMANDLINE_TRAY_OPTION = "--tray";
        /// <summary>
        /// Becomes the internet update source whenever the AzureAdConfig setter gets no config, no
        /// sources or an empty first URL.
        /// </summary>
        internal const string DEFAULT_UPDATE_SOURCE_URL = "https://download-server.example/public";
        private const string _LOCALIZATION_ENVIRONMENT_VARIABLE = "TOM_TRANSLATE_IDS";
        /// <summary>
        /// Compared with the stored SettingsVersion in MigrateSettings; a stored value below it
        /// triggers the one-time copy from the older key.
        /// </summary>
        private const int _CURRENT_SETTINGS_VERSION = 1;
        private const string _RESOURCE_PATH_SEGMENT = "Resources";
        private const string _FRAMEWORK_AGREEMENT_PATH_SEGMENT = "FrameworkAgreement";
        private const string _LICENSE_FILE_NAME = "third party notices.txt";
        /// <summary>
        /// Written as TelemetryConsent during migration when the older key holds no consent value.
        /// </summary>
        private const int _NO_LOCAL_TELEMETRY_CONSENT = -1;
        /// <summary>
        /// All three refresh rates are in minutes; the constructor picks one of the two minimums by
        /// environment, and the default is 360 minutes.
        /// </summary>
        private const int _PROD_MIN_UPDATE_SOURCE_REFRESH_RATE = 60; //In minutes
        private const int _DEV_MIN_UPDATE_SOURCE_REFRESH_RATE = 1; //In minutes
        private const int _DEFAULT_UPDATE_SOURCE_REFRESH_RATE = 6 * 60; //In minutes
        /// <summary>
        /// Inclusive bounds enforced by the TcpPort setter: 9520 and 9999 are accepted, 9519 and
        /// 10000 throw ArgumentException.
        /// </summary>
        private const int _MIN_TCP_PORT = 9520;
        private const int _MAX_TCP_PORT = 9999;

        #endregion constants

        #region management

        /// <summary>
        /// The nullable fields below are lazy caches: null means the registry has not been read
        /// yet, and the first getter call fills them.
        /// </summary>
        private SuiteCulture? _Culture;
        private string _UpdateSourcePath;
        /// <summary>
        /// Holds the last value read or set; the TcpPort getter overwrites it on every read, so the
        /// setter's SetProperty compares against that value.
        /// </summary>
        private int _TcpPort;
        /// <summary>
        /// Starts at 0 and is what the refresh rate getter returns when no stored value exists.
        /// </summary>
        private int _UpdateSourceRefreshRate;
        private UpdateSourceType? _UpdateSourceType;
        private AutostartType? _Autostart;
        private string _UpdaterPath;
        private string _ActiveInstallationWorkingDirectory;
        private readonly string _ApplicationName;
        /// <summary>
        /// Built once in the constructor; GetAutostartSettingsFromLocalMachine compares the Run
        /// entry against these same strings, so they must match what
        /// SetAutostartSettingInLocalMachine writes.
        /// </summary>
        private readonly string _AutostartPathToExecutable;
        private readonly string _AutostartCommandLineTrayOption;
        private readonly string _AutostartCommandLineNoneOption;
        private ProxySettings _ProxySettings;
        private IAzureAdConfig _AzureAdConfig;
        private string _BrowserDataDirectory;
        private string _DefaultSoftwareDownloadDirectory;
        private string _UpdateSourceInternetPath;
        private string _LastVisitedRegionPath;
        private bool? _IsMenuBarExpanded;
        private bool? _ShowOnlyUnreadNotifications;
        private readonly ITelemetryLogger _TelemetryLogger;
        /// <summary>
        /// Set once the initial update source event has been sent, so later getter reads skip
        /// logging unless a change is reported.
        /// </summary>
        private bool _InitialUpdateSourceTelemetrySent;
        private bool? _OnboardingDoNotShow;
        private string _OnboardingVersion;
        private bool? _FrameworkAgreementAgreed;
        private string _FrameworkAgreementVersion;
        private WindowState? _WindowState;
        private Rect? _WindowBounds;
        private string _WindowDisplayId;
        /// <summary>
        /// Loaded once in the constructor and then kept in step with the registry by the add and
        /// remove methods; exposed read-only as ConnectedQualitySettings.
        /// </summary>
        private readonly List<ConnectedQualityEntryData> _ConnectedQualityEntries;
        private string _LicenseEnforcementStageKey;
        private string _ThalesLicenseServerLocalMachine;
        private string _ThalesLicenseServerCurrentUser;
        private string _ThalesLicenseServerDistributedLocalMachine;
        private string _ThalesLicenseServerDistributedCurrentUser;
        private bool? _ExportLicenseUsageDoNotShow;
        private bool? _InstallUpdateService;
        /// <summary>
        /// Cache of the environment check; the Culture setter sets it to false when a stored
        /// culture is chosen.
        /// </summary>
        private bool? _IsIdCulture;

        #endregion management

        #endregion fields

        #region construction

        /// <summary>
        /// Services are stored before any property is read, because the refresh rate check and the
        /// connected quality load both go through the registry service.
        /// </summary>
        [ImportingConstructor]
        public SettingsService(
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] IRegistryServiceContract registryService,
            [Import] IDataEncryptionServiceContract dataEncryptionService,
            [Import] IEnvironmentServiceContract environmentService,
            [Import] IFileServiceContract fileService,
            [Import] IApplicationServiceContract applicationService,
            [Import] ICommandLineOptionsServiceContract commandLineOptionsService,
            [Import] ILoggerFactory loggerFactory,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
        {
            _SimpleComponentModelService = simpleComponentModelService;
            _RegistryService = registryService;
            _DataEncryptionService = dataEncryptionService;
            _EnvironmentService = environmentService;
            _FileService = fileService;
            _Logger = new Logger<SettingsService>(loggerFactory);
            _TelemetryLogger = new TelemetryLogger<SettingsService>(telemetryLoggerFactory);

            // The Run entry is named after the application and starts its executable (quoted, as
            // the path may hold spaces), followed by the tray option for SystemTray; None writes
            // an empty command.
            _ApplicationName = applicationService.Name;
            _AutostartPathToExecutable = $"\"{applicationService.PathToExecutable}\"";
            _AutostartCommandLineTrayOption = " " + COMMANDLINE_TRAY_OPTION;
            _AutostartCommandLineNoneOption = string.Empty;

            // Every culture the language choice offers (GeneralSettingsStepItem_Language_*); id is
            // only set through the environment override (IsIdCulture) and never stored.
            AvailableCultures = Enum.GetValues<SuiteCulture>().Where(culture => culture != SuiteCulture.id).ToArray();

            // A missing rate, or one below the minimum of the environment (a minute in development,
            // an hour otherwise), is replaced with the default of six hours.
            var minUpdateSourceRefreshRate = commandLineOptionsService.Environment is ApplicationEnvironment.Development
                ? _DEV_MIN_UPDATE_SOURCE_REFRESH_RATE
                : _PROD_MIN_UPDATE_SOURCE_REFRESH_RATE;

            // With nothing stored, the getter returns the field's initial 0, so a first start
            // always lands here: 0 < 60 in production writes 360 through the init accessor. A
            // stored 30 is kept in development, where the minimum is 1, but replaced in
            // production.
            if (UpdateSourceRefreshRate < minUpdateSourceRefreshRate)
            {
                UpdateSourceRefreshRate = _DEFAULT_UPDATE_SOURCE_REFRESH_RATE;
            }

            // The ConnectedQuality key is created here, so the entries can be read and later only
            // opened.
            _RegistryService.CurrentUser.CreateSubKey(@"SOFTWARE\Zenlelio\QualitySuite\ConnectedQuality")?.Dispose();
            // The load relies on the key created just above, since GetConnectedQualitySettings
            // opens it without a null check.
            _ConnectedQualityEntries = GetConnectedQualitySettings();

            _Logger.LogTrace("Service is started");
        }

        #endregion construction

        #region public interface

        #region ISettingsService

        #region proxy settings

        /// <summary>
        /// Both proxy password methods forward to SettingsServiceHelpers together with the registry
        /// and encryption services; the getter hands back the password as a SecureString.
        /// </summary>
        public SecureString GetProxyUserPassword()
        {
            return SettingsServiceHelpers.GetProxyUserPassword(_RegistryService, _DataEncryptionService, _TelemetryLogger);
        }

        public void SetProxyUserPassword(string password)
        {
            SettingsServiceHelpers.SetProxyUserPassword(_RegistryService, _DataEncryptionService, password);
        }

        #endregion proxy settings

        #region connected quality settings

        /// <summary>
        /// Writes the entry under a subkey named by its Guid. A new id also appends the entry to
        /// the cached list and raises ConnectedQualitySettings; an existing id only rewrites the
        /// registry values and leaves the cached object as it is.
        /// </summary>
        public void SetConnectedQualitySettingsEntry(ConnectedQualityEntryData entry)
        {
            var id = entry.Id.ToString();

            // The key exists because the constructor creates it, so no null check is made here.
            using var key = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\ConnectedQuality", true);

            var containsSubKey = key.GetSubKeyNames().Any(k => k == id);
            var subKey = containsSubKey ? key.OpenSubKey(id, true) : key.CreateSubKey(id);

            subKey.SetValue("DisplayName", entry.DisplayName);
            subKey.SetValue("Url", entry.Url);
            // The login data is stored as it arrives, already encrypted;
            // GetConnectedQualitySettings decrypts it only to read the expiration dates.
            subKey.SetValue("Token", entry.EncryptedLoginData);

            if (!containsSubKey)
            {
                _ConnectedQualityEntries.Add(entry);
                OnPropertyChanged("ConnectedQualitySettings");
                _Logger.LogDebug("Added new connected quality connection {id} with url {url}", entry.Id, entry.Url);
            }
            else
            {
                _Logger.LogDebug("Updated existing connected quality connection {id} with url {url}", entry.Id, entry.Url);
            }
        }

        public void RemoveConnectedQualitySettingsEntry(ConnectedQualityEntryData entry)
        {
            // Removal from the list depends on how ConnectedQualityEntryData compares for
            // equality, while the registry subkey is deleted by id in any case.
            _ConnectedQualityEntries.Remove(entry);
            _RegistryService.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Zenlelio\QualitySuite\ConnectedQuality\" + entry.Id, false);
            OnPropertyChanged("ConnectedQualitySettings");
            _Logger.LogDebug("Removed connected quality connection {id} with url {url}", entry.Id, entry.Url);
        }

        #endregion connected quality settings

        #region favorites settings

        /// <inheritdoc />
        public IReadOnlyList<FavoriteSetting> GetFavoritesSettings()
        {
            // Returns an empty list when the Favorites key is missing, and skips subkeys that
            // cannot be opened.
            var favoriteSettings = new List<FavoriteSetting>();

            using var favoritesKey = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Favorites");

            if (favoritesKey is null)
            {
                return favoriteSettings;
            }

            var names = favoritesKey.GetSubKeyNames();

            foreach (var favoriteName in names)
            {
                var favoriteKey = favoritesKey.OpenSubKey(favoriteName);

                if (favoriteKey is null) continue;

                // The subkey name supplies both SoftwareName and Id. Missing values fall back to
                // index 200, type 0 and not a favorite; IsFavorite is parsed from its text form,
                // so anything that is not a true or false string counts as false.
                favoriteSettings.Add(new FavoriteSetting
                {
                    SoftwareName = favoriteName,
                    Index = favoriteKey.GetValue("Index") as int? ?? 200,
                    Id = favoriteName,
                    Type = (FavoriteType)(favoriteKey.GetValue("Type") as int? ?? 0),
                    IsFavorite = bool.TryParse((favoriteKey.GetValue("IsFavorite"))?.ToString() ?? "False", out var isFavorite) && isFavorite
                });
            }

            return favoriteSettings;
        }

        /// <inheritdoc />
        public void SetFavoriteSettings(FavoriteSetting setting)
        {
            // Name and id must both be non-blank; the id becomes the subkey name.
            ArgumentNullException.ThrowIfNull(setting);
            ArgumentException.ThrowIfNullOrWhiteSpace(setting.SoftwareName);
            ArgumentException.ThrowIfNullOrWhiteSpace(setting.Id);

            if (setting.IsFavorite)
            {
                // A favorite is placed ahead of every stored entry by taking the smallest stored
                // index minus one: with indexes 200 and 198 stored it gets 197, and with none
                // stored it gets 199. Non-favorites keep the index they carry.
                setting.Index = (GetFavoritesSettings().OrderBy(favoriteSetting => favoriteSetting.Index).FirstOrDefault()?.Index ?? 200) - 1;
            }

            // The Favorites key is opened for writing, or created when it does not exist yet.
            using var favoritesKey = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Favorites", true)
                             ?? _RegistryService.CurrentUser.CreateSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Favorites", true);
            // An existing subkey for the id is overwritten in place; otherwise a new one is
            // created.
            var favoriteKey = favoritesKey.GetSubKeyNames().Any(k => k == setting.Id) ? favoritesKey.OpenSubKey(setting.Id, true) : favoritesKey.CreateSubKey(setting.Id);

            favoriteKey.SetValue("Index", setting.Index);
            favoriteKey.SetValue("Name", setting.SoftwareName);
            favoriteKey.SetValue("Type", (int)setting.Type);
            favoriteKey.SetValue("IsFavorite", setting.IsFavorite);
        }

        /// <inheritdoc />
        public void RemoveFavoriteSettings(string favoriteId)
        {
            // Deletes the whole subkey tree for the id; the indexes of the remaining favorites are
            // left unchanged.
            _RegistryService.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Zenlelio\QualitySuite\Favorites\" + favoriteId, false);
        }

        #endregion favorites settings

        #region culture

        /// <summary>
        /// Forces the id culture when the environment override is set; otherwise the current
        /// culture stays as it is.
        /// </summary>
        public void VerifyCulture()
        {
            if (IsIdCulture)
            {
                Culture = SuiteCulture.id;
            }
        }

        #endregion culture

        #region cookies

        /// <inheritdoc />
        public void SetCookiesSettings(IEnumerable<Cookie> cookies)
        {
            // Merges the given cookies with the stored ones and writes the result encrypted.
            // Passing null writes an empty array, which GetCookiesSettings reads back as no
            // cookies.
            var cookieCollection = new CookieCollection();

            byte[] encryptedCookies;

            if (cookies is not null)
            {
                var outputCookies = cookies.ToList();

                // Given cookies win over stored ones that CookieComparer treats as equal. Example:
                // stored A and B, given B2 and C; if B2 matches B, the stored B is dropped and A
                // is kept, giving A, B2, C after sorting by name.
                var currentCookies = GetCookiesSettings();

                if (currentCookies is not null)
                {
                    // Keep all unknown cookies from current collection
                    var cookiesToKeep = currentCookies.Except(outputCookies, new CookieComparer());
                    outputCookies.AddRange(cookiesToKeep);
                }

                // Add all cookies sorted by Name
                foreach (var cookie in outputCookies.OrderBy(c => c.Name))
                {
                    cookieCollection.Add(cookie);
                }
            }

            _Logger.LogDebug("Set login cookies to registry");

            // An empty collection is written as a zero-length array instead of being passed to the
            // encryption service.
            encryptedCookies = cookieCollection.Count == 0 ? [] : _DataEncryptionService.EncryptCookies(cookieCollection);
            // This SetValue overload takes a full path, so the current user hive name is placed in
            // front of the key path.
            _RegistryService.SetValue(_RegistryService.CurrentUser.Name + @"\SOFTWARE\Zenlelio\QualitySuite", "Cookies", encryptedCookies);
        }

        /// <inheritdoc />
        public IEnumerable<Cookie> GetCookiesSettings()
        {
            using var key = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite");
            var encryptedCookies = (byte[])key?.GetValue("Cookies");

            // A missing value and a zero-length array both yield null, so callers see null rather
            // than an empty sequence.
            var decryptedCookies = encryptedCookies is null || encryptedCookies.Length == 0 ? null : _DataEncryptionService.DecryptCookies(encryptedCookies);

            return decryptedCookies?.ToArray();
        }

        #endregion cookies

        #region framework agreement

        /// <summary>
        /// Returns false when the stored version is empty or cannot be parsed as a date; otherwise
        /// the version must not be earlier than a fixed cut-off timestamp, both parsed with the
        /// invariant culture.
        /// </summary>
        public bool IsFrameworkAgreementVersionNewerOrEqual()
        {
            if (!DateTime.TryParse(FrameworkAgreementVersion, CultureInfo.InvariantCulture, out var time))
            {
                return false;
            }

            var versionLatest = DateTime.Parse("2024-08-09T00:00:00Z", CultureInfo.InvariantCulture);

            // Only if framework agreement version is newer or equal
            return time != DateTime.MinValue && time >= versionLatest;
        }

        #endregion framework agreement

        #region favorite stuff

        /// <summary>
        /// Maps a navigation path to the favorite it ends in. The last non-empty segment after
        /// splitting on "/" is the favorite id, so "a/b/x1" gives "x1"; a null, empty or all-slash
        /// path returns all defaults.
        /// </summary>
        internal static (FavoriteType? type, string softwareName, string majorVersion, string productId, string productName) GetFavoriteInfo(string lastVisitedRegionPathStr,
            ISoftwareDataServiceContract softwareDataService)
        {
            ArgumentNullException.ThrowIfNull(softwareDataService);

            var parts = lastVisitedRegionPathStr?.Split("/", StringSplitOptions.RemoveEmptyEntries);
            var favoriteId = parts?.LastOrDefault();

            if (string.IsNullOrWhiteSpace(favoriteId))
            {
                return (default, default, default, default, default);
            }

            // Only favorites of installed software are searched, over snapshots of both lists; the
            // id comparison is case-sensitive and the first match wins.
            var foundElement =
                (from software in softwareDataService.SoftwareList.ToArray()
                        .Where(software => software.IsInstalled)
                    from favorite in software.Favorites.ToArray()
                    select favorite)
                .FirstOrDefault(f => string.Equals(f.FavoriteId, favoriteId, StringComparison.InvariantCulture));

            if (foundElement is not null)
            {
                // A favorite must be an ISolution, or an ISolutionConfiguration that returns its
                // solution; any other kind throws NotSupportedException, which reaches the
                // LastVisitedRegionPath setter.
                var solution = foundElement as ISolution ?? (foundElement as ISolutionConfiguration)?.GetSolution() ??
                               throw new NotSupportedException("Favorite should be either ISolution or ISolutionConfiguration");

                return (foundElement.FavoriteType, solution.Software.Name, solution.Software.MajorVersion, solution.Id, solution.Name);
            }

            return (default, default, default, default, default);
        }

        /// <summary>
        /// Rebuilds all favorites with consecutive indexes. Entries are removed, then re-added from
        /// highest to lowest index; non-favorites are reset to 200, and each favorite takes the
        /// smallest index written so far minus one. Favorites at 150, 120 and 90 become 199, 198
        /// and 197, keeping their relative order.
        /// </summary>
        private void DefragmentFavoritesSettings()
        {
            // Cache favorites settings ordered by Index to preserve order
            var favoritesSettings = GetFavoritesSettings().OrderByDescending(favorite => favorite.Index).ToList();

            // Remove favorites settings
            foreach (var favoritesSetting in favoritesSettings)
            {
                RemoveFavoriteSettings(favoritesSetting.Id);
            }

            // Add favorites settings (defaultview only if favorite)
            foreach (var favoritesSetting in favoritesSettings)
            {
                if (favoritesSetting.IsFavorite is false)
                {
                    favoritesSetting.Index = 200;
                }

                SetFavoriteSettings(favoritesSetting);
            }
        }

        #endregion favorite stuff

        #region connected quality stuff

        /// <summary>
        /// Reads every connected quality subkey into a new list. Each subkey name must parse as a
        /// Guid, or Guid.Parse throws and the constructor fails with it.
        /// </summary>
        private List<ConnectedQualityEntryData> GetConnectedQualitySettings()
        {
            using var key = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\ConnectedQuality");
            var entries = new List<ConnectedQualityEntryData>();
            var names = key.GetSubKeyNames();

            foreach (var name in names)
            {
                var entryKey = key.OpenSubKey(name);

                // A missing token is read as an empty array and passed to decryption; a null
                // result is reported to telemetry and leaves both expiration dates at their
                // default.
                var tokenData = (byte[])entryKey.GetValue("Token", Array.Empty<byte>());
                var tokenOidcData = _DataEncryptionService.DecryptLoginData(tokenData);

                if (tokenOidcData == null)
                {
                    _TelemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of CQ entries from registry failed");
                }

                var entry = new ConnectedQualityEntryData
                {
                    Id = Guid.Parse(name),
                    DisplayName = (string)entryKey.GetValue("DisplayName"),
                    Url = (string)entryKey.GetValue("Url"),
                    EncryptedLoginData = tokenData,
                    AccessTokenExpirationDate = tokenOidcData?.AccessTokenExpiration ?? default,
                    RefreshTokenExpirationDate = tokenOidcData?.RefreshTokenExpiration ?? default
                };
                entry.StartTimer();

                entries.Add(entry);
            }

            return entries;
        }

        #endregion connected quality stuff

        #region other

        /// <summary>
        /// Copies the listed values once from the DALNETRO key into the suite settings, then stamps
        /// the version so later starts skip this. The defaults are written when an old value is
        /// missing.
        /// </summary>
        private void MigrateSettings()
        {
            // read settings from old dalnetro registry location
            var isSettingVersionUpToDate = (int)GetSettingFromCurrentUser("SettingsVersion", 0) >= _CURRENT_SETTINGS_VERSION;

            // A stored SettingsVersion of 1 or more means the migration already ran; a missing
            // value reads as 0 and the migration continues.
            if (isSettingVersionUpToDate)
                return;

            (string oldKeyName, string newKeyName, object defaultValue)[] migratedSettings =
            {
                ("DALNETROSuite.proxyUserName", "ProxyUserName", string.Empty),
                ("DALNETROSuite.proxyUserPassword", "ProxyUserPassword", string.Empty),
                ("DALNETROSuite.tcpPort", "TcpPort", 0),
                ("DALNETROSuite.telemetryConsent", "TelemetryConsent", _NO_LOCAL_TELEMETRY_CONSENT),
                ("DALNETROSuite.localization", "Localization", "en"),
                ("DALNETROSuite.proxyUseAuthentication", "ProxyUseAuthentication", false),
                ("DALNETROSuite.manualProxyPort", "ManualProxyPort", SettingsServiceHelpers.DEFAULT_PORT),
                ("DALNETROSuite.manualProxyAddress", "ManualProxyAddress", string.Empty),
                ("DALNETROSuite.proxyMode", "ProxyMode", ProxyType.MANUAL_PROXY),
            };

            foreach (var migratedSetting in migratedSettings)
            {
                // Values are read from the older key in the current user hive, with the listed
                // default when absent; a null result is skipped and leaves the new name untouched.
                var value = _RegistryService.CurrentUser.GetValue(@"SOFTWARE\DALNETRO\DALNETROSuite", migratedSetting.oldKeyName, migratedSetting.defaultValue);

                if (value is not null)
                {
                    SetSettingInCurrentUser(migratedSetting.newKeyName, value);
                }
            }

            // The version is stamped only after every listed value has been copied, so an
            // exception in the loop leaves the migration to run again on the next start.
            SetSettingInCurrentUser("SettingsVersion", _CURRENT_SETTINGS_VERSION);
        }

        /// <summary>
        ///     Check if a login is necessary to download from the current update source.
        /// </summary>
        /// <returns><c>True</c> if a login is necessary, <c>False</c> otherwise</returns>
        private bool IsLoginNecessaryForDownload()
        {
            // Internet always needs a login. A user-defined path needs one only when it matches,
            // case-sensitively, the URL of one of the AzureAdConfig update sources; any other
            // type, or no config, returns false.
            switch (UpdateSourceType)
            {
                case UpdateSourceType.Internet:
                    return true;
                case UpdateSourceType.UserDefinedPath:
                    return AzureAdConfig?.UpdateSources.Any(source => source.Url.Equals(UpdateSourcePath, StringComparison.InvariantCulture)) == true;
                default:
                    return false;
            }
        }

        #endregion other

        #region common register access

        private object GetSettingFromLocalMachine(string keyName, object defaultValue)
        {
            // A null from the registry service is replaced by the given default here and in the
            // current user reader.
            return _RegistryService.LocalMachine.GetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, defaultValue) ?? defaultValue;
        }

        private void SetSettingInLocalMachine(string keyName, object value)
        {
            _RegistryService.LocalMachine.SetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, value);
        }

        private object GetSettingFromCurrentUser(string keyName, object defaultValue)
        {
            return _RegistryService.CurrentUser.GetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, defaultValue) ?? defaultValue;
        }

        private void SetSettingInCurrentUser(string keyName, object value)
        {
            _RegistryService.CurrentUser.SetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, value);
        }

        private void SetDalnetroSettingInCurrentUser(string keyName, object value)
        {
            _RegistryService.CurrentUser.SetValue(@"SOFTWARE\DALNETRO\DALNETROSuite", keyName, value);
        }

        /// <summary>
        /// Booleans are stored as integers: 0 reads as false and any value of 1 or more as true, so
        /// 2 reads as true and negative values as false. A string, another type or a missing value
        /// yields the default.
        /// </summary>
        private bool GetBoolSettingsRegistryValueFromCurrentUser(string keyName, bool defaultValue)
        {
            var tempValue = GetSettingFromCurrentUser(keyName, defaultValue);
            if (tempValue is int asInt)
            {
                return asInt >= 1;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the framework agreement file path depending on the current culture info.
        /// In case there is no specific file for the current culture info, the English file is used;
        /// if that is missing too, null is returned.
        /// </summary>
        /// <returns> Custom or <c>null</c> </returns>
        private string GetFrameworkAgreementFilePath()
        {
            var basePath = Path.Combine(AppContext.BaseDirectory, _RESOURCE_PATH_SEGMENT, _FRAMEWORK_AGREEMENT_PATH_SEGMENT);
            // The culture enum name sits between prefix and extension, so Culture en selects the
            // English file, which is also the fallback below.
            var path = Path.Combine(basePath, FRAMEWORK_AGREEMENT_FILE_NAME_PREFIX + Culture + FRAMEWORK_AGREEMENT_FILE_EXTENSION);

            if (!_FileService.Exists(path))
            {
                // Use english as fallback (must always be present)
                path = Path.Combine(basePath, FRAMEWORK_AGREEMENT_FILE_NAME_PREFIX + SuiteCulture.en + FRAMEWORK_AGREEMENT_FILE_EXTENSION);

                if (!_FileService.Exists(path))
                {
                    path = null;
                }
            }

            return path;
        }

        /// <summary>
        /// Returns the third party notices path under Resources, or null when the file is absent.
        /// </summary>
        private string GetThirdPartyLicenseFilePath()
        {
            var basePath = Path.Combine(AppContext.BaseDirectory, _RESOURCE_PATH_SEGMENT);
            var path = Path.Combine(basePath, _LICENSE_FILE_NAME);

            if (!_FileService.Exists(path))
            {
                return null;
            }

            return path;
        }
        #endregion common register access
        /// <summary>
        ///     Log update source type and path
        /// </summary>
        /// <param name="updateSourceType">Type of the update source </param>
        /// <param name="updateSourcePath">Path of the custom update source</param>
        /// <param name="isUpdateSourceChanged">Whether the update source was changed</param>
        private void LogUpdateSourceTypeAndPathChanges(UpdateSourceType updateSourceType, string updateSourcePath, bool isUpdateSourceChanged)
        {
            // Changes are always logged, but the initial state only once per service instance;
            // after that, the getter calls that pass false return here.
            if (!isUpdateSourceChanged && _InitialUpdateSourceTelemetrySent)
            {
                return;
            }

            var updateSourceString = GetUpdateSourceTypeForTelemetry(updateSourceType, updateSourcePath);

            string loggerText;
            EventId eventId;

            if (isUpdateSourceChanged)
            {
                loggerText = "Update source changed to";
                eventId = TelemetryEventIds.UpdateSourceChanged;
            }
            else
            {
                loggerText = "Initial type of update source is";
                eventId = TelemetryEventIds.UpdateSourceInit;
                // Set inside the initial branch, so that branch runs at most once.
                _InitialUpdateSourceTelemetrySent = true;
            }

            // The path is left out for the internet source or an empty path; otherwise the local
            // log gets it unchanged while telemetry gets it through ToTelemetryString.
            if (string.IsNullOrEmpty(updateSourcePath) || updateSourceType == UpdateSourceType.Internet)
            {
                _Logger.LogInformation("{loggerText} {updateSourceType}", loggerText, updateSourceString);
                _TelemetryLogger.LogInformation(eventId, "{loggerText} {updateSourceType}", loggerText, updateSourceString);
            }
            else
            {
                _Logger.LogInformation("{loggerText} {updateSourceType} with value {updateSourcePath}", loggerText, updateSourceString, updateSourcePath);
                _TelemetryLogger.LogInformation(eventId, "{loggerText} {updateSourceType} with value {updateSourcePath}", loggerText, updateSourceString,
                    updateSourcePath.ToTelemetryString(true, false));
            }
        }

        /// <summary>
        ///     Returns the given update source type as string used for the telemetry
        /// </summary>
        /// <param name="updateSourceType">Type of the update source</param>
        /// <returns>Update srouce as string</returns>
        private string GetUpdateSourceTypeForTelemetry(UpdateSourceType updateSourceType, string userPath)
        {
            // Classifies the source for telemetry. A user path equal, ignoring case, to an
            // AzureAdConfig source URL reports ZQSDefault like the internet source; one starting
            // with a slash or backslash, such as a UNC share, reports UserIntranet; an empty path
            // reports UserLocal.
            switch (updateSourceType)
            {
                case UpdateSourceType.Internet:
                    return "ZQSDefault";
                case UpdateSourceType.UserDefinedPath:

                    if (string.IsNullOrEmpty(userPath))
                    {
                        return "UserLocal";
                    }

                    if (_AzureAdConfig?.UpdateSources?.Any(source => source.Url.Equals(userPath, StringComparison.InvariantCultureIgnoreCase)) == true)
                    {
                        return "ZQSDefault";
                    }

                    if (userPath.StartsWith("/", StringComparison.InvariantCultureIgnoreCase) || userPath.StartsWith(@"\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return "UserIntranet";
                    }

                    // A path in which Path.GetPathRoot finds no root, such as a relative one,
                    // reports UserInternet.
                    var pathRoot = Path.GetPathRoot(userPath);

                    if (string.IsNullOrEmpty(pathRoot))
                    {
                        return "UserInternet";
                    }

                    // The drive behind the root, for example C:\, decides the result: a network
                    // drive reports UserIntranet and any other drive type UserLocal.
                    var drive = new DriveInfo(pathRoot);

                    if (drive.DriveType != DriveType.Network)
                    {
                        return "UserLocal";
                    }

                    return "UserIntranet";
                default:
                    return "Unknown update source";
            }
        }

        #endregion

        #region properties

        #region culture

        /// <summary>
        /// The environment override wins over any stored value and sets the cache to id on each
        /// read. Otherwise the stored Localization name is parsed once, ignoring case and
        /// defaulting to en; an unparseable name leaves the cache empty, so the enum's zero value
        /// is returned and the parse is retried on the next read.
        /// </summary>
        public SuiteCulture Culture
        {
            get
            {
                if (IsIdCulture)
                {
                    _Culture = SuiteCulture.id;
                    return _Culture.Value;
                }

                if (!_Culture.HasValue && Enum.TryParse((string)GetSettingFromCurrentUser("Localization", SuiteCulture.en.ToString()), true, out SuiteCulture culture))
                {
                    _Culture = culture;
                }

                return _Culture.GetValueOrDefault();
            }
            set
            {
                if (_Culture != value)
                {
                    _Culture = value;

                    // The id culture is never written to the registry. Any other culture stores
                    // its name, raises FrameworkAgreementFileName because that path depends on the
                    // culture, and clears the override flag so later reads return the chosen
                    // culture.
                    if (value is not SuiteCulture.id)
                    {
                        SetSettingInCurrentUser("Localization", value.ToString());
                        OnPropertyChanged("FrameworkAgreementFileName");
                        _IsIdCulture = false;
                    }

                    OnPropertyChanged("Culture");
                    OnPropertyChanged("CultureInfo");
                }
            }
        }

        /// <summary>
        /// Built from the enum name, so en gives the en culture.
        /// </summary>
        public CultureInfo CultureInfo => CultureInfo.GetCultureInfo(Culture.ToString());

        public IReadOnlyList<SuiteCulture> AvailableCultures { get; }

        #endregion culture

        #region proxy settings

        /// <summary>
        /// Loaded once through SettingsServiceHelpers; a non-null new value is written back only
        /// when SetProperty reports a change.
        /// </summary>
        public ProxySettings ProxySettings
        {
            get
            {
                _ProxySettings ??= SettingsServiceHelpers.GetProxySettings(_RegistryService);
                return _ProxySettings;
            }
            set
            {
                ArgumentNullException.ThrowIfNull(value);
                if (SetProperty(ref _ProxySettings, value))
                {
                    SettingsServiceHelpers.SetProxySettings(_RegistryService, value);
                }
            }
        }

        #endregion proxy settings

        #region automated download settings

        public UpdateSourceType UpdateSourceType
        {
            get
            {
                // Type and path are both loaded from the machine settings on first read; a stored
                // mode that is not a valid UpdateSourceType name, ignoring case, falls back to
                // Internet.
                _UpdateSourceType ??= Enum.TryParse((string)GetSettingFromLocalMachine("UpdateSourceMode", "Internet"), true, out UpdateSourceType updateSourceType)
                    ? updateSourceType
                    : UpdateSourceType.Internet;

                _UpdateSourcePath ??= (string)GetSettingFromLocalMachine("UpdateSourceUserDefinedPath", string.Empty);

                // Every read goes through the logging method, which reports the initial state only
                // the first time.
                LogUpdateSourceTypeAndPathChanges(_UpdateSourceType.Value, UpdateSourcePath, false);

                return _UpdateSourceType.Value;
            }
            set
            {
                if (_UpdateSourceType != value)
                {
                    // The new mode is written first and then read back, so the cache holds what
                    // the machine key stores, while telemetry reports the requested value;
                    // UpdateSource is raised because it depends on the type.
                    SetSettingInLocalMachine("UpdateSourceMode", value.ToString());
                    SetProperty(ref _UpdateSourceType, Enum.Parse<UpdateSourceType>((string)GetSettingFromLocalMachine("UpdateSourceMode", "Internet")));
                    LogUpdateSourceTypeAndPathChanges(value, _UpdateSourcePath, true);
                    OnPropertyChanged("UpdateSource");
                }
            }
        }

        public string UpdateSourcePath
        {
            get
            {
                _UpdateSourceType ??= Enum.TryParse((string)GetSettingFromLocalMachine("UpdateSourceMode", "Internet"), true, out UpdateSourceType updateSourceType)
                    ? updateSourceType
                    : UpdateSourceType.Internet;
                _UpdateSourcePath ??= (string)GetSettingFromLocalMachine("UpdateSourceUserDefinedPath", string.Empty);
                LogUpdateSourceTypeAndPathChanges(_UpdateSourceType.Value, _UpdateSourcePath, false);
                return _UpdateSourcePath;
            }
            set
            {
                // The comparison ignores case, so changing only the letter case of the path writes
                // nothing. A new path is written, read back into the cache and logged with the
                // cached type, or Internet if none is cached.
                if (!String.Equals(_UpdateSourcePath, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    SetSettingInLocalMachine("UpdateSourceUserDefinedPath", value);
                    SetProperty(ref _UpdateSourcePath, (string)GetSettingFromLocalMachine("UpdateSourceUserDefinedPath", string.Empty));
                    LogUpdateSourceTypeAndPathChanges(_UpdateSourceType ?? UpdateSourceType.Internet, value, true);
                    OnPropertyChanged("UpdateSource");
                }
            }
        }

        /// <summary>
        /// Assigned only by the AzureAdConfig setter, so it stays null until a config is set on
        /// this instance.
        /// </summary>
        public string UpdateSourceInternetPath
        {
            get => _UpdateSourceInternetPath;

            private set
            {
                if (SetProperty(ref _UpdateSourceInternetPath, value))
                {
                    OnPropertyChanged("UpdateSource");
                }
            }
        }

        /// <summary>
        /// The chosen path is trimmed of whitespace and of trailing slashes or backslashes, so "
        /// \\srv\share\ " becomes "\\srv\share"; any other type yields an empty string.
        /// </summary>
        public string UpdateSource =>
            (UpdateSourceType switch
            {
                UpdateSourceType.Internet => UpdateSourceInternetPath,
                UpdateSourceType.UserDefinedPath => UpdateSourcePath,
                _ => string.Empty
            }).Trim().TrimEnd('/', '\\');

        /// <summary>
        /// The first read takes the type from the Windows Run entry. The setter writes that entry
        /// and updates the cache only when reading it back yields the requested type; a write that
        /// does not take effect leaves the cached value unchanged.
        /// </summary>
        public AutostartType AutostartType
        {
            get
            {
                if (!_Autostart.HasValue)
                {
                    var value = GetAutostartSettingsFromLocalMachine();
                    _Autostart = value; // to avoid circular calls
                    return value;
                }

                return _Autostart.Value;
            }
            set
            {
                if (_Autostart != value)
                {
                    SetAutostartSettingInLocalMachine(value);

                    if (GetAutostartSettingsFromLocalMachine() == value)
                    {
                        SetProperty(ref _Autostart, value);
                    }
                }
            }
        }

        #endregion automated download settings

        #region software download

        /// <summary>
        /// Read from the machine settings once and cached for the service's lifetime; an absent
        /// value gives an empty string.
        /// </summary>
        public string DefaultSoftwareDownloadDirectory => _DefaultSoftwareDownloadDirectory ??= (string)GetSettingFromLocalMachine("DefaultSoftwareDownloadDirectory", string.Empty);

        public string FrameworkAgreementFileName => GetFrameworkAgreementFilePath();

        public string LicenseInfoFileName => GetThirdPartyLicenseFilePath();

        #endregion software download

        #region update tool

        /// <summary>
        /// The setter writes the new path and caches what is read back from the current user
        /// settings; ActiveInstallationWorkingDirectory below follows the same pattern.
        /// </summary>
        public string UpdaterPath
        {
            get => _UpdaterPath ??= (string)GetSettingFromCurrentUser("UpdaterPath", string.Empty);
            set
            {
                if (_UpdaterPath != value)
                {
                    SetSettingInCurrentUser("UpdaterPath", value);
                    SetProperty(ref _UpdaterPath, (string)GetSettingFromCurrentUser("UpdaterPath", string.Empty));
                }
            }
        }

        public string ActiveInstallationWorkingDirectory
        {
            get => _ActiveInstallationWorkingDirectory ??= (string)GetSettingFromCurrentUser("ActiveInstallationWorkingDirectory", string.Empty);
            set
            {
                if (_ActiveInstallationWorkingDirectory != value)
                {
                    SetSettingInCurrentUser("ActiveInstallationWorkingDirectory", value);
                    SetProperty(ref _ActiveInstallationWorkingDirectory, (string)GetSettingFromCurrentUser("ActiveInstallationWorkingDirectory", string.Empty));
                }
            }
        }

        #endregion update tool

        #region service

        /// <summary>
        /// Reads the current user value on every access and returns -1 when none is stored; a
        /// stored value must be an integer for the cast to succeed.
        /// </summary>
        public int TcpPort
        {
            get
            {
                _TcpPort = (int)GetSettingFromCurrentUser("TcpPort", -1);
                return _TcpPort;
            }

            set
            {
                if (value is < _MIN_TCP_PORT or > _MAX_TCP_PORT)
                {
                    throw new ArgumentException($"Port number not in allowed range ({_MIN_TCP_PORT} - {_MAX_TCP_PORT})", nameof(value));
                }

                // SetProperty compares against the last value read or set, so assigning the port
                // that was just read writes nothing.
                if (SetProperty(ref _TcpPort, value))
                {
                    SetSettingInCurrentUser("TcpPort", value);
                    // The port is also written under the DALNETRO key so both locations hold the
                    // same value.
                    SetDalnetroSettingInCurrentUser("DALNETROSuite.tcpPort", value);
                }
            }
        }

        #endregion service

        #region azure ad

        /// <summary>
        /// Decrypted from the current user settings on first read; while nothing is stored it stays
        /// null, and each later read looks again.
        /// </summary>
        public IAzureAdConfig AzureAdConfig
        {
            get
            {
                if (_AzureAdConfig is null)
                {
                    var value = GetSettingFromCurrentUser("AzureAdConfig", null) as byte[];

                    if (value is not null)
                    {
                        _AzureAdConfig = _DataEncryptionService.DecryptAzureAdConfig(value);
                    }
                }

                return _AzureAdConfig;
            }
            set
            {
                if (!Equals(_AzureAdConfig, value))
                {
                    _AzureAdConfig = value;

#pragma warning disable DOC0000
                    // The internet update source follows the first configured source: no config,
                    // an empty source list or an empty first URL all fall back to the default URL
                    // constant.
                    UpdateSourceInternetPath = value?.UpdateSources.Any() != true || string.IsNullOrEmpty(value.UpdateSources[0].Url)
                        ? DEFAULT_UPDATE_SOURCE_URL
                        : value.UpdateSources[0].Url;
#pragma warning restore DOC0000
                    // The config is stored encrypted; CollectTelemetryData is raised too because
                    // it reads EnablePrivacyPolicy from this config.
                    SetSettingInCurrentUser("AzureAdConfig", _DataEncryptionService.EncryptAzureAdConfig(value));
                    OnPropertyChanged("AzureAdConfig");
                    OnPropertyChanged("CollectTelemetryData");
                }
            }
        }
        #endregion azure ad

        #region browser

        /// <summary>
        /// Combined once from the local application data folder and the browser segment, then
        /// cached.
        /// </summary>
        public string BrowserDataDirectory => _BrowserDataDirectory ??= Path.Combine(_EnvironmentService.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BROWSER_DATA_FOLDER_SEGMENT);

        public string LastVisitedRegionPath
        {
            get
            {
                // The first read loads the stored path and sends it to telemetry with each
                // backslash doubled; an empty path is sent as a single space.
                if (_LastVisitedRegionPath is null)
                {
                    _LastVisitedRegionPath = (string)GetSettingFromCurrentUser("LastVisitedRegionPath", string.Empty);
                    var telemetryString = string.IsNullOrEmpty(_LastVisitedRegionPath) ? " " : _LastVisitedRegionPath.Replace(@"\", @"\\", StringComparison.InvariantCultureIgnoreCase);
                    _TelemetryLogger.LogInformation(TelemetryEventIds.LastVisitedRegionPathId, "Last visited region changed to: {lastVisitedRegionPath}", telemetryString);
                }

                return _LastVisitedRegionPath;
            }
            set
            {
                if (SetProperty(ref _LastVisitedRegionPath, value))
                {
                    SetSettingInCurrentUser("LastVisitedRegionPath", _LastVisitedRegionPath);

                    // Backslashes become forward slashes so GetFavoriteInfo can split the path;
                    // when the last segment names a favorite of installed software, its type,
                    // software and solution details are added to the telemetry event.
                    var telemetryString = string.IsNullOrEmpty(_LastVisitedRegionPath) ? " " : _LastVisitedRegionPath.Replace(@"\", @"/", StringComparison.InvariantCultureIgnoreCase);
                    var favoriteInfo = GetFavoriteInfo(telemetryString, SoftwareDataService);

                    if (favoriteInfo.type is not null)
                    {
                        _TelemetryLogger.LogInformation(TelemetryEventIds.LastVisitedRegionPathId,
                            "Last visited region changed to: {lastVisitedRegionPath}, {favoriteType}, {softwareName}, {majorVersion}, {productId}, {productName}", telemetryString,
                            favoriteInfo.type,
                            favoriteInfo.softwareName,
                            favoriteInfo.majorVersion,
                            favoriteInfo.productId,
                            favoriteInfo.productName);
                    }
                    else
                    {
                        _TelemetryLogger.LogInformation(TelemetryEventIds.LastVisitedRegionPathId, "Last visited region changed to: {lastVisitedRegionPath}", telemetryString);
                    }
                }
            }
        }

        /// <summary>
        /// Computed on every read by GetCollectTelemetryData.
        /// </summary>
        public bool CollectTelemetryData => GetCollectTelemetryData();

        #endregion browser

        #region updatesource

        public int UpdateSourceRefreshRate
        {
            get
            {
                // A value stored under the name with a trailing space is moved to the plain name
                // and returned: the old value is deleted, the new one written, and later reads
                // take the normal path below.
                var tempValue = GetSettingFromCurrentUser("UpdateSourceRefreshRate ", null);

                if (tempValue is not null)
                {
                    _Logger.LogTrace("replace refresh rate name");
                    using var key = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Settings", true);

                    key?.DeleteValue("UpdateSourceRefreshRate ", false);

                    SetSettingInCurrentUser("UpdateSourceRefreshRate", tempValue);
                    return (int)tempValue;
                }

                // Without a stored value the field is returned, which is 0 unless the
                // constructor's init assignment has set it.
                _UpdateSourceRefreshRate = (int)GetSettingFromCurrentUser("UpdateSourceRefreshRate", _UpdateSourceRefreshRate);

                return _UpdateSourceRefreshRate;
            }

            // Reachable only from the constructor, where it writes the default rate when the
            // stored one is too low.
            private init
            {
                if (SetProperty(ref _UpdateSourceRefreshRate, value))
                {
                    SetSettingInCurrentUser("UpdateSourceRefreshRate", value);
                }
            }
        }
        #endregion updatesource

        #region menube

        /// <summary>
        /// A stored integer is read as a boolean, nonzero meaning expanded; a missing or
        /// non-integer value becomes true and is written back as 1, so the value exists after the
        /// first read.
        /// </summary>
        public bool IsMenuBarExpanded
        {
            get
            {
                if (!_IsMenuBarExpanded.HasValue)
                {
                    var tempValue = GetSettingFromCurrentUser("IsMenuBarExpanded", _IsMenuBarExpanded);

                    if (tempValue is int asInt)
                    {
                        _IsMenuBarExpanded = Convert.ToBoolean(asInt);
                    }
                    else
                    {
                        _IsMenuBarExpanded = true;
                        SetSettingInCurrentUser("IsMenuBarExpanded", Convert.ToInt32(true));
                    }
                }

                return _IsMenuBarExpanded ?? true;
            }
            set
            {
                if (SetProperty(ref _IsMenuBarExpanded, value))
                {
                    SetSettingInCurrentUser("IsMenuBarExpanded", Convert.ToInt32(value));
                    _TelemetryLogger.LogInformation(TelemetryEventIds.MenuBarIsExpandedChangedId, "Menu bar changed to isExpanded: {isExpanded}", value);
                }
            }
        }
        #endregion menubar

        #region onboarding

        /// <summary>
        /// The onboarding and framework agreement flags are stored as 0 or 1, read once through
        /// GetBoolSettingsRegistryValueFromCurrentUser and default to false.
        /// </summary>
        public bool OnboardingDoNotShow
        {
            get
            {
                _OnboardingDoNotShow ??= GetBoolSettingsRegistryValueFromCurrentUser("OnboardingDoNotShow", false);

                return _OnboardingDoNotShow.Value;
            }
            set
            {
                if (SetProperty(ref _OnboardingDoNotShow, value))
                {
                    SetSettingInCurrentUser("OnboardingDoNotShow", Convert.ToInt32(value));
                }
            }
        }

        public string OnboardingVersion
        {
            get
            {
                _OnboardingVersion ??= (string)GetSettingFromCurrentUser("OnboardingVersion", string.Empty);
                return _OnboardingVersion;
            }
            set
            {
                if (SetProperty(ref _OnboardingVersion, value))
                {
                    SetSettingInCurrentUser("OnboardingVersion", value);
                }
            }
        }
        #endregion onboarding

        #region framework agreement

        public bool FrameworkVersionAgreed
        {
            get
            {
                _FrameworkAgreementAgreed ??= GetBoolSettingsRegistryValueFromCurrentUser("FrameworkAgreementAgreed", false);

                return _FrameworkAgreementAgreed.Value;
            }
            set
            {
                if (SetProperty(ref _FrameworkAgreementAgreed, value))
                {
                    SetSettingInCurrentUser("FrameworkAgreementAgreed", Convert.ToInt32(value));
                }
            }
        }

        /// <summary>
        /// Stored as text; IsFrameworkAgreementVersionNewerOrEqual parses it as a date with the
        /// invariant culture.
        /// </summary>
        public string FrameworkAgreementVersion
        {
            get
            {
                _FrameworkAgreementVersion ??= (string)GetSettingFromCurrentUser("FrameworkAgreementVersion", string.Empty);
                return _FrameworkAgreementVersion;
            }
            set
            {
                if (SetProperty(ref _FrameworkAgreementVersion, value))
                {
                    SetSettingInCurrentUser("FrameworkAgreementVersion", value);
                }
            }
        }


        #endregion

        #region Window State/Bounds/DisplayId

        /// <summary>
        /// Stored as the enum name and parsed on first read, defaulting to Maximized; the setter
        /// writes to the registry even when the value is unchanged.
        /// </summary>
        public WindowState WindowState
        {
            get
            {
                _WindowState ??= Enum.Parse<WindowState>((string)GetSettingFromCurrentUser("WindowState", WindowState.Maximized.ToString()));

                return _WindowState.Value;
            }
            set
            {
                SetProperty(ref _WindowState, value);
                SetSettingInCurrentUser("WindowState", value.ToString());
            }
        }

        public Rect WindowBounds
        {
            get
            {
                var tempValue = (string)GetSettingFromCurrentUser("WindowBounds", string.Empty);
                // The stored text is read on each access but parsed only the first time; empty
                // text gives Rect.Empty.
                _WindowBounds ??= string.IsNullOrEmpty(tempValue) ? Rect.Empty : Rect.Parse(tempValue);

                return _WindowBounds.Value;
            }
            set
            {
                if (SetProperty(ref _WindowBounds, value))
                {
                    // Written with the invariant culture so the stored text does not depend on the
                    // user's number format.
                    SetSettingInCurrentUser("WindowBounds", value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public string WindowDisplayId
        {
            get
            {
                _WindowDisplayId ??= (string)GetSettingFromCurrentUser("WindowDisplayId", string.Empty);

                return _WindowDisplayId;
            }
            set
            {
                if (SetProperty(ref _WindowDisplayId, value))
                {
                    SetSettingInCurrentUser("WindowDisplayId", value);
                }
            }
        }

        #endregion

        #region login

        /// <summary>
        /// Computed on each read from the current update source type and path.
        /// </summary>
        public bool IsLoginForSoftwareInstallationNecessary => IsLoginNecessaryForDownload();

        #endregion login

        #region ConnectedQuality

        /// <summary>
        /// Exposes the live cached list, which the add and remove methods change in place.
        /// </summary>
        public IReadOnlyList<ConnectedQualityEntryData> ConnectedQualitySettings => _ConnectedQualityEntries;

        #endregion

        #region Licensing - Thales

        /// <summary>
        /// Unlike the other flags, the registry is read on every get, so a value changed outside
        /// this instance is seen at once.
        /// </summary>
        public bool ExportLicenseUsageDoNotShow
        {
            get
            {
                _ExportLicenseUsageDoNotShow = GetBoolSettingsRegistryValueFromCurrentUser("ExportLicenseUsageDoNotShow", false);

                return _ExportLicenseUsageDoNotShow.Value;
            }
            set
            {
                if (SetProperty(ref _ExportLicenseUsageDoNotShow, value))
                {
                    SetSettingInCurrentUser("ExportLicenseUsageDoNotShow", Convert.ToInt32(value));
                }
            }
        }

        /// <summary>
        /// The license server values live under LicenseEnforcement rather than the suite settings
        /// key, in both hives; each is cached after the first read and defaults to an empty string.
        /// </summary>
        public string ThalesLicenseServerCurrentUser
        {
            get
            {
                return _ThalesLicenseServerCurrentUser ??=
                    (string)_RegistryService.CurrentUser.GetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER", string.Empty);
            }
            set
            {
                // Written to the registry whether or not SetProperty reports a change.
                SetProperty(ref _ThalesLicenseServerCurrentUser, value);
                _RegistryService.CurrentUser.SetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER", value);
            }
        }

        /// <summary>
        /// Both distributed values have only a getter here.
        /// </summary>
        public string ThalesLicenseServerDistributedLocalMachine
        {
            get
            {
                return _ThalesLicenseServerDistributedLocalMachine ??=
                    (string)_RegistryService.LocalMachine.GetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER_DISTRIBUTED",
                        string.Empty);
            }
        }

        public string ThalesLicenseServerDistributedCurrentUser
        {
            get
            {
                return _ThalesLicenseServerDistributedCurrentUser ??=
                    (string)_RegistryService.CurrentUser.GetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER_DISTRIBUTED",
                        string.Empty);
            }
        }

        public string ThalesLicenseServerLocalMachine
        {
            get
            {
                return _ThalesLicenseServerLocalMachine ??=
                    (string)_RegistryService.LocalMachine.GetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER", string.Empty);
            }
            set
            {
                // The machine value is written, read back and cached, so the cache reflects what
                // the local machine key holds.
                if (_ThalesLicenseServerLocalMachine != value)
                {
                    _RegistryService.LocalMachine.SetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER", value);

                    var tempValue = (string)_RegistryService.LocalMachine.GetValue(@"Software\Zenlelio\LicenseEnforcement\ZENLELIO_LICENSE_SERVER", "ZENLELIO_LICENSE_SERVER", string.Empty);
                    SetProperty(ref _ThalesLicenseServerLocalMachine, tempValue);
                }
            }
        }

        /// <summary>
        /// Read from the current user settings once; this class offers no setter.
        /// </summary>
        public string LicenseEnforcementStageKey => _LicenseEnforcementStageKey ??= (string)GetSettingFromCurrentUser("LicenseEnforcementStageKey", string.Empty);

        #endregion Licensing - Thales

        #region Notifications

        public bool ShowOnlyUnreadNotifications
        {
            get
            {
                if (!_ShowOnlyUnreadNotifications.HasValue)
                {
                    // Same scheme as IsMenuBarExpanded, but a missing or non-integer value becomes
                    // false and is written back as 0; getter and setter share one value name,
                    // which must stay identical in all three places to keep the stored choice.
                    var tempValue = GetSettingFromCurrentUser("ShowOnlyUneadNotifications", _ShowOnlyUnreadNotifications);

                    if (tempValue is int asInt)
                    {
                        _ShowOnlyUnreadNotifications = Convert.ToBoolean(asInt);
                    }
                    else
                    {
                        _ShowOnlyUnreadNotifications = false;
                        SetSettingInCurrentUser("ShowOnlyUneadNotifications", Convert.ToInt32(false));
                    }
                }

                return _ShowOnlyUnreadNotifications ?? false;
            }
            set
            {
                if (SetProperty(ref _ShowOnlyUnreadNotifications, value))
                {
                    SetSettingInCurrentUser("ShowOnlyUneadNotifications", Convert.ToInt32(value));
                }
            }
        }
        #endregion notifications

        #region installer

        /// <summary>
        /// The machine value must be text holding an integer: "0" or a missing value gives false,
        /// and any other integer, such as "2", gives true. It is read once and has no setter.
        /// </summary>
        public bool InstallUpdateService
        {
            get
            {
                if (!_InstallUpdateService.HasValue)
                {
                    var tempValue = Convert.ToBoolean(int.Parse((string)GetSettingFromLocalMachine("InstallUpdateService", "0"), CultureInfo.InvariantCulture));

                    _InstallUpdateService = tempValue;
                    return tempValue;
                }

                return _InstallUpdateService.Value;
            }
        }

        #endregion installer

        /// <summary>
        /// The effective value comes from SettingsServiceHelpers on every read. The setter stores
        /// "1" or "0" in the machine settings, reads again, and raises the change and logs only
        /// when the effective value actually moved.
        /// </summary>
        public bool UseLegacyFileVerification
        {
            get => SettingsServiceHelpers.GetUseLegacyFileVerification(_RegistryService);

            set
            {
                var currentValue = UseLegacyFileVerification;
                if (currentValue == value)
                {
                    return;
                }

                SetSettingInLocalMachine("UseLegacyFileVerification", value ? "1" : "0");

                if (UseLegacyFileVerification != currentValue)
                {
                    OnPropertyChanged(nameof(UseLegacyFileVerification));
                    _Logger.LogInformation("Legacy file verification changed to {enabled}", UseLegacyFileVerification);
                }
            }
        }

        #endregion properties

        #endregion public interface

        #region private

        /// <summary>
        /// Checks the environment once per instance; the Culture setter may later set the cache to
        /// false.
        /// </summary>
        private bool IsIdCulture
        {
            get
            {
                if (!_IsIdCulture.HasValue)
                {
                    var tempValue = GetIsIdCulture();
                    _IsIdCulture = tempValue;
                    return tempValue;
                }

                return _IsIdCulture.Value;
            }
        }

        private string ProxyUserName
        {
            get
            {
                return SettingsServiceHelpers.GetProxyUserName(_RegistryService);
            }
        }

        /// <summary>
        /// Resolved from the component model on first use rather than at construction, then cached.
        /// </summary>
        private ISoftwareDataServiceContract SoftwareDataService => _SoftwareDataService ??= _SimpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();

        #region environment

        /// <summary>
        /// Writes the Windows Run entry named after the application and mirrors the choice as text
        /// in the suite machine settings. For an executable at C:\App\app.exe, Window writes the
        /// quoted path and SystemTray writes the quoted path followed by " --tray".
        /// </summary>
        private void SetAutostartSettingInLocalMachine(AutostartType value)
        {
            switch (value)
            {
                case AutostartType.Window:
                    _RegistryService.LocalMachine.SetValue(@"Software\Microsoft\Windows\CurrentVersion\Run", _ApplicationName, _AutostartPathToExecutable);
                    _Logger.LogInformation("Autostart changed to Window");
                    _TelemetryLogger.LogInformation(TelemetryEventIds.AutostartChanged, "Autostart changed to Window");
                    break;
                // Any value without a case of its own is treated as SystemTray.
                case AutostartType.SystemTray:
                default:
                    _RegistryService.LocalMachine.SetValue(@"Software\Microsoft\Windows\CurrentVersion\Run", _ApplicationName, _AutostartPathToExecutable + _AutostartCommandLineTrayOption);
                    _Logger.LogInformation("Autostart changed to System Tray");
                    _TelemetryLogger.LogInformation(TelemetryEventIds.AutostartChanged, "Autostart changed to System Tray");
                    break;
                // None keeps the Run entry but with an empty command, which
                // GetAutostartSettingsFromLocalMachine reads back as None.
                case AutostartType.None:
                    _RegistryService.LocalMachine.SetValue(@"Software\Microsoft\Windows\CurrentVersion\Run", _ApplicationName, _AutostartCommandLineNoneOption);
                    _Logger.LogInformation("Autostart changed to None");
                    _TelemetryLogger.LogInformation(TelemetryEventIds.AutostartChanged, "Autostart changed to None");
                    break;
            }

            _RegistryService.LocalMachine.SetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", "AutoStart", value.ToString());
        }

        /// <summary>
        /// Only the exact value "1" turns the override on; an unset variable or any other value
        /// leaves it off.
        /// </summary>
        private bool GetIsIdCulture()
        {
            return _EnvironmentService.GetEnvironmentVariable(_LOCALIZATION_ENVIRONMENT_VARIABLE) == "1";
        }

        private bool GetCollectTelemetryData()
        {
            // A machine-wide NoTelemetryData value of 1 switches collection off; otherwise it
            // follows EnablePrivacyPolicy of the config, and without a config collection is off.
            if ((int)(_RegistryService.LocalMachine.GetValue(@"SOFTWARE\Zenlelio\QualitySuite\Telemetry", "NoTelemetryData", 0) ?? 0) == 1)
            {
                return false;
            }

            return AzureAdConfig?.EnablePrivacyPolicy ?? false;
        }

        private AutostartType GetAutostartSettingsFromLocalMachine()
        {
            var result = _RegistryService.LocalMachine.GetValue(@"Software\Microsoft\Windows\CurrentVersion\Run", _ApplicationName, null) as string;

            // The entry must begin with the quoted executable path, ignoring case; a trailing tray
            // option means SystemTray and anything else Window. A missing entry, an empty command
            // or another executable gives None.
            if (result?.StartsWith(_AutostartPathToExecutable, StringComparison.InvariantCultureIgnoreCase) == true)
            {
                return result.EndsWith(_AutostartCommandLineTrayOption, StringComparison.InvariantCultureIgnoreCase) ? AutostartType.SystemTray : AutostartType.Window;
            }

            return AutostartType.None;
        }

        #endregion environment

        #endregion private

        /// <summary>
        /// Reads a proxy user name and password from a file in the roaming application data folder.
        /// The file bytes go through Frobnicate, are decoded as UTF-8 and split on newlines: the
        /// first line is the user name, the second the password.
        /// </summary>
        [SuppressMessage("Major Code Smell", "S1144:Unused private types or members should be removed", Justification = "Will be used later")]
        [SuppressMessage("Minor Code Smell", "S4487:Unread \"private\" fields should be removed", Justification = "Will be used later")]
        [SuppressMessage("Usage", "CA1816:Dispose methods should call SuppressFinalize", Justification = "Will be used later")]
        private static class ProxyDataReader
        {
            public static bool ReadStoredCredentials(IFileServiceContract fileService, IEnvironmentServiceContract environmentService, ILogger logger, out string username, out SecureString password)
            {
                ArgumentNullException.ThrowIfNull(environmentService);
                ArgumentNullException.ThrowIfNull(logger);

                string proxyStorageLocation = Path.Combine(environmentService.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DALNETRO", "proxy.dat");

                // The outputs are set before any check, so every false return leaves an empty user
                // name and a null password.
                username = "";
                password = null;

                if (fileService.Exists(proxyStorageLocation))
                {
                    try
                    {
                        var encodedData = Frobnicate(fileService.ReadAllBytes(proxyStorageLocation));
                        var decodedString = Encoding.UTF8.GetString(encodedData);
                        var credentialData = decodedString.Split('\n');

                        // Fewer than two lines returns false, and lines after the second are
                        // ignored; any exception while reading or decoding is logged and also
                        // returns false.
                        if (credentialData.Length >= 2)
                        {
                            username = credentialData[0];
                            password = credentialData[1].ToSecureString();
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Can not read stored credentials");
                    }
                }

                return false;
            }

            /// <summary>
            /// XORs each byte with the character '0' and returns the same array, so the caller's
            /// buffer is changed in place; applying it twice restores the input.
            /// </summary>
            private static byte[] Frobnicate(byte[] ba)
            {
                var tempArray = ba;

                for (var i = 0; i < tempArray.Length; i++)
                {
                    tempArray[i] ^= (byte)'0';
                }

                return tempArray;
            }
        }
    }
}
