namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    using System.Diagnostics.CodeAnalysis;

    using Duende.IdentityModel.Client;
    using Duende.IdentityModel.OidcClient;

    using Zenlelio.WELVIREL.Suite.Models.Services.OpenIdConnectService;

    /// <summary>
    /// Implementation of <see cref="ISuiteOidcClient" /> to use the real OIDC client.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the IdentityModel.OidcClient.OidcClient class for mocking.")]
    internal class SuiteOidcClient : ISuiteOidcClient
    {
        private readonly OidcClient _OidcClient;

        /// <summary>
        /// The same options instance is handed to the client and exposed through Options, so
        /// callers see the exact object passed here.
        /// </summary>
        public SuiteOidcClient(OidcClientOptions options)
        {
            _OidcClient = new OidcClient(options);
            Options = options;
        }

        /// <summary>
        /// Initiates a login.
        /// </summary>
        /// <param name="request">The optional login request parameters.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        public async Task<ISuiteLoginResult> LoginAsync(LoginRequest? request = null, CancellationToken cancellationToken = default)
        {
            // The library result is always wrapped, error results included. Callers inspect the
            // wrapped result rather than expecting an exception for a failed login.
            return new SuiteLoginResult(await _OidcClient.LoginAsync(request, cancellationToken));
        }

        /// <summary>
        /// Gets the refresh token asynchronous.
        /// </summary>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="backChannelParameters">The back channel parameters. This is optional and can be <c>null</c>.</param>
        /// <param name="scope">The optional scopes to override defaults. Multiple scopes should be separated by a space.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        public async Task<ISuiteRefreshTokenResult> RefreshTokenAsync(string refreshToken, Parameters? backChannelParameters = null, string? scope = null, CancellationToken cancellationToken = default)
        {
            // A null scope keeps the scopes configured in the options. Multiple scopes go in one
            // space-separated string.
            return new SuiteRefreshTokenResult(await _OidcClient.RefreshTokenAsync(refreshToken, backChannelParameters, scope, cancellationToken));
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The initial options.</value>
        public OidcClientOptions Options { get; }
    }
}
