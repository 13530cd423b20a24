/*
 * View model for one available software entry, shown as a headered item whose children are view
 * models for that software's solutions. The constructor creates the weak event listeners and the
 * release-notes command. LazyInitialize binds the entry to an ISoftware and its parent bundle
 * item, registers the listeners and builds the install button. It must run before OnInitialization
 * and before most members are read, because they dereference the software and the parent.
 * OnInitialization builds the navigation Region, whose selection follows the parent's SelectedItem
 * and whose badge count comes from the install button. Events from the software, the solution
 * list, the culture setting, the elevation service and the software data service become change
 * notifications for the bound properties.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

/// <summary>
/// NonShared creation makes MEF build a separate instance for each import, so every software entry
/// gets its own view model.
/// </summary>
[ViewModelExport(typeof(IAvailableSoftwareUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class AvailableSoftwareItemViewModel : HeaderedItemsViewModel
            <IAvailableSolutionUiContract>, IAvailableSoftwareUiContract,
            ILazyInitialization<(ISoftware Software, IAvailableSoftwareBundleItemUiContract Parent)>
{
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly IElevationInfoServiceContract _ElevationInfoService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ILogger<AvailableSoftwareItemViewModel> _Logger;
    /// <summary>
    /// Each listener is created here but has no source yet; LazyInitialize registers it to one
    /// source, and it forwards that source's events to the handler wired in the constructor.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _ElevationServiceEventListener;
    private readonly IUIWeakPropertyEventListener _SoftwareListener;
    private readonly IUIWeakEnumerableEventListener _SolutionListListener;
    private readonly IUIWeakPropertyEventListener _SettingsListener;
    private readonly IUIWeakEnumerableEventListener _SoftwareListListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
    private readonly DelegateCommand _OpenReleaseNotesCommand;

    private ISoftware _Software;
    private bool _IsDownloadingReleaseNotes;
    /// <summary>
    /// Items saved by ResetItems so that the next InitItems can reuse existing solution view models
    /// by Id instead of recreating them.
    /// </summary>
    private IAvailableSolutionUiContract[] _OldItems = [];
    private IAvailableSoftwareBundleItemUiContract _Parent;

    [ImportingConstructor]
    public AvailableSoftwareItemViewModel(
                    [Import] ISettingsServiceContract settingsService,
                    [Import] ILoggerFactory loggerFactory,
                    [Import] IUIWeakEventListenerService weakEventListenerService,
                    [Import] IMainThreadServiceContract mainThreadService,
                    [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
                    [Import] ISuiteDialogServiceContract suiteDialogService,
                    [Import] IElevationInfoServiceContract elevationInfoService,
                    [Import] ISoftwareDataServiceContract softwareDataService) : base(default, default, default)
    {
        this._SettingsService = settingsService;
        this._MainThreadService = mainThreadService;
        this._SoftwareDataService = softwareDataService;
        this._SimpleComponentModelService = simpleComponentModelService;
        this._SuiteDialogService = suiteDialogService;
        this._ElevationInfoService = elevationInfoService;
        // CanExecute depends on IsRefreshing and HasReleaseNotes, so UpdateReleaseNotes re-raises
        // CanExecuteChanged whenever either of them can change.
        this._OpenReleaseNotesCommand = new DelegateCommand(this.OnOpenReleaseNotes, this.CanOpenReleaseNotesCommand);

        this._ElevationServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // This listener is registered only for IsServiceAvailable, so any event it forwards can
        // change RequiresAdministrativeRights.
        this._ElevationServiceEventListener.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.RequiresAdministrativeRights));

        this._SolutionListListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        this._SolutionListListener.CollectionChanged += this.OnSolutionListCollectionChanged;

        this._SoftwareListener = weakEventListenerService.CreateWeakPropertyEventListener();
        this._SoftwareListener.PropertyChanged += this.OnSoftwareListenerPropertyChanged;

        this._SettingsListener = weakEventListenerService.CreateWeakPropertyEventListener();
        this._SettingsListener.PropertyChanged += this.OnSettingsServiceCulturePropertyChanged;

        this._SoftwareListListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        this._SoftwareListListener.CollectionChanged += this.OnSoftwareListCollectionChanged;

        this._SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // An IsRefreshing change re-evaluates the command, because CanOpenReleaseNotesCommand
        // blocks opening while the data service refreshes.
        this._SoftwareDataServiceEventListener.PropertyChanged += (_, _) => this.UpdateReleaseNotes();

        this._Logger = new Logger<AvailableSoftwareItemViewModel>(loggerFactory);
        this._Logger.LogTrace("ViewModel is created");
    }

    public void LazyInitialize((ISoftware Software, IAvailableSoftwareBundleItemUiContract Parent) parameters)
    {
        // Later calls are ignored, so the software and parent from the first call stay bound for
        // the life of the instance.
        if (this.IsInitialized)
        {
            return;
        }

        this._Software = parameters.Software
            ?? throw new ArgumentNullException(nameof(parameters), "Software is null");
        this._Parent = parameters.Parent;

        this._SolutionListListener.Register(this._Software.Solutions);
        // Unlike the other listeners, this one is registered with an empty property name, and
        // OnSoftwareListenerPropertyChanged filters by name itself.
        this._SoftwareListener.Register(this._Software, string.Empty);
        this._ElevationServiceEventListener.Register(this._ElevationInfoService, nameof(IElevationInfoServiceContract.IsServiceAvailable));
        this._SettingsListener.Register(this._SettingsService, nameof(ISettingsServiceContract.Culture));
        this._SoftwareListListener.Register(this._SoftwareDataService.SoftwareList);
        this._SoftwareDataServiceEventListener.Register(this._SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));

        // The install button gets the same software as its lazy parameter; GetBadgeCount and
        // IsSecurityUpdateAvailable read its install and update state.
        this.InstallButton = this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<IInstallButtonUiContract>()
                                .AddLazyParameter<ISoftware>(this._Software)
                                .LazyInitialize();

        // Dots in the major version become underscores, for example "2.1" gives the region name
        // "2_1".
        this.RegionName = this._Software.MajorVersion.Replace('.', '_');

        this.IsInitialized = true;
        this._Logger.LogTrace("ViewModel is lazy initialized, type: {type}", this.GetType().Name);
    }

    public bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
    {
        ArgumentNullException.ThrowIfNull(ancestorRegion);

        // Calling OnInitialization again replaces the Region, so the handler is detached first and
        // badge changes on the old region no longer raise notifications here.
        if (this.Region is not null)
        {
            this.Region.PropertyChanged -= this.OnRegionPropertyChanged;
        }

        // The arguments are the name, a getter for the parent region (the cast runs each time the
        // getter is invoked), an empty child list, a selection test against the parent's
        // SelectedItem, a select action that sets the parent's SelectedItem, and the badge count
        // function.
        this.Region = new Region(
                        this.RegionName,
                        () => (Region)ancestorRegion,
                        () => [],
                        () => ReferenceEquals(this._Parent.SelectedItem, this),
                        () =>
                        {
                            this._Parent.SelectedItem = this;
                            return Task.CompletedTask;
                        },
                        this.GetBadgeCount);

        this.Region.PropertyChanged += this.OnRegionPropertyChanged;

        return true;
    }

    /// <summary>
    /// Closing is never vetoed.
    /// </summary>
    public Task<bool> OnClosingAsync() => Task.FromResult(true);

    public Version GetSortingMajorVersionAsVersion() => this._Software.GetSortingMajorVersionAsVersion();

    /// <summary>
    /// The incoming header is ignored; the text always comes from the software's one-line display
    /// name for the current culture, and it is re-read when the culture or the display name
    /// changes.
    /// </summary>
    protected override object LocalizeHeader(object header) => this._Software.OneLineDisplayName[this._SettingsService.Culture];

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Reliability",
        "CA2000:Dispose objects before losing scope",
        Justification = "Disposing is done by the framework.")]
    protected override IReadOnlyList<IAvailableSolutionUiContract> InitItems()
    {
        this._Logger.LogDebug("Initializing items for software {software} - {version}", this._Software.Name, this._Software.MajorVersion);

        // The saved items are taken and the field cleared, so each snapshot is used by at most one
        // rebuild.
        IAvailableSolutionUiContract[] oldItems = this._OldItems;
        this._OldItems = [];

        // Only product solutions flagged for the available list are shown. Example: saved Ids A
        // and B with current solutions A and C reuse A, create C and drop B. Ids are compared with
        // InvariantCulture, which is case-sensitive.
        return [
            .. this._Software.Solutions
                .Where(solution => solution.Type == SolutionType.SolutionProduct
                                    && solution.ShowInAvailableApplications)
                .Select(solution => oldItems.FirstOrDefault(old => old.Id.Equals(solution.Id, StringComparison.InvariantCulture))
                                    ?? this.CreateItemViewModel(solution))
        ];
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    protected override void ResetItems()
    {
        // The current items are snapshotted before the base reset; null Items give an empty
        // snapshot.
        this._OldItems = [.. this.Items ?? []];

        base.ResetItems();
    }

    private void UpdateReleaseNotes()
    {
        this.OnPropertyChanged(nameof(this.HasReleaseNotes));

        // RaiseCanExecuteChanged is passed to the main-thread service so that command state
        // changes reach the UI on the UI thread.
        _ = this._MainThreadService.CheckAccessAndInvoke(this._OpenReleaseNotesCommand.RaiseCanExecuteChanged);
    }

    private void OnSoftwareListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Any add, remove or reset in the global software list may change the badge or the
        // security-update state, so both are re-raised without inspecting the change.
        this.OnPropertyChanged(nameof(this.BadgeVisibility));
        this.OnPropertyChanged(nameof(this.IsSecurityUpdateAvailable));
    }

    private void OnSoftwareListenerPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Maps each software property to the view model properties derived from it; names not
        // listed are ignored.
        switch (args.PropertyName)
        {
            case nameof(ISoftware.ReleaseNotes):
                this.UpdateReleaseNotes();
                break;
            case nameof(ISoftware.OneLineDisplayName):
                this.OnPropertyChanged(nameof(this.Header));
                break;
            case nameof(ISoftware.MajorVersion):
            case nameof(ISoftware.Name):
            // Version, name, update and install state feed the install button state, which drives
            // the badge and the security-update flag.
            case nameof(ISoftware.IsMinorUpdateAvailable):
            case nameof(ISoftware.IsInstalled):
                this.OnPropertyChanged(nameof(this.BadgeVisibility));
                this.OnPropertyChanged(nameof(this.IsSecurityUpdateAvailable));
                break;
            case nameof(ISoftware.DisplayMajorVersion):
                this.OnPropertyChanged(nameof(this.DisplayMajorVersion));
                break;
            case nameof(ISoftware.Version):
                this.OnPropertyChanged(nameof(this.Version));
                this.OnPropertyChanged(nameof(this.VersionString));
                break;
            case nameof(ISoftware.DisplayVersion):
                this.OnPropertyChanged(nameof(this.VersionString));
                break;

            case nameof(ISoftware.InstallationRequiresAdministrativeRights):
                this.OnPropertyChanged(nameof(this.RequiresAdministrativeRights));
                break;

            case nameof(ISoftware.IsSecurityUpdate):
                this.OnPropertyChanged(nameof(this.IsSecurityUpdateAvailable));
                break;
        }
    }

    private void OnSettingsServiceCulturePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only Culture changes matter, because both the header text and the release notes entry
        // are looked up by culture.
        if (!string.Equals(e.PropertyName, nameof(this._SettingsService.Culture), StringComparison.InvariantCulture))
        {
            return;
        }

        this.OnPropertyChanged(nameof(this.Header));
        this.UpdateReleaseNotes();
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    private IAvailableSolutionUiContract CreateItemViewModel(ISolution solution) => this._SimpleComponentModelService
                    .GetContractedViewModelLazyInitialize<IAvailableSolutionUiContract>()
                    .AddLazyParameter<ISolution>(solution)
                    .LazyInitialize();

    private bool CanOpenReleaseNotesCommand() => !this._SoftwareDataService.IsRefreshing && this.HasReleaseNotes;

    /// <summary>
    /// Shows a localized warning box when the notes are not accessible or when opening them returns
    /// false.
    /// </summary>
    private async void OnOpenReleaseNotes()
    {
        if (!await this.TryOpenReleaseNotesAsync().ConfigureAwait(false))
        {
            _ = this._SuiteDialogService.ShowUIMessageBox(
                    ResourcesLocalization.Localize(LocalizationKey.ReleaseNotesOpenError, this._SettingsService.CultureInfo),
                    ResourcesLocalization.Localize(LocalizationKey.Attention, this._SettingsService.CultureInfo), EUIMessageBoxButton.OK, EUIMessageBoxIcon.WARNING);
        }
    }

    private async Task<bool> TryOpenReleaseNotesAsync()
    {
        // The command's CanExecute requires HasReleaseNotes, which checks that the entry for this
        // culture is accessible.
        ISoftwareReleaseNotes release = this._Software.ReleaseNotes[this._SettingsService.Culture];

        if (!release.GetIsAccessible())
        {
            return false;
        }

        // The flag is true only while OpenAsync is running, for example while the notes are being
        // downloaded.
        this.IsDownloadingReleaseNotes = true;

        bool opened = await release.OpenAsync().ConfigureAwait(false);

        this.IsDownloadingReleaseNotes = false;

        return opened;
    }

    private void OnSolutionListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only added or removed solutions that belong to this software count. Adding another
        // software's solution leaves the items unchanged, while a Reset always rebuilds them.
        // Replace and Move carry items too, so they can trigger a rebuild.
        List<ISolution> newItems = e.NewItems?.Cast<ISolution>().Where(s => s.Software.Equals(this._Software)).ToList();
        List<ISolution> oldItems = e.OldItems?.Cast<ISolution>().Where(s => s.Software.Equals(this._Software)).ToList();

        if ((newItems?.Count > 0) || (oldItems?.Count > 0) || e.Action == NotifyCollectionChangedAction.Reset)
        {
            this.ResetItems();
        }
    }

    private void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A badge count change on the region updates both badge properties.
        if (e.PropertyName == nameof(this.Region.BadgeCount))
        {
            this.OnPropertyChanged(nameof(this.BadgeVisibility));
            this.OnPropertyChanged(nameof(this.BadgeText));
        }
    }

    private int GetBadgeCount()
    {
        // The badge count is at most 1: it is 1 only when the major version is installed and an
        // update is available, otherwise 0.
        if (!this.InstallButton.IsMajorVersionInstalled
            || !this.InstallButton.IsUpdateAvailable)
        {
            return 0;
        }

        return 1;
    }

    public ICommand OpenReleaseNotesCommand => this._OpenReleaseNotesCommand;

    /// <summary>
    /// Check if the release notes for the current culture are accessible
    /// </summary>
    /// <returns>True: Is accessible, false: not</returns>
    public bool HasReleaseNotes
    {
        get
        {
            // A missing entry for the current culture counts as no release notes; each get that
            // returns false writes a debug log entry.
            bool hasNotes = this._Software.ReleaseNotes[this._SettingsService.Culture]?.GetIsAccessible() ?? false;
            if (!hasNotes)
            {
                this._Logger.LogDebug(
                    "No release notes found for {software} {version}",
                    this._Software.Name,
                    this.DisplayMajorVersion);
            }

            return hasNotes;
        }
    }

    public IInstallButtonUiContract InstallButton { get; private set; }

    /// <summary>
    /// With no Region yet, the lifted comparison is false, so the badge stays collapsed.
    /// </summary>
    public Visibility BadgeVisibility => this.Region?.BadgeCount > 0 ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Always empty, so the badge shows only as a visibility marker without text.
    /// </summary>
    public string BadgeText => string.Empty;

    public string DisplayMajorVersion => this._Software.DisplayMajorVersion;

    public string SortingMajorVersion => this._Software.SortingMajorVersion;

    public string MajorVersion => this._Software.MajorVersion;

    public Version Version => this._Software.Version;

    public string VersionString => SoftwareVersionDisplayHelper.CreateVersionString(
                                                                    this._Software.Version,
                                                                    this._Software.DisplayVersion,
                                                                    this._Software.Type);

    /// <summary>
    /// Always null; this item offers no menu.
    /// </summary>
    public IEnumerable<IUIMenuGenericItem> Menu => null;

    /// <summary>
    /// True only when the elevation service is unavailable and the software requires administrative
    /// rights to install; a null software gives false.
    /// </summary>
    public bool RequiresAdministrativeRights => !this._ElevationInfoService.IsServiceAvailable
                    ? this._Software?.InstallationRequiresAdministrativeRights ?? false
                    : false;

    public bool IsDownloadingReleaseNotes
    {
        get => this._IsDownloadingReleaseNotes;
        private set => SetProperty(ref this._IsDownloadingReleaseNotes, value);
    }

    /// <summary>
    /// True only when the install button reports the major version as installed and the software is
    /// a security update; a null install button or software gives false.
    /// </summary>
    public bool IsSecurityUpdateAvailable => this.InstallButton?.IsMajorVersionInstalled ?? false
                                            ? this._Software?.IsSecurityUpdate ?? false
                                            : false;

    public IRegion Region { get; private set; }

    public string RegionName { get; private set; }

    /// <summary>
    /// The explicit implementation exposes Items through IReadOnlyList covariance, with no copy.
    /// </summary>
    IReadOnlyList<ISolutionUiContract> ISoftwareItemUiContract.Items => this.Items;
}
