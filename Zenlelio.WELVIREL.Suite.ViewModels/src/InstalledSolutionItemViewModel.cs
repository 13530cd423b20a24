/*
 * Presents one installed solution as a list item, exposing its header, tooltip, license texts,
 * version, favorite flag, start button and a context menu. LazyInitialize receives the solution,
 * builds the two menu commands and registers four weak listeners, which were created in the
 * constructor. From then on, changes on the solution, the software data service, the license
 * service and the installation service are turned into OnPropertyChanged calls and command
 * re-evaluation. Most members read _Solution, _Software or those commands, so LazyInitialize has
 * to run before the item is bound. Opening the item puts a newly built content view model into the
 * content selection service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, MEF builds a separate instance for every import, so each
    /// installed solution gets its own item and its own listeners.
    /// </summary>
    [ViewModelExport(typeof(IInstalledSolutionUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class InstalledSolutionItemViewModel : HeaderedViewModel, ILazyInitialization<ValueTuple<ISolution>>, IInstalledSolutionUiContract
    {
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ILogger<InstalledSolutionItemViewModel> _Logger;
        /// <summary>
        /// Stays null until LazyInitialize runs; Menu hands this field to its first child item, so
        /// reading Menu earlier gives that item no command.
        /// </summary>
        private ICommand _SetFavoriteCommand;
        private ICommand _CreateShortcutCommand;
        private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly IContentSelectionService _ContentSelectionService;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly IFileServiceContract _FileService;
        private readonly IUIWeakPropertyEventListener _LicenseServiceEventListener;
        private readonly IUIWeakPropertyEventListener _ActiveInstallationEventListener;
        private readonly IUIWeakPropertyEventListener _SolutionListener;
        /// <summary>
        /// Both are set once in LazyInitialize. _Software is taken from _Solution.Software at that
        /// moment and is what Version, IsUpdating and CanChangeFavorite read.
        /// </summary>
        private ISolution _Solution;
        private ISoftware _Software;

        /// <summary>
        /// Creates a new instance of <see cref="InstalledSolutionItemViewModel"/>.
        /// </summary>
        [ImportingConstructor]
        public InstalledSolutionItemViewModel([Import] ISettingsServiceContract settingsService, [Import] ILoggerFactory loggerFactory, [Import] IUIWeakEventListenerService weakEventListenerService, [Import] ILicenseServiceContract licenseService, [Import] IMainThreadServiceContract mainThreadService, [Import] ISoftwareInstallationServiceContract softwareInstallationService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] IContentSelectionService contentSelectionService, [Import] ISoftwareDataServiceContract softwareDataService, [Import] ISuiteDialogServiceContract suiteDialogService, [Import] IFileServiceContract fileService)
            : base(null, null, null)
        {
            _SettingsService = settingsService;
            _MainThreadService = mainThreadService;
            _SoftwareInstallationService = softwareInstallationService;
            _SimpleComponentModelService = simpleComponentModelService;
            _ContentSelectionService = contentSelectionService;
            _LicenseService = licenseService;
            _SoftwareDataService = softwareDataService;
            _SuiteDialogService = suiteDialogService;
            _FileService = fileService;
            // Each listener gets its handler here, but none observes anything until LazyInitialize
            // calls Register on it.
            _LicenseServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LicenseServiceEventListener.PropertyChanged += OnLicenseServiceIsRefreshingChanged;
            _ActiveInstallationEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _ActiveInstallationEventListener.PropertyChanged += OnActiveInstallationPropertyChanged;
            _SolutionListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _SolutionListener.PropertyChanged += OnSolutionPropertyChanged;
            _SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingChanged;
            // Only OpenSolutionCommand is built in the constructor. The favorite and shortcut
            // commands are built in LazyInitialize because their predicates read the solution and
            // the services.
            OpenSolutionCommand = new DelegateCommand(OnOpenSolution);
            _Logger = loggerFactory.CreateLogger<InstalledSolutionItemViewModel>();
            _Logger.LogTrace("ViewModel is created");
        }

        /// <inheritdoc/>
        public void LazyInitialize(ValueTuple<ISolution> parameters)
        {
            // A second call returns at once, so the first solution passed is kept and no listener
            // is registered twice.
            if (IsInitialized)
            {
                return;
            }

            // Item1 being null throws before any field or listener changes, so the item stays
            // uninitialized and a later call can still succeed.
            _Solution = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), "Item1 is null");
            _Software = _Solution.Software;
            Icon = _Solution.Icon;
            // Builds the start button for the same solution. The second lazy parameter, false, is
            // passed on as it is.
            StartButton = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IStartSolutionButtonUiContract>().AddLazyParameter(_Solution).AddLazyParameter(false).LazyInitialize();
            // The solution is registered with an empty property name, while each service is
            // registered for a single property; OnSolutionPropertyChanged does its own filtering
            // by name.
            _SolutionListener.Register(_Solution, string.Empty);
            _SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
            _LicenseServiceEventListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
            _ActiveInstallationEventListener.Register(_SoftwareInstallationService, nameof(ISoftwareInstallationServiceContract.ActiveInstallation));
            // Both commands are created before IsInitialized is set, so an initialized item always
            // has non-null commands for Menu and for the refresh handler's casts.
            _SetFavoriteCommand = new DelegateCommand(OnChangeFavorite, CanChangeFavorite);
            _CreateShortcutCommand = new DelegateCommand(OnCreateShortcut, CanCreateShortcut);
            IsInitialized = true;
            _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
        }

        /// <inheritdoc/>
        protected override object LocalizeHeader(object header)
        {
            // The header uses the one-line display name and the tooltip uses the full display
            // name, both looked up for the culture in the settings service at the time of the
            // call.
            return _Solution.OneLineDisplayName[_SettingsService.Culture];
        }

        protected override object LocalizeTooltip(object tooltip)
        {
            return _Solution.DisplayName[_SettingsService.Culture];
        }

        private void OnSolutionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps solution property names onto this item's property names. A license variant
            // change touches both license texts, and any other name is ignored.
            switch (e.PropertyName)
            {
                case nameof(ISolution.HighestAvailableLicenseVariant):
                    {
                        OnPropertyChanged(nameof(IInstalledSolutionUiContract.LicenseName));
                        OnPropertyChanged(nameof(IInstalledSolutionUiContract.LicenseDescription));
                        break;
                    }

                case nameof(ISolution.IsProFunctionality):
                    OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsProFunctionality));
                    break;

                case nameof(ISolution.IsTrialOrProFunctionality):
                    OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsTrialOrProFunctionality));
                    break;
            }
        }

        private void OnSoftwareDataServiceIsRefreshingChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(ISoftwareDataServiceContract.IsRefreshing), StringComparison.InvariantCulture))
            {
                // The solution data is re-read once, when IsRefreshing turns false; the refreshing
                // flag and the command states follow every change.
                if (!_SoftwareDataService.IsRefreshing)
                {
                    UpdateUI();
                }

                // Raised on every IsRefreshing change, both when a refresh starts and when it
                // ends.
                OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsRefreshingData));

                //runs in another lower priority task to ensure that _SoftwareList has changings applied 
                _MainThreadService.CheckAccessAndInvokeAsync(() =>
                {
                    ((DelegateCommand)_SetFavoriteCommand).RaiseCanExecuteChanged();
                    ((DelegateCommand)_CreateShortcutCommand).RaiseCanExecuteChanged();
                }, MainThreadPriority.Background);
            }
        }

        private void OnLicenseServiceIsRefreshingChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsRefreshingLicense is raised on every change. The license name and the timestamp
            // description are raised again only once the refresh has ended.
            if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture))
            {
                OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsRefreshingLicense));
                if (!IsRefreshingLicense)
                {
                    OnPropertyChanged(nameof(IInstalledSolutionUiContract.LicenseDescription));
                    OnPropertyChanged(nameof(IInstalledSolutionUiContract.LicenseName));
                }
            }
        }

        private IContentSolutionUiContract CreateSolutionItem()
        {
            // Each call builds and lazily initializes a new content view model for the solution.
            // Nothing is cached between calls.
            return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IContentSolutionUiContract>().AddLazyParameter(_Solution).AddLazyParameter(false).LazyInitialize();
        }

        private void OnOpenSolution()
        {
            // Every open replaces the selected content with a new instance, even if this solution
            // is already shown.
            _ContentSelectionService.SelectedContent = CreateSolutionItem();
        }

        /// <summary>
        /// Raised after a data refresh ends. IsRefreshingData is left out because the caller raises
        /// it on its own.
        /// </summary>
        private void UpdateUI()
        {
            OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsFavorite));
            OnPropertyChanged(nameof(IInstalledSolutionUiContract.LicenseName));
            OnPropertyChanged(nameof(IInstalledSolutionUiContract.LicenseDescription));
            OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsTrialOrProFunctionality));
            OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsProFunctionality));
        }

        private void OnActiveInstallationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISoftwareInstallationServiceContract.ActiveInstallation))
            {
                // Both values depend on ActiveInstallation, so they are raised together on the
                // main thread at background priority.
                _MainThreadService.CheckAccessAndInvoke(() =>
                {
                    OnPropertyChanged(nameof(IInstalledSolutionUiContract.IsUpdating));
                    OnPropertyChanged(nameof(IInstalledSolutionUiContract.Version));
                }, MainThreadPriority.Background);
            }
        }

        private bool CanChangeFavorite()
        {
            // The favorite toggle is disabled while data refreshes. For example, an installed
            // software with IsRefreshing true gives false, and once the refresh ends the command
            // is re-evaluated by the background invoke in the data handler.
            return _Software.IsInstalled && !IsRefreshingData;
        }

        private void OnChangeFavorite()
        {
            // Goes through the IsFavorite setter, so the solution is changed and the menu header
            // flips along with it.
            IsFavorite = !IsFavorite;
        }

        private bool CanCreateShortcut()
        {
            // A shortcut is offered only when no installation is running and the executable exists
            // on disk. Its CanExecuteChanged is raised when a data refresh starts or ends.
            return !_SoftwareDataService.IsRefreshing && _SoftwareInstallationService.ActiveInstallation == null && _FileService.Exists(_Solution.PathToExecutable);
        }

        private void OnCreateShortcut()
        {
            // All values come from the solution at click time. The display name uses the current
            // settings culture.
            var productId = _Solution.Id;
            var productRawName = _Solution.OneLineDisplayName[_SettingsService.Culture];
            var productMajorVersion = _Solution.Software.MajorVersion;
            var productVersion = _Solution.Software.DisplayMajorVersion;
            _Logger.LogTrace("Shortcut creation started for '{productName} {productVersion}'", productRawName, productVersion);
            // ShowModal blocks this handler until the shortcut dialog closes.
            _SuiteDialogService.CreateShortcutDialog(productId, productRawName, productMajorVersion, productVersion, _Solution.PathToExecutable).ShowModal();
        }

        /// <inheritdoc/>
        public bool IsRefreshingData => _SoftwareDataService.IsRefreshing;

        /// <inheritdoc/>
        public bool IsRefreshingLicense => _LicenseService.IsRefreshing;

        /// <inheritdoc/>
        public string LicenseName => _Solution.HighestAvailableLicenseVariant?.DisplayName[_SettingsService.Culture];

        /// <inheritdoc/>
        public string LicenseDescription => ResourcesLocalization.Localize(LocalizationKey.LICENSE_INFORMATION_TIMESTAMP_FORMAT, _SettingsService.CultureInfo, _LicenseService.TimeOfLastRefresh ?? DateTime.Now);

        /// <inheritdoc/>
        public string Version => _Software.Version.ToString();

        /// <inheritdoc/>
        public bool IsUpdating => _SoftwareInstallationService.ActiveInstallation != null && _SoftwareInstallationService.ActiveInstallation.SoftwareName == _Software.Name && _SoftwareInstallationService.ActiveInstallation.InstalledMajorVersion == _Software.MajorVersion && _SoftwareInstallationService.ActiveInstallation.State is not InstallationState.Finished and not InstallationState.InstallationFailed and not InstallationState.Canceled;

        /// <inheritdoc/>
        public IStartButtonUiContract StartButton { get; private set; }

        /// <inheritdoc/>
        public bool IsProFunctionality => _Solution.IsProFunctionality;

        /// <inheritdoc/>
        public bool IsTrialOrProFunctionality => _Solution.IsTrialOrProFunctionality;

        /// <summary>
        /// Created in the constructor with no predicate, so it exists even before LazyInitialize.
        /// </summary>
        public ICommand OpenSolutionCommand { get; }
        public string Id => _Solution.Id;
        /// <summary>
        /// There is no backing field; both get and set go straight to _Solution.
        /// </summary>
        public bool IsFavorite
        {
            get
            {
                return _Solution.IsFavorite;
            }
            set
            {
                // Assigning the current value does nothing. For example, setting true while the
                // solution is already a favorite skips ChangeFavorite and both notifications.
                if (_Solution.IsFavorite != value)
                {
                    _Solution.ChangeFavorite(value);
                    OnPropertyChanged(nameof(InstalledSolutionItemViewModel.IsFavorite));
                    // Menu is raised as well because the first item's header key depends on
                    // IsFavorite, and each read of Menu builds new objects with the updated
                    // header.
                    OnPropertyChanged(nameof(InstalledSolutionItemViewModel.Menu));
                }
            }
        }

        /// <inheritdoc />
        public IEnumerable<IUIMenuGenericItem> Menu
        {
            // Each read builds a new tree: one root item with an icon and two children, one for
            // the favorite toggle and one for shortcut creation.
            get
            {
                var menu = new UIMenuItemViewModel();
                menu.Icon = SuiteIcons.SP2InstalledFillIcon;
                menu.ItemsSource =
                [
                    new LocalizableMenuItemViewModel(_SettingsService)
                    {
                        // IsFavorite true selects SET_FAVORITE_ON and false selects
                        // SET_FAVORITE_OFF.
                        LocalizableHeader = new ResourcesLocalizationData(IsFavorite ? LocalizationKey.SET_FAVORITE_ON : LocalizationKey.SET_FAVORITE_OFF),
                        Command = _SetFavoriteCommand
                    },
                    new LocalizableMenuItemViewModel(_SettingsService)
                    {
                        LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.CREATE_SHORTCUT_OF_SOFTWARE_ITEM),
                        Command = _CreateShortcutCommand
                    }
                ];
                // The collection always holds exactly one element, the root item built above.
                return [menu];
            }
        }
    }
}
