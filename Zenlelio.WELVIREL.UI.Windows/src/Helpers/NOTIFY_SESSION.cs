/*
 * Session notification scope: this session only (0) or all sessions (1).
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum NOTIFY_SESSION
    {
        NOTIFY_FOR_THIS_SESSION = 0,
        NOTIFY_FOR_ALL_SESSIONS,
    }
}
