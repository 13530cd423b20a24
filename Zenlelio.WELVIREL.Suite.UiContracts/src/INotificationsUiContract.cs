using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (NotificationsViewModel).
    /// </summary>
    public interface INotificationsUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        IReadOnlyObservableCollection<IUINotification> Notifications { get; }

        Action<IUINotification> ExpiredNotificationAction { get; }
    }
}
