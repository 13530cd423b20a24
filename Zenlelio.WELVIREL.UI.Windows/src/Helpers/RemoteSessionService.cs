using System;
using System.Windows;
using System.Windows.Interop;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// For details please do refer to: https://www.codeproject.com/Articles/6357/Remote-Terminal-Detection-using-C
    /// Each window is have a message loop. By connecting to that message loop and sniff the messages that the loop
    /// receives, it can be informed when a remote connections is being requested.
    /// </summary>
    /// <remarks>
    /// By registering notification, we can receive the following message when a connection is remoted.
    /// WM_WTSSESSION_CHANGE
    ///     Flag: WTS_REMOTE_CONNECT Meaning: The remote client has attached to the session.
    ///     Flag: WTS_CONSOLE_CONNECT Meaning: The session has been connected to the console.
    /// </remarks>
    internal partial class RemoteSessionService : IRemoteSessionService
    {
        #region fields

        private const int WTS_CONSOLE_CONNECT = 0x1;
        private const int WTS_REMOTE_CONNECT = 0x3;
        private const int WTS_SESSION_REMOTE_CONTROL = 0x9;

        /// <summary>
        /// Kept after registration, even though the hook is held through the window.
        /// </summary>
        private IntPtr _WindowHandle;
        private Window _VisualRoot;
        private readonly INativeMethods _NativeMethods;
        private bool _IsRemotelyControlled;
        private bool _IsInRemoteSession;

        #endregion fields

        #region events

        public event EventHandler<bool> IsRemotelyControlledChanged;
        public event EventHandler<bool> IsInRemoteSessionChanged;

        #endregion events

        #region construction

        public RemoteSessionService()
        {
            _NativeMethods = new NativeMethods();
            // Not registered, yet.
        }

        internal RemoteSessionService(INativeMethods nativeMethods)
        {
            _NativeMethods = nativeMethods; // Not registered, yet. 
        }

        #endregion construction

        #region public interface

        /// <summary>
        /// Re-registering first detaches from a previous window. Each failure step calls
        /// Unregister, so a false result leaves nothing partly registered.
        /// </summary>
        public bool RegisterWindow(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }
            if (_VisualRoot != null)
            {
                Unregister();
            }
            var hwnd = _NativeMethods.GetWindowHandle(window);
            if (hwnd == IntPtr.Zero)
            {
                Unregister();
                return false;
            }
            if (!_NativeMethods.WTSRegisterSessionNotification(hwnd, NOTIFY_SESSION.NOTIFY_FOR_THIS_SESSION))
            {
                Unregister();
                return false;
            }

            // Subscribe the WM_WTSSESSION_CHANGE Message
            _WindowHandle = hwnd;
            // The handle must be set before this point, so Unregister can undo the session
            // notification if adding the hook fails.
            if (!_NativeMethods.AddHookToHwndSource(window, VisualRootHwndCallback))
            {
                Unregister();
                return false;
            }

            _VisualRoot = window;
            // Update information by calling "GetSystemMetrics(SM_REMOTESESSION)" and 
            // "GetSystemMetrics(SM_REMOTECONTROL)", the reason is if it is currently in a remote connection. 
            IsRemotelyControlled = _NativeMethods.GetSystemMetrics(SystemMetric.SM_REMOTECONTROL) != 0;
            IsInRemoteSession = _NativeMethods.GetSystemMetrics(SystemMetric.SM_REMOTESESSION) != 0;
            return true;
        }

        /// <summary>
        /// Detaches from the registered window: ends the session notification and removes the
        /// message hook.
        /// </summary>
        public void Unregister()
        {
            if (_WindowHandle != IntPtr.Zero)
            {
                _NativeMethods.WTSUnRegisterSessionNotification(_WindowHandle);
                _WindowHandle = IntPtr.Zero;
            }
            if (_VisualRoot != null)
            {
                _NativeMethods.RemoveHookFromHwndSource(_VisualRoot, VisualRootHwndCallback);
                _VisualRoot = null;
            }
        }

        #endregion public interface

        #region helpers

        private IntPtr VisualRootHwndCallback(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
            case (int)RemoteSessionMessages.WM_WTSSESSION_CHANGE:
                switch ((int)wParam)
                {
                case WTS_REMOTE_CONNECT:
                    // That means it has change from current session to a remote session.
                    // Remote Control code should be equal to zero, because it has just the controlled
                    // host, not as a controller.
                    IsInRemoteSession = true;
                    IsRemotelyControlled = _NativeMethods.GetSystemMetrics(SystemMetric.SM_REMOTECONTROL) != 0;
                    break;
                case WTS_CONSOLE_CONNECT:
                    // When it is not in the remote session, the remote control code will also be zero.
                    IsInRemoteSession = false;
                    IsRemotelyControlled = _NativeMethods.GetSystemMetrics(SystemMetric.SM_REMOTECONTROL) != 0;
                    break;
                case WTS_SESSION_REMOTE_CONTROL:
                    IsRemotelyControlled = _NativeMethods.GetSystemMetrics(SystemMetric.SM_REMOTECONTROL) != 0;
                    break;
                }
                break;
            }

            // handled stays false, so other hooks and the window still see the session message.
            return System.IntPtr.Zero;
        }

        #endregion helpers

        #region public properties

        /// <summary>
        /// Return whether the Application is a Remote App or not.
        /// </summary>
        public bool IsRemotelyControlled
        {
            get => _IsRemotelyControlled;
            set
            {
                // The event is raised only on an actual change. The value passed is the new state.
                if (_IsRemotelyControlled != value)
                {
                    _IsRemotelyControlled = value;
                    IsRemotelyControlledChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// This property indicates whether the app is running on a Terminal Server session.
        /// The value of this property may be incorrect if an application launches remote 
        /// sessions (because this property will not be updated).
        /// </summary>
        public bool IsInRemoteSession
        {
            get => _IsInRemoteSession;
            set
            {
                if (_IsInRemoteSession != value)
                {
                    _IsInRemoteSession = value;
                    IsInRemoteSessionChanged?.Invoke(this, value);
                }
            }
        }

        #endregion public properties
    }
}
