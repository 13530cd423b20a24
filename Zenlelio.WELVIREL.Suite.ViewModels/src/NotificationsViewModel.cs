/*
 * Mirrors the notification service's toast items into an observable collection of per-notification
 * view models that the UI shows. The constructor subscribes to the service's added and removed
 * events and then replays the items already present; each handler builds or drops the item view
 * model on the main thread. Each item localizes its caption, instruction and buttons from the
 * settings service, and rebuilds them when the culture or the framework-version agreement changes.
 * Opening, deleting or expiring a toast all go through OnExpiredNotification, which removes it
 * from the service and from the local collection. Opening then selects the toast in the
 * notification center, and deleting marks its center entry as read.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Export of <see cref="INotificationsUiContract"/> class.
/// </summary>
[ViewModelExport(typeof(INotificationsUiContract))]
internal class NotificationsViewModel : UIViewModel, INotificationsUiContract
{
    #region Class

    /// <summary>
    /// Wraps one INotification as a toast. It holds the commands shared by the outer view model and
    /// rebuilds its localized text and buttons whenever a registered setting changes.
    /// </summary>
    private class NotificationViewModel : UINotificationViewModel
    {
        #region Constructors

        /// <summary>
        /// The base constructor runs before the null check, so a null notification first gets the
        /// Success icon and is then rejected on the next line. isExtended tells whether a matching
        /// notification-center entry exists, and it decides which buttons appear.
        /// </summary>
        public NotificationViewModel(INotification notification, ICommand<IUINotification> openCommand, ICommand<IUINotification> deleteCommand, ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService, bool isExtended)
            : base(new UINotificationViewModel { Icon = GetIcon(notification?.Type ?? NotificationType.Success) })
        {
            Notification = notification ?? throw new ArgumentNullException("notification");
            _OpenCommand = openCommand ?? throw new ArgumentNullException("openCommand");
            _DeleteCommand = deleteCommand ?? throw new ArgumentNullException("deleteCommand");
            _SettingsService = settingsService ?? throw new ArgumentNullException("settingsService");
            _IsExtended = isExtended;
            _SettingsListeners = weakEventListenerService.CreateWeakPropertyEventListeners();
            // Only FrameworkVersionAgreed and Culture are registered, because these are the only
            // settings that UpdateFromSettings depends on besides the fixed isExtended flag.
            _SettingsListeners.Register([_SettingsService], [nameof(ISettingsServiceContract.FrameworkVersionAgreed), nameof(ISettingsServiceContract.Culture)]);
            _SettingsListeners.PropertyChanged += OnSettingsServicePropertyChanged;
            // Called once here so the caption, instruction and buttons are filled before any
            // settings change arrives.
            UpdateFromSettings();
        }

        #endregion

        #region Methods

        private void OnSettingsServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Either registered property can change the text or the button set, so both trigger a
            // full rebuild; any other name is ignored.
            switch (e.PropertyName)
            {
                case nameof(ISettingsServiceContract.Culture):
                case nameof(ISettingsServiceContract.FrameworkVersionAgreed):
                    UpdateFromSettings();
                    break;
            }
        }

        private void UpdateFromSettings()
        {
            // Falls back to the current UI culture when the settings service has no culture set.
            CultureInfo culture = _SettingsService.CultureInfo ?? CultureInfo.CurrentUICulture;

            Caption = ResourcesLocalization.Localize(Notification!.Caption, culture);
            Instruction = ResourcesLocalization.Localize(Notification!.Instruction, culture);
            // Clearing first makes a rebuild replace the buttons instead of appending a second
            // set.
            Buttons.Clear();

            // An item with a notification-center entry gets view and delete buttons once the
            // framework version is agreed. Otherwise it gets a single OK button that runs the
            // delete command, so dismissing still removes the toast.
            if (_IsExtended && _SettingsService.FrameworkVersionAgreed)
            {
                Buttons.Add(new UINotificationButton(EUIZuiIcons.QUESTIONSVIEW, null, ResourcesLocalization.Localize(LocalizationKey.NOTIFICATION_VIEW_BUTTONCAPTION, culture), _OpenCommand));
                Buttons.Add(new UINotificationButton(EUIZuiIcons.QUESTIONSVIEW, null, ResourcesLocalization.Localize(LocalizationKey.NOTIFICATION_DELETE_BUTTONCAPTION, culture), _DeleteCommand));
            }
            else
            {
                Buttons.Add(new UINotificationButton(ResourcesLocalization.Localize(LocalizationKey.BUTTONTEXT_OK, culture), _DeleteCommand));
            }
        }

        /// <summary>
        /// Information, Warning and Error map to matching icons; any other type, Success included,
        /// gets the success icon.
        /// </summary>
        private static EUIMessageBoxIcon GetIcon(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.Information:
                    return EUIMessageBoxIcon.INFORMATION;

                case NotificationType.Warning:
                    return EUIMessageBoxIcon.WARNING;

                case NotificationType.Error:
                    return EUIMessageBoxIcon.ERROR;

                default:
                    return EUIMessageBoxIcon.SUCCESS;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Kept so the outer view model can match this item by Id against service items and
        /// notification-center items.
        /// </summary>
        internal INotification Notification { get; }

        #endregion

        #region Fields

        private readonly ICommand<IUINotification> _OpenCommand;

        private readonly ICommand<IUINotification> _DeleteCommand;

        private readonly ISettingsServiceContract _SettingsService;

        private readonly bool _IsExtended;
        /// <summary>
        /// Held in a field so the listener set stays referenced by this item.
        /// </summary>
        private readonly IUIWeakPropertyEventListeners _SettingsListeners;

        #endregion
    }

    #endregion

    #region Constructors

    /// <summary>
    ///     Constructor.
    /// </summary>
    [ImportingConstructor]
    public NotificationsViewModel(
        [Import] INotificationServiceExContract notificationService,
        [Import] IMainThreadServiceContract mainThreadService,
        [Import] ISettingsServiceContract settingsService,
        [ViewModelImport(typeof(INotificationCenterStepUiContract))][Import] INotificationCenterStepUiContract notificationCenterStep,
        [Import] IUIWeakEventListenerService uiWeakEventListenerService,
        [Import] ILoggerFactory loggerFactory)
    {
        _NotificationService = notificationService;
        _MainThreadService = mainThreadService;
        _SettingsService = settingsService;
        _NotificationCenterStep = notificationCenterStep;
        _UIWeakEventListenerService = uiWeakEventListenerService;
        _Logger = new Logger<NotificationsViewModel>(loggerFactory);
        // Both commands are created once and shared by every item view model built in
        // OnNotificationServiceItemAdded.
        _OpenCommand = new(OnOpenCommand);
        _DeleteCommand = new(OnDeleteCommand);
        // The UI calls this action when a toast expires; it is the same removal path that the open
        // and delete commands use.
        ExpiredNotificationAction = OnExpiredNotification;

        // The events are hooked before the existing items are read, so later additions and
        // removals go through the same handlers.
        notificationService.NotificationToastItemAdded += OnNotificationServiceItemAdded;
        notificationService.NotificationToastItemRemoved += OnNotificationServiceItemRemoved;

        // Add existing items
        foreach (var notification in notificationService.NotificationToastItems)
        {
            // Existing toasts use the handler for new ones, so they also get their item view
            // models on the main thread.
            OnNotificationServiceItemAdded(notification);
        }

        _Logger.LogTrace("ViewModel is created");
    }

    #endregion

    #region Methods

    private void OnNotificationServiceItemAdded(INotification notification)
    {
        ArgumentNullException.ThrowIfNull(notification);

        // The wrapper is built and added on the main thread because the collection backs the UI;
        // the returned task is discarded, so this handler returns without waiting for it.
        _ = _MainThreadService.CheckAccessAndInvokeAsync(() =>
        {
            // The item counts as extended when the notification center holds an entry with the
            // same Id. For example, a toast with Id 7 gets view and delete buttons only if a
            // center item with Id 7 exists.
            NotificationViewModel itemViewModel = new(notification, _OpenCommand, _DeleteCommand, _SettingsService, _UIWeakEventListenerService, _NotificationService.NotificationCenterItems.Any(extendedNotification => extendedNotification.Id == notification.Id));
            // The log text is rendered in English, independent of the UI culture.
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo("en");
            _Logger.LogInformation("Notification: {notificationType} {caption}: {instruction}", notification.Type, notification.Caption?.GetLocalizedAndFormatted(cultureInfo), notification.Instruction?.GetLocalizedAndFormatted(cultureInfo));
            _Items.Add(itemViewModel);
        }, MainThreadPriority.Normal);
    }

    private void OnNotificationServiceItemRemoved(INotification notification)
    {
        _ = _MainThreadService.CheckAccessAndInvokeAsync(() =>
        {
            // Matching is by notification Id, because the service passes an INotification while
            // the collection holds wrappers.
            NotificationViewModel? viewModel = _Items.FirstOrDefault(viewModel => viewModel.Notification.Id == notification.Id);

            if (viewModel is not null)
            {
                _Items.Remove(viewModel);
            }
        }, MainThreadPriority.Normal);
    }

    private void OnOpenCommand(IUINotification uiNotification)
    {
        // The toast is removed first, so opening it also dismisses it from the service and from
        // the collection.
        OnExpiredNotification(uiNotification);

        NotificationViewModel viewModel = (NotificationViewModel)uiNotification;
        // The popup opens only if the center can select the notification. Otherwise the caption
        // and instruction localization keys are logged, with no_key for text that is not
        // key-based.
        if (_NotificationCenterStep.SelectNotification(viewModel.Notification.Id))
        {
            _NotificationCenterStep.IsPopupOpen = true;
        }
        else
        {
            _Logger.LogDebug("Can not select notification in notification center: {captionKey} {instructionKey}", (viewModel.Notification.Caption as ResourcesSerializableLocalizationData)?.TextFormatKey.ToString() ?? "no_key", (viewModel.Notification.Instruction as ResourcesSerializableLocalizationData)?.TextFormatKey.ToString() ?? "no_key");
        }
    }

    private void OnDeleteCommand(IUINotification uiNotification)
    {
        OnExpiredNotification(uiNotification);

        // Mark the "extended" notification (from the notification center notification feed) as read.
        NotificationViewModel viewModel = (NotificationViewModel)uiNotification;
        // The center entry is looked up by Id; when the toast has no center entry, nothing is
        // marked.
        IExtendedNotification? extendedNotification = _NotificationService.NotificationCenterItems.FirstOrDefault(n => n.Id == viewModel.Notification.Id);

        if (extendedNotification is not null)
        {
            extendedNotification.IsRead = true;
        }
    }

    /// <summary>
    /// Shared removal path for expiry, open and delete. The service drops the toast by Id, and the
    /// local wrapper is removed directly. If the service then raises its removed event, that
    /// handler finds no item with the Id and leaves the collection unchanged.
    /// </summary>
    private void OnExpiredNotification(IUINotification uiNotification)
    {
        NotificationViewModel viewModel = (NotificationViewModel)uiNotification;
        _NotificationService.RemoveNotificationToastItem(viewModel.Notification.Id);
        _ = _Items?.Remove(viewModel);
    }

    #endregion

    #region Properties

    /// <summary>
    ///     Gets the notifications.
    /// </summary>
    public IReadOnlyObservableCollection<IUINotification> Notifications => _Items;

    /// <summary>
    ///     Gets the expired notification action.
    /// </summary>
    public Action<IUINotification> ExpiredNotificationAction { get; }

    #endregion

    #region Fields

    private readonly INotificationServiceExContract _NotificationService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly INotificationCenterStepUiContract _NotificationCenterStep;
    private readonly IUIWeakEventListenerService _UIWeakEventListenerService;
    private readonly ILogger<NotificationsViewModel> _Logger;

    private readonly DelegateCommand<IUINotification> _OpenCommand;

    private readonly DelegateCommand<IUINotification> _DeleteCommand;

    /// <summary>
    /// Exposed read-only through Notifications. It is changed by the added and removed handlers and
    /// by OnExpiredNotification.
    /// </summary>
    private readonly ThreadSafeObservableCollection<NotificationViewModel> _Items = new(null);

    #endregion
}
