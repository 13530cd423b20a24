/*
 * Contract for showing and hiding an IToastNotification on screen.
 */
namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

internal interface IToastNotifier
{
    void Show(IToastNotification notification);
    void Hide(IToastNotification notification);
}
