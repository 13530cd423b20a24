using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// Notification center of the main window's secondary menu: the notification service's center
    /// items, newest first, the one shown in detail, the pop-up that shows them, and the commands on
    /// the whole list. Hidden items are left out, as the service raises no added event for them.
    /// </summary>
    [ViewModelExport(typeof(INotificationCenterStepUiContract))]
    internal class NotificationCenterStepViewModel : StepViewModel<INotificationCenterStepUiContract>, INotificationCenterStepUiContract
    {
        #region Fields

        private readonly INotificationServiceExContract _NotificationService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly IUIWeakEventListenerService _WeakEventListenerService;
        private readonly IUIWeakPropertyEventListener _ShowOnlyUnreadListener;
        private readonly ILogger<NotificationCenterStepViewModel> _Logger;

        /// <summary>
        /// Changed only on the main thread, where the view reads it.
        /// </summary>
        private readonly ThreadSafeObservableCollection<ExtendedNotificationViewModel> _Items = new(null);

        private ExtendedNotificationViewModel _SelectedNotification;
        private bool _IsPopupOpen;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public NotificationCenterStepViewModel(
            [Import] INotificationServiceExContract notificationService,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] ISettingsServiceContract settingsService,
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ILoggerFactory loggerFactory,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
            : base(LocalizationKey.NotificationCenter_Header, RegionConstants.NOTIFICATION_CENTER_NAME, SuiteIcons.InfoRound, StepGroup.Secondary,
                   settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
        {
            Index = 360;
            ToolTip = LocalizationKey.NotificationCenter_Tooltip;
            _NotificationService = notificationService;
            _MainThreadService = mainThreadService;
            _SettingsService = settingsService;
            _SimpleComponentModelService = simpleComponentModelService;
            _WeakEventListenerService = weakEventListenerService;
            _Logger = new Logger<NotificationCenterStepViewModel>(loggerFactory);

            // Clicking the menu entry opens the pop-up.
            Command = new DelegateCommand(() => IsPopupOpen = true);
            CloseDetailsCommand = new DelegateCommand(() => SelectedNotification = null);
            ShowOnlyUnreadCommand = new DelegateCommand(() => _SettingsService.ShowOnlyUnreadNotifications = !ShowOnlyUnread);
            MarkAllAsReadCommand = new DelegateCommand(() =>
            {
                foreach (IExtendedNotification notification in _NotificationService.NotificationCenterItems)
                {
                    notification.IsRead = true;
                }
            });
            // While only unread notifications are shown, only those are deleted.
            DeleteAllNotificationsCommand = new DelegateCommand(() => _NotificationService.RemoveAllNotificationCenterItems(ShowOnlyUnread));

            _ShowOnlyUnreadListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _ShowOnlyUnreadListener.PropertyChanged += OnShowOnlyUnreadNotificationsChanged;
            _ShowOnlyUnreadListener.Register(settingsService, nameof(ISettingsServiceContract.ShowOnlyUnreadNotifications));

            notificationService.NotificationCenterItemAdded += OnNotificationCenterItemAdded;
            notificationService.NotificationCenterItemRemoved += OnNotificationCenterItemRemoved;
            notificationService.NotificationCenterItemHighlighted += OnNotificationCenterItemHighlighted;

            // Existing items, oldest first, so that adding each on top keeps the service's order.
            foreach (IExtendedNotification notification in notificationService.NotificationCenterItems.Where(notification => !notification.IsHidden).Reverse())
            {
                OnNotificationCenterItemAdded(notification);
            }

            _Logger.LogTrace("ViewModel is created");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Shows the notification of the given id in detail. False when the center does not hold it.
        /// </summary>
        public bool SelectNotification(Guid notificationId)
        {
            ExtendedNotificationViewModel item = _Items.FirstOrDefault(item => item.Notification.Id == notificationId);
            if (item is null)
            {
                return false;
            }

            SelectedNotification = item;
            return true;
        }

        private void OnNotificationCenterItemAdded(IExtendedNotification notification)
        {
            ArgumentNullException.ThrowIfNull(notification);

            _ = _MainThreadService.CheckAccessAndInvokeAsync(() =>
            {
                // The service is newest first too.
                _Items.Insert(0, new ExtendedNotificationViewModel(notification, this, _NotificationService, _SimpleComponentModelService, _WeakEventListenerService));
            }, MainThreadPriority.Normal);
        }

        private void OnNotificationCenterItemRemoved(IExtendedNotification notification)
        {
            _ = _MainThreadService.CheckAccessAndInvokeAsync(() =>
            {
                // Looked up by Id; the service may raise the removal twice for a hidden item, and
                // the second finds nothing.
                ExtendedNotificationViewModel item = _Items.FirstOrDefault(item => item.Notification.Id == notification.Id);
                if (item is not null)
                {
                    _Items.Remove(item);
                }
            }, MainThreadPriority.Normal);
        }

        /// <summary>
        /// A system notification clicked without a default action: the center opens on it.
        /// </summary>
        private void OnNotificationCenterItemHighlighted(IExtendedNotification notification)
        {
            _ = _MainThreadService.CheckAccessAndInvokeAsync(() =>
            {
                if (SelectNotification(notification.Id))
                {
                    IsPopupOpen = true;
                }
            }, MainThreadPriority.Normal);
        }

        private void OnShowOnlyUnreadNotificationsChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ShowOnlyUnread));
        }

        #endregion Methods

        #region Properties

        public IReadOnlyObservableCollection<IExtendedNotificationUiContract> NotificationCenterItems => _Items;

        public IExtendedNotificationUiContract SelectedNotification
        {
            get => _SelectedNotification;
            // Set by the list's selection as well as by SelectNotification and CloseDetailsCommand.
            set => SetProperty(ref _SelectedNotification, (ExtendedNotificationViewModel)value);
        }

        public bool ShowOnlyUnread => _SettingsService.ShowOnlyUnreadNotifications;

        public bool IsPopupOpen
        {
            get => _IsPopupOpen;
            set => SetProperty(ref _IsPopupOpen, value);
        }

        public ICommand CloseDetailsCommand { get; }

        public ICommand ShowOnlyUnreadCommand { get; }

        public ICommand MarkAllAsReadCommand { get; }

        public ICommand DeleteAllNotificationsCommand { get; }

        #endregion Properties
    }
}
