/*
 * Hands out cached HTTP client wrappers keyed by client type and timeout, and keeps the
 * process-wide HttpClient.DefaultProxy in step with the stored proxy settings. The constructor
 * picks a settings source, applies the proxy once before returning and subscribes to settings
 * changes. On a proxy change, UpdateDefaultProxyAsync builds a new proxy, assigns it globally and
 * then empties the client cache. As a result, later CreateClient calls build new handlers that use
 * the new default proxy. Dispose unsubscribes, disposes the cached clients and nulls the
 * dictionary, and the other methods treat that null as the disposed state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IHttpServiceContract))]
[Export(typeof(IHttpServiceContractExt))]
internal partial class HttpService : NotifyPropertyChanged, IHttpServiceContractExt
{
    /// <summary>
    /// Defines the pooled connection lifetime of HTTP clients to ensure DNS changes are honored.
    /// </summary>
    private static readonly TimeSpan _PooledConnectionLifetime = TimeSpan.FromMinutes(10);
    /// <summary>
    /// Key fragment used in place of a millisecond count when the requested timeout is infinite.
    /// </summary>
    private const string _INFINITE_TIMEOUT_KEY = "infinite";

    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<HttpService> _Logger;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IWebProxy _DefaultSystemProxy;
    /// <summary>
    /// Maps "{clientType}-{timeoutKey}" to one shared client. It is set to null by Dispose, and
    /// CreateClient and InvalidateClientCache check that null as the disposed flag.
    /// </summary>
    private ConcurrentDictionary<string, SuiteHttpClient> _Clients = new(StringComparer.InvariantCulture);

    [ImportingConstructor]
    public HttpService(
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ILoggerFactory loggerFactory)
    {
        IRegistryServiceContract registryService = simpleComponentModelService.GetExportedValue<IRegistryServiceContract>();
        IDataEncryptionServiceContract dataEncryptionService = simpleComponentModelService.GetExportedValue<IDataEncryptionServiceContract>();
        // Uses the first exported settings service if one exists. Otherwise it falls back to a
        // registry-backed instance that only supports reading proxy data and never raises
        // PropertyChanged, so with it the proxy is applied only here at construction.
        _SettingsService = simpleComponentModelService.TryGetExportedValues<ISettingsServiceContract>().FirstOrDefault() ?? new LimitedSettingsService(registryService, dataEncryptionService);
        _LoggerFactory = loggerFactory;
        _Logger = new Logger<HttpService>(loggerFactory);
        // Captured before UpdateDefaultProxyAsync can overwrite the global value, so choosing
        // SYSTEM_PROXY later restores the original system proxy instead of whatever was last
        // assigned.
        _DefaultSystemProxy = HttpClient.DefaultProxy;
        // Subscribed before the initial update, so a proxy change raised while the constructor is
        // still waiting also triggers an update.
        _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;
        // Blocks the constructor until HttpClient.DefaultProxy reflects the stored settings, so no
        // client is created with a stale proxy. An exception from an unsupported proxy type or a
        // malformed manual address is only logged, and the default proxy stays as it was.
        try
        {
            UpdateDefaultProxyAsync().Wait();
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to update proxy configuration");
        }
        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Unsubscribes first so a late settings change cannot start an update that would invalidate a
    /// cache being torn down.
    /// </summary>
    public void Dispose()
    {
        if (_SettingsService is not null)
        {
            _SettingsService.PropertyChanged -= OnSettingsServicePropertyChanged;
        }

        // A second Dispose call returns here because the dictionary was already nulled.
        if (_Clients is null) { return; }

        foreach (var client in _Clients.Values)
        {
            client.Dispose();
        }

        _Clients.Clear();
        // From here on, CreateClient logs an error and returns null.
        _Clients = null;
        _Logger.LogTrace("Service is disposed");
    }

    /// <inheritdoc />
    public ISuiteHttpClient CreateClient(HttpClientType clientType, int timeoutMs) => ((IHttpServiceContractExt)this).CreateClient(clientType, timeoutMs);

    /// <summary>
    /// Builds the cache key from the type and the normalized timeout, so equal requests share one
    /// client and one connection pool.
    /// </summary>
    ISuiteHttpClientExt IHttpServiceContractExt.CreateClient(HttpClientType clientType, int timeoutMs)
    {
        if (_Clients is null) { _Logger.LogError("Try to access disposed object"); return null; }

        // Any non-positive value means no timeout. For example, 0 or -5 both become
        // InfiniteTimeSpan and share the "infinite" key, while 1500 gives the key fragment "1500".
        TimeSpan requestedTimeout = timeoutMs <= 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromMilliseconds(timeoutMs);
        string timeoutKey = requestedTimeout == Timeout.InfiniteTimeSpan ? _INFINITE_TIMEOUT_KEY : requestedTimeout.TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
        string clientKey = $"{clientType}-{timeoutKey}";

        // The factory runs only when no client is stored under the key. Later calls with the same
        // type and timeout return the cached instance until the cache is invalidated or the
        // service is disposed.
        return _Clients.GetOrAdd(clientKey, _ =>
        {
            // No explicit proxy is set on the handler, so it uses HttpClient.DefaultProxy as
            // maintained by UpdateDefaultProxyAsync.
            SocketsHttpHandler innerHandler = new()
            {
                AutomaticDecompression = DecompressionMethods.All,
                PooledConnectionLifetime = _PooledConnectionLifetime
            };

            // Every request passes through UserAgentDelegatingHandler before it reaches the
            // sockets handler.
            HttpClient httpClient = new(new UserAgentDelegatingHandler(innerHandler))
            {
                DefaultRequestVersion = HttpVersion.Version30,
                DefaultVersionPolicy = HttpVersionPolicy.RequestVersionOrLower,
                Timeout = requestedTimeout,
            };
            // Logs the raw timeoutMs argument, so a non-positive value appears as given even
            // though the client has an infinite timeout.
            _Logger.LogDebug("Created new HttpClient of type {clientType} with timeout {timeoutMs} ms", clientType, timeoutMs);
            return new SuiteHttpClient(httpClient, _LoggerFactory);
        });
    }

    /// <summary>
    /// Dispose and clear all cached HttpClient instances so new clients get created with updated proxy settings
    /// Existing clients in use will continue until disposed.
    /// </summary>
    private void InvalidateClientCache()
    {
        // After Dispose there is nothing to invalidate.
        if (_Clients is null) { _Logger.LogWarning("Try to invalidate cache of disposed object"); return; }

        // Takes a snapshot, then clears the dictionary. A CreateClient call racing with this
        // builds a fresh client with the new proxy while the old ones are disposed outside the
        // dictionary.
        var cachedClients = _Clients.ToList();
        _Clients.Clear();

        if (cachedClients is { Count: > 0 })
        {
            _Logger.LogInformation("Invalidating {count} cached HTTP client(s) due to proxy configuration change", cachedClients.Count);

            foreach (var (_, sc) in cachedClients)
            {
                try
                {
                    // Each disposal is guarded on its own so one failing client does not stop the
                    // rest from being disposed.
                    sc.Dispose();
                }
                catch (Exception ex)
                {
                    _Logger.LogError(ex, "Error disposing cached HTTP client during cache invalidation");
                }
            }

            cachedClients.Clear();
        }
    }

    /// <summary>
    /// The handler is async void, so every exception is caught inside; otherwise it would escape to
    /// the raising thread's context. Only a change to the "ProxySettings" property triggers work.
    /// </summary>
    private async void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ProxySettings))
        {
            _Logger.LogDebug("Proxy settings changed, updating proxy configuration");
            try
            {
                await UpdateDefaultProxyAsync();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to update proxy configuration");
                // Skips the change notification so listeners are not told about a proxy that
                // failed to apply.
                return;
            }
            // Re-raises the same property name, which matches this class's ProxySettings property,
            // so listeners learn of the change only after the new proxy is in place.
            OnPropertyChanged(e.PropertyName);
        }
    }

    private async Task UpdateDefaultProxyAsync()
    {
        // Runs the proxy setup on a thread-pool task. The constructor blocks on it with Wait, and
        // the settings handler awaits it.
        await Task.Factory.StartNew(() =>
        {
            // Reads the settings once so the switch and the credential logic work on one
            // consistent snapshot.
            ProxySettings proxySettings = ProxySettings;

            IWebProxy webProxy = null;
            switch (proxySettings.Type)
            {
                case ProxyType.NO_PROXY:
                    _Logger.LogDebug("Setting up no proxy");
                    // A WebProxy without an address sends requests directly, which gives the
                    // no-proxy behaviour.
                    webProxy = new WebProxy();
                    break;
                case ProxyType.SYSTEM_PROXY:
                    _Logger.LogDebug("Setting up system proxy");
                    webProxy = _DefaultSystemProxy;
                    break;
                case ProxyType.MANUAL_PROXY:
                    string address = proxySettings.Address.Trim();
                    if (!string.IsNullOrEmpty(address) && !ProxyRegex().IsMatch(address)) // to avoid exception make sure that the address has the schema at the start
                    {
                        address = "http://" + address;
                    }
                    Uri addressUri = string.IsNullOrEmpty(address) ? null : new Uri($"{address}:{proxySettings.Port}");
                    webProxy = new WebProxy { Address = addressUri };
                    _Logger.LogDebug("Setting up manual proxy at {address}", addressUri);
                    break;
                default:
                    throw new NotSupportedException("Type is not supported");
            }

            // Without proxy authentication the proxy authenticates as the current process user.
            if (webProxy is not null && !proxySettings.UseProxyAuthentication)
            {
                _Logger.LogDebug("Using default system credentials");
                webProxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else if (webProxy is not null && proxySettings.UseProxyAuthentication)
            {
                _Logger.LogDebug("Using custom proxy user credentials");
                // With proxy authentication, the user name comes from the settings snapshot and
                // the password comes from the settings service as a SecureString.
                webProxy.Credentials = new NetworkCredential(proxySettings.ProxyUserName, _SettingsService.GetProxyUserPassword());
            }

            if (webProxy is not null)
            {
                // Assigning the default proxy affects every handler without an explicit proxy. The
                // cache is cleared only after this assignment so that rebuilt clients pick up the
                // new value.
                HttpClient.DefaultProxy = webProxy;
                InvalidateClientCache();
            }
            else
            {
                _Logger.LogError("No proxy instance detected. Default proxy remains the same");
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns <see cref="Regex"/> to check for correct proxy schema.
    /// </summary>
    [GeneratedRegex("^https?:(//|\\\\\\\\)")]
    private static partial Regex ProxyRegex();

    /// <summary>
    /// Read live from the settings service on every access, so no copy is kept here.
    /// </summary>
    public ProxySettings ProxySettings => _SettingsService.ProxySettings;

    [ExcludeFromCodeCoverage]
    private class LimitedSettingsService(
        IRegistryServiceContract registryService,
        IDataEncryptionServiceContract dataEncryptionService) : ISettingsServiceContract
    {
        private readonly IRegistryServiceContract _RegistryService = registryService;
        private readonly IDataEncryptionServiceContract _DataEncryptionService = dataEncryptionService;

        /// <summary>
        /// Each get rebuilds the settings from the registry, and setting them is not supported.
        /// </summary>
        public ProxySettings ProxySettings { get => SettingsServiceHelpers.GetProxySettings(_RegistryService); set => throw new NotSupportedException(); }
        /// <summary>
        /// Declared only to satisfy the contract. Nothing in this class raises it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #region NotSupported
        /// <summary>
        /// Everything in this region except the password getter throws NotSupportedException, so
        /// only proxy reads work through this fallback.
        /// </summary>
        public void SetProxyUserPassword(string password) => throw new NotSupportedException();
        /// <summary>
        /// Reads the stored proxy password from the registry and decrypts it through the data
        /// encryption service, passing null as the third argument.
        /// </summary>
        public SecureString GetProxyUserPassword() => SettingsServiceHelpers.GetProxyUserPassword(_RegistryService, _DataEncryptionService, null);
        public SuiteCulture Culture { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public CultureInfo CultureInfo => throw new NotSupportedException();
        public IReadOnlyList<SuiteCulture> AvailableCultures => throw new NotSupportedException();
        public string UpdateSourcePath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public UpdateSourceType UpdateSourceType { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public AutostartType AutostartType { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string UpdateSourceInternetPath => throw new NotSupportedException();
        public string DefaultSoftwareDownloadDirectory => throw new NotSupportedException();
        public int TcpPort { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string FrameworkAgreementFileName => throw new NotSupportedException();
        public string LicenseInfoFileName => throw new NotSupportedException();
        public string UpdaterPath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string ActiveInstallationWorkingDirectory { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IAzureAdConfig AzureAdConfig { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string BrowserDataDirectory => throw new NotSupportedException();
        public string LastVisitedRegionPath { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool CollectTelemetryData => throw new NotSupportedException();
        public int UpdateSourceRefreshRate => throw new NotSupportedException();
        public bool IsMenuBarExpanded { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool OnboardingDoNotShow { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string OnboardingVersion { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool IsLoginForSoftwareInstallationNecessary => throw new NotSupportedException();
        public bool FrameworkVersionAgreed { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string FrameworkAgreementVersion { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public WindowState WindowState { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public Rect WindowBounds { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string WindowDisplayId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IReadOnlyList<ConnectedQualityEntryData> ConnectedQualitySettings => throw new NotSupportedException();
        public string ThalesLicenseServerLocalMachine { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string ThalesLicenseServerCurrentUser { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string ThalesLicenseServerDistributedLocalMachine => throw new NotSupportedException();
        public string ThalesLicenseServerDistributedCurrentUser => throw new NotSupportedException();
        public string LicenseEnforcementStageKey => throw new NotSupportedException();
        public bool ExportLicenseUsageDoNotShow { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool ShowOnlyUnreadNotifications { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string UpdateSource => throw new NotSupportedException();
        public bool InstallUpdateService => throw new NotSupportedException();
        public void SetConnectedQualitySettingsEntry(ConnectedQualityEntryData entry) => throw new NotSupportedException();
        public void RemoveConnectedQualitySettingsEntry(ConnectedQualityEntryData entry) => throw new NotSupportedException();
        public bool UseLegacyFileVerification { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IReadOnlyList<FavoriteSetting> GetFavoritesSettings() => throw new NotSupportedException();
        public void SetFavoriteSettings(FavoriteSetting setting) => throw new NotSupportedException();
        public void RemoveFavoriteSettings(string favoriteId) => throw new NotSupportedException();
        public void VerifyCulture() => throw new NotSupportedException();
        public void SetCookiesSettings(IEnumerable<Cookie> cookies) => throw new NotSupportedException();
        public IEnumerable<Cookie> GetCookiesSettings() => throw new NotSupportedException();
        public bool IsFrameworkAgreementVersionNewerOrEqual() => throw new NotSupportedException();
        #endregion
    }
}
