/*
 * Shared base for services that point a browser at a website. It records the last requested URL
 * with change notification. It picks between a configured URL and a local fallback page depending
 * on the network state. Subclasses supply the configured URL, the fallback and BaseUrl, and T only
 * names the logger category.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal abstract class SiteServiceBase<T> : NotifyPropertyChanged, ISiteService
    where T : ISiteService
{
    private readonly INetworkStateServiceContract _NetworkStateService;

    protected SiteServiceBase(ILoggerFactory loggerFactory, 
                              INetworkStateServiceContract networkStateService)
    {
        if (loggerFactory is null) throw new ArgumentNullException(nameof(loggerFactory));
        this._NetworkStateService = networkStateService ?? throw new ArgumentNullException(nameof(networkStateService));
        // Using T as the category puts log entries under the concrete service's name rather than
        // this base.
        this.Logger = new Logger<T>(loggerFactory);
        this.Logger.LogTrace("Service is started");
    }

    public virtual void NavigateTo(string url)
    {
        this.Logger.LogDebug("Navigating to {url}", url);
        this.LastRequestedUrl = url;
        // The notification follows the assignment, so listeners read the new value.
        this.OnPropertyChanged(nameof(this.LastRequestedUrl));
    }

    public string LastRequestedUrl { get; private set; }

    protected string GetValidUrl(UrlType urlType)
    {
        var urlInfo = this.GetUrlFromConfig(urlType);
        var internetConnectionState = this._NetworkStateService.InternetConnectionState;
        // The configured URL is used only when it is non-empty and the state is not Offline. Any
        // other state keeps it, not only Online. An empty URL or an Offline state falls through to
        // the fallback.
        if (!string.IsNullOrEmpty(urlInfo.Url) && !internetConnectionState.Equals(NetworkState.Offline))
        {
            return urlInfo.Url;
        }

        this.Logger.LogError("No '{url}' in server config", urlInfo.Name);
        this.Logger.LogDebug("Missing URL for the Browser to load, fallback page URL is used instead");
        this.Logger.LogDebug("Fallback page URL: {fallbackPage}", this.FallbackUrl);
        return this.FallbackUrl;
    }

    protected abstract (string Url, string Name) GetUrlFromConfig(UrlType type);

    protected abstract string FallbackUrl { get; }

    public abstract string BaseUrl { get; }

    protected ILogger<T> Logger { get; }
}
