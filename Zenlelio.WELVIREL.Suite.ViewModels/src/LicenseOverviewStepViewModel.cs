/*
 * Presents the license overview step. The outer view model turns the license service's product
 * list into one detail view model per product and tracks which product's details are open. It also
 * exposes refresh, activation, import and license-keys commands, whose enabled state follows the
 * service's refreshing flag and the ticket info service's tickets. Each product view model comes
 * from the component model service and must get its product and this step through LazyInitialize
 * before any product-backed member is read. The product view model then decides which actions each
 * product offers (revoke, export, update, license management), runs the matching dialogs and
 * forwards service changes to the UI on the main thread.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <inheritdoc cref="ILicenseOverviewStepUiContract" />
    [ViewModelExport(typeof(ILicenseOverviewStepUiContract))]
    internal class LicenseOverviewStepViewModel : StepViewModel<ILicenseOverviewStepUiContract>, ILicenseOverviewStepUiContract
    {
        #region Fields

        /// <summary>
        /// Supplies the culture for the tooltip, which is read in the constructor and again on
        /// every Culture change.
        /// </summary>
        private readonly ISettingsServiceContract _SettingsService;
        /// <summary>
        /// Source of Products and IsRefreshing; its PropertyChanged event rebuilds Licenses and
        /// re-evaluates the three refresh-gated commands.
        /// </summary>
        private readonly ILicenseServiceContract _LicenseService;
        private readonly IMainThreadServiceContract _MainThreadService;
        /// <summary>
        /// Used in OnLicenseServicePropertyChanged to create one product view model for each
        /// license product.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ISuiteDialogServiceContract _DialogService;
        /// <summary>
        /// Ticket info service: its ticket list decides whether the license keys entry can run, and
        /// the end of its refresh re-raises IsMenuVisible.
        /// </summary>
        private readonly ICodeMeterTicketInfoServiceContract _CodeMeterTicketInfoService;
        private readonly ILogger<LicenseOverviewStepViewModel> _Logger;
        /// <summary>
        /// Only CanExecute and Execute are needed on this command, so it is kept as ICommand,
        /// unlike the three commands below that need RaiseCanExecuteChanged.
        /// </summary>
        private readonly ICommand _ShowActivatedKeysCommand;
        /// <summary>
        /// Kept as DelegateCommand so RaiseCanExecuteChanged can be called on it from the
        /// IsRefreshing branch of OnLicenseServicePropertyChanged.
        /// </summary>
        private readonly DelegateCommand _RefreshLicenseCommand;
        private readonly DelegateCommand _LicenseActivationCommand;
        private readonly DelegateCommand _ImportLicenseCommand;
        /// <summary>
        /// Null only until the constructor's manual Products pass, which always assigns a non-null
        /// array; the Licenses getter relies on that.
        /// </summary>
        private IReadOnlyList<ILicenseProductUiContract>? _Licenses;
        /// <summary>
        /// The product whose details are open; CloseLicenseDetails and deselecting the step reset
        /// it to null.
        /// </summary>
        private ILicenseProductUiContract? _SelectedLicense;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOverviewStepViewModel" /> class.
        /// </summary>
        /// <param name="settingsService">The settings service.</param>
        /// <param name="licenseService">The license service.</param>
        /// <param name="weakEventListenerService">The weak event listener service</param>
        /// <param name="loggerFactory">The logger factory.</param>
        /// <param name="mainThreadService">The main thread service.</param>
        /// <param name="telemetryLoggerFactory">The telemetry logger factory.</param>
        /// <param name="simpleComponentModelService">The simple component model service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="codeMeterTicketInfoService">The codeMeterTicketInfoService.</param>
        [ImportingConstructor]
        public LicenseOverviewStepViewModel(
            [Import] ISettingsServiceContract settingsService,
            [Import] ILicenseServiceContract licenseService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ILoggerFactory loggerFactory,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ISuiteDialogServiceContract dialogService,
            [Import] ICodeMeterTicketInfoServiceContract codeMeterTicketInfoService)
            : base(LocalizationKey.LicenseOverview_Tooltip, "LicenseOverview", EUIZuiIcons.Licence, StepGroup.Steps, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
        {
            _SettingsService = settingsService;
            _LicenseService = licenseService;
            _MainThreadService = mainThreadService;
            _SimpleComponentModelService = simpleComponentModelService;
            _DialogService = dialogService;
            _CodeMeterTicketInfoService = codeMeterTicketInfoService;
            _Logger = loggerFactory.CreateLogger<LicenseOverviewStepViewModel>();

            //
            // Initialize class members.
            //
            Index = 0;

            // The step's own command only marks the step as selected, and its can-execute delegate
            // returns true, so the step can be entered at any time; OnIsSelectedChanged handles
            // the consequences.
            Command = new DelegateCommand(() =>
            {
                IsSelected = true;
            }
            , () => true);

            // Localized here with the current culture; OnSettingsServicePropertyChanged repeats
            // this whenever Culture changes.
            ToolTip = LocalizationKey.LicenseOverview_Tooltip.Localize(_SettingsService.CultureInfo);

            // The license keys dialog can only open when the ticket info service reports at least
            // one ticket.
            _ShowActivatedKeysCommand = new DelegateCommand(OpenWibuLicenseKeysDialog, CanOpenWibuLicenseKeysDialog);
            // Refresh, activation and import are enabled only while the license service is not
            // refreshing, and all three are re-queried together when IsRefreshing changes.
            _RefreshLicenseCommand = new DelegateCommand(RefreshLicensesAsync, CanRefreshLicenses);
            _LicenseActivationCommand = new DelegateCommand(OpenLicenseWizard, CanOpenLicenseWizard);
            _ImportLicenseCommand = new DelegateCommand(OpenImportLicenseWizard, CanOpenLicenseWizard);
            // The public properties hold the same instances as the private fields, so raising
            // can-execute on the fields updates what the UI is bound to.
            LicenseActivationCommand = _LicenseActivationCommand;
            ImportLicenseCommand = _ImportLicenseCommand;
            // Opening details only assigns the command parameter to SelectedLicense; a null
            // parameter has the same effect as CloseLicenseDetails.
            OpenDetailsCommand = new DelegateCommand<ILicenseProductUiContract>(licenseProductViewModel => SelectedLicense = licenseProductViewModel);

            //
            // Register events.
            //
            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;
            // Subscribed before the manual call below, so a Products change raised after this
            // point is also handled.
            _LicenseService.PropertyChanged += OnLicenseServicePropertyChanged;
            // Runs the Products branch once by hand so Licenses is filled from what the service
            // already holds. Without it, Licenses would stay null until the service next raises
            // Products, and the getter would hand out null. For example, if the service already
            // holds three products, Licenses gets three view models here.
            OnLicenseServicePropertyChanged(_LicenseService, new PropertyChangedEventArgs(nameof(ILicenseServiceContract.Products)));
            // Only the end of a ticket refresh matters to this view model; see
            // OnCodeMeterTicketInfoServicePropertyChanged.
            _CodeMeterTicketInfoService.PropertyChanged += OnCodeMeterTicketInfoServicePropertyChanged;
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion

        #region Overrides

        /// <inheritdoc />
        public override void OnIsSelectedChanged()
        {
            // Leaving the step closes any open license details, so returning to the step starts
            // with no product selected.
            if (IsSelected == false)
            {
                CloseLicenseDetails();
            }
            else
            {
                // On selection, IsMenuVisible is re-raised so bindings re-read it from the current
                // ticket list.
                OnPropertyChanged(nameof(IsMenuVisible));
            }

            // The base handling runs after the local reaction in both branches.
            base.OnIsSelectedChanged();
        }

        #endregion

        #region ILicenseOverviewStepUiContract Members

        /// <inheritdoc />
        public void CloseLicenseDetails()
        {
            // This is also the target of each product view model's close command, which calls it
            // through the step contract.
            SelectedLicense = null;
        }

        #endregion

        #region Event handling

        private void OnCodeMeterTicketInfoServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the transition of IsRefreshing to false re-raises IsMenuVisible; the start of a
            // refresh and all other properties are ignored.
            if (e.PropertyName == nameof(ICodeMeterTicketInfoServiceContract.IsRefreshing) && _CodeMeterTicketInfoService.IsRefreshing == false)
            {
                OnPropertyChanged(nameof(IsMenuVisible));
            }
        }

        private bool CanOpenWibuLicenseKeysDialog()
        {
            // Null-safe: a null ticket list and an empty one both give false.
            return _CodeMeterTicketInfoService.Tickets?.Any() == true;
        }

        private void OpenWibuLicenseKeysDialog()
        {
            var licenseDialog = _DialogService.CreateLicenseKeysDialog();
            // The dialog's result is ignored; nothing follows the modal call.
            licenseDialog.ShowModal();
        }

        private void OpenLicenseWizard()
        {
            _Logger.LogTrace("Open Wizard");
            // Activation and import use the same dialog factory and differ only in the wizard mode
            // passed in.
            var licenseWizard = _DialogService.CreateLicenseDialog(LicenseWizardMode.OnlineActivation);
            licenseWizard.ShowDialog();
        }

        private void OpenImportLicenseWizard()
        {
            _Logger.LogTrace("Open Import Licenses Wizard");
            var licenseWizard = _DialogService.CreateLicenseDialog(LicenseWizardMode.OfflineActivationImport);
            licenseWizard.ShowDialog();
        }

        private void OnSettingsServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only Culture changes trigger re-localization; CultureInfo is read afterwards for the
            // new text.
            if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
            {
                ToolTip = LocalizationKey.LicenseOverview_Tooltip.Localize(_SettingsService.CultureInfo);
            }
        }

        private async void RefreshLicensesAsync()
        {
            // The returned disposable is held until the method ends, which is after the awaited
            // refresh has completed.
            using var _ = _Logger.LogInformationStopwatch("license update");
            // forceRefresh: true forces a real query instead of reusing the last result. Nothing after
            // the await touches the UI, so resuming off the UI thread is harmless here.
            await _LicenseService.RefreshAsync(forceRefresh: true).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Together with the IsRefreshing branch of the license handler, this keeps a refresh from
        /// being started again while one is running.
        /// </summary>
        private bool CanRefreshLicenses()
        {
            return _LicenseService.IsRefreshing == false;
        }

        private bool CanOpenLicenseWizard()
        {
            return _LicenseService.IsRefreshing == false;
        }

        private void OnLicenseServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Each Products change rebuilds the whole list, replacing the previous product view
            // models rather than updating them.
            if (e.PropertyName == nameof(ILicenseServiceContract.Products))
            {
                // Each product becomes a new view model from the component model service, lazily
                // initialized with the tuple (product, this step). A null Products gives an empty
                // array, so Licenses is never null after this line.
                Licenses = _LicenseService.Products?.Select(licenseProduct => _SimpleComponentModelService
                    .GetContractedViewModelLazyInitialize<ILicenseProductUiContract>()
                    .AddLazyParameter(licenseProduct)
                    .AddLazyParameter(this)
                    .LazyInitialize()).ToArray() ?? [];

                // Keeps the open details across a rebuild by matching ActivationId. For example,
                // if the old selection had id A2 and the new list holds A1 and A2, the new A2 view
                // model is selected. If no match is found, the selection becomes null.
                SelectedLicense = Licenses.FirstOrDefault(x => x.ActivationId == SelectedLicense?.ActivationId);
                // Raised explicitly after the assignment, so listeners hear about SelectedLicense
                // on every Products rebuild.
                OnPropertyChanged(nameof(SelectedLicense));
            }
            else if (e.PropertyName == nameof(ILicenseServiceContract.IsRefreshing))
            {
                // The UI-side updates are dispatched to the main thread at background priority,
                // and the handler does not wait for them to run.
                _MainThreadService.CheckAccessAndInvokeAsync(() =>
                {
                    // The three commands gated on IsRefreshing re-query their CanExecute here,
                    // together with the IsRefreshing property itself.
                    _RefreshLicenseCommand.RaiseCanExecuteChanged();
                    _LicenseActivationCommand.RaiseCanExecuteChanged();
                    _ImportLicenseCommand.RaiseCanExecuteChanged();
                    OnPropertyChanged(nameof(IsRefreshing));
                }
                , MainThreadPriority.Background).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        #endregion

        #region Properties

        /// <inheritdoc cref="IUIMenuItem.Menu" />
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used by UI")]
        public IEnumerable<IUIMenuGenericItem> Menu => new UIMenuItemViewModel[]
        {
            new()
            {
                // Each read of Menu builds a new array holding one icon item, whose single child
                // runs the license keys command.
                Icon = SuiteIcons.MoreVertical,
                ItemsSource = new LocalizableMenuItemViewModel[]
                {
                    new(_SettingsService)
                    {
                        // The header is passed as localization data instead of a fixed string.
                        LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.LicenseOverviewMenu_OpenLicenceKeys),
                        Command = _ShowActivatedKeysCommand,
                    }
                },
            }
        };

        /// <inheritdoc cref="ILicenseOverviewStepUiContract.IsMenuVisible" />
        public bool IsMenuVisible => _ShowActivatedKeysCommand?.CanExecute(null) == true;

        /// <inheritdoc cref="ILicenseOverviewStepUiContract.IsRefreshing" />
        public bool IsRefreshing => _LicenseService.IsRefreshing;

        /// <inheritdoc cref="ILicenseOverviewStepUiContract.RefreshLicensesCommand" />
        public ICommand RefreshLicensesCommand => _RefreshLicenseCommand;

        /// <inheritdoc cref="ILicenseOverviewStepUiContract.Licenses" />
        public IReadOnlyList<ILicenseProductUiContract> Licenses
        {
            // Safe to unwrap after construction, because the constructor runs the Products branch,
            // which falls back to an empty array.
            get => _Licenses!;
            private set => SetProperty(ref _Licenses, value);
        }

        /// <inheritdoc cref="ILicenseOverviewStepUiContract.SelectedLicense" />
        public ILicenseProductUiContract? SelectedLicense
        {
            get => _SelectedLicense;
            // Written by OpenDetailsCommand, CloseLicenseDetails and the Products rebuild;
            // SetProperty raises the change notification.
            set => SetProperty(ref _SelectedLicense, value);
        }

        /// <inheritdoc cref="ILicenseOverviewUiContract.OpenDetailsCommand" />
        public ICommand<ILicenseProductUiContract?> OpenDetailsCommand { get; }

        /// <inheritdoc />
        public ICommand LicenseActivationCommand { get; }

        /// <inheritdoc />
        public ICommand ImportLicenseCommand { get; }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public IEnumerable<IUIMenuGenericItem> ItemsSource => Array.Empty<IUIMenuGenericItem>();

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public bool IsChecked { get; set; }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public bool IsCheckable => false;

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public string? InputGestureText => null;

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public Enum? SecondaryIcon { get; set; }

        #endregion

        #region Nested types

        /// <summary>
        /// Wraps one (name, value) tuple from a product's AdditionalValues: Item1 becomes the
        /// localizable Name and Item2 the Value text.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "Used by Xaml")]
        internal class LicenseAdditionalValueViewModel : ILicenseAdditionalValueUiContract
        {
            public LicenseAdditionalValueViewModel((ILocalizationData,string) additionalValue)
            {
                Name = additionalValue.Item1;
                Value = additionalValue.Item2;
            }

            public ILocalizationData Name { get; }

            public string Value { get; }
        }

        /// <summary>
        /// Copies display name, version and quantity from a license feature once at construction; a
        /// null feature throws ArgumentNullException.
        /// </summary>
        internal class LicenseFeatureViewModel : ILicenseFeatureUiContract
        {
            public LicenseFeatureViewModel(ILicenseFeature feature)
            {
                ArgumentNullException.ThrowIfNull(feature);
                Name = feature.DisplayName;
                Version = feature.DisplayVersion;
                Quantity = feature.Quantity;
            }

            public string Name { get; }

            public string Version { get; }

            public uint Quantity { get; }
        }

        /// <inheritdoc cref="ILicenseProductUiContract" />
        [ViewModelExport(typeof(ILicenseProductUiContract))]
        [PartCreationPolicy(CreationPolicy.NonShared)]
        internal class LicenseProductViewModel : UIViewModel, ILicenseProductUiContract, IExportActivatedInformationLicenseJobContext, ILazyInitialization<(ILicenseProduct, ILicenseOverviewStepUiContract)>
        {
            #region Constants

            /// <summary>
            /// State values for the two interlocked fields below: 0 means idle and 1 means running,
            /// stored as long so Interlocked operations can use them.
            /// </summary>
            private const long _UPDATE_NOT_RUNNING = 0L;
            private const long _UPDATE_RUNNING = 1L;

            #endregion

            #region Fields

            private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
            private readonly ISuiteDialogServiceContract _DialogService;
            private readonly INotificationServiceContract _NotificationService;
            private readonly ISupportDataCollectorServiceContract _SupportDataCollectorService;
            private readonly IMainThreadServiceContract _MainThreadService;
            private readonly INetworkStateServiceContract _NetworkStateService;
            private readonly ILicenseServiceContract _LicenseService;
            private readonly ISettingsServiceContract _SettingsService;
            private readonly ILogger<LicenseProductViewModel> _Logger;
            /// <summary>
            /// Listener objects from the weak event listener service forward support-data and
            /// settings changes, instead of this view model subscribing to those services directly.
            /// </summary>
            private readonly IUIWeakPropertyEventListener _SupportDataCollectorListener;
            private readonly IUIWeakPropertyEventListener _SettingsServiceListener;
            /// <summary>
            /// Copied from the product in LazyInitialize and read only by GetExpirationContent.
            /// </summary>
            private DateTime? _ExpirationDate;
            private ILicenseProduct? _Product;
            /// <summary>
            /// The owning step, set in LazyInitialize and used to close the details view.
            /// </summary>
            private ILicenseOverviewStepUiContract? _LicenseManagement;
            private ILocalizationData? _UpdateLicenseDescription;
            /// <summary>
            /// Created only for non-network products that are neither Trial nor Rental; otherwise
            /// UpdateLicenseCommand returns null.
            /// </summary>
            private DelegateCommand? _UpdateLicenseCommand;
            /// <summary>
            /// Update address built from the configured template; null when the template is missing
            /// or blank.
            /// </summary>
            private string? _UpdateLicenseUrl;
            private long _UpdateLicenseCommandState = _UPDATE_NOT_RUNNING;
            private long _UpdateLicenseUrlCheckState = _UPDATE_NOT_RUNNING;

            #endregion

            #region Construction

            /// <summary>
            /// Initializes a new instance of the <see cref="LicenseProductViewModel" /> class.
            /// </summary>
            /// <param name="defaultApplicationLauncher">The default application launcher.</param>
            /// <param name="loggerFactory">The logger factory.</param>
            /// <param name="dialogService">The dialog service.</param>
            /// <param name="notificationService">The notification service.</param>
            /// <param name="supportDataCollectorService">The support data collector service</param>
            /// <param name="mainThreadService">The main thread service</param>
            /// <param name="weakEventListenerService">The weak event listener service</param>
            /// <param name="networkStateService">The network state service contract.</param>
            /// <param name="licenseService">The license service.</param>
            /// <param name="settingsService">The settings service.</param>
            [ImportingConstructor]
            public LicenseProductViewModel(
                [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
                [Import] ILoggerFactory loggerFactory,
                [Import] ISuiteDialogServiceContract dialogService,
                [Import] INotificationServiceContract notificationService,
                [Import] ISupportDataCollectorServiceContract supportDataCollectorService,
                [Import] IMainThreadServiceContract mainThreadService,
                [Import] IUIWeakEventListenerService weakEventListenerService,
                [Import] INetworkStateServiceContract networkStateService,
                [Import] ILicenseServiceContract licenseService,
                [Import] ISettingsServiceContract settingsService)
            {
                _DefaultApplicationLauncher = defaultApplicationLauncher;
                _DialogService = dialogService;
                _NotificationService = notificationService;
                _SupportDataCollectorService = supportDataCollectorService;
                _MainThreadService = mainThreadService;
                _NetworkStateService = networkStateService;
                _LicenseService = licenseService;
                _SettingsService = settingsService;
                _Logger = loggerFactory.CreateLogger<LicenseProductViewModel>();

                //
                // Initialize class members.
                //
                CloseLicenseDetailsCommand = new DelegateCommand(OnCloseLicenseDetails);
                // The revoke, license management and export checks read _Product, so their
                // CanExecute must not be queried before LazyInitialize has set it.
                RevokeLicenseCommand = new DelegateCommand(OnRevokeLicense, CanRevokeLicense);
                ExportLogfilesCommand = new DelegateCommand(OnExportLogfiles, CanExportLogfiles);
                OpenLicenseManagementCommand = new DelegateCommand(OnOpenLicenseManagement, CanOpenLicenseManagement);
                ExportLicenseCommand = new DelegateCommand(OnExportLicense, CanExportLicense);

                //
                // Register events.
                //
                _SupportDataCollectorListener = weakEventListenerService.CreateWeakPropertyEventListener();
                // Only IsCollectingSupportData is registered on the support data service, and the
                // handler checks that name again.
                _SupportDataCollectorListener.PropertyChanged += OnSupportDataServicePropertyChanged;
                _SupportDataCollectorListener.Register(supportDataCollectorService, nameof(ISupportDataCollectorServiceContract.IsCollectingSupportData));

                _SettingsServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
                _SettingsServiceListener.PropertyChanged += SettingsServiceListenerPropertyChanged;
                // A change of AzureAdConfig re-evaluates the license management command, because
                // that command depends on the URL in this config.
                _SettingsServiceListener.Register(settingsService, nameof(ISettingsServiceContract.AzureAdConfig));
            }
            #endregion
            #region IInitialization

            /// <inheritdoc />
            /// <exception cref="T:System.ArgumentNullException">parameters</exception>
            public void LazyInitialize((ILicenseProduct, ILicenseOverviewStepUiContract) parameters)
            {
                // Once initialized, repeated calls are ignored, so the first product and step
                // passed in stay for the life of the instance.
                if (IsInitialized)
                {
                    return;
                }
                // Both parts of the tuple are required; either one being null throws
                // ArgumentNullException and leaves IsInitialized false.
                _Product = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), @"Product is null");
                _LicenseManagement = parameters.Item2 ?? throw new ArgumentNullException(nameof(parameters), @"LicenseManagement is null");
                _ExpirationDate = _Product.ExpiryDate;
                // Features and additional values are copied into new view models here, once, at
                // initialization.
                Features = _Product.Features.Select(feature => new LicenseFeatureViewModel(feature)).ToArray();
                AdditionalValues = _Product.AdditionalValues.Select(a => new LicenseAdditionalValueViewModel(a)).ToList();
                // Update support exists only for non-network products that are neither Trial nor
                // Rental; for all others, _UpdateLicenseCommand and UpdateLicenseDescription stay
                // null.
                if (!_Product.IsNetwork && _Product.Type != LicenseType.Trial && _Product.Type != LicenseType.Rental)
                {
                    // A missing config, or no URL for this technology, yields an empty template.
                    var licenseUpdateUrlTemplate = _SettingsService.AzureAdConfig?.GetLicenseUpdateUrl(_Product.Technology) ?? string.Empty;
                    // The trimmed template has its case-sensitive {entitlementID} placeholder
                    // replaced with the product's EntitlementId; for example, "
                    // x/{entitlementID}/y " with EntitlementId E1 becomes "x/E1/y".
                    _UpdateLicenseUrl = string.IsNullOrWhiteSpace(licenseUpdateUrlTemplate) ? null : licenseUpdateUrlTemplate.Trim().Replace("{entitlementID}", _Product.EntitlementId, StringComparison.InvariantCulture);
                    _UpdateLicenseCommand = new DelegateCommand(OnUpdateLicense, CanUpdateLicense);
                    // The description key depends on the product's technology: the value compared
                    // here gets its own description, and every other technology gets the portal
                    // description.
                    UpdateLicenseDescription = new ResourcesLocalizationData(_Product.Technology == LicenseTechnology.Wibu ? LocalizationKey.LicenseOverviewDetails_DescriptionLicenseWibu : LocalizationKey.LicenseOverviewDetails_DescriptionLicensePortal);
                }

                // Set last, so a throw above leaves the instance uninitialized and a later call
                // runs the setup again.
                IsInitialized = true;
            }

            #endregion
            #region Event handling

            private void SettingsServiceListenerPropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ISettingsServiceContract.AzureAdConfig))
                {
                    // The re-evaluation is dispatched to the main thread at background priority,
                    // and the handler does not wait for it.
                    _MainThreadService.CheckAccessAndInvokeAsync(() =>
                    {
                        ((DelegateCommand)OpenLicenseManagementCommand).RaiseCanExecuteChanged();
                    }
                    , MainThreadPriority.Background);
                }
            }

            private void OnSupportDataServicePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ISupportDataCollectorServiceContract.IsCollectingSupportData))
                {
                    // Raises IsCollectingSupportData and re-queries the export-logfiles command on
                    // the main thread at background priority.
                    _MainThreadService.Invoke(() =>
                    {
                        OnPropertyChanged(nameof(IsCollectingSupportData));
                        ((DelegateCommand)ExportLogfilesCommand).RaiseCanExecuteChanged();
                    }, MainThreadPriority.Background);
                }
            }

            private void OnCloseLicenseDetails()
            {
                // Delegates to the owning step, which clears its SelectedLicense; this requires
                // LazyInitialize to have run.
                _LicenseManagement!.CloseLicenseDetails();
            }

            private void OnRevokeLicense()
            {
                _Logger.LogTrace("Open Revoke Wizard");
                // The revoke dialog opens in online revocation mode with this product's activation
                // and entitlement ids.
                var licenseWizard = _DialogService.CreateRevokeLicenseDialog(LicenseWizardMode.OnlineRevocation, _Product!.ActivationId, _Product.EntitlementId);
                licenseWizard.ShowDialog();
            }

            private bool CanRevokeLicense()
            {
                // Revocation is offered only for non-network products of the technology checked
                // here, and dongle-locked ones also need the license service to be online. For
                // example, a dongle-locked product while offline gives false, while a
                // user-name-locked one gives true whether or not the service is online.
                return _Product!.Technology == LicenseTechnology.Thales && !_Product.IsNetwork && (_Product.LockCriteria != LicenseLockCriteria.Dongle || _LicenseService.IsOnline);
            }

            private async void OnExportLicense()
            {
                // Branches on whether the license service returns a non-blank
                // activated-information file name for this product.
                if (HasDongleLicenseFileStored)
                {
                    // When the stored do-not-show setting is on, the explanatory dialog is skipped
                    // and the code goes straight to saving.
                    if (_SettingsService.ExportLicenseUsageDoNotShow)
                    {
                        await SaveLicenseFile().ConfigureAwait(false);
                    }
                    else
                    {

                        _Logger.LogTrace("Open Export license dialog");

                        var exportLicenseUsageDialog = _DialogService.CreateExportLicenseUsageDialog();
                        // Saving happens only when the usage dialog returns true.
                        if (exportLicenseUsageDialog.ShowModal())
                        {
                            await SaveLicenseFile().ConfigureAwait(false);
                        }
                    }
                }
                else
                {
                    _Logger.LogTrace("Open license usage options dialog");
                    // Without a stored file name, only the usage options dialog is shown and
                    // nothing is exported.
                    var licenseUsageDialog = _DialogService.CreateLicenseUsageOptionsDialog();
                    licenseUsageDialog.ShowModal();
                }
            }

            private async Task SaveLicenseFile()
            {
                _Logger.LogTrace("Open save file dialog");
                var saveDialog = _DialogService.CreateSaveFileDialog();
                // The dialog defaults to the desktop folder and the file name proposed by the
                // license service for this product.
                saveDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                saveDialog.FileName = _LicenseService.GetActivatedInformationFileName(this);
                // Cancelling, or choosing a blank name, ends the method without exporting.
                if (saveDialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(saveDialog.FileName))
                {
                    // This view model is passed as the export job context, and ExportFilePath is
                    // part of that context, so it is set before the export call.
                    ExportFilePath = saveDialog.FileName;
                    var response = await _LicenseService.ExportActivatedInformationAsync(this).ConfigureAwait(false);
                    // A non-null ErrorMessage is shown in an error message box; a successful
                    // export shows nothing here.
                    if (response.ErrorMessage is not null)
                    {
                        _DialogService.ShowUIMessageBox(LocalizationKey.Error.Localize(), response.ErrorMessage.GetLocalizedAndFormatted(), EUIMessageBoxButton.OK, EUIMessageBoxIcon.ERROR);
                    }
                }
            }

            private bool CanExportLicense()
            {
                // Export is offered only for the technology checked here with user-name lock
                // criteria.
                return _Product!.Technology == LicenseTechnology.Thales && _Product.LockCriteria == LicenseLockCriteria.UserName;
            }

            private async void OnExportLogfiles()
            {
                var dialog = _DialogService.CreateCollectSupportDataDialog();

                if (dialog.ShowModal() == true)
                {
                    // The dialog's path, description and extra files go to the collector. A null
                    // result gives a warning notification, and any other result gives a success
                    // notification.
                    var support = await _SupportDataCollectorService.CollectDataAsync(dialog.FilePath, dialog.Description, dialog.AdditionalFiles).ConfigureAwait(false);
                    
                    if (support != null)
                    {
                        _NotificationService.AddNotification(new NotificationData(NotificationType.Success, new ResourcesSerializableLocalizationData(LocalizationKey.GenareteReport_NotificationTitle), null));
                    }
                    else
                    {
                        _NotificationService.AddNotification(new NotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.GenareteReport_NotificationTitleNoFile), null));
                    }
                }
            }

            private bool CanExportLogfiles()
            {
                // Disabled while a collection is running; OnSupportDataServicePropertyChanged
                // re-queries this check when that flag changes.
                return !_SupportDataCollectorService.IsCollectingSupportData;
            }

            private async void OnUpdateLicense()
            {
                // Marked running first, which disables the command through CanUpdateLicense, so a
                // second click is refused until this method reaches its end.
                IsUpdateLicenseCommandRunning = true;
                var isUpdateAvailable = false;
                if (_UpdateLicenseUrl != null)
                {
                    // This flag is true only around the reachability check, so the UI can show
                    // that check separately from the whole command.
                    IsUpdateLicenseUrlCheckRunning = true;
                    // An update counts as available only when the URL parses and the network
                    // service reports Success for it. An unparsable URL short-circuits to false
                    // without a network call. ConfigureAwait(true) resumes on the captured context
                    // before the dialogs below are created.
                    isUpdateAvailable = Uri.TryCreate(_UpdateLicenseUrl, UriKind.RelativeOrAbsolute, out var url) && await _NetworkStateService.IsUrlReachableAsync(url, true).ConfigureAwait(true) == ConnectionCheckResult.Success;
                    IsUpdateLicenseUrlCheckRunning = false;
                }

                // The online path passes the update URL to its dialog and the offline path opens
                // one without it; in both paths, the product's technology picks the dialog kind.
                if (isUpdateAvailable)
                {
                    if (_Product!.Technology == LicenseTechnology.Wibu)
                    {
                        _Logger.LogInformation("Online license update form: {url}", _UpdateLicenseUrl);
                        var licenseWizard = _DialogService.CreateOnlineWibuUpdateLicenseDialog(_UpdateLicenseUrl!);
                        if (licenseWizard.ShowModal())
                        {
                            _Logger.LogInformation("ZENLELIO DALNETRO update form is opened");
                        }
                    }
                    else
                    {
                        _Logger.LogInformation("Online ZENLELIO Portal: {url}", _UpdateLicenseUrl);
                        var licenseWizard = _DialogService.CreateOnlinePortalUpdateLicenseDialog(_UpdateLicenseUrl!);
                        if (licenseWizard.ShowModal())
                        {
                            _Logger.LogInformation("ZENLELIO Portal is opened");
                        }
                    }
                }
                else
                {
                    if (_Product!.Technology == LicenseTechnology.Wibu)
                    {
                        _Logger.LogInformation("Offline license update form");
                        var licenseWizard = _DialogService.CreateOfflineWibuUpdateLicenseDialog();
                        licenseWizard.ShowModal();
                    }
                    else
                    {
                        _Logger.LogInformation("Offline ZENLELIO Portal");
                        var licenseWizard = _DialogService.CreateOfflinePortalUpdateLicenseDialog();
                        licenseWizard.ShowModal();
                    }
                }
                // Cleared after the dialogs close, which re-enables the command through
                // CanUpdateLicense.
                IsUpdateLicenseCommandRunning = false;
            }

            private bool CanUpdateLicense()
            {
                return IsUpdateLicenseCommandRunning == false;
            }


            private void OnOpenLicenseManagement()
            {
                // A null config or a blank URL is logged as an error, and nothing is opened.
                var licenseManagementUrl = _SettingsService.AzureAdConfig?.LicenseManagementUrl;
                if (string.IsNullOrWhiteSpace(licenseManagementUrl))
                {
                    _Logger.LogError("No LicenseManagementUrl is set in ClientConfig.json - cant open url");
                    return;
                }

                _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(licenseManagementUrl, null);
            }

            private bool CanOpenLicenseManagement()
            {
                // Only the technology checked here can open license management, and only with a
                // non-empty URL; every other technology returns false.
                if (_Product!.Technology == LicenseTechnology.Thales)
                {
                    return !string.IsNullOrEmpty(_SettingsService.AzureAdConfig?.LicenseManagementUrl);
                }
                return false;
            }
            #endregion
            #region Methods

            private ILocalizationData GetExpirationContent()
            {
                // Null and MinValue both mean no date and give empty text. MinValue is tested
                // before the past-date check, because otherwise it would show as expired.
                if (_ExpirationDate == null || _ExpirationDate == DateTime.MinValue)
                    return new StringLocalizationData(text: string.Empty);
                // MaxValue shows as unlimited; it is never earlier than now, so the next check
                // could not catch it anyway.
                if (_ExpirationDate == DateTime.MaxValue)
                    return new ResourcesLocalizationData(LocalizationKey.LicenseOverview_Unlimited);
                // Compared with local time; a date earlier than now shows as expired, and any
                // later date is shown as a short date string.
                if (_ExpirationDate < DateTime.Now)
                    return new ResourcesLocalizationData(LocalizationKey.LicenseOverview_Expired);
                return new StringLocalizationData(_ExpirationDate.Value.ToShortDateString());
            }

            #endregion
            #region ILicenseProductUiContract Members

            /// <inheritdoc />
            public string Name => _Product!.Name;

            /// <inheritdoc />
            public string Version => _Product!.DisplayVersion;

            /// <inheritdoc />
            public LicenseLockCriteria? LockCriteria => _Product!.LockCriteria;

            /// <inheritdoc />
            public string Id => _Product!.Id;

            /// <inheritdoc />
            public string EntitlementId => _Product!.EntitlementId;

            /// <inheritdoc />
            public string ActivationId => _Product!.ActivationId;

            /// <inheritdoc />
            public ILocalizationData ExpiryDate => GetExpirationContent();

            /// <inheritdoc />
            public IReadOnlyList<ILicenseFeatureUiContract> Features { get; private set; }

            /// <inheritdoc />
            public ILocalizationData UpdateLicenseDescription
            {
                // Null for products without update support, because LazyInitialize sets it only
                // for those with an update command.
                get => _UpdateLicenseDescription!;
                private set => SetProperty(ref _UpdateLicenseDescription, value);
            }

            #region Commands

            /// <inheritdoc />
            public ICommand CloseLicenseDetailsCommand { get; }

            /// <inheritdoc />
            public ICommand OpenLicenseManagementCommand { get; }

            /// <inheritdoc />
            public ICommand UpdateLicenseCommand => _UpdateLicenseCommand!;

            /// <inheritdoc />
            public ICommand ExportLogfilesCommand { get; }

            /// <inheritdoc />
            public ICommand RevokeLicenseCommand { get; }

            /// <inheritdoc />
            public ICommand ExportLicenseCommand { get; }

            #endregion
            #region Additional values

            /// <inheritdoc />
            public IReadOnlyList<ILicenseAdditionalValueUiContract> AdditionalValues { get; private set; }

            #endregion


            /// <inheritdoc cref="ILicenseProductUiContract.IsCollectingSupportData" />
            public bool IsCollectingSupportData => _SupportDataCollectorService.IsCollectingSupportData;

            /// <inheritdoc />
            public bool IsActive => _Product!.IsActive && _Product.IsExpired() == false;

            /// <inheritdoc cref="ILicenseProductUiContract.IsNetwork" />
            public bool IsNetwork => _Product!.IsNetwork;

            /// <inheritdoc cref="ILazyInitialization.IsInitialized" />
            public bool IsInitialized { get; private set; }

            /// <inheritdoc />
            public bool IsUpdateLicenseUrlCheckRunning
            {
                // True only when the stored state equals 1; the read goes through the interlocked
                // helper.
                get => InterlockedHelpers.GetLongThreadSafe(ref _UpdateLicenseUrlCheckState) == _UPDATE_RUNNING;
                set
                {
                    var state = value ? _UPDATE_RUNNING : _UPDATE_NOT_RUNNING;
                    // Exchange returns the previous value, so a notification is posted only on a
                    // real change; setting true twice notifies once.
                    if (InterlockedHelpers.ExchangeLongThreadSafe(ref _UpdateLicenseUrlCheckState, state) != state)
                    {
                        _MainThreadService.InvokeAsync(() =>
                        {
                            OnPropertyChanged(nameof(IsUpdateLicenseUrlCheckRunning));
                        }, MainThreadPriority.Background);
                    }
                }
            }

            /// <inheritdoc />
            public bool HasDongleLicenseFileStored => !string.IsNullOrWhiteSpace(_LicenseService.GetActivatedInformationFileName(this));

            /// <inheritdoc />
            public double Progress { get; set; }

            /// <inheritdoc />
            public IThreadSafeObservableCollection<LicenseJobContextLogEntry> Log { get; } = new EquatableObservableCollection<LicenseJobContextLogEntry>();

            /// <inheritdoc />
            public string? ExportFilePath { get; private set; }

            #endregion

            #region Private Properties

            /// <inheritdoc />
            Guid ILicenseJobContext.Id => Guid.NewGuid();

            /// <inheritdoc cref="ILicenseProductUiContract.IsUpdateLicenseCommandRunning" />
            private bool IsUpdateLicenseCommandRunning
            {
                // Same pattern as IsUpdateLicenseUrlCheckRunning, but a change re-queries the
                // update command instead of raising PropertyChanged.
                get => Interlocked.Read(ref _UpdateLicenseCommandState) == _UPDATE_RUNNING;
                set
                {
                    var state = value ? _UPDATE_RUNNING : _UPDATE_NOT_RUNNING;
                    if (Interlocked.Exchange(ref _UpdateLicenseCommandState, state) != state)
                    {
                        // _UpdateLicenseCommand is set whenever this runs, because OnUpdateLicense
                        // is the only writer of this property and is bound only to that command.
                        _MainThreadService.InvokeAsync(_UpdateLicenseCommand!.RaiseCanExecuteChanged, MainThreadPriority.Background);
                    }
                }
            }

            /// <summary>
            /// The export job reads the product through this explicit implementation; it is the
            /// product set in LazyInitialize.
            /// </summary>
            ILicenseProduct IExportActivatedInformationLicenseJobContext.ProductToExport => _Product!;

            #endregion
        }

        #endregion
    }
}
