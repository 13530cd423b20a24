using System;
using System.Security;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal partial class WindowSizeManager
    {
        /// <summary>
        /// Message hook of the registered window: routes the non-client messages to their handlers;
        /// all others stay unhandled.
        /// </summary>
        [SecurityCritical]
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((WM)msg)
            {
                case WM.GETMINMAXINFO:
                    return HandleGetMinMaxInfo(lParam, ref handled);
                case WM.NCACTIVATE:
                    return HandleNcActivate(wParam, ref handled);
                case WM.NCCALCSIZE:
                    return HandleNcCalcSize(wParam, lParam, ref handled);
                case WM.NCHITTEST:
                    return HandleNcHitTest(lParam, ref handled);
                default:
                    return IntPtr.Zero;
            }
        }
    }
}
