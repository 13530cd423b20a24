/*
 * Fetches configuration and telemetry consent settings from the suite API server over HTTP, using
 * a base URL fixed once from command-line options. Every versioned request first finds the highest
 * API version the server reports, through GetMaxServerApiVersionAsync, GetServerApiVersionsAsync
 * and RequestServerInfoAsync, then builds "/api/v{version}" plus the endpoint segment. Server info
 * is cached in a field for two hours. The Azure AD config is cached in the settings service and
 * refreshed inside a context from AsyncRefreshSynchronizer. Suite configuration and telemetry
 * calls require major version 4 or higher, and otherwise return null, LimitedConsent or false
 * without a request. Download and JSON failures are mostly logged and turned into fallback
 * results, while unexpected exceptions are logged as critical and rethrown.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Polly;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Implements server api service to retrieve general suite configuration from the Suite server
/// </summary>
[Export(typeof(IApiServerServiceContract))]
internal class ApiServerService : IApiServerServiceContract
{
    #region Fields

    /// <summary>
    /// Top-level property read from the client config JSON; only its value is turned into
    /// AzureAdConfig, and other properties are ignored.
    /// </summary>
    private const string _AZURE_AD_CONFIG_KEY = "AzureADConfig";
    private const string _URL_SEGMENT_CONFIG = "/ClientConfig";
    private const string _URL_SEGMENT_VERSION = "/api/version";
    private const string _URL_SEGMENT_SUITE_CONFIGURATION = "/SuiteConfiguration";
    /// <summary>
    /// {0} is filled with the user id using the invariant culture in GetTelemetryConsentIntAsync,
    /// and the result is then appended to the versioned base URL.
    /// </summary>
    private const string _URL_SEGMENT_GET_TELEMETRY_CONSENT_SEGMENT_TEMPLATE = "/usermanagement/telemetryconsent?userId={0}";
    private const string _URL_SEGMENT_SET_TELEMETRY_CONSENT_SEGMENT_TEMPLATE = "/usermanagement/telemetryconsent";
    /// <summary>
    /// {0} receives a Version, so 4.1 gives "/api/v4.1" and the fallback 3.0 gives "/api/v3.0"; a
    /// full URL then reads base + "/api/v4.1/ClientConfig".
    /// </summary>
    private const string _SERVER_VERSION_SEGMENT = "/api/v{0}";
    /// <summary>
    /// Passed to each created client; the outer cancellation in GetContentFromUrlAsync waits 500 ms
    /// longer, 10,500 ms in total.
    /// </summary>
    private const int _TIMEOUT_MILLISECONDS = 10000;
    /// <summary>
    /// Minimum major version for suite configuration and telemetry consent; only Major is compared,
    /// so 4.0 and 4.7 pass and 3.9 fails.
    /// </summary>
    private const int _API_VERSION_V4 = 4;

    private readonly ISettingsServiceContract _SettingsService;
    private readonly IHttpServiceContract _HttpService;
    private readonly string _BaseUrl;
    private readonly ILogger<ApiServerService> _Logger;

    /// <summary>
    /// Last parsed server info, replaced on every successful fetch and left unchanged when a fetch
    /// fails; RequestServerInfoAsync returns it while IsValid holds.
    /// </summary>
    private ServerInfo _ServerInfo;
    /// <summary>
    /// Guards refreshes of the Azure AD config; a null context from it is treated as blocked
    /// access.
    /// </summary>
    private readonly AsyncRefreshSynchronizer _AsyncRefreshSynchronizer;
    /// <summary>
    /// Returned when no server version info is available; its major version 3 is below
    /// _API_VERSION_V4, so version-gated features are switched off.
    /// </summary>
    private static readonly Version _FallbackApiVersion = new(3, 0);

    #endregion

    #region Inner types

    /// <summary>
    /// Shape of the version endpoint reply, filled by Newtonsoft.Json, which matches property names
    /// case-insensitively.
    /// </summary>
    private record ServerInfo
    {
        private const double _VALID_HOURS = 2;
        /// <summary>
        /// Set when the instance is created during deserialization; the `with` copy in
        /// RequestServerInfoAsync copies this field too, so the two-hour age counts from
        /// deserialization.
        /// </summary>
        private readonly DateTime _CreationDate = DateTime.Now;
        public ServerInfo()
        {
            // Starts as an empty list, so a reply without the property still gives a list that
            // callers can test with Any().
            Api = [];
        }
        public string Server { get; init; }
        public List<Version> Api { get; init; }
        public bool IsValid
        {
            // Uses local time: an instance created at 10:00 stays valid until just before 12:00.
            get { return (DateTime.Now - _CreationDate).TotalHours < _VALID_HOURS; }
        }
    }

    /// <summary>
    /// A null token gives null, and a string goes through Version.TryParse, so "4.0" parses while
    /// "4" or "latest" becomes null instead of throwing. Any other token, such as the number 4,
    /// throws JsonSerializationException, which RequestServerInfoAsync catches and logs.
    /// </summary>
    private sealed class ApiVersionConverter : VersionConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            if (reader.TokenType == JsonToken.String)
            {
                if (!Version.TryParse((string)reader.Value, out Version res))
                {
                    return null;
                }

                return res;
            }
            throw new JsonSerializationException(string.Format(
                CultureInfo.InvariantCulture,
                "Unexpected token or value when parsing version. Token: {0}, Value: {1}",
                reader.TokenType,
                reader.Value));
        }
    }

    /// <summary>
    /// Body of the consent GET reply; the string is later parsed as a TelemetryConsent enum name.
    /// </summary>
    private record TelemetryConsentResponse
    {
        [JsonProperty("telemetryConsent")]
        public string TelemetryConsent { get; init; }
    }

    /// <summary>
    /// Body of the consent POST; the consent is sent as its enum name.
    /// </summary>
    private record TelemetryConsentRequest
    {
        [JsonProperty("telemetryConsent")]
        public string TelemetryConsent { get; init; }
        [JsonProperty("userId")]
        public string UserId { get; init; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ApiServerService"/> class.
    /// </summary>
    /// <param name="commandLineOptionsService">Provider of data delivered from command line options</param>
    /// <param name="settingsService">Service that handle settings</param>
    /// <param name="httpService">common http service</param>
    /// <param name="loggerFactory">The logger service</param>
    [ImportingConstructor]
    public ApiServerService([Import] ILoggerFactory loggerFactory, [Import] ICommandLineOptionsServiceContract commandLineOptionsService,
        [Import] ISettingsServiceContract settingsService,
        [Import] IHttpServiceContract httpService)
    {
        _SettingsService = settingsService;
        _HttpService = httpService;
        _Logger = new Logger<ApiServerService>(loggerFactory);
        // The synchronizer logs through the same logger instance.
        _AsyncRefreshSynchronizer = new AsyncRefreshSynchronizer(_Logger);

        // Runs after _Logger is assigned because GetBaseUrl logs; the URL then stays fixed for the
        // instance's lifetime.
        _BaseUrl = GetBaseUrl(commandLineOptionsService);
        _Logger.LogTrace("Service is started");
    }

    #endregion

    #region Public methods

    /// <inheritdoc />
    public async Task<IAzureAdConfig> GetAzureAdConfigurationAsync(bool force = false)
    {
        _Logger.LogTrace("Requesting general suite configuration");
        IDisposable context = await _AsyncRefreshSynchronizer.GetRefreshContextAsync().ConfigureAwait(false);
        // A null context means another refresh holds access; without force, the stored config is
        // returned as it is, which may be stale or null.
        if (context == null)
        {
            if (!force)
            {
                _Logger.LogInformation("Access blocked, forcing return of stored general suite configuration (without context)");
                return _SettingsService.AzureAdConfig;
            }

            // Forced callers ask a second time; `using` accepts a null value, so the block below
            // runs even if this also returns null.
            context = await _AsyncRefreshSynchronizer.GetRefreshContextAsync().ConfigureAwait(false);
        }
        // Disposing the context on every return or throw path releases it for the next refresh.
        using (context)
        {
            // force skips the validity check, so a forced call always downloads unless the
            // download fails.
            if (!force && (_SettingsService.AzureAdConfig?.IsValid ?? false))
            {
                _Logger.LogInformation("Existing config still valid {creationDate}, returning stored general suite configuration (with context)", _SettingsService.AzureAdConfig.CreationDate);
                return _SettingsService.AzureAdConfig;
            }

            // Built outside the try, so unexpected errors from version discovery propagate without
            // the handlers below.
            string url = await GetServerApiUrlAsync(_URL_SEGMENT_CONFIG).ConfigureAwait(false);

            try
            {
                _Logger.LogInformation("Downloading config from API Server");
                (string content, HttpStatusCode? httpStatusCode) = await GetContentFromUrlAsync(url).ConfigureAwait(false);
                // Covers a timeout, an HTTP error status, a proxy error and an empty body; the
                // previously stored config is kept and returned.
                if (string.IsNullOrEmpty(content))
                {
                    _Logger.LogError("Download of config from API Server with url '{url}' failed with status code {httpStatusCode}, returning existing config instead", url, httpStatusCode);
                    return _SettingsService.AzureAdConfig;
                }
                _Logger.LogInformation("Download of config from API Server successful");

                // The body goes through the Unscramble extension before JSON parsing, and a parse
                // failure lands in the JsonReaderException handler.
                JObject clientConfig = JObject.Parse(content.Unscramble());
                AzureAdConfig res = null;
                if (clientConfig.TryGetValue(_AZURE_AD_CONFIG_KEY, out JToken config))
                {
                    res = config.ToObject<AzureAdConfig>();
                }

                // If the key is missing, res stays null, and null is then stored over the previous
                // config.
                if (res != null)
                {
                    // Blank link properties are replaced with built-in default URLs before the
                    // config is stored.
                    res = FillEmptyUrlsWithDefaultValues(res);
                }

                _Logger.LogDebug("Storing and returning retrieved general suite configuration");
                _SettingsService.AzureAdConfig = res;
                return res;
            }
            catch (JsonReaderException ex)
            {
                // Both JSON and format errors fall through to return the stored config after the
                // try block.
                _Logger.LogError(ex, "The retrieved json content from url '{url}' seems to be invalid. Make sure the server is configured correctly", url);
            }
            catch (FormatException ex)
            {
                _Logger.LogError(ex, "The retrieved server configuration from url '{url}' seems to contain invalid entries. Checks the server configuration for errors", url);
            }
            catch (Exception ex)
            {
                _Logger.LogCritical(ex, "Run into unexpected error while requesting general suite configuration from url '{url}'", url);
                // Rethrown after logging; the surrounding using still disposes the refresh
                // context.
                throw;
            }

            return _SettingsService.AzureAdConfig;
        }
    }

    /// <inheritdoc />
    public async Task<string> GetVersionAsync()
    {
        try
        {
            ServerInfo serverInfo = await RequestServerInfoAsync().ConfigureAwait(false);
            // The server string is returned only when at least one API version survived parsing;
            // otherwise the result is null.
            if (serverInfo != null && serverInfo.Api.Any())
            {
                _Logger.LogDebug("Returning available api versions {versions}", serverInfo.Api);
                return serverInfo.Server;
            }

            _Logger.LogDebug("Server version could not be determined");
            return null;
        }
        catch (Exception ex)
        {
            _Logger.LogCritical(ex, "Run into unexpected error while requesting server api version information");
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<SuiteConfig> GetSuiteConfigAsync()
    {
        _Logger.LogTrace("API Server request: Get Suite configuration");
        // Below version 4 no request is sent and null is returned.
        if (!await CheckServerApiVersionAvailability(_API_VERSION_V4))
        {
            return null;
        }

        string url = await GetServerApiUrlAsync(_URL_SEGMENT_SUITE_CONFIGURATION).ConfigureAwait(false);
        try
        {
            (string content, HttpStatusCode? httpStatusCode) = await GetContentFromUrlAsync(url).ConfigureAwait(false);
            if (string.IsNullOrEmpty(content))
            {
                _Logger.LogError("Requesting suite configuration from url '{url}' failed with status code {httpStatusCode}", url, httpStatusCode);
                return null;
            }

            // Unlike the client config, this body is parsed without Unscramble.
            return JObject.Parse(content).ToObject<SuiteConfig>();
        }
        catch (JsonReaderException ex)
        {
            _Logger.LogError(ex, "The retrieved json content from url '{url}' seems to be invalid. Make sure the server is configured correctly", url);
        }
        catch (Exception ex)
        {
            // Any error other than invalid JSON is rethrown; invalid JSON leads to the null return
            // below.
            _Logger.LogCritical(ex, "Run into unexpected error while requesting suite configuration from url '{url}'", url);
            throw;
        }

        return null;
    }

    /// <inheritdoc />
    public Task<TelemetryConsent> GetTelemetryConsentAsync(UserData authenticatedUser)
    {
        // Checked before the async helper, so the ArgumentNullException is thrown at the call
        // itself rather than stored in the returned task.
        ArgumentNullException.ThrowIfNull(authenticatedUser);
        return GetTelemetryConsentIntAsync(authenticatedUser);
    }

    /// <inheritdoc />
    public Task<bool> SetTelemetryConsentAsync(TelemetryConsent telemetryConsent, UserData authenticatedUser)
    {
        // Same eager null check as in GetTelemetryConsentAsync.
        ArgumentNullException.ThrowIfNull(authenticatedUser);
        return SetTelemetryConsentIntAsync(telemetryConsent, authenticatedUser);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<Version>> GetServerApiVersionsAsync()
    {
        try
        {
            ServerInfo serverInfo = await RequestServerInfoAsync().ConfigureAwait(false);
            if (serverInfo != null && serverInfo.Api.Any())
            {
                _Logger.LogDebug("Returning available api versions {versions}", serverInfo.Api);
                return serverInfo.Api;
            }

            // Used both when the server could not be reached and when no listed version parsed.
            IEnumerable<Version> fallback = new[] { _FallbackApiVersion };
            _Logger.LogDebug("Returning fallback api versions due to missing version information '{version}'", fallback);
            return fallback;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Run into unexpected error while requesting server api version information");
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<Version> GetMaxServerApiVersionAsync()
    {
        // The sequence is never empty, because a cached list is returned only when Any() holds and
        // the fallback holds one entry; for example [3.0, 4.0, 4.1] gives 4.1.
        return (await GetServerApiVersionsAsync().ConfigureAwait(false)).Max();
    }
    #endregion

    #region private methods

    private async Task<ServerInfo> RequestServerInfoAsync()
    {
        // A cache hit avoids any HTTP call for two hours after a successful fetch.
        if (_ServerInfo?.IsValid ?? false)
        {
            _Logger.LogDebug("Returning stored server info with Server version: '{serverVersion}' and supported api versions: '{apiVersions}'", _ServerInfo.Server, _ServerInfo.Api);
            return _ServerInfo;
        }

        // The version endpoint is not versioned itself, since the API version is not known yet.
        string url = _BaseUrl + _URL_SEGMENT_VERSION;
        _Logger.LogDebug("Requesting server info from server at url {url}", url);

        try
        {
            (string clientConfigContent, HttpStatusCode? httpStatusCode) = await GetContentFromUrlAsync(url).ConfigureAwait(false);
            if (string.IsNullOrEmpty(clientConfigContent))
            {
                _Logger.LogError("Requesting server info from url '{url}' failed with status code {httpStatusCode}", url, httpStatusCode);
                return null;
            }

            // Unknown JSON properties are skipped, and ApiVersionConverter handles each Version
            // entry.
            JsonSerializer js = new()
            {
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            js.Converters.Add(new ApiVersionConverter());
            using StringReader reader = new(clientConfigContent);
            // A JSON literal null deserializes to null, fails this pattern and is logged as not
            // transformable.
            if (js.Deserialize(reader, typeof(ServerInfo)) is ServerInfo retServerInfo)
            {
                _Logger.LogDebug("Returning retrieved server info with Server version: '{serverVersion}' and supported api versions: '{apiVersions}'", retServerInfo.Server, retServerInfo.Api);
                // Drops the null entries from ApiVersionConverter, so ["4.0","bad"] becomes [4.0].
                // If every entry is dropped, the empty list is still cached, and callers fall back
                // to 3.0 until it expires.
                return _ServerInfo = retServerInfo with { Api = retServerInfo.Api.Where(api => api != null).ToList() };
            }
            _Logger.LogError("Retrieved server info could not be transformed into internal object. Check retrieved json for errors.\r\n{json}", clientConfigContent);
        }
        catch (JsonReaderException ex)
        {
            _Logger.LogError(ex, "The retrieved json content from url '{url}' seems to be invalid. Make sure the server is configured correctly", url);
        }
        catch (JsonSerializationException ex)
        {
            _Logger.LogError(ex, "The retrieved json content from url '{url}' seems to be invalid. Make sure the server is configured correctly", url);
        }
        catch (Exception ex)
        {
            _Logger.LogCritical(ex, "Run into unexpected error while requesting server information from url '{url}'", url);
            throw;
        }

        return null;
    }

    /// <summary>
    /// Both null and "" count as empty.
    /// </summary>
    private string GetFallbackIfValueEmpty(string value, string fallback)
    {
        if (string.IsNullOrEmpty(value))
        {
            _Logger.LogDebug("Using fallback value {fallback}", fallback);
            return fallback;
        }
        return value;
    }

    /// <summary>
    /// Returns a modified copy via `with`; only these eight link properties can change, and only
    /// where they are empty.
    /// </summary>
    private AzureAdConfig FillEmptyUrlsWithDefaultValues(AzureAdConfig result)
    {
        return result with
        {
            TrainingUrl = GetFallbackIfValueEmpty(result.TrainingUrl, "https://training.vendor.example"),
            ForumUrl = GetFallbackIfValueEmpty(result.ForumUrl, "https://forum.vendor.example/"),
            ForumLoginUrl = GetFallbackIfValueEmpty(result.ForumLoginUrl, "https://forum.vendor.example/customerlogin/"),
            TechGuideUrl = GetFallbackIfValueEmpty(result.TechGuideUrl, "https://techguide.vendor.example"),
            SoftwareStoreUrl = GetFallbackIfValueEmpty(result.SoftwareStoreUrl, "https://link.vendor.example/fmsh"),
            RemoteSupportUrl = GetFallbackIfValueEmpty(result.RemoteSupportUrl, "https://get.teamviewer.com/vendor_remote_support"),
            TrainingDashboardUrl = GetFallbackIfValueEmpty(result.TrainingDashboardUrl, "https://training.vendor.example/home/dashboard"),
            SoftwareStoreApiUrl = GetFallbackIfValueEmpty(result.SoftwareStoreApiUrl, "https://api.ecom.vendor.example/ecom-mock-api/rest/connectrest/1.0/software")
        };
    }

    private async Task<TelemetryConsent> GetTelemetryConsentIntAsync(UserData user)
    {
        _Logger.LogTrace("API Server request: Get user telemetry consent");
        if (!await CheckServerApiVersionAvailability(_API_VERSION_V4))
        {
            // The default for too-old servers, for failures and for non-success replies alike.
            return TelemetryConsent.LimitedConsent;
        }

        string getTelemetryConsentSegment = string.Format(CultureInfo.InvariantCulture, _URL_SEGMENT_GET_TELEMETRY_CONSENT_SEGMENT_TEMPLATE, user.UserId);
        string url = await GetServerApiUrlAsync(getTelemetryConsentSegment).ConfigureAwait(false);
        TelemetryConsent consent = TelemetryConsent.LimitedConsent;
        try
        {
            using ISuiteHttpResponseMessage response = await SendHttpRequest(HttpMethod.Get, url, user.AccessToken).ConfigureAwait(false);
            // The body is read only on a success status.
            if (response?.IsSuccessStatusCode is true)
            {
                TelemetryConsentResponse res = await response.Content.ReadFromJsonAsync<TelemetryConsentResponse>().ConfigureAwait(false);
                // A missing or unknown enum name throws, which the catch below turns into
                // LimitedConsent.
                consent = Enum.Parse<TelemetryConsent>(res.TelemetryConsent);
            }
            else
            {
                _Logger.LogError("API Server request '{url}' returned with status code {statusCode}: {reasonPhrase}", url, (int)response.StatusCode, response.ReasonPhrase);
            }
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Error while retrieving telemetry consent from API server with request '{url}'", url);
            return TelemetryConsent.LimitedConsent;
        }
        return consent;
    }

    private async Task<bool> SetTelemetryConsentIntAsync(TelemetryConsent telemetryConsent, UserData user)
    {
        _Logger.LogTrace("API Server request: Set user telemetry consent");
        if (!await CheckServerApiVersionAvailability(_API_VERSION_V4))
        {
            return false;
        }

        // The user id travels in the body here, while the GET puts it in the query string.
        TelemetryConsentRequest requestContent = new()
        {
            TelemetryConsent = telemetryConsent.ToString(),
            UserId = user.UserId,
        };
        // JsonContent uses System.Text.Json with web defaults, and its camel-casing produces the
        // same names the JsonProperty attributes declare.
        JsonContent content = JsonContent.Create(requestContent, new MediaTypeHeaderValue("application/json"));
        string url = await GetServerApiUrlAsync(_URL_SEGMENT_SET_TELEMETRY_CONSENT_SEGMENT_TEMPLATE).ConfigureAwait(false);
        try
        {
            using ISuiteHttpResponseMessage response = await SendHttpRequest(HttpMethod.Post, url, user.AccessToken, content).ConfigureAwait(false);
            // Both a null response and a non-success status lead to false.
            if (response?.IsSuccessStatusCode is not true)
            {
                _Logger.LogError("API Server request '{url}' returned with status code {statusCode}: {reasonPhrase}", url, (int)response.StatusCode, response.ReasonPhrase);
                return false;
            }
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Error while updating telemetry consent on api server with URL: {url}", url);
            return false;
        }
        return true;
    }

    /// <summary>
    /// The max version is resolved again on each call; it is served from the cache while that is
    /// valid.
    /// </summary>
    private async Task<string> GetServerApiUrlAsync(string segment)
    {
        Version apiVersion = await GetMaxServerApiVersionAsync().ConfigureAwait(false);
        string baseUrl = _BaseUrl + string.Format(_SERVER_VERSION_SEGMENT, apiVersion);
        return baseUrl + segment;
    }

    private async Task<(string Content, HttpStatusCode? HttpStatusCode)> GetContentFromUrlAsync(string url)
    {
        try
        {
            // A fresh client is requested for each call, with the same timeout constant.
            ISuiteHttpClient client = _HttpService.CreateClient(HttpClientType.Default, _TIMEOUT_MILLISECONDS);
            using ISuiteHttpResponseMessage responseBody = await AsyncHelpers.CancelTaskAfter(
                    token => client.GetAsync(url, HttpCompletionOption.ResponseContentRead, token),
                    _TIMEOUT_MILLISECONDS + 500)
                .ConfigureAwait(false);
            // A null result is read as the outer 10,500 ms cancellation having fired, and it is
            // reported as 408 RequestTimeout.
            if (responseBody == null)
            {
                _Logger.LogError("Request to url '{url}' was cancelled due to internal timeout {timeout}", url, _TIMEOUT_MILLISECONDS);
                return (null, HttpStatusCode.RequestTimeout);
            }
            // A failing status surfaces as HttpRequestException, which is mapped below to null
            // content plus its status code.
            responseBody.EnsureSuccessStatusCode();
            string content = await responseBody.Content.ReadAsStringAsync().ConfigureAwait(false);

            // A successful reply can still carry an empty body, which callers treat the same as a
            // failure.
            return (content, responseBody.StatusCode);
        }
        catch (HttpRequestException hex)
        {
            // hex.StatusCode may be null, for example when no response arrived at all.
            _Logger.LogError(hex, "Request to url {url} failed with status code {httpStatusCode}", url, hex.StatusCode);
            return (null, hex.StatusCode);
        }
        catch (NotSupportedException nex)
        {
            // NotSupportedException is reported as a proxy setting problem with no status code.
            _Logger.LogError(nex, "Run into invalid proxy setting error while requesting content from url '{url}'", url);
            return (null, null);
        }
        catch (Exception ex)
        {
            _Logger.LogCritical(ex, "Request to url {url} failed unexpectedly", url);
            throw;
        }
    }

    /// <summary>
    /// A non-empty Server option overrides the environment; Production and Staging map to fixed
    /// hosts, and any other environment value uses the development host.
    /// </summary>
    private string GetBaseUrl(ICommandLineOptionsServiceContract commandLineOptionsService)
    {
        if (!string.IsNullOrEmpty(commandLineOptionsService.Server))
        {
            _Logger.LogInformation("Connecting to custom api server {server}", commandLineOptionsService.Server);
            return commandLineOptionsService.Server;
        }
        _Logger.LogInformation("Connecting to {system} system", commandLineOptionsService.Environment);
        switch (commandLineOptionsService.Environment)
        {
            case ApplicationEnvironment.Production:
                return "https://suite-server.vendor.example";

            case ApplicationEnvironment.Staging:
                return "https://suite-api-stage.vendor.example";
        }
        return "https://suite-api-dev.vendor.example";
    }

    /// <summary>
    /// Compares only the major part of the highest reported version with apiVersion, so the
    /// fallback 3.0 fails a check for 4.
    /// </summary>
    private async Task<bool> CheckServerApiVersionAvailability(int apiVersion)
    {
        Version actualVersion = await GetMaxServerApiVersionAsync().ConfigureAwait(false);
        bool res = actualVersion.Major >= apiVersion;
        if (!res)
        {
            _Logger.LogWarning("The Server API version {apiVersion} doesn't support the requested function", actualVersion);
        }
        return res;
    }

    /// <summary>
    /// The bearer header is added only when the token is non-empty. The request is disposed once
    /// SendAsync completes, while the returned response is owned and disposed by the caller.
    /// </summary>
    private async Task<ISuiteHttpResponseMessage> SendHttpRequest(HttpMethod httpMethod, string requestUrl, SecureString accessToken, HttpContent content = null, CancellationToken cancellationToken = default)
    {
        ISuiteHttpClient client = _HttpService.CreateClient(HttpClientType.Default, _TIMEOUT_MILLISECONDS);
        string token = accessToken?.Use(s => new string(s.ToCharArray()));  // Please mind the Use() extension of secure string class
        using SuiteHttpRequestMessage request = new(httpMethod, requestUrl, content,
            !string.IsNullOrEmpty(token) ? new AuthenticationHeaderValue("Bearer", token) : null);
        return await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
    #endregion
}
