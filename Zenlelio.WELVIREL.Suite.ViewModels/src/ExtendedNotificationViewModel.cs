using System.ComponentModel;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// One item of the notification center: wraps an <see cref="IExtendedNotification"/> of the
    /// notification service, follows its read state, offers its actions as buttons, and marks it
    /// read or unread and deletes it through the service.
    /// </summary>
    internal class ExtendedNotificationViewModel : UIViewModel, IExtendedNotificationUiContract
    {
        #region Fields

        private readonly IUIWeakPropertyEventListener _IsReadListener;

        #endregion Fields

        #region Constructor

        public ExtendedNotificationViewModel(
            IExtendedNotification notification,
            INotificationCenterStepUiContract notificationCenter,
            INotificationServiceExContract notificationService,
            ISimpleComponentModelServiceContract simpleComponentModelService,
            IUIWeakEventListenerService weakEventListenerService)
        {
            Notification = notification ?? throw new ArgumentNullException(nameof(notification));
            NotificationActions = (notification.NotificationActions ?? [])
                .Select(action => new NotificationActionViewModel(action, notificationCenter, simpleComponentModelService))
                .ToArray();
            // The service saves the changed read state; deleting hides a notification whose rule
            // keeps it and drops any other, and the center follows the service's removal event.
            ToggleReadCommand = new DelegateCommand(() => notification.IsRead = !notification.IsRead);
            DeleteCommand = new DelegateCommand(() => notificationService.HideOrDeleteNotificationCenterItem(notification.Id));

            // Weak, so the notification kept by the service does not keep a removed item alive.
            _IsReadListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _IsReadListener.PropertyChanged += OnNotificationIsReadChanged;
            _IsReadListener.Register(notification, nameof(IExtendedNotification.IsRead));
        }

        #endregion Constructor

        #region Methods

        private void OnNotificationIsReadChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsRead));
        }

        #endregion Methods

        #region Properties

        internal IExtendedNotification Notification { get; }

        public bool IsRead => Notification.IsRead;

        public ILocalizationData Caption => Notification.Caption;

        public ILocalizationData Instruction => Notification.Instruction;

        public DateTime Timestamp => Notification.Timestamp;

        public IReadOnlyList<INotificationActionUiContract> NotificationActions { get; }

        public ICommand ToggleReadCommand { get; }

        public ICommand DeleteCommand { get; }

        #endregion Properties
    }
}
