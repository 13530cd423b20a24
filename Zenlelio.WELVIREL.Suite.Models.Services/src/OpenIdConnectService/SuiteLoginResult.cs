/*
 * Holds the outcome of a login as a plain settable object. One constructor reads every property of
 * a library LoginResult once. The others build an empty or error-only result without the library.
 * IsError is computed from Error on each read, so it follows later assignments to Error.
 */
using Duende.IdentityModel.Client;
using Duende.IdentityModel.OidcClient;


namespace Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService;

[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the IdentityModel.OidcClient.LoginResult class for mocking.")]
internal class SuiteLoginResult : ISuiteLoginResult
{
    #region Construction

    public SuiteLoginResult(LoginResult result)
    {
        // Properties are read once here, so later changes to the library result's properties are
        // not reflected in this object.
        Error = result.Error;
        ErrorDescription = result.ErrorDescription;
        User = result.User;
        AccessToken = result.AccessToken;
        IdentityToken = result.IdentityToken;
        RefreshToken = result.RefreshToken;
        AccessTokenExpiration = result.AccessTokenExpiration;
        AuthenticationTime = result.AuthenticationTime;
        RefreshTokenHandler = result.RefreshTokenHandler;
        TokenResponse = result.TokenResponse;
    }

    public SuiteLoginResult()
    {
    }

    /// <summary>
    /// Example: new SuiteLoginResult("access_denied") gives IsError true, with every token and user
    /// property left null.
    /// </summary>
    public SuiteLoginResult(string error)
    {
        Error = error;
    }

    public SuiteLoginResult(string error, string errorDescription)
    {
        Error = error;
        ErrorDescription = errorDescription;
    }

    #endregion

    #region Properties

    /// <summary>
    /// An Error that is null, empty or only whitespace counts as no error, so an Error of " " gives
    /// IsError false.
    /// </summary>
    public bool IsError => !string.IsNullOrWhiteSpace(Error);
    public string Error { get; set; }
    public string ErrorDescription { get; set; }
    public System.Security.Claims.ClaimsPrincipal User { get; set; }
    public string AccessToken { get; set; }
    public string IdentityToken { get; set; }
    public string RefreshToken { get; set; }
    /// <summary>
    /// Stays at default(DateTimeOffset) when the parameterless or error-only constructors are used.
    /// </summary>
    public DateTimeOffset AccessTokenExpiration { get; set; }
    public DateTimeOffset? AuthenticationTime { get; set; }
    public DelegatingHandler RefreshTokenHandler { get; set; }
    public TokenResponse TokenResponse { get; set; }

    #endregion
}
