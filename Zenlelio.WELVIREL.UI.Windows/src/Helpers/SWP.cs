/*
 * Bit flags combined with | for SetWindowPos. DRAWFRAME and FRAMECHANGED share 0x0020, so either
 * name sets the same bit.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// SetWindowPos flags.
    /// </summary>
    [Flags]
    internal enum SWP : uint
    {
        NOSIZE = 0x0001,
        NOMOVE = 0x0002,
        NOZORDER = 0x0004,
        NOREDRAW = 0x0008,
        NOACTIVATE = 0x0010,
        DRAWFRAME = 0x0020,
        FRAMECHANGED = 0x0020,
        SHOWWINDOW = 0x0040,
        HIDEWINDOW = 0x0080,
        NOCOPYBITS = 0x0100,
        NOOWNERZORDER = 0x0200,
        NOSENDCHANGING = 0x0400
    }
}
