/*
 * Start button for one solution configuration, created per use. LazyInitialize binds it once to a
 * configuration, to the solution that configuration resolves to, and to whether it sits on a
 * content page. Startability combines the configuration's own start-process check with the base's
 * update and starting state. A click logs, sends telemetry and hands the configuration to the
 * launcher. IsStarting follows the launcher's StartingConfigurations list by configuration id, and
 * a SolutionId change on the configuration re-announces every property.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(IStartConfigurationButtonUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class StartConfigurationButtonViewModel :
    StartButtonViewModelBase,
    ILazyInitialization<(ISolutionConfiguration Configuration, bool IsOnContentPage)>,
    IStartConfigurationButtonUiContract
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IApplicationLauncherServiceContract _ApplicationLauncherService;
    private readonly IUIWeakPropertyEventListener _ConfigurationListener;
    private readonly Logger<StartConfigurationButtonViewModel> _Logger;
    private bool _IsOnContentPage;
    private readonly TelemetryLogger<StartConfigurationButtonViewModel> _TelemetryLogger;
    private ISolutionConfiguration _Configuration;

    [ImportingConstructor]
    public StartConfigurationButtonViewModel(
        ISettingsServiceContract settingsService,
        IApplicationLauncherServiceContract applicationLauncherService,
        ILicenseServiceContract licenseService,
        IUIWeakEventListenerService weakEventListenerService,
        IMainThreadServiceContract mainThreadService,
        ISoftwareDataServiceContract softwareDataService,
        ISoftwareInstallationServiceContract softwareInstallationService,
        ITelemetryLoggerFactory telemetryLoggerFactory,
        ILoggerFactory loggerFactory)
        : base(applicationLauncherService, licenseService, weakEventListenerService, mainThreadService, softwareDataService, softwareInstallationService, loggerFactory)
    {
        _SettingsService = settingsService;
        _ApplicationLauncherService = applicationLauncherService;

        _Logger = new Logger<StartConfigurationButtonViewModel>(loggerFactory);
        _TelemetryLogger = new TelemetryLogger<StartConfigurationButtonViewModel>(telemetryLoggerFactory);

        _ConfigurationListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _ConfigurationListener.PropertyChanged += OnConfigurationListenerPropertyChanged;
        _Logger.LogTrace("ViewModel is created");
    }

    public void LazyInitialize((ISolutionConfiguration Configuration, bool IsOnContentPage) parameters)
    {
        // Later calls are ignored, so the bound configuration never changes after the first call.
        if (IsInitialized)
        {
            return;
        }

        // This must come before the base LazyInitialize, because that call ends in CanStart, which
        // reads _Configuration.
        _Configuration = parameters.Configuration;
        LazyInitialize(_Configuration.GetSolution());
        _IsOnContentPage = parameters.IsOnContentPage;

        // Only SolutionId is watched. The handler does not call GetSolution again, so Solution
        // keeps the value resolved above.
        _ConfigurationListener.Register(_Configuration, nameof(_Configuration.SolutionId));

        IsInitialized = true;
        _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
    }

    protected override void UpdateIsStarting(string propertyName)
    {
        if (propertyName == nameof(IApplicationLauncherServiceContract.StartingConfigurations))
        {
            // Ids are compared ignoring case, so ids that differ only in letter case count as the
            // same configuration.
            IsStarting = _ApplicationLauncherService.StartingConfigurations.Any(c => c.ConfigurationId.Equals(_Configuration.Id, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    protected override bool CanStart()
    {
        // IsStarting is left out here so that the warning reflects only the configuration check
        // and update state. It is applied in the return value instead.
        var canStart = _Configuration.GetCanCreateStartProcess() && IsUpdating is false;

        OnPropertyChanged(nameof(StartDescription));
        UpdateWarningMessage(canStart);

        return canStart && IsStarting is false;
    }

    /// <summary>
    /// CanStart is checked again because state may have changed since the command was enabled. When
    /// start is refused, the command is refreshed so the button shows as disabled.
    /// </summary>
    protected override async void OnStartAsync()
    {
        if (CanStart() is false)
        {
            StartCommandRaiseCanExecuted();
            return;
        }

        _Logger.LogInformation("Starting software {software} - {solution} - {version}", Solution.Software.Name, Solution.Name, Solution.Software.MajorVersion);

        // Do not start telemetry logger and other preparation steps asynchronous, because we have to block the start button directly
        SendStartSoftwareTelemetry();
        // IsStarting is not set here. It changes only through UpdateIsStarting when the launcher
        // raises StartingConfigurations.
        await _ApplicationLauncherService.StartConfigurationAsync(_Configuration).ConfigureAwait(false);
    }

    private void OnConfigurationListenerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISolutionConfiguration.SolutionId))
        {
            // An empty name signals that all properties may have changed.
            OnPropertyChanged(string.Empty);
            StartCommandRaiseCanExecuted();
        }
    }

    /// <summary>
    /// The region is the last visited region path, with \Content appended on a content page. For
    /// example, a path Home becomes Home\Content. The software type is always Configuration.
    /// </summary>
    private void SendStartSoftwareTelemetry()
    {
        _TelemetryLogger.LogInformation(TelemetryEventIds.StartingSoftware, "Starting software {region} - {softwareType}: {software} - {solution} - {version}",
                                        _SettingsService.LastVisitedRegionPath + (_IsOnContentPage ? "\\Content" : string.Empty),
                                        "Configuration",
                                        Solution.Software.Name,
                                        Solution.Name,
                                        Solution.Software.MajorVersion);
    }
}
