using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Install button of one major version of a software: whether that major version is installed,
/// whether its installed version has an update (both read from the current software list), and
/// the command that installs or updates it.
/// </summary>
[ViewModelExport(typeof(IInstallButtonUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class InstallButtonViewModel : UIViewModel, IInstallButtonUiContract, ILazyInitialization<ValueTuple<ISoftware>>
{
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly ISuiteUpdateCoordinatorServiceContract _SuiteUpdateCoordinatorService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ILogger<InstallButtonViewModel> _Logger;
    private readonly IUIWeakPropertyEventListener _ActiveInstallationListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceListener;
    private readonly IUIWeakPropertyEventListener _SuiteUpdateCoordinatorListener;
    private readonly DelegateCommand _InstallCommand;
    private ISoftware _Software;
    private bool _StartingInstall;

    [ImportingConstructor]
    public InstallButtonViewModel([Import] ISoftwareDataServiceContract softwareDataService,
                                  [Import] ISoftwareInstallationServiceContract softwareInstallationService,
                                  [Import] ISuiteUpdateCoordinatorServiceContract suiteUpdateCoordinatorService,
                                  [Import] IMainThreadServiceContract mainThreadService,
                                  [Import] IUIWeakEventListenerService weakEventListenerService,
                                  [Import] ILoggerFactory loggerFactory)
    {
        _SoftwareDataService = softwareDataService ?? throw new ArgumentNullException(nameof(softwareDataService));
        _SoftwareInstallationService = softwareInstallationService;
        _SuiteUpdateCoordinatorService = suiteUpdateCoordinatorService;
        _MainThreadService = mainThreadService;
        _Logger = new Logger<InstallButtonViewModel>(loggerFactory);

        _InstallCommand = new DelegateCommand(OnInstall, CanInstallOrUpdate);

        // Weak listeners, as in DriverItemViewModel: the long-lived services do not keep this
        // non-shared view model alive. Each change can enable or disable the command.
        _ActiveInstallationListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _ActiveInstallationListener.PropertyChanged += (_, _) => UpdateInstallationState();
        _SoftwareDataServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareDataServiceListener.PropertyChanged += (_, _) => UpdateInstallationState();
        _SuiteUpdateCoordinatorListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SuiteUpdateCoordinatorListener.PropertyChanged += (_, _) => UpdateInstallationState();
    }

    public bool IsInitialized => _Software is not null;

    public void LazyInitialize(ValueTuple<ISoftware> parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        _Software = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters));

        _ActiveInstallationListener.Register(_SoftwareInstallationService, nameof(ISoftwareInstallationServiceContract.ActiveInstallation));
        _SoftwareDataServiceListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
        _SuiteUpdateCoordinatorListener.Register(_SuiteUpdateCoordinatorService, nameof(ISuiteUpdateCoordinatorServiceContract.IsValidating));
    }

    public bool IsMajorVersionInstalled => GetInstalledMajorVersion() is not null;

    public bool IsUpdateAvailable => GetInstalledMajorVersion()?.IsMinorUpdateAvailable == true;

    public ICommand InstallCommand => _InstallCommand;

    private ISoftware GetInstalledMajorVersion() =>
        _SoftwareDataService.SoftwareList.ToArray()
                            .FirstOrDefault(s => s.IsInstalled && s.Name == _Software.Name && s.MajorVersion == _Software.MajorVersion);

    /// <summary>
    /// Installs a major version that is not installed, or updates an installed one that has an
    /// update; never while an installation runs, the suite is validated or the data refreshes.
    /// </summary>
    private bool CanInstallOrUpdate() =>
        !_StartingInstall &&
        _SoftwareInstallationService.ActiveInstallation == null &&
        !_SuiteUpdateCoordinatorService.IsValidating &&
        !_SoftwareDataService.IsRefreshing &&
        (!IsMajorVersionInstalled || IsUpdateAvailable);

    /// <summary>
    /// async void fits the DelegateCommand action, so every exception is caught here.
    /// </summary>
    private async void OnInstall()
    {
        try
        {
            await OnInstallAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Failed to install software");
        }
        finally
        {
            _StartingInstall = false;
            UpdateInstallationState();
        }
    }

    private async Task OnInstallAsync()
    {
        _StartingInstall = true;
        UpdateInstallationState();
        if (!await _SuiteUpdateCoordinatorService.ValidateAndUpdateSuiteAsync(_Software, false).ConfigureAwait(false))
        {
            return;
        }

        _Logger.LogDebug("Installing software {software} - {version}", _Software.Name, _Software.MajorVersion);
        // The await observes only the start of the installation; progress is shown through the
        // installation service's ActiveInstallation.
        await _Software.InstallAsync().ConfigureAwait(false);
    }

    private void UpdateInstallationState()
    {
        // CanExecuteChanged must be raised on the UI thread for WPF command bindings.
        _MainThreadService.CheckAccessAndInvoke(() =>
                                                {
                                                    _InstallCommand.RaiseCanExecuteChanged();
                                                    OnPropertyChanged(nameof(IsMajorVersionInstalled));
                                                    OnPropertyChanged(nameof(IsUpdateAvailable));
                                                });
    }
}
