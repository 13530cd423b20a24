/*
 * Keeps the connection state and the checking flag in long fields that are read and written
 * through interlocked helpers, so the availability event and direct callers can update them from
 * any thread. RefreshNetworkStateAsync first tries IsUrlReachableAsync on the test url, then asks
 * the API server for its version, and stores the resulting state. IsCheckingConnection stays true
 * for as long as a refresh is running. IsUrlReachableAsync maps HTTP outcomes onto
 * ConnectionCheckResult, and IsServerReachableAsync reports whether a ping succeeds.
 */
using System.Net.NetworkInformation;
using System.Security.Authentication;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Keeps the internet connection state: no network available gives Offline; a reachable internet
/// test url (or, while none is set, a reachable API server) gives Online; an API server that
/// answers while the test url does not gives ServiceConnectionOnly. The state is refreshed on
/// request and whenever Windows reports a change of the network availability.
/// </summary>
[Export(typeof(INetworkStateServiceContract))]
[Export(typeof(INetworkStateServiceExContract))]
internal class NetworkStateService : NotifyPropertyChanged, INetworkStateServiceExContract
{
    /// <summary>
    /// The HTTP check may take up to 10 seconds and a ping up to 5 seconds.
    /// </summary>
    private const int _TIMEOUT_MILLISECONDS = 10000;
    private const int _PING_TIMEOUT_MILLISECONDS = 5000;

    private readonly IHttpServiceContract _HttpService;
    private readonly IApiServerServiceContract _ApiServerService;
    private readonly ILogger<NetworkStateService> _Logger;

    /// <summary>
    /// Pending until the first refresh finishes.
    /// </summary>
    private long _InternetConnectionState = (long)NetworkState.Pending;
    /// <summary>
    /// 1 while a refresh runs and 0 otherwise.
    /// </summary>
    private long _IsCheckingConnection;

    [ImportingConstructor]
    public NetworkStateService([Import] IHttpServiceContract httpService,
                               [Import] IApiServerServiceContract apiServerService,
                               [Import] ILoggerFactory loggerFactory)
    {
        _HttpService = httpService;
        _ApiServerService = apiServerService;
        _Logger = new Logger<NetworkStateService>(loggerFactory);
        // Each change in availability starts a refresh in the background; the task is discarded,
        // so its outcome is visible only through InternetConnectionState.
        NetworkChange.NetworkAvailabilityChanged += (_, _) => _ = RefreshNetworkStateAsync();
        _Logger.LogTrace("Service is started");
    }

    /// <inheritdoc />
    public NetworkState InternetConnectionState
    {
        get => (NetworkState)GetLongPropertyInterlocked(ref _InternetConnectionState);
        private set => SetLongPropertyInterlocked(ref _InternetConnectionState, (long)value);
    }

    /// <inheritdoc />
    public bool IsCheckingConnection
    {
        get => GetPropertyInterlocked(ref _IsCheckingConnection);
        private set => SetLongPropertyInterlocked(ref _IsCheckingConnection, value ? 1 : 0);
    }

    /// <inheritdoc />
    public Uri InternetTestUrl { get; set; }

    /// <inheritdoc />
    public async Task<NetworkState> RefreshNetworkStateAsync()
    {
        IsCheckingConnection = true;
        try
        {
            NetworkState state = NetworkState.Offline;
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                Uri testUrl = InternetTestUrl;
                // forceCheck keeps a stored Offline state from short-circuiting the test, since
                // this refresh is meant to replace that state.
                if (testUrl != null && await IsUrlReachableAsync(testUrl, true).ConfigureAwait(false) == ConnectionCheckResult.Success)
                {
                    state = NetworkState.Online;
                }
                else if (await IsApiServerReachableAsync().ConfigureAwait(false))
                {
                    // With no test url set, an answering API server is taken as proof of being
                    // Online.
                    state = testUrl == null ? NetworkState.Online : NetworkState.ServiceConnectionOnly;
                }
            }

            _Logger.LogInformation("Network state is {networkState}", state);
            InternetConnectionState = state;
            return state;
        }
        finally
        {
            // The flag is cleared even when a check throws.
            IsCheckingConnection = false;
        }
    }

    /// <inheritdoc />
    public async Task<ConnectionCheckResult> IsUrlReachableAsync(Uri url, bool forceCheck = false)
    {
        // Only absolute http and https addresses are checked; relative, file or ftp addresses give
        // InvalidUrl without any network access.
        if (url == null || !url.IsAbsoluteUri || (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps))
        {
            return ConnectionCheckResult.InvalidUrl;
        }

        // Without forceCheck a known offline state answers at once.
        if ((!forceCheck && InternetConnectionState == NetworkState.Offline) || !NetworkInterface.GetIsNetworkAvailable())
        {
            // The local availability test applies even with forceCheck.
            return ConnectionCheckResult.Offline;
        }

        try
        {
            // ResponseHeadersRead completes once the headers arrive, so no body is downloaded; any
            // success status counts as Success and every other status as NotReachable.
            ISuiteHttpClient client = _HttpService.CreateClient(HttpClientType.NetworkState, _TIMEOUT_MILLISECONDS);
            using ISuiteHttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, CancellationToken.None).ConfigureAwait(false);
            _Logger.LogDebug("Url {url} answered with status code {statusCode}", url, response.StatusCode);
            return response.IsSuccessStatusCode ? ConnectionCheckResult.Success : ConnectionCheckResult.NotReachable;
        }
        catch (HttpRequestException e) when (e.InnerException is AuthenticationException)
        {
            // Certificate and TLS failures arrive as an HttpRequestException with an
            // AuthenticationException inside, and this filter is tested before the general one
            // below.
            _Logger.LogWarning(e, "Certificate error while checking url {url}", url);
            return ConnectionCheckResult.CertificateError;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
            // Client timeouts surface as TaskCanceledException and are counted as NotReachable.
            _Logger.LogInformation(e, "Url {url} is not reachable", url);
            return ConnectionCheckResult.NotReachable;
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Unexpected error while checking url {url}", url);
            return ConnectionCheckResult.UnknownError;
        }
    }

    /// <inheritdoc />
    public async Task<bool> IsServerReachableAsync(string server)
    {
        try
        {
            using Ping ping = new();
            // Any reply status other than Success, such as TimedOut, gives false.
            PingReply reply = await ping.SendPingAsync(server, _PING_TIMEOUT_MILLISECONDS).ConfigureAwait(false);
            return reply.Status == IPStatus.Success;
        }
        catch (Exception e) when (e is PingException or ArgumentException)
        {
            // Ping failures and invalid host arguments give false; other exceptions reach the
            // caller.
            _Logger.LogInformation(e, "Server {server} could not be pinged", server);
            return false;
        }
    }

    private async Task<bool> IsApiServerReachableAsync()
    {
        try
        {
            // A null version and any exception both count as unreachable.
            return await _ApiServerService.GetVersionAsync().ConfigureAwait(false) != null;
        }
        catch (Exception e)
        {
            _Logger.LogWarning(e, "API server could not be reached");
            return false;
        }
    }
}
