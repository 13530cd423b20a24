/*
 * Flags combined by bitwise OR into the value a WM_NCCALCSIZE handler returns.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Results of WM_NCCALCSIZE.
    /// </summary>
    [Flags]
    internal enum WVR
    {
        ALIGNTOP = 0x0010,
        ALIGNLEFT = 0x0020,
        ALIGNBOTTOM = 0x0040,
        ALIGNRIGHT = 0x0080,
        HREDRAW = 0x0100,
        VREDRAW = 0x0200,
        REDRAW = HREDRAW | VREDRAW,
        /// <summary>
        /// Tells the system that the handler filled the valid-area rectangles in the message
        /// parameters.
        /// </summary>
        VALIDRECTS = 0x0400
    }
}
