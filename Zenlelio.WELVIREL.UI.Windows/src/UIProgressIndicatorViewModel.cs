/*
 * Drives a progress window. Show or ShowInParallelThread hands this object to the dialog service's
 * ShowCustomWindow, and the created window comes back through IInverseWindowDependency.Window,
 * which Close later uses to close it on that window's own dispatcher. Percentage, Instruction,
 * CancelText, CancelCommand and IsCancelling are flat views over one IUIProgressInfo object. Each
 * of their setters writes into that object and raises change notifications both for itself and for
 * ProgressInfo, so bindings to either shape refresh. Those properties and the other locked members
 * share _SyncObject, so reads and writes from different threads are serialized. The dialog members
 * return constants: no caption, icon, toolbar, dimming or drag-moving, and closing is never
 * vetoed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Properties;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIProgressIndicatorViewModel : UIViewModel<IDialogService>, IDialogAutomationViewModel, IDialogViewModel, IInverseWindowDependency, IUIProgressIndicator, IUIProgressInfo, IUIProgressMessage, IUIMessageInfo
    {
        #region Private Fields

        /// <summary>
        /// Set only through IInverseWindowDependency.Window and null until that setter receives a
        /// window; Close throws while it is null.
        /// </summary>
        [AllowNull]
        private UIWindow _Window;

        private BitmapSource _BlackoutBackground;

        [AllowNull]
        private IUIProgressInfo _ProgressInfo;

        private bool _ActivateMainWindowOnClose;

        private string _AutomationId = "5CCD6D4E-A66C-476E-B7C0-A1FA6B8D4358";

        /// <summary>
        /// Guards the window reference, the blackout image, the activation flag and every progress
        /// value so getters and setters called from different threads see consistent values;
        /// AutomationId and ProgressInfo are read and written without it.
        /// </summary>
        private readonly object _SyncObject = new object();

        #endregion

        #region Construction and Destruction

        /// <summary>
        ///  Initializes a new instance of the <see cref="UIProgressIndicatorViewModel"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        public UIProgressIndicatorViewModel(IDialogService dialogService) : base(dialogService)
        {
            ((IInverseWindowDependency) this).Window = null;
            // The leading underscore makes WPF treat the next character of the resource text as
            // the access key when it is rendered as access text; for example, a resource text of
            // Cancel becomes _Cancel and gives Alt+C.
            _ProgressInfo = new UIProgressInfoViewModel
                            {
                                CancelText = "_" + Resources.UIProgressDefaultCancelActionText
                            };
        }

        #endregion

        /// <inheritdoc />
        public void Show()
        {
            // Passes false and Normal priority, while ShowInParallelThread passes true and
            // Highest; that is the only difference between the two entry points.
            Model.ShowCustomWindow(this, false, ThreadPriority.Normal);
        }

        /// <inheritdoc />
        public void ShowInParallelThread()
        {
            Model.ShowCustomWindow(this, true, ThreadPriority.Highest);
        }

        /// <inheritdoc />
        public void Close()
        {
            var windowRef = ((IInverseWindowDependency) this).Window;

            // Unlike the splash screen's Close, a missing window is an error here rather than a
            // silent return, so a second Close after the window reference has been cleared throws
            // as well.
            if (windowRef == null)
            {
                throw new Exception("Can not close already closed dialog.");
            }

            // Dispatcher.Invoke runs Close on the thread that owns the window and blocks the
            // caller until it finishes, which matters when the window was shown on a separate
            // thread.
            windowRef.Dispatcher.Invoke(windowRef.Close);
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

        /// <summary>
        /// Returning true lets every close request proceed; the indicator cannot veto closing.
        /// </summary>
        bool IDialogViewModel.OnClosing()
        {
            return true;
        }

        #region IUIProgressIndicator implementation

        /// <inheritdoc />
        public IUIProgressInfo ProgressInfo
        {
            get
            {
                return _ProgressInfo;
            }
            private set
            {
                // When SetProperty reports a replaced object, every flattened property may have
                // changed at once, so each gets its own notification.
                if (SetProperty(ref _ProgressInfo, value))
                {
                    OnPropertyChanged(() => Instruction);
                    OnPropertyChanged(() => Percentage);
                    OnPropertyChanged(() => IsCancelling);
                    OnPropertyChanged(() => CancelText);
                    OnPropertyChanged(() => CancelCommand);
                }
            }
        }

        /// <inheritdoc />
        public byte? Percentage
        {
            get
            {
                lock (_SyncObject)
                {
                    return _ProgressInfo.Percentage;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    // Only a real change is written, so setting 42 twice raises notifications
                    // once. The write goes through dynamic: it is resolved at run time against the
                    // concrete type of _ProgressInfo, not the IUIProgressInfo interface, and
                    // throws a RuntimeBinderException if that type has no accessible setter.
                    if (_ProgressInfo.Percentage != value)
                    {
                        ((dynamic) _ProgressInfo).Percentage = value;

                        OnPropertyChanged("Percentage");
                        // Raising ProgressInfo as well refreshes bindings that reach the value
                        // through the nested object path.
                        OnPropertyChanged(() => ProgressInfo);
                    }
                }
            }
        }

        /// <inheritdoc />
        public string Instruction
        {
            get
            {
                lock (_SyncObject)
                {
                    return _ProgressInfo.Instruction;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    // Uses the same change check and run-time write as Percentage; a null or empty
                    // instruction is stored as given.
                    if (_ProgressInfo.Instruction != value)
                    {

                        ((dynamic) _ProgressInfo).Instruction = value;

                        OnPropertyChanged("Instruction");
                        OnPropertyChanged(() => ProgressInfo);
                    }
                }
            }
        }

        /// <inheritdoc />
        public ICommand CancelCommand
        {
            get
            {
                lock (_SyncObject)
                {
                    // While cancellation is in progress the getter returns null, so a bound cancel
                    // button has no command to run. The stored command is kept and comes back once
                    // IsCancelling is false.
                    return _ProgressInfo.IsCancelling ? null : _ProgressInfo.CancelCommand;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    if (_ProgressInfo.CancelCommand != value)
                    {
                        ((dynamic) _ProgressInfo).CancelCommand = value;

                        OnPropertyChanged("CancelCommand");
                        OnPropertyChanged(() => ProgressInfo);
                    }
                }
            }
        }

        /// <inheritdoc />
        public string CancelText
        {
            get
            {
                lock (_SyncObject)
                {
                    return _ProgressInfo.CancelText;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    if (_ProgressInfo.CancelText != value)
                    {
                        ((dynamic) _ProgressInfo).CancelText = value;

                        OnPropertyChanged("CancelText");
                        OnPropertyChanged(() => ProgressInfo);
                    }
                }
            }
        }

        /// <inheritdoc />
        public bool IsCancelling
        {
            get
            {
                lock (_SyncObject)
                {
                    return _ProgressInfo.IsCancelling;
                }
            }
            set
            {
                lock (_SyncObject)
                {
                    if (_ProgressInfo.IsCancelling != value)
                    {
                        ((dynamic) _ProgressInfo).IsCancelling = value;

                        OnPropertyChanged("IsCancelling");
                        OnPropertyChanged(() => ProgressInfo);
                    }
                }
            }
        }

        /// <summary>
        /// These explicit IDialogViewModel members return constants: an empty caption, no caption
        /// icon and no drag-moving of the window.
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

        /// <inheritdoc />
        public string Caption
        {
            // The public Caption is also always empty.
            get
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public BitmapSource BlackoutBackground
        {
            get { lock (_SyncObject) { return _BlackoutBackground; } }
            set
            {
                lock (_SyncObject)
                {
                    SetProperty(ref _BlackoutBackground, value);
                }
            }
        }

        /// <inheritdoc />
        public string AutomationId
        {
            // AutomationId is read and written without the lock, unlike the properties around it.
            get
            {
                return _AutomationId;
            }
            set
            {
                SetProperty(ref _AutomationId, value);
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

        #endregion

        #region IInverseWindowDependency implementation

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
                    // Stores the window only when it differs; attaching a window wires no event
                    // handlers here.
                    if (!Equals(_Window, value))
                    {
                        _Window = value;
                    }
                }
            }
        }

        Window IInverseWindowDependency.ParentWindow { get; set; }

        bool IInverseWindowDependency.IsCloseAnimationActive { get; set; }

        #endregion

        /// <summary>
        /// The dialog service can assign Show, Hide, Activate and Close delegates, but these
        /// setters discard them, so none of those delegates is kept; closing goes through the Close
        /// method above.
        /// </summary>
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

        /// <summary>
        /// There is no toolbar (null, not an empty sequence), and the dialog is never dimmed.
        /// </summary>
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
