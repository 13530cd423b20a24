/*
 * Shared base for start buttons. It turns launcher, license, data-refresh, installation and
 * solution state into an icon, a title, a description, a warning and the enabled state of a start
 * command. The constructor only creates the listeners and the command. Nothing is registered until
 * a subclass calls LazyInitialize with the solution, so Solution stays null until then. Listener
 * callbacks re-raise property changes and refresh the command's can-execute state, and that
 * refresh is dispatched through the main-thread service. Subclasses supply CanStart, OnStartAsync
 * and UpdateIsStarting, and the base wires the first two into the command.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

internal abstract class StartButtonViewModelBase : ValidationViewModel
{
    private readonly IApplicationLauncherServiceContract _ApplicationLauncherService;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly IUIWeakPropertyEventListener _LicenseServiceEventListener;
    private readonly IUIWeakPropertyEventListener _SolutionListener;
    private readonly IUIWeakPropertyEventListener _DataServiceEventListener;
    /// <summary>
    /// One multi-source listener, because a single registration covers both the StartingSolutions
    /// and the StartingConfigurations properties of the launcher.
    /// </summary>
    private readonly IUIWeakPropertyEventListeners _ApplicationStartingListener;
    private readonly IUIWeakPropertyEventListener _ActiveInstallationEventListener;
    private readonly RelayCommand _StartCommand;
    private bool _IsStarting;
    private object? _WarningMessage;
    private readonly ILogger<StartButtonViewModelBase> _Logger;

    /// <summary>
    /// Assigned only in LazyInitialize, and null from construction until then.
    /// </summary>
    protected ISolution Solution { get; private set; }

    [SuppressMessage("Reliability", "CA2214:Do not call overridable methods in constructors", Justification = "Conscious decision")]
    protected StartButtonViewModelBase(
        IApplicationLauncherServiceContract applicationLauncherService,
        ILicenseServiceContract licenseService,
        IUIWeakEventListenerService weakEventListenerService,
        IMainThreadServiceContract mainThreadService,
        ISoftwareDataServiceContract softwareDataService,
        ISoftwareInstallationServiceContract softwareInstallationService,
        ILoggerFactory loggerFactory)
    {
        _ApplicationLauncherService = applicationLauncherService;
        _LicenseService = licenseService;
        _MainThreadService = mainThreadService;
        _SoftwareDataService = softwareDataService;
        _SoftwareInstallationService = softwareInstallationService;

        _LicenseServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LicenseServiceEventListener.PropertyChanged += OnLicenseServiceIsRefreshingChanged;
        _SolutionListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SolutionListener.PropertyChanged += OnSolutionPropertyChanged;
        _DataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _DataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingChanged;
        _ApplicationStartingListener = weakEventListenerService.CreateWeakPropertyEventListeners();
        _ApplicationStartingListener.PropertyChanged += OnStartingSoftware;
        _ActiveInstallationEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _ActiveInstallationEventListener.PropertyChanged += OnActiveInstallationPropertyChanged;

        // The command calls the subclass's CanStart each time the UI asks whether it can execute.
        // CanStart therefore runs repeatedly, and its property notifications and warning update
        // run with it.
        _StartCommand = new RelayCommand(OnStartAsync, CanStart);

        _Logger = new Logger<StartButtonViewModelBase>(loggerFactory);
        _Logger.LogTrace("BaseViewModel is created");
    }

    public ICommand StartCommand => _StartCommand;

    /// <summary>
    /// Shows the licenses icon for trial or pro functionality and the install icon otherwise. It is
    /// re-announced when a license or data refresh ends, or when the solution's pro flags change.
    /// </summary>
    public Enum StartIcon => Solution.IsTrialOrProFunctionality ? UI.ZuiIcons.Enumerations.EUIZuiIcons.GeneralLicenses : UI.ZuiIcons.Enumerations.EUIZuiIcons.InstallSoftware;

    /// <summary>
    /// Non-null only while IsUpdating is true. It is recomputed on each read, so it has to be
    /// re-announced after any state change that affects it.
    /// </summary>
    public ILocalizationData? StartDescription => IsUpdating ? new ResourcesLocalizationData(LocalizationKey.UpdateInProgress) : null;

    public ILocalizationData StartTitle => IsStarting ? new ResourcesLocalizationData(LocalizationKey.Starting) : new ResourcesLocalizationData(LocalizationKey.Start);

    public bool IsStarting
    {
        get => _IsStarting;
        protected set
        {
            // SetProperty returns true only on a real change, so writing the same value again does
            // not refresh the command.
            if (SetProperty(ref _IsStarting, value))
            {
                StartCommandRaiseCanExecuted();
            }
        }
    }

    public object? WarningMessage { get => _WarningMessage; private set => SetProperty(ref _WarningMessage, value); }

    /// <summary>
    /// True only when an installation is active for this exact software name and major version, and
    /// that installation is installing, uninstalling or updating. For example, an active update of
    /// the same software under another major version leaves this false.
    /// </summary>
    public bool IsUpdating => _SoftwareInstallationService.ActiveInstallation is not null &&
                              _SoftwareInstallationService.ActiveInstallation.SoftwareName == Solution.Software.Name &&
                              _SoftwareInstallationService.ActiveInstallation.InstalledMajorVersion == Solution.Software.MajorVersion &&
                              _SoftwareInstallationService.ActiveInstallation.State
                                                          is InstallationState.Installing
                                                          or InstallationState.Uninstalling
                                                          or InstallationState.Updating;

    protected abstract bool CanStart();

    protected abstract void OnStartAsync();

    protected abstract void UpdateIsStarting(string propertyName);

    /// <summary>
    /// Solution must be assigned before the registrations and before CanStart, because subclass
    /// CanStart reads it. The solution is registered with an empty property name, and
    /// OnSolutionPropertyChanged filters the names itself. If nothing is updating and start is
    /// refused, the lack-of-rights warning is set.
    /// </summary>
    protected void LazyInitialize(ISolution solution)
    {
        Solution = solution;

        _DataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
        _LicenseServiceEventListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
        _ApplicationStartingListener.Register([_ApplicationLauncherService], [nameof(IApplicationLauncherServiceContract.StartingSolutions), nameof(IApplicationLauncherServiceContract.StartingConfigurations)]);
        _ActiveInstallationEventListener.Register(_SoftwareInstallationService, nameof(ISoftwareInstallationServiceContract.ActiveInstallation));
        _SolutionListener.Register(Solution, string.Empty);
        if (!IsUpdating && !CanStart())
        {
            WarningMessage = LocalizationKey.ErrorLackOfRights;
        }

        _Logger.LogTrace("BaseViewModel is initialized");
    }

    /// <summary>
    /// Refreshes the command through the main-thread service at render priority, then re-announces
    /// the description and the warning, which depend on the same state as CanStart.
    /// </summary>
    protected void StartCommandRaiseCanExecuted()
    {
        _MainThreadService.Invoke(() => _StartCommand?.RaiseCanExecuteChanged(), MainThreadPriority.Render);
        OnPropertyChanged(nameof(StartDescription));
        OnPropertyChanged(nameof(WarningMessage));
    }

    /// <summary>
    /// Gives no warning while an update runs or start is allowed, and otherwise the lack-of-rights
    /// key. Subclasses pass a value that ignores IsStarting, so a button that is only busy starting
    /// shows no warning.
    /// </summary>
    protected void UpdateWarningMessage(bool canStart)
    {
        WarningMessage = IsUpdating || canStart
                             ? null
                             : LocalizationKey.ErrorLackOfRights;
    }

    private void OnActiveInstallationPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISoftwareInstallationServiceContract.ActiveInstallation))
        {
            OnPropertyChanged(nameof(IsUpdating));
        }
    }

    /// <summary>
    /// Forwards every launcher property name, and each subclass reacts only to the list it cares
    /// about.
    /// </summary>
    private void OnStartingSoftware(object? sender, PropertyChangedEventArgs e)
    {
        UpdateIsStarting(e.PropertyName);
    }

    private void OnSoftwareDataServiceIsRefreshingChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Acts only when refreshing has finished, that is when IsRefreshing reads false, and not
        // when refreshing begins.
        if (string.Equals(e.PropertyName, nameof(ISoftwareDataServiceContract.IsRefreshing), StringComparison.InvariantCulture)
             && _SoftwareDataService.IsRefreshing is false)
        {
            UpdateProperties();
        }
    }

    private void OnSolutionPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ISolution.IsProFunctionality) or nameof(ISolution.IsTrialOrProFunctionality))
        {
            UpdateProperties();
        }
    }

    private void OnLicenseServiceIsRefreshingChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture)
             && _LicenseService.IsRefreshing is false)
        {
            OnPropertyChanged(nameof(StartIcon));
        }
    }

    /// <summary>
    /// Re-evaluates the command and the icon after a data refresh ends or the solution's pro flags
    /// change.
    /// </summary>
    private void UpdateProperties()
    {
        _MainThreadService.CheckAccessAndInvoke(() => _StartCommand.RaiseCanExecuteChanged(), MainThreadPriority.Render);
        OnPropertyChanged(nameof(StartIcon));

        _Logger.LogTrace("Properties updated");
    }
}
