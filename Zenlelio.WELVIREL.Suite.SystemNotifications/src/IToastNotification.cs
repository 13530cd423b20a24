/*
 * A disposable notification identified by Id and Group, exposing its XML and silent flag, and
 * raising Activated, Dismissed or Failed with itself as the first argument.
 */
using System;

using ISystemNotificationServiceContract = Zenlelio.WELVIREL.Suite.Common.Services.ISystemNotificationServiceContract;

namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

internal interface IToastNotification : IDisposable
{
    event Action<IToastNotification, string> Activated;
    event Action<IToastNotification, ISystemNotificationServiceContract.NotificationDismissalReason> Dismissed;
    event Action<IToastNotification, Exception> Failed;

    string Id { get; }
    string Group { get; }
    string XmlContent { get; }
    bool IsSilent { get; }
}
