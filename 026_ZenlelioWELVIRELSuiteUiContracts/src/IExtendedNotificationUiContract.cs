using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// One notification of the notification center.
    /// </summary>
    public interface IExtendedNotificationUiContract : INotifyPropertyChanged
    {
        bool IsRead { get; }
    }
}
