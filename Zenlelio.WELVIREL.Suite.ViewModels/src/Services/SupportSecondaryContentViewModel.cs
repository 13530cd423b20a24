/*
 * Backs a support panel with two commands: collecting support data into a file, and opening the
 * customer support page in the default browser. Weak property listeners watch the collector's busy
 * flag and the settings' AzureAdConfig. When either changes, the panel refreshes
 * IsCollectingSupportData and the matching command's enabled state on the main thread. Collection
 * shows a modal dialog, passes its file, description and extra files to the collector, and posts
 * an info or warning notification depending on the result. Dispose unregisters both listeners.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(ISupportSecondaryContentUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class SupportSecondaryContentViewModel : UIViewModel, ISupportSecondaryContentUiContract, IDisposable
{
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISupportDataCollectorServiceContract _SupportDataCollectorService;
    private readonly INotificationServiceContract _NotificationService;

    /// <summary>
    /// Weak listeners are used so that the services' property events do not keep this view model
    /// reachable.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _SupportDataListener;
    private readonly IUIWeakPropertyEventListener _SettingsServiceListener;

    [ImportingConstructor]
    public SupportSecondaryContentViewModel([Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher, [Import] ISettingsServiceContract settingsService, [Import] ISuiteDialogServiceContract suiteDialogService, [Import] IMainThreadServiceContract mainThreadService, [Import] ISupportDataCollectorServiceContract supportDataCollectorService, [Import] INotificationServiceContract notificationService, [Import] IUIWeakEventListenerService weakEventListenerService)
    {
        _DefaultApplicationLauncher = defaultApplicationLauncher;
        _SettingsService = settingsService;
        _SuiteDialogService = suiteDialogService;
        _MainThreadService = mainThreadService;
        _SupportDataCollectorService = supportDataCollectorService;
        _NotificationService = notificationService;

        // The collect command is disabled while the collector reports a collection in progress,
        // which stops a second run from starting from this panel.
        CollectSupportDataCommand = new DelegateCommand(OnCollectSupportData, () => !IsCollectingSupportData);
        // The support page command is enabled only while an AzureAdConfig is present.
        OpenCustomerSupportPageCommand = new DelegateCommand(OnOpenCustomerSupportPage, CanOpenCustomerSupportPage);

        _SupportDataListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SupportDataListener.PropertyChanged += OnSupportDataServicePropertyChanged;
        _SupportDataListener.Register(supportDataCollectorService, nameof(ISupportDataCollectorServiceContract.IsCollectingSupportData));

        _SettingsServiceListener =weakEventListenerService.CreateWeakPropertyEventListener();
        _SettingsServiceListener.PropertyChanged += OnSettingsServiceListenerPropertyChanged;
        _SettingsServiceListener.Register(settingsService, nameof(ISettingsServiceContract.AzureAdConfig));

    }

    public void Dispose()
    {
        // Unregistering both listeners stops further callbacks into this instance after disposal.
        _SupportDataListener.Unregister();
        _SettingsServiceListener.Unregister();
    }

    private void OnSettingsServiceListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISettingsServiceContract.AzureAdConfig))
        {
            // The command refresh is routed through the main thread service and is not awaited, so
            // this handler returns without waiting for it.
            _MainThreadService.CheckAccessAndInvokeAsync(() => { ((DelegateCommand)OpenCustomerSupportPageCommand).RaiseCanExecuteChanged();});
        }
    }

    private void OnSupportDataServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISupportDataCollectorServiceContract.IsCollectingSupportData))
        {
            // The property notification and the collect command's enabled state are refreshed
            // together in one main-thread call, so bindings and the command agree.
            _MainThreadService.Invoke(() =>
            {
                OnPropertyChanged(nameof(IsCollectingSupportData));
                ((DelegateCommand)CollectSupportDataCommand).RaiseCanExecuteChanged();
            });
        }
    }

    private bool CanOpenCustomerSupportPage()
    {
        return _SettingsService.AzureAdConfig != null;
    }

    private void OnOpenCustomerSupportPage()
    {
        // The null-conditional passes null as the URL if the config has been removed after the
        // command was enabled.
        _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(_SettingsService.AzureAdConfig?.CustomerSupportUrl);
    }

    /// <summary>
    /// Cancelling the dialog, where ShowModal returns false, does nothing. ConfigureAwait(false)
    /// means the notification is added on whatever thread completes the collection.
    /// </summary>
    private async void OnCollectSupportData()
    {
            var dlg = _SuiteDialogService.CreateCollectSupportDataDialog();

            if (dlg.ShowModal())
            {
                var result = await _SupportDataCollectorService.CollectDataAsync(dlg.FilePath, dlg.Description,
                    dlg.AdditionalFiles).ConfigureAwait(false);
                // A null result counts as failure and produces a warning, and any non-null result
                // counts as success.
                if (result != null)
                {
                    _NotificationService.AddNotification(new NotificationData(NotificationType.Info,
                        new ResourcesSerializableLocalizationData(
                            LocalizationKey.KSupportDataCollectedSuccessful), null), true);
                }
                else
                {
                    _NotificationService.AddNotification(new ExtendedNotificationData(
                        NotificationType.Warning,
                        new ResourcesSerializableLocalizationData(
                            LocalizationKey.KSupportDataCollectionFailed), null), true);
                }
            }
    }

    public ICommand CollectSupportDataCommand { get; }
    public ICommand OpenCustomerSupportPageCommand { get; }
    public bool IsCollectingSupportData => _SupportDataCollectorService.IsCollectingSupportData;

    /// <summary>
    /// The panel is always enabled, since this property has no condition.
    /// </summary>
    public bool IsEnabled => true;
}
