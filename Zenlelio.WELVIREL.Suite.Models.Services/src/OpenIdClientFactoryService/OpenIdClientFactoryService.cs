/*
 * Creates OIDC clients on request. The exported service checks the options, logs a trace line and
 * returns a new SuiteOidcClient built from them on every call.
 */
using Duende.IdentityModel.OidcClient;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.OpenIdClientFactoryService;

[Export(typeof(IOpenIdClientFactoryService))]
internal class OpenIdClientFactoryService : IOpenIdClientFactoryService
{
    private readonly Logger<OpenIdClientFactoryService> _Logger;

    [ImportingConstructor]
    public OpenIdClientFactoryService([Import] ILoggerFactory loggerFactory)
    {
        _Logger = new Logger<OpenIdClientFactoryService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    public ISuiteOidcClient CreateOpenIdClient(OidcClientOptions options)
    {
        // A null options object fails here with ArgumentNullException, before anything is logged
        // or built.
        ArgumentNullException.ThrowIfNull(options);

        _Logger.LogTrace("Creating new suite Oidc client");

        // Nothing is cached, so each call yields a separate client instance.
        return new SuiteOidcClient(options);
    }
}
