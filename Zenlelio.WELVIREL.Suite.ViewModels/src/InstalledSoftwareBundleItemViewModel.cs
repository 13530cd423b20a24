/*
 * Presents one named bundle of installed software as a list of child item view models, one per
 * sorting major version, and tracks which child is selected. LazyInitialize must run first: it
 * stores the bundle and the parent step area and points the weak listeners at the settings and
 * software data services. OnInitialization then builds this bundle's Region, whose child factory
 * initializes the child items against it on demand. Update swaps in a new bundle and resets the
 * items, and InitItems rebuilds them, reusing old children by version and repairing the selection.
 * Culture changes refresh the header, and refresh-state changes update the navigate command and
 * the info panel.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Microsoft.Extensions.Logging;

    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Zenlelio.WELVIREL.Suite.UiContracts;
    using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
    using Zenlelio.WELVIREL.UI;
    using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

    /// <summary>
    /// View model for controlling the UI for a <see cref="IInstalledSoftwareBundleItemUiContract"/>.
    /// </summary>
    [ViewModelExport(typeof(IInstalledSoftwareBundleItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class InstalledSoftwareBundleItemViewModel :
        HeaderedItemsViewModel<IInstalledSoftwareItemUiContract>, IInstalledSoftwareBundleItemUiContract,
        ILazyInitialization<(IEnumerable<ISoftware>, IInstalledApplicationsStepAreaUiContract)>
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly IRegionNavigationServiceContract _RegionNavigationService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ILogger<InstalledSoftwareBundleItemViewModel> _Logger;
        /// <summary>
        /// The handlers are attached in the constructor, but the listeners are pointed at the
        /// services only in LazyInitialize, so no service event reaches this view model before
        /// then.
        /// </summary>
        private readonly IUIWeakPropertyEventListener _SettingsServiceListener;
        private readonly IUIWeakPropertyEventListener _SoftwareDataServiceListener;

        /// <summary>
        /// Null until LazyInitialize, and ShowInfoPanel, InitItems and LocalizeHeader all query it,
        /// so they depend on LazyInitialize having run.
        /// </summary>
        private List<ISoftware> _SoftwareBundle;
        private IInstalledSoftwareItemUiContract _SelectedItem;
        private IInstalledApplicationsStepAreaUiContract _Parent;
        /// <summary>
        /// Cleared whenever the children are rebuilt, so the region's child factory gives the new
        /// children this Region on its next call.
        /// </summary>
        private bool _AreDescendantRegionsInitialized;
        private DelegateCommand _NavigateToAvailableSoftwareUpdateCommand;
        /// <summary>
        /// Holds the previous children between ResetItems and the next InitItems so that a child
        /// with an unchanged version keeps its view model and its state.
        /// </summary>
        private IInstalledSoftwareItemUiContract[] _OldItems = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareBundleItemViewModel"/> class.
        /// </summary>
        /// <param name="simpleComponentModelService">Service for creating and exporting view models.</param>
        /// <param name="settingsService">Service for getting application settings.</param>
        /// <param name="softwareDataService">Service for getting software information.</param>
        /// <param name="regionNavigationService">Service for region navigation.</param>
        /// <param name="mainThreadService">Service for running actions on the main thread.</param>
        /// <param name="weakEventListenerService">Service for creating weak event listeners.</param>
        /// <param name="loggerFactory">Logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareBundleItemViewModel(
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ISettingsServiceContract settingsService,
            [Import] ISoftwareDataServiceContract softwareDataService,
            [Import] IRegionNavigationServiceContract regionNavigationService,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ILoggerFactory loggerFactory)
        {
            _SimpleComponentModelService = simpleComponentModelService;
            _SettingsService = settingsService;
            _SoftwareDataService = softwareDataService;
            _RegionNavigationService = regionNavigationService;
            _MainThreadService = mainThreadService;

            // Each service gets its own listener so that each handler only sees events from the
            // service it was registered for.
            _SettingsServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _SettingsServiceListener.PropertyChanged += OnSettingsServicePropertyChanged;

            _SoftwareDataServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _SoftwareDataServiceListener.PropertyChanged += OnSoftwareDataServicePropertyChanged;

            _Logger = new Logger<InstalledSoftwareBundleItemViewModel>(loggerFactory);

            _Logger.LogTrace("ViewModel is created");
        }

        /// <inheritdoc/>
        public string Name { get; private set; }

        /// <inheritdoc/>
        public IInstalledSoftwareItemUiContract SelectedItem
        {
            get => _SelectedItem;
            set
            {
                // Captured before SetProperty overwrites the field, so OnSelectedItemChanged can
                // carry the tab index over from the previous item.
                var oldValue = _SelectedItem;
                if (SetProperty(ref _SelectedItem, value))
                {
                    OnSelectedItemChanged(oldValue, value);
                }
            }
        }

        /// <inheritdoc/>
        public IRegion Region { get; private set; }

        /// <inheritdoc/>
        public string RegionName { get; private set; }

        /// <inheritdoc/>
        public bool ShowInfoPanel =>
            _SoftwareBundle.Any(software =>
                software.MajorVersion == SelectedItem?.MajorVersion && software.MinorUpdate?.IsSecurityUpdate == true);

        /// <inheritdoc/>
        public ICommand NavigateToAvailableSoftwareUpdateCommand =>
            _NavigateToAvailableSoftwareUpdateCommand ??= new DelegateCommand(OnNavigateToUpdate, CanNavigateToUpdate);

        /// <summary>
        /// A value that is not an IInstalledSoftwareItemUiContract becomes null through the `as`
        /// cast, which clears the selection instead of throwing.
        /// </summary>
        ISoftwareItemUiContract ISoftwareBundleItemUiContract.SelectedItem
        {
            get => SelectedItem;
            set => SelectedItem = value as IInstalledSoftwareItemUiContract;
        }

        IReadOnlyList<ISoftwareItemUiContract> ISoftwareBundleItemUiContract.Items => Items;

        /// <summary>
        /// A header that is not a string is exposed as null through this contract.
        /// </summary>
        string ISoftwareBundleItemUiContract.Header => Header as string;

        /// <inheritdoc/>
        public void LazyInitialize((IEnumerable<ISoftware>, IInstalledApplicationsStepAreaUiContract) parameters)
        {
            // Repeated calls are ignored, so only the first bundle and parent count; later bundles
            // have to come in through Update.
            if (IsInitialized)
            {
                return;
            }

            // A null sequence throws here, and the copy into a list means later queries never
            // re-enumerate the caller's sequence.
            _SoftwareBundle = parameters.Item1?.ToList()
                ?? throw new ArgumentNullException(nameof(parameters), "SoftwareBundle is null");
            _Parent = parameters.Item2;
            // The bundle name comes from the first software and doubles as the region name; an
            // empty bundle leaves both null.
            Name = _SoftwareBundle.FirstOrDefault()?.Name;
            RegionName = Name;

            // Only Culture and IsRefreshing are registered, and the handlers filter on the same
            // property names.
            _SettingsServiceListener.Register(_SettingsService, nameof(_SettingsService.Culture));
            _SoftwareDataServiceListener.Register(_SoftwareDataService, nameof(_SoftwareDataService.IsRefreshing));

            IsInitialized = true;

            _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", nameof(InstalledSoftwareBundleItemViewModel));
        }

        /// <summary>
        /// Updates the installed software bundle.
        /// </summary>
        /// <param name="bundle">The updated software bundle.</param>
        public void Update(IEnumerable<ISoftware> bundle)
        {
            // Unlike LazyInitialize this does not check IsInitialized. ResetItems stashes the
            // current children, and the notification makes bindings read Items again, which
            // rebuilds them through InitItems.
            _SoftwareBundle = [.. bundle];
            ResetItems();
            OnPropertyChanged(nameof(Items));
        }

        /// <inheritdoc/>
        public bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
        {
            ArgumentNullException.ThrowIfNull(ancestorRegion, nameof(ancestorRegion));

            // The lambdas supply, in order, the ancestor (cast to Region, which throws
            // InvalidCastException when invoked if the ancestor is another IRegion type), the
            // child regions, whether the parent currently has this bundle selected, and an action
            // that selects it in the parent.
            Region = new Region(
                                RegionName,
                                () => (Region)ancestorRegion,
                                () =>
                                {
                                    // Child items are initialized against this region once, and
                                    // again after a rebuild resets the flag.
                                    if (!_AreDescendantRegionsInitialized)
                                    {
                                        foreach (var item in Items)
                                        {
                                            // Each child gets this Region as its ancestor and the
                                            // same progress observer.
                                            item.OnInitialization(Region, progressObserver);
                                        }

                                        _AreDescendantRegionsInitialized = true;
                                    }

                                    // Read after the loop, so every child has already been
                                    // initialized against this region before its Region is
                                    // collected.
                                    return Items.Select(item => (Region)item.Region).ToList();
                                },
                                () => _Parent.SelectedItem == this,
                                () =>
                                {
                                    _Parent.SelectedItem = this;
                                    return Task.CompletedTask;
                                });

            // Always reports success.
            return true;
        }

        /// <inheritdoc/>
        public Task<bool> OnClosingAsync()
        {
            // Closing is never blocked.
            return Task.FromResult(true);
        }

        [ExcludeFromCodeCoverage]
        protected override IReadOnlyList<IInstalledSoftwareItemUiContract> InitItems()
        {
            // The new children have not yet received this Region, so the region's child factory
            // must initialize them again.
            _AreDescendantRegionsInitialized = false;

            // The field is emptied so the previous children are consumed by this build only and
            // are not held afterwards.
            var oldItems = _OldItems;
            _OldItems = [];

            // Example: versions 2.1, 2.3 and 3.0 with sorting majors 2, 2 and 3 group into {2.1,
            // 2.3} and {3.0}. MaxBy keeps 2.3 and 3.0, an old child with exactly that version is
            // reused and otherwise one is created, and ordering puts 3.0 first. A move from 2.3 to
            // 2.4 therefore creates a new child.
            var newItems = _SoftwareBundle.GroupBy(s => s.SortingMajorVersion)
                                    .Select(group => group.MaxBy(s => s.Version))
                                    .Select(s => oldItems.FirstOrDefault(old => old.Version.Equals((s.Version))) ?? CreateItemViewModel(s))
                                    .OrderByDescending(vm => vm.GetSortingMajorVersionAsVersion())
                                    .ToArray();

            // When the selected version disappears, the selection moves to the new item with the
            // same display major version; if there is none, it becomes null.
            if (SelectedItem != null && !newItems.Any(item => item.Version.Equals(SelectedItem.Version)))
            {
                SelectedItem = newItems.FirstOrDefault(item => item.DisplayMajorVersion.Equals(SelectedItem.DisplayMajorVersion, StringComparison.InvariantCulture));
            }

            // Falls back to the highest sorting major version and stays null for an empty bundle.
            // Assigning through the property runs OnSelectedItemChanged.
            SelectedItem ??= newItems.MaxBy(vm => vm.GetSortingMajorVersionAsVersion());

            return newItems;
        }

        [ExcludeFromCodeCoverage]
        protected override void ResetItems()
        {
            // The current children are saved before the base reset discards them, so InitItems can
            // reuse them; with no items built, an empty array is used.
            _OldItems = Items?.ToArray() ?? [];
            // Items are rebuilt only on their next read, which may come after the region's child
            // factory has tested the flag, so it is cleared here as well.
            _AreDescendantRegionsInitialized = false;
            base.ResetItems();
        }

        protected override object LocalizeHeader(object header)
        {
            // The argument is ignored: the header is the one-line display name of the highest
            // version, in the current settings culture.
            return _SoftwareBundle.MaxBy(s => s.Version).OneLineDisplayName[_SettingsService.Culture];
        }

        [ExcludeFromCodeCoverage]
        private IInstalledSoftwareItemUiContract CreateItemViewModel(ISoftware software)
        {
            // Each child is lazily initialized with its software and this bundle as its
            // parameters.
            return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IInstalledSoftwareItemUiContract>()
                                              .AddLazyParameter(software)
                                              .AddLazyParameter(this)
                                              .LazyInitialize();
        }

        private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_SettingsService.Culture))
            {
                // Raising Header lets bindings read it again, which produces the name in the new
                // culture.
                OnPropertyChanged(nameof(Header));
            }
        }

        private void OnSoftwareDataServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_SoftwareDataService.IsRefreshing))
            {
                // Dispatched to the main thread at background priority; the null check covers the
                // case where no binding has read the command yet.
                _MainThreadService.CheckAccessAndInvoke(() => _NavigateToAvailableSoftwareUpdateCommand?.RaiseCanExecuteChanged(), MainThreadPriority.Background);

                if (!_SoftwareDataService.IsRefreshing)
                {
                    // The info panel is recomputed only once a refresh has finished.
                    OnPropertyChanged(nameof(ShowInfoPanel));
                }
            }
        }

        private void OnSelectedItemChanged(IInstalledSoftwareItemUiContract oldValue, IInstalledSoftwareItemUiContract newValue)
        {
            // Setting the first selection or clearing it skips both the panel notification and the
            // tab carry-over.
            if (oldValue == null || newValue == null)
            {
                return;
            }

            OnPropertyChanged(nameof(ShowInfoPanel));

            // Tabs 2 to 5 only exist when the new item has the matching feature. For example, if
            // the old item was on tab 3 and the new item has no dependencies, the new item keeps
            // its own tab.
            if ((oldValue.SelectedTabIndex == 2 && !newValue.AreConfigurationsAvailable)
                || (oldValue.SelectedTabIndex == 3 && !newValue.HasDependencies)
                || (oldValue.SelectedTabIndex == 4 && !newValue.HasTools)
                || (oldValue.SelectedTabIndex == 5 && !newValue.HasLegacySoftwareAdapter))
            {
                return;
            }

            newValue.SelectedTabIndex = oldValue.SelectedTabIndex;
        }

        private void OnNavigateToUpdate()
        {
            // The navigation task is discarded, so its result and any exception are not observed
            // here.
            _ = _RegionNavigationService.ActivateSpecificAvailableSoftwareAsync(Name, SelectedItem.MajorVersion);
        }

        private bool CanNavigateToUpdate()
        {
            // Re-evaluated when the refresh handler raises CanExecuteChanged, so the command is
            // disabled during a refresh and when nothing is selected.
            return !_SoftwareDataService.IsRefreshing && SelectedItem != null;
        }
    }
}
