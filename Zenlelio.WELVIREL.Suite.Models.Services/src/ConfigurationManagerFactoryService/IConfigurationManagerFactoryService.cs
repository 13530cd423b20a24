/*
 * Contract for getting an OpenID Connect configuration manager for a metadata address, which the
 * implementation caches per address.
 */
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace Zenlelio.WELVIREL.Suite.Models.Services.ConfigurationManagerFactoryService;

internal interface IConfigurationManagerFactoryService
{
    IConfigurationManager<OpenIdConnectConfiguration> CreateOpenIdConfigurationManager(string metadataAddress);
}
