using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between the notification center step and its view: the list of notifications,
    /// the one shown in detail, the pop-up that shows it and the commands on the whole list (show
    /// unread only, mark all read, delete all).
    /// </summary>
    public interface INotificationCenterStepUiContract : IStep, IMainAreaItem
    {
        IReadOnlyObservableCollection<IExtendedNotificationUiContract> NotificationCenterItems { get; }

        IExtendedNotificationUiContract SelectedNotification { get; set; }

        bool ShowOnlyUnread { get; }

        bool IsPopupOpen { get; set; }

        ICommand CloseDetailsCommand { get; }

        ICommand ShowOnlyUnreadCommand { get; }

        ICommand MarkAllAsReadCommand { get; }

        ICommand DeleteAllNotificationsCommand { get; }

        bool SelectNotification(Guid notificationId);
    }
}
