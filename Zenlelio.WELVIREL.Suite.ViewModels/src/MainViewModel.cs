/*
 * Main window view model. It is exported through MEF under two contracts. It collects step view
 * models from the component model, orders them by Index, and splits them into primary and
 * secondary menu collections through synchronizers that are created on first read. The constructor
 * decides whether the framework agreement and onboarding dialogs appear and restores the saved
 * display and window state. OnInitialization then builds the root region, initializes the steps,
 * refreshes software data, adds favorite steps and activates the login region. Favorite steps come
 * from installed applications and are kept current by weak listeners, which are rebuilt whenever
 * the software data service finishes a refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    using static System.Globalization.CultureInfo;

    /// <summary>
    /// Exported both as the main UI contract and as the extended main view model contract. The
    /// constructor receives its services by MEF import.
    /// </summary>
    [ViewModelExport(typeof(IMainUiContract))]
    [System.ComponentModel.Composition.Export(typeof(IMainViewModelExContract))]
    internal class MainViewModel: HeaderedItemsViewModel<IStep>, IMainUiContract, IMainViewModelExContract
    {
        /// <summary>
        /// Closing timeout in milliseconds: 30 * 1000 = 30 seconds. Steps that are still closing
        /// after this do not block shutdown.
        /// </summary>
        private const int _CLOSE_TIMEOUT = 30 * 1000;

        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly IApiServerServiceContract _ApiServerService;
        private readonly IUIWeakEventListenerService _WeakEventListenerService;
        private readonly DelegateCommand _RefreshAllCommand;
        private readonly ITelemetryLogger _TelemetryLogger;

        /// <summary>
        /// Holds one listener per installed application's Favorites collection. The list is emptied
        /// when a software refresh starts and refilled when it ends, so stale collections stop
        /// feeding favorite changes.
        /// </summary>
        private readonly List<IUIWeakEnumerableEventListener> _WeakEventListeners = [];

        private IStep? _SelectedItem;
        private bool _IsDialogVisible;
        private bool _IsInTray;
        private string? _DisplayId;
        private Rect _ViewBounds = Rect.Empty;
        private WindowState _WindowState = WindowState.Maximized;
        /// <summary>
        /// Created on the first read of PrimaryItems and set back to null by ResetItems and
        /// ResetMenuItems. The next read then rebuilds it from the current Items.
        /// </summary>
        private UICollectionSynchronization<IStep, IStep>? _PrimaryItemsSynchronizer;
        private UICollectionSynchronization<IStep, IStep>? _SecondaryItemsSynchronizer;
        private readonly ILogger<MainViewModel> _Logger;
        private IOnboardingUiContract? _Onboarding;
        private IFrameworkAgreementUiContract? _FrameworkAgreement;
        /// <summary>
        /// Set when a saved display id was applied at startup. The next DisplayId assignment then
        /// tries to restore the saved bounds, once.
        /// </summary>
        private bool _RestoreWindowBound;
        /// <summary>
        /// Stays false until the bounds restore attempt has run. UpdateViewBoundsSettings ignores
        /// bounds until then, so early layout sizes cannot overwrite the saved bounds.
        /// </summary>
        private bool _IsWindowBoundsRestored;
        private bool _IsRefreshing;
        /// <summary>
        /// True only while this view model's own refresh-all runs. IsRefreshing is the public flag,
        /// and it also requires that no service is refreshing.
        /// </summary>
        private bool _IsRefreshingInt;
        private object? _RefreshAllToolTip;
        private ThreadSafeObservableCollection<IStep>? _Items;

        /// <summary>
        /// The base class gets an empty header and null placeholders. The root Region is only built
        /// later, in OnInitialization.
        /// </summary>
        [ImportingConstructor]
        public MainViewModel([Import] IApplicationServiceContract applicationService, [Import] ISoftwareDataServiceContract softwareDataService, [Import] IMainThreadServiceContract mainThreadService, [Import] ILoggerFactory loggerFactory, [Import] ITelemetryLoggerFactory telemetryLoggerFactory, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ISettingsServiceContract settingsService, [Import] ILicenseServiceContract licenseService, [Import] IApiServerServiceContract apiServerService, [Import] IUIWeakEventListenerService weakEventListenerService) : base(string.Empty, null!, null!)
        {
            _SoftwareDataService = softwareDataService;
            _MainThreadService = mainThreadService;
            _SimpleComponentModelService = simpleComponentModelService;
            _SettingsService = settingsService;
            _LicenseService = licenseService;
            _ApiServerService = apiServerService;
            _WeakEventListenerService = weakEventListenerService;
            _Logger = new Logger<MainViewModel>(loggerFactory);
            _TelemetryLogger = new TelemetryLogger<MainViewModel>(telemetryLoggerFactory);

            Title = applicationService.Name;
            _RefreshAllCommand = new DelegateCommand(ExecuteRefreshAll, CanExecuteRefreshAll);
            // The subscription is needed so that a culture change re-localizes the refresh
            // tooltip.
            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

            _Logger.LogTrace("ViewModel is created");

            // Must run before OnInitialization. A pending agreement or onboarding dialog makes it
            // skip the saved region and use the default applications path.
            SetupFirstTimeStartup();
            LoadWindowSettings();
        }

        /// <summary>
        /// Entry point for the main area, called once with a null ancestor. It returns false when a
        /// step's initialization fails. Items.All stops at the first false, so the steps after that
        /// one are not initialized.
        /// </summary>
        public bool OnInitialization(IRegion ancestorRegion, Action<string>? progressObserver = null)
        {
            _Logger.LogTrace("Initializing main view model started...");

            if (ancestorRegion is not null)
            {
                throw new ArgumentException("It is not allowed to have an ancestor region in the main view area.", nameof(ancestorRegion));
            }

            // The region's children are the regions of all non-final steps, with composite steps
            // flattened into their nested steps plus their own region where they have one; the
            // HashSet drops a step reachable both directly and through a composite, so its region is
            // listed once.
            Region = new Helpers.Region(RegionName, () => null, () => Items.Where(step => step.StepGroup != StepGroup.Final)
                                                                            .Select(step => (step as ICompositeStep)?.GetsNestedSteps().Concat(step.Region is null ? [] : [step]) ?? [step])
                                                                            .SelectMany(steps => steps)
                                                                            .ToHashSet()
                                                                            .Select(step => (Helpers.Region)step.Region)
                                                                            .ToList()
                                                                            , () => true, () => Task.CompletedTask);

            // The saved path is read before any step is initialized. The checks below use this
            // value.
            var lastRegionPath = _SettingsService.LastVisitedRegionPath;

            var result = Items.All(step => step.OnInitialization(Region, progressObserver));

            // Blocks until software data is loaded, because favorites and the fallback path both
            // read SoftwareList.
            _SoftwareDataService.RefreshAsync().Wait();

            UpdateFavorites();

            // Check if the last visited region is in the primary item list.
            if (string.IsNullOrWhiteSpace(lastRegionPath) || Onboarding is not null || FrameworkAgreement is not null || !PrimaryItems.Any(step => lastRegionPath.Contains(step.Region!.GetPath(), StringComparison.InvariantCultureIgnoreCase)))
            {
                lastRegionPath = _SoftwareDataService.SoftwareList.ToArray().Any(software => software is { IsInstalled: true, Type: SoftwareType.Application }) ? @"\AllApplications\MyApplications" : @"\AllApplications\AvailableApplications";
            }

            _SettingsService.LastVisitedRegionPath = lastRegionPath;
            // Runs the activation on the main thread and waits for it, so the login region is
            // active before the service events below are subscribed.
            _MainThreadService.Invoke(() => Region.ActivateAsync(@"\Login").Wait());

            // These subscriptions come last, so refresh notifications cannot rebuild menus before
            // the region and the favorites exist.
            _SoftwareDataService.PropertyChanged += OnSoftwareDataServicePropertyChanged;
            _LicenseService.PropertyChanged += OnLicenseServicePropertyChanged;

            _Logger.LogDebug("Initializing main view model done");

            return result;
        }

        /// <summary>
        /// Asks every step to close in parallel. It returns true only if all of them agree. Once
        /// the 30 second timeout passes it returns true anyway, after a warning, so the window can
        /// still close.
        /// </summary>
        public async Task<bool> OnClosingAsync()
        {
            _Logger.LogDebug("start closing of steps");

            var tasksTask = Task.WhenAll(Items.Select(step => step.OnClosingAsync()).ToArray());

            // Whichever finishes first wins. The step tasks are not cancelled; the code just stops
            // waiting for them.
            await Task.WhenAny(tasksTask, Task.Delay(_CLOSE_TIMEOUT)).ConfigureAwait(false);

            if (!tasksTask.IsCompleted)
            {
                _Logger.LogWarning("Suite was not closed properly. This can cause problems like the user is not longer logged in after restart");

                return true;
            }

            var result = tasksTask.Result.All(result => result);

            // The region is dropped only on a successful close. A refusal keeps the view model
            // usable.
            if (result) Region = null;

            _Logger.LogDebug("steps closed with result {result}", result);

            return result;
        }

        /// <summary>
        /// Re-enters itself on the main thread when called from elsewhere. A window in the tray
        /// only has IsInTray cleared, and its setter raises the change. Otherwise a minimized
        /// window is set back to Normal and IsInTray is re-raised, so views bound to it can react.
        /// </summary>
        public void BringToFront()
        {
            if (!_MainThreadService.CheckAccess())
            {
                _MainThreadService.Invoke(BringToFront);
                return;
            }

            if (IsInTray)
            {
                IsInTray = false;
                return;
            }
            else
            {
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
            }

            OnPropertyChanged(nameof(IsInTray));
        }

        /// <summary>
        /// Persists bounds reported by the view, but only after the saved bounds have been
        /// restored.
        /// </summary>
        public void UpdateViewBoundsSettings(Rect newViewBounds)
        {
            if (_IsWindowBoundsRestored)
            {
                _SettingsService.WindowBounds = newViewBounds;
            }
        }

        [ExcludeFromCodeCoverage]
        protected override IReadOnlyList<IStep> InitItems()
        {
            _Logger.LogTrace("Initializing main view model items");

            _Items = new ThreadSafeObservableCollection<IStep>(_SimpleComponentModelService.GetContractedViewModelsWithException<IStep>(1, ushort.MaxValue)
                                                                                           .Where(step => !step.GetType()
                                                                                                               .GetInterfaces()
                                                                                                               .Any(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILazyInitialization<>)))
                                                                                           .OrderBy(step => step.Index));

            SelectedItem = _Items.FirstOrDefault();

            // Same flattening and de-duplication as the region child list, without the composites'
            // own regions, so each non-final step is subscribed exactly once even when it is also
            // nested in a composite; final steps never drive SelectedItem.
            foreach (var step in _Items.Where(step => step.StepGroup != StepGroup.Final)
                                       .Select(step => (step as ICompositeStep)?.GetsNestedSteps() ?? [step])
                                       .SelectMany(steps => steps)
                                       .ToHashSet())
            {
                step.PropertyChanged += OnStepPropertyChanged;
            }

            _Logger.LogDebug("Initializing main view model items done");
            return _Items;
        }

        /// <summary>
        /// Tears down both synchronizers before the base reset, so they stop mirroring the old
        /// Items. The selection is cleared through the field, so no step's IsSelected is touched.
        /// The change notifications make bindings read the collections again, which rebuilds the
        /// synchronizers lazily.
        /// </summary>
        protected override void ResetItems()
        {
            _Logger.LogDebug("Resetting main view model items");

            if (_PrimaryItemsSynchronizer is not null)
            {
                _PrimaryItemsSynchronizer.LockUpdateOfSecondCollection();
                _PrimaryItemsSynchronizer.FirstCollection = null;
                _PrimaryItemsSynchronizer.SecondCollection = null;
                _PrimaryItemsSynchronizer = null;
            }

            if (_SecondaryItemsSynchronizer is not null)
            {
                _SecondaryItemsSynchronizer.LockUpdateOfSecondCollection();
                _SecondaryItemsSynchronizer.FirstCollection = null;
                _SecondaryItemsSynchronizer.SecondCollection = null;
                _SecondaryItemsSynchronizer = null;
            }

            _SelectedItem = null;

            base.ResetItems();

            OnPropertyChanged(nameof(PrimaryItems));
            OnPropertyChanged(nameof(SecondaryItems));
            OnPropertyChanged(nameof(SelectedItem));

            _Logger.LogDebug("Resetting main view model items done");
        }

        /// <summary>
        /// Same synchronizer teardown as ResetItems, but Items and the selection stay untouched.
        /// Only the menu collections are rebuilt on their next read.
        /// </summary>
        protected void ResetMenuItems()
        {
            _Logger.LogDebug("Resetting main view model primary and items");

            if (_PrimaryItemsSynchronizer is not null)
            {
                _PrimaryItemsSynchronizer.LockUpdateOfSecondCollection();
                _PrimaryItemsSynchronizer.FirstCollection = null;
                _PrimaryItemsSynchronizer.SecondCollection = null;
                _PrimaryItemsSynchronizer = null;
            }

            if (_SecondaryItemsSynchronizer is not null)
            {
                _SecondaryItemsSynchronizer.LockUpdateOfSecondCollection();
                _SecondaryItemsSynchronizer.FirstCollection = null;
                _SecondaryItemsSynchronizer.SecondCollection = null;
                _SecondaryItemsSynchronizer = null;
            }

            OnPropertyChanged(nameof(PrimaryItems));
            OnPropertyChanged(nameof(SecondaryItems));

            _Logger.LogDebug("Resetting main view model primary and secondary items done");
        }

        /// <summary>
        /// Mirrors a step's IsSelected into SelectedItem. Deselecting the current step clears the
        /// selection, and selecting another step makes it current. Together with the SelectedItem
        /// setter this reaches a stable state without looping.
        /// </summary>
        protected void OnStepPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is IStep step && e.PropertyName == nameof(IStep.IsSelected))
            {
                if (Equals(SelectedItem, step))
                {
                    if (!step.IsSelected)
                    {
                        SelectedItem = null;
                    }
                }
                else
                {
                    if (step.IsSelected)
                    {
                        SelectedItem = step;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the saved display id and window state. DisplayId is assigned before
        /// _RestoreWindowBound is set, so this first assignment does not trigger a bounds restore.
        /// The next assignment, coming from the view, does.
        /// </summary>
        private void LoadWindowSettings()
        {
            var savedDisplayId = _SettingsService.WindowDisplayId;

            if(!string.IsNullOrWhiteSpace(savedDisplayId) && !string.Equals(DisplayId, savedDisplayId, StringComparison.InvariantCulture))
            {
                _Logger.LogInformation("Restoring DisplayId: {savedDisplayId}", savedDisplayId);

                DisplayId = savedDisplayId;
                _RestoreWindowBound = true;
            }

            var savedWindowState = _SettingsService.WindowState;

            _Logger.LogInformation("Restoring WindowState: {savedWindowState}", savedWindowState);

            WindowState = savedWindowState;
        }

        /// <summary>
        /// Runs at most once after a saved display id was applied. Saved bounds are restored only
        /// when the display the window lands on matches the saved one. Either way, the attempt
        /// counts as done, and later bounds changes get persisted.
        /// </summary>
        private void RestoreWindowBoundsAfterDisplayIsRestored(string displayId)
        {
            if (!_RestoreWindowBound)
            {
                return;
            }

            _RestoreWindowBound = false;

            // This compares against the settings value before the DisplayId setter overwrites it,
            // which is why the setter calls this method before SetProperty.
            if (displayId.Equals(_SettingsService.WindowDisplayId, StringComparison.InvariantCulture))
            {
                var savedWindowBounds = _SettingsService.WindowBounds;

                savedWindowBounds = CoerceWindowBounds(savedWindowBounds);

                if (savedWindowBounds != Rect.Empty)
                {
                    _Logger.LogInformation("Restoring WindowBounds: {savedWindowBounds}", savedWindowBounds.ToString(InvariantCulture));

                    ViewBounds = savedWindowBounds;
                }
            }
            else
            {
                _Logger.LogInformation("The window bound will not be restored because the saved display was different after the first location change. {savedDisplayId} -> {displayId}", _SettingsService.WindowDisplayId, displayId);

            }

            _IsWindowBoundsRestored = true;
        }

        /// <summary>
        /// Keeps the saved size but moves the window to the middle of the work area when any edge
        /// lies outside the virtual screen. Example: with a virtual screen of 0..1920 by 0..1080
        /// and a work area of 1920 by 1040, bounds at (1800,100) sized 400 by 300 overflow on the
        /// right, so they move to (960-200, 520-150) = (760,370).
        /// </summary>
        private static Rect CoerceWindowBounds(Rect bounds)
        {
            var (left, top) = (bounds.Location.X, bounds.Location.Y);

            var workArea = SystemParameters.WorkArea;

            var screenLeft = SystemParameters.VirtualScreenLeft;
            var screenRight = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft;
            var screenTop = SystemParameters.VirtualScreenTop;
            var screenBottom = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop;

            if (left + bounds.Width > screenRight || left < screenLeft || top < screenTop || top + bounds.Height > screenBottom)
            {
                left = workArea.Width / 2d - bounds.Width / 2d;
                top = workArea.Height / 2d - bounds.Height / 2d;
            }

            bounds = new Rect(new Point(left, top), bounds.Size);

            return bounds;
        }

        /// <summary>
        /// Shows onboarding unless the user opted out and the saved version is not older than the
        /// version this code carries. A saved version that fails to parse becomes
        /// DateTime.MinValue, so onboarding is forced. When shown, the opt-out flag is cleared.
        /// </summary>
        private void SetupOnboarding()
        {
            var showOnboarding = true;

            if (_SettingsService.OnboardingDoNotShow)
            {
                _ = DateTime.TryParse("2026-05-04T00:00:00Z", InvariantCulture, out var onboardingVersion);
                _ = DateTime.TryParse(_SettingsService.OnboardingVersion, InvariantCulture, out var savedOnboardingVersion);

                showOnboarding = onboardingVersion > savedOnboardingVersion;

                if (showOnboarding)
                {
                    _SettingsService.OnboardingDoNotShow = false;

                    _Logger.LogInformation("Forced show onboarding screen because there is a newer version: {savedVersion} -> {currentVersion}", _SettingsService.OnboardingVersion, "2026-05-04T00:00:00Z");
                }
            }

            if (showOnboarding)
            {
                _Logger.LogInformation("Showing onboarding version {version}", "2026-05-04T00:00:00Z");

                // The callback given to the dialog lets it close itself by clearing Onboarding.
                Onboarding = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IOnboardingUiContract>()
                                                         .AddLazyParameter<Action>(() => Onboarding = null)
                                                         .LazyInitialize();
            }
        }

        /// <summary>
        /// Shows the agreement when none has been accepted, or when the settings service reports
        /// that the accepted version is older than the current one.
        /// </summary>
        private void SetupFrameworkAgreement()
        {
            var showFrameworkAgreement = true;

            if (_SettingsService.FrameworkVersionAgreed)
            {
                showFrameworkAgreement = !_SettingsService.IsFrameworkAgreementVersionNewerOrEqual();

                if (showFrameworkAgreement)
                {
                    _Logger.LogInformation("Forced show framework agreement dialog because there is a newer version: {savedVersion} -> {currentVersion}", _SettingsService.FrameworkAgreementVersion, "2024-08-09T00:00:00Z");
                }
            }

            if (showFrameworkAgreement)
            {
                _Logger.LogInformation("Showing framework agreement version {version}", "2024-08-09T00:00:00Z");

                // The dialog clears FrameworkAgreement through this callback. That setter also
                // raises IsFrameworkAgreementVisible.
                FrameworkAgreement = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IFrameworkAgreementUiContract>()
                                                                 .AddLazyParameter<Action>(() => FrameworkAgreement = null)
                                                                 .LazyInitialize();
            }
        }

        private void SetupFirstTimeStartup()
        {
            // The agreement is set up before onboarding. Both can be pending at the same time.
            SetupFrameworkAgreement();
            SetupOnboarding();
        }

        /// <summary>
        /// Favorite collections may change on any thread, so the step is created and inserted on
        /// the main thread.
        /// </summary>
        private void AddFavorite(IFavorite favorite)
        {
            _MainThreadService.CheckAccessAndInvokeAsync(() =>
            {
                _Logger.LogDebug("Adding favorite {favoriteId} {favoriteIndex} from MenuBar", favorite.FavoriteId, favorite.FavoriteIndex);
                
                AddNewItem(favorite);
            });
        }

        /// <summary>
        /// Finds the favorite step by FavoriteId and unsubscribes from it before removing it, so it
        /// can no longer drive SelectedItem. The primary synchronizer is locked around the removal
        /// and then refreshes its copy.
        /// </summary>
        private void RemoveFavorite(IFavorite favorite)
        {
            _Logger.LogDebug("Removing favorite {favoriteId} from MenuBar", favorite.FavoriteId);

            _PrimaryItemsSynchronizer?.LockUpdateOfBoth();

            var favoriteStep = Items.OfType<IFavoriteStepUiContract>()
                                    .FirstOrDefault(step => step.Id == favorite.FavoriteId);

            if (favoriteStep is null) return;

            favoriteStep.PropertyChanged -= OnStepPropertyChanged;

            _Items!.Remove(favoriteStep);

            _PrimaryItemsSynchronizer?.UnlockUpdateOfBothAndUpdateSecondCollection();
        }

        /// <summary>
        /// Rebuilds every favorite step from scratch. The new instances replace the old ones, so
        /// the selected favorite is found again by Id. If that favorite no longer exists, the
        /// selection becomes null.
        /// </summary>
        private void UpdateFavorites()
        {
            var selectedItemId = (SelectedItem as IFavoriteStepUiContract)?.Id;

            _PrimaryItemsSynchronizer?.LockUpdateOfBoth();

            foreach (var step in Items.OfType<IFavoriteStepUiContract>().ToList())
            {
                step.PropertyChanged -= OnStepPropertyChanged;
                _Items!.Remove(step);
            }

            AddAllFavorites();

            if (selectedItemId is not null)
            {
                SelectedItem = Items.OfType<IFavoriteStepUiContract>()
                                    .FirstOrDefault(step => step.Id == selectedItemId);
            }

            _PrimaryItemsSynchronizer?.UnlockUpdateOfBothAndUpdateSecondCollection();
        }

        /// <summary>
        /// Gathers the favorites of every installed application. The list is copied with ToArray
        /// before it is enumerated.
        /// </summary>
        private void AddAllFavorites()
        {
            var favorites = _SoftwareDataService.SoftwareList.ToArray()
                                                .Where(s => s.Type == SoftwareType.Application && s.IsInstalled)
                                                .SelectMany(software => software.Favorites)
                                                .ToArray();

            AddNewItems(favorites);
        }

        /// <summary>
        /// A null favorite becomes an empty array, which AddNewItems ignores.
        /// </summary>
        private void AddNewItem(IFavorite favorite)
        {
            var newFavorites = favorite is not null ? [favorite] : Array.Empty<IFavorite>();

            AddNewItems(newFavorites);
        }

        /// <summary>
        /// Creates one step per favorite in FavoriteIndex order. Each step is initialized under the
        /// root Region, so OnInitialization must have run first. Each step is also subscribed for
        /// selection.
        /// </summary>
        private void AddNewItems(IEnumerable<IFavorite> favorites)
        {
            var favoritesEnumerable = favorites as IList<IFavorite> ?? favorites.ToList();

            if (favoritesEnumerable.Count == 0) return;

            var newItems = favoritesEnumerable.OrderBy(favorite => favorite.FavoriteIndex)
                                              .Select(favorite =>
                                              {
                                                  var favoriteStepUiContract = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IFavoriteStepUiContract>()
                                                                                                           .AddLazyParameter<IFavorite>(favorite)
                                                                                                           .LazyInitialize();

                                                  favoriteStepUiContract.OnInitialization(Region!);

                                                  favoriteStepUiContract.PropertyChanged += OnStepPropertyChanged;

                                                  return favoriteStepUiContract;
                                              }).ToList();

            var lastNewItemsIndex = newItems.Last().Index;

            // The new block goes in front of the first existing step whose Index is greater than
            // the last new step's Index. For example, with existing Indexes 10, 20 and 900 and a
            // last new Index of 500, the block is inserted at position 2, before 900.
            var insertionIndex = _Items!.Select((step, index) => new
                                            {
                                                    Step = step, IndexInItems = index
                                            })
                                        .FirstOrDefault(p => p.Step.Index > lastNewItemsIndex)?.IndexInItems ?? 0;

            // A single insert inside the lock makes the primary synchronizer update its copy once,
            // not once per step.
            _PrimaryItemsSynchronizer?.LockUpdateOfBoth();
            _Items!.InsertRange(insertionIndex, newItems);
            _PrimaryItemsSynchronizer?.UnlockUpdateOfBothAndUpdateSecondCollection();
        }

        /// <summary>
        /// Refresh is allowed only while neither service is refreshing. As a side effect the
        /// tooltip is set to one of three texts: refreshing when our own refresh runs, default when
        /// a refresh is possible, and another-refresh-running when it is not.
        /// </summary>
        private bool CanExecuteRefreshAll()
        {
            var canExecuteRefresh = !_SoftwareDataService.IsRefreshing && !_LicenseService.IsRefreshing;

            RefreshAllToolTip = _IsRefreshingInt
                                ? ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipRefreshing, _SettingsService.CultureInfo)
                                : canExecuteRefresh
                                    ? ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipDefault, _SettingsService.CultureInfo)
                                    : ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipRefreshingAnother, _SettingsService.CultureInfo);

            return canExecuteRefresh;
        }

        private void ExecuteRefreshAll()
        {
            _Logger.LogTrace("Refresh all started");
            _TelemetryLogger.LogInformation(TelemetryEventIds.RefreshAllStartedId, "Refresh all started");

            SetRefresh(true);

            // StartNew with an async lambda returns a nested task, and that task is discarded.
            // Completion is only signalled through SetRefresh(false).
            _ = Task.Factory.StartNew(async () =>
            {
                // The directory configuration is refreshed first. The data and license refreshes
                // start only after it completes.
                await _ApiServerService.GetAzureAdConfigurationAsync(true).ConfigureAwait(false);

                // The software refresh and the license refresh run in parallel. Unwrap makes the
                // first task finish only after every installed application's adapter has run.
                // Without it, WhenAll would complete as soon as the continuation was scheduled.
                await Task.WhenAll([_SoftwareDataService.RefreshAsync(true, true)
                                                         .ContinueWith(_ => Task.WhenAll(_SoftwareDataService.SoftwareList
                                                                                        .Where(s => s.Type == SoftwareType.Application && s.IsInstalled)
                                                                                        .Select(s => s.RunSoftwareAdapterAsync())))
                                                         .Unwrap(),
                                   _LicenseService.RefreshAsync(true)]).ConfigureAwait(false);

                SetRefresh(false);
                _Logger.LogTrace("Refresh all ended");
            });
        }

        /// <summary>
        /// Re-evaluates the refresh command on every change of the refreshing flag. While a refresh
        /// runs, the favorite listeners are dropped. When it ends, the menus are rebuilt and new
        /// listeners are registered on the Favorites of each installed application.
        /// </summary>
        private void OnSoftwareDataServicePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISoftwareDataServiceContract.IsRefreshing))
            {
                _MainThreadService.CheckAccessAndInvokeAsync(_RefreshAllCommand.RaiseCanExecuteChanged);

                if (_SoftwareDataService.IsRefreshing)
                {
                    foreach (var listener in _WeakEventListeners)
                    {
                        listener.CollectionChanged -= OnSoftwareFavoritesCollectionChanged;
                        listener.Unregister();
                    }

                    _WeakEventListeners.Clear();

                    return;
                }

                UpdatePrimarySecondaryItems();

                foreach (var software in _SoftwareDataService.SoftwareList
                                                             .ToArray()
                                                             .Where(s => s.Type == SoftwareType.Application && s.IsInstalled))
                {
                    var weakEnumerableEventListener = _WeakEventListenerService.CreateWeakEnumerableEventListener();
                    weakEnumerableEventListener.Register(software.Favorites);
                    weakEnumerableEventListener.CollectionChanged += OnSoftwareFavoritesCollectionChanged;

                    _WeakEventListeners.Add(weakEnumerableEventListener);
                }
            }
        }

        /// <summary>
        /// A single added or removed favorite is handled on its own. Any other change, including
        /// multi-item adds and removes, rebuilds all favorites. Actions outside the enumeration
        /// throw.
        /// </summary>
        private void OnSoftwareFavoritesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems is { Count: 1 } newItems && newItems[0] is IFavorite newFav:
                    AddFavorite(newFav);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldItems is { Count: 1 } oldItems && oldItems[0] is IFavorite oldFav:
                    RemoveFavorite(oldFav);
                    break;
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    UpdateFavorites();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        private void OnLicenseServicePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ILicenseServiceContract.IsRefreshing))
            {
                _MainThreadService.CheckAccessAndInvokeAsync(_RefreshAllCommand.RaiseCanExecuteChanged);
            }
        }

        /// <summary>
        /// Runs queued on the main thread. ResetMenuItems clears the synchronizers, so
        /// UpdateFavorites edits Items directly, and the PrimaryItems notification makes bindings
        /// create a fresh synchronizer.
        /// </summary>
        private void UpdatePrimarySecondaryItems()
        {
            _MainThreadService.InvokeAsync(() =>
            {
                _Logger.LogDebug("Start update of solutions");
                ResetMenuItems();
                UpdateFavorites();
                OnPropertyChanged(nameof(PrimaryItems));
                _Logger.LogDebug("Finished update of solutions");
            });
        }

        /// <summary>
        /// IsRefreshing becomes true only if a refresh is requested and no service reports
        /// refreshing at that moment. Turning it off always clears it.
        /// </summary>
        private void SetRefresh(bool refresh)
        {
            _IsRefreshingInt = refresh;

            var canExecuteRefreshAll = CanExecuteRefreshAll();

            IsRefreshing = refresh && canExecuteRefreshAll;
        }

        /// <summary>
        /// Same three-way tooltip choice as CanExecuteRefreshAll, which also writes the tooltip
        /// itself.
        /// </summary>
        private void UpdateRefreshToolTip()
        {
            RefreshAllToolTip= _IsRefreshingInt
                                ? ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipRefreshing, _SettingsService.CultureInfo)
                                : CanExecuteRefreshAll()
                                    ? ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipDefault, _SettingsService.CultureInfo)
                                    : ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipRefreshingAnother, _SettingsService.CultureInfo);
        }

        /// <summary>
        /// Only a culture change matters here, because the tooltip text depends on it.
        /// </summary>
        private void OnSettingsServicePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
            {
                UpdateRefreshToolTip();
            }
        }

        [ExcludeFromCodeCoverage]
        public Zenlelio.WELVIREL.Suite.UiContracts.IRegion Region { get; private set; } = null!;

        [ExcludeFromCodeCoverage]
        public string RegionName => "Suite";

        /// <summary>
        /// On first read, builds a synchronizer that copies Items, except Secondary and Final
        /// steps, into a new observable collection. The menu binds to that collection.
        /// </summary>
        public IReadOnlyObservableCollection<IStep> PrimaryItems
        {
            get
            {
                if (_PrimaryItemsSynchronizer == null)
                {
                    var mainThreadServiceExt = _SimpleComponentModelService.GetExportedValue<IMainThreadServiceContract>();
                    var weakEventListenerServiceExt = _SimpleComponentModelService.GetExportedValue<IUIWeakEventListenerServiceExt>();
                    _PrimaryItemsSynchronizer = new CollectionSynchronizationHelper<IStep, IStep>(mainThreadServiceExt, weakEventListenerServiceExt, secondCollectionFilter: step => step.StepGroup is not StepGroup.Secondary and not StepGroup.Final);
                    _PrimaryItemsSynchronizer.SecondCollection = new ThreadSafeObservableCollection<IStep>();
                    _PrimaryItemsSynchronizer.FirstCollection = Items;
                    _PrimaryItemsSynchronizer.LockUpdateOfFirstCollection();
                }

                return _PrimaryItemsSynchronizer.SecondCollection as IReadOnlyObservableCollection<IStep>;
            }
        }

        /// <summary>
        /// Same lazy construction as PrimaryItems, but the copy keeps only Secondary steps.
        /// </summary>
        public IReadOnlyObservableCollection<IStep> SecondaryItems
        {
            get
            {
                if (_SecondaryItemsSynchronizer == null)
                {
                    var mainThreadServiceExt = _SimpleComponentModelService.GetExportedValue<IMainThreadServiceContract>();
                    var weakEventListenerServiceExt = _SimpleComponentModelService.GetExportedValue<IUIWeakEventListenerServiceExt>();
                    _SecondaryItemsSynchronizer = new CollectionSynchronizationHelper<IStep, IStep>(mainThreadServiceExt, weakEventListenerServiceExt, secondCollectionFilter: step => step.StepGroup == StepGroup.Secondary);
                    _SecondaryItemsSynchronizer.SecondCollection = new ThreadSafeObservableCollection<IStep>();
                    _SecondaryItemsSynchronizer.FirstCollection = Items;
                    _SecondaryItemsSynchronizer.LockUpdateOfFirstCollection();
                }

                return _SecondaryItemsSynchronizer.SecondCollection as IReadOnlyObservableCollection<IStep>;
            }
        }

        /// <summary>
        /// The new value is stored before the old step is deselected and the new one selected.
        /// Because of that, OnStepPropertyChanged sees a consistent SelectedItem and does nothing
        /// more.
        /// </summary>
        public IStep? SelectedItem
        {
            get => _SelectedItem;
            set
            {
                if (!ReferenceEquals(_SelectedItem, value))
                {
                    var oldStep = _SelectedItem;
                    _SelectedItem = value;
                    
                    if (oldStep is not null && oldStep.IsSelected)
                    {
                        oldStep.IsSelected = false;
                    }
                    
                    if (_SelectedItem?.IsSelected == false)
                    {
                        _SelectedItem.IsSelected = true;
                    }

                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public bool IsDialogVisible
        {
            get => _IsDialogVisible;
            set => SetProperty(ref _IsDialogVisible, value);
        }

        [ExcludeFromCodeCoverage]
        public Rect ViewBounds
        {
            get => _ViewBounds;
            set
            {
                if (SetProperty(ref _ViewBounds, value))
                {
                    _SettingsService.WindowBounds = value;
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public string? DisplayId
        {
            get => _DisplayId;
            set
            {
                RestoreWindowBoundsAfterDisplayIsRestored(value!);

                if (SetProperty(ref _DisplayId, value))
                {
                    _SettingsService.WindowDisplayId = value;
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public WindowState WindowState
        {
            get => _WindowState;
            set
            {
                if (SetProperty(ref _WindowState, value))
                {
                    _SettingsService.WindowState = value;
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public string Title { get; }

        [ExcludeFromCodeCoverage]
        public bool IsInTray
        {
            get => _IsInTray;
            set => SetProperty(ref _IsInTray, value);
        }

        /// <summary>
        /// Backed only by the settings service. The change is raised even when the value stays the
        /// same.
        /// </summary>
        public bool IsMenuBarExpanded
        {
            get => _SettingsService.IsMenuBarExpanded;
            set
            {
                _SettingsService.IsMenuBarExpanded = value;
                OnPropertyChanged(nameof(IsMenuBarExpanded));
            }
        }

        public IOnboardingUiContract? Onboarding
        {
            get => _Onboarding;
            private set => SetProperty(ref _Onboarding, value);
        }

        public IFrameworkAgreementUiContract? FrameworkAgreement
        {
            get => _FrameworkAgreement;
            private set
            {
                SetProperty(ref _FrameworkAgreement, value);
                OnPropertyChanged(nameof(IsFrameworkAgreementVisible));
            }
        }

        public bool IsRefreshing
        {
            get => _IsRefreshing;
            private set => SetProperty(ref _IsRefreshing, value);
        }

        public ICommand RefreshAllCommand => _RefreshAllCommand;

        /// <summary>
        /// Returns the default localized text until CanExecuteRefreshAll or UpdateRefreshToolTip
        /// has set a value.
        /// </summary>
        public object RefreshAllToolTip
        {
            get => _RefreshAllToolTip ?? ResourcesLocalization.Localize(LocalizationKey.RefreshAllToolTipDefault, _SettingsService.CultureInfo); 
            private set => SetProperty(ref _RefreshAllToolTip, value);
        }

        /// <summary>
        /// Setting true reruns SetupOnboarding, which may still leave Onboarding null when the user
        /// opted out and the saved version is current, so the property stays false. Setting false
        /// clears the field directly and raises Onboarding.
        /// </summary>
        public bool IsOnboardingVisible
        {
            get => Onboarding is not null;
            set
            {
                if (IsOnboardingVisible != value)
                {
                    if (value)
                    {
                        SetupOnboarding();
                    }
                    else
                    {
                        _Onboarding = null;
                        OnPropertyChanged(nameof(Onboarding));
                    }

                    OnPropertyChanged(nameof(IsOnboardingVisible));
                }
            }
        }

        public bool IsFrameworkAgreementVisible => FrameworkAgreement is not null;
    }
}
