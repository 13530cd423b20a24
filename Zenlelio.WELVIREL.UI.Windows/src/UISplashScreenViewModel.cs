/*
 * Splash screen view model. Show or ShowInParallelThread marks it open and hands it to the dialog
 * service's ShowCustomWindow, and the created window comes back through
 * IInverseWindowDependency.Window. If IsUserCanClose is already true at that moment, a mouse press
 * and the Enter or Escape key on the window are wired to Close. Close works in two queued
 * dispatcher steps: at Background priority it unhooks input, hides the window and hooks Closing
 * and Closed; then at ContextIdle priority it actually closes the window and marks it closed. On
 * Closing, the parent window is activated and focused. The _IsClosed and _IsClosing flags stop a
 * repeated Close from starting this again, and every content property shares _SyncObject so other
 * threads can update the text while the splash screen is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UISplashScreenViewModel : UIViewModel<IDialogService>, IDialogAutomationViewModel, IDialogViewModel, IInverseWindowDependency, IUISplashScreenEx, IUISplashScreen
    {
        #region Private Fields

        /// <summary>
        /// Null until the window setter receives one; Close quietly does nothing while it is null.
        /// </summary>
        [AllowNull]
        private UIWindow _Window;

        /// <summary>
        /// The window that WindowOnClosing activates and focuses. It may stay null, and then no
        /// window is activated.
        /// </summary>
        [AllowNull]
        private Window _ParentWindow;

        /// <summary>
        /// True from the start of Close until the window's Closed event fires, which blocks
        /// repeated Close calls in the meantime.
        /// </summary>
        private bool _IsClosing;

        [AllowNull]
        private string _Header;

        [AllowNull]
        private string _Message;

        [AllowNull]
        private string _VersionText;

        [AllowNull]
        private string _CopyrightText;

        /// <summary>
        /// Checked when the window is attached, to decide whether to wire input handlers, and again
        /// by each handler. Turning it on after the window is attached therefore wires nothing, so
        /// it must be set before showing.
        /// </summary>
        private bool _IsUserCanClose;

        [AllowNull]
        private object _BackgroundImage = new Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows;component/Public/DialogService/UISplashScreen/SplashScreenBackground.png");

        private Enum _Icon;

        private bool _ActivateMainWindowOnClose;

        private string _AutomationId = "8EC67699-2194-45FC-A2F1-9B8B14726410";

        /// <summary>
        /// Starts true so a Close before any Show returns without doing anything. Show and
        /// ShowInParallelThread clear it, and the second closing step sets it again.
        /// </summary>
        private bool _IsClosed = true;

        private readonly object _SyncObject = new object();

        private bool _IsShowAnimation = true;

        #endregion

        #region Construction and Destruction

        /// <summary>
        ///  Initializes a new instance of the <see cref="UISplashScreenViewModel"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        public UISplashScreenViewModel(IDialogService dialogService) : base(dialogService)
        {
            ((IInverseWindowDependency)this).Window = null;
        }

        #endregion

        /// <inheritdoc />
        public void Show()
        {
            // Cleared before the window exists; Close still returns early until the window setter
            // has run.
            _IsClosed = false;

            Model.ShowCustomWindow(this, false, ThreadPriority.Normal);
        }

        /// <inheritdoc />
        public void ShowInParallelThread()
        {
            _IsClosed = false;

            Model.ShowCustomWindow(this, true, ThreadPriority.Highest);
        }

        /// <inheritdoc />
        public void Close()
        {
            var windowRef = ((IInverseWindowDependency)this).Window;

            // Every early exit returns silently, so Close can be called repeatedly (for example
            // from both a click and the Escape key) and only the first call while the screen is
            // open starts closing.
            if (windowRef == null || IsClosed || IsClosing)
            {
                return;
            }

            // Set before the asynchronous steps are queued, so a later Close sees it right away
            // and returns.
            IsClosing = true;
            // InvokeAsync queues the work on the window's own thread and returns at once;
            // Background priority lets higher-priority pending dispatcher work run first.
            windowRef.Dispatcher.InvokeAsync(
                () =>
                {
                    // Input handlers are removed before hiding, so later clicks or key presses no
                    // longer reach Close.
                    windowRef.PreviewMouseDown -= WindowOnMouseDown;
                    windowRef.KeyDown -= WindowOnKeyDown;

                    windowRef.Hide();

                    // Hooked here rather than when the window is attached, so the parent
                    // activation and the IsClosing reset happen for closes started through this
                    // method.
                    windowRef.Closed += WindowOnClosed;
                    windowRef.Closing += WindowOnClosing;

                    // The nested InvokeAsync at ContextIdle, a lower priority than Background,
                    // delays the real Close until the dispatcher has finished more urgent queued
                    // work such as input and rendering.
                    windowRef.Dispatcher.InvokeAsync(
                        () =>
                        {
                            // Window.Close raises Closing and then Closed before it returns, so
                            // WindowOnClosing and WindowOnClosed (which clears IsClosing) have
                            // already run when IsClosed is set below.
                            windowRef.Close();

                            IsClosed = true;

                            // Closed is unhooked after the close, while Closing unhooks itself
                            // inside its handler.
                            windowRef.Closed -= WindowOnClosed;
                        },
                        DispatcherPriority.ContextIdle);
                },
                DispatcherPriority.Background);
        }

        /// <summary>
        /// The handler removes itself first, so it fires once per close. The parent is activated
        /// asynchronously on its own dispatcher, which can be a different thread from the splash
        /// window's; with no parent set, nothing happens.
        /// </summary>
        private void WindowOnClosing(object sender, System.EventArgs eventArgs)
        {
            ((Window)sender).Closing -= WindowOnClosing;

            var parentWindow = ((IInverseWindowDependency) this).ParentWindow;

            parentWindow?.Dispatcher?.InvokeAsync(
                () =>
                {
                    parentWindow.Activate();

                    parentWindow.Focus();
                });
        }

        private void WindowOnClosed(object sender, EventArgs eventArgs)
        {
            // Ends the closing phase. Together with IsClosed being set just afterwards, this
            // leaves the model in its closed state, ready for another Show.
            IsClosing = false;
        }

        /// <summary>
        /// Any mouse button counts. Because PreviewMouseDown tunnels from the window down, the
        /// press is seen before a child element can handle it.
        /// </summary>
        private void WindowOnMouseDown(object sender, MouseButtonEventArgs args)
        {
            if (IsUserCanClose)
            {
                Close();
            }
        }

        private void WindowOnKeyDown(object sender, KeyEventArgs args)
        {
            if (IsUserCanClose)
            {
                // Only Enter and Escape close the screen; other keys are ignored.
                if (args.Key == Key.Enter || args.Key == Key.Escape)
                {
                    Close();
                }
            }
        }

        void IDialogViewModel.OnActivated()
        {
        }

        void IDialogViewModel.OnDeactivated()
        {
        }

        void IDialogViewModel.OnClosed()
        {
        }

        bool IDialogViewModel.OnClosing()
        {
            // The view model never vetoes closing.
            return true;
        }

        #region IUISplashScreenEx implementation

        /// <inheritdoc />
        public string Header
        {
            get
            {
                lock (_SyncObject)
                {
                    return _Header;
                }
            }
            set
            {
                // Each content property below reads and writes under _SyncObject and reports its
                // change through SetProperty.
                lock (_SyncObject)
                {
                    SetProperty(ref _Header, value);
                }
            }
        }

        /// <inheritdoc />
        public string Message
        {
            get
            {
                lock (_SyncObject)
                {
                    return _Message;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _Message, value);
                }
            }
        }

        /// <inheritdoc />
        public bool IsShowAnimation
        {
            get
            {
                lock (_SyncObject)
                {
                    return _IsShowAnimation;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _IsShowAnimation, value);
                }
            }
        }

        /// <inheritdoc />
        public string VersionText
        {
            get
            {
                lock (_SyncObject)
                {
                    return _VersionText;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _VersionText, value);
                }
            }
        }

        /// <inheritdoc />
        public string CopyrightText
        {
            get
            {
                lock (_SyncObject)
                {
                    return _CopyrightText;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _CopyrightText, value);
                }
            }
        }

        /// <inheritdoc />
        public bool IsUserCanClose
        {
            get
            {
                lock (_SyncObject)
                {
                    return _IsUserCanClose;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _IsUserCanClose, value);
                }
            }
        }

        /// <inheritdoc />
        public object BackgroundImage
        {
            get
            {
                lock (_SyncObject)
                {
                    return _BackgroundImage;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _BackgroundImage, value);
                }
            }
        }

        /// <inheritdoc />
        public Enum Icon
        {
            get
            {
                lock (_SyncObject)
                {
                    return _Icon;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _Icon, value);
                }
            }
        }
        /// <inheritdoc />
        public bool ActivateMainWindowOnClose
        {
            get
            {
                lock (_SyncObject)
                {
                    return _ActivateMainWindowOnClose;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _ActivateMainWindowOnClose, value);
                }
            }
        }

        /// <inheritdoc />
        public string AutomationId
        {
            get
            {
                // AutomationId alone is read and written without the lock.
                return _AutomationId;
            }
            set
            {
                SetProperty(ref _AutomationId, value);
            }
        }

        #endregion

        #region IInverseWindowDependency implementation
        
        /// <inheritdoc />
        UIWindow IInverseWindowDependency.Window
        {
            get
            {
                lock (_SyncObject)
                {
                    return _Window;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    // Handlers are added only when a different, non-null window arrives and
                    // IsUserCanClose is already true, so reassigning the same window cannot
                    // subscribe twice. Dispatcher.Invoke wires them on the window's thread and
                    // waits until that is done.
                    if (!Equals(_Window, value))
                    {
                        _Window = value;

                        if (_Window != null && IsUserCanClose)
                        {
                            _Window.Dispatcher.Invoke(
                                () =>
                                {
                                    _Window.PreviewMouseDown += WindowOnMouseDown;
                                    _Window.KeyDown += WindowOnKeyDown;
                                });
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        Window IInverseWindowDependency.ParentWindow
        {
            get
            {
                lock (_SyncObject)
                {
                    return _ParentWindow;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    if (!Equals(_ParentWindow, value))
                    {
                        _ParentWindow = value;
                    }
                }
            }
        }

        bool IInverseWindowDependency.IsCloseAnimationActive { get; set; }

        #endregion

        /// <summary>
        /// Private state flags read by Close; setting them through SetProperty also raises change
        /// notifications.
        /// </summary>
        private bool IsClosed
        {
            get
            {
                lock (_SyncObject)
                {
                    return _IsClosed;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _IsClosed, value);
                }
            }
        }

        private bool IsClosing
        {
            get
            {
                lock (_SyncObject)
                {
                    return _IsClosing;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _IsClosing, value);
                }
            }
        }

        /// <summary>
        /// The dialog chrome is fixed: an empty caption, no icon, no drag-moving, no toolbar and no
        /// dimming. The delegate setters below discard whatever the dialog service assigns.
        /// </summary>
        string IDialogViewModel.Caption
        {
            get {
                return string.Empty;
            }
        }

        Enum IDialogViewModel.CaptionIcon
        {
            get {
                return null;
            }
        }

        bool IDialogViewModel.IsDragMoveAllowed
        {
            get {
                return false;
            }
        }

        Action IDialogViewModel.Show
        {
            set {}
        }
        Action IDialogViewModel.Hide
        {
            set {}
        }
        Func<bool> IDialogViewModel.Activate
        {
            set {}
        }
        Action IDialogViewModel.Close
        {
            set {}
        }

        IEnumerable<IUIToolBarItem> IDialogViewModel.ToolBarItems
        {
            get {
                return null;
            }
        }

        bool IDialogViewModel.IsDimmed
        {
            get {
                return false;
            }
        }
    }
}
