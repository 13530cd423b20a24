using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// One notification of the notification center.
    /// </summary>
    public interface IExtendedNotificationUiContract : INotifyPropertyChanged
    {
        bool IsRead { get; }

        ILocalizationData Caption { get; }

        ILocalizationData Instruction { get; }

        DateTime Timestamp { get; }

        IReadOnlyList<INotificationActionUiContract> NotificationActions { get; }
    }
}
