using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Service to control the activation of regions within the map.
/// </summary>
[Export(typeof(IRegionNavigationServiceContract))]
internal class RegionNavigationService : IRegionNavigationServiceContract
{
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly ILogger<RegionNavigationService> _Logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="RegionNavigationService"/> class.
    /// </summary>
    /// <param name="mainThreadService">The main thread service.</param>
    /// <param name="simpleComponentModelService">The simple component model service.</param>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="mainThreadService"/> or <paramref name="simpleComponentModelService"/> or <paramref name="loggerFactory"/> is <c>null</c>.
    /// </exception>
    [ImportingConstructor]
    public RegionNavigationService([Import] IMainThreadServiceContract mainThreadService,
                                   [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
                                   [Import] ILoggerFactory loggerFactory)
    {
        _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
        _SimpleComponentModelService = simpleComponentModelService ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
        _Logger = new Logger<RegionNavigationService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        _Logger.LogTrace("Service is started");
    }

    /// <inheritdoc/>
    public async Task ActivateAsync(string path)
    {
        _Logger.LogDebug("Navigating to {path}", path);
        // Resolves the main view model on every call, so navigation always targets the current
        // main contract instance.
        var main = _SimpleComponentModelService.GetContractedViewModel<IMainUiContract>();

        if (_MainThreadService.CheckAccess())
        {
            // Already on the UI thread, so the region activation is awaited directly without
            // marshalling.
            await main.Region.ActivateAsync(path).ConfigureAwait(false);
        }
        else
        {
            await _MainThreadService.InvokeAsync(() =>
            {
                // Off the UI thread, this blocks inside the UI-thread delegate until activation
                // completes. The outer await therefore finishes only after the region has
                // switched.
                main.Region.ActivateAsync(path).Wait();
            }, MainThreadPriority.Normal).ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async Task ActivateSpecificAvailableSoftwareAsync(string softwareName, string softwareMajorVersion)
    {
        // ContinueWith runs even if the first navigation faults or is cancelled, so the second
        // step is attempted regardless of that outcome.
        var (isInvoked, navigation) = await this.ActivateAsync("\\AllApplications\\AvailableApplications").ContinueWith((_) =>
        {
            // The continuation returns the InvokeAsync task, which Unwrap awaits. Its result holds the
            // second navigation's task, awaited below, so this task ends with it and carries its faults.
            return _MainThreadService.InvokeAsync(async () =>
            {
                // The specific software path is built from the name and major version and is
                // activated only after the list region has been activated.
                var path = RegionConstants.CreateAvailableSoftwarePath(softwareName, softwareMajorVersion);
                await this.ActivateAsync(path).ConfigureAwait(false);
            }, MainThreadPriority.Background);
        }).Unwrap().ConfigureAwait(false);

        // Without a main thread to invoke there is no second navigation to wait for.
        if (isInvoked)
        {
            await navigation.ConfigureAwait(false);
        }
    }
}
