/*
 * Backs the update settings page: the user picks where updates come from (internet, a user-defined
 * folder or none) and can install the newest available suite app, with progress, cancel and
 * release notes. Change events from the settings, software data, elevation and installation
 * services become PropertyChanged notifications and command CanExecute refreshes, mostly raised on
 * the main thread. The installed suite and the action description are cached and reset when a
 * refresh ends or the installation state moves. OnExecuteSuiteActionAsync starts an install and
 * then registers a weak listener, so state and progress changes reach UpdateInstallationState.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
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
using System.ComponentModel.Composition;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// The settings step item for the update source
/// </summary>
[ViewModelExport(typeof(IUpdateSourceSettingsStepItemUiContract))]
internal class UpdateSourceSettingsStepItemViewModel : SettingsStepItemViewModel<IUpdateSourceSettingsStepItemUiContract>, IUpdateSourceSettingsStepItemUiContract
{
    /// <summary>
    /// Position of this item among the settings steps, passed to the base constructor.
    /// </summary>
    private const int _DISPLAY_INDEX = 2;

    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly IApplicationServiceContract _ApplicationService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly IElevationInfoServiceContract _ElevationInfoService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ILogger<UpdateSourceSettingsStepItemViewModel> _Logger;
    /// <summary>
    /// Starts with no sources; the running installation is registered after an install begins, and
    /// every source is unregistered once it ends.
    /// </summary>
    private readonly IUIWeakPropertyEventListeners _InstallationServiceEventListener;
    /// <summary>
    /// Watches the installation service's ActiveInstallation so the install and cancel buttons are
    /// refreshed whenever it changes.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _SoftwareInstallationServiceEventListener;

    /// <summary>
    /// Mirrors the settings service's update source path and is kept in step with it by the
    /// CustomPath setter.
    /// </summary>
    private string _CustomPath;
    /// <summary>
    /// Value reported by SuiteUpdateProgress while no installation is active.
    /// </summary>
    private const double _MAX_UPDATE_PROGRESS = 100.0;

    private readonly DelegateCommand _SuiteInstallationCommand;
    private readonly DelegateCommand _OpenMaxAvailableReleaseNotesCommand;
    private readonly DelegateCommand _OpenInstalledReleaseNotesCommand;
    private readonly DelegateCommand _CancelSuiteInstallationCommand;

    /// <summary>
    /// True while InstallAsync is still running, so CanInstallSuite refuses a second start before
    /// ActiveInstallation exists.
    /// </summary>
    private bool _SuiteStartingInstall;

    public ILocalizationData SuiteActionTitle { get; } = new ResourcesLocalizationData(LocalizationKey.Settings_Update_Suite_Label);

    /// <summary>
    /// Built by composition: services are stored and events are wired here, but elevation
    /// availability is only queried later, through LazyInitialization.
    /// </summary>
    [ImportingConstructor]
    public UpdateSourceSettingsStepItemViewModel(ISimpleComponentModelServiceContract simpleComponentModelService,
                                                 ISettingsServiceContract settingsService,
                                                 ISuiteDialogServiceContract suiteDialogService,
                                                 IApplicationServiceContract applicationService,
                                                 ISoftwareInstallationServiceContract softwareInstallationService,
                                                 IElevationInfoServiceContract elevationInfoService,
                                                 IUIWeakEventListenerService weakEventListenerService,
                                                 IMainThreadServiceContract mainThreadService,
                                                 ILoggerFactory loggerFactory,
                                                 ILoginServiceContract loginService,
                                                 ISoftwareDataServiceContract softwareDataService)
        : base(simpleComponentModelService, LocalizationKey.Settings_Maintenance_Update_Label, "UpdateSource", _DISPLAY_INDEX)
    {
        _IsMainAreaVerticallyScrollable = true;

        _SettingsService = settingsService;
        _SuiteDialogService = suiteDialogService;
        _ApplicationService = applicationService;
        _SoftwareInstallationService = softwareInstallationService;
        _ElevationInfoService = elevationInfoService;
        _MainThreadService = mainThreadService;
        _SoftwareDataService = softwareDataService;

        _Logger = loggerFactory.CreateLogger<UpdateSourceSettingsStepItemViewModel>();

        SelectPathCommand = new DelegateCommand(SelectPath);
        // The field is seeded directly, not through the setter, because the setter would also
        // switch the source type to user-defined.
        _CustomPath = _SettingsService.UpdateSourcePath;

        _InstallationServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListeners();
        _InstallationServiceEventListener.PropertyChanged += OnSuiteInstallationStateChanged;

        _SoftwareInstallationServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // Any change of ActiveInstallation resets the cached description and re-evaluates the
        // install and cancel commands.
        _SoftwareInstallationServiceEventListener.PropertyChanged += (_, _) => UpdateSuiteInstallOrCancelButtonState();
        _SoftwareInstallationServiceEventListener.Register(_SoftwareInstallationService, nameof(_SoftwareInstallationService.ActiveInstallation));

        _SoftwareDataService.PropertyChanged += OnSoftwareDataServicePropertyChanged;
        // Additions to or removals from the list can change the newest available suite and
        // therefore the badge.
        _SoftwareDataService.SoftwareList.CollectionChanged += OnSoftwareListCollectionChanged;

        _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

        // Availability is fetched asynchronously (see LazyInitialization); the info text depends
        // on it, so both are refreshed together.
        _ElevationInfoService.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(_ElevationInfoService.IsServiceAvailable))
            {
                OnPropertyChanged(nameof(IsElevationServiceAvailable));
                OnPropertyChanged(nameof(UpdateServiceInfoText));
            }
        };

        _SuiteInstallationCommand = new DelegateCommand(OnInstallSuite, CanInstallSuite);
        // The install and cancel commands are separate; their CanExecute is re-raised from the
        // main-thread helpers further down.
        _CancelSuiteInstallationCommand = new DelegateCommand(OnCancelSuiteInstallation, CanCancelSuiteInstallation);

        // Both release-notes commands share one pair of methods; the flag picks the installed
        // suite's notes (true) or the newest available suite's notes (false).
        _OpenMaxAvailableReleaseNotesCommand = new DelegateCommand(() => OnOpenReleaseNotes(false), () => CanOpenReleaseNotes(false));
        _OpenInstalledReleaseNotesCommand = new DelegateCommand(() => OnOpenReleaseNotes(true), () => CanOpenReleaseNotes(true));

        _Logger.LogTrace("ViewModel is created");
    }

    public void LazyInitialization()
    {
        // Fire-and-forget; the result arrives through the elevation service's IsServiceAvailable
        // change, which the constructor handles.
        _ = _ElevationInfoService.UpdateServiceAvailabilityAsync();
    }

    protected override int GetBadgeCount()
    {
        // The badge shows 1 while a suite newer than the installed one is available, otherwise 0.
        return SuiteIsUpdateAvailable is true ? 1 : 0;
    }

    private void OnSoftwareListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(nameof(SuiteIsUpdateAvailable));
        OnPropertyChanged(nameof(SuiteMaxAvailableVersion));
        OnPropertyChanged(nameof(HasAvailableReleaseNotes));
        OnPropertyChanged(nameof(IsSecurityUpdateAvailable));

        // The badge count is read from SuiteIsUpdateAvailable, so the region must query it again
        // after the list changes.
        Region.InvalidateBadges();
    }

    private void OnSoftwareDataServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only IsRefreshing is handled here, because the buttons, the release notes and the
        // description all depend on it.
        if (e.PropertyName == nameof(_SoftwareDataService.IsRefreshing))
        {
            OnPropertyChanged(nameof(IsRefreshingSoftwareList));

            UpdateSuiteInstallOrCancelButtonState();
            UpdateReleaseNotesCommands();

            // When a refresh finishes, the cached installed suite is dropped so the next read
            // searches the new list.
            if (!_SoftwareDataService.IsRefreshing)
            {
                _InstalledSuite = null;

                OnPropertyChanged(nameof(InstalledSuite));
                OnPropertyChanged(nameof(SuiteMaxAvailableVersion));
                OnPropertyChanged(nameof(SuiteIsUpdateAvailable));
                OnPropertyChanged(nameof(IsSecurityUpdateAvailable));

                Region.InvalidateBadges();
            }

            // The description depends on IsRefreshing, so its cache is reset both when a refresh
            // starts and when it ends.
            _SuiteActionDescription = null;
            OnPropertyChanged(nameof(SuiteActionDescription));
        }
    }

    /// <summary>
    /// Opens a search path browse dialog.
    /// </summary>
    private void SelectPath()
    {
        IFolderBrowserDialog folderDialog = _SuiteDialogService.CreateFolderBrowserDialog();
        // The dialog opens at the current path only when one is set.
        if (!string.IsNullOrWhiteSpace(CustomPath))
        {
            folderDialog.SelectedPath = CustomPath;
        }

        // Only a true result, meaning the user confirmed, applies the choice.
        if (folderDialog.ShowDialog() == true)
        {
            // Going through the setter stores the path and switches the source to user-defined.
            CustomPath = folderDialog.SelectedPath;
        }
    }

    private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Header and info text are localized, so a culture change must refresh them.
        if (string.Equals(e.PropertyName, nameof(_SettingsService.Culture), StringComparison.InvariantCulture))
        {
            OnPropertyChanged(nameof(Header));
            OnPropertyChanged(nameof(UpdateServiceInfoText));
        }

        if (string.Equals(e.PropertyName, nameof(_SettingsService.UseLegacyFileVerification), StringComparison.InvariantCulture))
        {
            OnPropertyChanged(nameof(UseLegacyFileVerification));
        }
    }

    /// <summary>
    /// All three options are notified together, because they read one enum value and setting one of
    /// them true makes the other two false.
    /// </summary>
    private void UpdateLinkedUpdateSourceProperties()
    {
        OnPropertyChanged(nameof(UpdateSourceIsUserDefined));
        OnPropertyChanged(nameof(UpdateSourceIsInternet));
        OnPropertyChanged(nameof(UpdateSourceIsNone));
    }

    public bool IsElevationServiceAvailable => _ElevationInfoService.IsServiceAvailable;

    public bool IsRefreshingSoftwareList => _SoftwareDataService.IsRefreshing;

    /// <summary>
    /// Gets or sets the Internet source enabled property for update
    /// </summary>
    public bool UpdateSourceIsInternet
    {
        get
        {
            return _SettingsService.UpdateSourceType == UpdateSourceType.Internet;
        }
        set
        {
            // Only true is acted on; a false coming from the view is ignored, and the source
            // changes only when another option is set to true.
            if (value == true)
            {
                _SettingsService.UpdateSourceType = UpdateSourceType.Internet;
                UpdateLinkedUpdateSourceProperties();
            }
        }
    }

    /// <summary>
    /// Gets or sets the User defined source enabled property for update
    /// </summary>
    public bool UpdateSourceIsUserDefined
    {
        get
        {
            return _SettingsService.UpdateSourceType == UpdateSourceType.UserDefinedPath;
        }
        set
        {
            // As with the other source options, a false value is ignored.
            if (value == true)
            {
                _SettingsService.UpdateSourceType = UpdateSourceType.UserDefinedPath;
                UpdateLinkedUpdateSourceProperties();
            }
        }
    }

    /// <summary>
    /// Gets or sets the custom search path
    /// </summary>
    public string CustomPath
    {
        get => _CustomPath;
        set
        {
            // Input is trimmed and null stays null; for example " folder " becomes "folder", so a
            // value differing from the current one only by outer spaces changes nothing.
            string path = value?.Trim();
            if (_CustomPath != path)
            {
                _SettingsService.UpdateSourcePath = path;
                // The value is read back from the settings service so the field holds whatever
                // that service stored.
                _CustomPath = _SettingsService.UpdateSourcePath;

                // Choosing a custom path implies the user-defined source.
                if (UpdateSourceIsUserDefined == false)
                {
                    UpdateSourceIsUserDefined = true;
                }

                OnPropertyChanged(nameof(CustomPath));
            }
        }
    }

    /// <summary>
    /// Gets or sets the none source enabled property for update
    /// </summary>
    public bool UpdateSourceIsNone
    {
        get
        {
            return _SettingsService.UpdateSourceType == UpdateSourceType.None;
        }
        set
        {
            if (value == true)
            {
                _SettingsService.UpdateSourceType = UpdateSourceType.None;
                UpdateLinkedUpdateSourceProperties();
            }
        }
    }

    public bool UseLegacyFileVerification
    {
        get => _SettingsService.UseLegacyFileVerification;
        set
        {
            // Writes and notifies only on an actual change.
            if (_SettingsService.UseLegacyFileVerification != value)
            {
                _SettingsService.UseLegacyFileVerification = value;
                OnPropertyChanged(nameof(UseLegacyFileVerification));
            }
        }
    }

    public ILocalizationData UpdateServiceInfoText
    {
        // A new localization object is built on each read, from the current elevation
        // availability.
        get => new ResourcesLocalizationData(IsElevationServiceAvailable ? LocalizationKey.Settings_Update_Software_InfoMessage_Elevation_AvailableElevation : LocalizationKey.Settings_Update_Software_InfoMessage_Elevation_NotAvailableElevation);
    }

    /// <summary>
    /// Gets the select path command.
    /// </summary>
    public ICommand SelectPathCommand { get; }

    private async void OnOpenReleaseNotes(bool useInstalledReleaseNotes)
    {
        // The error box appears whenever nothing opened, including when a refresh is running or no
        // notes exist for the current culture.
        if (!await TryOpenReleaseNotesAsync(useInstalledReleaseNotes))
        {
            _ = _SuiteDialogService.ShowUIMessageBox(ResourcesLocalization.Localize(LocalizationKey.Common_Ui_ReleaseNotes_Failed_ErrorMessageText), ResourcesLocalization.Localize(LocalizationKey.Common_Ui_ReleaseNotes_Failed_ErrorMessageTitle), EUIMessageBoxButton.OK, EUIMessageBoxIcon.ERROR);
        }
    }

    private async Task<bool> TryOpenReleaseNotesAsync(bool useInstalledReleaseNotes)
    {
        // The software list is being rebuilt, so the suite entries may be stale.
        if (_SoftwareDataService.IsRefreshing)
        {
            return false;
        }

        ISoftwareReleaseNotes releaseNotes = useInstalledReleaseNotes ? GetInstalledSuiteReleaseNotes() : GetMaxAvailableSoftwareReleaseNotes();
        if (releaseNotes is null)
        {
            return false;
        }

        // Only the flag for the notes being opened is set, and both flags are cleared once
        // OpenAsync completes.
        IsDownloadingAvailableReleaseNotes = !useInstalledReleaseNotes;
        IsDownloadingInstalledReleaseNotes = useInstalledReleaseNotes;

        bool releaseNotesOpened = await releaseNotes.OpenAsync().ConfigureAwait(false);

        IsDownloadingAvailableReleaseNotes = false;
        IsDownloadingInstalledReleaseNotes = false;

        return releaseNotesOpened;
    }

    private bool CanOpenReleaseNotes(bool useInstalledReleaseNotes)
    {
        ISoftwareReleaseNotes releaseNotes = useInstalledReleaseNotes ? GetInstalledSuiteReleaseNotes() : GetMaxAvailableSoftwareReleaseNotes();
        // Null notes count as not accessible.
        bool canOpenReleaseNotes = releaseNotes?.GetIsAccessible() ?? false;
        if (!canOpenReleaseNotes)
        {
            _Logger.LogDebug("No suite release notes found ");
        }

        return canOpenReleaseNotes;
    }

    private ISoftwareReleaseNotes GetInstalledSuiteReleaseNotes()
    {
        // Notes are chosen by the current settings culture; the result is null when no installed
        // suite is found.
        return InstalledSuite?.ReleaseNotes[_SettingsService.Culture];
    }

    private ISoftwareReleaseNotes GetMaxAvailableSoftwareReleaseNotes()
    {
        if (MaxAvailableSuite == null)
        {
            // Logged on every call, and CanOpenReleaseNotes calls this each time the
            // available-notes command or HasAvailableReleaseNotes is evaluated.
            _Logger.LogWarning("No available suite found");
            return null;
        }

        return MaxAvailableSuite.ReleaseNotes[_SettingsService.Culture];
    }

    private void UpdateSuiteInstallOrCancelButtonState()
    {
        // Called from service events, so notifications and CanExecute changes are marshalled to
        // the main thread.
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            _SuiteActionDescription = null;

            OnPropertyChanged(nameof(SuiteActionDescription));
            OnPropertyChanged(nameof(SuiteUpdateProgress));
            _SuiteInstallationCommand.RaiseCanExecuteChanged();
            _CancelSuiteInstallationCommand.RaiseCanExecuteChanged();
        }, MainThreadPriority.Normal);
    }

    private void OnSuiteInstallationStateChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // A state change can start or end the update, so the updating flag, the commands and
            // the dependent properties are recomputed.
            case nameof(ISoftwareInstallation.State):
                UpdateInstallationState();
                OnPropertyChanged(nameof(SuiteUpdateProgress));
                break;
            case nameof(ISoftwareInstallation.StateProgress):
                OnPropertyChanged(nameof(SuiteUpdateProgress));
                break;
        }
    }

    private bool CanInstallSuite()
    {
        // Allowed only when no install is being started and no refresh runs, and either no
        // installation is active or the active one is an App installation in the NotInstalled or
        // Finished state.
        return _SuiteStartingInstall == false && _SoftwareInstallationService.ActiveInstallation is null or ({ SoftwareIndexType: SoftwareType.App } and ({ State: InstallationState.NotInstalled or InstallationState.Finished })) && _SoftwareDataService.IsRefreshing == false;
    }

    private async void OnInstallSuite()
    {
        await OnExecuteSuiteActionAsync().ConfigureAwait(false);
    }

    private async Task OnExecuteSuiteActionAsync()
    {
        // There is nothing to install unless a suite newer than the installed one exists.
        if (MaxAvailableSuite is null || SuiteIsUpdateAvailable == false)
        {
            return;
        }

        if (_SoftwareInstallationService.ActiveInstallation is null)
        {
            // Blocks the install command before InstallAsync has set ActiveInstallation.
            _SuiteStartingInstall = true;
            _SuiteInstallationCommand.RaiseCanExecuteChanged();

            try
            {
                // Exceptions are logged and _SuiteStartingInstall is reset, so the install command
                // becomes available again.
                await MaxAvailableSuite.InstallAsync();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to update suite");
                _SuiteStartingInstall = false;
                _SuiteInstallationCommand.RaiseCanExecuteChanged();
                return;
            }

            // Subscribes to the installation that is now active, so its State and StateProgress
            // changes reach OnSuiteInstallationStateChanged.
            _InstallationServiceEventListener.Register([_SoftwareInstallationService.ActiveInstallation], nameof(_SoftwareInstallationService.ActiveInstallation.State), nameof(_SoftwareInstallationService.ActiveInstallation.StateProgress));
            _SuiteStartingInstall = false;

            // The current state is applied right away, since the listener only reports later
            // changes.
            UpdateInstallationState();
        }
        else
        {
            // With an installation already running, the same action cancels it.
            MaxAvailableSuite.CancelInstallation();
        }
    }

    private void UpdateInstallationState()
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            // With no installation or a finished one, listening stops, the updating flag clears
            // and the version and release notes data are refreshed; an active one sets the flag
            // instead.
            if (_SoftwareInstallationService.ActiveInstallation is null || _SoftwareInstallationService.ActiveInstallation.IsFinished())
            {
                _InstallationServiceEventListener.UnregisterAll();
                SuiteIsUpdating = false;
                OnPropertyChanged(nameof(InstalledSuite));
                OnPropertyChanged(nameof(SuiteMaxAvailableVersion));
                OnPropertyChanged(nameof(IsSecurityUpdateAvailable));
                UpdateReleaseNotesCommands();
            }
            else if (_SoftwareInstallationService.ActiveInstallation.IsActive())
            {
                SuiteIsUpdating = true;
            }

            _SuiteInstallationCommand.RaiseCanExecuteChanged();

            // The description cache is reset so it is rebuilt from the new installation state.
            _SuiteActionDescription = null;
            OnPropertyChanged(nameof(SuiteActionDescription));
            OnPropertyChanged(nameof(SuiteIsUpdateAvailable));
            OnPropertyChanged(nameof(SuiteActionTitle));
            OnPropertyChanged(nameof(HasInstalledReleaseNotes));
            OnPropertyChanged(nameof(HasAvailableReleaseNotes));
        }, MainThreadPriority.Normal);
    }

    private void UpdateReleaseNotesCommands()
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            _OpenInstalledReleaseNotesCommand.RaiseCanExecuteChanged();
            _OpenMaxAvailableReleaseNotesCommand.RaiseCanExecuteChanged();

            OnPropertyChanged(nameof(HasInstalledReleaseNotes));
            OnPropertyChanged(nameof(HasAvailableReleaseNotes));
        }, MainThreadPriority.Normal);
    }

    private void OnCancelSuiteInstallation()
    {
        if (SuiteIsUpdating)
        {
            _Logger.LogDebug("Canceling installation for software {software} - {version}", MaxAvailableSuite.Name, MaxAvailableSuite.MajorVersion);

            MaxAvailableSuite.CancelInstallation();
        }
    }

    private bool CanCancelSuiteInstallation()
    {
        // Cancelling needs a running update that the active installation reports as cancelable.
        return SuiteIsUpdating && _SoftwareInstallationService.ActiveInstallation.CanCancel();
    }

    public bool HasInstalledReleaseNotes => CanOpenReleaseNotes(true);

    public bool HasAvailableReleaseNotes => CanOpenReleaseNotes(false);

    /// <summary>
    /// Empty when no suite is available in the update source.
    /// </summary>
    public string SuiteMaxAvailableVersion => MaxAvailableSuite is not null ? SoftwareVersionDisplayHelper.CreateVersionString(MaxAvailableSuite.Version, MaxAvailableSuite.DisplayVersion, SoftwareType.Unknown) : string.Empty;

    public bool SuiteIsUpdateAvailable
    {
        get
        {
            // Both suites are needed; for example, available 2.1 over installed 2.0 gives true,
            // while equal versions give false.
            if (MaxAvailableSuite is not null && InstalledSuite is not null)
            {
                return MaxAvailableSuite.Version > InstalledSuite?.Version;
            }

            return false;
        }
    }

    public string InstalledMajorVersion => InstalledSuite?.MajorVersion;

    public string InstalledDisplayVersionString => SoftwareVersionDisplayHelper.CreateDisplayVersionString(InstalledSuite?.DisplayVersion);

    /// <summary>
    /// Comes from the running application, not from the software list.
    /// </summary>
    public string InstalledVersion => _ApplicationService.Version;

    private bool _IsUpdating;
    public bool SuiteIsUpdating
    {
        get => _IsUpdating;
        private set => this.SetProperty(ref _IsUpdating, value, nameof(SuiteIsUpdating));
    }

    public double SuiteUpdateProgress
    {
        get
        {
            if (_SoftwareInstallationService.ActiveInstallation is not null)
            {
                // Rounded down, so 42.7 is shown as 42.
                return Math.Floor(_SoftwareInstallationService.ActiveInstallation.StateProgress);
            }
            return _MAX_UPDATE_PROGRESS;
        }
    }

    private ILocalizationData _SuiteActionDescription;
    /// <summary>
    /// Cached until reset to null. In order of priority: an active installation of a non-App type
    /// gives the pending text, otherwise a running refresh gives the searching text, otherwise the
    /// install text is used.
    /// </summary>
    public ILocalizationData SuiteActionDescription => _SuiteActionDescription ??= new ResourcesLocalizationData(_SoftwareInstallationService.ActiveInstallation is not null and { SoftwareIndexType: not SoftwareType.App } ? LocalizationKey.Settings_Update_Software_Pending : _SoftwareDataService.IsRefreshing ? LocalizationKey.Settings_Update_Software_SearchingForUpdates : LocalizationKey.Settings_Update_Suite_Controls_Install_ContentText);

    public ICommand SuiteActionCommand => _SuiteInstallationCommand;

    public ICommand OpenMaxAvailableReleaseNotesCommand => _OpenMaxAvailableReleaseNotesCommand;

    public ICommand OpenInstalledReleaseNotesCommand => _OpenInstalledReleaseNotesCommand;

    public ICommand CancelInstallationCommand => _CancelSuiteInstallationCommand;

    private bool _IsDownloadingAvailableReleaseNotes;
    public bool IsDownloadingAvailableReleaseNotes
    {
        get => _IsDownloadingAvailableReleaseNotes;
        private set => this.SetProperty(ref _IsDownloadingAvailableReleaseNotes, value, nameof(IsDownloadingAvailableReleaseNotes));
    }

    private bool _IsDownloadingInstalledReleaseNotes;
    public bool IsDownloadingInstalledReleaseNotes
    {
        get => _IsDownloadingInstalledReleaseNotes;
        private set => this.SetProperty(ref _IsDownloadingInstalledReleaseNotes, value, nameof(IsDownloadingInstalledReleaseNotes));
    }

    /// <summary>
    /// False when no suite is available.
    /// </summary>
    public bool IsSecurityUpdateAvailable => MaxAvailableSuite?.IsSecurityUpdate ?? false;

    private ISoftware MaxAvailableSuite
    {
        get
        {
            // Recomputed on every read from a snapshot of the list: the App with the highest
            // version that is available in the update source, or null when there is none.
            return _SoftwareDataService.SoftwareList.ToArray()
                                                    .Where(s => s.Type == SoftwareType.App && s.IsAvailableInUpdateSource)
                                                    .MaxBy(s => s.Version);
        }
    }
    private ISoftware _InstalledSuite;
    /// <summary>
    /// Cached after the first match and cleared when a software refresh ends; while no installed
    /// App is found the cache stays null, so each read searches again.
    /// </summary>
    private ISoftware InstalledSuite => _InstalledSuite ??= _SoftwareDataService.SoftwareList.ToArray()
                                                                                             .FirstOrDefault(s => s.Type == SoftwareType.App && s.IsInstalled);
}
