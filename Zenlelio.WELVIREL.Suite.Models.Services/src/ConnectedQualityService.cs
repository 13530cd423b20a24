/*
 * Keeps the list of connected quality server connections in the settings service and logs each one
 * in, refreshes it and logs it out through the OpenID service. Login and refresh both look up the
 * server's authority in the JSON document at the entry URL plus the mapping segment, build client
 * options from it, and pass the resulting token data to UpdateConnectionConfiguration, which
 * encrypts it into the entry, sets its expiry dates, restarts its timer and saves it. Only one
 * authentication request is current at a time: RequestAuthenticateConnectionAsync publishes it
 * through NewAuthenticationRequest and awaits a completion source that a handler must complete,
 * and ClearAuthenticationRequest frees the slot. Settings reads and writes run inside a context
 * from the refresh synchronizer, and each stored entry's AccessTokenExpired event starts a
 * refresh.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Polly;
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;
using static Zenlelio.WELVIREL.UI.InterlockedHelpers;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    /// <summary>
    /// Exported under the contract interface, so the composition container creates it through the
    /// importing constructor.
    /// </summary>
    [Export(typeof(IConnectedQualityServiceContract))]
    internal class ConnectedQualityService : IConnectedQualityServiceContract
    {
        #region Fields

        private const string _URL_CONFIG_SEGMENT = "/application_mappings.json";
        private const string _AUTHORITY_PROPERTY_NAME = "keycloak-authority";

        /// <summary>
        /// HTTP timeout of 100 seconds for fetching the mapping document.
        /// </summary>
        private const int _TIMEOUT_MS = 100000;
        /// <summary>
        /// A replaced authentication request gets up to 5000 ms to clear, polled every 100 ms,
        /// which allows at most 50 checks.
        /// </summary>
        private const int _AUTHENTICATION_REQUEST_CANCEL_TIMEOUT_MS = 5000;
        private const int _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS = 100;

        private readonly IOpenIdServiceContract _OpenIdService;
        private readonly IDataEncryptionServiceContract _DataEncryptionService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly INetworkStateServiceContract _NetworkStateService;
        private readonly IHttpServiceContract _HttpService;

        private readonly ILogger<ConnectedQualityService> _Logger;
        /// <summary>
        /// The single pending authentication request, or null when none is running. It is only read
        /// and written through the InterlockedHelpers methods.
        /// </summary>
        private ConnectedQualityAuthenticationRequest? _CurrentAuthenticationRequest;
        private readonly AsyncRefreshSynchronizer _AsyncRefreshSynchronizer;
        private readonly ITelemetryLogger<ConnectedQualityService> _TelemetryLogger;
        #endregion Fields

        #region Properties

        internal ConnectedQualityAuthenticationRequest? CurrentAuthenticationRequest => GetObjectThreadSafe(ref _CurrentAuthenticationRequest);

        #endregion Properties

        #region Events

        /// <inheritdoc/>
        public event EventHandler<ConnectedQualityAuthenticationRequest>? NewAuthenticationRequest;

        /// <inheritdoc/>
        public event EventHandler<ConnectedQualityEntryData>? ConnectionAdded;

        /// <inheritdoc/>
        public event EventHandler<ConnectedQualityEntryData>? ConnectionRemoved;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Only loggerFactory is checked for null. The other imports are stored as given.
        /// </summary>
        [ImportingConstructor]
        public ConnectedQualityService([Import] IOpenIdServiceContract openIdService,
                                       [Import] IDataEncryptionServiceContract dataEncryptionService,
                                       [Import] ISettingsServiceContract settingsService,
                                       [Import] INetworkStateServiceContract networkStateService,
                                       [Import] IHttpServiceContract httpService,
                                       [Import] ILoggerFactory loggerFactory,
                                       [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
        {
            _OpenIdService = openIdService;
            _DataEncryptionService = dataEncryptionService;
            _SettingsService = settingsService;
            _NetworkStateService = networkStateService;
            _HttpService = httpService;
            _Logger = new Logger<ConnectedQualityService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
            _AsyncRefreshSynchronizer = new AsyncRefreshSynchronizer(_Logger);
            _TelemetryLogger = new TelemetryLogger<ConnectedQualityService>(telemetryLoggerFactory);

            // Runs after every field is assigned, because it reads settings through the
            // synchronizer and hooks the expiry handler.
            InitializeConnectionTimers();

            _Logger.LogTrace("Service is started");
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc/>
        public async Task<ConnectedQualityAuthenticationResponse> RequestAuthenticateConnectionAsync(Guid id)
        {
            _Logger.LogDebug("Request to authenticate connected quality connection with id {id}", id);

            // The request is read once into a local, so the checks below and the log messages all
            // use the same instance.
            var currentAuthenticationRequest = CurrentAuthenticationRequest;
            if (currentAuthenticationRequest != null)
            {
                // Same connection is already waiting for result - do not start parallel login
                if (currentAuthenticationRequest.Id == id)
                {
                    return new ConnectedQualityAuthenticationResponse()
                    {
                        RequestResult = ConnectedQualityRequestResult.RequestAlreadyRunning,
                        ConnectionData = null
                    };
                }

                // Another connection is active - cancel first and wait
                _Logger.LogInformation("Cancel running connected quality authentication request with id {currentId} because a new request with id {newId} was triggered",
                                       currentAuthenticationRequest.Id, id);
                CancelLogin();

                // Cancelling alone does not free the slot. The wait ends only when something calls
                // ClearAuthenticationRequest, or after the 5000 ms limit, in which case the new
                // request is refused.
                var finished = await WaitForAuthenticationRequestToFinishAsync().ConfigureAwait(false);
                if (!finished)
                {
                    _Logger.LogWarning("Running connected quality authentication request with id {currentId} did not finish in time",
                                       currentAuthenticationRequest.Id);

                    return new ConnectedQualityAuthenticationResponse()
                    {
                        RequestResult = ConnectedQualityRequestResult.RequestAlreadyRunning,
                        ConnectionData = null
                    };
                }
            }

            var requestCompletionSource = new TaskCompletionSource<ConnectedQualityAuthenticationResponse>();

            // Connection lookup takes a synchronizer context through GetConnectionsAsync. An
            // unknown id returns ConnectionIdDoesNotExist before any request is stored or
            // announced.
            var connections = await GetConnectionsAsync().ConfigureAwait(false);
            var entry = connections.FirstOrDefault(connection => connection.Id.Equals(id));
            if (entry == null)
            {
                return new ConnectedQualityAuthenticationResponse()
                {
                    RequestResult = ConnectedQualityRequestResult.ConnectionIdDoesNotExist,
                    ConnectionData = null
                };
            }

            var request = new ConnectedQualityAuthenticationRequest()
            {
                TaskCompletionSource = requestCompletionSource,
                Id = id,
            };

            // The request is stored before the event is raised, so a handler, and any later call
            // with the same id, already sees it as current.
            _ = ExchangeObjectThreadSafe(ref _CurrentAuthenticationRequest, request);
            NewAuthenticationRequest?.Invoke(this, request);

            // This method never completes the source. The result is whatever the
            // NewAuthenticationRequest handler sets on it.
            return await requestCompletionSource.Task;
        }

        /// <inheritdoc/>
        public async Task<ConnectedQualityRequestResult> LogoutAsync(Guid id)
        {
            _Logger.LogDebug("Request to log out connected quality connection with id {id}", id);

            using var _ = await _AsyncRefreshSynchronizer.GetRefreshContextAsync(millisecondsDelay: _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS).ConfigureAwait(false);

            // Looks the id up in the stored settings, not in a caller-supplied entry, so only
            // saved connections can be logged out.
            var connection = _SettingsService.ConnectedQualitySettings.FirstOrDefault(connection => connection.Id.Equals(id));
            if (connection == null)
            {
                return ConnectedQualityRequestResult.ConnectionIdDoesNotExist;
            }

            Logout(connection);
            _SettingsService.SetConnectedQualitySettingsEntry(connection);

            return ConnectedQualityRequestResult.Success;
        }

        /// <inheritdoc/>
        public void ClearAuthenticationRequest()
        {
            _ = ExchangeObjectThreadSafe(ref _CurrentAuthenticationRequest, null);
        }

        /// <inheritdoc/>
        public async Task<Tuple<ConnectedQualityEntryData, bool>> LoginAsync(IWebBrowser browser, ConnectedQualityEntryData entry)
        {
            // Without a readable authority, for example because the mapping fetch failed, the
            // entry is returned unchanged with false and no login is attempted.
            var authOptions = await CreateClientOptions(entry.Url, browser);
            if (authOptions == null)
            {
                return new Tuple<ConnectedQualityEntryData, bool>(entry, false);
            }

            // The entry's timer is stopped before the interactive login.
            // UpdateConnectionConfiguration restarts it only when login data arrives without
            // error.
            entry.StopTimer();
            var tokenInfo = await _OpenIdService.LoginAsync(authOptions);

            return UpdateConnectionConfiguration(tokenInfo, entry);
        }

        /// <inheritdoc/>
        public void CancelLogin()
        {
            _OpenIdService.CancelLogin();
        }

        /// <inheritdoc/>
        public async Task<Tuple<ConnectedQualityEntryData, bool>> RefreshAccessTokenAsync(ConnectedQualityEntryData entry)
        {
            using var _ = await _AsyncRefreshSynchronizer.GetRefreshContextAsync(millisecondsDelay: _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS).ConfigureAwait(false);

            return await RefreshAccessTokenAsyncInt(entry).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<ConnectionCheckResult> IsUrlReachableAsync(string url)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate($"{url}{_URL_CONFIG_SEGMENT}", UriKind.RelativeOrAbsolute, out var urlUri))
            {
                return ConnectionCheckResult.InvalidUrl;
            }

            return await _NetworkStateService.IsUrlReachableAsync(urlUri, true);
        }

        /// <inheritdoc/>
        public async Task SetConnectionAsync(ConnectedQualityEntryData entry)
        {
            using var _ = await _AsyncRefreshSynchronizer.GetRefreshContextAsync(millisecondsDelay: _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS).ConfigureAwait(false);

            // Existence is checked before saving, so the expiry handler is attached and
            // ConnectionAdded raised only on the first save of an id. Later saves only update the
            // stored entry.
            var exists = _SettingsService.ConnectedQualitySettings.Any(item => item.Id == entry.Id);
            _SettingsService.SetConnectedQualitySettingsEntry(entry);

            if (!exists)
            {
                entry.AccessTokenExpired += OnAccessTokenExpired;
                ConnectionAdded?.Invoke(this, entry);
            }
        }

        /// <inheritdoc/>
        public async Task RemoveConnectionAsync(ConnectedQualityEntryData entry)
        {
            using var _ = await _AsyncRefreshSynchronizer.GetRefreshContextAsync(millisecondsDelay: _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS).ConfigureAwait(false);

            // Logout, unhooking and removal happen whether or not the id was stored, but
            // ConnectionRemoved is raised only for an entry that was in settings.
            var exists = _SettingsService.ConnectedQualitySettings.Any(item => item.Id == entry.Id);
            entry.Logout();
            entry.AccessTokenExpired -= OnAccessTokenExpired;
            _SettingsService.RemoveConnectedQualitySettingsEntry(entry);

            if (exists)
            {
                ConnectionRemoved?.Invoke(this, entry);
            }
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyList<ConnectedQualityEntryData>> GetConnectionsAsync()
        {
            using var _ = await _AsyncRefreshSynchronizer.GetRefreshContextAsync(millisecondsDelay: _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS).ConfigureAwait(false);

            return _SettingsService.ConnectedQualitySettings;
        }

        #region Private

        private void InitializeConnectionTimers()
        {
            // Blocks on the async lookup, because a constructor cannot await. Every stored entry
            // gets the expiry handler and a running timer.
            var entries = GetConnectionsAsync().Result;
            foreach (var connection in entries)
            {
                connection.AccessTokenExpired += OnAccessTokenExpired;
                connection.StartTimer();
            }
        }

        /// <summary>
        /// Clears the entry's login state and saves the entry at once. LogoutAsync saves it a
        /// second time afterwards.
        /// </summary>
        private void Logout(ConnectedQualityEntryData entry)
        {
            entry.Logout();
            _SettingsService?.SetConnectedQualitySettingsEntry(entry);

            _Logger.LogDebug("Connected quality connection with id {id} logged out", entry.Id);
        }

        private async Task<Tuple<ConnectedQualityEntryData, bool>> RefreshAccessTokenAsyncInt(ConnectedQualityEntryData entry)
        {
            try
            {
                // A stored token that cannot be decrypted is treated as lost.
                // UpdateConnectionConfiguration with null wipes the entry's login data and reports
                // false.
                var tokenInfo = _DataEncryptionService.DecryptLoginData(entry.EncryptedLoginData);
                if (tokenInfo == null)
                {
                    _TelemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of CQ login failed");
                    return UpdateConnectionConfiguration(null, entry);
                }

                var authOptions = await CreateClientOptions(entry.Url);
                if (authOptions == null)
                {
                    return UpdateConnectionConfiguration(null, entry);
                }

                // The with expression copies the options and asks for offline_access as well,
                // while interactive login keeps the plain openid scope.
                authOptions = authOptions with { Scope = "openid offline_access" };
                var tokenInfoNew = await _OpenIdService.RefreshAccessTokenAsync(authOptions, tokenInfo);

                return UpdateConnectionConfiguration(tokenInfoNew, entry);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to refresh access token for connection {id}", entry.Id);
            }

            return new Tuple<ConnectedQualityEntryData, bool>(entry, false);
        }

        private Tuple<ConnectedQualityEntryData, bool> UpdateConnectionConfiguration(OpenIdLoginData? loginData, ConnectedQualityEntryData entry)
        {
            // The entry is always reset first, so every outcome except successful login data
            // leaves it with empty encrypted data, MinValue expiry dates and a stopped timer.
            entry.StopTimer();
            entry.EncryptedLoginData = [];
            entry.AccessTokenExpirationDate = DateTimeOffset.MinValue;
            entry.RefreshTokenExpirationDate = DateTimeOffset.MinValue;

            var result = true;

            // There are three outcomes. Null data, or an error other than "UserCancel", gives
            // false. "UserCancel" gives true but leaves the entry reset. Data with no error is
            // encrypted and stored, and the timer is restarted.
            if (loginData == null || (loginData.IsError && loginData.Error != "UserCancel"))
            {
                _Logger.LogWarning("Can not update connection for entry_url={entryUrl}, loginData_error={loginDataError}", entry.Url, loginData?.Error);
                result = false;
            }
            else if (!loginData.IsError)
            {
                entry.EncryptedLoginData = _DataEncryptionService.EncryptLoginData(loginData);
                entry.AccessTokenExpirationDate = loginData.AccessTokenExpiration;
                entry.RefreshTokenExpirationDate = loginData.RefreshTokenExpiration;
                entry.StartTimer();
            }

            // Each outcome is saved to settings, including the reset state after a failure.
            _SettingsService.SetConnectedQualitySettingsEntry(entry);

            return new Tuple<ConnectedQualityEntryData, bool>(entry, result);
        }

        private async Task<OpenIdClientOptions?> CreateClientOptions(string url, IWebBrowser? browser = null)
        {
            var authority = await GetAuthority(url);
            if (string.IsNullOrEmpty(authority))
            {
                return null;
            }

            authority = authority.StartsWith("http") ? authority : url + authority;
            return new OpenIdClientOptions()
            {
                Browser = browser,
                Authority = authority,
                ClientId = "ConnectedDataClient",
                Scope = "openid",
                RedirectUri = "qualemex://keycloak-token",
                ValidateAccessToken = false
            };
        }

        /// <summary>
        /// Returns the authority property of the mapping document. A failed request, invalid JSON
        /// or a missing property all give an empty string, which CreateClientOptions turns into
        /// null options.
        /// </summary>
        private async Task<string> GetAuthority(string serverUri)
        {
            try
            {
                var uri = serverUri + _URL_CONFIG_SEGMENT;
                // JObject.Parse throws on text that is not a JSON object. The catch below turns
                // that into an empty authority.
                var content = JObject.Parse(await ReadUrlContentAsync(uri).ConfigureAwait(false));
                if (content.TryGetValue(_AUTHORITY_PROPERTY_NAME, out JToken value))
                {
                    return value.ToObject<string>(); ;
                }
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Could not load login configuration from server");
            }

            return string.Empty;
        }

        private Task<string> ReadUrlContentAsync(string url)
        {
            // Throws before any request when the URL is null, empty or whitespace.
            ArgumentException.ThrowIfNullOrWhiteSpace(url);
            return ReadUrlContentIntAsync(url);
        }

        private async Task<string> ReadUrlContentIntAsync(string url)
        {
            var policies = new List<IAsyncPolicy<HttpResponseMessage>>();

            var client = _HttpService.CreateClient(HttpClientType.Standard, _TIMEOUT_MS);
            // The response is disposed when the method ends. ResponseContentRead means the body is
            // buffered before GetAsync returns.
            using var response = await client.GetAsync(url, HttpCompletionOption.ResponseContentRead, [.. policies]).ConfigureAwait(false);
            // A non-success status throws here, and GetAuthority catches it.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Blocks on the full refresh, including waiting for a synchronizer context. The returned
        /// tuple is dropped because UpdateConnectionConfiguration has already saved the outcome on
        /// the entry.
        /// </summary>
        private void OnAccessTokenExpired(ConnectedQualityEntryData entry)
        {
            _ = RefreshAccessTokenAsync(entry).Result;
        }

        /// <summary>
        /// Polls the shared request slot rather than awaiting the request's task. It returns true
        /// only if the slot was cleared, either before the first check or during the polling.
        /// </summary>
        private async Task<bool> WaitForAuthenticationRequestToFinishAsync()
        {
            var waitedMs = 0;
            while (CurrentAuthenticationRequest != null && waitedMs < _AUTHENTICATION_REQUEST_CANCEL_TIMEOUT_MS)
            {
                await Task.Delay(_AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS).ConfigureAwait(false);
                waitedMs += _AUTHENTICATION_REQUEST_CANCEL_POLL_INTERVAL_MS;
            }

            return CurrentAuthenticationRequest == null;
        }
        #endregion Private

        #endregion Methods
    }
}
