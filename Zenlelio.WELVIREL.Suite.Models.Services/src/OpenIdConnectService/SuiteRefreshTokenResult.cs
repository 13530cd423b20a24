/*
 * Takes a snapshot of a library RefreshTokenResult in a settable object. The constructor reads
 * each property once, and IsError is recomputed from Error on every read.
 */
using Duende.IdentityModel.OidcClient.Results;

namespace Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService;

/// <summary>
/// Error and ErrorDescription are copied from the library result, so a wrapped result reports
/// IsError true when the library result failed.
/// </summary>
[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the IdentityModel.OidcClient.Result.RefreshTokenResult class for mocking.")]
internal class SuiteRefreshTokenResult : ISuiteRefreshTokenResult
{
    #region Construction

    public SuiteRefreshTokenResult(RefreshTokenResult result)
    {
        Error = result.Error;
        ErrorDescription = result.ErrorDescription;
        IdentityToken = result.IdentityToken;
        AccessToken = result.AccessToken;
        RefreshToken = result.RefreshToken;
        // ExpiresIn keeps the library's raw integer next to the absolute AccessTokenExpiration,
        // and the two are not checked against each other here.
        ExpiresIn = result.ExpiresIn;
        AccessTokenExpiration = result.AccessTokenExpiration;
    }

    #endregion

    #region Properties

    /// <summary>
    /// An Error that is null, empty or whitespace means success. Assigning Error later changes
    /// IsError to match.
    /// </summary>
    public bool IsError => !string.IsNullOrWhiteSpace(Error);
    public string Error { get; set; }
    public string ErrorDescription { get; set; }
    public string IdentityToken { get; set; }
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public int ExpiresIn { get; set; }
    public DateTimeOffset AccessTokenExpiration { get; set; }

    #endregion
}
