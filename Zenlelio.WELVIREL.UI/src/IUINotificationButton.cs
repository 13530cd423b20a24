namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A button of a notification; its command gets the notification.
    /// </summary>
    public interface IUINotificationButton : IUIGenericButton<IUINotification>
    {
    } // interface IUINotificationButton

} // namespace Zenlelio.WELVIREL.UI
