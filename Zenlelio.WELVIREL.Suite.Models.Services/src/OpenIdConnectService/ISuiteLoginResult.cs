/*
 * Result of an OpenID Connect login. IsError and the error text describe a failure; on success it
 * carries the user principal, the access, identity and refresh tokens, the access token's expiry,
 * the authentication time, a delegating handler for token refresh and the raw token response.
 */
using System;
using System.Net.Http;
using System.Security.Claims;
using Duende.IdentityModel.Client;

namespace Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService
{
    internal interface ISuiteLoginResult
    {
        bool IsError { get; }
        string? Error { get; set; }
        string? ErrorDescription { get; set; }
        ClaimsPrincipal? User { get; set; }
        string? AccessToken { get; set; }
        string? IdentityToken { get; set; }
        string? RefreshToken { get; set; }
        DateTimeOffset AccessTokenExpiration { get; set; }
        DateTimeOffset? AuthenticationTime { get; set; }
        DelegatingHandler? RefreshTokenHandler { get; set; }
        TokenResponse TokenResponse { get; set; }
    }
}
