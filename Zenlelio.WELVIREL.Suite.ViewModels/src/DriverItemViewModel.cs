/*
 * Drives the UI for one driver entry listed under an installed software item, offering install,
 * update, reinstall, uninstall and cancel actions plus status messages about conflicts and version
 * compatibility. LazyInitialize must run first: it stores the drivers and parent item, picks the
 * driver the entry acts on, finds the root's dependency that lists it and registers the weak
 * listeners. OnInitialization then builds the navigation region from RegionName, which
 * LazyInitialize sets. Most displayed properties are computed on each read, so service events only
 * raise change notifications and re-evaluate the commands on the main thread. Install and
 * uninstall set a shared "starting" flag, pass suite validation through the update coordinator,
 * then act on the driver; async void wrappers reset the flag and refresh the state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Exported through MEF as the implementation of IDriverItemUiContract; the NonShared policy gives
/// each import its own instance, so every driver row keeps its own state.
/// </summary>
[ViewModelExport(typeof(IDriverItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class DriverItemViewModel : HeaderedViewModel, IDriverItemUiContract,
    ILazyInitialization<(ISoftware Root, ISoftware? InstalledDriver, ISoftware? AvailableDriver, IInstalledSoftwareItemUiContract ItemModel)>
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly IElevationInfoServiceContract _ElevationInfoService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ISuiteUpdateCoordinatorServiceContract _SuiteUpdateCoordinatorService;
    private readonly ILogger<DriverItemViewModel> _Logger;

    /// <summary>
    /// One weak listener per event source, so a listener can be re-registered or unregistered
    /// without touching the others; the sources are registered in LazyInitialize.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _ElevationServiceEventListener;
    private readonly IUIWeakPropertyEventListener _ActiveInstallationEventListener;
    private readonly IUIWeakPropertyEventListener _DependencyEventListener;
    private readonly IUIWeakEnumerableEventListener _ConflictsListener;
    private readonly IUIWeakPropertyEventListener _SoftwareInstallationListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
    private readonly IUIWeakPropertyEventListener _SuiteUpdateCoordinatorListener;

    private readonly DelegateCommand _InstallCommand;
    private readonly DelegateCommand _CancelCommand;
    private readonly DelegateCommand _UninstallCommand;

    /// <summary>
    /// True from the moment an install or uninstall is started until its wrapper's finally block,
    /// so both can-execute checks stay false before an active installation exists.
    /// </summary>
    private bool _StartingInstallOrUninstall;

    private ISoftware? _InstalledDriver;
    private ISoftware? _AvailableDriver;
    /// <summary>
    /// The driver the entry acts on: the available driver if there is one, otherwise the installed
    /// one; its name, major version and conflicts drive most checks.
    /// </summary>
    private ISoftware? _Driver;
    /// <summary>
    /// The root software's dependency whose software list contains the chosen driver; its version
    /// ranges decide whether the installed driver is compatible.
    /// </summary>
    private ISoftwareDependency? _Dependency;

    private IInstalledSoftwareItemUiContract? _Parent;

    [ImportingConstructor]
    public DriverItemViewModel([Import] ISettingsServiceContract settingsService,
                               [Import] IUIWeakEventListenerService weakEventListenerService,
                               [Import] ILicenseServiceContract licenseService,
                               [Import] ISuiteDialogServiceContract suiteDialogService,
                               [Import] IMainThreadServiceContract mainThreadService,
                               [Import] ISoftwareInstallationServiceContract softwareInstallationService,
                               [Import] IRegistryServiceContract registryService,
                               [Import] ILoginServiceContract loginService,
                               [Import] IElevationInfoServiceContract elevationInfoService,
                               [Import] ISoftwareDataServiceContract softwareDataService,
                               [Import] ISuiteUpdateCoordinatorServiceContract suiteUpdateCoordinatorService,
                               [Import] ILoggerFactory loggerFactory)
        : base(null, null, null)
    {
        _SettingsService = settingsService;
        _SuiteDialogService = suiteDialogService;
        _MainThreadService = mainThreadService;
        _SoftwareInstallationService = softwareInstallationService;
        _ElevationInfoService = elevationInfoService;
        _SoftwareDataService = softwareDataService;
        _SuiteUpdateCoordinatorService = suiteUpdateCoordinatorService;

        // The can-execute delegates are only re-queried when UpdateButtons raises
        // CanExecuteChanged, so every state they read must trigger UpdateButtons when it changes.
        _UninstallCommand = new DelegateCommand(OnUninstall, CanUninstall);
        _InstallCommand = new DelegateCommand(OnInstall, CanInstallOrUpdate);
        _CancelCommand = new DelegateCommand(OnCancel, CanCancel);

        // Not registered here; OnActiveInstallationPropertyChanged points it at the State of an
        // active installation that matches this driver.
        _SoftwareInstallationListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareInstallationListener.PropertyChanged += (_, _) => UpdateInstallationState();

        _ActiveInstallationEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _ActiveInstallationEventListener.PropertyChanged += OnActiveInstallationPropertyChanged;

        _ElevationServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _ElevationServiceEventListener.PropertyChanged += (_, _) => OnPropertyChanged(nameof(RequiresAdministrativeRights));

        _SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // Both can-execute checks read IsRefreshing, so a refresh toggles button enablement.
        _SoftwareDataServiceEventListener.PropertyChanged += (_, _) => _MainThreadService.CheckAccessAndInvoke(() => UpdateButtons());

        _ConflictsListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _ConflictsListener.CollectionChanged += (_, _) => UpdateMessage();

        _DependencyEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _DependencyEventListener.PropertyChanged += (_, _) => UpdateMessage();

        _SuiteUpdateCoordinatorListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // IsValidating is also read by the can-execute checks.
        _SuiteUpdateCoordinatorListener.PropertyChanged += (_, _) => UpdateButtons();

        _Logger = new Logger<DriverItemViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    public bool IsInstalled => _InstalledDriver != null;

    public bool IsSecurityUpdateAvailable => _AvailableDriver?.IsSecurityUpdate ?? false;

    public bool IsUpdateAvailable => _AvailableDriver != null;

    /// <summary>
    /// Needs _Driver set, so only valid after LazyInitialize. True only when the active
    /// installation has this driver's name and major version and is downloading, installing or
    /// waiting for restart; an installation of the same name with another major version gives
    /// false.
    /// </summary>
    public bool IsUpdating
    {
        get
        {
            return _SoftwareInstallationService.ActiveInstallation != null && string.Equals(_SoftwareInstallationService.ActiveInstallation.InstalledMajorVersion, _Driver!.MajorVersion, StringComparison.InvariantCulture) &&
                   string.Equals(_SoftwareInstallationService.ActiveInstallation.SoftwareName, _Driver!.Name, StringComparison.InvariantCulture)
                   && _SoftwareInstallationService.ActiveInstallation.State
                   is (InstallationState
                   .Downloading or InstallationState
                   .Installing or InstallationState
                   .WaitingForRestart);
        }
    }

    public IEnumerable<IUIMenuGenericItem> Menu { get; private set; }

    public ILocalizationData ActionTitle => GetActionTitle();

    public ILocalizationData ActionDescription => GetActionDescription();

    public ICommand InstallCommand => _InstallCommand;

    public ICommand CancelCommand => _CancelCommand;

    public ILocalizationData ShortMessage => GetShortMessage();

    public ILocalizationData LongMessage => GetLongMessage();

    public Enum MessageIcon => GetMessageIcon();

    /// <summary>
    /// False whenever the elevation service is available or no driver is set.
    /// </summary>
    public bool RequiresAdministrativeRights => !_ElevationInfoService.IsServiceAvailable && _Driver?.InstallationRequiresAdministrativeRights == true;

    public IRegion Region { get; private set; }

    public string RegionName { get; private set; }

    /// <summary>
    /// Hidden rather than Collapsed, so the badge keeps its layout space when not shown.
    /// </summary>
    public Visibility BadgeVisibility => (IsInstalled && IsUpdateAvailable) ? Visibility.Visible : Visibility.Hidden;

    public string InstalledVersion => _InstalledDriver?.Version.ToString();

    public string AvailableVersion => _AvailableDriver?.Version.ToString();

    /// <summary>
    /// Repeated calls after a successful initialization are ignored.
    /// </summary>
    public void LazyInitialize((ISoftware Root, ISoftware? InstalledDriver, ISoftware? AvailableDriver, IInstalledSoftwareItemUiContract ItemModel) parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        // A null root throws before any field is written.
        var parentSoftware = parameters.Root ?? throw new ArgumentNullException(nameof(parameters), "ParentSoftware is null");
        _InstalledDriver = parameters.InstalledDriver;
        _AvailableDriver = parameters.AvailableDriver;
        _Parent = parameters.ItemModel;

        // The drivers and parent are already stored when this throws, but IsInitialized stays
        // false, so a later call can retry.
        if (_AvailableDriver == null && _InstalledDriver == null)
        {
            throw new ArgumentException("Installed and available driver should not be null");
        }

        // Preferring the available driver means name and conflicts come from the newer package
        // when both exist.
        _Driver = _AvailableDriver ?? _InstalledDriver;
        Header = _Driver!.DisplayName[_SettingsService.Culture];

        RegionName = "InstalledDriver_" + _Driver.Name;

        // Single throws if no dependency, or more than one, lists the driver.
        _Dependency = parentSoftware.Dependencies.Single(d => d.SoftwareList.Contains(_Driver));

        _DependencyEventListener.Register(_Dependency, nameof(ISoftwareDependency.VersionRanges));
        _ConflictsListener.Register(_Driver!.Conflicts);

        _ElevationServiceEventListener.Register(_ElevationInfoService, nameof(IElevationInfoServiceContract.IsServiceAvailable));
        _ActiveInstallationEventListener.Register(_SoftwareInstallationService, nameof(ISoftwareInstallationServiceContract.ActiveInstallation));
        _SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
        _SuiteUpdateCoordinatorListener.Register(_SuiteUpdateCoordinatorService, nameof(ISuiteUpdateCoordinatorServiceContract.IsValidating));

        // Builds the initial menu before the flag is set; later menus are rebuilt by
        // UpdateInstallationState.
        UpdateMenu();
        IsInitialized = true;

        _Logger.LogTrace("ViewModel is lazy initialized");
    }

    /// <summary>
    /// Calling this again replaces the region and detaches the handler from the old one, so badge
    /// changes are not reported twice. RegionName comes from LazyInitialize, which must have run
    /// before. Always returns true.
    /// </summary>
    public bool OnInitialization(IRegion ancestorRegion, Action<string>? progressObserver = null)
    {
        ArgumentNullException.ThrowIfNull(ancestorRegion);
        if (Region != null)
        {
            Region.PropertyChanged -= OnRegionPropertyChanged;
        }

        // The ancestor region is cast to the concrete Helpers.Region, which throws for other
        // implementations. The region has no children, counts as active when the parent item shows
        // tab index 3, activates by switching to that tab and takes its badge count from
        // GetBadgeCount.
        Region = new Helpers.Region(RegionName,
                                    () => (Helpers.Region)ancestorRegion,
                                    () => [],
                                    () => _Parent!.SelectedTabIndex == 3,
                                    () =>
                                    {
                                        _Parent!.SelectedTabIndex = 3;
                                        return Task.CompletedTask;
                                    },
                                    GetBadgeCount);

        Region.PropertyChanged += OnRegionPropertyChanged;

        return true;
    }

    /// <summary>
    /// Never blocks closing.
    /// </summary>
    public Task<bool> OnClosingAsync()
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// The three message properties are computed on read, so raising the notifications is enough to
    /// refresh them.
    /// </summary>
    private void UpdateMessage()
    {
        OnPropertyChanged(nameof(LongMessage));
        OnPropertyChanged(nameof(ShortMessage));
        OnPropertyChanged(nameof(MessageIcon));
    }

    /// <summary>
    /// Marshals to the main thread because the callers include listeners and continuations that may
    /// run elsewhere.
    /// </summary>
    private void UpdateButtons()
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
                                                {
                                                    _InstallCommand.RaiseCanExecuteChanged();
                                                    _UninstallCommand.RaiseCanExecuteChanged();
                                                    _CancelCommand.RaiseCanExecuteChanged();
                                                });
    }

    /// <summary>
    /// Does nothing while any installation is active or when no driver is installed.
    /// </summary>
    private async Task OnUninstallAsync()
    {
        if (_SoftwareInstallationService.ActiveInstallation != null || _InstalledDriver == null)
        {
            return;
        }

        // Set before awaiting validation so the buttons disable at once; reset by OnUninstall.
        _StartingInstallOrUninstall = true;
        UpdateButtons();

        // If validation returns false the uninstall is skipped.
        if (!await _SuiteUpdateCoordinatorService.ValidateAndUpdateSuiteAsync(_Driver, true).ConfigureAwait(false))
        {
            return;
        }

        // Runs the uninstall call on a thread-pool task; its exceptions are logged here and never
        // reach OnUninstall.
        await Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            _InstalledDriver.Uninstall();
                                        }
                                        catch (Exception e)
                                        {
                                            _Logger.LogError(e, "Failed to queue uninstall of driver");
                                        }
                                    }).ConfigureAwait(false);
    }

    /// <summary>
    /// Does nothing while this driver is being updated or when there is no available driver to
    /// install.
    /// </summary>
    private async Task OnInstallAsync()
    {
        if (IsUpdating || _AvailableDriver == null)
        {
            return;
        }

        var remainingConflictingSoftware = _Driver!.Conflicts
                                                   .SelectMany(c => c.SoftwareList.Where(s => s.IsInstalled))
                                                   .ToList();

        // With conflicting software still installed, the user gets a warning naming the first one
        // and the install stops without setting the starting flag.
        if (remainingConflictingSoftware.Count > 0)
        {
            var displayName = remainingConflictingSoftware[0].DisplayName[_SettingsService.Culture];

            var messageBox = _SuiteDialogService.CreateUIMessageBox();
            messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.Install_Driver_of_major_device_but_conflicting_driver);
            messageBox.Text = ResourcesLocalization.Localize(LocalizationKey.Uninstall_conflicting_driver, displayName);
            messageBox.Icon = EUIMessageBoxIcon.WARNING;

            messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK));
            messageBox.ShowDialog();
            return;
        }

        _StartingInstallOrUninstall = true;
        UpdateButtons();
        // If validation returns false the install is skipped; OnInstall still resets the flag.
        if (!await _SuiteUpdateCoordinatorService.ValidateAndUpdateSuiteAsync(_Driver, false).ConfigureAwait(false))
        {
            return;
        }

        await _AvailableDriver.InstallAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// IsUpdating is checked first, so ActiveInstallation is non-null when CanCancel is called on
    /// it.
    /// </summary>
    private bool CanCancel()
    {
        return IsUpdating && (_AvailableDriver != null || _InstalledDriver != null) && _SoftwareInstallationService.ActiveInstallation!.CanCancel();
    }

    /// <summary>
    /// Acts only when an available driver exists, cancelling through it.
    /// </summary>
    private void OnCancel()
    {
        if (IsUpdating && _AvailableDriver != null)
        {
            _Logger.LogDebug("Canceling installation for software {software} - {version}", _AvailableDriver.Name, _AvailableDriver.MajorVersion);
            _AvailableDriver.CancelInstallation();
        }
    }

    /// <summary>
    /// Pairs each installed conflicting package with the version ranges of the conflict that lists
    /// it; with none installed, the short message is returned instead.
    /// </summary>
    private ILocalizationData GetLongMessage()
    {
        // Populate the ValueTuple with the conflicting version ranges and the installed conflicting software
        var installedConflictingSoftware = _Driver!.Conflicts
                                                   .SelectMany(
                                                               c => c.SoftwareList
                                                                     .Where(s => s.IsInstalled)
                                                                     .Select(software => (c.VersionRanges, software))
                                                              )
                                                   .ToList();

        if (installedConflictingSoftware.Count < 1)
        {
            return GetShortMessage();
        }

        // Builds placeholders "{0}", "{1}" and so on, one per conflicting package.
        var items = Enumerable.Range(0, installedConflictingSoftware.Count)
                              .Select(i => $"{{{i}}}");
        const LocalizationKey prefix = LocalizationKey.The_following_software_could_not_be_replaced_because_of_version_conflicts_Versions_allowed;
        // Appends each placeholder on its own CRLF line after the localized prefix; with two
        // conflicts the format is prefix + "\r\n{0}\r\n{1}". If the prefix is empty, the first
        // placeholder starts the text.
        var format = items.Aggregate(ResourcesLocalization.Localize(prefix),
                                             (acc, s) => string.IsNullOrEmpty(acc) ? s : acc + "\r\n" + s);

        // Each value is a deferred function, so names, versions and ranges are formatted when the
        // message is rendered, using the culture current at that time.
        var values = installedConflictingSoftware.Select(tuple =>
                                                         {
                                                             return (Func<object>)(() =>
                                                                                   {
                                                                                       // Joins the allowed ranges with ", ", then outputs
                                                                                       // name, version and ranges separated by tabs.
                                                                                       var rangeText = tuple.Item1.Aggregate(string.Empty,
                                                                                                       (acc, range) => string.IsNullOrEmpty(acc) ? range.ToString() : $"{acc}, {range}");
                                                                                       return $"{tuple.software.OneLineDisplayName[_SettingsService.Culture]}\t{tuple.software.Version}\t{rangeText}";
                                                                                   });
                                                         })
                                                  .ToArray();
        return new StringLocalizationData(format, values);
    }

    /// <summary>
    /// Moves the state listener to the new active installation if it belongs to this driver,
    /// otherwise stops listening, then refreshes everything, because the active installation also
    /// affects commands and descriptions of unrelated entries.
    /// </summary>
    private void OnActiveInstallationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISoftwareInstallationServiceContract.ActiveInstallation))
        {
            if (_SoftwareInstallationService.ActiveInstallation != null &&
                string.Equals(_SoftwareInstallationService.ActiveInstallation.SoftwareName, _Driver!.Name, StringComparison.InvariantCulture) &&
                string.Equals(_SoftwareInstallationService.ActiveInstallation.InstalledMajorVersion, _Driver.MajorVersion, StringComparison.InvariantCulture))
            {
                _SoftwareInstallationListener.Register(_SoftwareInstallationService.ActiveInstallation, nameof(ISoftwareInstallation.State));
            }
            else
            {
                _SoftwareInstallationListener.Unregister();
            }

            UpdateInstallationState();
        }
    }

    /// <summary>
    /// Runs on the main thread and rebuilds the menu, re-evaluates the commands and raises every
    /// derived property, since each one depends on installation state.
    /// </summary>
    private void UpdateInstallationState()
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
                                                {
                                                    _Logger.LogDebug("Update UI on updated installation state");
                                                    UpdateMenu();
                                                    UpdateButtons();
                                                    OnPropertyChanged(nameof(IsInstalled));
                                                    OnPropertyChanged(nameof(IsUpdateAvailable));
                                                    OnPropertyChanged(nameof(IsSecurityUpdateAvailable));
                                                    OnPropertyChanged(nameof(ActionTitle));
                                                    OnPropertyChanged(nameof(ActionDescription));
                                                    OnPropertyChanged(nameof(InstalledVersion));
                                                    OnPropertyChanged(nameof(AvailableVersion));
                                                    OnPropertyChanged(nameof(IsUpdating));
                                                    OnPropertyChanged(nameof(BadgeVisibility));

                                                    UpdateMessage();
                                                });
    }

    /// <summary>
    /// Creates a new menu on every call; the install item's header is the action title at build
    /// time.
    /// </summary>
    private void UpdateMenu()
    {
        var installMenu = new LocalizableMenuItemViewModel(_SettingsService)
                          {
                              LocalizableHeader = ActionTitle,
                              Command = _InstallCommand,
                              IsHidden = IsInstalled && !IsUpdateAvailable,
                              IsEnabled = IsUpdateAvailable
                          };

        var uninstallMenu = new LocalizableMenuItemViewModel(_SettingsService)
                            {
                                LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.Common_Uninstall),
                                Command = _UninstallCommand,
                                IsHidden = !IsInstalled
                            };
        var uiMenuItemViewModel = new UIMenuItemViewModel
                                  {
                                      Icon = SuiteIcons.UsbVertically,
                                      ItemsSource = new[]
                                                    {
                                                        installMenu,
                                                        uninstallMenu
                                                    }
                                  };

        Menu = new[] { uiMenuItemViewModel };
        OnPropertyChanged(nameof(Menu));
        _Logger.LogDebug("Menu is updated for {software} which has IsInstalled State: {isInstalled}", Header, IsInstalled);
    }

    /// <summary>
    /// Base checks: nothing starting, no active installation, no suite validation and no data
    /// refresh running.
    /// </summary>
    private bool CanInstallOrUpdate()
    {
        // Disable if there is already an active installation
        var enabled = !_StartingInstallOrUninstall &&
                      _SoftwareInstallationService.ActiveInstallation == null &&
                      !_SuiteUpdateCoordinatorService.IsValidating &&
                      !_SoftwareDataService.IsRefreshing;

        // Disable if software is installed and there is installed conflicting software
        if (enabled && IsInstalled)
        {
            // Conflicts only disable the button for an installed driver; when not installed,
            // OnInstallAsync shows the conflict warning instead.
            enabled = _Driver!.Conflicts
                              .SelectMany(c => c.SoftwareList.Where(s => s.IsInstalled))
                              .ToList().Count == 0;
        }

        return enabled;
    }

    /// <summary>
    /// async void command handler: exceptions are caught and logged here instead of escaping to the
    /// synchronization context. The finally block runs even on early returns, so the flag is always
    /// cleared and the UI refreshed.
    /// </summary>
    private async void OnUninstall()
    {
        try
        {
            await OnUninstallAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Failed to uninstall software");
        }
        finally
        {
            _StartingInstallOrUninstall = false;
            UpdateInstallationState();
        }
    }

    /// <summary>
    /// Same wrapper as OnUninstall, for the install path.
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
            _StartingInstallOrUninstall = false;

            UpdateInstallationState();
        }
    }

    /// <summary>
    /// IsInstalled comes before the CanUninstall access, so short-circuiting keeps _InstalledDriver
    /// non-null there.
    /// </summary>
    private bool CanUninstall()
    {
        return !_StartingInstallOrUninstall &&
               _SoftwareInstallationService.ActiveInstallation == null &&
               IsInstalled &&
               // ReSharper disable once PossibleNullReferenceException
               _InstalledDriver.CanUninstall &&
               !_SuiteUpdateCoordinatorService.IsValidating &&
               !_SoftwareDataService.IsRefreshing;
    }

    /// <summary>
    /// "Update" needs an installed driver, an available one and no update in progress; any other
    /// installed state gives "Reinstall", so an installed driver being updated shows "Reinstall".
    /// </summary>
    private ResourcesLocalizationData GetActionTitle()
    {
        var key = LocalizationKey.Common_Install;
        if (IsInstalled && IsUpdateAvailable && !IsUpdating)
        {
            key = LocalizationKey.Common_Update;
        }
        else if (IsInstalled)
        {
            key = LocalizationKey.Common_Reinstall;
        }

        return new ResourcesLocalizationData(key);
    }

    /// <summary>
    /// The update description needs no active installation at all; if another installation is
    /// active and this driver is not updating, the text says uninstalling is not possible.
    /// </summary>
    private ResourcesLocalizationData GetActionDescription()
    {
        var key = LocalizationKey.Install_Driver_of_major_device;
        if (IsInstalled && IsUpdateAvailable && !IsUpdating && _SoftwareInstallationService.ActiveInstallation == null)
        {
            key = LocalizationKey.Update_Driver_of_major_device;
        }
        else if (!IsUpdating && _SoftwareInstallationService.ActiveInstallation != null)
        {
            key = LocalizationKey.Uninstall_of_driver_of_major_device_not_possible;
        }

        return new ResourcesLocalizationData(key);
    }

    /// <summary>
    /// Checks in order: installed conflicts (one names the package, several give the generic text),
    /// then not installed, then whether the installed version lies in any allowed range; a
    /// compatible driver gives null.
    /// </summary>
    private ResourcesLocalizationData? GetShortMessage()
    {
        var installedConflicts = _Driver!.Conflicts.SelectMany(c => c.SoftwareList.Where(s => s.IsInstalled)).ToList();
        if (installedConflicts.Count > 0)
        {
            if (installedConflicts.Count == 1)
            {
                return new ResourcesLocalizationData(LocalizationKey.Uninstall_software, _ => installedConflicts[0].DisplayName[_SettingsService.Culture]);
            }

            return new ResourcesLocalizationData(LocalizationKey.The_following_software_could_not_be_replaced_because_of_version_conflicts_Versions_allowed);
        }

        if (!IsInstalled)
        {
            return new ResourcesLocalizationData(LocalizationKey.No_action_necessary);
        }

        // IsInstalled is always true here, so the range check always runs; null version ranges
        // count as incompatible.
        var compatible = IsInstalled ? _Dependency!.VersionRanges?.Any(vr => vr.IsInRange(_InstalledDriver!.Version)) ?? false : true;
        if (compatible)
        {
            return null;
        }

        return new ResourcesLocalizationData(LocalizationKey.The_installed_driver_is_incompatible_with_installed_patch_to_BioModule_Scan_Wizard);
    }

    /// <summary>
    /// A warning only when the driver is installed and there is a conflict or the version is out of
    /// range; an uninstalled driver shows the tick even with conflicts.
    /// </summary>
    private Enum GetMessageIcon()
    {
        var installedConflicts = _Driver!.Conflicts.SelectMany(c => c.SoftwareList.Where(s => s.IsInstalled)).ToList();

        var compatible = IsInstalled ? _Dependency!.VersionRanges?.Any(vr => vr.IsInRange(_InstalledDriver!.Version)) ?? false : true;

        return IsInstalled && (installedConflicts.Count > 0 || !compatible) ? SuiteIcons.WarningTriangle : SuiteIcons.Tick;
    }

    /// <summary>
    /// Only badge-count changes matter here, since they can change badge visibility.
    /// </summary>
    private void OnRegionPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IRegion.BadgeCount))
        {
            OnPropertyChanged(nameof(BadgeVisibility));
        }
    }

    /// <summary>
    /// The badge counts 1 only for an installed driver with a security update available.
    /// </summary>
    private int GetBadgeCount()
    {
        return IsInstalled && IsSecurityUpdateAvailable ? 1 : 0;
    }
}
