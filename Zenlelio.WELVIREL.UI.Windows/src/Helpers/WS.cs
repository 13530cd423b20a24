/*
 * Style bits of a window, combined by bitwise OR.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Window styles (GWL_STYLE).
    /// </summary>
    [Flags]
    internal enum WS : uint
    {
        OVERLAPPED = 0x00000000,
        MAXIMIZEBOX = 0x00010000,
        MINIMIZEBOX = 0x00020000,
        THICKFRAME = 0x00040000,
        SYSMENU = 0x00080000,
        /// <summary>
        /// CAPTION holds two bits, so test it with (style &amp; CAPTION) == CAPTION, because a
        /// nonzero test also passes when only one of them is set.
        /// </summary>
        CAPTION = 0x00C00000,
        MAXIMIZE = 0x01000000,
        MINIMIZE = 0x20000000,
        POPUP = 0x80000000
    }
}
