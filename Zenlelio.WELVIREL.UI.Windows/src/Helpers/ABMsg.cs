/*
 * Message codes passed to the Windows shell's SHAppBarMessage. The values are the ones the native
 * call expects, so members must keep their numbers.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Appbar messages sent through SHAppBarMessage.
    /// </summary>
    internal enum ABMsg
    {
        ABM_NEW = 0,
        ABM_REMOVE = 1,
        ABM_QUERYPOS = 2,
        ABM_SETPOS = 3,
        ABM_GETSTATE = 4,
        ABM_GETTASKBARPOS = 5,
        ABM_ACTIVATE = 6,
        ABM_GETAUTOHIDEBAR = 7,
        ABM_SETAUTOHIDEBAR = 8,
        ABM_WINDOWPOSCHANGED = 9,
        ABM_SETSTATE = 10
    }
}
