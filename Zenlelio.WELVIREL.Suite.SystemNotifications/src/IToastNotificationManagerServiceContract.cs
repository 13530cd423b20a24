/*
 * Creates notifiers and notifications, supplies a template XmlDocument, and removes one
 * notification by id and group or clears all for an application.
 */
using Windows.Data.Xml.Dom;

namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

internal interface IToastNotificationManagerServiceContract
{
    IToastNotifier CreateToastNotifier(string applicationId);
    IToastNotification CreateToastNotification(string id, string group, bool isSilent, string xmlContent);

    XmlDocument GetTemplateContent();

    void Remove(string id, string group, string applicationId);
    void Clear(string applicationId);
}
