/*
 * Keeps track of the signed-in user. It runs an OpenID Connect login through a supplied web
 * browser, stores the encrypted token data under the current user's registry key, and refreshes
 * the access token with a one-shot timer shortly before it expires. At construction it fetches the
 * login configuration and, once the network state allows, restores the user from the stored token.
 * LoginAsync, LogoutAsync and the refresh path all move one shared LoginExecutionState between
 * LoggedOut, Pending, Success and LogoutPending, and GetLoginStateAsync polls that state. Each
 * real change of User raises PropertyChanged, writes a telemetry event and adds a timestamped
 * entry to a bag, which GetTelemetryTimestampRangeAsync reads to tell who was signed in from a
 * given time on. A failed refresh, a changed login configuration and a logout all end in
 * ClearLoginData, which wipes the stored token, cookies, user and timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using VelvoTro.TelemetryNetCommon;
using VelvoTro.TelemetryNetCommon.Contracts;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Exported through MEF under ILoginServiceContract, so consumers receive the instance built by the
/// importing constructor below.
/// </summary>
[Export(typeof(ILoginServiceContract))]
internal class LoginService : NotifyPropertyChanged, ILoginServiceContract
{
    /// <summary>
    /// Compared with the user-type claim in GetUserDataAsync; any other value, including the empty
    /// string returned for a missing claim, makes the user a customer.
    /// </summary>
    private const string _CLAIMS_IDENTITY_PROVIDER_ZENLELIO_EMPLOYEE_VALUE = "2";
    /// <summary>
    /// Upper bound on how long GetLoginStateAsync waits for a pending login when the caller gives
    /// no cancellation token of its own.
    /// </summary>
    private const int _DEFAULT_LOGIN_STATE_TIMEOUT_MINUTES = 60;

    private readonly IOpenIdServiceContract _OpenIdService;
    private readonly IRegistryServiceContract _RegistryService;
    private readonly IDataEncryptionServiceContract _DataEncryptionService;
    private readonly IApiServerServiceContract _ApiServerService;
    private readonly INetworkStateServiceExContract _NetworkStateSettingsService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly INotificationServiceContract _NotificationService;
    private readonly ILogger<LoginService> _Logger;
    /// <summary>
    /// Timeline of who was signed in. An entry is added on each real change of User and once at
    /// start when nobody could be restored; GetTelemetryTimestampRangeAsync reads it sorted by
    /// timestamp.
    /// </summary>
    private readonly ConcurrentBag<IAuthenticatedUserData> _AuthenticatedUsersList = new();
    /// <summary>
    /// One-shot timer that calls AccessTokenExpiredAsync. CheckAuthentication replaces it for each
    /// new token, and ClearLoginData disposes it.
    /// </summary>
    private Timer? _RefreshTimer;
    /// <summary>
    /// Set to null when the configuration cannot be fetched or there is no internet, which makes
    /// the next refresh clear the session; RefreshAccessTokenAsync rebuilds it only while it is
    /// null.
    /// </summary>
    private OpenIdClientOptions? _Options;
    /// <summary>
    /// Browser used for interactive login, for reading cookies and for logout; while it is null, a
    /// refresh uses the token-only call and reads no cookies.
    /// </summary>
    private IWebBrowser? _Browser;
    private UserData? _User;
    /// <summary>
    /// Refreshes are scheduled this long before the access token expires, so a new token is fetched
    /// while the old one is still valid.
    /// </summary>
    private readonly TimeSpan _RefreshTimerClockSkew = TimeSpan.FromMinutes(5);
    private readonly ITelemetryLogger<LoginService> _TelemetryLogger;
    /// <summary>
    /// Start time in Unix milliseconds, used as the timestamp of the first telemetry entries; set
    /// to null after the first restore so later entries use the current time.
    /// </summary>
    private long? _StartTimeForTelemetry;
    /// <summary>
    /// Backing value of LoginExecutionState, kept as a long so the timer callback and async
    /// continuations read and write it through the interlocked property helpers.
    /// </summary>
    private long _LoginExecution;
    private bool _UpdatingConfiguration;

    [ImportingConstructor]
    public LoginService([Import] IOpenIdServiceContract openIdService, [Import] IRegistryServiceContract registryService, [Import] IDataEncryptionServiceContract dataEncryptionService, [Import] IApiServerServiceContract apiServerService, [Import] ILoggerFactory loggerFactory, [Import] IApplicationServiceContract applicationService, [Import] ITelemetryLoggerFactory telemetryLoggerFactory, [Import] INetworkStateServiceExContract networkStateSettingsService, [Import] IMainThreadServiceContract mainThreadService, [Import] ISettingsServiceContract settingsService, [Import] ISuiteDialogServiceContract suiteDialogService, [Import] IEnvironmentServiceContract environmentService, [Import] INotificationServiceContract notificationService)
    {
        // Unix milliseconds, so the value can be compared directly with the timestamps that
        // GetTelemetryTimestampRangeAsync receives.
        _StartTimeForTelemetry = applicationService?.StartTimeUtc.ToUnixTimeMilliseconds();
        _OpenIdService = openIdService;
        _RegistryService = registryService;
        _DataEncryptionService = dataEncryptionService;
        _ApiServerService = apiServerService;
        _NetworkStateSettingsService = networkStateSettingsService;
        _MainThreadService = mainThreadService;
        _SettingsService = settingsService;
        _SuiteDialogService = suiteDialogService;
        _NotificationService = notificationService;
        _Logger = new Logger<LoginService>(loggerFactory);
        _TelemetryLogger = new TelemetryLogger<LoginService>(telemetryLoggerFactory);

        // Started without being awaited; if the fetched login information differs from the one in
        // the settings, it clears the stored login data before any restore runs on it.
        RefreshAzureAdConfigAsync().ConfigureAwait(false);

        // While offline, restoring the user waits for the next InternetConnectionState change;
        // otherwise the handler runs at once with the same property name it would receive.
        if (_NetworkStateSettingsService.InternetConnectionState == NetworkState.Unconnected)
        {
            _Logger.LogDebug("Wait for internet connection to get user info");
            _NetworkStateSettingsService.PropertyChanged += OnNetworkStateChanged;
        }
        else
        {
            _Logger.LogDebug("connection state is {internetState}", _NetworkStateSettingsService.InternetConnectionState);
            OnNetworkStateChanged(null, new PropertyChangedEventArgs("InternetConnectionState"));
        }

        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Restores the session from the stored token. Every exception is caught and logged, because
    /// none may escape an async void handler.
    /// </summary>
    private async void OnNetworkStateChanged(object? o, PropertyChangedEventArgs args)
    {
        try
        {
            if (args.PropertyName == "InternetConnectionState")
            {
                // Unsubscribing first makes the restore run only once, whatever state the
                // connection changed to.
                _NetworkStateSettingsService.PropertyChanged -= OnNetworkStateChanged;

                // Without stored or decryptable data, loginData is null, so the user stays null
                // and CheckAuthentication schedules no refresh.
                var loginData = GetLoginDataFromRegistry();
                User = await GetAuthenticatedUserAsync(loginData).ConfigureAwait(false);
                CheckAuthentication(loginData);

                LoginExecutionState = User is not null ? LoginState.Success : LoginState.LoggedOut;

                _Logger.LogDebug("LoginState OnStart: {state}", LoginExecutionState);

                // Setting User from null to null returns early in the setter and adds no entry, so
                // the "nobody signed in since start" entry is added here.
                if (User is null)
                {
                    _Logger.LogDebug("Adding user to telemetry list: {state}", LoginExecutionState);
                    _AuthenticatedUsersList.Add(new AuthenticatedUserData(_StartTimeForTelemetry!.Value));
                }

                // From now on, the User setter stamps its entries with the current time.
                _StartTimeForTelemetry = null;
            }
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "OnNetworkStateChanged");
        }
    }

    /// <summary>
    /// Returns false at once if a login already succeeded. Otherwise it cancels any earlier attempt
    /// and runs a fresh one; the error callback is awaited on every failure path with the matching
    /// result type.
    /// </summary>
    public async Task<bool> LoginAsync(IWebBrowser browser, Func<LoginResultType, Task> errorCallback)
    {
        if (LoginExecutionState == LoginState.Success)
        {
            _Logger.LogTrace("User already logged in");
            return false;
        }

        _Logger.LogDebug("New login attempt, cancelling previous login");
        CancelLogin();

        _Logger.LogInformation("Current network state for login is {networkState}", _NetworkStateSettingsService.InternetConnectionState);

        var success = _NetworkStateSettingsService.InternetConnectionState == NetworkState.Connected;
        // Set to Pending before the first await, so GetLoginStateAsync callers start waiting for
        // this attempt.
        LoginExecutionState = LoginState.Pending;

        if (success)
        {
            _Browser = browser;
            // Raises PropertyChanged around the configuration fetch, so observers can tell that it
            // is running.
            UpdatingConfiguration = true;

            _Logger.LogInformation("Updating API Server config file");
            var azureAdConfig = await _ApiServerService.GetAzureAdConfigurationAsync(true).ConfigureAwait(false);
            UpdatingConfiguration = false;

            // Without login information no client options can be built, so the attempt ends as a
            // configuration error and the state returns to LoggedOut.
            if (azureAdConfig?.LoginInformation is null)
            {
                _Logger.LogError("No API Server config file available");
                await errorCallback(LoginResultType.ConfigError).ConfigureAwait(false);
                LoginExecutionState = LoginState.LoggedOut;
                return false;
            }

            _Logger.LogDebug("Creating open id options for login");
            _Options = GetClientOptions(_Browser, azureAdConfig.LoginInformation);

            _Logger.LogInformation("Try to login");
            var loginData = await _OpenIdService.LoginAsync(_Options!).ConfigureAwait(false);
            
            // Counts as success only when there is an access token and the result carries no
            // error.
            success = loginData.AccessToken != null && !loginData.IsError;
            if (success)
            {
                _Logger.LogInformation("Login successful, updating login information");
                // Stored first, because RefreshAccessTokenAsync clears the session when it finds
                // no stored login data.
                SetLoginDataToRegistry(loginData);

                CheckAuthentication(loginData);
                var user = await GetAuthenticatedUserAsync(loginData);

                // Saves the cookies that the browser holds after login into the settings; the
                // browser must also implement IWebBrowserInverse.
                var cookies = await ((IWebBrowserInverse)_Browser!).GetCookiesAsync(string.Empty).ConfigureAwait(false);
                _SettingsService.SetCookiesSettings(cookies);

                // Ask for data acquisition telemetry consent after login.
                if (user.TelemetryConsent == TelemetryConsent.Undefined && _SettingsService.CollectTelemetryData)
                {
                    _Logger.LogDebug("No telemetry consent choice detected, asking for consent");
                    var dataAcquisitionDialog = _SuiteDialogService.CreateDataAcquisitionDialog();
                    dataAcquisitionDialog.ShowModal();
                    // The consent is changed only when the dialog reports a result; otherwise the
                    // user keeps the consent already fetched.
                    if (dataAcquisitionDialog.IsResultSet)
                    {
                        user = await ChangeTelemetryConsentAsync(dataAcquisitionDialog.Result ? TelemetryConsent.Accepted : TelemetryConsent.Declined, user).ConfigureAwait(false);
                    }
                    _Logger.LogDebug("Telemetry consent choice is: {consentChoice}", dataAcquisitionDialog.Result);
                }

                // Assigned after the consent step, so the telemetry entry added by the setter
                // carries the final consent.
                User = user;
            }
            else
            {
                _Logger.LogWarning("The following error occurred try to login loginData_error={loginDataError}", loginData.Error);
                await errorCallback(loginData.ResultType).ConfigureAwait(false);
            }
            // Set after User, so anyone waiting in GetLoginStateAsync finds the user already set
            // once the state leaves Pending.
            LoginExecutionState = success ? LoginState.Success : LoginState.LoggedOut;
            return success;
        }

        // Reached only when the connection state was not Connected at the start of the attempt.
        await errorCallback(LoginResultType.NoInternet).ConfigureAwait(false);
        _Logger.LogWarning("No internet access during try to login");
        LoginExecutionState = LoginState.LoggedOut;
        return false;
    }

    /// <summary>
    /// Checking the argument before the async part throws ArgumentNullException to the caller
    /// directly, instead of storing it in the returned task.
    /// </summary>
    public Task InitializeBrowserAndRefreshTokenAsync(IWebBrowser browser)
    {
        ArgumentNullException.ThrowIfNull(browser);

        return InitializeBrowserAndRefreshTokenIntAsync(browser);
    }

    public async Task LogoutAsync()
    {
        // LogoutPending makes RefreshAccessTokenAsync return early while the browser logout is
        // awaited.
        LoginExecutionState = LoginState.LogoutPending;
        if (_Browser is not null)
        {
            _Logger.LogInformation("Logging user out");
            // The browser logout runs on the main thread; from any other thread it is sent there
            // through InvokeAsync.
            if (!_MainThreadService.CheckAccess())
            {
                await _MainThreadService.InvokeAsync<Task>(async () =>
                {
                    await _Browser.LogoutAsync();
                }, MainThreadPriority.Normal).ConfigureAwait(false);
            }
            else
            {
                await _Browser.LogoutAsync().ConfigureAwait(false);
            }
            _Browser = null;
        }
        // Runs with or without a browser, so stored tokens, cookies and user are always removed.
        ClearLoginData();
    }

    public async Task ChangeTelemetryConsentAsync(TelemetryConsent telemetryConsent)
    {
        // Reassigns User with the copy returned by the server call, so property-change
        // notification and telemetry run through the setter.
        User = await ChangeTelemetryConsentAsync(telemetryConsent, User).ConfigureAwait(false);
    }

    /// <summary>
    /// Blocks (asynchronously) until a login attempt is finished (i.e.
    /// <c>LoginExecutionState != Pending</c>).
    /// </summary>
    /// <returns>
    /// <c>true</c> if the login was successful; <c>false</c> if the login failed,
    /// was canceled, or if the wait timed out (default 60 minutes).
    /// </returns>
    public async Task<bool> GetLoginStateAsync(CancellationToken cancellationToken = default)
    {
        // With no login pending, the answer is known: only Success gives true, while LoggedOut and
        // LogoutPending give false.
        if (LoginExecutionState != LoginState.Pending)
        {
            var result = LoginExecutionState == LoginState.Success;
            _Logger.LogInformation(
                "GetLoginStateAsync returns immediately. loginExecutionState={loginExecutionState}, result={result}",
                LoginExecutionState, result);
            return result;
        }

        _Logger.LogInformation("GetLoginStateAsync waits for pending login to finish");

        // Linked, so either the caller's token or the default timeout below ends the wait.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // If the caller did not supply a cancellation token, enforce the default
        // login timeout of 60 minutes.
        if (cancellationToken == default)
        {
            // CancellationToken.None equals default, so a caller passing None also gets the
            // 60-minute limit.
            cts.CancelAfter(TimeSpan.FromMinutes(_DEFAULT_LOGIN_STATE_TIMEOUT_MINUTES));
        }

        // Polls every 500 ms. Both cancellation paths force LoggedOut, so the state cannot stay
        // Pending after a timeout.
        while (LoginExecutionState == LoginState.Pending)
        {
            // Covers cancellation that happened between two polls, before the next delay starts.
            if (cts.IsCancellationRequested)
            {
                _Logger.LogError(
                    "GetLoginStateAsync timed out while waiting for Pending state to resolve; forcing LoggedOut");
                LoginExecutionState = LoginState.LoggedOut;
                return false;
            }

            try
            {
                // Task.Delay throws OperationCanceledException when cts is cancelled during the
                // delay; that is handled below in the same way as the check above.
                await Task.Delay(TimeSpan.FromMilliseconds(500), cts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _Logger.LogError(
                    "GetLoginStateAsync timed out while waiting for Pending state to resolve; forcing LoggedOut");
                LoginExecutionState = LoginState.LoggedOut;
                return false;
            }
        }

        var finalResult = LoginExecutionState == LoginState.Success;
        _Logger.LogInformation(
            "GetLoginStateAsync finished waiting. loginExecutionState={loginExecutionState}, result={result}",
            LoginExecutionState, finalResult);
        return finalResult;
    }

    public UserType GetUserType()
    {
        if (User == null)
        {
            return UserType.None;
        }

        // IsCustomer comes from the user-type claim in GetUserDataAsync.
        return User.IsCustomer ? UserType.Customer : UserType.Zenlelio;
    }

    public void CancelLogin()
    {
        _Logger.LogDebug("Cancelling currently active login attempt");
        // LoginAsync calls this before every attempt, so only one OpenID login is active at a
        // time.
        _OpenIdService.CancelLogin();
    }

    /// <inheritdoc />
    public bool UpdatingConfiguration
    {
        get => _UpdatingConfiguration;
        // Changed only around the configuration fetch in LoginAsync; SetProperty takes care of the
        // change notification.
        private set => SetProperty(ref _UpdatingConfiguration, value);
    }

    /// <inheritdoc />
    public UserData? User
    {
        get => _User;
        private set
        {
            // Assigning the same user again adds no telemetry event or timeline entry.
            if (_User == value)
            {
                _Logger.LogDebug("User already set");
                return;
            }

            _User = value;
            OnPropertyChanged();

            if (User != null)
            {
                _Logger.LogDebug("User changed: logged in");
                _TelemetryLogger.LogInformation(TelemetryEventIds.UserAuthenticationId, "User logged in");
            }
            else
            {
                _Logger.LogDebug("User changed: logged out");
                _TelemetryLogger.LogInformation(TelemetryEventIds.UserAuthenticationId, "User logged out");
            }
            

            _Logger.LogDebug("Adding user to telemetry list: {state}", LoginExecutionState);
            // The timestamp is the start time while it is still known, otherwise now. After a
            // logout, User is null, so the email is null and the consent flag is false. The flag
            // is true only when telemetry collection is on and the user accepted.
            _AuthenticatedUsersList.Add(new AuthenticatedUserData(_StartTimeForTelemetry ?? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), User?.Email, _SettingsService.CollectTelemetryData && User?.TelemetryConsent == TelemetryConsent.Accepted));
        }
    }

    /// <inheritdoc />
    public bool StartInteractiveLoginOnNextSelection { get; set; }

    /// <summary>
    /// Exposes the timeline bag within the assembly.
    /// </summary>
    internal ConcurrentBag<IAuthenticatedUserData> AuthenticatedUsersList => _AuthenticatedUsersList;

    private LoginState LoginExecutionState
    {
        // The long stored by the interlocked helper is cast back to the enum; its default 0 is
        // LoggedOut.
        get => (LoginState) GetLongPropertyInterlocked(ref _LoginExecution);

        set => SetLongPropertyInterlocked(ref _LoginExecution, (long) value);
    }

    /// <summary>
    /// Returns null unless all six login fields are non-blank. The scope requests openid,
    /// offline_access (so a refresh token is issued) and the client id itself; for example, client
    /// id "abc" gives "openid offline_access abc".
    /// </summary>
    internal static OpenIdClientOptions? GetClientOptions(IWebBrowser? webBrowser, LoginInformation? loginInformation)
    {
        if (loginInformation is null || string.IsNullOrWhiteSpace(loginInformation.Authority) || string.IsNullOrWhiteSpace(loginInformation.Issuer) || string.IsNullOrWhiteSpace(loginInformation.ClientId) || string.IsNullOrWhiteSpace(loginInformation.ClientSecret) || string.IsNullOrWhiteSpace(loginInformation.RedirectUrl) || string.IsNullOrWhiteSpace(loginInformation.AuthorizeEndpointProxy))
        {
            return null;
        }

        var definedScopes = $"openid offline_access {loginInformation.ClientId}";

        var result = new OpenIdClientOptions
        {
            Authority = loginInformation.Authority,
            Issuer = loginInformation.Issuer,
            ClientId = loginInformation.ClientId,
            ClientSecret = loginInformation.ClientSecret,
            LoadProfile = false,
            Scope = definedScopes,
            RedirectUri = loginInformation.RedirectUrl,
            AuthorizeEndpointProxy = loginInformation.AuthorizeEndpointProxy,
            Browser = webBrowser,
            ValidateAccessToken = true
        };

        return result;
    }

    /// <summary>
    /// Builds the user from token claims. Null claims give null; each missing or non-string claim
    /// becomes an empty string, and the telemetry consent is then fetched from the API server for
    /// this user.
    /// </summary>
    internal async Task<UserData?> GetUserDataAsync(IReadOnlyDictionary<string, object>? claims, SecureString? accessToken)
    {
        if (claims == null)
        {
            return null;
        }

        var userData = new UserData
        {
            Title = string.Empty,
            FirstName = GetClaimValue(claims, OpenIdConnectClaimTypes.FirstName),
            LastName = GetClaimValue(claims, OpenIdConnectClaimTypes.LastName),
            Name = FormatName(GetClaimValue(claims, OpenIdConnectClaimTypes.FirstName), GetClaimValue(claims, OpenIdConnectClaimTypes.LastName)),
            Email = GetClaimValue(claims, OpenIdConnectClaimTypes.Email),
            Company = GetClaimValue(claims, OpenIdConnectClaimTypes.Company),
            Department = GetClaimValue(claims, OpenIdConnectClaimTypes.Department),
            Application = GetClaimValue(claims, OpenIdConnectClaimTypes.Application),
            Phone = GetClaimValue(claims, OpenIdConnectClaimTypes.Phone),
            Country = GetClaimValue(claims, OpenIdConnectClaimTypes.Country),
            UserId = GetClaimValue(claims, OpenIdConnectClaimTypes.UserId),
            BaseLicenses = claims.TryGetValue(OpenIdConnectClaimTypes.Roles, out var value) && value is string[] baseLicenses ? baseLicenses : [],
            IsCustomer = GetClaimValue(claims, OpenIdConnectClaimTypes.UserType) != _CLAIMS_IDENTITY_PROVIDER_ZENLELIO_EMPLOYEE_VALUE,
            AccessToken = accessToken
        };

        // Falls back to the company country when the personal country claim is blank.
        if (string.IsNullOrWhiteSpace(userData.Country))
        {
            userData = userData with {Country = GetClaimValue(claims, OpenIdConnectClaimTypes.CompanyCountry)};
        }

        // Falls back to the UPN-based email claim when the email claim is blank.
        if (string.IsNullOrWhiteSpace(userData.Email))
        {
            userData = userData with { Email = GetClaimValue(claims, OpenIdConnectClaimTypes.UpnEmail) };
        }

        // The consent is set on this copy, so the instance passed to GetTelemetryConsentAsync is
        // left unchanged.
        var resultUserData = userData with { };

        var telemetryConsent = await _ApiServerService.GetTelemetryConsentAsync(userData).ConfigureAwait(false);
        resultUserData.TelemetryConsent = telemetryConsent;

        return resultUserData;
    }

    /// <summary>
    /// Sets the browser first, so the refresh below uses the call that also refreshes cookies; with
    /// no stored data, the refresh clears the session.
    /// </summary>
    private async Task InitializeBrowserAndRefreshTokenIntAsync(IWebBrowser browser)
    {
        _Logger.LogDebug("init browser {browser}", browser);
        _Browser = browser;

        var loginData = GetLoginDataFromRegistry();
        _Logger.LogDebug("start refresh of token");
        await RefreshAccessTokenAsync(loginData).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns a copy with the new consent only when the server call reports success; otherwise it
    /// returns an unchanged copy.
    /// </summary>
    private async Task<UserData?> ChangeTelemetryConsentAsync(TelemetryConsent telemetryConsent, UserData? authenticatedUser)
    {
        if (await _ApiServerService.SetTelemetryConsentAsync(telemetryConsent, authenticatedUser).ConfigureAwait(false))
        {
            return authenticatedUser with { TelemetryConsent = telemetryConsent };
        }

        return authenticatedUser with { };
    }

    /// <summary>
    /// Joins both names with a space and drops the missing part, so two empty names give an empty
    /// string.
    /// </summary>
    private static string FormatName(string firstName, string lastName)
    {
        if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
        {
            return string.Empty;
        }

        if (string.IsNullOrEmpty(firstName))
        {
            return lastName;
        }

        if (string.IsNullOrEmpty(lastName))
        {
            return firstName;
        }
        return $"{firstName} {lastName}";
    }

    private void ClearLoginData()
    {
        _Logger.LogInformation("Clearing login data");
        // LoggedOut is set first, so LogoutPending ends and later refreshes are no longer skipped.
        LoginExecutionState = LoginState.LoggedOut;
        // Writes an empty byte array, which GetLoginDataFromRegistry reads as no stored login.
        SetLoginDataToRegistry(null);

        _SettingsService.SetCookiesSettings(null);
        User = null;
        _RefreshTimer?.Dispose();
        _RefreshTimer = null;
    }

    /// <summary>
    /// Null login data gives a null user; otherwise the user is built from the claims and the
    /// access token turned into a SecureString.
    /// </summary>
    private async Task<UserData?> GetAuthenticatedUserAsync(OpenIdLoginData? loginData) => loginData is not null ? await GetUserDataAsync(loginData.UserClaims, loginData.AccessToken.ToSecureString()) : null;

    /// <summary>
    /// Schedules the next refresh. For example, a token that expires in 60 minutes gives 55
    /// minutes, which is 3,300,000 ms; one that expires in 3 minutes gives a negative value,
    /// clamped to 0, so the refresh fires at once.
    /// </summary>
    private void CheckAuthentication(OpenIdLoginData? loginData)
    {
        if (loginData == null)
        {
            return;
        }

        _Logger.LogDebug("AccessTokenExpiration: {accessTokenExpiration}, RefreshTokenExpiration: {refreshTokenExpiration}", loginData.AccessTokenExpiration, loginData.RefreshTokenExpiration);
        var timeFromNowUntilAccessTokenExpires = loginData.AccessTokenExpiration - DateTimeOffset.UtcNow;
        var timeUntilNextRefresh = (long)Math.Max(0, (timeFromNowUntilAccessTokenExpires - _RefreshTimerClockSkew).TotalMilliseconds);

        _Logger.LogDebug("Start refresh timer {timeUntilNextRefresh}", timeUntilNextRefresh);
        if (_RefreshTimer != null)
        {
            // An existing timer is replaced, since it would refresh with the login data it was
            // created with and not with these newer tokens.
            _RefreshTimer.Dispose();
        }

        // Timeout.Infinite as the period makes the timer one-shot.
        _RefreshTimer = new Timer(AccessTokenExpiredAsync, loginData, timeUntilNextRefresh, Timeout.Infinite);
    }

    /// <summary>
    /// Timer callback. The timer is disposed first so CheckAuthentication starts a new one, and the
    /// refresh uses the login data captured when the timer was scheduled.
    /// </summary>
    private async void AccessTokenExpiredAsync(object? loginData)
    {
        if (_RefreshTimer != null)
        {
            await _RefreshTimer.DisposeAsync();
            _RefreshTimer = null;
        }

        await RefreshAccessTokenAsync((OpenIdLoginData?) loginData).ConfigureAwait(false);
    }

    private async Task RefreshAccessTokenAsync(OpenIdLoginData? loginData)
    {
        // Skipped during a logout, and while the OpenID service is already refreshing, so
        // refreshes do not overlap.
        if (LoginExecutionState == LoginState.LogoutPending || _OpenIdService.IsRefreshing)
        {
            return;
        }

        if (_NetworkStateSettingsService.InternetConnectionState == NetworkState.Connected)
        {
            // If the login information changed, this call already cleared the stored token, so the
            // registry check below finds nothing and the session is cleared.
            var newConfig = await RefreshAzureAdConfigAsync().ConfigureAwait(false);
            if (newConfig is null)
            {
                _Options = null;
                _Logger.LogError("Can not retrieve azure AD configuration");
            }
            else if (_Options is null)
            {
                // Options are built only when missing; existing options are kept from one refresh
                // to the next.
                _Options = GetClientOptions(_Browser, newConfig.LoginInformation);
            }
        }
        else
        {
            _Options = null;
            _Logger.LogError("No internet connection");
        }

        // Without options, which means no connection, no configuration or incomplete login
        // information, or without stored login data, also when fetching the configuration has
        // just cleared it, the session cannot be refreshed, so it is cleared.
        if (_Options == null || loginData == null || GetLoginDataFromRegistry() == null)
        {
            ClearLoginData();
            return;
        }

        try
        {
            OpenIdLoginData refreshedLoginData;
            // Without a browser only the tokens are refreshed; with one, the browser cookies are
            // refreshed too and saved only when that succeeds.
            if (_Browser == null)
            {
                refreshedLoginData = await _OpenIdService.RefreshAccessTokenAsync(_Options, loginData).ConfigureAwait(false);
            }
            else
            {
                refreshedLoginData = await _OpenIdService.RefreshAccessTokenAndCookiesAsync(_Options, loginData).ConfigureAwait(false);
                if (refreshedLoginData.IsError)
                {
                    _Logger.LogError("Could not refresh access token and cookies");
                }
                else
                {
                    var cookies = await ((IWebBrowserInverse)_Browser!).GetCookiesAsync(string.Empty).ConfigureAwait(false);
                    _SettingsService.SetCookiesSettings(cookies);
                }
            }
            // On success the new token is stored, the user is rebuilt from its claims and the next
            // refresh is scheduled; the return skips the clear at the end.
            if (!refreshedLoginData.IsError)
            {
                SetLoginDataToRegistry(refreshedLoginData);
                User = await GetAuthenticatedUserAsync(refreshedLoginData);
                CheckAuthentication(refreshedLoginData);

                return;
            }

            // A refresh that returned an error tells the user the session expired and then falls
            // through to ClearLoginData.
            _NotificationService.AddNotification(
                new ExtendedNotificationData(
                    NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.MainWindow_SessionExpired_Title),
                    new ResourcesSerializableLocalizationData(LocalizationKey.MainWindow_SessionExpired_Message)),
                true);
        }
        catch (InvalidOperationException e)
        {
            // An InvalidOperationException from the refresh is logged, and the session is then
            // cleared below.
            _Logger.LogError(e, "Can not refresh access token");
        }

        ClearLoginData();
    }

    private static string GetClaimValue(IReadOnlyDictionary<string, object> claims, string valueName)
    {
        // A missing key, or a value that is not a string, gives an empty string, never null.
        return claims.TryGetValue(valueName, out var value) && value is string valueStr ? valueStr : string.Empty;
    }

    private void SetLoginDataToRegistry(OpenIdLoginData? loginData)
    {
        _Logger.LogDebug("Set login data to registry");

        // Null stores an empty array instead of removing the value; the key is the same one that
        // GetLoginDataFromRegistry opens under the current user.
        var data = loginData is null ? [] : _DataEncryptionService.EncryptLoginData(loginData);
        _RegistryService.SetValue($@"{_RegistryService.CurrentUser.Name}\SOFTWARE\Zenlelio\QualitySuite", "Token", data);
    }

    private OpenIdLoginData? GetLoginDataFromRegistry()
    {
        _Logger.LogDebug("Get login data from registry");

        using var qualitySuiteKey = _RegistryService.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite");
        // A missing key or value gives null, and an empty array is treated the same way.
        var bytes = (byte[]?)qualitySuiteKey?.GetValue("Token");
        if (bytes is not {Length: > 0})
        {
            return null;
        }

        // Data that cannot be decrypted is reported to telemetry and returned as null, which
        // callers treat as not signed in.
        var loginData = _DataEncryptionService.DecryptLoginData(bytes);
        if (loginData == null)
        {
            _TelemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of login from registry failed");
        }

        return loginData;
    }

    /// <summary>
    /// True only for a well-formed absolute URL that starts with the configured logout URL,
    /// ignoring letter case, so the logout URL with a query added also matches.
    /// </summary>
    public bool IsLogoutUrl(string urlToCheck)
    {
        if (string.IsNullOrWhiteSpace(urlToCheck) ||
            !Uri.IsWellFormedUriString(urlToCheck, UriKind.Absolute) ||
            string.IsNullOrWhiteSpace(_SettingsService.AzureAdConfig?.LoginInformation?.LogoutUrl))
        {
            return false;
        }

        return urlToCheck.StartsWith(_SettingsService.AzureAdConfig.LoginInformation.LogoutUrl, StringComparison.InvariantCultureIgnoreCase);
    }

    public OpenIdLoginData? GetLoginData() => GetLoginDataFromRegistry();

    /// <summary>
    /// Waits, polling every 50 ms without a limit, until an entry exists. It then returns the
    /// current time and every entry in effect from startTimestamp on. For example, with timestamps
    /// 100, 200 and 300, a start of 250 gives the entries 200 and 300, a start of 300 gives only
    /// 300, and a start of 50 gives null.
    /// </summary>
    public async Task<(long, IReadOnlyList<IAuthenticatedUserData>?)> GetTelemetryTimestampRangeAsync(long startTimestamp)
    {
        _Logger.LogTrace("Try to retrieve data of an authenticated user");

        // Wait for first entry
        while (_AuthenticatedUsersList.IsEmpty)
        {
            await Task.Delay(TimeSpan.FromMilliseconds(50)).ConfigureAwait(false);
        }

        var utcNow = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // Sorted on a snapshot, because the bag has no order and may still be growing.
        var authenticatedUsersList = _AuthenticatedUsersList.ToArray().OrderBy(data => data.Timestamp).ToList();
        if (authenticatedUsersList.Count == 0)
        {
            throw new Exception("_AuthenticatedUsersList can not be empty");
        }

        _Logger.LogTrace("Retrieve data of an authenticated user");
        if (authenticatedUsersList[0].Timestamp > startTimestamp)
        {
            return (utcNow, null);
        }

        var useIndex = authenticatedUsersList.Count - 1;
        // Walks back to the last entry stamped at or before the start, which was the one in effect
        // at that moment.
        while (useIndex >= 0 && authenticatedUsersList[useIndex].Timestamp > startTimestamp)
        {
            useIndex--;
        }

        return (utcNow, authenticatedUsersList.GetRange(useIndex, authenticatedUsersList.Count - useIndex));
    }

    /// <summary>
    /// Fetches the configuration and compares its login information with the one in the settings. A
    /// difference, including one side being null, clears the stored login, because tokens issued
    /// under other login settings are not reused.
    /// </summary>
    private async Task<IAzureAdConfig?> RefreshAzureAdConfigAsync()
    {
        var currentConfig = _SettingsService.AzureAdConfig;
        var newConfig = await _ApiServerService.GetAzureAdConfigurationAsync(true).ConfigureAwait(false);
        if (newConfig?.LoginInformation != currentConfig?.LoginInformation)
        {
            ClearLoginData();
        }

        return newConfig;
    }

    /// <summary>
    /// Backed by long so it can be kept in _LoginExecution; LoggedOut is 0, the field's default, so
    /// the service starts logged out.
    /// </summary>
    private enum LoginState : long
    {
        LoggedOut,
        Pending,
        Success,
        LogoutPending
    }
}
