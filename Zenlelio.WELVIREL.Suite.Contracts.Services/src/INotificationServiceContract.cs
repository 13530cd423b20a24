/*
 * Adds notifications and returns a Guid identifying each one; the extended overload takes a
 * nullable flag for removing the toast item.
 */
using System;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface INotificationServiceContract
    {
        Guid AddNotification(NotificationData notificationData, bool removeAutomatically = true);
        Guid AddNotification(ExtendedNotificationData notificationData, bool? removeNotificationToastItemAutomatically = null);
    }
}
