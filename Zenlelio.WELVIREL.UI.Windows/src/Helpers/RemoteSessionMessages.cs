/*
 * Session change window message with value 0x2B1, for windows registered for notifications.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum RemoteSessionMessages
    {
        WM_WTSSESSION_CHANGE = 0x2B1,
    }
}
