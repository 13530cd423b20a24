/*
 * Drives OpenID Connect sign-in, token refresh and silent cookie refresh through a Duende
 * OidcClient, and turns each outcome into an OpenIdLoginData with a LoginResultType instead of
 * throwing. Login and both refresh paths first build a client in CreateOpenIdClientAsync, which
 * loads the discovery document and hands the options to the client factory.
 * ValidateAccessTokenAsync then checks the returned access token, and ExtractClaims flattens the
 * user claims into a dictionary. Interactive login keeps its CancellationTokenSource in a field,
 * so CancelLogin can cancel it from another call until LoginAsync disposes it. The nested Browser
 * adapts an IWebBrowser to the OidcClient browser contract: it completes a TaskCompletionSource
 * once navigation reaches the end URL, and it counts navigations so LoginAsyncInt can tell how far
 * a cancelled login had progressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.Client;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using Duende.IdentityModel.OidcClient.Results;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services.OpenIdClientFactoryService;
using Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Exported to the composition container under IOpenIdServiceContract; the importing constructor
/// receives every collaborator from that container.
/// </summary>
[Export(typeof(IOpenIdServiceContract))]
internal class OpenIdService : IOpenIdServiceContract
{
    #region Member Constants

    /// <summary>
    /// The roles key in the claims.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_ROLES_KEY = "roles";

    /// <summary>
    /// Key for ZID_CLAIMS_IDB in the user claims.
    /// </summary>
    internal const string ZID_CLAIMS_ZIB_KEY = "ZenlelioIdBase";

    /// <summary>
    /// Key for ZID_CLAIMS_IDC in the user claims.
    /// </summary>
    internal const string ZID_CLAIMS_ZIC_KEY = "ZenlelioIdContact";

    /// <summary>
    /// Key for ZID_CLAIMS_IDO in the user claims.
    /// </summary>
    internal const string ZID_CLAIMS_ZIO_KEY = "ZenlelioIdOrganisation";

    /// <summary>
    /// Key for ZID_CLAIMS_IDAP in the user claims.
    /// </summary>
    internal const string ZID_CLAIMS_ZIAP_KEY = "ZenlelioIdApplication";

    /// <summary>
    /// Key for ZID_CLAIMS_IDCF in the user claims.
    /// </summary>
    internal const string ZID_CLAIMS_ZICF_KEY = "ZenlelioIdCustomFields";

    /// <summary>
    /// The name prfix of the claim
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_NAME_FIRST_KEY = "firstName";

    /// <summary>
    /// The name postfix of the claim
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_NAME_LAST_KEY = "lastName";

    /// <summary>
    /// The email key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_EMAIL_KEY = "eMail";

    /// <summary>
    /// The user id key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_USER_ID_KEY = "accountId";

    /// <summary>
    /// The company key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_COMPANY_KEY = "dorveRio_Temp_Company";

    /// <summary>
    /// The department key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_DEPARTMENT_KEY = "department";

    /// <summary>
    /// The application key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_APPLICATION_KEY = "dorverio_application";

    /// <summary>
    /// The phone key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_PHONE_KEY = "phone";

    /// <summary>
    /// The country key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_COUNTRY_KEY = "country";

    /// <summary>
    /// The identity provider key in the claims of the ZID.
    /// Is section of user claims read during login.
    /// </summary>
    internal const string ZID_CLAIMS_IDENTITY_PROVIDER_KEY = "identityProvider";

    /// <summary>
    /// Keycloak returns this error (TKN006) during login, when the token is valid, but the date is in the future. Thus
    /// caused input validation error.
    /// </summary>
    private const string _TOKEN_NOT_YET_VALID = "token_not_yet_valid";

    /// <summary>
    /// Token-response fields that give the refresh-token lifetime in seconds. The first name is
    /// looked up, and the second only if the first is absent, both case-sensitively. Whichever
    /// value is found is added to the authentication time to get the refresh-token expiration.
    /// </summary>
    private const string _KEY_CLOAK_EXPIRATION_KEY = "refresh_token_expires_in";
    private const string _AZURE_AD_EXPIRATION_KEY = "refresh_expires_in";

    #endregion Member Constants

    #region Member Variables

    /// <summary>
    /// Used when structured claims are parsed in ExtractClaims. With date parsing turned off, claim
    /// values that look like dates stay as the exact strings the token carried instead of being
    /// converted to DateTime.
    /// </summary>
    private readonly JsonSerializerSettings _JsonSerializerSettings =
        new() { DateParseHandling = DateParseHandling.None };

    private readonly INotificationServiceContract _NotificationService;
    private readonly IHttpServiceContractExt _HttpServiceExt;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ConfigurationManagerFactoryService.IConfigurationManagerFactoryService _ConfigurationManagerFactoryService;
    private readonly IOpenIdClientFactoryService _OpenIdClientFactoryService;

    private readonly ILogger<OpenIdService> _Logger;
    /// <summary>
    /// Holds a value only while LoginAsync runs and is cleared in its finally block. CancelLogin
    /// reads this field, so a cancel issued when no login is running has no effect.
    /// </summary>
    private CancellationTokenSource _CancellationTokenSource;
    /// <summary>
    /// Backing store for IsRefreshing. It is 1 while RefreshAccessTokenAndCookiesAsync runs and 0
    /// otherwise; it is kept as a long so the thread-safe long helpers can read and exchange it.
    /// </summary>
    private long _IsRefreshing;

    #endregion Member Variables

    #region Constructor

    [ImportingConstructor]
    public OpenIdService(
        [Import] INotificationServiceContract notificationService,
        [Import] IHttpServiceContractExt httpServiceExt,
        [Import] ConfigurationManagerFactoryService.IConfigurationManagerFactoryService configurationManagerFactoryService,
        [Import] IOpenIdClientFactoryService openIdClientFactoryService,
        [Import] ILoggerFactory loggerFactory)
    {
        _NotificationService = notificationService;
        _HttpServiceExt = httpServiceExt;
        _ConfigurationManagerFactoryService = configurationManagerFactoryService;
        _OpenIdClientFactoryService = openIdClientFactoryService;
        _LoggerFactory = loggerFactory;

        // The service's own logger is created from the same factory that is later passed to the
        // OidcClient options and to each Browser.
        _Logger = new Logger<OpenIdService>(_LoggerFactory);

        _Logger.LogTrace("Service is started");
    }

    #endregion Constructor

    #region Interface IOpenIdServiceContract

    public bool IsRefreshing
    {
        // Compares the stored long with 1, so any caller can poll whether a silent cookie refresh
        // is currently in progress.
        get { return _IsRefreshing.GetLongThreadSafe() == 1L; }
        private set { _IsRefreshing.ExchangeLongThreadSafe(value ? 1L : 0L); }
    }

    /// <summary>
    /// Runs one interactive login. It creates a fresh cancellation source, builds the client and
    /// delegates to LoginAsyncInt. Cancellation, including a cancelled discovery request that
    /// GetDiscoveryDocumentAsync rethrows, becomes LoginCanceled; any other exception becomes
    /// LoginFailed. Callers therefore get an OpenIdLoginData rather than an exception.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Not possible to test external dependencies")]
    public async Task<OpenIdLoginData> LoginAsync(OpenIdClientOptions loginOptions)
    {
        // Replaces any earlier source. CancelLogin cancels whatever source is stored here at that
        // moment, and the same token flows into discovery and the client's login call.
        _CancellationTokenSource = new CancellationTokenSource();
        try
        {
            _Logger.LogInformation("Starting login attempt");

            var openIdClient = await CreateOpenIdClientAsync(loginOptions, _CancellationTokenSource.Token)
                .ConfigureAwait(false);
            // A null client, which means discovery failed, is handled inside LoginAsyncInt and
            // returned as LoginFailed.
            return await LoginAsyncInt(loginOptions, openIdClient, _CancellationTokenSource.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException ex)
        {
            _Logger.LogInformation(ex, "Login was canceled");
            return new OpenIdLoginData
            {
                IsError = true,
                Error = "Login was canceled",
                ResultType = LoginResultType.LoginCanceled,
            };
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Unexpected error occured during login");
            return new OpenIdLoginData
            {
                IsError = true,
                Error = "Unexpected error occured during login",
                ResultType = LoginResultType.LoginFailed
            };
        }
        finally
        {
            // Disposing and clearing the field closes the window in which CancelLogin can affect
            // this attempt. A cancel that coincides with disposal is absorbed by CancelLogin's
            // ObjectDisposedException handler.
            _CancellationTokenSource?.Dispose();
            _CancellationTokenSource = null;
        }
    }

    /// <summary>
    /// Exchanges the stored refresh token for new tokens without any browser, and catches no
    /// exceptions itself. User claims are replaced only when a refreshed identity token passes the
    /// client's validator; otherwise the previous claims are kept. Authentication time and
    /// refresh-token expiration are always copied from the incoming loginData.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Not possible to test external dependencies")]
    public async Task<OpenIdLoginData> RefreshAccessTokenAsync(OpenIdClientOptions loginOptions, OpenIdLoginData loginData)
    {
        _Logger.LogInformation("Starting refresh of access token");

        // Refresh has no cancellation source. A null client here means discovery returned nothing.
        var openIdClient = await CreateOpenIdClientAsync(loginOptions, CancellationToken.None)
            .ConfigureAwait(false);
        if (openIdClient == null)
        {
            _Logger.LogWarning("Could not refresh access token, Open-ID Connect client creation failed");
            return new OpenIdLoginData
            {
                IsError = true,
                Error = "Creation of Open-ID Connect client failed, during refresh",
                ResultType = LoginResultType.LoginFailed
            };
        }

        _Logger.LogTrace("Created open id client, starting refresh");

        var refreshResult = await openIdClient
            .RefreshTokenAsync(loginData.RefreshToken)
            .ConfigureAwait(false);

        _Logger.LogDebug("Refresh attempt isError: {isError}, error: {resultError}, access token expiration: {accessTokenExpiration}", refreshResult.IsError, refreshResult.Error, refreshResult.AccessTokenExpiration);

        // Starts from the old claims, so a missing or rejected identity token leaves the user info
        // unchanged instead of emptying it.
        var userClaims = loginData.UserClaims;

        if (!refreshResult.IsError && !string.IsNullOrWhiteSpace(refreshResult.IdentityToken))
        {
            var idTokenValidationResult = await openIdClient.Options.IdentityTokenValidator.ValidateAsync(
                refreshResult.IdentityToken, openIdClient.Options).ConfigureAwait(false);

            if (idTokenValidationResult.IsError)
            {
                _Logger.LogError("Can not refresh user info. Used old instead. Error: {error} Error Description: {errorDescription}", idTokenValidationResult.Error,
                    idTokenValidationResult.ErrorDescription);
            }
            else
            {
                _Logger.LogDebug("Successfully refreshed user info from ID token");
                userClaims = ExtractClaims(idTokenValidationResult.User.Claims);
            }
        }

        // Runs even when refreshResult.IsError is set. With validation enabled, an error result
        // without an access token cannot come back as Valid. With validation disabled, the refresh
        // error is passed through in the final object below.
        var accessTokenValidationResult = await ValidateAccessTokenAsync(refreshResult.AccessToken, loginOptions)
            .ConfigureAwait(false);
        if (accessTokenValidationResult != AccessTokenValidationResult.Valid)
        {
            // The not-yet-valid case gets its own result type, so callers can point at a local
            // clock problem rather than a generic rejection.
            if (accessTokenValidationResult == AccessTokenValidationResult.ValidationFailedSecurityTokenNotYetValid)
            {
                _Logger.LogWarning("Validation of access token failed during refresh, because the token is not yet valid. Access denied");
                return new OpenIdLoginData()
                {
                    IsError = true, Error = "Validation of access token failed during refresh, because the token is not yet valid",
                    ResultType = LoginResultType.ValidationFailedSecurityTokenNotYetValid
                };
            }
            _Logger.LogWarning("Validation of access token failed during refresh, access denied");
            return new OpenIdLoginData()
            {
                IsError = true, Error = "Validation of access token failed, during refresh",
                ResultType = LoginResultType.ValidationFailed
            };
        }

        // ResultType is not assigned here. The refresh error state is carried only by IsError and
        // Error.
        return new OpenIdLoginData
        {
            IsError = refreshResult.IsError,
            Error = refreshResult.Error,
            AccessToken = refreshResult.AccessToken,
            IdentityToken = refreshResult.IdentityToken,
            RefreshToken = refreshResult.RefreshToken,
            AccessTokenExpiration = refreshResult.AccessTokenExpiration,
            AuthenticationTime = loginData.AuthenticationTime,
            RefreshTokenExpiration = loginData.RefreshTokenExpiration,
            UserClaims = userClaims
        };
    }

    /// <summary>
    /// Performs a silent re-login through a hidden browser with prompt=none, relying on the
    /// provider's existing browser session, which renews both the session cookies and the tokens.
    /// IsRefreshing stays true for the whole call, including every early return, and is reset in
    /// finally. Unlike RefreshAccessTokenAsync, this path can pick up a new refresh-token
    /// expiration from the token response.
    /// </summary>
    public async Task<OpenIdLoginData> RefreshAccessTokenAndCookiesAsync(OpenIdClientOptions loginOptions, OpenIdLoginData loginData)
    {
        IsRefreshing = true;

        _Logger.LogInformation("Starting silent refresh of cookies and access token");

        try
        {
            // Works on a copy of the options with the proxy cleared. CreateOpenIdClientAsync
            // rewrites the authorize endpoint only when a proxy is set, so this silent request
            // goes to the discovered endpoint unchanged.
            var loginOptionsEdited = loginOptions with { AuthorizeEndpointProxy = null };

            var openIdClient = await CreateOpenIdClientAsync(loginOptionsEdited, CancellationToken.None)
                .ConfigureAwait(false);
            if (openIdClient == null)
            {
                _Logger.LogWarning("Could not refresh cookies and access token, Open-ID Connect client creation failed");
                return new OpenIdLoginData
                {
                    IsError = true,
                    Error = "Creation of Open-ID Connect client failed, during refresh of cookies and access token",
                    ResultType = LoginResultType.LoginFailed
                };
            }

            _Logger.LogTrace("Created open id client, starting refresh of cookies and access token");

            var loginRequest = new LoginRequest();
            if (loginOptions.UseResponseModeFormPost)
            {
                // Asks the provider to return the authorization response as a posted form; Browser
                // then reads it from the request body.
                loginRequest.FrontChannelExtraParameters.Add("response_mode", "form_post", ParameterReplaceBehavior.All);
            }
            // prompt=none makes the provider answer without showing any page, so the hidden
            // browser can finish on its own.
            loginRequest.FrontChannelExtraParameters.Add("prompt", "none", ParameterReplaceBehavior.All); //silent means no UI and result is available in the navigated url
            // Hidden mode keeps the silent refresh invisible to the user.
            loginRequest.BrowserDisplayMode = DisplayMode.Hidden;

            var loginResult = await openIdClient.LoginAsync(loginRequest)
                .ConfigureAwait(false);

            if (loginResult.IsError)
            {
                _Logger.LogWarning("Refresh of cookies and token failed. Error: {resultError}", loginResult.Error);
                return new OpenIdLoginData
                {
                    IsError = true,
                    Error = loginResult.Error,
                    ResultType = LoginResultType.LoginFailed
                };
            }

            _Logger.LogDebug("Refresh of cookies and token was successful, access token expiration: {accessTokenExpiration}", loginResult.AccessTokenExpiration);

            var userClaims = loginData.UserClaims;
            // IsError is false at this point because error results returned above. The
            // identity-token handling matches the refresh-token path.
            if (!loginResult.IsError && !string.IsNullOrWhiteSpace(loginResult.IdentityToken))
            {
                var idTokenValidationResult = await openIdClient.Options.IdentityTokenValidator.ValidateAsync(
                    loginResult.IdentityToken, openIdClient.Options).ConfigureAwait(false);

                if (idTokenValidationResult.IsError)
                {
                    _Logger.LogError("Can not refresh user info. Used old instead. Error: {error} Error Description: {errorDescription}", idTokenValidationResult.Error,
                        idTokenValidationResult.ErrorDescription);
                }
                else
                {
                    _Logger.LogDebug("Successfully refreshed user info from ID token");
                    userClaims = ExtractClaims(idTokenValidationResult.User.Claims);
                }
            }

            // A not-yet-valid token is reported with its dedicated type, exactly as in
            // RefreshAccessTokenAsync.
            var accessTokenValidationResult = await ValidateAccessTokenAsync(loginResult.AccessToken, loginOptions)
                .ConfigureAwait(false);
            if (accessTokenValidationResult != AccessTokenValidationResult.Valid)
            {
                if (accessTokenValidationResult == AccessTokenValidationResult.ValidationFailedSecurityTokenNotYetValid)
                {
                    _Logger.LogWarning("Validation of access token failed during refresh, because the token is not yet valid. Access denied");
                    return new OpenIdLoginData()
                    {
                        IsError = true, Error = "Validation of access token failed during refresh, because the token is not yet valid",
                        ResultType = LoginResultType.ValidationFailedSecurityTokenNotYetValid
                    };
                }
                _Logger.LogWarning("Validation of access token failed during refresh of cookies and access token, access denied");
                return new OpenIdLoginData()
                {
                    IsError = true, Error = "Validation of access token failed, during refresh of cookies and access token",
                    ResultType = LoginResultType.ValidationFailed
                };
            }

            // Stays null when the token response lacks both lifetime fields or the authentication
            // time is missing. The previous expiration is then reused in the result.
            DateTimeOffset? refreshTokenExpirationTime = null;

            if (loginResult.TokenResponse != null)
            {
                if (!string.IsNullOrWhiteSpace(loginResult.TokenResponse.Json.ToString()))
                {
                    // The raw JSON text of the token response is re-parsed as a JObject, so the
                    // provider-specific lifetime field can be looked up by name.
                    var tokenResponseJson = JObject.Parse(loginResult.TokenResponse.Json.ToString());
                    if (!tokenResponseJson.TryGetValue(_KEY_CLOAK_EXPIRATION_KEY, StringComparison.InvariantCulture, out var refreshTokenExpirationJToken))
                    {
                        tokenResponseJson.TryGetValue(_AZURE_AD_EXPIRATION_KEY, StringComparison.InvariantCulture, out refreshTokenExpirationJToken);
                    }

                    if (refreshTokenExpirationJToken != null)
                    {
                        if (loginResult.AuthenticationTime.HasValue)
                        {
                            // The lifetime is read as whole seconds. For example, authentication
                            // time T with a value of 1800 gives an expiration of T plus 30
                            // minutes.
                            var refreshTokenSeconds = refreshTokenExpirationJToken.Value<long>();
                            refreshTokenExpirationTime = loginResult.AuthenticationTime.Value.AddSeconds(refreshTokenSeconds);
                            _Logger.LogDebug("Refresh token expiration time: {refreshTokenExpirationTime}", refreshTokenExpirationTime);
                        }
                    }
                }
            }

            // AuthenticationTime keeps the original login's value, while the tokens and
            // access-token expiration come from the silent login.
            return new OpenIdLoginData
            {
                IsError = loginResult.IsError,
                Error = loginResult.Error,
                AccessToken = loginResult.AccessToken,
                IdentityToken = loginResult.IdentityToken,
                RefreshToken = loginResult.RefreshToken,
                AccessTokenExpiration = loginResult.AccessTokenExpiration,
                RefreshTokenExpiration = refreshTokenExpirationTime ?? loginData.RefreshTokenExpiration,
                AuthenticationTime = loginData.AuthenticationTime,
                UserClaims = userClaims
            };
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Cancels the source stored by the running LoginAsync, if there is one. That token is the one
    /// passed to discovery and to the client's LoginAsync, and both the exception handler and the
    /// UserCancel branch report LoginCanceled.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Not possible to test external dependencies")]
    public void CancelLogin()
    {
        try
        {
            _Logger.LogDebug("Cancelling current login attempt");
            _CancellationTokenSource?.Cancel();
        }
        catch (ObjectDisposedException)
        {
            // The source can be disposed between the null check and Cancel when LoginAsync
            // finishes at the same time.
            _Logger.LogDebug("Cancelling login for already disposed token not possible");
        }
    }

    #endregion Interface IOpenIdServiceContract

    #region Private Methods
    /// <summary>
    /// Performs the interactive authorization request and maps the client result in a fixed order:
    /// null client, not-yet-valid token error, user cancel, then access-token validation and
    /// refresh-token expiry for a successful response with a token response. Any other client error
    /// reaches the final object as LoginFailed, together with whatever tokens and claims the result
    /// carries.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Not possible to test all external dependencies")]
    private async Task<OpenIdLoginData> LoginAsyncInt(OpenIdClientOptions loginOptions, ISuiteOidcClient openIdClient, CancellationToken cancellationToken)
    {
        if (openIdClient == null)
        {
            return new OpenIdLoginData
            {
                IsError = true,
                Error = "Creation of Open-ID Connect client failed, during login",
                ResultType = LoginResultType.LoginFailed
            };
        }

        _Logger.LogTrace("Created open id client, starting login");

        var loginRequest = new LoginRequest();

        if (loginOptions.UseResponseModeFormPost)
        {
            loginRequest.FrontChannelExtraParameters.Add("response_mode", "form_post", ParameterReplaceBehavior.All);
        }

        var loginResult = await openIdClient.LoginAsync(loginRequest, cancellationToken).ConfigureAwait(false);

        _Logger.LogDebug("Login attempt isError: {isError}, error: {resultError} {errorDesc}, access token expiration: {accessTokenExpiration}", loginResult.IsError, loginResult.Error, loginResult.ErrorDescription,
            loginResult.AccessTokenExpiration);

        // The marker is matched as a substring of Error, ignoring case, so it is found even inside
        // a longer message.
        if (loginResult.IsError && loginResult.Error.Contains(_TOKEN_NOT_YET_VALID, StringComparison.InvariantCultureIgnoreCase))
        {
            //because the token is valid, but not in time, we return an error to give feedback about an invalid local time

            return new OpenIdLoginData
            {
                IsError = true,
                Error = "Validation of access token failed, because the token is not yet valid",
                ResultType = LoginResultType.ValidationFailedSecurityTokenNotYetValid
            };
        }

        // A browser cancel arrives as the text of BrowserResultType.UserCancel in Error, and that
        // text is compared ignoring case.
        if (string.Equals(loginResult.Error, BrowserResultType.UserCancel.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
            // Options.Browser is the Browser built in CreateOpenIdClientAsync. LoginStarted is
            // true only after more than four navigations since the last return to the start URL,
            // so a cancel before that point gives LoginCanceled without a warning notification.
            if (((Browser)openIdClient.Options.Browser).LoginStarted)
            {
                _NotificationService.AddNotification(
                    new ExtendedNotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.CloseSetupLoginAbortTitle),
                        new ResourcesSerializableLocalizationData(LocalizationKey.CloseSetupLoginAbortMessage)), true);
            }

            return new OpenIdLoginData
            {
                IsError = true,
                Error = loginResult.Error,
                ResultType = LoginResultType.LoginCanceled
            };
        }

        // Remains MinValue when the response lacks both lifetime fields or the authentication
        // time, or when the login failed, so callers see no usable expiry.
        var refreshTokenExpirationTime = DateTimeOffset.MinValue;

        if (!loginResult.IsError && loginResult.TokenResponse != null)
        {
            _Logger.LogInformation("Login successful, validating access token: {validateAccessToken}", loginOptions.ValidateAccessToken);

            // During interactive login a not-yet-valid token is reported as plain
            // ValidationFailed. Only the refresh paths distinguish it.
            var accessTokenValidationResult = await ValidateAccessTokenAsync(loginResult.AccessToken, loginOptions).ConfigureAwait(false);
            if (accessTokenValidationResult != AccessTokenValidationResult.Valid)
            {
                _Logger.LogWarning("Validation of access token failed, access denied");

                return new OpenIdLoginData()
                {
                    IsError = true, Error = "Validation of access token failed",
                    ResultType = LoginResultType.ValidationFailed
                };
            }

            var tokenResponseJson = JObject.Parse(loginResult.TokenResponse.Json.ToString());

            if (!tokenResponseJson.TryGetValue(_KEY_CLOAK_EXPIRATION_KEY, StringComparison.InvariantCulture, out var refreshTokenExpirationJToken))
            {
                //check azure ad
                tokenResponseJson.TryGetValue(_AZURE_AD_EXPIRATION_KEY, StringComparison.InvariantCulture, out refreshTokenExpirationJToken);
            }

            if (refreshTokenExpirationJToken != null)
            {
                if (loginResult.AuthenticationTime.HasValue)
                {
                    var refreshTokenSeconds = refreshTokenExpirationJToken.Value<long>();
                    refreshTokenExpirationTime = loginResult.AuthenticationTime.Value.AddSeconds(refreshTokenSeconds);
                    _Logger.LogDebug("Refresh token expiration time: {refreshTokenExpirationTime}", refreshTokenExpirationTime);
                }
            }
        }

        // Claims are extracted even after an error; when there is no user, the result is an empty
        // dictionary.
        var userClaims = ExtractClaims(loginResult.User?.Claims);

        return new OpenIdLoginData
        {
            IsError = loginResult.IsError,
            Error = loginResult.Error,
            ResultType = loginResult.IsError ? LoginResultType.LoginFailed : LoginResultType.Success,
            AccessToken = loginResult.AccessToken,
            IdentityToken = loginResult.IdentityToken,
            RefreshToken = loginResult.RefreshToken,
            AccessTokenExpiration = loginResult.AccessTokenExpiration,
            RefreshTokenExpiration = refreshTokenExpirationTime,
            AuthenticationTime = loginResult.AuthenticationTime,
            UserClaims = userClaims
        };
    }

    /// <summary>
    /// Validates the access token as a JWT against the issuer and signing keys from the authority's
    /// discovery document, checking its lifetime but not its audience. It returns Valid at once
    /// when validation is switched off. Only a SecurityTokenNotYetValidException maps to the
    /// dedicated not-yet-valid result; every other failure or exception, including a malformed
    /// authority, maps to ValidationFailed.
    /// </summary>
    private async Task<AccessTokenValidationResult> ValidateAccessTokenAsync(string authToken, OpenIdClientOptions loginOptions)
    {
        if (!loginOptions.ValidateAccessToken)
        {
            return AccessTokenValidationResult.Valid;
        }

        try
        {
            var authUri = new Uri(loginOptions.Authority);
            var openIdConfigurationUrl = $"{authUri.Scheme}://{authUri.Authority}{authUri.AbsolutePath.TrimEnd('/')}/.well-known/openid-configuration{authUri.Query}";

            // A configuration manager is requested from the factory service for each validation;
            // whatever caching applies is decided there.
            var openIdConfigurationManager = _ConfigurationManagerFactoryService.CreateOpenIdConfigurationManager(openIdConfigurationUrl);
            var config = await openIdConfigurationManager.GetConfigurationAsync(CancellationToken.None)
                .ConfigureAwait(false);

            // The issuer must match the discovered issuer, the signature must verify with one of
            // the discovered keys, and the token must be inside its validity window.
            var validationParam = new TokenValidationParameters()
            {
                ValidateAudience = false,
                ValidateIssuer = true,
                ValidIssuer = config.Issuer,
                IssuerSigningKeys = config.SigningKeys,
                ValidateLifetime = true
            };

            var authTokenHandler = new JwtSecurityTokenHandler();
            var validationResult = await authTokenHandler.ValidateTokenAsync(authToken, validationParam)
                .ConfigureAwait(false);

            if (validationResult.IsValid)
            {
                _Logger.LogInformation("Access token successfully validated");
                return AccessTokenValidationResult.Valid;
            }

            // Separating this exception lets the refresh paths report a clock skew instead of a
            // plain rejection.
            if (validationResult.Exception is SecurityTokenNotYetValidException notYetValidException)
            {
                _Logger.LogError(notYetValidException, "Validation of access token failed. The token is not valid yet");
                return AccessTokenValidationResult.ValidationFailedSecurityTokenNotYetValid;
            }

            _Logger.LogError(validationResult.Exception, "Validation of access token failed");
            return AccessTokenValidationResult.ValidationFailed;
        }
        catch (UriFormatException ex)
        {
            _Logger.LogError(ex, "Login Authority has an invalid format");
            return AccessTokenValidationResult.ValidationFailed;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "General error while validating access token");
            return AccessTokenValidationResult.ValidationFailed;
        }
    }

    /// <summary>
    /// Flattens claims into the UserClaims dictionary. Role claims are gathered into one string
    /// array under the roles key. The five structured claim types each carry a JSON object whose
    /// top-level properties become separate type/property entries. Every other claim is stored
    /// under its type. A duplicate key keeps the first value and logs an error, and null input
    /// gives an empty dictionary.
    /// </summary>
    private Dictionary<string, object> ExtractClaims(IEnumerable<Claim> claims)
    {
        var claimData = new Dictionary<string, object>();

        if (claims != null)
        {
            var roles = new List<string>();

            foreach (var claim in claims)
            {
                if (claim.Type == ZID_CLAIMS_ROLES_KEY)
                {
                    roles.Add(claim.Value);
                }
                else if (claim.Type == ZID_CLAIMS_ZIB_KEY ||
                         claim.Type == ZID_CLAIMS_ZIC_KEY ||
                         claim.Type == ZID_CLAIMS_ZIO_KEY ||
                         claim.Type == ZID_CLAIMS_ZIAP_KEY ||
                         claim.Type == ZID_CLAIMS_ZICF_KEY)
                {
                    // For example, a ZID_CLAIMS_ZIC_KEY claim whose value is {"a":"1","b":"2"}
                    // yields two entries, keyed by the claim type followed by /a and /b, with the
                    // values "1" and "2".
                    var jsonObject = JsonConvert.DeserializeObject<JObject>(claim.Value, _JsonSerializerSettings);

                    var properties = jsonObject.Properties();

                    foreach (var p in properties)
                    {
                        // Each property value is read as a string with Value<string>() before it
                        // is stored.
                        if (!claimData.TryAdd($"{claim.Type}/{p.Name}", p.Value.Value<string>()))
                        {
                            _Logger.LogError("The claim '{type}' already exists in the dictionary and will be skipped", claim.Type + "/" + p.Name);
                        }
                    }
                }
                else
                {
                    if (!claimData.TryAdd(claim.Type, claim.Value))
                    {
                        _Logger.LogError("The claim '{type}' already exists in the dictionary and will be skipped", claim.Type);
                    }
                }
            }

            // Roles are added once after the loop, so all role claims end up in a single array. No
            // roles entry is made when there are none.
            if (roles.Count > 0)
            {
                if (!claimData.TryAdd(ZID_CLAIMS_ROLES_KEY, roles.ToArray()))
                {
                    _Logger.LogError("The claim '{type}' already exists in the dictionary and will be skipped", ZID_CLAIMS_ROLES_KEY);
                }
            }
        }

        return claimData;
    }

    /// <summary>
    /// Maps OpenIdClientOptions onto Duende OidcClientOptions and asks the client factory for the
    /// client. It returns null only when discovery is needed and GetDiscoveryDocumentAsync returns
    /// null. A cancelled discovery propagates as OperationCanceledException to the caller.
    /// </summary>
    private async Task<ISuiteOidcClient> CreateOpenIdClientAsync(OpenIdClientOptions loginOptions, CancellationToken cancellationToken)
    {
        // The caller's web browser is wrapped in the nested Browser. The client's HTTP calls use
        // the shared HTTP service with the OpenId client type and the library's backchannel
        // timeout converted to milliseconds.
        var options = new OidcClientOptions
        {
            Authority = loginOptions.Authority,
            ClientId = loginOptions.ClientId,
            ClientSecret = loginOptions.ClientSecret,
            LoadProfile = loginOptions.LoadProfile,
            Scope = loginOptions.Scope,
            RedirectUri = loginOptions.RedirectUri,
            Browser = loginOptions.Browser != null ? new Browser(loginOptions.Browser, _LoggerFactory) : null,
            IdentityTokenValidator = new NoValidationIdentityTokenValidator(),
            LoggerFactory = _LoggerFactory,
            HttpClientFactory = oidcOptions => _HttpServiceExt
                .CreateClient(HttpClientType.OpenId, (int)oidcOptions.BackchannelTimeout.TotalMilliseconds)
                .UsingHttpClient(httpClient => httpClient)
        };

        // Without a browser, a 200 ms browser timeout replaces the library default; with a
        // browser, the default is kept.
        options.BrowserTimeout = loginOptions.Browser != null ? options.BrowserTimeout : TimeSpan.FromMilliseconds(200);
        // The token issuer must match the issuer named in the provider information.
        options.Policy.ValidateTokenIssuerName = true;

        // Discovery and the proxy rewrite run only when the caller supplies no provider
        // information.
        if (loginOptions.ProviderInformation == null)
        {
            var discoveryDocument = await GetDiscoveryDocumentAsync(loginOptions, cancellationToken).ConfigureAwait(false);
            if (discoveryDocument == null)
            {
                return null;
            }

            var authorizeEndpoint = discoveryDocument.AuthorizeEndpoint;
            if (!string.IsNullOrWhiteSpace(authorizeEndpoint) && !string.IsNullOrWhiteSpace(loginOptions.AuthorizeEndpointProxy))
            {
                var authorizeUri = new Uri(authorizeEndpoint);
                // Puts the real endpoint's host and path behind the proxy base. For example, a
                // proxy "p/" and an endpoint with authority "idp:8443" and path and query
                // "/auth?x=1" give "p/idp:8443/auth?x=1".
                authorizeEndpoint = loginOptions.AuthorizeEndpointProxy.TrimEnd('/') + "/" + authorizeUri.Authority + authorizeUri.PathAndQuery;
            }

            // Only the authorize endpoint may be rewritten; the token, user-info and other
            // endpoints are taken from discovery unchanged.
            options.ProviderInformation = new ProviderInformation
            {
                IssuerName = discoveryDocument.Issuer,
                KeySet = discoveryDocument.KeySet,
                AuthorizeEndpoint = authorizeEndpoint,
                PushedAuthorizationRequestEndpoint = discoveryDocument.PushedAuthorizationRequestEndpoint,
                TokenEndpoint = discoveryDocument.TokenEndpoint,
                EndSessionEndpoint = discoveryDocument.EndSessionEndpoint,
                UserInfoEndpoint = discoveryDocument.UserInfoEndpoint,
                TokenEndPointAuthenticationMethods = discoveryDocument.TokenEndpointAuthenticationMethodsSupported
            };
        }

        return _OpenIdClientFactoryService.CreateOpenIdClient(options);
    }

    /// <summary>
    /// Returns null, with a log entry, for a missing authority, an unparsable issuer or authority,
    /// an error response, or any unexpected exception. Cancellation is rethrown so LoginAsync can
    /// report LoginCanceled.
    /// </summary>
    private async Task<DiscoveryDocumentResponse> GetDiscoveryDocumentAsync(OpenIdClientOptions loginOptions, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(loginOptions?.Authority))
        {
            _Logger.LogDebug("Login options or authority are empty");
            return null;
        }

        var discoveryRequest = new DiscoveryDocumentRequest { Address = loginOptions.Authority };

        // When an issuer is configured, the discovery policy expects that issuer name and accepts
        // endpoints under either the authority's or the issuer's scheme and host, even when the
        // two hosts differ.
        if (loginOptions.Issuer != null)
        {
            try
            {
                discoveryRequest.Policy.Authority = loginOptions.Issuer;
                var authorityUri = new Uri(loginOptions.Authority);
                var issuerUri = new Uri(loginOptions.Issuer);
                discoveryRequest.Policy.AdditionalEndpointBaseAddresses.Add(authorityUri.Scheme + "://" + authorityUri.Authority);
                discoveryRequest.Policy.AdditionalEndpointBaseAddresses.Add(issuerUri.Scheme + "://" + issuerUri.Authority);
            }
            catch (UriFormatException ex)
            {
                _Logger.LogError(ex, "Could not load discovery document. Invalid issuer uri or authority uri");
                return null;
            }
        }

        try
        {
            // Discovery uses its own 30 second timeout and the caller's cancellation token.
            var discoveryDocument = await _HttpServiceExt
                .CreateClient(HttpClientType.OpenId, (int)TimeSpan.FromSeconds(30).TotalMilliseconds)
                .GetDiscoveryDocumentAsync(discoveryRequest, cancellationToken)
                .ConfigureAwait(false);

            if (discoveryDocument.IsError)
            {
                _Logger.LogError(discoveryDocument.Exception, "Error loading discovery document: {errorType} - {statusCode} - {error}",
                    discoveryDocument.ErrorType.ToString(), discoveryDocument.HttpStatusCode.ToString(), discoveryDocument.Error);
                return null;
            }

            _Logger.LogDebug("Successfully loaded discovery document");
            return discoveryDocument;
        }
        catch (OperationCanceledException ex)
        {
            _Logger.LogWarning(ex, "Could not load discovery document. The request was canceled");
            throw;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Could not load discovery document. An unexpected error occured");
            return null;
        }
    }

    /// <summary>
    /// Adapts an IWebBrowser to the OidcClient IBrowser contract. Options, the result source and
    /// the redirect counter are fields shared with the event handlers, so one instance serves one
    /// InvokeAsync at a time. The result is produced by OnWebResourceRequested once the browser URL
    /// reaches the end URL, or as UserCancel on cancellation.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Not possible to test external dependencies")]
    internal sealed class Browser : IBrowser
    {
        #region Member Constants

        /// <summary>
        /// LoginStarted becomes true only when the navigation count exceeds this value, that is,
        /// from the fifth counted navigation on.
        /// </summary>
        private const int _REDIRECT_THRESHOLD_VALUE = 4;

        #endregion Member Constants

        #region Member Variables

        private readonly IWebBrowser _WebBrowser;
        private readonly ILogger<Browser> _Logger;

        /// <summary>
        /// Counts navigations since the last navigation to a start-URL address that happened while
        /// no result existed.
        /// </summary>
        private int _RedirectCount;
        private BrowserOptions _Options;
        private TaskCompletionSource<BrowserResult> _Tcs;

        #endregion Member Variables

        #region Constuctor

        public Browser(IWebBrowser webBrowser, ILoggerFactory loggerFactory)
        {
            _WebBrowser = webBrowser;
            _Logger = new Logger<Browser>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        }

        #endregion Constuctor

        #region Interface IBrowser

        /// <summary>
        /// Stores the options and a fresh result source, initializes the browser, subscribes the
        /// handlers and navigates to the start URL. It then waits for a result and unsubscribes
        /// before returning it.
        /// </summary>
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            _Options = options;
            _Tcs = new TaskCompletionSource<BrowserResult>();

            // An initialization failure is only logged, and navigation is attempted anyway.
            var initializedTask = _WebBrowser.InitializeAsync();
            if (initializedTask != null)
            {
                try
                {
                    await initializedTask;
                }
                catch (Exception ex)
                {
                    _Logger.LogError(ex, "Not possible to initialize browser");
                }
            }

            _Logger.LogDebug("Starting open id browser navigation for login");

            // The counter is reset before navigation begins, so LoginStarted reflects only this
            // invocation.
            _RedirectCount = 0;
            _WebBrowser.NavigationStarting += OnWebBrowserNavigationStarting;
            _WebBrowser.WebResourceRequested += OnWebResourceRequested;
            // Assigning Url starts the navigation that raises the subscribed events.
            _WebBrowser.Url = options.StartUrl;

            var result = await WaitForCompletion(cancellationToken).ConfigureAwait(false);

            _Logger.LogDebug("Finished open id browser navigation for login with IsError:{isError}, error:{error}", result.IsError, result.Error);

            // Unsubscribing stops later navigations from touching this finished result source.
            _WebBrowser.WebResourceRequested -= OnWebResourceRequested;
            _WebBrowser.NavigationStarting -= OnWebBrowserNavigationStarting;

            return result;
        }

        #endregion Interface IBrowser

        #region Public Properties

        /// <summary>
        /// For example, opening the start page and then navigating through five further pages gives
        /// a count of 5, which is greater than 4, so this is true.
        /// </summary>
        public bool LoginStarted => _RedirectCount > _REDIRECT_THRESHOLD_VALUE;

        #endregion Public Properties

        #region Event Handler

        /// <summary>
        /// Produces the browser result once the current URL starts with the end URL and no result
        /// exists yet. It returns true only when it completed the result.
        /// </summary>
        private bool OnWebResourceRequested(WebResourceRequestedEventArgs args)
        {
            if (!_WebBrowser.Url.StartsWith(_Options.EndUrl, StringComparison.InvariantCulture) || _Tcs.Task.IsCompleted)
            {
                return false;
            }

            // for the authorization code flow, we want to keep the items
            // on the query string. for implicit flow, the end url will
            // include parameters on the fragment, so we want to keep the
            // fragment.
            var queryOrFragmentIndex = _WebBrowser.Url.IndexOfAny(new[] { '?', '#' });
            // A query or fragment on the end URL means the response is carried in the URL itself,
            // so the whole URL becomes the response.
            if (queryOrFragmentIndex >= 0)
            {
                //has a fragment so assume implict flow, so stop processing and return this
                _Logger?.LogInformation("Navigated to end url using fragment or query response: {endUrl}", _Options.EndUrl);
                _Tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = _WebBrowser.Url });

                return true;
            }

            //for form post we need to look at the response content
            if (args.Content != null)
            {
                // For form_post, the request body holds the response. A read failure completes
                // with UnknownError, so the login does not wait indefinitely.
                try
                {
                    using (var reader = new StreamReader(args.Content))
                    {
                        var formPostResponse = reader.ReadToEnd();
                        _Tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = formPostResponse });
                    }
                }
                catch (Exception ex)
                {
                    _Logger?.LogError(ex, "Could not read content from OpenId Connect form_post");
                    _Tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.UnknownError });
                }

                _Logger?.LogInformation("Navigated to end url using form_post response: {endUrl}", _Options.EndUrl);

                return true;
            }

            // At the end URL with no query, fragment or body, nothing is completed, so a later
            // request can still supply the result.
            return false;
        }

        #endregion Event Handler

        #region Private Methods

        /// <summary>
        /// Polls every 100 ms on a separate task until a result exists or cancellation is
        /// requested. On cancellation, UserCancel is set if there is no result yet, and the method
        /// returns whatever the result source holds.
        /// </summary>
        private async Task<BrowserResult> WaitForCompletion(CancellationToken cancellationToken)
        {
            await Task.Factory.StartNew(async () =>
            {
                while (!_Tcs.Task.IsCompleted && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        // Delay throws when the token is cancelled mid-wait, and the cancel is
                        // then reported as UserCancel.
                        _Tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
                    }
                }
            }, cancellationToken);

            // Sets UserCancel here too if cancellation is observed and no result has been produced
            // yet.
            if (cancellationToken.IsCancellationRequested)
            {
                if (!_Tcs.Task.IsCompleted)
                {
                    _Tcs.SetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
                }
            }

            return await _Tcs.Task;
        }

        /// <summary>
        /// Each navigation increments the counter, and a navigation back to the start URL before
        /// completion resets it. LoginStarted therefore measures progress away from the last start
        /// page.
        /// </summary>
        private void OnWebBrowserNavigationStarting(WebBrowserNavigationStartingEventArgs e)
        {
            _RedirectCount++;

            _Logger.LogDebug("Starting browser navigation to next page");

            // The start URL is matched by prefix, case-sensitively.
            if (e.Uri.StartsWith(_Options.StartUrl, StringComparison.InvariantCulture))
            {
                if (!_Tcs.Task.IsCompleted)
                {
                    _RedirectCount = 0;
                }
            }
        }

        #endregion Private Methods
    }

    #endregion Private Methods
}
