/*
 * Presents one installed software version in the suite UI: its solutions as header items, and its
 * tools, drivers, configurations, apps, maintenance status and an uninstall command. MEF creates
 * the instance through the constructor, which wires the commands and the weak event listeners.
 * LazyInitialize must then supply the software and its bundle parent, because most members
 * dereference _Software. Each child list is built on first read of its property and dropped by a
 * matching Reset method, which keeps the old view models so the next build can reuse those that
 * still match. Service and software events arrive through the listeners and lead to resets,
 * property notifications or command re-evaluation on the main thread.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using Region = Zenlelio.WELVIREL.Suite.ViewModels.Helpers.Region;
using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// NonShared creation means MEF builds a new instance for every import, so each software version
/// gets its own view model and its own listeners.
/// </summary>
[ViewModelExport(typeof(IInstalledSoftwareItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
[DebuggerDisplay("Name = {_Software.Name}, MajorVersion = {_Software.MajorVersion}")]
[SuppressMessage("ReSharper", "RedundantTypeArgumentsOfMethod")]
[SuppressMessage("Style", "IDE0058:Expression value is never used")]
internal class InstalledSoftwareItemViewModel : HeaderedItemsViewModel<IInstalledSolutionUiContract>,
    IInstalledSoftwareItemUiContract, ILazyInitialization<(ISoftware, IInstalledSoftwareBundleItemUiContract)>
{
    #region fields

    /// <summary>
    /// Cached child lists. Each is null until its property getter builds it, and its Reset method
    /// sets it back to null.
    /// </summary>
    private IReadOnlyList<IInstalledSolutionUiContract> _ToolItems;
    private IReadOnlyList<IDriverItemUiContract> _DriverItems;
    private IReadOnlyList<IInstalledConfigurationItemUiContract> _ConfigurationItems;
    private IReadOnlyList<ISoftwareAppUiContract> _AppItems;
    /// <summary>
    /// Guards that make the Tools, Drivers and Configurations getters build their lists only once
    /// per reset cycle.
    /// </summary>
    private bool _IsInitToolItems;
    private bool _IsInitDriverItems;
    private bool _IsInitConfigurationItems;
    private bool _IsMaintenanceStatusRefreshing;
    /// <summary>
    /// Weak listeners, so that long-lived services and software objects do not keep this view model
    /// alive through event subscriptions.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _LicenseRefreshingEventListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceRefreshEventListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly IRegionNavigationServiceContract _RegionNavigationService;
    private readonly INetworkStateServiceContract _NetworkStateService;
    private readonly ISuiteUpdateCoordinatorServiceContract _SuiteUpdateCoordinatorService;
    private readonly INotificationServiceContract _NotificationService;
    private readonly DelegateCommand _AddNewConfigurationCommand;
    private readonly DelegateCommand _RefreshMaintenanceStatusCommand;
    private readonly DelegateCommand _GotoAppsCommand;
    private readonly ILogger<InstalledSoftwareItemViewModel> _Logger;
    private bool _MissingDependency;
    private readonly RelayCommand _UninstallOrCancelCommand;
    /// <summary>
    /// Snapshots of the previous lists, taken by the Reset methods. The next Init consumes and then
    /// empties each snapshot, so an old view model whose key still matches is reused instead of
    /// created again.
    /// </summary>
    private IReadOnlyList<IInstalledSolutionUiContract> _OldItems = Array.Empty<IInstalledSolutionUiContract>();
    private IReadOnlyList<IInstalledSolutionUiContract> _OldToolItems = Array.Empty<IInstalledSolutionUiContract>();
    private IReadOnlyList<IDriverItemUiContract> _OldDriverItems = Array.Empty<IDriverItemUiContract>();
    private IReadOnlyList<IInstalledConfigurationItemUiContract> _OldConfigurationItems = Array.Empty<IInstalledConfigurationItemUiContract>();
    private LocalizableMenuItemViewModel _UninstallMenuItem;
    private bool _IsUpdating;
    private bool _IsUninstalling;
    private readonly IUIWeakPropertyEventListener _LicenseServiceEventListener;
    /// <summary>
    /// Both maintenance lists start empty, so bindings see no items until
    /// RefreshMaintenanceStatusAsync completes with a good result.
    /// </summary>
    private IReadOnlyList<IMaintenanceStatusItemUiContract> _MaintenanceStatusResults = Array.Empty<IMaintenanceStatusItemUiContract>();
    private IReadOnlyList<IMaintenanceCorrectSystemItemUiContract> _AdditionalFixOptions = Array.Empty<IMaintenanceCorrectSystemItemUiContract>();
    private readonly IUIWeakPropertyEventListener _SoftwareInstallationServiceEventListener;
    /// <summary>
    /// Backing field of SelectedTabIndex, despite its name.
    /// </summary>
    private int _SelectedTabRegionId;
    private readonly IUIWeakPropertyEventListener _SoftwareListener;
    private readonly IUIWeakEnumerableEventListener _SolutionListListener;
    private readonly IUIWeakEnumerableEventListener _DriversListener;
    private readonly IUIWeakEnumerableEventListener _SoftwareLicenseCollectionListener;
    private ISoftware _Software;
    private readonly IUIWeakPropertyEventListener _InstallationEventListener;
    private readonly IUIWeakPropertyEventListener _InstallationStateEventListener;
    private readonly IUIWeakPropertyEventListener _NetworkStateEventListener;
    private readonly IUIWeakEnumerableEventListener _ConfigurationsListener;
    private bool _IsInitAppItems;
    /// <summary>
    /// Stored as a long so IsLoadingAppItems can be read and written with the interlocked helpers
    /// while an app load runs off the main thread.
    /// </summary>
    private long _IsLoadingAppItems;
    private IReadOnlyList<ISoftwareAppUiContract> _OldAppItems = Array.Empty<ISoftwareAppUiContract>();
    /// <summary>
    /// Set once the drivers have been initialized against this Region. Cleared whenever the driver
    /// list is rebuilt, so the region's descendant callback initializes the new driver items.
    /// </summary>
    private bool _AreDescendantRegionsInitialized;
    /// <summary>
    /// Bundle item that owns this version. The region reads and sets its SelectedItem to report and
    /// perform selection.
    /// </summary>
    private IInstalledSoftwareBundleItemUiContract _Parent;

    #endregion

    #region constructor

    /// <summary>
    /// MEF fills every parameter. Only the services kept in fields are used; fileService and
    /// processService are accepted but not stored.
    /// </summary>
    [System.ComponentModel.Composition.ImportingConstructor]
    public InstalledSoftwareItemViewModel([Import] ISettingsServiceContract settingsService,
        [Import] ILoggerFactory loggerFactory,
        [Import] IUIWeakEventListenerService weakEventListenerService
        , [Import] ILicenseServiceContract licenseInfoService
        , [Import] IMainThreadServiceContract mainThreadService
        , [Import] ISoftwareInstallationServiceContract softwareInstallationService
        , [Import] ISimpleComponentModelServiceContract simpleComponentModelService
        , [Import] ISuiteDialogServiceContract suiteDialogService
        , [Import] INotificationServiceContract notificationService
        , [Import] IFileServiceContract fileService
        , [Import] IProcessServiceContract processService
        , [Import] ISoftwareDataServiceContract softwareDataService
        , [Import] IRegionNavigationServiceContract regionNavigationService
        , [Import] INetworkStateServiceContract networkStateService
        , [Import] ISuiteUpdateCoordinatorServiceContract suiteUpdateCoordinatorService)
        : base(null, null, null)
    {
        _SettingsService = settingsService;
        _LicenseService = licenseInfoService;
        _MainThreadService = mainThreadService;
        _SoftwareInstallationService = softwareInstallationService;
        _SimpleComponentModelService = simpleComponentModelService;
        _SuiteDialogService = suiteDialogService;
        _SoftwareDataService = softwareDataService;
        _RegionNavigationService = regionNavigationService;
        _NetworkStateService = networkStateService;
        _SuiteUpdateCoordinatorService = suiteUpdateCoordinatorService;
        _NotificationService = notificationService;
        // A new configuration can be added only when some solution has a configuration template,
        // neither the software index nor the licenses are refreshing, and no uninstallation is
        // updating.
        _AddNewConfigurationCommand = new DelegateCommand(OnAddNewConfiguration,
            () => AreConfigurationsAvailable && !_SoftwareDataService.IsRefreshing && !_LicenseService.IsRefreshing && !IsUpdating);
        // Refreshing is blocked while a refresh is already running and while the software adapter
        // is running.
        _RefreshMaintenanceStatusCommand = new DelegateCommand(OnRefreshMaintenanceStatusAsync, () => !IsMaintenanceStatusRefreshing && !_SoftwareDataService.IsAdapterRunning);
        // Navigating to the apps store requires the network state to be Online; the network
        // listener re-evaluates this when that state changes.
        _GotoAppsCommand = new DelegateCommand(OnGotoApps, OnCanGotoApps);
        // Listeners created here with handlers attached but not yet registered are bound to their
        // sources in LazyInitialize, once the software is known.
        _LicenseRefreshingEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LicenseRefreshingEventListener.PropertyChanged += OnLicensesIsRefreshingPropertyChanged;
        _SoftwareDataServiceRefreshEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareDataServiceRefreshEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingPropertyChanged;
        _SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsAdapterRunningPropertyChanged;
        // Adapter-running and license-refreshing notifications do not depend on the software, so
        // they are registered immediately in the constructor.
        _SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsAdapterRunning));
        _UninstallOrCancelCommand = new RelayCommand(OnUninstallOrCancel, CanUninstallOrCancel);
        // InitMenu must run after _UninstallOrCancelCommand exists, because the menu item binds
        // that command.
        InitMenu();
        _LicenseServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LicenseServiceEventListener.PropertyChanged += OnLicenseServiceIsRefreshingChanged;
        _LicenseServiceEventListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
        _SoftwareInstallationServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareInstallationServiceEventListener.PropertyChanged += OnSoftwareInstallationServiceEventListenerPropertyChanged;
        _SoftwareListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareListener.PropertyChanged += OnSoftwareChanged;

        _SoftwareLicenseCollectionListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        // Any change to the available licenses rebuilds the solution items and, through
        // ResetItems, the tools, drivers and configurations.
        _SoftwareLicenseCollectionListener.CollectionChanged += delegate { ResetItems(); };

        _SolutionListListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _SolutionListListener.CollectionChanged += OnSolutionListCollectionChanged;

        _DriversListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _DriversListener.CollectionChanged += DriversListenerOnCollectionChanged;

        // add any event listeners first before invoking this methods
        _NetworkStateEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // Only the CanExecute state of the apps command depends on the network, so that is all
        // this handler refreshes, on the main thread.
        _NetworkStateEventListener.PropertyChanged += delegate { _MainThreadService.CheckAccessAndInvoke(_GotoAppsCommand.RaiseCanExecuteChanged, MainThreadPriority.Normal); };
        _InstallationEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _InstallationEventListener.PropertyChanged += delegate (object sender, PropertyChangedEventArgs _)
        {
            // When the tracked installation reaches a finished state, the driver list is rebuilt
            // to show the new installed versions.
            if ((sender as ISoftwareInstallation)?.IsFinished() == true)
                ResetDrivers();
        };
        _InstallationStateEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // Used only while an uninstallation started here is tracked; see OnUninstallOrCancelAsync.
        _InstallationStateEventListener.PropertyChanged += delegate { UpdateInstallationStateForUninstallation(); };
        _ConfigurationsListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _ConfigurationsListener.CollectionChanged += OnConfigurationsCollectionChanged;

        // Raises IsRefreshingLicense once, so that bindings pick up the current license state
        // before any change notification arrives.
        OnLicenseServiceIsRefreshingChanged(_LicenseService, new PropertyChangedEventArgs(nameof(ILicenseServiceContract.IsRefreshing)));

        _Logger = new Logger<InstalledSoftwareItemViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    #endregion

    #region publics

    /// <summary>
    /// Runs only once, guarded by IsInitialized. A null software throws ArgumentNullException,
    /// while a null parent is accepted here.
    /// </summary>
    public void LazyInitialize((ISoftware, IInstalledSoftwareBundleItemUiContract) parameters)
    {
        if (IsInitialized)
            return;

        _Software = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), "Software is null");
        _Parent = parameters.Item2;
        // Region names use underscores instead of dots; for example, major version "2.1" gives
        // region name "2_1".
        RegionName = _Software.MajorVersion.Replace('.', '_');
        // Registered with an empty property name. OnSoftwareChanged then switches on the name that
        // each notification reports.
        _SoftwareListener.Register(_Software, string.Empty);
        _SolutionListListener.Register(_Software.Solutions);
        _SoftwareLicenseCollectionListener.Register(_Software.AvailableLicenses);
        _LicenseRefreshingEventListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
        _SoftwareDataServiceRefreshEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
        _SoftwareInstallationServiceEventListener.Register(_SoftwareInstallationService, nameof(ISoftwareInstallationServiceContract.ActiveInstallation));
        _ConfigurationsListener.Register(_Software.Configurations);
        _DriversListener.Register(_Software.Dependencies);
        _NetworkStateEventListener.Register(_NetworkStateService, nameof(INetworkStateServiceContract.InternetConnectionState));
        IsInitialized = true;

        _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
    }

    /// <summary>
    /// Only a software whose adapter is an ILegacySoftwareAdapter is checked; for any other adapter
    /// nothing happens. All exceptions are logged and swallowed, which lets
    /// OnRefreshMaintenanceStatusAsync always clear its busy flag.
    /// </summary>
    public async Task RefreshMaintenanceStatusAsync()
    {
        try
        {
            _Logger.LogDebug("refreshing Maintenance state for software {software} - {version}", _Software.Name, _Software.MajorVersion);
            if (_Software.SoftwareAdapter is ILegacySoftwareAdapter adapter)
            {
                var result = await adapter.GetMaintenanceSystemStatusAsync();

                List<IMaintenanceStatusItemUiContract> newList = [];

                // A missing or failed status shows a warning notification and returns early. The
                // previous results and fix lists remain as they were, and the adapter is not run.
                if (result == null || !result.ResultStatusOk)
                {
                    _NotificationService.AddNotification(new ExtendedNotificationData(
                        NotificationType.Warning,
                        new ResourcesSerializableLocalizationData(LocalizationKey.IdSurfaceMultipleFactoriesProcessUpdateMaintenanceStatusWarning),
                        new ResourcesSerializableLocalizationData(LocalizationKey.IdSurfaceMultipleFactoriesProcessUpdateMaintenanceStatusWarningMessage)
                    ));
                    return;
                }

                newList.AddRange(result.CheckResults.Select(CreateMaintenanceStatusItemViewModel));
                MaintenanceStatusResults = newList;
                // Fix options are derived from the same status result; see GetCorrectSystemItems
                // for which ones are excluded.
                CorrectSystemItems = GetCorrectSystemItems(result);

                // The adapter is run only after both lists have been published.
                await _Software.RunSoftwareAdapterAsync();
            }
        }
        catch (Exception exception)
        {
            _Logger.LogError(exception, "Failed to refresh maintenance status");
        }
    }

    /// <summary>
    /// Can be called again with a new ancestor. The handler is removed from the previous region
    /// first, so badge changes are not handled twice.
    /// </summary>
    public bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
    {
        ArgumentNullException.ThrowIfNull(ancestorRegion);

        if (Region != null)
            Region.PropertyChanged -= OnRegionPropertyChanged;

        // Region callbacks, in order: this view model's name, the ancestor, the driver regions as
        // descendants, whether the parent has this item selected, and an action that selects it in
        // the parent and completes at once.
        Region = new Region(RegionName, () => (Region)ancestorRegion, () =>
        {
            // Drivers are initialized against this region once, and again after a driver rebuild
            // resets the flag.
            if (!_AreDescendantRegionsInitialized)
            {
                foreach (IDriverItemUiContract item in Drivers)
                    item.OnInitialization(Region, progressObserver);
                _AreDescendantRegionsInitialized = true;
            }

            // Reading Drivers here builds the driver list if it was reset, and the descendant
            // regions are always taken from the current list.
            return Drivers.Select(item => (Region)item.Region).ToList();
        }, () => _Parent.SelectedItem == this, () =>
        {
            _Parent.SelectedItem = this;
            return Task.CompletedTask;
        });
        Region.PropertyChanged += OnRegionPropertyChanged;
        return true;
    }

    /// <summary>
    /// Closing is never vetoed.
    /// </summary>
    public Task<bool> OnClosingAsync()
    {
        return Task.FromResult(true);
    }

    public Version GetSortingMajorVersionAsVersion()
    {
        return _Software.GetSortingMajorVersionAsVersion();
    }

    #endregion

    #region protected

    protected virtual void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A badge count change on the region affects both the drivers badge flag and the overall
        // badge visibility, so both are re-notified.
        if (e.PropertyName == nameof(Region.BadgeCount))
        {
            OnPropertyChanged(nameof(IsDriversBadgeVisible));
            OnPropertyChanged(nameof(BadgeVisibility));
        }
    }

    /// <summary>
    /// The incoming header is ignored. The one-line display name of the software is always shown,
    /// in the culture from the settings service.
    /// </summary>
    protected override object LocalizeHeader(object header)
    {
        return _Software.OneLineDisplayName[_SettingsService.Culture];
    }

    [ExcludeFromCodeCoverage]
    protected override IReadOnlyList<IInstalledSolutionUiContract> InitItems()
    {
        _Logger.LogDebug("Initializing items for software {software} - {version}", _Software.Name, _Software.MajorVersion);

        IReadOnlyList<IInstalledSolutionUiContract> oldItems = _OldItems;
        // The snapshot is consumed here, so a later build without a reset creates new view models
        // instead of reusing these.
        _OldItems = [];
        // An old item is reused when its Id equals the solution Id, compared with the invariant
        // culture. Otherwise a new solution view model is created and lazily initialized with the
        // solution.
        IInstalledSolutionUiContract[] newItems = _Software.Solutions
            .Where(solution => solution.Type == SolutionType.Solution)
            .ToList().Select(solution => oldItems.FirstOrDefault(old => old.Id.Equals(solution.Id, StringComparison.InvariantCulture))
                                  ?? CreateItemViewModel(solution)).ToArray();
        // New items can change which solutions exist, so the configuration availability and the
        // drivers badge are re-notified.
        OnPropertyChanged(nameof(AreConfigurationsAvailable));
        OnPropertyChanged(nameof(IsDriversBadgeVisible));

        return newItems;
    }

    [ExcludeFromCodeCoverage]
    protected override void ResetItems()
    {
        // The current items must be snapshotted before base.ResetItems discards them, so InitItems
        // can reuse them.
        _OldItems = Items?.ToArray() ?? [];

        base.ResetItems();

        // Tools, drivers and configurations all come from the same software, so they are reset
        // together with the items. Apps are reset only when a software data refresh ends.
        ResetTools();
        ResetDrivers();
        ResetConfigurations();

        Region?.InvalidateBadges();
    }

    private bool OnCanGotoApps()
    {
        return _NetworkStateService.InternetConnectionState == NetworkState.Online;
    }

    private void OnGotoApps()
    {
        // Navigation is started without awaiting it, so the command returns at once and any
        // failure of the navigation is not observed here.
        _RegionNavigationService.ActivateAsync(@"\SoftwareStore").ConfigureAwait(false);
    }

    private void OnSoftwareChanged(object sender, PropertyChangedEventArgs e)
    {
        // Maps software property names onto the view model properties derived from them. The
        // adapter change affects HasLegacySoftwareAdapter.
        switch (e.PropertyName)
        {
            case nameof(ISoftware.Version):
                OnPropertyChanged(nameof(Version));
                OnPropertyChanged(nameof(VersionString));
                break;
            case nameof(ISoftware.DisplayVersion):
                OnPropertyChanged(nameof(DisplayVersionString));
                break;
            case nameof(ISoftware.DisplayMajorVersion):
                OnPropertyChanged(nameof(DisplayMajorVersion));
                break;
            case nameof(ISoftware.SoftwareAdapter):
                OnPropertyChanged(nameof(HasLegacySoftwareAdapter));
                break;
        }

        // Raised for every software notification, whatever its property name.
        OnPropertyChanged(nameof(IsDriversBadgeVisible));
    }

    [ExcludeFromCodeCoverage]
    private void ResetTools()
    {
        // Each Reset method follows the same pattern: snapshot the current list, clear it and its
        // init flag, then notify so the next read of the property rebuilds it.
        _OldToolItems = _ToolItems?.ToArray() ?? [];
        _ToolItems = null;
        _IsInitToolItems = false;
        OnPropertyChanged(nameof(Tools));
    }

    private void DriversListenerOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        ResetDrivers();
    }

    [ExcludeFromCodeCoverage]
    private void ResetDrivers()
    {
        _OldDriverItems = _DriverItems?.ToArray() ?? [];
        _DriverItems = null;
        _IsInitDriverItems = false;
        // Drivers will be new objects after the rebuild, so their region initialization must run
        // again.
        _AreDescendantRegionsInitialized = false;
        OnPropertyChanged(nameof(Drivers));
        OnPropertyChanged(nameof(IsDriversBadgeVisible));
    }

    [ExcludeFromCodeCoverage]
    private void ResetApps()
    {
        _OldAppItems = _AppItems?.ToArray() ?? [];
        _AppItems = null;
        _IsInitAppItems = false;
        OnPropertyChanged(nameof(Apps));
    }

    private void OnConfigurationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        ResetConfigurations();
    }

    private void OnSolutionListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        ResetItems();
    }

    /// <summary>
    /// When the active installation is a software index installation, this view model listens to
    /// its State. When there is no active installation, it stops listening and re-checks any
    /// pending uninstallation. Other installation types change neither.
    /// </summary>
    private void OnSoftwareInstallationServiceEventListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (_SoftwareInstallationService.ActiveInstallation?.SoftwareIndexType == SoftwareType.SoftwareIndex)
            _InstallationEventListener.Register(_SoftwareInstallationService.ActiveInstallation, nameof(ISoftwareInstallation.State));
        else if (_SoftwareInstallationService.ActiveInstallation == null)
        {
            _InstallationEventListener.Unregister();
            UpdateInstallationStateForUninstallation();
        }

        // Whatever the case, the uninstall command is re-evaluated on the main thread, because its
        // CanExecute depends on the active installation.
        _MainThreadService.CheckAccessAndInvoke(_UninstallOrCancelCommand.RaiseCanExecuteChanged, MainThreadPriority.Normal);
    }

    /// <summary>
    /// Shared by InitItems and InitToolItems. Each new solution view model receives only the
    /// solution as its lazy parameter.
    /// </summary>
    private IInstalledSolutionUiContract CreateItemViewModel(ISolution solution)
    {
        return _SimpleComponentModelService
            .GetContractedViewModelLazyInitialize<IInstalledSolutionUiContract>()
            .AddLazyParameter(solution)
            .LazyInitialize();
    }

    /// <summary>
    /// The license refresh state changes the add-configuration command, its explanatory text and
    /// IsRefreshingLicense. All three are raised on the main thread.
    /// </summary>
    private void OnLicensesIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            _AddNewConfigurationCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(AddNewConfigurationDescription));
            OnPropertyChanged(nameof(IsRefreshingLicense));
        }, MainThreadPriority.Normal);
    }

    private void OnSoftwareDataServiceIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            _AddNewConfigurationCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(AddNewConfigurationDescription));
            OnPropertyChanged(nameof(IsRefreshing));

            // When the software index refresh has ended, the drivers and apps are rebuilt from the
            // refreshed data; tools and configurations are not touched here.
            if (!IsRefreshing)
            {
                ResetDrivers();
                ResetApps();
            }
        }, MainThreadPriority.Normal);
    }

    private void OnSoftwareDataServiceIsAdapterRunningPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The property change is raised on the calling thread, while the command notification is
        // marshalled to the main thread.
        OnPropertyChanged(nameof(IsSoftwareAdapterRunning));
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            _RefreshMaintenanceStatusCommand.RaiseCanExecuteChanged();
        }, MainThreadPriority.Normal);
    }

    private void ResetConfigurations()
    {
        _OldConfigurationItems = _ConfigurationItems?.ToArray() ?? [];
        _ConfigurationItems = null;
        _IsInitConfigurationItems = false;
        OnPropertyChanged(nameof(Configurations));
    }

    private void OnAddNewConfiguration()
    {
        // Opens the dialog in New mode for this software's name and major version, with an empty
        // string as the last argument.
        IConfigurationDialog configurationDialog = _SuiteDialogService.CreateConfigurationDialog(
            ConfigurationDialogMode.New,
            _Software.Name,
            _Software.MajorVersion,
            string.Empty);

        // The configuration list is rebuilt only when the dialog reports a positive result.
        if (configurationDialog.ShowModal())
            ResetConfigurations();
    }

    [ExcludeFromCodeCoverage]
    private IReadOnlyList<IInstalledSolutionUiContract> InitToolItems()
    {
        IReadOnlyList<IInstalledSolutionUiContract> oldToolItems = _OldToolItems;
        _OldToolItems = [];
        List<ISolution> toolSolutions = _Software.Solutions.Where(solution => solution.Type == SolutionType.Tool).ToList();
        // Reuses an old tool item with the same Id, as InitItems does for solutions. _ToolItems is
        // set here and again by the Tools getter with the same array.
        _ToolItems = toolSolutions.Select(solution => oldToolItems.FirstOrDefault(old => old.Id.Equals(solution.Id, StringComparison.InvariantCulture))
            ?? CreateItemViewModel(solution)).ToArray();
        OnPropertyChanged(nameof(HasTools));
        return _ToolItems;
    }

    [ExcludeFromCodeCoverage]
    private IReadOnlyList<IDriverItemUiContract> InitDriverItems()
    {
        _Logger.LogTrace("Init driver items for '{softwareName}'", _Software.Name);

        // Cleared again here so that a build triggered directly by the Drivers getter also
        // reinitializes driver regions.
        _AreDescendantRegionsInitialized = false;

        IReadOnlyList<IDriverItemUiContract> oldDriverItems = _OldDriverItems;
        _OldDriverItems = [];
        // Each dependency yields a first tuple of (newest installed, newest available, enabled),
        // followed by one tuple per parallel installed software with no available software. For
        // example, a dependency with one parallel install gives two tuples.
        _DriverItems = _Software.Dependencies.SelectMany(dependency =>
        {
            IReadOnlyList<ISoftware> parallelSoftware = dependency.GetParallelInstalledSoftwareList();
            var value = parallelSoftware?.Select(software => (software, default(ISoftware), dependency.IsEnabled)).ToList() ?? [];
            value.Insert(0, (dependency.GetNewestInstalledSoftware(), dependency.GetNewestAvailableSoftware(), dependency.IsEnabled));
            return value;
        }).Where(tuple => tuple.Item1 != null || (tuple.Item2 != null && tuple.Item3)).Select(tuple =>
        {
            // An old item is reused only when its AvailableVersion text equals the first tuple
            // entry's version and its InstalledVersion equals the second's; a missing software
            // counts as an empty string, and a null version on the old item never matches.
            IDriverItemUiContract driverItem = oldDriverItems.FirstOrDefault(old => (old.AvailableVersion?.Equals(tuple.Item1?.Version.ToString() ?? string.Empty, StringComparison.InvariantCulture) ?? false)
                                                                             && (old.InstalledVersion?.Equals(tuple.Item2?.Version.ToString() ?? string.Empty, StringComparison.InvariantCulture) ?? false));
            // New driver items receive the software, both tuple entries and this view model, in
            // that order.
            return driverItem ?? _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IDriverItemUiContract>()
                .AddLazyParameter(_Software)
                .AddLazyParameter(tuple.Item1)
                .AddLazyParameter(tuple.Item2)
                .AddLazyParameter(this)
                .LazyInitialize();
        }).ToArray();

        // True when any enabled and licensed dependency has an empty software list; false when
        // there are no dependencies at all.
        MissingDependency = _Software.Dependencies?.Any(d => d.IsEnabled && d.IsLicensed && d.SoftwareList.Count == 0) ?? false;
        OnPropertyChanged(nameof(HasDependencies));
        OnPropertyChanged(nameof(IsDriversBadgeVisible));
        return _DriverItems;
    }

    [ExcludeFromCodeCoverage]
    private IReadOnlyList<IInstalledConfigurationItemUiContract> InitConfigurationItems()
    {
        IReadOnlyList<IInstalledConfigurationItemUiContract> oldConfigurationItems = _OldConfigurationItems;
        _OldConfigurationItems = [];
        // Configurations are sorted by their solution's display name in the current culture, then
        // by their own display name.
        List<ISolutionConfiguration> orderConfigurations = _Software.Configurations
            .OrderBy(s => s.GetSolution().DisplayName[_SettingsService.Culture])
            .ThenBy(s => s.DisplayName)
            .ToList();
        _ConfigurationItems = orderConfigurations.Select(configuration =>
        {
            IInstalledConfigurationItemUiContract itemViewModel = oldConfigurationItems.FirstOrDefault(old => old.Id.Equals(configuration.Id, StringComparison.InvariantCulture));
            // New configuration items get false as their second lazy parameter.
            return itemViewModel ?? _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IInstalledConfigurationItemUiContract>()
                .AddLazyParameter(configuration)
                .AddLazyParameter(false)
                .LazyInitialize();
        }).ToArray();
        return _ConfigurationItems;
    }

    [ExcludeFromCodeCoverage]
    private IReadOnlyList<ISoftwareAppUiContract> InitAppItems()
    {
        // Starts at most one background load at a time, and only while no list is cached. The load
        // is not awaited, so the caller gets an empty list until LoadAppsAsync publishes the
        // result.
        if (!IsLoadingAppItems && _AppItems == null)
        {
            IsLoadingAppItems = true;
            LoadAppsAsync();
        }
        return _AppItems ?? [];
    }

    [ExcludeFromCodeCoverage]
    private async Task LoadAppsAsync()
    {
        try
        {
            _Logger.LogTrace("Async loading app items for '{softwareName}'", _Software.Name);

            IReadOnlyList<ISoftwareAppUiContract> oldAppItems = _OldAppItems;
            _OldAppItems = [];
            IReadOnlyList<ISoftwareApp> apps = await _Software.GetAppsAsync().ConfigureAwait(false);
            // Apps are sorted by display name in the current culture. A null app list gives an
            // empty array, and old app view models with a matching Id are reused.
            ISoftwareAppUiContract[] newItems = apps?.OrderBy(app => app.DisplayName[_SettingsService.Culture]).Select(app =>
            {
                ISoftwareAppUiContract itemViewModel = oldAppItems.FirstOrDefault(old => old.Id.Equals(app.Id, StringComparison.InvariantCulture));
                return itemViewModel ?? _SimpleComponentModelService.GetContractedViewModelLazyInitialize<ISoftwareAppUiContract>()
                    .AddLazyParameter(app)
                    .AddLazyParameter(_Software)
                    .LazyInitialize();
            }).ToArray() ?? [];

            // The list is assigned and announced on the main thread, because bindings read Apps
            // there.
            await _MainThreadService.CheckAccessAndInvokeAsync(() =>
            {
                _AppItems = newItems;
                OnPropertyChanged(nameof(Apps));
            }, MainThreadPriority.Normal).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            _Logger.LogError(exception, "Failed to load apps for '{softwareName}'", _Software.Name);
        }
        finally
        {
            // Cleared whether the load succeeded or failed, so a later reset can start a new load.
            IsLoadingAppItems = false;
        }
    }

    private ILocalizationData GetAddNewConfigurationDescription()
    {
        // When both refreshes are running, the combined message takes precedence over the single
        // ones. It returns null when neither is running, so no description is shown.
        if (_LicenseService.IsRefreshing && _SoftwareDataService.IsRefreshing)
            return new ResourcesLocalizationData(LocalizationKey.IdSurfaceProcessLicenseAndSoftwareIndexReadingAreRunningInBackground);

        if (_LicenseService.IsRefreshing)
            return new ResourcesLocalizationData(LocalizationKey.IdSurfaceProcessLicenseReadingIsRunningInBackground);

        if (_SoftwareDataService.IsRefreshing)
            return new ResourcesLocalizationData(LocalizationKey.IdSurfaceProcessSoftwareIndexReadingIsRunningInBackground);

        return null;
    }

    /// <summary>
    /// async void as a command handler; an exception from the refresh is logged by
    /// RefreshMaintenanceStatusAsync, so IsMaintenanceStatusRefreshing is still reset.
    /// </summary>
    private async void OnRefreshMaintenanceStatusAsync()
    {
        IsMaintenanceStatusRefreshing = true;
        await RefreshMaintenanceStatusAsync().ConfigureAwait(false);
        // The reset is marshalled to the main thread because the setter raises the command's
        // CanExecuteChanged.
        await _MainThreadService.CheckAccessAndInvokeAsync(() => { IsMaintenanceStatusRefreshing = false; }, MainThreadPriority.Normal).ConfigureAwait(false);
    }

    [ExcludeFromCodeCoverage]
    private IMaintenanceStatusItemUiContract CreateMaintenanceStatusItemViewModel(IMaintenanceStatusResult maintenanceStatusResult)
    {
        // Each status item receives its check result, this view model and the software, in that
        // order.
        return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IMaintenanceStatusItemUiContract>()
            .AddLazyParameter(maintenanceStatusResult)
            .AddLazyParameter(this)
            .AddLazyParameter(_Software)
            .LazyInitialize();
    }

    [ExcludeFromCodeCoverage]
    private IMaintenanceCorrectSystemItemUiContract CreateMaintenanceCorrectSystemViewModel(string fixOption)
    {
        // Each fix item receives its fix option string, this view model and the software, in that
        // order.
        return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IMaintenanceCorrectSystemItemUiContract>()
            .AddLazyParameter(fixOption)
            .AddLazyParameter(this)
            .AddLazyParameter(_Software)
            .LazyInitialize();
    }

    /// <summary>
    /// Keeps the available fixes that are neither NONE nor CHECK_UPDATE nor already named by a
    /// check result. For example, available fixes NONE, A and B with one check result naming A give
    /// a single item for B. Comparison is exact and case-sensitive.
    /// </summary>
    private List<IMaintenanceCorrectSystemItemUiContract> GetCorrectSystemItems(IMaintenanceSystemStatus systemStatus)
    {
        IEnumerable<string> fixOptions = systemStatus.AvailableFixes;
        List<string> excludeFixOptions =
        [
            "NONE",
            "CHECK_UPDATE"
        ];
        excludeFixOptions.AddRange(systemStatus.CheckResults.Select(checkResult => checkResult.Fix));

        return fixOptions.Where(x => !excludeFixOptions.Contains(x)).Select(CreateMaintenanceCorrectSystemViewModel).ToList();
    }

    /// <summary>
    /// Builds a single root menu entry with an icon. Its only child is the Remove item, which is
    /// bound to the uninstall command and whose tooltip is set by CanUninstallOrCancel and
    /// IsRunning.
    /// </summary>
    private void InitMenu()
    {
        UIMenuItemViewModel rootMenu = new()
        {
            Icon = EUIZuiIcons.ZenlelioCrossingArrows
        };
        _UninstallMenuItem = new LocalizableMenuItemViewModel(_SettingsService)
        {
            LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.IdSurfaceRemove),
            Command = _UninstallOrCancelCommand
        };

        Menu = [rootMenu];
        rootMenu.ItemsSource = [_UninstallMenuItem];
    }

    private bool IsRunning()
    {
        // Besides returning the running state, it sets the Remove item's tooltip to the
        // not-possible text when the software is running. This overrides the tooltip set just
        // before in CanUninstallOrCancel.
        bool runningSoftware = _Software.GetIsRunning();
        if (runningSoftware)
            _UninstallMenuItem.LocalizableToolTip = new ResourcesLocalizationData(LocalizationKey.IdSurfaceUninstallSoftwareNotPossibleDescription);
        return runningSoftware;
    }

    private bool CanUninstallOrCancel()
    {
        // The second operand is evaluated only when ActiveInstallation is null, so this flag is
        // true exactly when any installation is active.
        bool isActivateInstallation = _SoftwareInstallationService.ActiveInstallation != null
                                      || _SoftwareInstallationService.ActiveInstallation?.State is not null and not (InstallationState.Pending or InstallationState.Installing);
        _UninstallMenuItem.LocalizableToolTip = IsUninstalling || isActivateInstallation
            ? new ResourcesLocalizationData(LocalizationKey.IdSurfaceUninstallSoftwareProcessIsRunning)
            : null;
        // IsRunning is last and is evaluated only when every other condition allows uninstalling,
        // so the running tooltip appears only in that case.
        return !IsUninstalling && !isActivateInstallation && !_SoftwareDataService.IsRefreshing
               && _Software.CanUninstall
               && !IsRunning();
    }

    /// <summary>
    /// async void command handler. The suite update coordinator is checked first; when it returns
    /// false the uninstall does not start, and any exception is logged.
    /// </summary>
    private async void OnUninstallOrCancel()
    {
        try
        {
            bool suiteRunUpdate = await _SuiteUpdateCoordinatorService.ValidateAndUpdateSuiteAsync(_Software, true);
            if (!suiteRunUpdate)
                return;

            _Logger.LogDebug("Initializing uninstallation for software {software} - {version}", _Software.Name, _Software.MajorVersion);

            await OnUninstallOrCancelAsync().ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            _Logger.LogError(exception, "Failed to install software");
        }
    }

    private async Task OnUninstallOrCancelAsync()
    {
        CultureInfo currentCulture = _SettingsService.CultureInfo;
        // Proceeds only when no installation is active and the software is installed; otherwise
        // the command does nothing.
        if (_SoftwareInstallationService.ActiveInstallation == null && _Software.IsInstalled)
        {
            IUIMessageBox messageBox = _SuiteDialogService.CreateUIMessageBox();
            messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.IdSurfaceProcessUninstallInstruction, currentCulture);
            messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.IdSurfaceProcessUninstallConfirmationText, currentCulture, _Software.OneLineDisplayName[_SettingsService.Culture], _Software.DisplayMajorVersion);
            messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES,
                ResourcesLocalization.Localize(LocalizationKey.IdSurfaceProcessUninstallYes, currentCulture), EUIMessageBoxButtonStandardAction.DEFAULT));
            messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO,
                ResourcesLocalization.Localize(LocalizationKey.IdSurfaceProcessUninstallNo, currentCulture), EUIMessageBoxButtonStandardAction.CANCEL));
            messageBox.Icon = EUIMessageBoxIcon.INFORMATION;
            messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.IdSurfaceQuestion, currentCulture);
            messageBox.ShowDialog();
            // Only a NO result cancels. Any other result from the message box continues with the
            // uninstallation.
            if (messageBox.Result == EUIMessageBoxResult.NO)
            {
                _Logger.LogDebug("User canceled uninstallation process");
                IsUninstalling = false;
                return;
            }

            // Set before starting, and the command is re-evaluated, so the menu item is disabled
            // while the uninstallation is queued.
            IsUninstalling = true;
            _UninstallOrCancelCommand.RaiseCanExecuteChanged();
            // Uninstall runs on a separate task. A failure there is logged, reported as a warning
            // notification and clears IsUninstalling, which skips the tracking below.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    _Logger.LogDebug("Uninstallation of {software} {majorVersion} started", _Software.Name, _Software.MajorVersion);
                    _Software.Uninstall();
                }
                catch (Exception exception)
                {
                    _Logger.LogError(exception, "Failed to queue uninstallation of '{softwareName} {softwareVersion}'", _Software.Name, _Software.MajorVersion);
                    _NotificationService.AddNotification(new ExtendedNotificationData(
                        NotificationType.Warning,
                        new ResourcesSerializableLocalizationData(LocalizationKey.IdSurfaceMultipleFactoriesProcessNotificationUninstallErrorTitle),
                        new ResourcesSerializableLocalizationData(LocalizationKey.IdSurfaceMultipleFactoriesProcessNotificationUninstallErrorMessage,
                            new StringSerializableLocalizationData($"{_Software.Name} {_Software.MajorVersion}"))
                    ));
                    IsUninstalling = false;
                }
            }).ConfigureAwait(false);
            if (IsUninstalling)
            {
                if (_SoftwareInstallationService.ActiveInstallation != null)
                {
                    // Only an installation for this software name and major version is tracked,
                    // through its State changes.
                    if (_SoftwareInstallationService.ActiveInstallation?.SoftwareName == _Software.Name
                        && _SoftwareInstallationService.ActiveInstallation?.InstalledMajorVersion == _Software.MajorVersion)
                        _InstallationStateEventListener.Register(_SoftwareInstallationService.ActiveInstallation, nameof(ISoftwareInstallation.State));
                }

                // Called at once as well, in case the installation has already finished or no
                // installation was started.
                UpdateInstallationStateForUninstallation();
            }
        }
    }

    private void UpdateInstallationStateForUninstallation()
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            // A finished or missing installation ends a running uninstallation and clears both
            // flags. An active installation marks the view model as updating, which blocks adding
            // configurations.
            if ((_SoftwareInstallationService.ActiveInstallation == null || _SoftwareInstallationService.ActiveInstallation.IsFinished())
                && IsUninstalling)
            {
                IsUninstalling = false;
                IsUpdating = false;
                _Logger.LogDebug("Uninstallation of {software} {majorVersion} finished", _Software.Name, _Software.MajorVersion);
            }
            else if (_SoftwareInstallationService.ActiveInstallation?.IsActive() == true)
            {
                _Logger.LogDebug("Uninstallation of {software} {majorVersion} active", _Software.Name, _Software.MajorVersion);
                IsUpdating = true;
            }

            // Both commands depend on IsUninstalling or IsUpdating, so they are re-evaluated after
            // every state update.
            _AddNewConfigurationCommand.RaiseCanExecuteChanged();
            _UninstallOrCancelCommand.RaiseCanExecuteChanged();
        }, MainThreadPriority.Normal);
    }

    private void OnLicenseServiceIsRefreshingChanged(object sender, PropertyChangedEventArgs e)
    {
        // The license listener registered in the constructor and the manual call there both come
        // through here; only IsRefreshing notifications are forwarded.
        if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture))
            OnPropertyChanged(nameof(IsRefreshingLicense));
    }

    #endregion

    #region properties

    /// <summary>
    /// Reading this builds the tool list if it has not been built yet.
    /// </summary>
    public bool HasTools => Tools.Count > 0;

    public IReadOnlyList<IInstalledSolutionUiContract> Tools
    {
        get
        {
            if (!_IsInitToolItems)
            {
                _IsInitToolItems = true;
                _ToolItems = InitToolItems();
            }

            return _ToolItems;
        }
    }

    public IReadOnlyList<IDriverItemUiContract> Drivers
    {
        get
        {
            if (!_IsInitDriverItems)
            {
                _IsInitDriverItems = true;
                _DriverItems = InitDriverItems();
                // The change is announced from inside the getter after the rebuild, so bindings
                // re-read the new list.
                OnPropertyChanged(nameof(Drivers));
            }

            return _DriverItems;
        }
    }

    public IReadOnlyList<IConfigurationItemUiContract> Configurations
    {
        get
        {
            if (!_IsInitConfigurationItems)
            {
                _IsInitConfigurationItems = true;
                _ConfigurationItems = InitConfigurationItems();
            }

            return _ConfigurationItems;
        }
    }

    public IReadOnlyList<ISoftwareAppUiContract> Apps
    {
        get
        {
            if (!_IsInitAppItems)
            {
                _IsInitAppItems = true;
                _AppItems = InitAppItems();
            }

            // After the first read this is never null: it is the empty list returned while
            // loading, or the list published by LoadAppsAsync.
            return _AppItems;
        }
    }

    public ICommand AddNewConfigurationCommand => _AddNewConfigurationCommand;

    public ILocalizationData AddNewConfigurationDescription => GetAddNewConfigurationDescription();

    public IReadOnlyList<IMaintenanceStatusItemUiContract> MaintenanceStatusResults
    {
        get => _MaintenanceStatusResults;
        private set => SetProperty(ref _MaintenanceStatusResults, value);
    }

    public IReadOnlyList<IMaintenanceCorrectSystemItemUiContract> CorrectSystemItems
    {
        get => _AdditionalFixOptions;
        private set => SetProperty(ref _AdditionalFixOptions, value);
    }

    public ICommand RefreshMaintenanceStatusCommand => _RefreshMaintenanceStatusCommand;

    public bool IsMaintenanceStatusRefreshing
    {
        get => _IsMaintenanceStatusRefreshing;
        private set
        {
            // The command is re-evaluated only when the value actually changes.
            if (SetProperty(ref _IsMaintenanceStatusRefreshing, value))
                _RefreshMaintenanceStatusCommand.RaiseCanExecuteChanged();
        }
    }

    public bool IsRefreshing => _SoftwareDataService.IsRefreshing;

    public bool MissingDependency
    {
        get => _MissingDependency;
        private set => SetProperty(ref _MissingDependency, value);
    }

    /// <summary>
    /// Exposes the solution items through the base contract's item type.
    /// </summary>
    IReadOnlyList<ISolutionUiContract> ISoftwareItemUiContract.Items => Items;

    public IEnumerable<IUIMenuGenericItem> Menu { get; private set; }

    public bool IsRefreshingLicense => _LicenseService.IsRefreshing;

    public bool IsSoftwareAdapterRunning => _SoftwareDataService.IsAdapterRunning;

    public string DisplayMajorVersion => _Software.DisplayMajorVersion;

    public string SortingMajorVersion => _Software.SortingMajorVersion;

    public string MajorVersion => _Software.MajorVersion;

    public Version Version => _Software.Version;

    public string VersionString => _Software.Version?.ToString();

    public string DisplayVersionString =>
        SoftwareVersionDisplayHelper.CreateDisplayVersionString(_Software.DisplayVersion, _Software.Type);

    /// <summary>
    /// Reading this builds the driver list if needed. It is true when any installed driver has an
    /// update available.
    /// </summary>
    public bool IsDriversBadgeVisible => Drivers?.Any(driver => driver.IsInstalled && driver.IsUpdateAvailable) == true;

    public bool IsUpdating
    {
        get => _IsUpdating;
        private set => SetProperty(ref _IsUpdating, value);
    }

    public bool IsUninstalling
    {
        get => _IsUninstalling;
        private set => SetProperty(ref _IsUninstalling, value);
    }

    /// <summary>
    /// True when at least one solution has a configuration template; this feeds the
    /// add-configuration command.
    /// </summary>
    public virtual bool AreConfigurationsAvailable => _Software.Solutions.Any(solution => solution.ConfigurationTemplate != null);

    public bool HasLegacySoftwareAdapter => _Software?.SoftwareAdapter is ILegacySoftwareAdapter;

    public bool HasDependencies => _Software.Dependencies?.Any() == true;

    public int SelectedTabIndex
    {
        get => _SelectedTabRegionId;
        set => SetProperty(ref _SelectedTabRegionId, value);
    }

    public ICommand GotoAppsCommand => _GotoAppsCommand;

    public IRegion Region { get; private set; }

    public string RegionName { get; private set; }

    /// <summary>
    /// Collapsed when the region's badge count is zero; for example, a count of 2 makes the badge
    /// visible.
    /// </summary>
    public Visibility BadgeVisibility => Region.BadgeCount > 0 ? Visibility.Visible : Visibility.Collapsed;

    private bool IsLoadingAppItems
    {
        // The interlocked helpers let the background load clear this flag while the main thread
        // reads it.
        get => GetPropertyInterlocked(ref _IsLoadingAppItems);
        set => SetPropertyInterlocked(ref _IsLoadingAppItems, value);
    }

    #endregion
}
