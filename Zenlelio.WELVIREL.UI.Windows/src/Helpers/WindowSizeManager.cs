/*
 * Makes a borderless UIWindow behave like a native framed window by hooking its HwndSource and
 * answering non-client window messages: maximize bounds, non-client size calculation, activation
 * painting and hit testing for move and resize. Only one window can be registered at a time;
 * RegisterWindow stores the handle, source and window, and Unregister clears all three so another
 * window can be registered. The handlers leave a message unhandled for unsupported window modes,
 * but only when running on the application's dispatcher. Every native call goes through
 * INativeMethods, which the internal constructor lets callers replace.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal partial class WindowSizeManager : IWindowSizeManager
    {
        /// <summary>
        /// All Win32 calls go through this, so the handlers can run against a substitute in the
        /// internal constructor.
        /// </summary>
        private readonly INativeMethods      _NativeMethods;
        [SecurityCritical]
        private          HwndSource          _HwndSource;
        /// <summary>
        /// Non-null exactly while a window is registered; RegisterWindow and Unregister both check
        /// it to enforce one window at a time.
        /// </summary>
        private          UIWindow            _Window;

        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily", Justification = "Only on some configurations is this not redundant.")]
        [SecurityCritical]
        private          IntPtr              _WindowHandle = IntPtr.Zero;

        /// <summary>
        /// Resize band width in logical units on every side; HitTestNca compares it against logical
        /// (DPI-scaled) coordinates, not device pixels.
        /// </summary>
        private readonly Thickness _ResizeBorderThickness = new Thickness(8);
        
        /// <summary>
        /// DRAWFRAME together with NOMOVE, NOSIZE and NOZORDER asks Windows to recalculate and
        /// redraw the frame without moving, resizing or reordering the window.
        /// </summary>
        private const    SWP _SWP_FLAGS                   = SWP.DRAWFRAME | 
                                                            SWP.NOACTIVATE | 
                                                            SWP.NOMOVE | 
                                                            SWP.NOOWNERZORDER | 
                                                            SWP.NOSIZE | 
                                                            SWP.NOZORDER;

        /// <summary>
        /// Indexed [row, column], where row 0/1/2 is top band/middle/bottom band and column 0/1/2
        /// is left band/middle/right band; [1,1] is the client area.
        /// </summary>
        private static readonly HT[,] _HitTestBorders = new[,]
                                                        {
                                                            { HT.TOPLEFT,    HT.TOP,      HT.TOPRIGHT    },
                                                            { HT.LEFT,       HT.CLIENT,   HT.RIGHT       },
                                                            { HT.BOTTOMLEFT, HT.BOTTOM,   HT.BOTTOMRIGHT }
                                                        };

        public WindowSizeManager()
        {
            _NativeMethods = new NativeMethods();
        }

        internal WindowSizeManager(INativeMethods nativeMethods)
        {
            _NativeMethods = nativeMethods;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Unregister clears _Window, so calling Dispose again afterwards does nothing.
            if (_Window != null)
            {
                Unregister();
            }
        }

        /// <inheritdoc />
        public void RegisterWindow(UIWindow window)
        {
            if (_Window != null)
            {
                throw new InvalidOperationException("You have to unregister the previously registered window to register a new one.");
            }

            // The window needs its native handle already; if FromHwnd yields no source, no hook is
            // added and UpdateFrameState returns early, yet the window still counts as registered.
            _WindowHandle = new WindowInteropHelper(window).Handle;
            _HwndSource   = HwndSource.FromHwnd(_WindowHandle);
            _HwndSource?.AddHook(WindowProc);
            _Window = window;

            // Forcing a frame change right away makes Windows send a fresh size calculation, so
            // the custom non-client handling takes effect without waiting for a resize.
            UpdateFrameState(true);
        }

        /// <inheritdoc />
        public void Unregister()
        {
            // Dispose calls Unregister only when a window is registered, so only a direct call
            // without a registered window throws.
            if (_Window == null)
            {
                throw new InvalidOperationException("You must register a window before calling this method.");
            }

            // The hook is removed before the fields are cleared, so WindowProc gets no further
            // messages for this window.
            _HwndSource?.RemoveHook(WindowProc);
            _HwndSource     = null;
            _Window         = null;
            _WindowHandle   = IntPtr.Zero;
        }

        [SecurityCritical]
        private void UpdateFrameState(bool force)
        {
            // With a zero handle or a missing or disposed source there is no native window to
            // update.
            if (_WindowHandle == IntPtr.Zero || (_HwndSource?.IsDisposed != false))
            {
                // Do not proceed if window is already disposed
                return;
            }

            if (force)
            {
                if (_HwndSource?.IsDisposed != false)
                {
                    return;
                }

                // Zero position and size are ignored because of NOMOVE and NOSIZE; only the
                // frame-changed flag has an effect.
                _NativeMethods.SetWindowPos(_WindowHandle, IntPtr.Zero, 0, 0, 0, 0, _SWP_FLAGS);
            }
        }

        [SecurityCritical]
        private IntPtr HandleGetMinMaxInfo(IntPtr lParam, ref bool handled)
        {
            // For these modes the structure is left to default processing, but only on the
            // application's dispatcher; otherwise the maximize limits below are applied.
            if (IsMainStaThread() && _Window != null && 
                (_Window.Mode == EWindowMode.Application || _Window.Mode == EWindowMode.Undefined || 
                 _Window.Mode == EWindowMode.MessageBox || _Window.Mode == EWindowMode.Wizard))
            {
                return IntPtr.Zero;
            }

            // Maximize position is relative to the monitor's top-left, size is the work area; e.g.
            // monitor Left 1920, WorkArea Left 1920 Right 3840 Bottom 1040 Top 0 gives position
            // (0,0), size 1920x1040.
            MINMAXINFO minMaxInfo = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            
            // Get handle for nearest monitor to this window
            IntPtr monitorContainingApplication = _NativeMethods.MonitorFromWindow(_WindowHandle, 
                                                                                   MonitorOptions.MONITOR_DEFAULTTONEAREST);

            // Get monitor info for the monitor
            MONITORINFO monitorInfo  = _NativeMethods.GetMonitorInfo(monitorContainingApplication);

            // Set position (relative to top/left of display) and size (including non-client area) of a maximized 
            // window. Left and top of WorkArea are relative to overall virtual screen [not useful], Left and top 
            // of Monitor.Monitor are also relative to virtual screen [absolutely useful!]
            minMaxInfo.MaxPosition.X = Math.Abs(monitorInfo.WorkArea.Left - monitorInfo.Monitor.Left);
            minMaxInfo.MaxPosition.Y = Math.Abs(monitorInfo.WorkArea.Top    - monitorInfo.Monitor.Top);
            minMaxInfo.MaxSize.X     = Math.Abs(monitorInfo.WorkArea.Right  - monitorInfo.WorkArea.Left);
            minMaxInfo.MaxSize.Y     = Math.Abs(monitorInfo.WorkArea.Bottom - monitorInfo.WorkArea.Top);

            // Set minimum to resolution of the screen. This means a window can't be resized to be bigger than the 
            // resolution of the screen, but this avoids the window being made big enough to have the close etc 
            // buttons off-screen, which users can't recover from, even by killing the process (because it's not in 
            // their taskbar).
            minMaxInfo.MaxTrackSize.X = minMaxInfo.MaxSize.X;
            minMaxInfo.MaxTrackSize.Y = minMaxInfo.MaxSize.Y;
            // A minimum track size of zero lets the WPF window's own minimum size settings decide
            // how small it can be dragged.
            minMaxInfo.MinTrackSize.X = 0;
            minMaxInfo.MinTrackSize.Y = 0;

            // handled stays false so Windows continues default processing with the edited
            // structure written back into lParam.
            Marshal.StructureToPtr(minMaxInfo, lParam, true);
            handled              = false;

            return IntPtr.Zero;
        }

        [SecurityCritical]
        private IntPtr HandleNcActivate(IntPtr wParam, ref bool handled)
        {
            // MessageBox is accepted here in addition to Application and Undefined.
            if (ShouldSkipWindowMessage(EWindowMode.MessageBox))
            {
                return IntPtr.Zero;
            }

            // Passing -1 as lParam tells DefWindowProc not to repaint the standard non-client
            // area, so the active/inactive switch never draws the native frame over the custom
            // chrome.
            IntPtr result   = _NativeMethods.DefWindowProc(_WindowHandle, WM.NCACTIVATE, wParam, new IntPtr(-1));
            handled         = true;

            return result;
        }

        [SecurityCritical]
        [SuppressMessage("Microsoft.Usage","CA2202:Eventually, the object can be disposed more than once.", 
                         Justification = "This is only to avoid a FXCop/Asmmetri Analyzer bug.")]
        private IntPtr HandleNcCalcSize(IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (ShouldSkipWindowMessage())
            {
                return IntPtr.Zero;
            }

            // Leaving the proposed rectangle unchanged makes the client area cover the whole
            // window, which removes the native frame; the branches below only adjust it for
            // maximized and normal states.
            WindowState windowState = _NativeMethods.GetWindowState(_WindowHandle);

            if ((windowState == WindowState.Maximized) && !_Window.AllowsTransparency)
            {
                IntPtr monitorContainingApplication = _NativeMethods.MonitorFromWindow(_WindowHandle, 
                                                                                       MonitorOptions.MONITOR_DEFAULTTONEAREST);
                MONITORINFO monitorInfo             = _NativeMethods.GetMonitorInfo(monitorContainingApplication);

                // A maximized window would otherwise extend past the monitor edges by its frame
                // width; setting the client rectangle to the work area keeps the content on
                // screen.
                RECT rect = monitorInfo.WorkArea;
                RECT rectStructure = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
                rectStructure.Left   = rect.Left;
                rectStructure.Top    = rect.Top;
                rectStructure.Right  = rect.Right;
                rectStructure.Bottom = rect.Bottom;

                // If monitor does not contain taskbar, do not proceed to adjust the working area
                if (monitorInfo.Monitor.Height == monitorInfo.WorkArea.Height && monitorInfo.Monitor.Width == monitorInfo.WorkArea.Width)
                {
                    AdjustWorkingAreaForAutoHide(monitorContainingApplication, ref rectStructure);
                }

                Marshal.StructureToPtr(rectStructure, lParam, true);
            }
            else if (windowState == WindowState.Normal && ((int)wParam) != 0)
            {
                // Fix for WPF bug where any odd numbered resolution causes black flashing edges to resize and move the 
                // window position by 1px, after which the window renders fine, but appears incorrectly positioned and 
                // sized slighlty bigger than its monitor. Check wParam is 0 to avoid this bug being triggered after we 
                // disable PresentationFramework.dll's normal WM_NCCALCSIZE handler.
                //
                // Bug still exists in .NET Framework 4.6.2, but only when maximized/undocked (possibly also when set
                // to sit above the taskbars etc).
                if (!_Window.AllowsTransparency)
                {
                    RECT rectStructure   = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
                    rectStructure.Bottom = rectStructure.Bottom + 1;
                    Marshal.StructureToPtr(rectStructure, lParam, true);
                }
            }

            handled = true;

            IntPtr nResult = IntPtr.Zero;

            // For the non-zero wParam form, these flags tell Windows the rectangles are valid and
            // that the whole window should be redrawn; for the zero form the result is zero.
            if (((int)wParam) != 0)
            {
                nResult = new IntPtr(     
                                       (long)WVR.VALIDRECTS |
                                       (long)WVR.HREDRAW  | (long)WVR.VREDRAW  | (long)WVR.REDRAW
                                                             );
            }

            return nResult;
        }

        [SecurityCritical]
        private IntPtr HandleNcHitTest(IntPtr lParam, ref bool handled)
        {
            // Unlike the other handlers this skips unsupported modes regardless of thread,
            // returning zero with handled left false.
            if (!IsWindowModeSupported(EWindowMode.MessageBox))
            {
                return IntPtr.Zero;
            }

            DpiScale dpi                     = DpiHelper.GetDpi(_Window);
            Point    mousePosition           = GetPoint(lParam);
            RECT     rcWindow                = _NativeMethods.GetWindowRect(_WindowHandle);
            Thickness margin                 = _Window.Margin;
            // Removes the window's Margin from the screen rectangle so the hit-test area matches
            // the visible content.
            Rect     windowPositionUnscaled  = new Rect(rcWindow.Left   + margin.Left,
                                                        rcWindow.Top    + margin.Top, 
                                                        rcWindow.Width  - margin.Left - margin.Right,
                                                        rcWindow.Height - margin.Top  - margin.Bottom);
            var      mouseTopLeftRelative    = mousePosition;
            // InputHitTest needs coordinates relative to the window and in logical units, so the
            // mouse point is shifted to the window's top-left and then DPI-scaled.
            mouseTopLeftRelative.Offset(-windowPositionUnscaled.X, -windowPositionUnscaled.Y);
            Point mousePositionLogical = DpiHelper.DevicePixelsToLogical(mouseTopLeftRelative, dpi.DpiScaleX, dpi.DpiScaleY);
            IInputElement inputElement = _Window.InputHitTest(mousePositionLogical);

            if (inputElement != null)
            {
                // Elements marked as hit-test visible in chrome report CLIENT so clicks reach them
                // even inside the caption or border band.
                if (WindowChrome.GetIsHitTestVisibleInChrome(inputElement))
                {
                    handled = true;

                    return new IntPtr((int)HT.CLIENT);
                }

                ResizeGripDirection direction = WindowChrome.GetResizeGripDirection(inputElement);
                if (direction != ResizeGripDirection.None)
                {
                    handled = true;

                    return new IntPtr((int)GetHtFromResizeGripDirection(direction));
                }
            }

            // Without a matching element, the band test runs on screen coordinates converted to
            // logical units for both the rectangle and the point.
            HT result = HitTestNca(DpiHelper.DeviceRectToLogical(windowPositionUnscaled, dpi.DpiScaleX, dpi.DpiScaleY),
                                   DpiHelper.DevicePixelsToLogical(mousePosition, dpi.DpiScaleX, dpi.DpiScaleY));
            handled = true;

            return new IntPtr((int)result);
        }

        private void AdjustWorkingAreaForAutoHide(IntPtr monitorContainingApplication, ref RECT rect)
        {
            // Returns without change when no taskbar is found on this monitor.
            IntPtr hwnd = _NativeMethods.GetTaskBarHandleForMonitor(monitorContainingApplication);

            if (hwnd == IntPtr.Zero)
            {
                return;
            }

            APPBARDATA abd = new APPBARDATA();
            abd.cbSize = Marshal.SizeOf(abd);
            abd.hWnd   = hwnd;

            // ABM_GETTASKBARPOS fills uEdge, which the switch below reads; a non-zero ABM_GETSTATE
            // result counts as auto-hide. An unrecognised edge leaves the rectangle unchanged.
            _NativeMethods.SHAppBarMessage(ABMsg.ABM_GETTASKBARPOS, ref abd);
            bool autoHide = Convert.ToBoolean(_NativeMethods.SHAppBarMessage(ABMsg.ABM_GETSTATE, ref abd).ToInt32());

            if (!autoHide)
            {
                return;
            }

            // Leave 2px free at the edge to prevent hiding taskbars
            switch (abd.uEdge)
            {
                case (int)ABEdge.ABE_LEFT:
                    rect.Left += 2;
                    break;
                case (int)ABEdge.ABE_RIGHT:
                    rect.Right -= 2;
                    break;
                case (int)ABEdge.ABE_TOP:
                    rect.Top += 2;
                    break;
                case (int)ABEdge.ABE_BOTTOM:
                    rect.Bottom -= 2;
                    break;
            }
        }

        private static Point GetPoint(IntPtr ptr)
        {
            // The low 32 bits hold the packed coordinates; the cast to uint drops the upper half
            // on 64-bit processes.
            uint dwValue = (uint)(Environment.Is64BitProcess ? ptr.ToInt64() : ptr.ToInt32());

            // Avoid using the User32 GetXValue macros, doing math on a signed int16 with bitmath is error-prone and doesn't work for secondary monitors with negative positions.
            short x = (short)(dwValue & 0xffff);
            // The cast to short keeps each half signed; e.g. 0x0064FFF6 yields x = -10, y = 100,
            // as on a monitor left of the primary one.
            short y = (short)(dwValue >> 16);
            return new Point(x, y);
        }

        private HT GetHtFromResizeGripDirection(ResizeGripDirection direction)
        {
            // In right-to-left layout the element's left and right are mirrored on screen, so
            // horizontal directions are swapped; top and bottom stay as they are.
            bool isRtl = _Window.FlowDirection == FlowDirection.RightToLeft;
            return direction switch
            {
                ResizeGripDirection.Bottom      => HT.BOTTOM,
                ResizeGripDirection.BottomLeft  => isRtl ? HT.BOTTOMRIGHT : HT.BOTTOMLEFT,
                ResizeGripDirection.BottomRight => isRtl ? HT.BOTTOMLEFT  : HT.BOTTOMRIGHT,
                ResizeGripDirection.Left        => isRtl ? HT.RIGHT       : HT.LEFT,
                ResizeGripDirection.Right       => isRtl ? HT.LEFT        : HT.RIGHT,
                ResizeGripDirection.Top         => HT.TOP,
                ResizeGripDirection.TopLeft     => isRtl ? HT.TOPRIGHT    : HT.TOPLEFT,
                ResizeGripDirection.TopRight    => isRtl ? HT.TOPLEFT     : HT.TOPRIGHT,
                _ => HT.NOWHERE
            };
        }

        private HT HitTestNca(Rect windowPosition, Point mousePosition)
        {
            // Starts at the client cell [1,1]; a maximized window keeps it and is never reported
            // as a resize border or caption.
            int row               = 1;
            int column            = 1;
            bool onResizeBorder   = false;
            WindowState formState = _NativeMethods.GetWindowState(_WindowHandle);

            if (formState != WindowState.Maximized)
            {
                // Example: rect Left 100, Top 100, 800x600 with an 8-unit border; point (103,104)
                // gives row 0, column 0 (TOPLEFT), and (895,300) gives row 1, column 2 (RIGHT).
                if (mousePosition.Y >= windowPosition.Top && mousePosition.Y < (windowPosition.Top + _ResizeBorderThickness.Top))
                {
                    onResizeBorder = mousePosition.Y < (windowPosition.Top + _ResizeBorderThickness.Top);
                    row            = 0;
                }
                else if (mousePosition.Y < windowPosition.Bottom && mousePosition.Y >= (windowPosition.Bottom - (int)_ResizeBorderThickness.Bottom))
                {
                    row = 2;
                }

                if (mousePosition.X >= windowPosition.Left && mousePosition.X < (windowPosition.Left + (int)_ResizeBorderThickness.Left))
                {
                    column = 0;
                }
                else if (mousePosition.X < windowPosition.Right && mousePosition.X >= (windowPosition.Right - _ResizeBorderThickness.Right))
                {
                    column = 2;
                }

                if (row == 0 && column != 1 && !onResizeBorder)
                {
                    row = 1;
                }
            }

            HT result = _HitTestBorders[row, column];
            // The top band is reported as CAPTION instead of TOP when it isn't flagged as resize
            // border, letting the window be dragged.
            if ((result == HT.TOP) && !onResizeBorder)
            {
                result = HT.CAPTION;
            }

            return result;
        }

        private bool ShouldSkipWindowMessage(EWindowMode? additionalValidMode = null)
        {
            // Skips only for a registered window on the application's dispatcher whose mode is
            // unsupported.
            return _Window != null && IsMainStaThread() && !IsWindowModeSupported(additionalValidMode);
        }

        private bool IsWindowModeSupported(EWindowMode? additionalValidMode = null)
        {
            if (_Window == null)
            {
                return false;
            }

            // A null additionalValidMode never equals a mode value, so only Application and
            // Undefined pass then.
            return _Window.Mode == EWindowMode.Application || _Window.Mode == EWindowMode.Undefined || (_Window.Mode == additionalValidMode);
        }

        private bool IsMainStaThread()
        {
            // With no current Application this compares null against the window's dispatcher and
            // returns false, so the dispatcher-based skips don't apply.
            return Application.Current?.Dispatcher == _Window.Dispatcher;
        }
    }
}
