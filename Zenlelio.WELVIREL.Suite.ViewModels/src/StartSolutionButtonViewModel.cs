/*
 * Start button for a whole solution, created per use. LazyInitialize binds it once to the solution
 * and to whether it sits on a content page, then syncs IsStarting with the launcher's current
 * StartingSolutions. Startability combines the solution's own start-process check with the base's
 * update and starting state. A click logs, sends telemetry tagged Solution and hands the solution
 * to the launcher. Unlike the configuration button, a running start is matched on both the
 * solution id and the major version.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(IStartSolutionButtonUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class StartSolutionButtonViewModel : StartButtonViewModelBase,
                                              ILazyInitialization<(ISolution Solution, bool IsOnContentPage)>,
                                              IStartSolutionButtonUiContract
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IApplicationLauncherServiceContract _ApplicationLauncherService;
    private readonly Logger<StartSolutionButtonViewModel> _Logger;
    private readonly TelemetryLogger<StartSolutionButtonViewModel> _TelemetryLogger;

    private bool _IsOnContentPage;

    [ImportingConstructor]
    public StartSolutionButtonViewModel(ISettingsServiceContract settingsService,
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
        _TelemetryLogger = new TelemetryLogger<StartSolutionButtonViewModel>(telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory)));
        _Logger = new Logger<StartSolutionButtonViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    public void LazyInitialize((ISolution Solution, bool IsOnContentPage) parameters)
    {
        // Later calls are ignored, so the bound solution never changes after the first call.
        if (IsInitialized)
        {
            return;
        }

        // The base call registers the listeners and runs CanStart before IsStarting is synced
        // below, so that first check sees IsStarting as false.
        LazyInitialize(parameters.Solution);
        _IsOnContentPage = parameters.IsOnContentPage;

        // The launcher's list is read right away, so a button created while its solution is
        // already starting begins in the starting state instead of waiting for the next
        // StartingSolutions notification.
        UpdateIsStarting(nameof(IApplicationLauncherServiceContract.StartingSolutions));

        IsInitialized = true;
        _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
    }

    protected override void UpdateIsStarting(string propertyName)
    {
        if (propertyName == nameof(IApplicationLauncherServiceContract.StartingSolutions))
        {
            // Both the id and the version must match, ignoring case. The same solution id under
            // another major version does not count as starting.
            IsStarting = _ApplicationLauncherService.StartingSolutions.Any(c => c.SolutionId.Equals(Solution.Id, StringComparison.InvariantCultureIgnoreCase) &&
                                                                                c.Version.Equals(Solution.Software.MajorVersion, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    protected override bool CanStart()
    {
        // IsStarting is left out here so that the warning reflects only the solution check and
        // update state. It is applied in the return value instead.
        var canStart = Solution.GetCanCreateStartProcess() && IsUpdating is false;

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
        // raises StartingSolutions.
        await _ApplicationLauncherService.StartSolutionAsync(Solution).ConfigureAwait(false);
    }

    /// <summary>
    /// The region is the last visited region path, with \Content appended on a content page. The
    /// software type is always Solution, which separates these events from configuration starts.
    /// </summary>
    private void SendStartSoftwareTelemetry()
    {
        _TelemetryLogger.LogInformation(TelemetryEventIds.StartingSoftware, "Starting software {region} - {softwareType}: {software} - {solution} - {version}",
                                        _SettingsService.LastVisitedRegionPath + (_IsOnContentPage ? "\\Content" : string.Empty),
                                        "Solution",
                                        Solution.Software.Name,
                                        Solution.Name,
                                        Solution.Software.MajorVersion);
    }
}
