/*
 * Presents one solution configuration as an item in the open-project dialog. The item is created
 * through composition and then bound once to a configuration and its parent dialog through
 * LazyInitialize. Initialization starts an asynchronous load of app and license-section child view
 * models, which fill Apps and LicenseSections. Weak listeners reload these children when the
 * license service's IsRefreshing reads false again, and they forward the configuration's HasApps
 * and HasMissingApps changes. Selecting the item pushes its Id to the parent dialog.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    [ViewModelExport(typeof(IDialogConfigurationItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class DialogConfigurationItemViewModel : HeaderedViewModel, IDialogConfigurationItemUiContract,
        ILazyInitialization<(ISolutionConfiguration Configuration, IOpenProjectFileDialogUiContract Parent)>
    {
        /// <summary>
        /// Services are passed on to the child view models this item creates.
        /// </summary>
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IUIWeakEventListenerService _WeakEventListenerService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly IApplicationLauncherServiceContract _ApplicationLauncherService;
        private IReadOnlyCollection<IContentConfigurationAppUiContract> _Apps = [];
        private IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> _LicenseSections = [];
        private bool _IsSelected;
        private IOpenProjectFileDialogUiContract _Parent;
        private readonly IUIWeakPropertyEventListener _LicenseServiceListener;
        private readonly IUIWeakPropertyEventListener _ConfigurationListener;

        [ImportingConstructor]
        public DialogConfigurationItemViewModel([Import] ISettingsServiceContract settingsService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ILicenseServiceContract licenseService,
            [Import] IApplicationLauncherServiceContract applicationLauncherService,
            [Import] ILoggerFactory loggerFactory)
        {
            _SettingsService = settingsService;
            _WeakEventListenerService = weakEventListenerService;
            _LicenseService = licenseService;
            _ApplicationLauncherService = applicationLauncherService;
            // Listeners are created and hooked up here but only start receiving events once
            // LazyInitialize registers their sources.
            _LicenseServiceListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
            _LicenseServiceListener.PropertyChanged += OnIsRefreshingPropertyChanged;
            _ConfigurationListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
            _ConfigurationListener.PropertyChanged += OnConfigurationPropertyChanged;
        }

        public void LazyInitialize((ISolutionConfiguration Configuration, IOpenProjectFileDialogUiContract Parent) parameters)
        {
            // Later calls are ignored, so the configuration and parent stay the ones from the
            // first call.
            if (IsInitialized)
            {
                return;
            }

            Configuration = parameters.Configuration;
            _Parent = parameters.Parent;
            Header = Configuration.DisplayName;
            _LicenseServiceListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
            // The listener is registered with an empty property name, and
            // OnConfigurationPropertyChanged picks out the names it cares about itself.
            _ConfigurationListener.Register(Configuration, string.Empty);
            IsInitialized = true;

            // The load is started but not awaited, so Apps and LicenseSections may still be empty
            // when this method returns.
            LoadConfigurationDetailsAsync();
        }

        public async Task StartProject(string projectFile)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(projectFile);
            await _ApplicationLauncherService.StartConfigurationAsync(Configuration, projectFile).ConfigureAwait(false);
        }

        private void OnIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events raised while a refresh is still running are skipped, so children are rebuilt
            // only once IsRefreshing reads false.
            if (_LicenseService.IsRefreshing)
            {
                return;
            }
            LoadConfigurationDetailsAsync().ConfigureAwait(false);
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasApps and HasMissingApps are read straight from Configuration and have no backing
            // field, so their change notices must be raised again here.
            if (e.PropertyName == nameof(Configuration.HasApps))
            {
                OnPropertyChanged(nameof(HasApps));
            }
            else if (e.PropertyName == nameof(Configuration.HasMissingApps))
            {
                OnPropertyChanged(nameof(HasMissingApps));
            }
        }

        private async Task LoadConfigurationDetailsAsync()
        {
            // Apps are fetched first, and license sections are built only after that await
            // completes.
            var apps = await CreateAppViewModelsAsync().ConfigureAwait(false);

            Apps = apps;
            LicenseSections = CreateLicenseSectionViewModels();
        }

        private async Task<IReadOnlyCollection<IContentConfigurationAppUiContract>> CreateAppViewModelsAsync()
        {
            var apps = await Configuration.GetAppsAsync().ConfigureAwait(false);

            // A null result from GetAppsAsync gives a null collection rather than an empty one.
            return apps?.Select(sa => new ContentConfigurationAppViewModel(sa, _SettingsService, _WeakEventListenerService)).ToList();
        }

        private List<IContentConfigurationLicenseSectionUiContract> CreateLicenseSectionViewModels()
        {
            // Configuration licenses are matched by name, ignoring case, to the first license of
            // the same name in the software. Unmatched names are dropped, and the matches are
            // grouped by section. For example, configuration licenses "a" and "B" matching
            // software licenses A and B, both in section S, give one group S with two licenses and
            // so one section view model.
            List<IContentConfigurationLicenseSectionUiContract> sections = [];

            foreach (var softwareLicenses in Configuration.Licenses.Select(configurationLicense => Configuration.Software.AllLicenses.FirstOrDefault(lic => lic.Name.Equals(configurationLicense.Name, StringComparison.InvariantCultureIgnoreCase))).Where(softwareLicense => softwareLicense is not null).ToList().GroupBy(lic => lic.Section))
            {
                var licenseSection = Configuration.Software.LicenseSections.FirstOrDefault(licenseSection => licenseSection.Name.Equals(softwareLicenses.Key.Name, StringComparison.InvariantCultureIgnoreCase));
                // A group is skipped when the software lists no section with the group key's name.
                if (licenseSection is not null)
                {
                    sections.Add(new ContentConfigurationLicenseSectionViewModel(licenseSection,
                        softwareLicenses.ToList(), Configuration.Software, _SettingsService));
                }
            }

            return sections;
        }

        private ISolutionConfiguration Configuration { get; set; }

        public string ConfigurationName => Configuration.DisplayName;

        public string ProductName => Configuration.GetSolution().Name;

        public IReadOnlyCollection<IContentConfigurationAppUiContract> Apps
        {
            get => _Apps;
            private set => SetProperty(ref _Apps, value);
        }

        public IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> LicenseSections
        {
            get => _LicenseSections;
            private set => SetProperty(ref _LicenseSections, value);
        }

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                // Only selecting writes to the parent, so deselecting leaves the parent's
                // SelectedItemId unchanged.
                if (value)
                {
                    _Parent.SelectedItemId = Id;
                }

                SetProperty(ref _IsSelected, value);
            }
        }

        public bool HasApps => Configuration.HasApps;

        public bool HasLicenses => Configuration.Licenses.Any();

        public bool HasMissingApps => Configuration.HasMissingApps;

        public string Id => Configuration.Id;
    }
}
