using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// One item of the notification center: wraps an <see cref="IExtendedNotification"/> of the
    /// notification service, follows its read state, and offers its actions as buttons.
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
            ISimpleComponentModelServiceContract simpleComponentModelService,
            IUIWeakEventListenerService weakEventListenerService)
        {
            Notification = notification ?? throw new ArgumentNullException(nameof(notification));
            NotificationActions = (notification.NotificationActions ?? [])
                .Select(action => new NotificationActionViewModel(action, notificationCenter, simpleComponentModelService))
                .ToArray();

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

        #endregion Properties
    }
}
