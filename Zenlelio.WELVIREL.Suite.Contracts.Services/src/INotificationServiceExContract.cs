/*
 * Extends the notification service with toast and notification-center lists, add, remove and
 * highlight events, removal by Guid, bulk removal, a refresh of persistence rules, and an
 * Initialize step tracked by IsInitialized.
 */
using System.Collections.Generic;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface INotificationServiceExContract : INotificationServiceContract
    {
        event System.Action<INotification> NotificationToastItemAdded;
        event System.Action<INotification> NotificationToastItemRemoved;

        event System.Action<IExtendedNotification> NotificationCenterItemAdded;
        event System.Action<IExtendedNotification> NotificationCenterItemRemoved;
        event System.Action<IExtendedNotification> NotificationCenterItemHighlighted;

        void Initialize();

        void RefreshPersistenceRules();

        /// <summary>
        /// The removal methods take a Guid and return a bool.
        /// </summary>
        bool RemoveNotificationToastItem(System.Guid id);

        bool RemoveNotificationCenterItem(System.Guid id);

        bool HideOrDeleteNotificationCenterItem(System.Guid id);

        /// <summary>
        /// When onlyUnread is true, bulk removal is limited to unread items.
        /// </summary>
        void RemoveAllNotificationCenterItems(bool onlyUnread);

        IReadOnlyList<INotification> NotificationToastItems
        {
            get;
        }

        IReadOnlyList<IExtendedNotification> NotificationCenterItems
        {
            get;
        }

        bool IsInitialized
        {
            get;
        }
    }
}
