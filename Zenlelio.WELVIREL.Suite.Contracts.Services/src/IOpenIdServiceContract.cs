namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>Service to perform Open ID Connect (OIDC) requests.</summary>
public interface IOpenIdServiceContract
{
    /// <summary>Performing a Server Flow of OpenID Connect (https://openid.net/specs/openid-connect-core-1_0.html#ServerFlow)</summary>
    /// <returns>the login result</returns>
    Task<Common.OpenIdLoginData> LoginAsync(OpenIdClientOptions loginOptions);

    /// <summary>Performing a Server Flow of OpenID Connect (https://openid.net/specs/openid-connect-core-1_0.html#ServerFlow)</summary>
    /// <returns>the login result</returns>
    Task<Common.OpenIdLoginData> RefreshAccessTokenAsync(OpenIdClientOptions loginOptions, Common.OpenIdLoginData loginData);

    /// <summary>Performing a Server Flow of OpenID Connect (https://openid.net/specs/openid-connect-core-1_0.html#ServerFlow)</summary>
    /// <returns>the login result</returns>
    Task<Common.OpenIdLoginData> RefreshAccessTokenAndCookiesAsync(OpenIdClientOptions loginOptions, Common.OpenIdLoginData loginData);

    /// <summary>Cancel Open ID Connect (OIDC) login.</summary>
    void CancelLogin();

    /// <summary>Gets a value indicating whether is refreshing.</summary>
    bool IsRefreshing { get; }
}
