/*
 * Backs the support step. It shows device details read from the WMI service and opens
 * remote-support and customer-support pages whose URLs come from the Azure AD configuration, which
 * is fetched each time the step is selected. It also runs support data collection through a modal
 * dialog and the collector service, and reports the outcome as a notification. Command
 * availability is kept current by raising CanExecuteChanged on the main thread, both after the
 * configuration arrives and whenever the collector reports a change in its collecting state.
 */
using System;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ISupportStepUiContract))]
    internal class SupportStepViewModel : StepViewModel<ISupportStepUiContract>, ISupportStepUiContract
    {
        private readonly ISupportDataCollectorServiceContract _SupportDataCollectorService;
        private readonly IApiServerServiceContract _ApiServerService;
        private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
        private readonly INotificationServiceContract _NotificationService;
        private readonly IWmiServiceContract _WmiService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly IMainThreadServiceContract _MainThreadService;
        /// <summary>
        /// Null until the step is first selected, and both URL commands report CanExecute false
        /// while it is null. It is replaced on every later selection.
        /// </summary>
        private IAzureAdConfig _AzureAdConfig;
        private readonly ILogger<SupportStepViewModel> _Logger;

        [System.ComponentModel.Composition.ImportingConstructor]
        public SupportStepViewModel([System.ComponentModel.Composition.Import] ISettingsServiceContract settingsService,
            [System.ComponentModel.Composition.Import] ISupportDataCollectorServiceContract supportDataCollectorService,
            [System.ComponentModel.Composition.Import] IApiServerServiceContract apiServerService,
            [System.ComponentModel.Composition.Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
            [System.ComponentModel.Composition.Import] INotificationServiceContract notificationService,
            [System.ComponentModel.Composition.Import] IWmiServiceContract wmiService,
            [System.ComponentModel.Composition.Import] IUIWeakEventListenerService weakEventListenerService,
            [System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory,
            [System.ComponentModel.Composition.Import] ISuiteDialogServiceContract suiteDialogService,
            [System.ComponentModel.Composition.Import] IMainThreadServiceContract mainThreadService,
            [System.ComponentModel.Composition.Import] ITelemetryLoggerFactory telemetryLoggerFactory)
            : base(LocalizationKey.PCU_EC_SUPPORT_STEP, "Support", EUIZuiIcons.SuppFill, StepGroup.Account, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
        {
            _SupportDataCollectorService = supportDataCollectorService;
            _ApiServerService = apiServerService;
            _DefaultApplicationLauncher = defaultApplicationLauncher;
            _NotificationService = notificationService;
            _WmiService = wmiService;
            _SuiteDialogService = suiteDialogService;
            _MainThreadService = mainThreadService;
            // Disabled while a collection is running. The state is checked again when the
            // collector raises its IsCollectingSupportData change, which
            // OnSupportDataCollectorServicePropertyChanged handles.
            CollectSupportDataCommand = new DelegateCommand(OnCollectSupportData, () => !IsCollectingSupportData);
            // The null-conditional access lets CanExecute be evaluated before any configuration
            // has been fetched; a null or empty URL disables the command.
            RemoteSupportCommand = new DelegateCommand(OnOpenRemoteSupport, () => !string.IsNullOrEmpty(_AzureAdConfig?.RemoteSupportUrl));
            CustomerSupportPageCommand = new DelegateCommand(OnOpenCustomerSupportPage, () => !string.IsNullOrEmpty(_AzureAdConfig?.CustomerSupportUrl));
            // Index 330 is used by the training step and 350 by the TechGuide step, so this step's
            // 320 is the lowest of the three.
            Index = 320;
            _SupportDataCollectorService.PropertyChanged += OnSupportDataCollectorServicePropertyChanged;
            _Logger = loggerFactory.CreateLogger<SupportStepViewModel>();
            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// The base handling runs first, and the configuration is fetched only when the step
        /// becomes selected. ConfigureAwait(false) means the code after the await may not resume on
        /// the UI thread, so the CanExecuteChanged calls go through the main-thread service.
        /// </summary>
        public override async void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            if (IsSelected)
            {
                _AzureAdConfig = await _ApiServerService.GetAzureAdConfigurationAsync().ConfigureAwait(false);
                _MainThreadService.CheckAccessAndInvoke(() =>
                {
                    ((DelegateCommand)RemoteSupportCommand).RaiseCanExecuteChanged();
                    ((DelegateCommand)CustomerSupportPageCommand).RaiseCanExecuteChanged();
                });
            }
        }

        private void OnSupportDataCollectorServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISupportDataCollectorServiceContract.IsCollectingSupportData))
            {
                // Routed through the main-thread service, so the property notification and
                // CanExecuteChanged reach bound controls on the main thread whatever thread the
                // collector raised its event on.
                _MainThreadService.Invoke(() =>
                    {
                        OnPropertyChanged(nameof(IsCollectingSupportData));
                        ((DelegateCommand)CollectSupportDataCommand).RaiseCanExecuteChanged();
                    });
            }
        }

        /// <summary>
        /// Runs only through CustomerSupportPageCommand, whose CanExecute requires a non-empty
        /// CustomerSupportUrl. OnOpenRemoteSupport works the same way with RemoteSupportUrl.
        /// </summary>
        private void OnOpenCustomerSupportPage()
        {
            _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(_AzureAdConfig?.CustomerSupportUrl);
        }

        private void OnOpenRemoteSupport()
        {
            _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(_AzureAdConfig?.RemoteSupportUrl);
        }

        /// <summary>
        /// Nothing happens when the dialog is not confirmed. Otherwise the chosen file path,
        /// description and additional files go to the collector. The result only decides which
        /// notification is shown: any non-null result counts as success and null as failure.
        /// </summary>
        private async void OnCollectSupportData()
        {
            var collectSupportDataDialog = _SuiteDialogService.CreateCollectSupportDataDialog();
            if (collectSupportDataDialog.ShowModal())
            {
                object item = await _SupportDataCollectorService
                   .CollectDataAsync(collectSupportDataDialog.FilePath,
                                      collectSupportDataDialog.Description,
                                      collectSupportDataDialog.AdditionalFiles)
                   .ConfigureAwait(false);
                if (item != null)
                {
                    _NotificationService.AddNotification(new NotificationData(
                                                          NotificationType.Success,
                                                          new ResourcesSerializableLocalizationData(LocalizationKey.PCU_EC_COLLECT_MESSAGE), null), true);
                }
                else
                {
                    _NotificationService.AddNotification(new NotificationData(
                                                          NotificationType.Error,
                                                          new ResourcesSerializableLocalizationData(LocalizationKey.PCU_EC_COLLECT_FAILED_MESSAGE), null), true);
                }
            }
        }

        public ICommand CollectSupportDataCommand { get; }
        public ICommand RemoteSupportCommand { get; }
        /// <summary>
        /// Read straight from the collector with no backing field. That is why the collector's
        /// change event has to be forwarded as a notification for this property.
        /// </summary>
        public bool IsCollectingSupportData => _SupportDataCollectorService.IsCollectingSupportData;
        public ICommand CustomerSupportPageCommand { get; }
        public string DeviceModel
        {
            get
            {
                // Joining with a space means two null or empty parts give " ", which
                // IsNullOrWhiteSpace treats as missing and maps to the localized unknown text. A
                // manufacturer "X" with no model still yields "X ".
                string text = _WmiService.Manufacturer + " " + _WmiService.Model;
                return !string.IsNullOrWhiteSpace(text)
                    ? text
                    : ResourcesLocalization.Localize(LocalizationKey.COMMON_UNKNOWN);
            }
        }

        /// <summary>
        /// Only a null caption falls back to the unknown text; an empty caption is returned as it
        /// is.
        /// </summary>
        public string OperatingSystem => _WmiService.OsCaption ?? ResourcesLocalization.Localize(LocalizationKey.COMMON_UNKNOWN);

        public string DeviceType
        {
            get
            {
                // A non-empty BIOS serial number takes precedence. The getter also sets
                // DeviceTypeHeader and raises its change notification, so the header matches the
                // shown value only once DeviceType has been read.
                if (!string.IsNullOrEmpty(_WmiService.BiosSerialNumber))
                {
                    DeviceTypeHeader = ResourcesLocalization.Localize(LocalizationKey.PCU_EC_SUPPORT_STEP_SERIAL);
                    OnPropertyChanged(nameof(DeviceTypeHeader));
                    return _WmiService.BiosSerialNumber;
                }

                DeviceTypeHeader = ResourcesLocalization.Localize(LocalizationKey.PCU_EC_SUPPORT_STEP_ASSET_TAG);
                OnPropertyChanged(nameof(DeviceTypeHeader));
                // Without a serial number the system type is shown: Desktop maps to the unknown
                // text, MobileDevice to the laptop text, and every other value to the mobile text.
                return _WmiService.PcSystemType switch
                {
                    ComputerSystemType.Desktop => ResourcesLocalization.Localize(LocalizationKey.COMMON_UNKNOWN),
                    ComputerSystemType.MobileDevice => ResourcesLocalization.Localize(LocalizationKey.PCU_EC_SUPPORT_STEP_LAPTOP),
                    _ => ResourcesLocalization.Localize(LocalizationKey.PCU_EC_SUPPORT_STEP_MOBILE)
                };
            }
        }

        /// <summary>
        /// Assigned only inside the DeviceType getter, so it stays null until that property is
        /// first read.
        /// </summary>
        public string DeviceTypeHeader { get; private set; }
    }
}
