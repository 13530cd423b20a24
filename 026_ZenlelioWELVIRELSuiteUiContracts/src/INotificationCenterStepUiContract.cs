using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between the notification center step and its view: the list of notifications,
    /// the one shown in detail and the pop-up that shows it.
    /// </summary>
    public interface INotificationCenterStepUiContract : IStep, IMainAreaItem
    {
        IReadOnlyObservableCollection<IExtendedNotificationUiContract> NotificationCenterItems { get; }

        IExtendedNotificationUiContract SelectedNotification { get; }

        bool ShowOnlyUnread { get; }

        bool IsPopupOpen { get; set; }

        ICommand CloseDetailsCommand { get; }

        bool SelectNotification(Guid notificationId);
    }
}
