/*
 * Receives a notification activation as an instance id, an id and an action id.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISystemNotificationServiceExContract
    {
        void NotificationActivated(string instanceId, string id, string actionId);
    }
}
