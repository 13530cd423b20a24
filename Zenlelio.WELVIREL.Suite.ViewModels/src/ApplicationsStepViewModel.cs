/*
 * Drives the applications step, which holds two areas, installed applications and available
 * applications, and keeps one of them as the selected item. It turns changes from the software
 * data, installation, elevation and content selection services into notifications for its own
 * properties. Selection is kept in sync both ways: setting SelectedItem sets the areas' IsSelected
 * flags, and an area's own IsSelected change updates SelectedItem through OnAreaPropertyChanged.
 * OnInitialization builds this step's Region, with the areas' regions as its children, and then
 * initializes each area under it. ResetView chooses which area to show from the current software
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(IApplicationsStepUiContract))]
internal class ApplicationsStepViewModel : StepViewModel<IApplicationsStepUiContract>, IApplicationsStepUiContract
{
    #region Fields

    /// <summary>
    /// Positions in Items. They match the order of the collection expression in the constructor,
    /// installed first and available second.
    /// </summary>
    private const int _INSTALLED_APPLICATIONS_STEP_AREA_INDEX = 0;
    private const int _AVAILABLE_APPLICATIONS_STEP_AREA_INDEX = 1;

    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly IApplicationServiceContract _ApplicationService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly IElevationInfoServiceContract _ElevationInfoServiceInfo;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly IContentSelectionService _ContentSelectionService;
    private IApplicationsStepArea? _SelectedItem;
    private readonly ILogger<ApplicationsStepViewModel> _Logger;

    #endregion Fields

    #region Constructors

    [ImportingConstructor]
    public ApplicationsStepViewModel(
        [Import] ISoftwareDataServiceContract softwareDataService,
        [Import] ISettingsServiceContract settingsService,
        [Import] IApplicationServiceContract applicationService,
        [Import] ILoggerFactory loggerFactory,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] ISoftwareInstallationServiceContract softwareInstallationService,
        [Import] IElevationInfoServiceContract elevationInfoService,
        [Import] IMainThreadServiceContract mainThreadService,
        [Import] IContentSelectionService contentSelectionService,
        [ViewModelImport(typeof(IActiveSoftwareInstallationUiContract))]
        IActiveSoftwareInstallationUiContract activeSoftwareInstallation,
        [ViewModelImport(typeof(IAvailableApplicationsStepAreaUiContract))]
        IAvailableApplicationsStepAreaUiContract availableApplicationsStepArea,
        [ViewModelImport(typeof(IInstalledApplicationsStepAreaUiContract))]
        IInstalledApplicationsStepAreaUiContract installedIApplicationsStepArea,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory) :
        base(LocalizationKey.AllApplications, "AllApplications", SuiteIcons.AllApps, StepGroup.Both, settingsService,
            weakEventListenerService, loggerFactory, telemetryLoggerFactory)
    {
        _SoftwareDataService = softwareDataService;

        _ApplicationService = applicationService;

        _SoftwareInstallationService = softwareInstallationService;

        _ElevationInfoServiceInfo = elevationInfoService;

        _MainThreadService = mainThreadService;

        _ContentSelectionService = contentSelectionService;

        ActiveSoftwareInstallation = activeSoftwareInstallation;

        _SoftwareDataService.PropertyChanged += OnSoftwareDataServicePropertyChanged;
        _SoftwareInstallationService.PropertyChanged += OnSoftwareInstallationServicePropertyChanged;
        _ElevationInfoServiceInfo.PropertyChanged += OnElevationInfoServiceInfoPropertyChanged;
        _ContentSelectionService.PropertyChanged += OnContentSelectionServicePropertyChanged;

        // The area handlers are attached before the first selection below. When the setter marks
        // the installed area selected, the handler finds _SelectedItem already pointing at it and
        // changes nothing.
        Items = [installedIApplicationsStepArea, availableApplicationsStepArea];
        foreach (IApplicationsStepArea item in Items)
        {
            item.PropertyChanged += OnAreaPropertyChanged;
        }
        SelectedItem = Items[_INSTALLED_APPLICATIONS_STEP_AREA_INDEX];
        Index = 300;
        _Logger = new Logger<ApplicationsStepViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    #endregion Constructors

    #region Methods

    public override void ResetView()
    {
        // With a solution open, a reset only clears the selected content and leaves the area
        // choice alone. Otherwise it picks the installed area if any installed software of type
        // Application exists, and the available area if not. For example, a list whose only
        // installed entry is the Suite selects the available area.
        if (SelectedSolution != null)
        {
            _ContentSelectionService.SelectedContent = null;
        }
        else
        {
            // ToArray takes a snapshot of the software list, and the search runs over that copy.
            SelectedItem = _SoftwareDataService.SoftwareList.ToArray().Any(s => s.IsInstalled && s.Type == SoftwareType.Application)
                ? Items[_INSTALLED_APPLICATIONS_STEP_AREA_INDEX]
                : Items[_AVAILABLE_APPLICATIONS_STEP_AREA_INDEX];

            if (SelectedItem is IAvailableApplicationsStepAreaUiContract availableSelectedItem)
            {
                availableSelectedItem.ScrollToTop();
            }
            else if (SelectedItem is IInstalledApplicationsStepAreaUiContract installedSelectedItem)
            {
                installedSelectedItem.ScrollToTop();
            }
        }
    }

    public async Task RefreshAsync()
    {
        // The elevation availability check is started and the data refresh is awaited. The areas
        // update only after the refresh completes.
        _ElevationInfoServiceInfo.UpdateServiceAvailabilityAsync();
        await _SoftwareDataService.RefreshAsync(false, true);
        foreach (IApplicationsStepArea item in Items)
        {
            item.Update();
        }
    }

    public override bool OnInitialization(IRegion ancestorRegion, Action<string>? progressObserver = null)
    {
        ArgumentNullException.ThrowIfNull(ancestorRegion, nameof(ancestorRegion));

        // Detaching from the previous Region means a repeated initialization leaves no handler on
        // a region that is no longer used.
        if (Region is not null)
        {
            Region.PropertyChanged -= OnRegionPropertyChanged;
        }

        // The region gets lambdas, so its parent, its children and its selection state are read
        // when asked for. Activating it selects this step and completes synchronously.
        Region = new Region(RegionName,
            () => ancestorRegion as Region,
            () => Items.Select(item => (Region)item.Region).ToList(),
            () => IsSelected,
            () => { IsSelected = true; return Task.CompletedTask; }, GetBadgeCount);
        Region.PropertyChanged += OnRegionPropertyChanged;
        // All stops at the first area that returns false, so any later area is not initialized in
        // that case.
        return Items.All(area => area.OnInitialization(Region, progressObserver));
    }

    public override void OnIsSelectedChanged()
    {
        base.OnIsSelectedChanged();
        if (IsSelected)
        {
            // The selected area is told of the change through the main-thread service at
            // background priority rather than directly from this call.
            _MainThreadService.CheckAccessAndInvoke(() =>
            {
                SelectedItem.OnIsSelectedChanged();
            }, MainThreadPriority.Background);
        }
    }

    private void OnContentSelectionServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(SelectedSolution));
    }

    private void OnElevationInfoServiceInfoPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IElevationInfoServiceContract.IsServiceAvailable))
        {
            OnPropertyChanged(nameof(IsElevationServiceAvailable));
        }
    }

    private void OnSoftwareInstallationServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISoftwareInstallationServiceContract.ActiveInstallation))
        {
            OnPropertyChanged(nameof(IsExecutingSuiteUpdate));
        }
    }

    private void OnSoftwareDataServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The check and the notification both run through the main-thread service, so bindings
        // receive IsRefreshing on the main thread whichever thread raised the event.
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            if (e.PropertyName == nameof(ISoftwareDataServiceContract.IsRefreshing))
            {
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }, MainThreadPriority.Background);
    }

    private void OnAreaPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is IApplicationsStepArea source && e.PropertyName == nameof(IUISelectableItem.IsSelected))
        {
            // Deselecting the current area clears SelectedItem, and selecting a different area
            // makes it current. Any other case already matches, so the setter's own flag changes
            // re-enter here without looping.
            if (Equals(SelectedItem, source) && !source.IsSelected)
            {
                SelectedItem = null;
            }
            else if (!Equals(SelectedItem, source) && source.IsSelected)
            {
                SelectedItem = source;
            }
        }
    }

    #endregion Methods

    #region Properties

    public string Name
    {
        get { return _ApplicationService.Name; }
    }

    public bool IsRefreshing => _SoftwareDataService.IsRefreshing;

    public IActiveSoftwareInstallationUiContract ActiveSoftwareInstallation
    {
        get;
    }

    public bool IsExecutingSuiteUpdate
    {
        get
        {
            // False when there is no active installation, since a null type never equals Suite.
            return _SoftwareInstallationService.ActiveInstallation?.SoftwareIndexType == SoftwareType.Suite;
        }
    }

    public bool IsElevationServiceAvailable
    {
        get { return _ElevationInfoServiceInfo.IsServiceAvailable; }
    }

    public ISolutionUiContract? SelectedSolution
    {
        get { return _ContentSelectionService.SelectedContent; }
    }

    public IReadOnlyList<IApplicationsStepArea> Items
    {
        get;
    }

    public IApplicationsStepArea SelectedItem
    {
        get { return _SelectedItem; }
        set
        {
            // The old area is deselected first and the new one selected after. Each flag is
            // written only if it differs. For example, switching from installed to available sets
            // installed to false, then available to true. Each change re-enters
            // OnAreaPropertyChanged, which finds the state already consistent.
            if (!ReferenceEquals(_SelectedItem, value))
            {
                var oldItem = _SelectedItem;
                _SelectedItem = value;

                if (oldItem is { IsSelected: true })
                {
                    oldItem.IsSelected = false;
                }
                if (_SelectedItem?.IsSelected == false)
                {
                    _SelectedItem.IsSelected = true;
                }

                OnPropertyChanged(nameof(SelectedItem));
            }
        }
    }

    /// <summary>
    /// Serves the same two areas as headered items for the IHeaderedItems interface.
    /// </summary>
    IReadOnlyList<IHeadered> IHeaderedItems.Items => Items;
    #endregion Properties
}
