/*
 * Builds OpenID Connect configuration managers and caches one per metadata address, so every
 * caller that passes the same address shares one manager. A new manager gets an HTTP client of
 * type OpenIdClient with a 30-second timeout, created through the extended HTTP service.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.ConfigurationManagerFactoryService;

[Export(typeof(IConfigurationManagerFactoryService))]
internal class ConfigurationManagerFactoryService : IConfigurationManagerFactoryService
{

    private readonly Logger<ConfigurationManagerFactoryService> _Logger;
    private readonly IHttpServiceContractExt _HttpServiceExt;
    /// <summary>
    /// Keyed by the exact address string, so addresses that differ in case or in a trailing slash
    /// get separate managers.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConfigurationManager<OpenIdConnectConfiguration>> _OpenIdConfigurationMangers = [];

    [ImportingConstructor]
    public ConfigurationManagerFactoryService(
        [Import] IHttpServiceContractExt httpServiceExt,
        [Import] ILoggerFactory loggerFactory)
    {
        _HttpServiceExt = httpServiceExt;
        _Logger = new Logger<ConfigurationManagerFactoryService>(loggerFactory);

        _Logger.LogTrace("Service is started");
    }

    public IConfigurationManager<OpenIdConnectConfiguration> CreateOpenIdConfigurationManager(string metadataAddress)
    {
        // Null, empty or whitespace addresses throw before the cache is consulted.
        ArgumentException.ThrowIfNullOrWhiteSpace(metadataAddress);

        if (_OpenIdConfigurationMangers.TryGetValue(metadataAddress, out var existingConfigurationManager))
        {
            _Logger.LogTrace("Retrieving configuration manager for: {metadataAddress}", metadataAddress);
            return existingConfigurationManager;
        }
        else
        {
            // 30 seconds gives 30000 milliseconds.
            var connectionTimeoutMillseconds = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
            var newConfigurationManager = _HttpServiceExt.CreateClient(HttpClientType.OpenIdClient, connectionTimeoutMillseconds)
                .UsingHttpClient(httpClient => new ConfigurationManager<OpenIdConnectConfiguration>(metadataAddress, new OpenIdConnectConfigurationRetriever(), httpClient));

            _Logger.LogTrace("Creating new configuration manager for: {metadataAddress}", metadataAddress);
            // If a concurrent call stored a manager for this address first, GetOrAdd returns that
            // one and the manager built here is dropped, so all callers still share a single
            // instance.
            return _OpenIdConfigurationMangers.GetOrAdd(metadataAddress, newConfigurationManager);
        }
    }
}
