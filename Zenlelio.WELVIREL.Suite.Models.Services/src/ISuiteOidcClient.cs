using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.Client;
using Duende.IdentityModel.OidcClient;
using Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface ISuiteOidcClient
{
    /// <summary>
    /// The options this client was created with.
    /// </summary>
    OidcClientOptions Options { get; }

    /// <summary>
    /// Logins the specified request.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A Task on the login result</returns>
    Task<ISuiteLoginResult> LoginAsync(LoginRequest? request = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Uses the refresh token at the identity provider's token endpoint to retrieve a new access token.
    /// </summary>
    /// <param name="refreshToken">The refresh token.</param>
    /// <param name="scope">An optional space separated list of scopes to be refreshed.</param>
    /// <returns>The Refresh token result</returns>
    Task<ISuiteRefreshTokenResult> RefreshTokenAsync(string refreshToken, Parameters? backChannelParameters = null, string? scope = null, CancellationToken cancellationToken = default);
}
