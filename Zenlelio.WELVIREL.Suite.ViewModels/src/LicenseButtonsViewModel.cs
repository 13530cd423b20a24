/*
 * Drives the Free, Trial and Pro license buttons for a single solution: whether each is visible,
 * its caption, its tooltip and whether its command can run. LazyInitialize supplies the solution
 * and registers weak listeners on the data, license and login services and on the solution. Their
 * handlers call UpdateProperties, which raises property-change and CanExecuteChanged notifications
 * on the main thread. Button state is recomputed on every read from the solution's license
 * variants, its highest available variant, the logged-in user and a store URL built from the
 * settings' config. Free and Trial open a get-license dialog and activate the returned key, while
 * Pro opens the software store region at a purchase URL.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ILicenseButtonsUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class LicenseButtonsViewModel : ValidationViewModel, ILazyInitialization<ValueTuple<ISolution>>, ILicenseButtonsUiContract
    {
        #region Members

        /// <summary>
        /// Assigned only in LazyInitialize and null until then, so every helper and button property
        /// that reads it throws if it is evaluated before initialization.
        /// </summary>
        private ISolution _Solution;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ILoginServiceContract _LoginService;
        private readonly IRegionNavigationServiceContract _RegionNavigationService;
        private readonly ISoftwareStoreSiteServiceContract _SoftwareStoreSiteService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly IAutomaticLicenseActivationServiceContract _AutomaticLicenseActivationService;
        /// <summary>
        /// Handlers are attached to these listeners in the constructor, but their sources are only
        /// registered in LazyInitialize.
        /// </summary>
        private readonly IUIWeakPropertyEventListener _LicenseServiceEventListener;
        private readonly IUIWeakPropertyEventListener _SolutionListener;
        private readonly IUIWeakPropertyEventListener _DataServiceEventListener;
        private readonly IUIWeakPropertyEventListener _LoginServiceEventListener;
        /// <summary>
        /// The CanExecute delegates rebuild the store URL from the config and the user's country on
        /// each evaluation, so a new user or config is picked up whenever RaiseCanExecuteChanged
        /// fires.
        /// </summary>
        private readonly DelegateCommand _FreeButtonCommand;
        private readonly DelegateCommand _TrialButtonCommand;
        private readonly DelegateCommand _ProButtonCommand;
        private readonly Logger<AvailableSolutionItemViewModel> _Logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the services, creates the listeners and builds the commands. None of the
        /// CanExecute lambdas are evaluated here, which matters because _Solution is still null.
        /// </summary>
        [ImportingConstructor]
        public LicenseButtonsViewModel([Import] ISettingsServiceContract settingsService, [Import] ISuiteDialogServiceContract suiteDialogService,
            [Import] ILoginServiceContract loginService, [Import] IAutomaticLicenseActivationServiceContract automaticLicenseActivationService, [Import] IRegionNavigationServiceContract regionNavigationService,
            [Import] ISoftwareStoreSiteServiceContract softwareStoreSiteService, [Import] ILicenseServiceContract licenseService, [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] IMainThreadServiceContract mainThreadService, [Import] ISoftwareDataServiceContract softwareDataService, [Import] ILoggerFactory loggerFactory)
        {
            _SettingsService = settingsService;
            _SuiteDialogService = suiteDialogService;
            _LoginService = loginService;
            _AutomaticLicenseActivationService = automaticLicenseActivationService;
            _RegionNavigationService = regionNavigationService;
            _SoftwareStoreSiteService = softwareStoreSiteService;
            _LicenseService = licenseService;
            _MainThreadService = mainThreadService;
            _SoftwareDataService = softwareDataService;

            _LicenseServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LicenseServiceEventListener.PropertyChanged += OnLicenseServiceIsRefreshingChanged;

            _SolutionListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _SolutionListener.PropertyChanged += OnSolutionPropertyChanged;

            _DataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _DataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingChanged;

            _LoginServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LoginServiceEventListener.PropertyChanged += OnLoginServicePropertyChanged;

            // The trailing arguments are license types that block a button when they are the
            // solution's highest available type. Free is blocked by Pro or Trial, Trial only by
            // Pro, and Pro by nothing. Each button also checks a different store URL: free
            // licenses, licenses, or purchase.
            _FreeButtonCommand = new DelegateCommand(OnFreeButtonAction, () => CanExecuteLicenseButtonOfLicenseSolutionType(SolutionLicenseType.Free, _SettingsService.AzureAdConfig?.GetStoreFreeLicensesBaseUrl(_LoginService.User?.Country), SolutionLicenseType.Pro, SolutionLicenseType.Trial));
            _TrialButtonCommand = new DelegateCommand(OnTrialButtonAction, () => CanExecuteLicenseButtonOfLicenseSolutionType(SolutionLicenseType.Trial, _SettingsService.AzureAdConfig?.GetStoreLicensesBaseUrl(_LoginService.User?.Country), SolutionLicenseType.Pro));
            _ProButtonCommand = new DelegateCommand(OnProButtonAction, () => CanExecuteLicenseButtonOfLicenseSolutionType(SolutionLicenseType.Pro, _SettingsService.AzureAdConfig?.GetStorePurchaseLicensesBaseUrl(_LoginService.User?.Country)));

            _Logger = new Logger<AvailableSolutionItemViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion

        #region ILazyInitialization<ValueTuple<ISolution>>

        /// <summary>
        /// Runs once. Later calls return at the guard, so the first solution passed stays bound for
        /// the lifetime of this view model.
        /// </summary>
        public void LazyInitialize(ValueTuple<ISolution> parameters)
        {
            if (IsInitialized)
                return;

            _Solution = parameters.Item1;

            _DataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
            _LicenseServiceEventListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
            _LoginServiceEventListener.Register(_LoginService, nameof(ILoginServiceContract.User));
            // An empty property name is registered for the solution, and OnSolutionPropertyChanged
            // then selects the names it reacts to.
            _SolutionListener.Register(_Solution, string.Empty);

            // Set only after all four registrations are done, so a second call cannot register the
            // listeners twice.
            IsInitialized = true;
            _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
        }

        #endregion

        #region Helper

        /// <summary>
        /// A button is shown only if a variant of that type exists and has a non-blank
        /// StoreProductId. For example, a Free variant whose store id is "" or "  " leaves the Free
        /// button hidden.
        /// </summary>
        private bool GetLicenseButtonIsVisibleForSolutionLicenseType(SolutionLicenseType solutionLicenseType)
        {
            ISolutionLicenseVariant selectedLicenseVariant = _Solution.LicenseVariants.FirstOrDefault(variant => variant.SolutionLicenseType == solutionLicenseType);

            return selectedLicenseVariant is not null && string.IsNullOrWhiteSpace(selectedLicenseVariant.StoreProductId) is false;
        }

        /// <summary>
        /// Builds the caption from the variant's DisplayName, looked up by the settings culture. If
        /// no variant of that type exists, it returns an empty string.
        /// </summary>
        private string GetLicenseButtonDisplayTextForSolutionLicenseType(SolutionLicenseType solutionLicenseType)
        {
            ISolutionLicenseVariant selectedLicenseVariant = _Solution.LicenseVariants.FirstOrDefault(variant => variant.SolutionLicenseType == solutionLicenseType);

            // A Trial button also carries the name of a Free variant whose store id is null or
            // empty, that is, a Free variant whose own button is hidden. With names "Free" and
            // "Trial" the caption becomes "Free/Trial".
            if (selectedLicenseVariant is not null && selectedLicenseVariant.SolutionLicenseType == SolutionLicenseType.Trial)
            {
                ISolutionLicenseVariant freeLicense = _Solution.LicenseVariants.FirstOrDefault(variant => variant.SolutionLicenseType == SolutionLicenseType.Free && string.IsNullOrEmpty(variant.StoreProductId));

                if (freeLicense is not null)
                    return $"{freeLicense.DisplayName[_SettingsService.Culture]}/{selectedLicenseVariant.DisplayName[_SettingsService.Culture]}";
            }

            return selectedLicenseVariant is not null ? selectedLicenseVariant.DisplayName[_SettingsService.Culture] : string.Empty;
        }

        /// <summary>
        /// Returns the first matching reason, in the order of the checks below, or null when none
        /// applies. The checks largely follow the conditions in
        /// CanExecuteLicenseButtonOfLicenseSolutionType. Example: for the Free button, if the
        /// highest available variant is Trial, the first check matches and the License_Pro text is
        /// returned, even if no Free variant exists.
        /// </summary>
        private string GetLicenseButtonTooltipForSolutionLicenseType(SolutionLicenseType solutionLicenseType, string storeUrl, params SolutionLicenseType[] higherLicenses)
        {
            ISolutionLicenseVariant highestLicense = _Solution.HighestAvailableLicenseVariant;
            ISolutionLicenseVariant selectedLicenseVariant = _Solution.LicenseVariants.FirstOrDefault(variant => variant.SolutionLicenseType == solutionLicenseType);

            if (highestLicense is not null && higherLicenses.Any(licenseType => licenseType == highestLicense.SolutionLicenseType))
                return ResourcesLocalization.Localize(LocalizationKey.License_Pro, _SettingsService.CultureInfo);

            if (selectedLicenseVariant is null)
                return null;

            // These states, a missing user and a blank store URL are the same conditions that make
            // CanExecuteLicenseButtonOfLicenseSolutionType return false.
            if (selectedLicenseVariant.SolutionLicenseState == SolutionLicenseState.NoLicense)
                return $"{ResourcesLocalization.Localize(LocalizationKey.License_Pro, _SettingsService.CultureInfo)}";

            else if (selectedLicenseVariant.SolutionLicenseState == SolutionLicenseState.Locked)
                return $"{ResourcesLocalization.Localize(LocalizationKey.License_Trial, _SettingsService.CultureInfo)}";

            else if (_LoginService.User == null)
                return $"{ResourcesLocalization.Localize(LocalizationKey.LogInToGetAutomaticLicenseRenewal, _SettingsService.CultureInfo)}";

            else if (string.IsNullOrWhiteSpace(storeUrl))
                return solutionLicenseType == SolutionLicenseType.Pro ? $"{ResourcesLocalization.Localize(LocalizationKey.CouldNotLoadDataFromMatrixforProGivenLicenseType, _SettingsService.CultureInfo)}" : $"{ResourcesLocalization.Localize(LocalizationKey.CouldNotLoadDataFromStoreforGivenLicenseType, _SettingsService.CultureInfo)}";

            return null;
        }

        /// <summary>
        /// Returns false when the solution has no variant of the requested type, or when its
        /// highest available type is one of licensesToIgnore. Otherwise it needs all four
        /// conditions below. For example, with a logged-in user, a non-blank URL and a state other
        /// than NoLicense or Locked, it returns true, and logging out turns it false.
        /// </summary>
        private bool CanExecuteLicenseButtonOfLicenseSolutionType(SolutionLicenseType solutionLicenseType, string storeUrl, params SolutionLicenseType[] licensesToIgnore)
        {
            ISolutionLicenseVariant selectedLicenseVariant = _Solution.LicenseVariants.OrderByDescending(variant => variant.SolutionLicenseType).FirstOrDefault(variant => variant.SolutionLicenseType == solutionLicenseType);
            ISolutionLicenseVariant highestLicense = _Solution.HighestAvailableLicenseVariant;

            if (selectedLicenseVariant is null || (highestLicense is not null && licensesToIgnore.Any(licenseType => licenseType == highestLicense.SolutionLicenseType)))
                return false;

            bool isUserLoggedIn = _LoginService.User is not null;

            return selectedLicenseVariant.SolutionLicenseState != SolutionLicenseState.NoLicense &&
                   selectedLicenseVariant.SolutionLicenseState != SolutionLicenseState.Locked &&
                   isUserLoggedIn &&
                   string.IsNullOrWhiteSpace(storeUrl) is false;
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Reacts only when a refresh has finished (IsRefreshing false) and then does a full
        /// update, because refreshed data can change variants, captions and visibility.
        /// </summary>
        private void OnSoftwareDataServiceIsRefreshingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(ISoftwareDataServiceContract.IsRefreshing), StringComparison.InvariantCulture) && _SoftwareDataService.IsRefreshing is false)
                UpdateProperties();
        }

        /// <summary>
        /// A user change affects the login check and, through the user's country, the store URLs.
        /// Captions and visibility do not read the user, so only tooltips and commands are
        /// refreshed.
        /// </summary>
        private void OnLoginServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(ILoginServiceContract.User), StringComparison.InvariantCulture))
                UpdateProperties(true);
        }

        /// <summary>
        /// New variants can change every button property. A new highest variant only feeds the
        /// tooltip and CanExecute checks, so the lighter update is enough for it. All other
        /// property names are ignored.
        /// </summary>
        private void OnSolutionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ISolution.LicenseVariants):
                    UpdateProperties();
                    break;

                case nameof(ISolution.HighestAvailableLicenseVariant):
                    UpdateProperties(true);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only IsRefreshingLicense depends on this, and it is raised directly rather than through
        /// the main-thread service that UpdateProperties uses.
        /// </summary>
        private void OnLicenseServiceIsRefreshingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture))
                OnPropertyChanged(nameof(IsRefreshingLicense));
        }
        #endregion

        #region ILicenseButtonsUiContract

        /// <summary>
        /// Read live from the license service on each binding evaluation. No value is cached here.
        /// </summary>
        public bool IsRefreshingLicense => _LicenseService.IsRefreshing;

        #region Free License

        public bool IsFreeButtonVisible => GetLicenseButtonIsVisibleForSolutionLicenseType(SolutionLicenseType.Free);

        public string FreeButtonDisplayName => GetLicenseButtonDisplayTextForSolutionLicenseType(SolutionLicenseType.Free);

        /// <summary>
        /// Passes Pro and Trial as higher licenses, the same set the Free command ignores, so the
        /// tooltip explains why the command is disabled.
        /// </summary>
        public string FreeButtonTooltip => GetLicenseButtonTooltipForSolutionLicenseType(SolutionLicenseType.Free, _SettingsService.AzureAdConfig?.GetStoreFreeLicensesBaseUrl(_LoginService.User?.Country),
                                                                                                                        SolutionLicenseType.Pro, SolutionLicenseType.Trial);

        public ICommand FreeButtonCommand => _FreeButtonCommand;

        #endregion

        #region Trial License

        public string TrialButtonDisplayName => GetLicenseButtonDisplayTextForSolutionLicenseType(SolutionLicenseType.Trial);

        /// <summary>
        /// Passes Pro and Trial as higher licenses, whereas the Trial command ignores only Pro.
        /// When the highest variant is Trial, this tooltip therefore already shows the License_Pro
        /// text.
        /// </summary>
        public string TrialButtonTooltip => GetLicenseButtonTooltipForSolutionLicenseType(SolutionLicenseType.Trial, _SettingsService.AzureAdConfig?.GetStoreLicensesBaseUrl(_LoginService.User?.Country),
                                                                                                                        SolutionLicenseType.Pro, SolutionLicenseType.Trial);

        public ICommand TrialButtonCommand => _TrialButtonCommand;

        public bool IsTrialButtonVisible => GetLicenseButtonIsVisibleForSolutionLicenseType(SolutionLicenseType.Trial);

        #endregion

        #region Pro License

        public string ProButtonDisplayName => GetLicenseButtonDisplayTextForSolutionLicenseType(SolutionLicenseType.Pro);

        public string ProButtonTooltip => GetLicenseButtonTooltipForSolutionLicenseType(SolutionLicenseType.Pro, _SettingsService.AzureAdConfig?.GetStorePurchaseLicensesBaseUrl(_LoginService.User?.Country));

        public ICommand ProButtonCommand => _ProButtonCommand;

        public bool IsProButtonVisible => GetLicenseButtonIsVisibleForSolutionLicenseType(SolutionLicenseType.Pro);

        #endregion

        #endregion

        #region Action/Update Methods

        /// <summary>
        /// Runs the notifications through CheckAccessAndInvoke at Normal priority. Tooltips and
        /// CanExecute are always refreshed. Captions and visibility are refreshed only when
        /// onlyTooltipsAndCommands is false.
        /// </summary>
        private void UpdateProperties(bool onlyTooltipsAndCommands = false)
        {
            _MainThreadService.CheckAccessAndInvoke(() =>
            {
                OnPropertyChanged(nameof(FreeButtonTooltip));
                OnPropertyChanged(nameof(TrialButtonTooltip));
                OnPropertyChanged(nameof(ProButtonTooltip));

                _FreeButtonCommand.RaiseCanExecuteChanged();
                _TrialButtonCommand.RaiseCanExecuteChanged();
                _ProButtonCommand.RaiseCanExecuteChanged();

                if (onlyTooltipsAndCommands is false)
                {
                    OnPropertyChanged(nameof(FreeButtonDisplayName));

                    OnPropertyChanged(nameof(TrialButtonDisplayName));

                    OnPropertyChanged(nameof(ProButtonDisplayName));

                    OnPropertyChanged(nameof(IsFreeButtonVisible));

                    OnPropertyChanged(nameof(IsTrialButtonVisible));

                    OnPropertyChanged(nameof(IsProButtonVisible));
                }
            }, Zenlelio.WELVIREL.Suite.Common.MainThreadPriority.Normal);
        }

        /// <summary>
        /// Async void because DelegateCommand takes a plain action. ConfigureAwait(false) is
        /// harmless here because nothing runs after the await.
        /// </summary>
        private async void OnFreeButtonAction()
        {
            await GetAndActivateFreeOrTrialLicense(SolutionLicenseType.Free).ConfigureAwait(false);
        }

        private async void OnTrialButtonAction()
        {
            await GetAndActivateFreeOrTrialLicense(SolutionLicenseType.Trial).ConfigureAwait(false);
        }

        private async void OnProButtonAction()
        {
            await GoToStore().ConfigureAwait(false);
        }

        /// <summary>
        /// Used only for Free and Trial. Every type other than Free gets the general licenses store
        /// URL. The key that the dialog returns is handed to automatic activation.
        /// </summary>
        private async Task GetAndActivateFreeOrTrialLicense(SolutionLicenseType solutionLicenseType)
        {
            IGetLicenseDialog dialog = _SuiteDialogService.CreateGetLicenseDialog();
            // If AzureAdConfig is null, storeUrl is null and is still passed to the dialog. Only a
            // missing product id stops the flow.
            string storeUrl = solutionLicenseType == SolutionLicenseType.Free ? _SettingsService.AzureAdConfig?.GetStoreFreeLicensesBaseUrl(_LoginService.User?.Country) : _SettingsService.AzureAdConfig?.GetStoreLicensesBaseUrl(_LoginService.User?.Country);
            string storeProductId = _Solution.GetStoreId(solutionLicenseType);

            // Returns before the dialog is shown, so a solution without a store id of this type
            // produces no window and no log entry.
            if(storeProductId is null)
                return;

            dialog.UpdateStoreUrl(storeUrl, storeProductId);
            string result = dialog.ShowModal();

            // A dialog closed without a result, or with a blank key, is only logged. Activation is
            // attempted only for a non-blank key.
            if(dialog.IsResultSet is false || string.IsNullOrWhiteSpace(result))
            {
                _Logger.LogInformation("Get trial license window was closed without a proper activation key result. Dialog result: {isResultSet}, Activation key present: {hasActivationKey}", dialog.IsResultSet, string.IsNullOrWhiteSpace(result) is false);
                return;
            }

            await _AutomaticLicenseActivationService.ActivateAsync(result, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the software store region and, if a purchase URL can be built, navigates the store
        /// site to it. Any exception from either step is logged and not rethrown.
        /// </summary>
        private async Task GoToStore()
        {
            string storeProductId = _Solution.GetStoreId(SolutionLicenseType.Pro);

            // Unlike the free and trial path, an empty id also stops the flow here, not just null.
            if (string.IsNullOrEmpty(storeProductId))
                return;

            // The product id is substituted into the "{storeProductID}" placeholder of the
            // template, for example ".../{storeProductID}" with id "A1" becomes ".../A1". With no
            // config or no URL template, url is null.
            string url = _SettingsService.AzureAdConfig?.GetStorePurchaseLicensesBaseUrl(_LoginService.User?.Country)?.Replace("{storeProductID}", storeProductId, StringComparison.InvariantCulture);

            try
            {
                // The store region is activated even when url is null or empty. In that case only
                // the navigation is skipped.
                await _RegionNavigationService.ActivateAsync("\\SoftwareStore").ConfigureAwait(false);

                if (string.IsNullOrEmpty(url) is false)
                    _SoftwareStoreSiteService.NavigateTo(url);
            }
            catch(Exception ex)
            {
                _Logger.LogError(ex, "Failed to navigate to tech guide somehow. Url was {parameter}", url);
            }
        }

        #endregion
    }
}
