/*
 * Disposable contract for system notifications that are added by id and group and removed singly
 * or by group, with nested action data, dismissal reasons and delegate types for the activation,
 * action and dismissal events.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services;

public interface ISystemNotificationServiceContract : IDisposable
{
    event SystemNotificationActivatedDelegate? Activated;
    event SystemNotificationActionActivatedDelegate? ActionActivated;
    event SystemToastNotificationDismissedDelegate? Dismissed;

    /// <summary>
    /// Because actions is a params array, callers may pass none or several.
    /// </summary>
    void AddNotification(string id, string group, NotificationType type, Base.ILocalizationData caption, Base.ILocalizationData instruction, bool isSilent, params SystemNotificationActionData[] actions);
    void RemoveNotification(string id);
    void RemoveNotificationGroup(string group);

    public readonly record struct SystemNotificationActionData(Base.ILocalizationData Caption, string Id);

    public enum NotificationDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut
    }

    /// <summary>
    /// Each handler must assign the out parameter preserveNotification; with several handlers
    /// attached, the raiser sees the last assigned value.
    /// </summary>
    public delegate void SystemNotificationActionActivatedDelegate(string notificationId, string actionId, out bool preserveNotification);
    public delegate void SystemNotificationActivatedDelegate(string notificationId, out bool preserveNotification);
    public delegate void SystemToastNotificationDismissedDelegate(string notificationId, NotificationDismissalReason reason);
}
