using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// One notification of the notification center, with its commands (mark read or unread,
    /// delete).
    /// </summary>
    public interface IExtendedNotificationUiContract : INotifyPropertyChanged
    {
        bool IsRead { get; }

        ILocalizationData Caption { get; }

        ILocalizationData Instruction { get; }

        DateTime Timestamp { get; }

        IReadOnlyList<INotificationActionUiContract> NotificationActions { get; }

        System.Windows.Input.ICommand ToggleReadCommand { get; }

        System.Windows.Input.ICommand DeleteCommand { get; }
    }
}
