/*
 * Supplies the software store address from the server's configuration, chosen by the logged-in
 * user's country. When no configuration is available it uses a bundled HTML page. BaseUrl always
 * goes through the base class's GetValidUrl, so offline state also yields that page.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(ISoftwareStoreSiteServiceContract))]
internal class SoftwareStoreSiteService : SiteServiceBase<SoftwareStoreSiteService>, ISoftwareStoreSiteServiceContract
{
    private readonly IApiServerServiceContract _ApiServerService;
    private readonly ILoginServiceContract _LoginService;
    private readonly IEnvironmentServiceContract _EnvironmentService;

    [ImportingConstructor]
    public SoftwareStoreSiteService([Import] ILoggerFactory loggerFactory,
                                    [Import] IApiServerServiceContract apiServerService,
                                    [Import] ILoginServiceContract loginService,
                                    [Import] INetworkStateServiceContract networkStateService,
                                    [Import] IEnvironmentServiceContract environmentService) : base(loggerFactory, networkStateService)
    {
        this._ApiServerService = apiServerService;
        this._LoginService = loginService;
        this._EnvironmentService = environmentService;
    }

    protected override (string Url, string Name) GetUrlFromConfig(UrlType type)
    {
        // The configuration fetch is awaited synchronously, so every BaseUrl read waits for it.
        var azureAdConfig = this._ApiServerService.GetAzureAdConfigurationAsync().Result;

        if (azureAdConfig is not null)
        {
            // With no logged-in user, a null country is passed on. The returned name only labels
            // the log entry when the URL turns out empty.
            return (azureAdConfig.GetSoftwareStoreUrl(this._LoginService.User?.Country), nameof(AzureAdConfig.SoftwareStoreUrl));
        }

        // An empty pair makes GetValidUrl choose the fallback page.
        return (null, null);
    }

    public override string BaseUrl => this.GetValidUrl(UrlType.Base);

    /// <summary>
    /// The path is built under the application's base directory and is recomputed on every read.
    /// </summary>
    protected override string FallbackUrl => Path.Combine(this._EnvironmentService.AppBaseDirectory, @"Resources\FallbackPages\software_store.html");
}
