/*
 * Wraps Win32 calls behind INativeMethods. They cover window placement, position, style and
 * messages; monitor and taskbar lookup; session-change notifications; a DWM frame shadow; and
 * translation between WinForms Screen objects and monitor device paths from the display
 * configuration. Public members mostly forward to private P/Invoke declarations and first fill the
 * size fields the native structures need. The display-path methods share GetActivePaths,
 * GetTargetName and Header: they match a path's source GDI name against a Screen's DeviceName and
 * read the path's target name as the device path. On a miss, lookups return IntPtr.Zero, null or
 * false.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Native window, monitor, taskbar and session calls (user32, shell32, wtsapi32, dwmapi).
    /// </summary>
    internal class NativeMethods : INativeMethods
    {
        /// <summary>
        /// Index passed to Get/SetWindowLong to address the window style; ERROR_SUCCESS is what the
        /// display-config functions return when they succeed.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int ERROR_SUCCESS = 0;

        public nint SHAppBarMessage(ABMsg message, ref APPBARDATA data)
        {
            // cbSize is written on every call, so callers need not set it, and GetTaskBarInfo can
            // reuse one struct for two messages.
            data.cbSize = Marshal.SizeOf<APPBARDATA>();
            return NativeSHAppBarMessage((uint)message, ref data);
        }

        public void SetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y, int cx, int cy, SWP uFlags)
            => NativeSetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);

        public nint FindWindow(string className, string lpWindowName) => NativeFindWindow(className, lpWindowName);

        public WINDOWPLACEMENT GetWindowPlacement(nint hwnd)
        {
            // The native call reads length to know the structure version, so it is set before the
            // call.
            var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf<WINDOWPLACEMENT>() };
            NativeGetWindowPlacement(hwnd, ref placement);
            return placement;
        }

        public nint MonitorFromWindow(nint hwnd, MonitorOptions dwFlags) => NativeMonitorFromWindow(hwnd, dwFlags);

        public MONITORINFO GetMonitorInfo(nint hMonitor)
        {
            var info = new MONITORINFO { Size = Marshal.SizeOf<MONITORINFO>() };
            NativeGetMonitorInfo(hMonitor, ref info);
            return info;
        }

        public nint SendMessage(nint hWnd, WM msg, nint wParam, nint lParam) => NativeSendMessage(hWnd, (uint)msg, wParam, lParam);

        public RECT GetWindowRect(nint hwnd)
        {
            NativeGetWindowRect(hwnd, out RECT rect);
            return rect;
        }

        public nint DefWindowProc(nint hWnd, WM msg, nint wParam, nint lParam) => NativeDefWindowProc(hWnd, (uint)msg, wParam, lParam);

        public nint GetTaskBarHandleForMonitor(nint monitor)
        {
            // The primary taskbar has its own class; the taskbars of further monitors share another.
            nint taskBar = NativeFindWindow("Shell_TrayWnd", null);
            // MONITOR_DEFAULTTONEAREST always yields a monitor handle, so the comparison works for
            // any taskbar position.
            if (taskBar != IntPtr.Zero && NativeMonitorFromWindow(taskBar, MonitorOptions.MONITOR_DEFAULTTONEAREST) == monitor)
            {
                return taskBar;
            }

            nint secondary = IntPtr.Zero;
            // With a zero parent, FindWindowEx searches top-level windows. Passing the last handle
            // found as the start point continues after it, so each secondary taskbar is visited
            // once and the loop ends on zero.
            while ((secondary = NativeFindWindowEx(IntPtr.Zero, secondary, "Shell_SecondaryTrayWnd", null)) != IntPtr.Zero)
            {
                if (NativeMonitorFromWindow(secondary, MonitorOptions.MONITOR_DEFAULTTONEAREST) == monitor)
                {
                    return secondary;
                }
            }

            // Zero when no taskbar window maps to that monitor.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Posting queues WM_SYSCOMMAND, with the command in wParam and lParam zero, and returns
        /// without waiting for the window to act.
        /// </summary>
        public void PostSystemCommand(nint hwnd, SC command) => NativePostMessage(hwnd, (uint)WM.SYSCOMMAND, (int)command, IntPtr.Zero);

        public TaskBarInfo GetTaskBarInfo()
        {
            // Looks up only the primary taskbar, so edge and bounds describe that one.
            var data = new APPBARDATA { hWnd = NativeFindWindow("Shell_TrayWnd", null) };
            SHAppBarMessage(ABMsg.ABM_GETTASKBARPOS, ref data);
            // Bit 0x1 of the ABM_GETSTATE result is the auto-hide flag, and other bits are
            // ignored. Example: a state of 0x3 gives true.
            bool autoHide = Convert.ToBoolean(SHAppBarMessage(ABMsg.ABM_GETSTATE, ref data).ToInt32() & 0x1);
            return new TaskBarInfo { Edge = (ABEdge)data.uEdge, Bounds = data.rc, AutoHide = autoHide };
        }

        public WindowState GetWindowState(nint hwnd)
        {
            // Only these two show commands change the result. A window minimized from the
            // maximized state reports Minimized, and every other value gives Normal.
            const int SW_SHOWMINIMIZED = 2;
            const int SW_SHOWMAXIMIZED = 3;

            return GetWindowPlacement(hwnd).showCmd switch
            {
                SW_SHOWMINIMIZED => WindowState.Minimized,
                SW_SHOWMAXIMIZED => WindowState.Maximized,
                _ => WindowState.Normal
            };
        }

        public string GetDevicePathFromScreen(Screen screen)
        {
            if (screen == null)
            {
                return null;
            }

            // Several active paths can share one source, so the first path whose source matches
            // and whose target name resolves wins.
            foreach (var path in GetActivePaths())
            {
                var sourceName = new DISPLAYCONFIG_SOURCE_DEVICE_NAME();
                sourceName.header = Header(DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME, Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>(), path.sourceInfo.adapterId, path.sourceInfo.id);
                // GDI names are compared ignoring case; a failed name query just skips that path.
                if (DisplayConfigGetDeviceInfo(ref sourceName) != ERROR_SUCCESS ||
                    !string.Equals(sourceName.viewGdiDeviceName, screen.DeviceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var targetName = GetTargetName(path);
                if (targetName != null)
                {
                    return targetName;
                }
            }

            return null;
        }

        public Screen GetScreenFromDevicePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            foreach (var displayPath in GetActivePaths())
            {
                // A path whose target name cannot be read gives null, which never equals the
                // non-empty path checked above.
                if (!string.Equals(GetTargetName(displayPath), path, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var sourceName = new DISPLAYCONFIG_SOURCE_DEVICE_NAME();
                sourceName.header = Header(DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME, Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>(), displayPath.sourceInfo.adapterId, displayPath.sourceInfo.id);
                if (DisplayConfigGetDeviceInfo(ref sourceName) == ERROR_SUCCESS)
                {
                    // Screen.AllScreens is read again for each match; if no screen has that GDI
                    // name, the search moves on to later paths.
                    var screen = Screen.AllScreens.FirstOrDefault(s => string.Equals(s.DeviceName, sourceName.viewGdiDeviceName, StringComparison.OrdinalIgnoreCase));
                    if (screen != null)
                    {
                        return screen;
                    }
                }
            }

            return null;
        }

        public nint SetWindowLongPtr(nint hWnd, int nIndex, nint dwNewLong)
            => IntPtr.Size == 8 ? NativeSetWindowLongPtr64(hWnd, nIndex, dwNewLong) : NativeSetWindowLong32(hWnd, nIndex, (int)dwNewLong);

        public nint GetWindowLongPtr(nint hWnd, int nIndex)
            => IntPtr.Size == 8 ? NativeGetWindowLongPtr64(hWnd, nIndex) : NativeGetWindowLong32(hWnd, nIndex);

        public bool SetCursorPos(int x, int y) => NativeSetCursorPos(x, y);

        /// <summary>
        /// The style occupies the low 32 bits, and casting through long to uint keeps only those.
        /// Example: a returned -2147483648 becomes 0x80000000.
        /// </summary>
        public WS GetWindowStyle(nint hWnd) => (WS)(uint)(long)GetWindowLongPtr(hWnd, GWL_STYLE);

        /// <summary>
        /// Returns the previous style, read the same way as in GetWindowStyle.
        /// </summary>
        public WS SetWindowStyle(nint hWnd, WS dwNewLong) => (WS)(uint)(long)SetWindowLongPtr(hWnd, GWL_STYLE, (nint)(uint)dwNewLong);

        public bool WTSRegisterSessionNotification(nint hWnd, NOTIFY_SESSION dwFlags) => NativeWTSRegisterSessionNotification(hWnd, (int)dwFlags);

        public bool WTSUnRegisterSessionNotification(nint hWnd) => NativeWTSUnRegisterSessionNotification(hWnd);

        public int GetSystemMetrics(SystemMetric smIndex) => NativeGetSystemMetrics((int)smIndex);

        /// <summary>
        /// WindowInteropHelper gives zero until the window's HWND has been created.
        /// </summary>
        public nint GetWindowHandle(Window window) => window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;

        public bool AddHookToHwndSource(Window window, HwndSourceHook hook)
        {
            // Before the window's HWND exists there is no HwndSource, so the hook is not added and
            // false tells the caller to retry later.
            var source = GetHwndSource(window);
            if (source == null)
            {
                return false;
            }

            source.AddHook(hook);
            return true;
        }

        public bool RemoveHookFromHwndSource(Window window, HwndSourceHook hook)
        {
            var source = GetHwndSource(window);
            if (source == null)
            {
                return false;
            }

            source.RemoveHook(hook);
            return true;
        }

        public bool DwmDropShadow(Window window)
        {
            nint handle = GetWindowHandle(window);
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                // Turns non-client rendering on, then extends the DWM frame 1 pixel into each edge
                // so DWM draws its shadow around the window. A nonzero HRESULT from either call
                // gives false.
                const int DWMWA_NCRENDERING_POLICY = 2;
                const int DWMNCRP_ENABLED = 2;
                int policy = DWMNCRP_ENABLED;
                if (DwmSetWindowAttribute(handle, DWMWA_NCRENDERING_POLICY, ref policy, sizeof(int)) != 0)
                {
                    return false;
                }

                var margins = new Margins { Left = 1, Right = 1, Top = 1, Bottom = 1 };
                return DwmExtendFrameIntoClientArea(handle, ref margins) == 0;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }

        private static HwndSource GetHwndSource(Window window)
        {
            // Same lookup as GetWindowHandle, kept static for the hook methods.
            nint handle = window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
            return handle == IntPtr.Zero ? null : HwndSource.FromHwnd(handle);
        }

        /// <summary>
        /// DisplayConfigGetDeviceInfo reads this header to find the request type and buffer size,
        /// so size must match the struct passed.
        /// </summary>
        private static DISPLAYCONFIG_DEVICE_INFO_HEADER Header(DISPLAYCONFIG_DEVICE_INFO_TYPE type, int size, LUID adapterId, uint id)
            => new DISPLAYCONFIG_DEVICE_INFO_HEADER { type = type, size = (uint)size, adapterId = adapterId, id = id };

        private static string GetTargetName(DISPLAYCONFIG_PATH_INFO path)
        {
            var targetName = new DISPLAYCONFIG_TARGET_DEVICE_NAME();
            targetName.header = Header(DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME, Marshal.SizeOf<DISPLAYCONFIG_TARGET_DEVICE_NAME>(), path.targetInfo.adapterId, path.targetInfo.id);
            // Null on any failure; callers skip such paths.
            return DisplayConfigGetDeviceInfo(ref targetName) == ERROR_SUCCESS ? targetName.monitorDevicePath : null;
        }

        private static DISPLAYCONFIG_PATH_INFO[] GetActivePaths()
        {
            // The buffer sizes come first so that the arrays for QueryDisplayConfig are large
            // enough; any failure gives an empty array.
            if (GetDisplayConfigBufferSizes(QUERY_DEVICE_CONFIG_FLAGS.QDC_ONLY_ACTIVE_PATHS, out uint pathCount, out uint modeCount) != ERROR_SUCCESS)
            {
                return Array.Empty<DISPLAYCONFIG_PATH_INFO>();
            }

            var paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
            var modes = new DISPLAYCONFIG_MODE_INFO[modeCount];
            // On success pathCount is updated to the number of paths actually written.
            if (QueryDisplayConfig(QUERY_DEVICE_CONFIG_FLAGS.QDC_ONLY_ACTIVE_PATHS, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero) != ERROR_SUCCESS)
            {
                return Array.Empty<DISPLAYCONFIG_PATH_INFO>();
            }

            // Trims the array to that count, so unused zeroed entries never reach callers.
            return paths.Take((int)pathCount).ToArray();
        }

        [DllImport("shell32.dll", EntryPoint = "SHAppBarMessage")]
        private static extern nint NativeSHAppBarMessage(uint dwMessage, ref APPBARDATA pData);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
        private static extern bool NativeSetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y, int cx, int cy, SWP uFlags);

        [DllImport("user32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode)]
        private static extern nint NativeFindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowExW", CharSet = CharSet.Unicode)]
        private static extern nint NativeFindWindowEx(nint hWndParent, nint hWndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
        private static extern bool NativeGetWindowPlacement(nint hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
        private static extern nint NativeMonitorFromWindow(nint hwnd, MonitorOptions dwFlags);

        [DllImport("user32.dll", EntryPoint = "GetMonitorInfoW")]
        private static extern bool NativeGetMonitorInfo(nint hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern nint NativeSendMessage(nint hWnd, uint msg, nint wParam, nint lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern bool NativePostMessage(nint hWnd, uint msg, nint wParam, nint lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool NativeGetWindowRect(nint hWnd, out RECT lpRect);

        [DllImport("user32.dll", EntryPoint = "DefWindowProcW")]
        private static extern nint NativeDefWindowProc(nint hWnd, uint msg, nint wParam, nint lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern nint NativeSetWindowLongPtr64(nint hWnd, int nIndex, nint dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        private static extern int NativeSetWindowLong32(nint hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        private static extern nint NativeGetWindowLongPtr64(nint hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        private static extern int NativeGetWindowLong32(nint hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool NativeSetCursorPos(int x, int y);

        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        private static extern int NativeGetSystemMetrics(int nIndex);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSRegisterSessionNotification")]
        private static extern bool NativeWTSRegisterSessionNotification(nint hWnd, int dwFlags);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSUnRegisterSessionNotification")]
        private static extern bool NativeWTSUnRegisterSessionNotification(nint hWnd);

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(nint hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(nint hWnd, ref Margins pMarInset);

        [DllImport("user32.dll")]
        private static extern int GetDisplayConfigBufferSizes(QUERY_DEVICE_CONFIG_FLAGS flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        [DllImport("user32.dll")]
        private static extern int QueryDisplayConfig(QUERY_DEVICE_CONFIG_FLAGS flags, ref uint numPathArrayElements, [Out] DISPLAYCONFIG_PATH_INFO[] pathInfoArray,
                                                     ref uint numModeInfoArrayElements, [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, nint currentTopologyId);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME deviceName);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName);
    }
}
