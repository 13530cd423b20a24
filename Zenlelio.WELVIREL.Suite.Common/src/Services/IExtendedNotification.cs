/*
 * Extends the base notification with a timestamp, context, reason, actions and persistence rule.
 * Among these members, only IsRead, IsPinned and IsHidden have setters.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

public interface IExtendedNotification : IBaseNotification, INotifyPropertyChanged
{
    DateTime Timestamp { get; }
    NotificationContext Context { get; }
    NotificationReason Reason { get; }

    bool IsRead { get; set; }
    bool IsPinned { get; set; }

    IReadOnlyList<NotificationAction> NotificationActions { get; }

    NotificationPersistenceRule PersistenceRule { get; }

    bool IsHidden { get; set; }
}
