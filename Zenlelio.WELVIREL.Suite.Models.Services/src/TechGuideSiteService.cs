/*
 * Resolves where the Tech Guide browser should load, in three tiers. It uses the configured online
 * URL when the connection is Online and offline use is not requested. Otherwise it uses an offline
 * copy located through the registry's installed-software entries. Failing both, it uses a
 * culture-specific bundled fallback page. BaseUrl, OfflineTechGuidePath and FallbackUrl are
 * recomputed on each read, so NavigateTo and IsFallbackUrl always see the current network state
 * and installation.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(ITechGuideSiteServiceContract))]
internal class TechGuideSiteService : SiteServiceBase<TechGuideSiteService>, ITechGuideSiteServiceContract
{
    private readonly IApiServerServiceContract _ApiServerService;
    /// <summary>
    /// The base class keeps its own private copy of this service, so it is stored again here for
    /// BaseUrl to read the state directly.
    /// </summary>
    private readonly INetworkStateServiceContract _NetworkStateService;
    private readonly IRegistryServiceContract _RegistryService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IFileServiceContract _FileService;
    private readonly IEnvironmentServiceContract _EnvironmentService;

    [ImportingConstructor]
    public TechGuideSiteService([Import] ILoggerFactory loggerFactory,
                                [Import] IApiServerServiceContract apiServerService,
                                [Import] INetworkStateServiceContract networkStateService,
                                [Import] IRegistryServiceContract registryService,
                                [Import] ISettingsServiceContract settingsService,
                                [Import] IFileServiceContract fileService,
                                [Import] IEnvironmentServiceContract environmentService) : base(loggerFactory, networkStateService)
    {
        this._ApiServerService = apiServerService;
        this._NetworkStateService = networkStateService;
        this._RegistryService = registryService;
        this._SettingsService = settingsService;
        this._FileService = fileService;
        this._EnvironmentService = environmentService;
    }

    public override void NavigateTo(string url)
    {
        if (!url.StartsWith("/"))
        {
            url = "/" + url;
        }
        base.NavigateTo(this.BaseUrl + url);
    }

    public bool IsFallbackUrl(string url)
    {
        // The comparison ignores case and reads FallbackUrl afresh, which checks the culture file
        // again.
        return string.Equals(this.FallbackUrl, url, StringComparison.InvariantCultureIgnoreCase);
    }

    protected override (string Url, string Name) GetUrlFromConfig(UrlType type)
    {
        var azureAdConfig = this._ApiServerService.GetAzureAdConfigurationAsync().Result;

        if (azureAdConfig is not null)
        {
            return (azureAdConfig.TechGuideUrl, nameof(azureAdConfig.TechGuideUrl));
        }

        return (null, null);
    }

    private string GetOfflineTechGuidePath()
    {
        // The install directory comes from the InstallLocation value of a matching
        // installed-software entry; null means no offline copy.
        var techGuideDirectory = this._RegistryService.FindRegistryValueOfInstalledSoftware(@"ZENLELIO Quality Tech Guide \(Offline\)", "InstallLocation");

        if (techGuideDirectory is null)
        {
            this.Logger.LogDebug("No offline Tech Guide installed");
            return null;
        }

        // Uri turns an absolute directory into a file URI string, while a relative one keeps its
        // text.
        var path = new Uri(techGuideDirectory, UriKind.RelativeOrAbsolute).ToString();
        this.Logger.LogDebug("Get offline Tech Guide");
        return path;
    }

    public override string BaseUrl
    {
        get
        {
            // Only exactly Online counts here; every other state, or UseOfflineTechGuide set to
            // true, goes to the offline tiers. The online tier can still return the fallback when
            // the configured URL is empty.
            if (this._NetworkStateService.InternetConnectionState == NetworkState.Online && !this.UseOfflineTechGuide)
            {
                this.Logger.LogDebug("Online Tech Guide");
                return this.GetValidUrl(UrlType.Base);
            }

            // OfflineTechGuidePath queries the registry on each access, here up to twice. The
            // trailing "#" makes paths appended by NavigateTo land in the URL fragment of
            // index.html.
            var path = this.OfflineTechGuidePath is not null ? new Uri(Path.Combine(this.OfflineTechGuidePath, "index.html"), UriKind.RelativeOrAbsolute)?.ToString() + "#" : null;

            if (!string.IsNullOrEmpty(path))
            {
                this.Logger.LogDebug("Offline Tech Guide path {path}", path);
                return path;
            }

            this.Logger.LogDebug("Missing URL for the Browser to load, fallback page URL is used instead");
            return this.FallbackUrl;
        }
    }

    /// <summary>
    /// Setting this forces the offline copy or fallback even while online.
    /// </summary>
    public bool UseOfflineTechGuide { get; set; }

    public string OfflineTechGuidePath => this.GetOfflineTechGuidePath();

    protected override string FallbackUrl
    {
        get
        {
            // Example: Culture "de" gives techguide_offline_de.html. If that file is absent, the
            // English page is used instead.
            var fileName = $"techguide_offline_{this._SettingsService.Culture}.html";
            var path = Path.Combine(this._EnvironmentService.AppBaseDirectory, @"Resources\FallbackPages\TechGuide\", fileName);

            if (!this._FileService.Exists(path))
            {
                path = Path.Combine(this._EnvironmentService.AppBaseDirectory, @"Resources\FallbackPages\TechGuide\techguide_offline_en.html");
            }

            this.Logger.LogDebug("Fallback page URL: {fallbackPage}", path);
            return path;
        }
    }
}
