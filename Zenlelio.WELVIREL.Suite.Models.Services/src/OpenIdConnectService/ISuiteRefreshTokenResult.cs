using System;

namespace Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService
{

  #region ISuiteRefreshTokenResult (Interface)

  /// <summary>
  /// Represents a token refresh result.
  /// </summary>
  interface ISuiteRefreshTokenResult
  {
    /// <summary>
    /// Gets a value indicating if the response contains an error.
    /// </summary>
    bool IsError { get; }

    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    string Error { get; set; }

    /// <summary>
    /// Gets or sets the error description.
    /// </summary>
    string ErrorDescription { get; set; }

    /// <summary>
    /// Gets or sets the identity token received from the refresh token grant.
    /// </summary>
    /// <value>
    /// The identity token.
    /// </value>
    string IdentityToken { get; set; }

    /// <summary>
    /// Gets or sets the access token received from the refresh token grant.
    /// </summary>
    /// <value>
    /// The access token.
    /// </value>
    string AccessToken { get; set; }

    /// <summary>
    /// Gets or sets the refresh token received from the refresh token grant.
    /// </summary>
    /// <value>
    /// The refresh token.
    /// </value>
    string RefreshToken { get; set; }

    /// <summary>
    /// Gets or sets the access token lifetime in seconds.
    /// </summary>
    /// <value>
    /// The expires in.
    /// </value>
    int ExpiresIn { get; set; }

    /// <summary>
    /// Gets or sets the access token expiration.
    /// </summary>
    /// <value>
    /// The access token expiration.
    /// </value>
    DateTimeOffset AccessTokenExpiration { get; set; }
  }

  #endregion
}
