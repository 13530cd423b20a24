namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (NotificationOverlayViewModel).
    /// </summary>
    public interface INotificationOverlayUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        INotificationsUiContract Notifications { get; }
    }
}
