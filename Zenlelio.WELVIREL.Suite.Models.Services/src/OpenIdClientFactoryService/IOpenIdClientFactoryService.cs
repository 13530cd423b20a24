/*
 * Contract for building a suite OIDC client from the given OidcClientOptions.
 */
using Duende.IdentityModel.OidcClient;

namespace Zenlelio.WELVIREL.Suite.Models.Services.OpenIdClientFactoryService;

internal interface IOpenIdClientFactoryService
{
    ISuiteOidcClient CreateOpenIdClient(OidcClientOptions options);
}
