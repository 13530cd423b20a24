/*
 * Groups native window operations behind one interface: appbar and taskbar queries, window
 * position, placement, style and messages, monitor and screen lookup, session change notifications
 * and WPF hwnd hooks. Several members return the filled structure directly, so callers need no ref
 * or out buffers.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal interface INativeMethods
    {
        nint SHAppBarMessage(ABMsg message, ref APPBARDATA data);

        void SetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y, int cx, int cy, SWP uFlags);

        nint FindWindow(string className, string lpWindowName);

        WINDOWPLACEMENT GetWindowPlacement(nint hwnd);

        nint MonitorFromWindow(nint hwnd, MonitorOptions dwFlags);

        MONITORINFO GetMonitorInfo(nint hMonitor);

        nint SendMessage(nint hWnd, WM msg, nint wParam, nint lParam);

        RECT GetWindowRect(nint hwnd);

        nint DefWindowProc(nint hWnd, WM msg, nint wParam, nint lParam);

        nint GetTaskBarHandleForMonitor(nint monitor);

        void PostSystemCommand(nint hwnd, SC command);

        TaskBarInfo GetTaskBarInfo();

        /// <summary>
        /// Returns the WPF WindowState type, not a raw Win32 show value.
        /// </summary>
        WindowState GetWindowState(nint hwnd);

        /// <summary>
        /// Uses a Forms Screen and a device path string; GetScreenFromDevicePath takes the same
        /// string form back.
        /// </summary>
        string GetDevicePathFromScreen(Screen screen);

        Screen GetScreenFromDevicePath(string path);

        nint SetWindowLongPtr(nint hWnd, int nIndex, nint dwNewLong);

        nint GetWindowLongPtr(nint hWnd, int nIndex);

        bool SetCursorPos(int x, int y);

        WS GetWindowStyle(nint hWnd);

        WS SetWindowStyle(nint hWnd, WS dwNewLong);

        /// <summary>
        /// Each register call on a handle should be paired with WTSUnRegisterSessionNotification on
        /// that handle.
        /// </summary>
        bool WTSRegisterSessionNotification(nint hWnd, NOTIFY_SESSION dwFlags);

        bool WTSUnRegisterSessionNotification(nint hWnd);

        int GetSystemMetrics(SystemMetric smIndex);

        /// <summary>
        /// These take a WPF Window rather than a handle; the hook methods report success as bool.
        /// </summary>
        nint GetWindowHandle(Window window);

        bool AddHookToHwndSource(Window window, HwndSourceHook hook);

        bool RemoveHookFromHwndSource(Window window, HwndSourceHook hook);

        bool DwmDropShadow(Window window);
    }
}
