namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (NotificationOverlayViewModel).
    /// </summary>
    public interface INotificationOverlayUiContract
    {
        INotificationsUiContract Notifications { get; }
    }
}
