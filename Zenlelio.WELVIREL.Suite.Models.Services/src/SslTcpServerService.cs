/*
 * Runs a TLS server on the loopback interface. Local client programs connect to it with a client
 * certificate, send text commands, and get JSON replies, each ending in <EOF>. RunAsync starts a
 * dedicated thread that loads the server certificate, builds its chain, installs the chain's root
 * for the current user, binds the first free port in 9520–9998 and publishes that port through the
 * settings service. The thread then accepts clients until StopAsync clears the run flag, cancels
 * the token and stops the listener. Each client runs on its own pool task, and every message goes
 * through ProcessMessage to a legacy or V2 handler that reads the injected services.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    using Contracts.Services;
    using Common.Services;
    using Zenlelio.WELVIREL.Suite.Common;
    using Common.Helpers;
    using Newtonsoft.Json.Linq;
    using System.Text;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Extensions.Logging;
    using System.ComponentModel.Composition;
    using Zenlelio.WELVIREL.Suite.Common.Helpers;
    using Zenlelio.WELVIREL.UI;
    using Zenlelio.WELVIREL.Suite.Resources;
    using System.Windows;
    using System.Globalization;
    using VelvoTro.TelemetryNetCommon.Contracts;
    using System.Net.NetworkInformation;

    /// <summary>
    /// The suppression covers ValidateClientCertificate below. That method accepts a client chain
    /// whose root the system does not trust, as long as the root matches the server chain's root
    /// byte for byte.
    /// </summary>
    [SuppressMessage("Security", "CA5359:Do not disable certificate validation", Justification = "At this place the certificate validation should be done by ourselves")]
    [Export(typeof(ISslTcpServerServiceContract))]
    internal class SslTcpServerService : ISslTcpServerServiceContract
    {
        #region constants

        /// <summary>
        /// V2 names are compared with the text before the first colon only. A V2 request can
        /// therefore carry a parameter after a colon, such as a connection id, a URL part or a
        /// timestamp.
        /// </summary>
        internal const string MESSAGE_LOGIN_CQD_SERVER_V2 = "ZQS_LoginCqdServer_V2";
        internal const string MESSAGE_NAVIGATE_TO_CQD_SETTING_V2 = "ZQS_NavigateToCqdSettingsPage_V2";
        internal const string MESSAGE_NAVIGATE_TO_ANALYSIS_AND_IMPROVEMENTS_V2 = "ZQS_NavigateToAnalysisAndImprovements_V2";
        internal const string MESSAGE_GET_API_VERSION = "ZQS_GetAPIVersion"; // not colliding with character limitation for message type
        internal const string MESSAGE_GET_SUITE_DATA_V2 = "ZQS_GetSuiteData_V2"; // not colliding with character limitation for message type
        internal const string MESSAGE_GET_USER_DATA_V2 = "ZQS_GetUserData_V2"; // not colliding with character limitation for message type
        internal const string MESSAGE_LOGIN_USER_V2 = "ZQS_LoginUser_V2"; // not colliding with character limitation for message type
        internal const string MESSAGE_LOGOUT_USER_V2 = "ZQS_LogoutUser_V2"; // not colliding with character limitation for message type
        internal const string MESSAGE_GET_CQD_SETTINGS_V2 = "ZQS_GetCqdSettings_V2";
        internal const string MESSAGE_LOGOUT_CQD_SERVER_V2 = "ZQS_LogoutCqdServer_V2";
        internal const string MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2 = "ZQS_NavigateToTrainingPage_V2";
        internal const string MESSAGE_NAVIGATE_TO_TECH_GUIDE_PAGE_V2 = "ZQS_NavigateToTechGuidePage_V2";

        /// <summary>
        /// Legacy names are compared with the whole trimmed message, so "GetUserData:x" is not
        /// treated as GetUserData. Only GetTicketId and OpenTechGuide are matched by prefix and may
        /// carry a parameter.
        /// </summary>
        internal const string MESSAGE_GET_AUTH_USER = "GetAuthenticatedUser";
        internal const string MESSAGE_GET_ACCESS_TOKEN = "GetAccessToken";
        internal const string MESSAGE_GET_TICKET_ID = "GetTicketId";
        internal const string MESSAGE_GET_USER_DATA = "GetUserData";
        internal const string MESSAGE_GET_ENHANCED_USER_DATA = "GetEnhancedUserData";
        internal const string MESSAGE_GET_CLIENT_INFO = "GetClientInfo";
        internal const string MESSAGE_AUTHENTICATE_USER = "AuthenticateUser";
        internal const string MESSAGE_LOGOUT_USER = "LogoutUser";
        internal const string MESSAGE_OPEN_TRAINING_PAGE = "OpenTrainingPage";
        internal const string MESSAGE_GET_CQD_SETTINGS = "GetCqdSettings";
        internal const string MESSAGE_OPEN_TECH_GUIDE = "OpenTechGuide";
        /// <summary>
        /// These three sit among the legacy names but carry the ZQS_ prefix, and ProcessMessage
        /// matches them on the command part like the other V2 names.
        /// </summary>
        internal const string MESSAGE_TELEMETRY_SETTING_V2 = "ZQS_TelemetrySettings_V2";
        internal const string MESSAGE_GET_SUITE_CONFIGURATION_V2 = "ZQS_GetSuiteConfiguration_V2";
        internal const string MESSAGE_DISPLAY_ANALYSIS_AND_IMPROVEMENTS_V2 = "ZQS_DisplayAnalysisAndImprovements_V2";

        /// <summary>
        /// Written in place of null or empty user fields, so clients always receive a string for
        /// those keys.
        /// </summary>
        internal const string NOT_AVAILABLE_STRING = "N/A";
        /// <summary>
        /// Candidate ports run from 9520 up to 9998, because the maximum is exclusive. That gives
        /// 479 ports, tried in ascending order. The same bounds filter the snapshot that
        /// GetAllUsedPorts takes.
        /// </summary>
        internal const int SSL_TCP_SERVER_PORT_RANGE_MIN_INCLUSIVE = 9520;
        internal const int SSL_TCP_SERVER_PORT_RANGE_MAX_EXCLUSIVE = 9999;

        /// <summary>
        /// Delimits frames in both directions. Incoming text is split on it, and every response
        /// ends with it. Request text that contains it is cut into separate messages.
        /// </summary>
        internal const string END_OF_FILE_TAG = "<EOF>";

        internal const string RESPONSE_DATA_AUTHENTICATED_USER = "authenticatedUser";
        internal const string RESPONSE_DATA_AUTHENTICATED_USER_NAME = "name";
        internal const string RESPONSE_DATA_AUTHENTICATED_USER_MAIL = "mail";
        internal const string RESPONSE_DATA_CLIENT_INFO = "clientInfo";
        internal const string RESPONSE_DATA_CLIENT_INFO_REVISION = "revision";
        internal const string RESPONSE_DATA_CLIENT_INFO_PATH = "path";
        internal const string RESPONSE_DATA_ENHANCED_USER_DATA = "enhancedUserData";
        internal const string RESPONSE_DATA_ENHANCED_USER_DATA_FIRST_NAME = "firstName";
        internal const string RESPONSE_DATA_ENHANCED_USER_DATA_LAST_NAME = "lastName";
        internal const string RESPONSE_DATA_ENHANCED_USER_DATA_EMAIL = "email";
        internal const string RESPONSE_DATA_ENHANCED_USER_DATA_CRM_ID = "crmId";
        internal const string RESPONSE_DATA_ENHANCED_USER_DATA_BASE_LICENSES = "baseLicenses";
        internal const string RESPONSE_DATA_PROTOCOL_VERSION_KEY = "protocolVersion";
        /// <summary>
        /// Legacy responses carry this version next to messageType. V2 responses carry success and
        /// messageType instead.
        /// </summary>
        internal const short RESPONSE_DATA_PROTOCOL_VERSION_VALUE = 1;
        internal const string RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2 = "refreshTokenExpirationDateInUnixSeconds";
        internal const string RESPONSE_DATA_USER_DATA = "userData";
        internal const string RESPONSE_DATA_USER_DATA_TITLE = "title";
        internal const string RESPONSE_DATA_USER_DATA_COMPANY = "company";
        internal const string RESPONSE_DATA_USER_DATA_DEPARTMENT = "department";
        internal const string RESPONSE_DATA_USER_DATA_APPLICATION = "application";
        internal const string RESPONSE_DATA_USER_DATA_PHONE = "phone";
        internal const string RESPONSE_DATA_USER_DATA_COUNTRY = "country";
        internal const string RESPONSE_DATA_TICKET_ID = "ticketId";
        internal const string RESPONSE_SUITE_CONFIGURATION = "suiteConfiguration";
        
        internal const string RESPONSE_DATA_SUCCESS = "success";
        internal const string RESPONSE_DATA_ERROR_DESCRIPTION = "errorDescription";
        internal const string RESPONSE_DATA_ERROR_CODE = "errorCode";
        internal const string RESPONSE_DATA_MESSAGE_TYPE = "messageType";
        internal const string RESPONSE_DATA_URL = "url";
        internal const string RESPONSE_DATA_NAME = "name";
        internal const string RESPONSE_DATA_PATH = "path";
        internal const string RESPONSE_DATA_VERSION = "version";

        internal const string RESPONSE_DATA_MIN_API_VERSION = "minimumAPIVersion";
        internal const string RESPONSE_DATA_MAX_API_VERSION = "maximumAPIVersion";

        internal const string RESPONSE_DATA_ACCESS_TOKEN = "accessToken";
        internal const string RESPONSE_DATA_USER_LOGGED_IN = "loggedIn";
        internal const string RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE = "refreshTokenExpirationDateInUnixSeconds";

        /// <summary>
        /// Legacy CQD settings reply type. It holds an object keyed by connection id under
        /// cqdServers, whereas the V2 reply holds an array under servers.
        /// </summary>
        internal const string RESPONSE_DATA_CQD_SETTINGS = "getCqdSettings";
        internal const string RESPONSE_DATA_CQD_SETTINGS_DISPLAY_NAME = "displayName";
        internal const string RESPONSE_DATA_CQD_SETTINGS_URL = "url";
        internal const string RESPONSE_DATA_CQD_SETTINGS_ID = "id";
        internal const string RESPONSE_DATA_CQD_SETTINGS_TOKEN = "token";
        internal const string RESPONSE_DATA_CQD_SETTINGS_SERVERS = "cqdServers";
        internal const string RESPONSE_DATA_CQD_SETTINGS_SERVERS_V2 = "servers";

        internal const string RESPONSE_DATA_USER_TITLE = "title";
        internal const string RESPONSE_DATA_USER_FIRST_NAME = "firstName";
        internal const string RESPONSE_DATA_USER_LAST_NAME = "lastName";
        internal const string RESPONSE_DATA_USER_EMAIL = "email";
        internal const string RESPONSE_DATA_USER_COMPANY = "company";
        internal const string RESPONSE_DATA_USER_DEPARTMENT = "department";
        internal const string RESPONSE_DATA_USER_APPLICATION = "application";
        internal const string RESPONSE_DATA_USER_PHONE = "phone";
        internal const string RESPONSE_DATA_USER_COUNTRY = "country";
        /// <summary>
        /// This all-lowercase key is written by ExtractUserData into V2 user data. The legacy
        /// enhanced reply uses the "crmId" key instead.
        /// </summary>
        internal const string RESPONSE_DATA_USER_USER_ID = "crmid";
        internal const string RESPONSE_DATA_USER_BASE_LICENSES = "baseLicenses";

        /// <summary>
        /// Used twice in the telemetry reply: for the suite start time, written as a string, and
        /// for the timestamp of each authentication period.
        /// </summary>
        internal const string RESPONSE_DATA_TELEMETRY_TIMESTAMP = "timestampInUnixMilliseconds";
        internal const string RESPONSE_DATA_TELEMETRY_PERIODS = "authenticationPeriods";

        internal const string RESPONSE_DATA_TELEMETRY_AUTHENTICATION_ID = "authenticationId";
        internal const string RESPONSE_DATA_TELEMETRY_PERSONALIZED = "personalized";

        internal const string RESPONSE_DATA_ANALYSIS_AND_IMPROVEMENTS_AVAILABLE = "available";

        private const string _SSL_CERTIFICATE_KEY = "<SSL_CERTIFICATE_KEY_PLACEHOLDER>";
        /// <summary>
        /// Both paths are resolved against the executable's directory by GetFilePath. The PFX is
        /// loaded as the server certificate with its key. The CRT is added to the chain's extra
        /// store so the chain can reach its root.
        /// </summary>
        private const string _SSL_TCP_SERVER_CERTIFICATE_PATH = @"Resources\DALNETROSuite.pfx";
        private const string _SSL_TCP_SERVER_ROOT_CA_PATH = @"Resources\DALNETRORootCA.crt";

        /// <summary>
        /// GetApiVersion sends these as JSON strings, not numbers, so clients must compare them as
        /// text or parse them.
        /// </summary>
        private const string _MIN_API_VERSION = "1";
        private const string _MAX_API_VERSION = "2";

        private const string _GROUP_COMMAND = "command";
        private const string _GROUP_PARAMETERS = "parameter";
        /// <summary>
        /// Splits a message at its first colon. For example, "ZQS_GetCqdSettings_V2" gives the
        /// command "ZQS_GetCqdSettings_V2" and no parameter, and "a:b:c" gives the command "a" and
        /// the parameter "b:c".
        /// </summary>
        private const string _MESSAGE_PATTERN = $"(?<{_GROUP_COMMAND}>[^:]+)(?::(?<{_GROUP_PARAMETERS}>.*))?";


        #region LogThreshold

        /// <summary>
        /// Caps how many received messages are logged at information level, so a chatty client
        /// cannot flood the log.
        /// </summary>
        private const int _TCP_LOG_THRESHOLD_VALUE = 10;

        /// <summary>
        /// Static, so every connection shares this counter. Each new connection resets it to zero,
        /// which restarts logging for all clients.
        /// </summary>
        internal static int _PrintedTcpLogs;

        #endregion

        #endregion constants

        #region Error Codes

        /// <summary>
        /// Each message type numbers its own error codes, so the same value means different things
        /// per type. For example, 2 is a failed user login here but a failed CQD login below.
        /// Clients must read errorCode together with messageType.
        /// </summary>
        private const int _ERROR_CODE_LOGIN_CANCELLED = 1;
        private const int _ERROR_CODE_LOGIN_FAILED = 2;

        private const int _ERROR_CODE_CQD_LOGIN_CONNECTION_ID_NOT_EXISTING = 1;
        private const int _ERROR_CODE_CQD_LOGIN_FAILED = 2;
        private const int _ERROR_CODE_CQD_LOGIN_CONNECTION_ID_MISSING = 3;
        private const int _ERROR_CODE_CQD_LOGIN_CANCELLED = 4;
        private const int _ERROR_CODE_CQD_LOGIN_REQUEST_ALREADY_RUNNING = 5;
        private const int _ERROR_CODE_CQD_LOGIN_CONNECTION_URL_NOT_REACHABLE = 6;

        /// <summary>
        /// A malformed GUID and an id with no matching connection both report code 1 for logout.
        /// </summary>
        private const int _ERROR_CODE_CQD_LOGOUT_NO_VALID_GUID = 1;
        private const int _ERROR_CODE_CQD_LOGOUT_FAILED = 2;
        private const int _ERROR_CODE_CQD_LOGOUT_CONNECTION_ID_MISSING = 3;

        private const int _ERROR_CODE_GET_TELEMETRY_SETTINGS_TIMESTAMP_IN_WRONG_FORMAT = 1;
        private const int _ERROR_CODE_GET_TELEMETRY_SETTINGS_TIMESTAMP_IN_FUTURE = 2;
        private const int _ERROR_CODE_GET_TELEMETRY_SETTINGS_TIMESTAMP_BEFORE_SUITE_START = 3;
        private const int _ERROR_CODE_GET_TELEMETRY_SETTINGS_FAILED = 4;

        #endregion Error Codes

        #region private fields
        /// <summary>
        /// Assigned on the server thread in RunServer before the listener starts. Every accepted
        /// client therefore sees both values, which the handshake and the chain comparison read.
        /// </summary>
        private X509Certificate2 _ServerCertificate;
        private X509Chain _ServerCertChain;
        /// <summary>
        /// Replaced on each bind attempt in StartTcpListener. It stays null until the first
        /// attempt, so StopServer uses a null-conditional call.
        /// </summary>
        private TcpListener _Listener;
        /// <summary>
        /// Null means not started or already stopped. RunAsync fills it, StopAsync swaps it back to
        /// null, and IsRunning tests it.
        /// </summary>
        private volatile TaskCompletionSource _Tcs;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ILoginServiceContract _LoginService;
        private readonly IDataEncryptionServiceContract _DataEncryptionService;
        private readonly IRegionNavigationServiceContract _RegionNavigationService;
        private readonly IConnectedQualityServiceContract _ConnectedQualityService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly IApplicationServiceContract _AppService;
        private readonly ITechGuideSiteServiceContract _TechGuideSiteService;
        private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
        private readonly INetworkStateServiceContract _NetworkStateService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly IFileServiceContract _FileService;

        private readonly ILogger<SslTcpServerService> _Logger;
        /// <summary>
        /// Cleared by StopServer and read by the accept loop and by each client's read loop. A stop
        /// therefore also ends client loops after their current pass.
        /// </summary>
        private volatile bool _ServerCanRun = true;
        /// <summary>
        /// Replaced at each start. Cancelling it interrupts the blocking wait on the accept task in
        /// RunServer.
        /// </summary>
        private CancellationTokenSource _Cts = new CancellationTokenSource();
        /// <summary>
        /// Holds the open clients so that a stop can close them. Each client removes itself in the
        /// finally block of ProcessClientAsync.
        /// </summary>
        private readonly SynchronizedCollection<TcpClient> _TcpClients = new SynchronizedCollection<TcpClient>();

        #endregion private fields

        #region constructor
        [ImportingConstructor]
        public SslTcpServerService([Import] ISettingsServiceContract settingsService, [Import] ILoginServiceContract loginService, [Import] ILoggerFactory loggerFactory,
            [Import] IDataEncryptionServiceContract dataEncryptionService, [Import] IRegionNavigationServiceContract regionNavigationService,
            [Import] IConnectedQualityServiceContract connectedQualityService, [Import] ISuiteDialogServiceContract suiteDialogService,
            [Import] IMainThreadServiceContract mainThreadService, [Import] IApplicationServiceContract appService,
            [Import] ITechGuideSiteServiceContract techGuideSiteService, [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
            [Import] INetworkStateServiceContract networkStateService, [Import] IEnvironmentServiceContract environmentService, [Import] IFileServiceContract fileService)
        {
            _SettingsService = settingsService;
            _LoginService = loginService;
            _DataEncryptionService = dataEncryptionService;
            _RegionNavigationService = regionNavigationService;
            _ConnectedQualityService = connectedQualityService;
            _SuiteDialogService = suiteDialogService;
            _MainThreadService = mainThreadService;
            _AppService = appService;
            _TechGuideSiteService = techGuideSiteService;
            _DefaultApplicationLauncherService = defaultApplicationLauncherService;
            _NetworkStateService = networkStateService;
            _EnvironmentService = environmentService;
            _FileService = fileService;
            // Only the logger factory is checked for null. The other dependencies are stored as
            // given and fail only when first used.
            _Logger = new Logger<SslTcpServerService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));

            _Logger.LogTrace("Service is started");
        }
        #endregion constructor

        #region public members

        /// <summary>
        /// Start an independent ssl-tcp-server in a separate task in the background
        /// </summary>
        /// <returns></returns>
        public Task RunAsync()
        {
            // Keeps an existing task source, so a repeated call while running starts no second
            // thread and returns the same task. Only when the field is null does StartSslTcpServer
            // create a thread and a new source.
            InterlockedHelpers.ExchangeObjectThreadSafe(ref _Tcs, InterlockedHelpers.GetObjectThreadSafe(ref _Tcs) ?? StartSslTcpServer());
            // This task completes when the server thread ends, not when the listener is bound.
            return InterlockedHelpers.GetObjectThreadSafe(ref _Tcs).Task;
        }

        /// <summary>
        /// Stops the SslTcpServer
        /// </summary>
        /// <returns></returns>
        public async Task StopAsync(TimeSpan timeout)
        {
            // stop the server
            TaskCompletionSource myTaskCompletionSource = Interlocked.Exchange(ref _Tcs, null);
            // A stop before any start, or a second stop, finds null after the swap and returns at
            // once without touching the listener.
            if (myTaskCompletionSource == null)
                return;
            
            // Only signals the server thread and stops the listener. The wait below gives the
            // thread time to finish.
            StopSslTcpServer();

            // wait until the server has finished
            await Task.WhenAny(myTaskCompletionSource.Task, Task.Delay(timeout)).ConfigureAwait(false);
        }

        #endregion public members

        #region private methods

        private TaskCompletionSource StartSslTcpServer()
        {
            TaskCompletionSource myTcs = new TaskCompletionSource();
            // Each start renews the flag and the token that an earlier stop cleared and cancelled;
            // a stop that comes before the accept loop begins is then kept.
            _ServerCanRun = true;
            _Cts = new CancellationTokenSource();

            // A dedicated thread is used because RunServer blocks on the accept wait for the whole
            // life of the server. A pool thread would be held for that long.
            var thread = new Thread(() =>
            {
                try
                {
                    RunServer();
                }
                catch (Exception ex)
                {
                    // A failure, for example a certificate that cannot be loaded, ends only the
                    // server thread; the application goes on without the server.
                    _Logger.LogError(ex, "SslTcpServer failed");
                }

                // The task completes after RunServer returns or fails, including an early return
                // when no port was found.
                myTcs.SetResult();
            })
            {
                Name = "SuiteSslTcpServer",
            };
            thread.Start();

            // Logged as soon as the thread starts. The listener may not be bound yet, and it never
            // is if no free port is found.
            _Logger.LogInformation("SslTcpServer started");
            return myTcs;
        }

        private void StopSslTcpServer()
        {
            StopServer();
            _Logger.LogInformation("SslTcpServer stopped");
        }

        /// <summary>
        /// Order matters here. The chain must exist before the root install reads its last element
        /// and before any client's chain is compared with it. The port is published only after the
        /// listener has bound.
        /// </summary>
        private void RunServer()
        {
            // load the server certificate
            var certPath = GetFilePath(_SSL_TCP_SERVER_CERTIFICATE_PATH);
            // The constant key is unscrambled into the PFX password. UserKeySet places the private
            // key in the current user's key store rather than the machine store.
            var certPassword = InformationScrambling.Unscramble(_SSL_CERTIFICATE_KEY);
            _ServerCertificate = X509CertificateLoader.LoadPkcs12FromFile(certPath, certPassword, X509KeyStorageFlags.UserKeySet);

            // build the certificate chain
            _ServerCertChain = BuildServerCertificateChain(_ServerCertificate);

            // Failures are caught inside this call and reported by a message box, and the server
            // goes on starting.
            InstallRootCertificateIfNotAlreadyPresent();

            // start TCP listener on a free port --> publish port via settings
            if (!FindUnusedPortAndStartTcpListener())
            {
                _Logger.LogError("Can't start SSL-TCP-Server!");
                return;
            }

            // Worked stop: StopServer sets the flag to false and cancels the token. The wait below
            // throws, the catch sees the flag is false, closes all clients and breaks.
            // StopTcpListener then runs.
            while (_ServerCanRun)
            {
                try
                {
                    // wait for new connection
                    Task<TcpClient> tcpAcceptTask = _Listener.AcceptTcpClientAsync();
                    // Waiting with the token turns a cancel into an OperationCanceledException. A
                    // faulted accept, for example after the listener stops, surfaces as an
                    // AggregateException. Both land in the catch.
                    try
                    {
                        // will throw an OperationCanceledException if the cancellation token source is cancelled.
                        tcpAcceptTask.Wait(_Cts.Token);
                    }
                    catch (Exception)
                    {
                        // If the wait failed while the server should still run, the loop goes
                        // round and issues a fresh accept instead of giving up.
                        if (!_ServerCanRun)
                        {
                            // the common way to close the tcp listener accept task is to close all tcp clients which again throws an exception
                            CloseAllTcpClients();
                            break;
                        }
                        continue;
                    }

                    // Covers a stop that comes in just as an accept completes, so the loop ends
                    // instead of handing out a new client.
                    if (!_ServerCanRun)
                    {
                        // the common way to close the tcp listener accept task is to close all tcp clients which again throws an exception
                        CloseAllTcpClients();
                        break;
                    }

                    if (tcpAcceptTask.IsCanceled)
                        continue;

                    var client = tcpAcceptTask.Result;
                    // The client is added before its processing starts, so CloseAllTcpClients can
                    // reach it even during the handshake.
                    _TcpClients.Add(client);

                    // Each client runs on its own pool task, so the accept loop returns to
                    // accepting at once and one slow client does not block others.
                    Task.Run(() => ProcessClientAsync(client));
                }
                catch (Exception ex)
                {
                    // Errors from a single accept are logged, and the loop continues while the
                    // flag is still set.
                    _Logger.LogError(ex, "There was an exception in processing tcp client");
                }
            }

            // Reached after the loop breaks. StopServer may already have stopped the listener.
            StopTcpListener();
        }

        private void StopServer()
        {
            // The flag is set before the cancel and the listener stop. The failure those cause in
            // the accept wait then sees false and breaks instead of looping again.
            _ServerCanRun = false;

            try
            {
                _Cts?.Cancel();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Error during token cancellation");
            }

            // Stop the listener and all streams
            try
            {
                // Stopping the listener faults any pending accept, which is a second way to wake
                // the accept wait besides the token.
                _Listener?.Stop();
            }
            catch (Exception exception)
            {
                // Only socket errors are logged. Any other exception from Stop is caught and
                // dropped.
                if (exception is SocketException socketException)
                {
                    _Logger.LogError(socketException, "Socket error");
                }
            }
        }

        /// <summary>
        /// Only SocketException is handled here. Other exceptions reach the catch around RunServer
        /// in StartSslTcpServer and are logged as a server failure.
        /// </summary>
        private void StopTcpListener()
        {
            try
            {
                _Listener.Stop();
            }
            catch (SocketException e)
            {
                _Logger.LogWarning(e, "Exception while stopping TCP listener");
            }
        }

        /// <summary>
        /// Closing a client makes its pending or next read fail. That ends the client's read loop,
        /// and its finally block removes it from the list.
        /// </summary>
        private void CloseAllTcpClients()
        {
            foreach (var client in _TcpClients)
            {
                client?.Close();
            }
        }

        /// <summary>
        /// Takes one snapshot of the ports in range that are held by active TCP connections, TCP
        /// listeners or UDP listeners. A port can appear more than once, which is harmless because
        /// the caller only calls Contains. A port that is taken after the snapshot is caught when
        /// the bind fails.
        /// </summary>
        private static List<int> GetAllUsedPorts()
        {
            List<int> usedPorts = new List<int>();
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();

            TcpConnectionInformation[] tcpConnectionsInformation = ipProperties.GetActiveTcpConnections();
            usedPorts.AddRange(tcpConnectionsInformation
                .Where(connection => connection.LocalEndPoint.Port is >= SSL_TCP_SERVER_PORT_RANGE_MIN_INCLUSIVE and < SSL_TCP_SERVER_PORT_RANGE_MAX_EXCLUSIVE)
                .Select(connection => connection.LocalEndPoint.Port));

            IPEndPoint[] tcpListenerInfo = ipProperties.GetActiveTcpListeners();
            usedPorts.AddRange(tcpListenerInfo
                .Where(endPoint => endPoint.Port is >= SSL_TCP_SERVER_PORT_RANGE_MIN_INCLUSIVE and < SSL_TCP_SERVER_PORT_RANGE_MAX_EXCLUSIVE)
                .Select(endPoint => endPoint.Port));

            IPEndPoint[] udpListenerInfo = ipProperties.GetActiveUdpListeners();
            usedPorts.AddRange(udpListenerInfo
                .Where(endPoint => endPoint.Port is >= SSL_TCP_SERVER_PORT_RANGE_MIN_INCLUSIVE and < SSL_TCP_SERVER_PORT_RANGE_MAX_EXCLUSIVE)
                .Select(endPoint => endPoint.Port));

            usedPorts.Sort();
            return usedPorts;
        }

        /// <summary>
        /// Revocation is checked offline against cached data only. The root CA file goes into the
        /// extra store so the chain can be built to it even when the system stores lack it. The
        /// return value of Build is not used; the chain elements it fills are what
        /// InstallRootCertificateIfNotAlreadyPresent and ValidateCertificateChains read, and both
        /// take the last element as the root.
        /// </summary>
        private X509Chain BuildServerCertificateChain(X509Certificate2 certificate)
        {
            var serverCertChain = new X509Chain();
            serverCertChain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
            serverCertChain.ChainPolicy.ExtraStore.Add(X509CertificateLoader.LoadCertificateFromFile(GetFilePath(_SSL_TCP_SERVER_ROOT_CA_PATH)));
            serverCertChain.Build(certificate);
            return serverCertChain;
        }

        /// <summary>
        /// Resolves against the executable's folder, not the working directory. For example, the
        /// directory "C:\App" with "Resources\x.pfx" gives "C:\App\Resources\x.pfx".
        /// </summary>
        private string GetFilePath(string fileSubPath)
        {
            return Path.Combine(Path.GetDirectoryName(_AppService.PathToExecutable)!, fileSubPath);
        }

        [ExcludeFromCodeCoverage(Justification = "Debugging purposes")]
        [Conditional("DEBUG")]
        private void LogSslStreamSecurity(SslStream sslStream)
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Debugging purposes")]
        [Conditional("DEBUG")]
        private void DisplaySecurityLevel(SslStream stream)
        {
            // Check to see what cipher suite was negotiated
            _Logger.LogDebug("Cipher suite: {cipherSuite}", stream.NegotiatedCipherSuite);
            _Logger.LogDebug("Protocol: {sslProtocol}", stream.SslProtocol);
        }

        [ExcludeFromCodeCoverage(Justification = "Debugging purposes")]
        [Conditional("DEBUG")]
        private void DisplaySecurityServices(SslStream stream)
        {
            // Check to see if this side of the connection is mutually authenticated.
            // This will always be true for servers.
            var isAuthenticated = stream.IsAuthenticated;
            var isServer = stream.IsServer;

            _Logger.LogDebug("Is authenticated: {isAuthenticated} as server? {isServer}", isAuthenticated, isServer);

            _Logger.LogDebug("IsSigned: {isSigned}", stream.IsSigned);

            // Check to see if the connection is encrypted.
            _Logger.LogDebug("Is Encrypted: {isEncrypted}", stream.IsEncrypted);
        }

        [ExcludeFromCodeCoverage(Justification = "Debugging purposes")]
        [Conditional("DEBUG")]
        private void DisplayCertificateInformation(SslStream stream)
        {
            _Logger.LogInformation("Certificate revocation list checked: {checkCertRevocationStatus}", stream.CheckCertRevocationStatus);

            var localCertificate = stream.LocalCertificate;
            if (localCertificate != null)
            {
                _Logger.LogInformation("Local cert was issued to {subject} and is valid from {effectiveDate} until {expirationDate}",
                    localCertificate.Subject, localCertificate.GetEffectiveDateString(), localCertificate.GetExpirationDateString());
            }
            else
            {
                _Logger.LogWarning("Local certificate is null");
            }

            var remoteCertificate = stream.RemoteCertificate;
            if (remoteCertificate != null)
            {
                _Logger.LogDebug("Remote cert was issued to {subject} and is valid from {effectiveDate} until {expirationDate}",
                    remoteCertificate.Subject, remoteCertificate.GetEffectiveDateString(), remoteCertificate.GetExpirationDateString());
            }
            else
            {
                _Logger.LogDebug("Remote certificate is null");
            }
        }

        [ExcludeFromCodeCoverage(Justification = "Debugging purposes")]
        [Conditional("DEBUG")]
        private void DisplayStreamProperties(SslStream stream)
        {
            _Logger.LogDebug("Can read: {canRead}, write {canWrite}", stream.CanRead, stream.CanWrite);

            _Logger.LogDebug("Can timeout: {canTimeout}", stream.CanTimeout);
        }

        /// <summary>
        /// Called once per new connection, so every connection restores information logging for all
        /// clients.
        /// </summary>
        private static void ResetPrintedTcpLogs()
        {
            _PrintedTcpLogs = 0;
        }

        private static void IncrementPrintedTcpLogs()
        {
            _PrintedTcpLogs++;
        }

        /// <summary>
        /// Runs synchronously on the pool task from RunServer, despite its name. It owns the client
        /// and its stream until the finally block.
        /// </summary>
        private void ProcessClientAsync(TcpClient client)
        {
            var networkStream = client.GetStream();
            // With leaveInnerStreamOpen false, closing the SSL stream also closes the network
            // stream. ValidateClientCertificate decides whether the client's certificate is
            // accepted during the handshake.
            SslStream sslStream = new(networkStream, false, ValidateClientCertificate);
            // The handshake requires a client certificate and skips revocation checks. If the
            // validation callback returns false, AuthenticateAsServer throws, and the outer catch
            // logs the error and closes the connection before any message is read.
            try
            {
                // server authentication first
                sslStream.AuthenticateAsServer(_ServerCertificate,
                    clientCertificateRequired: true,
                    checkCertificateRevocation: false);

                LogSslStreamSecurity(sslStream);

                _Logger.LogDebug("Waiting for client request...");

                var clientRunning = true;

                ResetPrintedTcpLogs();
                // Read a message from the client.   
                do
                {
                    // Starts as an empty list, so a failed read processes nothing but still falls
                    // through to the connection check below.
                    List<string> messages = new();
                    try
                    {
                        // One read can hold several requests. For example, "GetUserData<EOF>
                        // GetClientInfo<EOF>" becomes "GetUserData" and "GetClientInfo"; trimming
                        // drops the space, and empty pieces are removed.
                        messages = sslStream.ReadToString().Split(END_OF_FILE_TAG, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
                    }
                    catch (Exception e)
                    {
                        _Logger.LogError(e, "There was an exception reading from client stream");
                    }

                    foreach (var message in messages)
                    {
                        if (!(message.Length > 0))
                            continue;
                        
                        // With the counter at 9, the message is logged and the counter becomes 10,
                        // which triggers the stop notice. With the counter at 10, nothing more is
                        // logged until a new connection resets it.
                        if (_PrintedTcpLogs < _TCP_LOG_THRESHOLD_VALUE)
                        {
                            _Logger.LogInformation("Received: {messageData}", message);
                            IncrementPrintedTcpLogs();
                            if (_PrintedTcpLogs == _TCP_LOG_THRESHOLD_VALUE)
                            {
                                _Logger.LogInformation("Info: stopping tcp logs now (10 logs) to avoid log-spamming");
                            }
                        }

                        // Messages are dispatched in arrival order. Synchronous handlers write
                        // their reply before the next message is handled. Handlers started with a
                        // discard keep running in the background and may answer later.
                        ProcessMessage(sslStream, message);
                    }

                    // it is only possible to know if a TCP client is still connected if a read or write attempt fails
                    if (!client.Connected)
                    {
                        // Connected reflects only the last socket operation, so it turns false
                        // only after a read or write has failed.
                        clientRunning = false;
                    }
                    else
                    {
                        // calling client.Client.Poll(0, SelectMode.SelectRead) and let it return true does not necessarily mean that the client is disconnected
                        // it can occur also when there are just no data send or the stream has been ended. So follow-up is needed
                        if (client.Client.Poll(0, SelectMode.SelectRead))
                        {
                            // A zero-timeout poll returns true at once when data is waiting or
                            // when the peer has closed. Peeking one byte tells the two apart and
                            // leaves any data for the next read.
                            var buff = new byte[1];
                            // A peek that returns 0 bytes means an orderly close by the peer. A
                            // pending byte keeps the loop running.
                            if (client.Client.Receive(buff, SocketFlags.Peek) == 0)
                            {
                                clientRunning = false;
                            }
                        }
                    }
                } while (clientRunning && _ServerCanRun);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "There was an exception connecting to client --> closing connection");
            }
            finally
            {
                // Runs after a failed handshake too, so every accepted client is closed and
                // removed from the list.
                sslStream.Close();
                client.Close();
                _TcpClients.Remove(client);
            }
        }

        /// <summary>
        /// Adds the root to the current user's Personal store (StoreName.My), not the Root store.
        /// It looks the certificate up by thumbprint and adds it only when no match exists, so
        /// repeated starts add nothing new.
        /// </summary>
        private void InstallRootCertificateIfNotAlreadyPresent()
        {
            try
            {
                var x509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                x509Store.Open(OpenFlags.ReadWrite);

                var rootCertElements = _ServerCertChain.ChainElements;
                // Takes the last chain element as the root, as built in
                // BuildServerCertificateChain.
                var rootCert = rootCertElements[rootCertElements.Count - 1].Certificate;

                if (x509Store.Certificates.Find(X509FindType.FindByThumbprint, rootCert.Thumbprint ?? "", false).Count <= 0)
                {
                    x509Store.Add(rootCert);
                }
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Could not install or access the root certificate");

                // The error box is raised through the main thread service with Send priority. Its
                // localized texts come from keys that ask for a restart as administrator and
                // report the failed install. The server start continues afterwards.
                _MainThreadService.CheckAccessAndInvoke(() => _SuiteDialogService.ShowUIMessageBox(ResourcesLocalization.Localize(LocalizationKey.PleaseRestartTheApplicationAsAdministrator, CultureInfo.CurrentUICulture),
                    ResourcesLocalization.Localize(LocalizationKey.InstallRootCertificateFailed, CultureInfo.CurrentUICulture), EUIMessageBoxButton.OK,
                    EUIMessageBoxIcon.ERROR), MainThreadPriority.Send);
            }
        }

        /// <summary>
        /// Picks the first port that is both missing from the snapshot and actually bindable, and
        /// stores it in the settings service's TcpPort.
        /// </summary>
        private bool FindUnusedPortAndStartTcpListener()
        {
            var usedPorts = GetAllUsedPorts();
            // Example: if the snapshot holds 9520 and 9521, the loop tries 9522 first. If binding
            // 9522 throws, it moves on to 9523.
            for (var port = SSL_TCP_SERVER_PORT_RANGE_MIN_INCLUSIVE;
                port < SSL_TCP_SERVER_PORT_RANGE_MAX_EXCLUSIVE;
                port++)
            {
                if (!usedPorts.Contains(port) && StartTcpListener(port))
                {
                    // Published only after a successful bind, so the stored port is one this
                    // process is listening on.
                    _SettingsService.TcpPort = port;
                    return true;
                }
            }

            _Logger.LogWarning("Couldn't find any unused port between {minInclusive} and {maxExclusive}",
                SSL_TCP_SERVER_PORT_RANGE_MIN_INCLUSIVE, SSL_TCP_SERVER_PORT_RANGE_MAX_EXCLUSIVE);
            return false;
        }

        private bool StartTcpListener(int port)
        {
            try
            {
                // Bound to the IPv4 loopback address, so only processes on the same machine can
                // connect.
                _Listener = new TcpListener(IPAddress.Loopback, port);
                _Listener.Start();
                _Logger.LogInformation("SslTcpServerService started and accept tcp clients ...");
                return true;
            }
            catch (Exception e)
            {
                _Logger.LogWarning(e, "There was an exception opening port {port} - will try another one ...", port);
            }

            return false;
        }

        /// <summary>
        /// Legacy forms are tried first, against the whole message or its prefix. Only then are V2
        /// forms compared with the parsed command part. An unmatched message gets a failure reply.
        /// </summary>
        private void ProcessMessage(SslStream sslStream, string messageData)
        {
            // Parsed once up front. Only the tech guide branch and the V2 branches use the result.
            var messageToCheck = ExtractMessage(messageData);

            if (messageData.Equals(MESSAGE_GET_AUTH_USER, StringComparison.OrdinalIgnoreCase))
            {
                GetAuthenticatedUser(sslStream);
            }
            else if (messageData.Equals(MESSAGE_GET_ACCESS_TOKEN, StringComparison.OrdinalIgnoreCase))
            {
                GetAccessToken(sslStream);
            }
            else if (messageData.StartsWith(MESSAGE_GET_TICKET_ID, StringComparison.OrdinalIgnoreCase))
            {
                // Example: "GetTicketId:42" splits into "GetTicketId" and "42", and the handler is
                // called with "42".
                String[] timeStampSplitted = messageData.Split(':');
                // Without a colon, only the terminator is written, which is an empty frame.
                if (timeStampSplitted.Length > 1)
                    GetTicketId(sslStream, timeStampSplitted[1]);
                else
                    sslStream.Write(Encoding.UTF8.GetBytes(END_OF_FILE_TAG));
            }
            else if (messageData.Equals(MESSAGE_GET_USER_DATA, StringComparison.OrdinalIgnoreCase))
            {
                GetUserData(sslStream);
            }
            else if (messageData.Equals(MESSAGE_GET_ENHANCED_USER_DATA, StringComparison.OrdinalIgnoreCase))
            {
                GetEnhancedUserData(sslStream);
            }
            else if (messageData.Equals(MESSAGE_GET_CLIENT_INFO, StringComparison.OrdinalIgnoreCase))
            {
                GetClientInfo(sslStream);
            }
            else if (messageData.Equals(MESSAGE_AUTHENTICATE_USER, StringComparison.OrdinalIgnoreCase))
            {
                // This legacy command writes no reply. It shows the login view only when no user
                // is signed in, and it does not await the navigation.
                if (_LoginService.User == null)
                {
                    _AppService.BringToFront();
                    _RegionNavigationService.ActivateAsync(RegionConstants.LOGIN_PATH);
                }
            }
            else if (messageData.Equals(MESSAGE_LOGOUT_USER, StringComparison.OrdinalIgnoreCase))
            {
                // Writes no reply. It shows the login view only while a user is signed in.
                if (_LoginService.User != null)
                {
                    _RegionNavigationService.ActivateAsync(RegionConstants.LOGIN_PATH);
                }
            }
            else if (messageData.Equals(MESSAGE_OPEN_TRAINING_PAGE, StringComparison.OrdinalIgnoreCase))
            {
                // With no internet connection, the bundled training page is opened instead of the
                // configured URL. Neither path writes a reply.
                if (_NetworkStateService.InternetConnectionState != NetworkState.Connected)
                {
                    var offlinePagePath = Path.Combine(_EnvironmentService.AppBaseDirectory, "Resources", "FallbackPages", "training.html");
                    if (!_FileService.Exists(offlinePagePath))
                    {
                        _Logger.LogWarning("Training offline page not found at {path}", offlinePagePath);
                        return;
                    }
                    if (!_DefaultApplicationLauncherService.OpenOfflineHtmlPage(offlinePagePath))
                    {
                        _Logger.LogWarning("Opening offline training page failed for {path}", offlinePagePath);
                        return;
                    }
                }
                else
                {
                    // A missing configuration is treated like an empty URL, and only a warning is
                    // logged.
                    var trainingUrl = _SettingsService.AzureAdConfig?.TrainingUrl;
                    if (string.IsNullOrWhiteSpace(trainingUrl))
                    {
                        _Logger.LogWarning("Training url is empty");
                        return;
                    }

                    if (_DefaultApplicationLauncherService.OpenUrlInDefaultBrowser(trainingUrl) is false)
                    {
                        _Logger.LogWarning("Opening default browser failed for training url {url}", trainingUrl);
                        return;
                    }
                }
            }
            else if (messageData.Equals(MESSAGE_GET_CQD_SETTINGS, StringComparison.OrdinalIgnoreCase))
            {
                // The returned task is not awaited, so the reply is written once the connections
                // have loaded.
                GetCqdSettings(sslStream);
            }
            else if (messageData.StartsWith(MESSAGE_OPEN_TECH_GUIDE, StringComparison.OrdinalIgnoreCase))
            {
                // The parameter is everything after the first colon, so "OpenTechGuide:a:b"
                // navigates with "a:b". No reply is written.
                _ = NavigateToTechGuide(messageToCheck.parameter);
            }
            else if (messageToCheck.command.Equals(MESSAGE_GET_API_VERSION, StringComparison.OrdinalIgnoreCase))
            {
                // From here on, only the command part is compared, after all legacy forms have
                // been tried.
                GetApiVersion(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_GET_SUITE_DATA_V2, StringComparison.OrdinalIgnoreCase))
            {
                GetSuiteDataV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_GET_SUITE_CONFIGURATION_V2, StringComparison.OrdinalIgnoreCase))
            {
                GetSuiteConfigurationV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_GET_USER_DATA_V2, StringComparison.OrdinalIgnoreCase))
            {
                GetUserDataV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_LOGIN_USER_V2, StringComparison.OrdinalIgnoreCase))
            {
                // Started without waiting. The read loop goes on, and the reply is written when
                // the login finishes, possibly after replies to later messages.
                _ = LoginUserV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_LOGOUT_USER_V2, StringComparison.OrdinalIgnoreCase))
            {
                _ = LogOutUserV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_GET_CQD_SETTINGS_V2, StringComparison.OrdinalIgnoreCase))
            {
                _ = GetCqdSettingsV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_LOGIN_CQD_SERVER_V2, StringComparison.OrdinalIgnoreCase))
            {
                // The parameter is the connection id. It is empty when the message has no colon.
                _ = LoginToCqdServerV2(sslStream, messageToCheck.parameter);
            }
            else if (messageToCheck.command.Equals(MESSAGE_LOGOUT_CQD_SERVER_V2, StringComparison.OrdinalIgnoreCase))
            {
                _ = LogoutFromCqdServerV2(sslStream, messageToCheck.parameter);
            }
            else if (messageToCheck.command.Equals(MESSAGE_NAVIGATE_TO_CQD_SETTING_V2, StringComparison.OrdinalIgnoreCase))
            {
                _ = NavigateToCqdSettingsV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_NAVIGATE_TO_ANALYSIS_AND_IMPROVEMENTS_V2, StringComparison.OrdinalIgnoreCase))
            {
                NavigateToAnalysisAndImprovementsV2(sslStream);
            }
            else if (messageToCheck.command.Equals(MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, StringComparison.OrdinalIgnoreCase))
            {
                NavigateToTrainingV2(sslStream, messageToCheck.parameter);
            }
            else if (messageToCheck.command.Equals(MESSAGE_NAVIGATE_TO_TECH_GUIDE_PAGE_V2, StringComparison.OrdinalIgnoreCase))
            {
                _ = NavigateToTechGuideV2(sslStream, messageToCheck.parameter);
            }
            else if (messageToCheck.command.Equals(MESSAGE_TELEMETRY_SETTING_V2, StringComparison.OrdinalIgnoreCase))
            {
                // The parameter is a Unix timestamp in milliseconds, checked inside the handler.
                GetTelemetrySettingsV2(sslStream, messageToCheck.parameter);
            }
            else if (messageToCheck.command.Equals(MESSAGE_DISPLAY_ANALYSIS_AND_IMPROVEMENTS_V2, StringComparison.OrdinalIgnoreCase))
            {
                DisplayAnalysisAndImprovementsV2(sslStream);
            }
            else
            {
                _Logger.LogWarning("Unknown request {messageData}", messageData);
                // messageType echoes the parsed command. It is empty when the message could not be
                // parsed at all.
                JObject returnJson = CreateResultStructure(false, messageToCheck.command, $"Unknown request {messageData}");
                WriteResponse(sslStream, returnJson);
            }
        }

        /// <summary>
        /// Reports whether telemetry collection is on, under the key "available". It navigates
        /// nowhere and changes no settings.
        /// </summary>
        private void DisplayAnalysisAndImprovementsV2(SslStream sslStream)
        {
            try
            {
                JObject json = CreateResultStructure(true, MESSAGE_DISPLAY_ANALYSIS_AND_IMPROVEMENTS_V2);
                json.Add(RESPONSE_DATA_ANALYSIS_AND_IMPROVEMENTS_AVAILABLE, _SettingsService.CollectTelemetryData);
                WriteResponse(sslStream, json);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to display analysis and improvements");
                JObject json = CreateResultStructure(false, MESSAGE_DISPLAY_ANALYSIS_AND_IMPROVEMENTS_V2, errorDescription: e.Message);
                WriteResponse(sslStream, json);
            }
        }

        private void GetApiVersion(SslStream sslStream)
        {
            try
            {
                // Both bounds are fixed constants, so the reply is the same on every call.
                JObject json = CreateResultStructure(true, MESSAGE_GET_API_VERSION);
                json.Add(RESPONSE_DATA_MIN_API_VERSION, _MIN_API_VERSION);
                json.Add(RESPONSE_DATA_MAX_API_VERSION, _MAX_API_VERSION);

                WriteResponse(sslStream, json);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to get api version");
                JObject json = CreateResultStructure(false, MESSAGE_GET_API_VERSION, errorDescription: e.Message);
                WriteResponse(sslStream, json);
            }
        }

        /// <summary>
        /// Returns the application's name, version and executable path from the application
        /// service.
        /// </summary>
        private void GetSuiteDataV2(SslStream sslStream)
        {
            try
            {
                JObject json = CreateResultStructure(true, MESSAGE_GET_SUITE_DATA_V2);
                json.Add(RESPONSE_DATA_NAME, _AppService.Name);
                json.Add(RESPONSE_DATA_VERSION, _AppService.Version);
                json.Add(RESPONSE_DATA_PATH, _AppService.PathToExecutable);

                WriteResponse(sslStream, json);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to get suite data");
                JObject json = CreateResultStructure(false, MESSAGE_GET_SUITE_DATA_V2, errorDescription: e.Message);
                WriteResponse(sslStream, json);
            }
        }

        private void GetSuiteConfigurationV2(SslStream sslStream)
        {
            try
            {
                JObject result;
                // Without a loaded configuration, the reply is a failure carrying a fixed
                // description.
                if (_SettingsService.AzureAdConfig == null)
                {
                    result = CreateResultStructure(false, MESSAGE_GET_SUITE_CONFIGURATION_V2, "Could not read suite configuration from server.");
                }
                else
                {
                    // The store URL depends on the signed-in user's country. A null country is
                    // passed when no one is signed in.
                    var content = new SuiteConfig { SoftwareStoreApiUrl = _SettingsService.AzureAdConfig.GetSoftwareStoreApiUrl(_LoginService.User?.Country) };
                    result = CreateResultStructure(true, MESSAGE_GET_SUITE_CONFIGURATION_V2);
                    JObject jsonContent = JObject.FromObject(content);
                    result.Add(RESPONSE_SUITE_CONFIGURATION, jsonContent);
                }

                // Written directly with the same framing as WriteResponse.
                sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to get suite data");
                JObject result = CreateResultStructure(false, MESSAGE_GET_SUITE_CONFIGURATION_V2, errorDescription: e.Message);
                sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
            }
        }

        private void GetUserDataV2(SslStream sslStream)
        {
            try
            {
                var user = _LoginService.User;
                var tokenInfo = _LoginService.GetLoginData();
                // Both a user and login data are required. A token without a user counts as logged
                // out.
                if (user != null && tokenInfo != null)
                {
                    var json = CreateResultStructure(true, MESSAGE_GET_USER_DATA_V2);
                    ExtractUserData(user, json);
                    json.Add(RESPONSE_DATA_USER_LOGGED_IN, true);
                    json.Add(RESPONSE_DATA_ACCESS_TOKEN, tokenInfo.AccessToken);
                    json.Add(RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2, tokenInfo.RefreshTokenExpiration.ToUnixTimeSeconds());

                    WriteResponse(sslStream, json);
                }
                else
                {
                    // A logged-out state is still a success. loggedIn is false, accessToken is
                    // null and the expiry is 0.
                    var json = CreateResultStructure(true, MESSAGE_GET_USER_DATA_V2);
                    json.Add(RESPONSE_DATA_USER_LOGGED_IN, false);
                    json.Add(RESPONSE_DATA_ACCESS_TOKEN, null);
                    json.Add(RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2, 0);

                    WriteResponse(sslStream, json);
                }
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to retrieve user data");

                var json = CreateResultStructure(false, MESSAGE_GET_USER_DATA_V2, errorDescription: e.Message);
                // This handler uses the fixed error code 1 for any exception.
                json.Add(RESPONSE_DATA_ERROR_CODE, 1);

                // Skips the error reply when the stream can no longer be written, for example
                // after the client has gone.
                if (sslStream.CanWrite)
                {
                    WriteResponse(sslStream, json);
                }
            }
        }

        private async Task LoginUserV2(SslStream sslStream)
        {
            // Without login data, the login is interactive and this call only answers after it
            // ends. With login data, the reply is sent at once.
            if (_LoginService.GetLoginData() == null)
            {
                _AppService.BringToFront();
                await _RegionNavigationService.ActivateAsync(RegionConstants.LOGIN_PATH);
                await _LoginService.GetLoginStateAsync(); //The login process starts in the login view model and the following process has to wait for its end.
                try
                {
                    JObject result;
                    // A missing user after the login state has settled is reported as a
                    // cancellation with code 1.
                    if (_LoginService.User == null)
                    {
                        result = CreateResultStructure(false, MESSAGE_LOGIN_USER_V2, "The user cancelled the login attempt.");
                        result.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_LOGIN_CANCELLED);
                    }
                    else
                    {
                        result = CreateResultStructureWithLoginInfo();
                    }
                    if (sslStream.CanWrite)
                    {
                        WriteResponse(sslStream, result);
                    }
                }
                catch (Exception e)
                {
                    _Logger.LogError(e, "Failed to process Login");

                    var json = CreateResultStructure(false, MESSAGE_LOGIN_USER_V2, errorDescription: e.Message);
                    json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_LOGIN_FAILED);

                    if (sslStream.CanWrite)
                    {
                        WriteResponse(sslStream, json);
                    }
                }
            }
            else
            {
                // Already signed in, so the current token and expiry are returned without any UI.
                JObject result = CreateResultStructureWithLoginInfo();
                WriteResponse(sslStream, result);
            }
        }

        private async Task LogOutUserV2(SslStream sslStream)
        {
            try
            {
                // ConfigureAwait(false) resumes on a pool thread, and the reply is written from
                // there.
                await _LoginService.LogoutAsync().ConfigureAwait(false);
                JObject result = CreateResultStructure(true, MESSAGE_LOGOUT_USER_V2);
                WriteResponse(sslStream, result);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to logout user somehow");

                JObject result = CreateResultStructure(false, MESSAGE_LOGOUT_USER_V2, errorDescription: e.Message);
                WriteResponse(sslStream, result);
            }
        }

        private async Task GetCqdSettingsV2(SslStream sslStream)
        {
            try
            {
                // first gather all information (only from format-, but not access-view for connections)
                JArray cqdServers = new JArray();
                // Takes a snapshot of the connections as a list before decrypting each one.
                foreach (var item in (await _ConnectedQualityService.GetConnectionsAsync()).ToList())
                {
                    try
                    {
                        // since some types of login data can be rejected depending on the registered usage type we just ignore this server corrupted connection
                        var serverLoginData = _DataEncryptionService.DecryptLoginData(item.EncryptedLoginData);
                        // A null decryption result gives a null token and an expiry of 0 for that
                        // server.
                        cqdServers.Add(new JObject
                        {
                            { RESPONSE_DATA_CQD_SETTINGS_ID, item.Id },
                            { RESPONSE_DATA_CQD_SETTINGS_DISPLAY_NAME, item.DisplayName },
                            { RESPONSE_DATA_CQD_SETTINGS_URL, item.Url },
                            { RESPONSE_DATA_ACCESS_TOKEN, serverLoginData?.AccessToken },
                            { RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2, serverLoginData?.RefreshTokenExpiration.ToUnixTimeSeconds() ?? 0 },
                        });
                    }
                    catch (Exception e)
                    {
                        // A failing entry is left out and the rest are still sent. For example,
                        // with three connections where the second cannot be decrypted, the array
                        // holds two entries.
                        _Logger.LogError(e, "connection error");
                    }
                }

                var result = CreateResultStructure(true, MESSAGE_GET_CQD_SETTINGS_V2);
                result.Add(RESPONSE_DATA_CQD_SETTINGS_SERVERS_V2, cqdServers);

                //message result
                WriteResponse(sslStream, result);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to get cqd settings somehow");
                JObject result = CreateResultStructure(false, MESSAGE_GET_CQD_SETTINGS_V2, errorDescription: e.Message);
                WriteResponse(sslStream, result);
            }
        }

        private async Task LoginToCqdServerV2(SslStream sslStream, string connectionId)
        {
            // A missing id gets error code 3 without touching the UI or the service.
            if (!string.IsNullOrEmpty(connectionId))
            {
                try
                {
                    // A malformed GUID fails without an errorCode field, unlike the other failures
                    // of this command.
                    if (!Guid.TryParse(connectionId, CultureInfo.InvariantCulture, out var id))
                    {
                        _Logger.LogError("The passed id {id} is not a valid GUID", connectionId);
                        var guidJson = CreateResultStructure(false, MESSAGE_LOGIN_CQD_SERVER_V2, "The passed id is not a valid GUID.");
                        guidJson.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                        WriteResponse(sslStream, guidJson);
                        return;
                    }

                    // The window and the connected quality view are shown before authentication
                    // starts, since the request may need user interaction.
                    _AppService.BringToFront();
                    await _RegionNavigationService.ActivateAsync(RegionConstants.CONNECTED_QUALITY_PATH);
                    var result = await _ConnectedQualityService.RequestAuthenticateConnectionAsync(id);
                    String errorDescription = null;
                    var errorCode = 0;

                    // Only three results are mapped. Any other result leaves code 0 and no
                    // description, and these only appear in the reply when ConnectionData is null.
                    switch (result.RequestResult)
                    {
                        case ConnectedQualityRequestResult.ConnectionIdDoesNotExist:
                            errorDescription = "Cannot authenticate. No connection found with the passed id.";
                            errorCode = _ERROR_CODE_CQD_LOGIN_CONNECTION_ID_NOT_EXISTING;
                            break;
                        case ConnectedQualityRequestResult.RequestAlreadyRunning:
                            errorDescription = "An authentication request is already being processed. Wait for it to finish and try again later.";
                            errorCode = _ERROR_CODE_CQD_LOGIN_REQUEST_ALREADY_RUNNING;
                            break;
                        case ConnectedQualityRequestResult.ConnectionUrlNotReachable:
                            errorDescription = "Cannot authenticate. The URL of the connection is not reachable.";
                            errorCode = _ERROR_CODE_CQD_LOGIN_CONNECTION_URL_NOT_REACHABLE;
                            break;
                    }

                    JObject json;
                    // No connection data means failure. The code from the switch is added even
                    // when it is 0.
                    if (null == result.ConnectionData)
                    {
                        json = CreateResultStructure(false, MESSAGE_LOGIN_CQD_SERVER_V2, errorDescription);
                        json.Add(RESPONSE_DATA_ERROR_CODE, errorCode);
                        json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                    }
                    else
                    {
                        var loginData = _DataEncryptionService.DecryptLoginData(result.ConnectionData.EncryptedLoginData);
                        // Connection data whose decrypted token is null is reported as a user
                        // cancellation with code 4.
                        if (loginData?.AccessToken != null)
                        {
                            json = CreateResultStructure(true, MESSAGE_LOGIN_CQD_SERVER_V2);
                            json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                            json.Add(RESPONSE_DATA_ACCESS_TOKEN, loginData.AccessToken);
                            json.Add(RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2, loginData.RefreshTokenExpiration.ToUnixTimeSeconds());
                        }
                        else
                        {
                            json = CreateResultStructure(false, MESSAGE_LOGIN_CQD_SERVER_V2, "User canceled login.");
                            json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_CQD_LOGIN_CANCELLED);
                            json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                        }
                    }

                    WriteResponse(sslStream, json);
                }
                catch (Exception e)
                {
                    _Logger.LogError(e, "Failed to process CQD Login with parameter {connectionId}", connectionId);

                    var json = CreateResultStructure(false, MESSAGE_LOGIN_CQD_SERVER_V2, e.Message);
                    json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_CQD_LOGIN_FAILED);
                    json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                    WriteResponse(sslStream, json);
                    // The failure reply is written first, then the exception is rethrown. Because
                    // the caller discards this task, the exception ends up in the faulted task.
                    throw;
                }
            }
            else
            {
                var json = CreateResultStructure(false, MESSAGE_LOGIN_CQD_SERVER_V2, "Missing connection id in command.");
                json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_CQD_LOGIN_CONNECTION_ID_MISSING);
                json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                WriteResponse(sslStream, json);
            }
        }

        private async Task LogoutFromCqdServerV2(SslStream sslStream, string connectionId)
        {
            if (!string.IsNullOrEmpty(connectionId))
            {
                if (!Guid.TryParse(connectionId, CultureInfo.InvariantCulture, out var id))
                {
                    _Logger.LogError("The passed id {id} is not a valid GUID", connectionId);
                    var guidJson = CreateResultStructure(false, MESSAGE_LOGOUT_CQD_SERVER_V2, "The passed id is not a valid GUID.");
                    // Uses code 1, the same code as an id with no connection.
                    guidJson.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_CQD_LOGOUT_NO_VALID_GUID);
                    guidJson.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                    WriteResponse(sslStream, guidJson);
                    return;
                }

                // The logout itself runs outside the try below. Only building and writing the
                // reply are guarded.
                var logoutResult = await _ConnectedQualityService.LogoutAsync(id);

                String errorDescription = null;
                var errorCode = 0;
                if (logoutResult == ConnectedQualityRequestResult.ConnectionIdDoesNotExist)
                {
                    errorDescription = "Cannot log out. No connection found with the passed id.";
                    errorCode = _ERROR_CODE_CQD_LOGOUT_NO_VALID_GUID;
                }

                try
                {
                    // Success is reported exactly when no error description was set. For example,
                    // ConnectionIdDoesNotExist gives success false and code 1, and any other
                    // result gives success true with no code.
                    var json = CreateResultStructure(null == errorDescription, MESSAGE_LOGOUT_CQD_SERVER_V2, errorDescription);
                    if (errorCode > 0)
                    {
                        json.Add(RESPONSE_DATA_ERROR_CODE, errorCode);
                    }
                    json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                    WriteResponse(sslStream, json);
                }
                catch (Exception e)
                {
                    _Logger.LogError(e, "Failed to process CQD Logout with parameter {connectionId}", connectionId);

                    var json = CreateResultStructure(false, MESSAGE_LOGOUT_CQD_SERVER_V2, e.Message);
                    json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_CQD_LOGOUT_FAILED);
                    json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                    WriteResponse(sslStream, json);
                }
            }
            else
            {
                var json = CreateResultStructure(false, MESSAGE_LOGOUT_CQD_SERVER_V2, "Missing connection id in command.");
                json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_CQD_LOGOUT_CONNECTION_ID_MISSING);
                json.Add(RESPONSE_DATA_CQD_SETTINGS_ID, connectionId);
                WriteResponse(sslStream, json);
            }
        }

        private async Task NavigateToCqdSettingsV2(SslStream sslStream)
        {
            try
            {
                // Shows the window and waits for the connected quality view before confirming.
                _AppService.BringToFront();
                await _RegionNavigationService.ActivateAsync(RegionConstants.CONNECTED_QUALITY_PATH);

                var result = CreateResultStructure(true, MESSAGE_NAVIGATE_TO_CQD_SETTING_V2);
                sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to navigate to cqd settings somehow. ");

                var result = CreateResultStructure(false, MESSAGE_NAVIGATE_TO_CQD_SETTING_V2, errorDescription: e.Message);
                sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
            }
        }

        private void NavigateToAnalysisAndImprovementsV2(SslStream sslStream)
        {
            try
            {
                _AppService.BringToFront();

                // ShowDialog blocks until the user closes the box, so the reply is written only
                // after that.
                if (_SettingsService.CollectTelemetryData is false)
                {
                    _Logger.LogInformation("Telemetry data collection is disabled.");
                    var messageBox = _SuiteDialogService.CreateUIMessageBox();
                    messageBox.Icon = EUIMessageBoxIcon.INFORMATION;
                    messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.TelemetryNotActivated);
                    messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.TelemetryNotActivatedMessage);
                    messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK));
                    messageBox.ShowDialog();
                }
                else
                {
                    // Navigation is not awaited, so success is reported before the page has
                    // finished loading.
                    _ = _RegionNavigationService.ActivateAsync(RegionConstants.PRIVACY_POLICY_PATH);
                }
                // Both branches report success; only exceptions produce a failure reply.
                var result = CreateResultStructure(true, MESSAGE_NAVIGATE_TO_ANALYSIS_AND_IMPROVEMENTS_V2);
                WriteResponse(sslStream, result);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to navigate to analysis and improvements somehow");

                var result = CreateResultStructure(false, MESSAGE_NAVIGATE_TO_ANALYSIS_AND_IMPROVEMENTS_V2, errorDescription: e.Message);
                WriteResponse(sslStream, result);
            }
        }

        /// <summary>
        /// Legacy variant with no reply. A non-empty URL is handed to the tech guide first, then
        /// the tech guide view is shown.
        /// </summary>
        private async Task NavigateToTechGuide(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    _TechGuideSiteService.NavigateTo(url);
                }

                _AppService.BringToFront();
                await _RegionNavigationService.ActivateAsync(RegionConstants.TECHGUIDE_PATH);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to navigate to tech guide somehow. Url was {parameter}", url);
            }
        }

        private async Task NavigateToTechGuideV2(SslStream sslStream, string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    _TechGuideSiteService.NavigateTo(url);
                }

                _AppService.BringToFront();
                await _RegionNavigationService.ActivateAsync(RegionConstants.TECHGUIDE_PATH);

                // Reports the tech guide's last requested URL rather than the passed one. The two
                // differ when the parameter was empty.
                var result = CreateResultStructure(true, MESSAGE_NAVIGATE_TO_TECH_GUIDE_PAGE_V2, url: _TechGuideSiteService.LastRequestedUrl);
                sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to navigate to tech guide somehow");

                // On failure, the passed URL is echoed instead.
                var result = CreateResultStructure(false, MESSAGE_NAVIGATE_TO_TECH_GUIDE_PAGE_V2, errorDescription: e.Message, url: url);
                sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
            }
        }

        private void NavigateToTrainingV2(SslStream sslStream, string url)
        {
            try
            {
                // Offline, the bundled training page is used and the parameter is ignored. The
                // reply carries the local file path as url.
                if (_NetworkStateService.InternetConnectionState != NetworkState.Connected)
                {
                    var offlinePagePath = Path.Combine(_EnvironmentService.AppBaseDirectory, "Resources", "FallbackPages", "training.html");
                    if (!_FileService.Exists(offlinePagePath))
                    {
                        var offlineResult = CreateResultStructure(false, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, "Offline page not found.", url);
                        sslStream.Write(Encoding.UTF8.GetBytes(offlineResult + END_OF_FILE_TAG));
                        return;
                    }

                    var offlineOpened = _DefaultApplicationLauncherService.OpenOfflineHtmlPage(offlinePagePath);
                    var offlineSuccessResult = offlineOpened
                        ? CreateResultStructure(true, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, url: offlinePagePath)
                        : CreateResultStructure(false, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, "Opening offline page failed.", offlinePagePath);
                    sslStream.Write(Encoding.UTF8.GetBytes(offlineSuccessResult + END_OF_FILE_TAG));
                    return;
                }

                var trainingUrl = _SettingsService.AzureAdConfig?.TrainingUrl;
                string? resolvedUrl;
                // Example: base "T/" with parameter "/x" gives "T/x". An empty parameter gives the
                // base alone. A parameter with no configured base gives null, which fails below as
                // "Url is empty."
                if (string.IsNullOrWhiteSpace(url))
                {
                    resolvedUrl = trainingUrl;
                }
                else if (string.IsNullOrWhiteSpace(trainingUrl))
                {
                    resolvedUrl = null;
                }
                else
                {
                    resolvedUrl = trainingUrl.TrimEnd('/') + "/" + url.TrimStart('/');
                }

                if (string.IsNullOrWhiteSpace(resolvedUrl))
                {
                    var missingResult = CreateResultStructure(false, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, "Url is empty.", url);
                    sslStream.Write(Encoding.UTF8.GetBytes(missingResult + END_OF_FILE_TAG));
                    return;
                }

                var opened = _DefaultApplicationLauncherService.OpenUrlInDefaultBrowser(resolvedUrl);
                var successResult = opened
                    ? CreateResultStructure(true, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, url: resolvedUrl)
                    : CreateResultStructure(false, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, "Opening default browser failed.", resolvedUrl);
                sslStream.Write(Encoding.UTF8.GetBytes(successResult + END_OF_FILE_TAG));
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to open training page in default browser");
                var errorResult = CreateResultStructure(false, MESSAGE_NAVIGATE_TO_TRAINING_PAGE_V2, e.Message, url);
                sslStream.Write(Encoding.UTF8.GetBytes(errorResult + END_OF_FILE_TAG));
            }
        }

        /// <summary>
        /// JObject.ToString produces indented JSON, and the terminator is appended. A null object
        /// writes the terminator alone.
        /// </summary>
        private static void WriteResponse(SslStream sslStream, JObject? json)
        {
            sslStream.Write(Encoding.UTF8.GetBytes(json + END_OF_FILE_TAG));
        }

        /// <summary>
        /// Legacy variant: connections are keyed by id as a string, and a duplicate key makes
        /// JObject.Add throw. The caller does not await this task, so such an exception stays in
        /// the task.
        /// </summary>
        private async Task GetCqdSettings(SslStream sslStream)
        {
            var servers = new JObject();

            var connections = await _ConnectedQualityService.GetConnectionsAsync();
            foreach (var info in connections.ToList())
            {
                var loginData = _DataEncryptionService.DecryptLoginData(info.EncryptedLoginData);
                servers.Add(info.Id.ToString(), new JObject()
                {
                    {RESPONSE_DATA_CQD_SETTINGS_DISPLAY_NAME, info.DisplayName},
                    {RESPONSE_DATA_CQD_SETTINGS_URL, info.Url},
                    {RESPONSE_DATA_CQD_SETTINGS_TOKEN, loginData?.AccessToken}
                });
            }

            var json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_CQD_SETTINGS,
                [RESPONSE_DATA_CQD_SETTINGS_SERVERS] = servers,
            };

            sslStream.Write(Encoding.UTF8.GetBytes(json + END_OF_FILE_TAG));
        }

        /// <summary>
        /// Expects login data to be present. The messageType is always the V2 login reply,
        /// whichever command led here.
        /// </summary>
        private JObject CreateResultStructureWithLoginInfo()
        {
            OpenIdLoginData loginData = _LoginService.GetLoginData();
            JObject result = CreateResultStructure(true, MESSAGE_LOGIN_USER_V2);
            result.Add(RESPONSE_DATA_ACCESS_TOKEN, loginData.AccessToken);
            result.Add(RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2, loginData.RefreshTokenExpiration.ToUnixTimeSeconds());
            return result;
        }

        /// <summary>
        /// The match is not anchored. ":x" skips the leading colon and gives the command "x" with
        /// an empty parameter. Only text without any non-colon character, such as ":", fails to
        /// match.
        /// </summary>
        private (string command, string parameter) ExtractMessage(string messageData)
        {
            var match = Regex.Match(messageData, _MESSAGE_PATTERN);
            if (!match.Success)
            {
                _Logger.LogError("The command message \"{messageData}\" could not be parsed to a valid action", messageData);
                return (string.Empty, string.Empty);
            }
            var command = match.Groups[_GROUP_COMMAND].Value;

            var parameter = string.Empty;
            // The parameter group's value is empty when the optional colon part did not match.
            if (match.Groups.Count > 2)
            {
                parameter = match.Groups[_GROUP_PARAMETERS].Value;
            }

            return (command, parameter);
        }

        /// <summary>
        /// Example: (false, "X", "oops") gives {"success": false, "messageType": "X",
        /// "errorDescription": "oops"}. Empty or null optional values add no key.
        /// </summary>
        private static JObject CreateResultStructure(bool success, string messageType, string? errorDescription = null, string? url = null)
        {
            var json = new JObject
            {
                {RESPONSE_DATA_SUCCESS, success},
                {RESPONSE_DATA_MESSAGE_TYPE, messageType},
            };

            if (!string.IsNullOrEmpty(errorDescription))
            {
                json.Add(RESPONSE_DATA_ERROR_DESCRIPTION, errorDescription);
            }

            if (!string.IsNullOrEmpty(url))
            {
                json.Add(RESPONSE_DATA_URL, url);
            }

            return json;
        }

        /// <summary>
        /// Returning false aborts the TLS handshake, and AuthenticateAsServer then throws in
        /// ProcessClientAsync.
        /// </summary>
        private bool ValidateClientCertificate(object sender, X509Certificate? clientCertificate,
            X509Chain? clientChain, SslPolicyErrors sslPolicyErrors)
        {
            // First check if server <-> client have a core certificate with a common root
            if (!ValidateCertificateChains(clientChain))
                return false;

            // Of the chain errors only an untrusted root is tolerated, because the root is checked by
            // hand above; the root may not be trusted by the system. A bad signature or an element
            // out of its validity still fails.
            bool runClientCertificateValidation = sslPolicyErrors == SslPolicyErrors.None ||
                                                  sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors &&
                                                  clientChain.ChainStatus.All(status => status.Status == X509ChainStatusFlags.UntrustedRoot);
            // && binds tighter than ||. No errors, or chain errors whose statuses are all
            // UntrustedRoot, pass. For example, UntrustedRoot together with NotTimeValid fails,
            // and RemoteCertificateNotAvailable fails.
            if (runClientCertificateValidation)
            {
                return true;
            }

            _Logger.LogError("Certificate error: {sslPolicyErrors}", sslPolicyErrors);
            return false;
        }

        /// <summary>
        /// Both roots are the last elements of their chains and are compared by raw bytes, not by
        /// name or thumbprint.
        /// </summary>
        private bool ValidateCertificateChains(X509Chain clientCertificateChain)
        {
            var serverChainElements = _ServerCertChain.ChainElements;
            var serverCertChainRootCert = serverChainElements[serverChainElements.Count - 1].Certificate;

            var clientChainElements = clientCertificateChain.ChainElements;
            var clientChainRootIssuer = clientChainElements[clientChainElements.Count - 1].Certificate;

            // Even with a matching root, the client is refused if any element of its chain equals
            // the server certificate. That covers both reusing the server certificate as a client
            // certificate and a client certificate issued by it.
            if (serverCertChainRootCert.RawData.SequenceEqual(clientChainRootIssuer.RawData))
            {
                // make sure the certificate is not issued by dalnetro suite server certificate
                if (clientCertificateChain.ChainElements.Any(chainElement =>
                        chainElement.Certificate.RawData.SequenceEqual(_ServerCertificate.RawData)))
                {
                    _Logger.LogError("It isn't allowed to use the same certificate for server (DALNETROSuite) and client (DALNETROInspect), or to use a certificate for client which was issued by DALNETROSuite certificate!");
                    return false;
                }

                return true;
            }

            _Logger.LogError("Remote (client) certificate is not from the same root ca {clientChainRootIssuer}", clientChainRootIssuer.Issuer);
            return false;
        }

        private void GetAccessToken(SslStream sslStream)
        {
            // Token fields are added only when login data exists. Otherwise the reply holds just
            // the version and type.
            var tokenInfo = _LoginService.GetLoginData();
            JObject json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_ACCESS_TOKEN,
            };
            if (tokenInfo != null)
            {
                json[RESPONSE_DATA_ACCESS_TOKEN] = tokenInfo.AccessToken;
                json[RESPONSE_DATA_REFRESH_TOKEN_EXPIRATION_DATE_V2] = tokenInfo.RefreshTokenExpiration.ToUnixTimeSeconds();
            }

            sslStream.Write(Encoding.UTF8.GetBytes(json + END_OF_FILE_TAG));
        }

        /// <summary>
        /// The reply holds only protocolVersion and messageType.
        /// </summary>
        private static void GetTicketId(SslStream sslStream, string requestId)
        {
            JObject json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_TICKET_ID,
            };

            sslStream.Write(Encoding.UTF8.GetBytes($"{json}{END_OF_FILE_TAG}"));
        }

        private static void GetClientInfo(SslStream sslStream)
        {
            var json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_CLIENT_INFO,
                [RESPONSE_DATA_CLIENT_INFO_REVISION] = Application.ResourceAssembly.GetName().Version?.ToString() ?? "0.0.0.0",
                [RESPONSE_DATA_CLIENT_INFO_PATH] = Application.ResourceAssembly.Location,
            };
            sslStream.Write(Encoding.UTF8.GetBytes(json + END_OF_FILE_TAG));
        }

        private void GetUserData(SslStream sslStream)
        {
            var json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_USER_DATA,
            };

            var user = _LoginService.User;
            // Without a user, the reply carries no userData key at all.
            if (user != null)
            {
                json[RESPONSE_DATA_USER_DATA] = PrepareDefaultUserData(user);
            }

            byte[] responseData = Encoding.UTF8.GetBytes($"{json}{END_OF_FILE_TAG}");
            sslStream.Write(responseData);
        }

        private void GetEnhancedUserData(SslStream sslStream)
        {
            var json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_ENHANCED_USER_DATA,
            };

            if (_LoginService.User != null)
            {
                var user = _LoginService.User;
                // Licenses are copied into an array and written as a JSON array, which may be
                // empty.
                var baseLicenses = user.BaseLicenses.ToArray();
                JObject jsonUser = PrepareDefaultUserData(user);
                jsonUser[RESPONSE_DATA_ENHANCED_USER_DATA_FIRST_NAME] = string.IsNullOrEmpty(user.FirstName) ? NOT_AVAILABLE_STRING : user.FirstName;
                jsonUser[RESPONSE_DATA_ENHANCED_USER_DATA_LAST_NAME] = string.IsNullOrEmpty(user.LastName) ? NOT_AVAILABLE_STRING : user.LastName;
                jsonUser[RESPONSE_DATA_ENHANCED_USER_DATA_EMAIL] = string.IsNullOrEmpty(user.Email) ? NOT_AVAILABLE_STRING : user.Email;
                jsonUser[RESPONSE_DATA_ENHANCED_USER_DATA_CRM_ID] = string.IsNullOrEmpty(user.UserId) ? NOT_AVAILABLE_STRING : user.UserId;
                jsonUser[RESPONSE_DATA_ENHANCED_USER_DATA_BASE_LICENSES] = new JArray(baseLicenses);
                json[RESPONSE_DATA_ENHANCED_USER_DATA] = jsonUser;
            }

            byte[] responseData = Encoding.UTF8.GetBytes($"{json}{END_OF_FILE_TAG}");
            sslStream.Write(responseData);
        }

        /// <summary>
        /// Name and mail are copied as they are, with no "N/A" substitution, and only when a user
        /// is signed in.
        /// </summary>
        private void GetAuthenticatedUser(SslStream sslStream)
        {
            var user = _LoginService.User;
            var json = new JObject
            {
                [RESPONSE_DATA_PROTOCOL_VERSION_KEY] = RESPONSE_DATA_PROTOCOL_VERSION_VALUE,
                [RESPONSE_DATA_MESSAGE_TYPE] = RESPONSE_DATA_AUTHENTICATED_USER,
            };

            if (user != null)
            {
                json[RESPONSE_DATA_AUTHENTICATED_USER_NAME] = user.Name;
                json[RESPONSE_DATA_AUTHENTICATED_USER_MAIL] = user.Email;
            }

            sslStream.Write(Encoding.UTF8.GetBytes(json + END_OF_FILE_TAG));
        }

        /// <summary>
        /// Builds a nested object. Callers attach it under a key, and the enhanced reply adds more
        /// fields to it.
        /// </summary>
        private static JObject PrepareDefaultUserData(UserData userData)
        {
            return new JObject()
            {
                [RESPONSE_DATA_USER_TITLE] = string.IsNullOrEmpty(userData.Title) ? NOT_AVAILABLE_STRING : userData.Title,
                [RESPONSE_DATA_USER_COMPANY] = string.IsNullOrEmpty(userData.Company) ? NOT_AVAILABLE_STRING : userData.Company,
                [RESPONSE_DATA_USER_DEPARTMENT] = string.IsNullOrEmpty(userData.Department) ? NOT_AVAILABLE_STRING : userData.Department,
                [RESPONSE_DATA_USER_APPLICATION] = string.IsNullOrEmpty(userData.Application) ? NOT_AVAILABLE_STRING : userData.Application,
                [RESPONSE_DATA_USER_PHONE] = string.IsNullOrEmpty(userData.Phone) ? NOT_AVAILABLE_STRING : userData.Phone,
                [RESPONSE_DATA_USER_COUNTRY] = string.IsNullOrEmpty(userData.Country) ? NOT_AVAILABLE_STRING : userData.Country,
            };
        }

        /// <summary>
        /// Writes the fields flat into the given object. JObject.Add throws on an existing key, so
        /// callers pass a fresh result that holds only success and messageType.
        /// </summary>
        private static void ExtractUserData(UserData userData, JObject json)
        {
            json.Add(RESPONSE_DATA_USER_TITLE, string.IsNullOrEmpty(userData.Title) ? NOT_AVAILABLE_STRING : userData.Title);
            json.Add(RESPONSE_DATA_USER_COMPANY, string.IsNullOrEmpty(userData.Company) ? NOT_AVAILABLE_STRING : userData.Company);
            json.Add(RESPONSE_DATA_USER_DEPARTMENT, string.IsNullOrEmpty(userData.Department) ? NOT_AVAILABLE_STRING : userData.Department);
            json.Add(RESPONSE_DATA_USER_APPLICATION, string.IsNullOrEmpty(userData.Application) ? NOT_AVAILABLE_STRING : userData.Application);
            json.Add(RESPONSE_DATA_USER_PHONE, string.IsNullOrEmpty(userData.Phone) ? NOT_AVAILABLE_STRING : userData.Phone);
            json.Add(RESPONSE_DATA_USER_COUNTRY, string.IsNullOrEmpty(userData.Country) ? NOT_AVAILABLE_STRING : userData.Country);
            json.Add(RESPONSE_DATA_USER_FIRST_NAME, string.IsNullOrEmpty(userData.FirstName) ? NOT_AVAILABLE_STRING : userData.FirstName);
            json.Add(RESPONSE_DATA_USER_LAST_NAME, string.IsNullOrEmpty(userData.LastName) ? NOT_AVAILABLE_STRING : userData.LastName);
            json.Add(RESPONSE_DATA_USER_EMAIL, string.IsNullOrEmpty(userData.Email) ? NOT_AVAILABLE_STRING : userData.Email);
            json.Add(RESPONSE_DATA_AUTHENTICATED_USER_NAME, string.IsNullOrEmpty(userData.Name) ? NOT_AVAILABLE_STRING : userData.Name);
            json.Add(RESPONSE_DATA_USER_USER_ID, string.IsNullOrEmpty(userData.UserId) ? NOT_AVAILABLE_STRING : userData.UserId);

            // With no licenses, the value is the string "N/A" instead of an empty array, so
            // clients must accept both JSON types here.
            if (userData.BaseLicenses.Any())
            {
                JArray baseLicenses = new JArray();
                foreach (string license in userData.BaseLicenses)
                {
                    baseLicenses.Add(license);
                }

                json.Add(RESPONSE_DATA_USER_BASE_LICENSES, baseLicenses);
            }
            else
            {
                json.Add(RESPONSE_DATA_USER_BASE_LICENSES, NOT_AVAILABLE_STRING);
            }
        }

        private void GetTelemetrySettingsV2(SslStream sslStream, string milliseconds)
        {
            // Example: an empty parameter or "abc" fails parsing and returns code 1.
            if (!long.TryParse(milliseconds, CultureInfo.InvariantCulture, out var timestamp_ms))
            {
                var wrongFormatResult = CreateResultStructure(false, MESSAGE_TELEMETRY_SETTING_V2, "Given timestamp is in wrong format.");
                wrongFormatResult.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_GET_TELEMETRY_SETTINGS_TIMESTAMP_IN_WRONG_FORMAT);
                sslStream.Write(Encoding.UTF8.GetBytes(wrongFormatResult + END_OF_FILE_TAG));
                return;
            }

            var currentUnixTimeMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Example: a timestamp one second ahead of the current UTC time returns code 2.
            if (timestamp_ms > currentUnixTimeMs)
            {
                var futureTimestampResult = CreateResultStructure(false, MESSAGE_TELEMETRY_SETTING_V2, "Given timestamp is in future.");
                futureTimestampResult.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_GET_TELEMETRY_SETTINGS_TIMESTAMP_IN_FUTURE);
                sslStream.Write(Encoding.UTF8.GetBytes(futureTimestampResult + END_OF_FILE_TAG));
                return;
            }

            // .Result blocks this client's thread until the lookup ends. A fault arrives as an
            // AggregateException, whose message becomes the error description with code 4.
            try
            {
                (var suiteStartTimestampMs, IReadOnlyList<IAuthenticatedUserData> authentications) = _LoginService.GetTelemetryTimestampRangeAsync(timestamp_ms).Result;

                // A null list stands for a timestamp before the suite started and gets code 3.
                if (authentications == null)
                {
                    var beforeSuiteStartResult = CreateResultStructure(false, MESSAGE_TELEMETRY_SETTING_V2,
                        "Given timestamp is before start of suite.");
                    beforeSuiteStartResult.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_GET_TELEMETRY_SETTINGS_TIMESTAMP_BEFORE_SUITE_START);
                    sslStream.Write(Encoding.UTF8.GetBytes(beforeSuiteStartResult + END_OF_FILE_TAG));
                }
                else
                {
                    var result = CreateResultStructure(true, MESSAGE_TELEMETRY_SETTING_V2);
                    // The suite start time is sent as an invariant-culture string. Each period's
                    // timestamp is sent as returned by the service.
                    result.Add(RESPONSE_DATA_TELEMETRY_TIMESTAMP, suiteStartTimestampMs.ToString(CultureInfo.InvariantCulture));

                    var jArray = new JArray();
                    foreach (var authenticationPeriode in authentications)
                    {
                        jArray.Add(new JObject
                        {
                            { RESPONSE_DATA_TELEMETRY_TIMESTAMP, authenticationPeriode.Timestamp },
                            { RESPONSE_DATA_TELEMETRY_AUTHENTICATION_ID, authenticationPeriode.AuthenticationId },
                            { RESPONSE_DATA_TELEMETRY_PERSONALIZED, authenticationPeriode.IsPersonalized },
                        });
                    }
                
                    result.Add(RESPONSE_DATA_TELEMETRY_PERIODS, jArray);
                
                    sslStream.Write(Encoding.UTF8.GetBytes(result + END_OF_FILE_TAG));
                }
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to process telemetry settings with parameter {milliseconds}", milliseconds);

                var json = CreateResultStructure(false, MESSAGE_TELEMETRY_SETTING_V2, e.Message);
                json.Add(RESPONSE_DATA_ERROR_CODE, _ERROR_CODE_GET_TELEMETRY_SETTINGS_FAILED);
                sslStream.Write(Encoding.UTF8.GetBytes(json + END_OF_FILE_TAG));
            }
        }

        #endregion private methods

        #region public properties

        /// <summary>
        /// True from RunAsync until StopAsync, even when the server thread has already ended after
        /// a failure or after finding no free port.
        /// </summary>
        public bool IsRunning => InterlockedHelpers.GetObjectThreadSafe(ref _Tcs) != null;

        #endregion public properties
    }
}
