/*
 * Shows modal dialogs, non-modal windows, system message boxes and file and folder pickers for a
 * WPF owner element, and keeps the child windows it opens placed over that owner's window. The
 * constructor finds the owner's Window, hooks its state, location and size events, and starts a
 * background STA thread that holds a pre-built reserved UIWindow; the show and create methods
 * throw ObjectDisposedException once Dispose has cleared _Window. Custom content is shown either
 * through CreateWindow on the owner's dispatcher (modal or non-modal) or, in parallel mode, on the
 * reserved window's own dispatcher thread, after which a new reserve is queued. OnDialogLoaded and
 * OnDialogClosed raise the private events and add or remove the windows of
 * IInverseWindowDependency view models in _ChildCustomWindows, the set that the resize handlers
 * and Dispose walk. The view model's Show, Hide, Activate and Close delegates are bound to the
 * window while it is open and set back to null when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Application = System.Windows.Application;
using ContentPresenter = System.Windows.Controls.ContentPresenter;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using SystemFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Class to display dialogs within the application root window.
    /// </summary>
    public sealed class DialogService : IDialogService, IDisposable
    {
        #region Constants

        /// <summary>Default dialog window AutomationId.</summary>
        private const string _DEFAULT_DIALOG_AUTOMATION_ID = "A13FC5A0-5EFD-48A6-8B83-47CABA731101";
        /// <summary>Default custom window AutomationId.</summary>
        private const string _DEFAULT_CUSTOM_WINDOW_AUTOMATION_ID = "279BCDB1-1343-4E5B-96C6-E873C6E47F75";

        #endregion Constants

        #region Interface member methods

        /// <summary>
        /// Display a custom dialog.
        /// </summary>
        /// <param name="content">Custom dialog view model that include custom UI controls and their logic.</param>
        void IDialogService.ShowCustomDialog(IDialogViewModel content)
        {
            // The bool? result of the internal overload is dropped, so interface callers cannot
            // see the dialog result.
            ShowCustomDialog(content);
        }

        /// <summary>
        /// Occurs after dialog opened.
        /// </summary>
        event EventHandler IDialogService.DialogLoaded
        {
            // Both interface events only forward to the private events, so OnDialogLoaded and
            // OnDialogClosed reach every subscriber whichever way it subscribed.
            add { DialogLoadedInt += value; }
            remove { DialogLoadedInt -= value; }
        }

        /// <summary>
        /// Occurs after dialog closed.
        /// </summary>
        event EventHandler IDialogService.DialogClosed
        {
            add { DialogClosedInt += value; }
            remove { DialogClosedInt -= value; }
        }

        #endregion Interface member methods

        #region Public interface

        /// <summary>
        /// Display a custom dialog.
        /// </summary>
        /// <param name="content">Custom dialog view model that include custom UI controls and their logic.</param>
        internal bool? ShowCustomDialog( IDialogViewModel content )
        {
            // A null _Window is the disposed marker: the constructor never leaves it null, and
            // Dispose sets it to null first.
            if (_Window == null)
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // Invoke runs the lambda on the owner's UI thread and blocks the caller until
            // ShowDialog returns, so the returned value is the dialog's final result. When the
            // caller is already on that thread, Invoke runs the lambda inline.
            return _Owner.Dispatcher.Invoke(() =>
                                            {
                                                // CreateWindow resolves the window style and the
                                                // view model's DataTemplate, and throws
                                                // ArgumentException when no template is registered
                                                // for the content type.
                                                UIWindow dialog = CreateWindow( content );
                                                SetAutomationId( dialog, content, _DEFAULT_DIALOG_AUTOMATION_ID );
                                                // WPF refuses a Window as Owner when that window has
                                                // not been shown yet. Before the owner is loaded,
                                                // the Win32 owner handle is set through
                                                // WindowInteropHelper instead.
                                                if ( _Window.IsLoaded )
                                                {
                                                    dialog.Owner = _Window;
                                                }
                                                else
                                                {
                                                    new WindowInteropHelper( dialog ).Owner = new WindowInteropHelper( _Window ).Handle;
                                                }
                                                dialog.IsDragMoveAllowed = content.IsDragMoveAllowed;

                                                // Local functions are used so OnClosed can
                                                // unsubscribe these exact handlers. The view model's
                                                // control delegates are only bound once the dialog
                                                // has loaded.
                                                void OnLoaded( object sender, RoutedEventArgs args )
                                                {
                                                    OnDialogLoaded( content );
                                                    // Show is bound to ShowDialog rather than Show, so
                                                    // showing again through the view model stays modal.
                                                    // The lambda throws away the bool? result.
                                                    content.Show = () => dialog.ShowDialog();
                                                    content.Hide = dialog.Hide;
                                                    content.Activate = dialog.Activate;
                                                    content.Close = dialog.Close;
                                                }

                                                // Closed only fires after OnClosing has accepted the
                                                // close. The delegates are cleared before
                                                // content.OnClosed runs, so the view model cannot
                                                // reach a window that has already closed.
                                                void OnClosed( object sender, EventArgs args )
                                                {
                                                    dialog.Loaded -= OnLoaded;
                                                    dialog.Closed -= OnClosed;
                                                    content.Show = null;
                                                    content.Hide = null;
                                                    content.Activate = null;
                                                    content.Close = null;
                                                    content.OnClosed();
                                                }

                                                void OnClosing( object sender, CancelEventArgs args )
                                                {
                                                    // The view model can veto: OnClosing returning false
                                                    // cancels the close. Nothing else happens then, and
                                                    // the next close attempt asks the view model again.
                                                    args.Cancel = !content.OnClosing();
                                                    if ( !args.Cancel )
                                                    {
                                                        // The handler is removed and DialogClosed is raised
                                                        // only for an accepted close, so a vetoed close
                                                        // followed by an accepted one raises the event once.
                                                        // DialogClosed is raised before the Closed event
                                                        // reaches OnClosed.
                                                        dialog.Closing -= OnClosing;
                                                        OnDialogClosed( content );
                                                        // For modal dialogs the main window is activated
                                                        // during Closing. The non-modal path does this in
                                                        // Closed instead.
                                                        if ( content.ActivateMainWindowOnClose )
                                                        {
                                                            _Window.Activate();
                                                        }
                                                    }
                                                }

                                                // All handlers must be attached before ShowDialog,
                                                // because ShowDialog blocks until the dialog closes
                                                // and Loaded fires while it is running.
                                                dialog.Loaded += OnLoaded;
                                                dialog.Closed += OnClosed;
                                                dialog.Activated += (sender, args) => content.OnActivated();
                                                dialog.Deactivated += (sender, args) => content.OnDeactivated();
                                                dialog.Closing += OnClosing;
                                                // The result is true, false or null according to the
                                                // dialog's DialogResult when it closed.
                                                return dialog.ShowDialog();
                                            });
        }
        
        /// <summary>
        /// Display a custom non-modal window.
        /// </summary>
        /// <param name="content">Custom dialog view model that include custom UI controls and their logic.</param>
        /// <param name="isInParallelThread">Place content to parallel thread for execution view model logic and UI update in parallel mode.</param>
        /// <param name="priority">ThreadPriority of the hosting UI Dispatcher Thread (default=Normal).</param>
        public void ShowCustomWindow( IDialogViewModel content, bool isInParallelThread = false, ThreadPriority priority = ThreadPriority.Normal )
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // By default the window is built and shown on the owner's dispatcher. Parallel mode
            // hosts it on the reserved window's own thread, which runs at the given priority.
            if ( !isInParallelThread )
            {
                ShowCustomWindowSync( content );
                return;
            }
            ShowCustomWindowParallel( content, priority );
        }

        /// <summary>
        /// Display a system message box.
        /// </summary>
        /// <param name="messageBoxText">string that specifies the text to display.</param>
        /// <param name="caption">string that specifies the title bar caption to display.</param>
        /// <param name="button">ESystemMessageBoxButton value that specifies the button or buttons to display.</param>
        /// <param name="icon">ESystemMessageBoxImage value that specifies the icon to display.</param>
        /// <returns>ESystemMessageBoxResult value that specifies the user selection.</returns>
        public ESystemMessageBoxResult ShowSystemMessageBox( string messageBoxText, string caption, ESystemMessageBoxButton button, ESystemMessageBoxImage icon )
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }

            // Each known enum value is mapped to its WPF counterpart. Any value without its own
            // case, including an undefined cast value, falls back to OKCancel.
            MessageBoxButton buttonSettings;
            switch ( button )
            {
                case ESystemMessageBoxButton.OK:
                    buttonSettings = MessageBoxButton.OK;
                    break;
                case ESystemMessageBoxButton.YesNoCancel:
                    buttonSettings = MessageBoxButton.YesNoCancel;
                    break;
                case ESystemMessageBoxButton.YesNo:
                    buttonSettings = MessageBoxButton.YesNo;
                    break;
                default:
                    buttonSettings = MessageBoxButton.OKCancel;
                    break;
            }
            // An icon value without its own case shows no icon (MessageBoxImage.None).
            MessageBoxImage iconSettings;
            switch ( icon )
            {
                case ESystemMessageBoxImage.Asterisk:
                    iconSettings = MessageBoxImage.Asterisk;
                    break;
                case ESystemMessageBoxImage.Error:
                    iconSettings = MessageBoxImage.Error;
                    break;
                case ESystemMessageBoxImage.Exclamation:
                    iconSettings = MessageBoxImage.Exclamation;
                    break;
                case ESystemMessageBoxImage.Hand:
                    iconSettings = MessageBoxImage.Hand;
                    break;
                case ESystemMessageBoxImage.Information:
                    iconSettings = MessageBoxImage.Information;
                    break;
                case ESystemMessageBoxImage.Question:
                    iconSettings = MessageBoxImage.Question;
                    break;
                case ESystemMessageBoxImage.Stop:
                    iconSettings = MessageBoxImage.Stop;
                    break;
                case ESystemMessageBoxImage.Warning:
                    iconSettings = MessageBoxImage.Warning;
                    break;
                default:
                    iconSettings = MessageBoxImage.None;
                    break;
            }

            // The result stays None when MessageBox.Show returns a value that none of the cases
            // below map.
            ESystemMessageBoxResult result = ESystemMessageBoxResult.None;

            // Passing null raises DialogLoaded with a null sender. Null is not an
            // IInverseWindowDependency, so _ChildCustomWindows is left unchanged.
            OnDialogLoaded( null );
            // The box is owned by _Window and blocks until the user answers. This call is not
            // marshalled to the owner's dispatcher, unlike the custom dialog paths.
            switch ( MessageBox.Show( _Window, messageBoxText, caption, buttonSettings, iconSettings ) )
            {
                case MessageBoxResult.Cancel:
                    result = ESystemMessageBoxResult.Cancel;
                    break;
                case MessageBoxResult.OK:
                    result = ESystemMessageBoxResult.OK;
                    break;
                case MessageBoxResult.Yes:
                    result = ESystemMessageBoxResult.Yes;
                    break;
                case MessageBoxResult.No:
                    result = ESystemMessageBoxResult.No;
                    break;
            }
            // DialogClosed is raised with a null sender once the box has returned, so every
            // DialogLoaded raised here is paired with a DialogClosed.
            OnDialogClosed( null );
            return result;
        }

        /// <inheritdoc cref="ShowUIMessageBox(string,string,EUIMessageBoxButton,EUIMessageBoxIcon)"/>.
        /// Support was ended in Version 19.0
        [Obsolete("Use the method ShowUIMessageBox without caption parameter instead. (Support ends with Version 19.0)")]
        public EUIMessageBoxResult ShowUIMessageBox(string instruction, string text, string caption, EUIMessageBoxButton button, EUIMessageBoxIcon icon)
        {
            // The caption argument is not passed on; only instruction, text, button and icon reach
            // the current overload.
            return ShowUIMessageBox(instruction, text, button, icon);
        }

        /// <inheritdoc cref="IDialogService.ShowUIMessageBox"/>
        public EUIMessageBoxResult ShowUIMessageBox( string instruction, string text, EUIMessageBoxButton button, EUIMessageBoxIcon icon )
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }

            // The view model receives this service, so showing it later goes back through this
            // instance.
            var messageBox = new UIMessageBoxViewModel( this ) { Instruction = instruction, Text = text, Icon = icon };
            // Button flags are expanded into one button per enum member. A member is added when
            // all of its bits are set in button; for example Yes|No passes the test for Yes and
            // for No. Buttons follow Enum.GetValues order, which sorts by value, and CUSTOME is
            // always skipped.
            foreach(EUIMessageBoxButton e in Enum.GetValues(typeof(EUIMessageBoxButton)))
            {
                if(e!=EUIMessageBoxButton.CUSTOME && (button & e)==e)
                {
                    messageBox.Buttons.Add(new UIMessageBoxButton(e));
                }
            }
            // ShowDialog is expected to block until the box is closed, because Result is read
            // straight after it returns.
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Create customized <see cref="IUIMessageBox"/>.
        /// </summary>
        /// <returns><see cref="IUIMessageBox"/> instance.</returns>
        public IUIMessageBox CreateUIMessageBox()
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // No window is created yet; the view model only holds this service for when it is
            // shown.
            return new UIMessageBoxViewModel(this);
        }

        /// <summary>
        /// Create folder browser dialog.
        /// </summary>
        /// <returns>IFolderBrowserDialog interface instance.</returns>
        public IFolderBrowserDialog CreateFolderBrowserDialog()
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // A delegate passed by value is a snapshot of its invocation list. The wrapper raises
            // only the handlers subscribed at creation time, and handlers added later never reach
            // it. A null is passed when no one has subscribed.
            return new FolderBrowserDialogWrapper( new SystemFolderBrowserDialog(), _Window, DialogLoadedInt, DialogClosedInt );
        }

        /// <summary>
        /// Create open file dialog.
        /// </summary>
        /// <returns><see cref="IOpenFileDialog"/> instance.</returns>
        public IOpenFileDialog CreateOpenFileDialog()
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // Built like the folder browser: the wrapper gets _Window and a snapshot of both event
            // delegates.
            return new OpenFileDialogWrapper( new OpenFileDialog(), _Window, DialogLoadedInt, DialogClosedInt );
        }

        /// <summary>
        /// Create save file dialog.
        /// </summary>
        /// <returns><see cref="ISaveFileDialog"/> instance.</returns>
        public ISaveFileDialog CreateSaveFileDialog()
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // Built like the folder browser: the wrapper gets _Window and a snapshot of both event
            // delegates.
            return new SaveFileDialogWrapper( new SaveFileDialog(), _Window, DialogLoadedInt, DialogClosedInt );
        }

        /// <summary>
        /// Create progress indicator.
        /// </summary>
        /// <returns><see cref="IUIProgressIndicator"/> instance.</returns>
        public IUIProgressIndicator CreateUIProgressIndicator()
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // Like the message box, the progress indicator only holds this service and is shown
            // through it later.
            return new UIProgressIndicatorViewModel(this);
        }

        /// <summary>
        /// Create notification control.
        /// </summary>
        /// <returns>Splash screen instance.</returns>
        public IUISplashScreenEx CreateUISplashScreen()
        {
            if ( _Window == null )
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            return new UISplashScreenViewModel(this);
        }

        /// <summary>Create UI wizard.</summary>
        /// <param name="wizard">Initial Wizard instance (default=null).</param>
        /// <returns>Returns IUIWizard instance.</returns>
        public IUIWizardDialog CreateUIWizard( IUIWizard wizard = null )
        {
            if (_Window == null)
            {
                throw new ObjectDisposedException( "DialogService is disposed." );
            }
            // The wizard may be null here and be assigned later through the returned dialog.
            var result = new UIWizardDialogViewModel(this) { Wizard = wizard, };
            return result;
        }

        #endregion Public interface

        #region Constructors, Destructor

        /// <summary>
        /// Initialize a new instance of DialogService.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        public DialogService( FrameworkElement owner )
        {
            // The reserve thread is started before the owner is checked, and the constructor
            // blocks until that thread has assigned _ReservedWindow.
            PrepareReserveWindow( waitForCompletion: true );

            _Owner = owner;
            if ( _Owner == null )
            {
                throw new ArgumentNullException( "owner" );
            }
            // The owner may be a Window or an element inside one. Window.GetWindow returns null
            // for an element that is not in any window, which is rejected below.
            _Window = _Owner as Window ?? Window.GetWindow( owner );
            if ( _Window == null )
            {
                throw new ArgumentException( "Can not get window of owner." );
            }
            // The same handler recentres registered child windows whenever the owner window is
            // moved, resized, minimized or maximized.
            _Window.StateChanged+=OnLocationSizeStateChanged;
            _Window.LocationChanged+=OnLocationSizeStateChanged;
            _Window.SizeChanged+=OnLocationSizeStateChanged;

            // When the owner's dispatcher shuts down, the service disposes itself, which also
            // stops the reserve thread.
            if (_Owner.Dispatcher!=null)
            {
                _Owner.Dispatcher.ShutdownStarted += OnShutdownStarted;
            }

        }

        /// <summary>
        /// Release all resources
        /// </summary>
        public void Dispose()
        {
            // Dispose can run more than once: a second call finds _Window null and does nothing.
            // Clearing _Window first makes later show and create calls throw.
            if ( _Window != null )
            {
                _Window.StateChanged-=OnLocationSizeStateChanged;
                _Window.LocationChanged-=OnLocationSizeStateChanged;
                _Window.SizeChanged-=OnLocationSizeStateChanged;
                _Window = null;

                // The shutdown subscription is removed before _Owner is cleared, because the
                // dispatcher is reached through _Owner.
                _Owner.Dispatcher.ShutdownStarted -= OnShutdownStarted;
                _Owner = null;

                // Only child windows whose dispatcher runs on another thread are closed, each by
                // an asynchronous Close on its own dispatcher. Windows on the current thread are
                // dropped from the set without being closed. ToList takes a copy before Clear
                // empties the set.
                _ChildCustomWindows.Where( w => w.Dispatcher.Thread != Thread.CurrentThread ).ToList()
                                  .ForEach( w => w.Dispatcher.InvokeAsync( w.Close ) );
                _ChildCustomWindows.Clear();

                if ( _ReservedWindow != null )
                {
                    // The reserved window is never shown. Shutting down its dispatcher ends
                    // Dispatcher.Run on the reserve thread, so that thread can exit.
                    _ReservedWindow.Dispatcher.InvokeAsync( _ReservedWindow.Dispatcher.InvokeShutdown );
                    _ReservedWindow = null;
                }
            }
        }

        /// <summary>
        /// Occurs after dialog opened.
        /// </summary>
        private event EventHandler DialogLoadedInt;

        /// <summary>
        /// Occurs after dialog closed.
        /// </summary>
        private event EventHandler DialogClosedInt;

        #endregion Constructors, Destructor

        #region Instance methods
        
        /// <summary>
        /// Prepare a window for output custom UI Window in a parallel thread.
        /// </summary>
        private void PrepareReserveWindow( bool waitForCompletion = false )
        {
            // The flag is set on the new thread once the window exists and is polled here when
            // waitForCompletion is true.
            bool windowCreated = false;
            var thread = new Thread(() =>
                                    {
                                        // Raises the reserve thread to Highest.
                                        // ShowCustomWindowParallel later sets it to the caller's
                                        // requested priority.
                                        Thread.CurrentThread.Priority = ThreadPriority.Highest;
                                        // Continuations posted through the SynchronizationContext
                                        // on this thread run on its own dispatcher at Send
                                        // priority.
                                        SynchronizationContext.SetSynchronizationContext( new DispatcherSynchronizationContext( Dispatcher.CurrentDispatcher,
                                                                                                                               DispatcherPriority.Send ) );
                                        // WPF objects belong to the thread that creates them, so
                                        // creating the window here ties its Dispatcher to this new
                                        // thread. It cannot be closed, has no buttons and stays
                                        // hidden until a parallel show takes it.
                                        _ReservedWindow = new UIWindow
                                        {
                                            Owner = null,
                                            CanClose = false,
                                            ButtonState = EButtonStates.NoButtons,
                                            ShowInTaskbar = false,
                                            AllowsTransparency = true,
                                            WindowStyle = WindowStyle.ToolWindow,
                                            WindowStartupLocation = WindowStartupLocation.Manual
                                        };
                                        windowCreated = true;
                                        // Pumps messages for the reserved window until its
                                        // dispatcher is shut down, either by Dispose or when a
                                        // parallel window finishes closing.
                                        Dispatcher.Run();
                                    });

            // WPF windows need a single-threaded apartment thread.
            thread.SetApartmentState( ApartmentState.STA );
            // As a background thread, it does not keep the process alive after the foreground
            // threads end.
            thread.IsBackground = true;
            thread.Start();
            // Without waiting, this method returns at once and _ReservedWindow is assigned later
            // by the new thread; the queued re-preparation at the end of ShowCustomWindowParallel
            // relies on this.
            if ( waitForCompletion ) // to ensure that Window is created and up to front in framework workflow to proceed after.
            {
                while ( !windowCreated )
                {
                    Thread.Sleep( 1 );
                }
            }
        }

        /// <summary>
        /// On Shutdown started performs dispose action.
        /// </summary>
        private void OnShutdownStarted( object sender, EventArgs eventArgs )
        {
            // Runs when the owner's dispatcher begins shutting down.
            Dispose();
        }

        /// <summary>
        /// On owner window changed change position and size of all child windows.
        /// </summary>
        private void OnLocationSizeStateChanged( object sender, EventArgs eventArgs )
        {
            // Bounds are Rect.Empty while the owner window is minimized, and no window is moved
            // then.
            var ownerBounds = GetOwnerWindowBounds();
            if ( !ownerBounds.IsEmpty )
            {
                try
                {
                    // The handler returns at once. Each child window is moved through its own
                    // dispatcher, because parallel windows belong to other threads. ToList copies
                    // the set so it can change while the loop runs.
                    _Window.Dispatcher.InvokeAsync(() =>
                                                   {
                                                       _ChildCustomWindows.ToList().ForEach( w => w.Dispatcher.Invoke( () =>
                                                                                                                       {
                                                                                                                           // Centres the child on the owner. For example, owner
                                                                                                                           // Left 100 and Width 800 with a child ActualWidth of
                                                                                                                           // 200 gives Left = 100 + (800 - 200) / 2 = 400.
                                                                                                                           w.Left = ownerBounds.Left + (ownerBounds.Width - w.ActualWidth) / 2;
                                                                                                                           w.Top = ownerBounds.Top + (ownerBounds.Height - w.ActualHeight) / 2;
                                                                                                                       } ) );
                                                   }, DispatcherPriority.Normal );
                }
                catch ( TaskCanceledException ) { }
            }
        }

        /// <summary>
        /// Synchronous Show Custom Window.
        /// </summary>
        private void ShowCustomWindowSync( IDialogViewModel content )
        {
            // Invoke blocks only until Show returns, which for a non-modal window is right after
            // it appears.
            _Owner.Dispatcher.Invoke( () =>
            {
                var window = CreateWindow( content, style: null, dt: null );
                SetAutomationId( window, content, _DEFAULT_CUSTOM_WINDOW_AUTOMATION_ID );
                // Same ownership fallback as the modal path: use the Win32 handle while the owner
                // window is not loaded yet.
                if ( _Window.IsLoaded )
                {
                    window.Owner = _Window;
                }
                else
                {
                    new WindowInteropHelper( window ).Owner = new WindowInteropHelper( _Window ).Handle;
                }
                window.IsDragMoveAllowed = content.IsDragMoveAllowed;
                // Manual startup overrides the CenterOwner that CreateWindow sets, so the
                // SizeChanged handler below decides the position.
                window.WindowStartupLocation = WindowStartupLocation.Manual;

                void OnLoaded( object sender, RoutedEventArgs args )
                {
                    OnDialogLoaded( content );
                    content.Show = window.Show;
                    content.Hide = window.Hide;
                    content.Activate = window.Activate;
                    content.Close = window.Close;
                }

                void OnClosed( object sender, EventArgs args )
                {
                    window.Loaded -= OnLoaded;
                    window.Closed -= OnClosed;
                    content.Show = null;
                    content.Hide = null;
                    content.Activate = null;
                    content.Close = null;
                    // A progress indicator had OnWindowSizeChanged hooked to the owner in
                    // CreateWindow, and it is unhooked here once for each window that hooked it.
                    if ( content is UIProgressIndicatorViewModel )
                    {
                        _Window.StateChanged -= OnWindowSizeChanged;
                        _Window.LocationChanged -= OnWindowSizeChanged;
                        _Window.SizeChanged -= OnWindowSizeChanged;
                    }
                    content.OnClosed();
                    // Unlike the modal path, the main window is activated here after
                    // content.OnClosed, not during Closing.
                    if ( content.ActivateMainWindowOnClose )
                    {
                        _Window.Activate();
                    }
                }

                void OnClosing( object sender, CancelEventArgs args )
                {
                    // Same veto rule as the modal dialog: DialogClosed is raised, and the handler
                    // removed, only when the view model accepts.
                    args.Cancel = !content.OnClosing();
                    if ( !args.Cancel )
                    {
                        window.Closing -= OnClosing;
                        OnDialogClosed( content );
                    }
                }

                // Recentres on every size change. A progress indicator is first stretched to the
                // owner bounds, so its offsets become zero. For example, an owner at (50, 40)
                // sized 1000×600 gives a 1000×600 window at Left 50, Top 40.
                window.SizeChanged += (sender, args) =>
                                      {
                                          var ownerBounds = GetOwnerWindowBounds();
                                          if ( content is UIProgressIndicatorViewModel )
                                          {
                                              window.Width = ownerBounds.Width;
                                              window.Height = ownerBounds.Height;
                                          }
                                          window.Left = ownerBounds.Left + (ownerBounds.Width - window.ActualWidth) / 2;
                                          window.Top = ownerBounds.Top + (ownerBounds.Height - window.ActualHeight) / 2;
                                      };
                // Unlike the modal path, all handlers are attached before a Show that does not
                // block.
                window.Loaded += OnLoaded;
                window.Closed += OnClosed;
                window.Activated += ( sender, args ) => content.OnActivated();
                window.Deactivated += ( sender, args ) => content.OnDeactivated();
                window.Closing += OnClosing;
                window.Show();
            } );
        }

        /// <summary>
        /// Asynchronous Show Custom Window.
        /// </summary>
        /// <param name="content">Editor to show as animated window.</param>
        /// <param name="priority">ThreadPriority of the hosting UI Dispatcher Thread.</param>
        private void ShowCustomWindowParallel( IDialogViewModel content, ThreadPriority priority )
        {
            ApplicationResources.Instance.ForceInitialization( true );
            // Takes the prepared reserve window. If it was already used and its replacement is not
            // ready, a new one is built synchronously.
            var window = _ReservedWindow;
            if ( window == null )
            {
                PrepareReserveWindow( waitForCompletion: true );
                window = _ReservedWindow;
            }
            // Clearing the field stops a later call from reusing this window; a fresh reserve is
            // queued at the end of this method.
            _ReservedWindow = null;

            // The automation id is set on the window's own thread, because the window belongs to
            // the reserve dispatcher.
            window.Dispatcher.Invoke( () => DialogService.SetAutomationId( window, content, _DEFAULT_CUSTOM_WINDOW_AUTOMATION_ID ) );
            window.IsDragMoveAllowed = content.IsDragMoveAllowed;
            // The view model gets both windows here. The OnDialogLoaded call below then registers
            // this window in _ChildCustomWindows.
            if ( content is IInverseWindowDependency dependency )
            {
                dependency.Window = window;
                dependency.ParentWindow = _Window;
            }

            // The template is looked up from the owner element on the calling thread. Any failure
            // of FindResource is turned into the same ArgumentException. A resource that is not a
            // DataTemplate becomes null and is rejected below.
            DataTemplate dt;
            try
            {
                dt = _Owner.FindResource( new DataTemplateKey( content.GetType() ) ) as DataTemplate;
            }
            catch
            {
                throw new ArgumentException( "Can not find DataTemplate for " + content.GetType() + " type." );
            }
            if ( dt?.DataTemplateKey == null )
            {
                throw new ArgumentException( "Can not find DataTemplate for " + content.GetType() + " type." );
            }
            // LoadContent builds a separate copy of the template's tree, to check that its root is
            // a FrameworkElement. This copy is bound to content and rendered at 10×10 but is not
            // placed in the window, which gets the template through its resources below.
            if ( !(dt.LoadContent() is FrameworkElement visualTreeCheck) )
            {
                throw new ArgumentException( "Defined for " + content.GetType() +
                                             " type DataTemplate has wrong visual tree root type, should be FrameworkElement." );
            }

            visualTreeCheck.DataContext = content;
            visualTreeCheck.RenderSize = new Size( 10, 10 );
            visualTreeCheck.ForceRender();

            // The owner bounds are captured once here. The centring handler below keeps using
            // these values, while OnLocationSizeStateChanged recentres later using fresh bounds.
            var ownerBounds = GetOwnerWindowBounds();

            var pivm = content as UIProgressIndicatorViewModel;
            if ( pivm != null )
            {
                // A progress indicator gets a bitmap of the owner window as its background. The
                // two Point arguments differ between the maximized and normal states. The bitmap's
                // size later becomes the window's size.
                pivm.BlackoutBackground =
                    _Window.WindowState == WindowState.Maximized 
                        ? _Window.GetAsBitmapSource( new Point( 0, 0 ), new Point( -16, -16 ) )
                        : _Window.GetAsBitmapSource( new Point( 0, -1 ), new Point( 1, 0 ) );
            }

            // The requested priority replaces the Highest priority that the reserve thread was
            // started with.
            window.Dispatcher.Thread.Priority = priority;
            // Raised on the calling thread before the window is shown, so subscribers hear of the
            // dialog before it appears.
            OnDialogLoaded( content );
            // All further setup runs asynchronously on the window's thread, so this method returns
            // before the window is shown.
            window.Dispatcher.InvokeAsync( () =>
                                           {
                                               // The template goes into the window's resources
                                               // under its own key, as in CreateWindow.
                                               window.Resources[dt.DataTemplateKey] = dt;
                                               window.Mode = GetWindowMode( content );
                                               window.DataContext = content;
                                               window.ResizeMode = ResizeMode.NoResize;

                                               // With the Official theme, splash screens, dialogs
                                               // and wizards are borderless and transparent, and
                                               // only dialogs and wizards can be closed. WPF
                                               // refuses to show a transparent window unless
                                               // WindowStyle is None, which is why the other branch
                                               // turns transparency off.
                                               if ( ApplicationResources.Instance.ActiveThemeType == Zenlelio.WELVIREL.UI.Enumerations.EUITheme.Official &&
                                                    (content is IUISplashScreen || window.Mode == EWindowMode.Dialog ||
                                                     window.Mode == EWindowMode.Wizard) )
                                               {
                                                   window.WindowStyle = WindowStyle.None;
                                                   window.AllowsTransparency = true;
                                                   window.HorizontalContentAlignment = HorizontalAlignment.Center;
                                                   window.VerticalContentAlignment = VerticalAlignment.Center;
                                                   if ( (window.Mode == EWindowMode.Dialog) ||
                                                        (window.Mode == EWindowMode.Wizard) )
                                                   {
                                                       window.CanClose = true;
                                                   }
                                               }
                                               else
                                               {
                                                   window.AllowsTransparency = false;
                                               }

                                               // Sizing is manual. A progress indicator takes the
                                               // size of the owner bitmap, and any other window is
                                               // sized on Loaded from its rendered content.
                                               window.SizeToContent = SizeToContent.Manual;
                                               if ( pivm != null )
                                               {
                                                   window.Width = pivm.BlackoutBackground.Width;
                                                   window.Height = pivm.BlackoutBackground.Height;
                                               }
                                               else
                                               {
                                                   window.Loaded +=
                                                       ( sender, args ) =>
                                                       {
                                                           // Walks from the PART_ContentArea part to the
                                                           // ContentPresenter that shows the window's Content,
                                                           // then to that presenter's first child. If any step
                                                           // finds nothing, the window falls back to
                                                           // SizeToContent.WidthAndHeight.
                                                           var resize = window.FindVisualChild( "PART_ContentArea" ) as FrameworkElement;
                                                           if ( resize != null )
                                                           {
                                                               resize =
                                                                   resize.FindVisualChildren<ContentPresenter>()
                                                                         .FirstOrDefault( cp => cp.Content == window.Content );
                                                           }
                                                           if ( resize != null )
                                                           {
                                                               resize = VisualTreeHelper.GetChild( resize, 0 ) as FrameworkElement;
                                                           }
                                                           if ( resize != null )
                                                           {
                                                               // The content's measured size is scaled by the
                                                               // workspace zoom factor. For example, 300×200
                                                               // content at a factor of 1.25 gives a 375×250
                                                               // window.
                                                               window.Width = resize.ActualWidth 
                                                                              * ApplicationResources.Instance.WorkspaceScaling.CalculatedZoomFactor;
                                                               window.Height = resize.ActualHeight 
                                                                               * ApplicationResources.Instance.WorkspaceScaling.CalculatedZoomFactor;
                                                           }
                                                           else
                                                           {
                                                               window.SizeToContent = SizeToContent.WidthAndHeight;
                                                           }
                                                       };
                                               }

                                               // Each size change recentres the window on the
                                               // bounds captured earlier and activates it. For
                                               // example, a captured owner of Left 0 and Width 1200
                                               // with a 400-wide window gives Left = 0 + (1200 -
                                               // 400) / 2 = 400.
                                               window.SizeChanged += ( sender, args ) =>
                                                                     {
                                                                         window.Left = ownerBounds.Left +
                                                                                       (ownerBounds.Width - window.ActualWidth) / 2;
                                                                         window.Top = ownerBounds.Top +
                                                                                      (ownerBounds.Height - window.ActualHeight) / 2;
                                                                         window.Activate();
                                                                     };
                                               // After the first render, work is posted to the
                                               // owner's thread at Background priority. The owner
                                               // handle is read there, and ownership is then set
                                               // across threads through the Win32 handle on the
                                               // window's own thread.
                                               window.ContentRendered += ( o, eventArgs ) =>
                                               {
                                                   _Owner.Dispatcher.InvokeAsync( () =>
                                                                                  {
                                                                                      // Skipped when the service was disposed before this
                                                                                      // posted work ran.
                                                                                      if ( _Window != null )
                                                                                      {
                                                                                          IntPtr ownerWindowHandle = new WindowInteropHelper( _Window ).Handle;
                                                                                          try
                                                                                          {
                                                                                              // A window already removed by OnDialogClosed is not
                                                                                              // given an owner. For a progress indicator, the
                                                                                              // blackout bitmap is dropped only once the window
                                                                                              // has rendered.
                                                                                              if ( _ChildCustomWindows.Contains( window ) )
                                                                                              {
                                                                                                  window.Dispatcher.Invoke( () =>
                                                                                                                            {
                                                                                                                                new WindowInteropHelper( window ).Owner = ownerWindowHandle;
                                                                                                                                if ( pivm != null )
                                                                                                                                {
                                                                                                                                    pivm.BlackoutBackground = null;
                                                                                                                                }
                                                                                                                            } );
                                                                                              }
                                                                                          }
                                                                                          catch ( TaskCanceledException ) { }
                                                                                      }
                                                                                  }, DispatcherPriority.Background );
                                               };
                                               // Closing is raised on the window's thread, but the
                                               // view model is asked on the owner's thread through
                                               // InvokeAsync. Nothing is posted once _Owner has
                                               // been cleared by Dispose.
                                               window.Closing += ( sender, args ) =>
                                                                 {
                                                                     _Owner?.Dispatcher?.InvokeAsync( () =>
                                                                                                      {
                                                                                                          args.Cancel = !content.OnClosing();
                                                                                                          if ( !args.Cancel )
                                                                                                          {
                                                                                                              OnDialogClosed( content );
                                                                                                              // The delegates are cleared and OnClosed is called
                                                                                                              // on the window's thread, posted ahead of the
                                                                                                              // shutdown below.
                                                                                                              window.Dispatcher.InvokeAsync( () =>
                                                                                                                                             {
                                                                                                                                                 content.Show = null;
                                                                                                                                                 content.Hide = null;
                                                                                                                                                 content.Activate = null;
                                                                                                                                                 content.Close = null;
                                                                                                                                                 content.OnClosed();
                                                                                                                                             } );
                                                                                                              if ( content.ActivateMainWindowOnClose )
                                                                                                              {
                                                                                                                  _Window.Activate();
                                                                                                              }
                                                                                                              // Shutting down this window's dispatcher ends
                                                                                                              // Dispatcher.Run on the thread that
                                                                                                              // PrepareReserveWindow started, so each parallel
                                                                                                              // window uses, and releases, its own thread.
                                                                                                              window.Dispatcher?.InvokeShutdown();
                                                                                                          }
                                                                                                      } );
                                                                 };
                                               // Activation callbacks are moved to the owner's
                                               // thread and are skipped once Dispose has cleared
                                               // _Owner.
                                               window.Activated += ( sender, args ) => _Owner?.Dispatcher?.InvokeAsync( content.OnActivated );
                                               window.Deactivated += ( sender, args ) => _Owner?.Dispatcher?.InvokeAsync( content.OnDeactivated );
                                               // Each control delegate calls the window
                                               // synchronously on the window's thread. Unlike the
                                               // other paths, these are bound before the window
                                               // loads.
                                               content.Show = () => window.Dispatcher.Invoke( window.Show );
                                               content.Hide = () => window.Dispatcher.Invoke( window.Hide );
                                               content.Activate = () => window.Dispatcher.Invoke( window.Activate );
                                               content.Close = () => window.Dispatcher.Invoke( window.Close );
                                               window.Show();
                                           } );
            // A replacement reserve is queued on the owner's dispatcher without waiting. Until it
            // is ready, _ReservedWindow stays null and the next parallel call builds one
            // synchronously.
            _Owner?.Dispatcher?.InvokeAsync( () => PrepareReserveWindow() );
        }

        /// <summary>
        /// Create UI Window for specified UI View Model instance.
        /// </summary>
        /// <param name="content">UI View Model.</param>
        /// <param name="style">Style of a window to be applied.</param>
        /// <param name="dt">DataTemplate of a window to be applied.</param>
        /// <returns>UI Window if content is not null.</returns>
        private UIWindow CreateWindow( IDialogViewModel content, Style style = null, DataTemplate dt = null )
        {
            // A null content returns a null window without any lookup.
            UIWindow window = null;
            if ( content != null )
            {
                if ( style == null || dt == null )
                {
                    // The style and template come from the owner's resources, so they are looked
                    // up on the owner's thread at Send priority. An exception thrown inside Invoke
                    // reaches the caller of CreateWindow.
                    _Owner.Dispatcher.Invoke( DispatcherPriority.Send, () =>
                    {
                        // should be executed on owner thread only
                        if ( style == null )
                        {
                            style = _Owner.FindResource( typeof( UIWindow ) ) as Style;
                        }

                        if ( dt == null )
                        {
                            try
                            {
                                dt = _Owner.FindResource( new DataTemplateKey( content.GetType() ) ) as DataTemplate;
                            }
                            catch
                            {
                                throw new ArgumentException( "Can not find DataTemplate for " + content.GetType() + " type." );
                            }
                        }
                    } );
                }
                // Also rejects a template key resource that was found but was not a DataTemplate,
                // because the as cast leaves dt null.
                if ( dt?.DataTemplateKey == null )
                {
                    throw new ArgumentException( "Can not find DataTemplate for " + content.GetType() + " type." );
                }
                var mode = GetWindowMode( content );
                // Both callers run this inside the owner's dispatcher Invoke, so the new window
                // belongs to the owner's thread. It can be closed only under the Official theme
                // and in Dialog or Wizard mode; for example, a message box gets CanClose false in
                // every theme.
                window = new UIWindow
                         {
                             Owner = null,
                             Style = style,
                             Mode = GetWindowMode( content ),
                             CanClose = ApplicationResources.Instance.ActiveThemeType == Zenlelio.WELVIREL.UI.Enumerations.EUITheme.Official && (mode == EWindowMode.Dialog || mode == EWindowMode.Wizard),
                             DataContext = content,
                             ButtonState = EButtonStates.NoButtons,
                             ResizeMode = ResizeMode.NoResize,
                             ShowInTaskbar = false,
                             AllowsTransparency = true,
                             WindowStartupLocation = WindowStartupLocation.CenterOwner
                         };
                 // A progress indicator follows every owner size, location and state change
                 // through OnWindowSizeChanged, and gets a padded frame. The non-modal OnClosed
                 // removes this subscription.
                 if ( content is UIProgressIndicatorViewModel )
                {
                    _Window.StateChanged += OnWindowSizeChanged;
                    _Window.LocationChanged += OnWindowSizeChanged;
                    _Window.SizeChanged += OnWindowSizeChanged;
                    window.Padding = new Thickness( 4, 32, 4, 4 );
                }
                window.Resources[dt.DataTemplateKey] = dt;
                // Colour scheme and culture are copied from the application, and spacing is always
                // set to none.
                ApplicationResources.SetColorScheme( window, ApplicationResources.Instance.ColorScheme );
                ApplicationResources.SetSpacingScheme( window, Zenlelio.WELVIREL.UI.Enumerations.EUISpacingScheme.NoSpace ); // No spacing.
                ApplicationResources.SetCulture( window, ApplicationResources.Instance.Culture );
                EFontSetting defaultFontSetting;
                // The default font setting is read on the owner's thread and applied on the
                // window's thread, marshalling either step when the current thread is not the
                // right one.
                if (_Owner.Dispatcher.CheckAccess())
                {
                    defaultFontSetting = UISettings.GetDefaultFontSetting(_Owner);
                }
                else  // if Dispatcher does not allow access, call it in right context
                {
                    defaultFontSetting = _Owner.Dispatcher.Invoke(() => UISettings.GetDefaultFontSetting(_Owner));
                }
                // set default value and react on changes
                if (window.Dispatcher.CheckAccess())
                {
                    UISettings.SetDefaultFontSetting(window, defaultFontSetting);
                }
                else  // if Dispatcher does not allow access, call it in right context
                {
                    window.Dispatcher.Invoke(() => UISettings.SetDefaultFontSetting(window, defaultFontSetting));
                }
                // The view model is given both windows, and a message box view model also passes
                // its IsAnimated value to the window's animation lock.
                if ( content is IInverseWindowDependency dependency )
                {
                    dependency.Window = window;
                    dependency.ParentWindow = _Window;
                    var uiMsgBoxViewModel = content as UIMessageBoxViewModel;
                    if (uiMsgBoxViewModel != null)
                    {
                        UIDialogAnimationBehaviours.SetIsAnimationLocked( window, uiMsgBoxViewModel.IsAnimated );
                    }
                }
            }
            return window;
        }

        /// <summary>
        /// Get window mode according to the capabilities of view model.
        /// </summary>
        private static EWindowMode GetWindowMode( IDialogViewModel viewModel )
        {
            // The checks run in order, so a view model that is both a progress indicator and a
            // message box gets ProgressIndicator. Anything not matched becomes Dialog.
            if ( viewModel is IUIProgressIndicator || viewModel is IUISplashScreen )
            {
                return EWindowMode.ProgressIndicator;
            }
            if ( viewModel is IUIMessageBox )
            {
                return EWindowMode.MessageBox;
            }
            if(viewModel is IUIWizardDialog)
            {
                return EWindowMode.Wizard;
            }
            return EWindowMode.Dialog;
        }

        /// <summary>Event handler for owner window size has changed</summary>
        private void OnWindowSizeChanged( object sender, EventArgs e )
        {
            // Unlike OnLocationSizeStateChanged, this stretches every registered child window, not
            // only progress indicators, to cover the owner bounds, and it runs synchronously on
            // the owner's thread.
            var ownerBounds = GetOwnerWindowBounds();
            if ( !ownerBounds.IsEmpty )
            {
                try
                {
                    _Window.Dispatcher.Invoke(() =>
                                              {
                                                  // ToList copies the set before each window is
                                                  // resized on its own dispatcher.
                                                  _ChildCustomWindows.ToList().ForEach( w => w.Dispatcher.Invoke( () =>
                                                   {
                                                       w.Width = ownerBounds.Width;
                                                       w.Height = ownerBounds.Height;
                                                       w.Left = ownerBounds.Left;
                                                       w.Top = ownerBounds.Top;
                                                   } ) );
                                              });
                }
                catch ( TaskCanceledException ) { }
            }
        }

        /// <summary>
        /// Sets AutomationId property value of specified window.
        /// </summary>
        /// <param name="window">Target window.</param>
        /// <param name="viewmodel">Input view model which can implement IDialogAutomationViewModel interface.</param>
        /// <param name="defaultId">Default id, if input view model does not implement interface IDialogAutomationViewModel.</param>
        private static void SetAutomationId( Window window, IDialogViewModel viewmodel, string defaultId )
        {
            // The id from the view model wins; when the view model lacks
            // IDialogAutomationViewModel or returns a null id, defaultId is used.
            AutomationProperties.SetAutomationId( window, viewmodel is IDialogAutomationViewModel model ? model.AutomationId??defaultId : defaultId );
        }

        /// <summary>
        /// Get bounds of owner window.
        /// </summary>
        private Rect GetOwnerWindowBounds()
        {
            // Because && binds tighter than ||, this branch runs when the owner is maximized or
            // when both of its actual dimensions are still zero (not yet laid out). Either way the
            // monitor's working area is used instead of the window's own size.
            if ( _Window.WindowState == WindowState.Maximized || _Window.ActualWidth<double.Epsilon && _Window.ActualHeight<double.Epsilon )
            {
                Rectangle workingArea;
                var uiWindow = _Window as UIWindow;
                var monitorId = uiWindow?.MonitorId;
                // The monitor is looked up first by the UIWindow's MonitorId device path. A plain
                // Window gives a null id, and the result depends on the native helper.
                var matchingScreen = _NativeMethods.GetScreenFromDevicePath( monitorId );
                if ( matchingScreen != null )
                {
                    workingArea = matchingScreen.WorkingArea;
                }
                else
                {
                    var windowHandle = new WindowInteropHelper( _Window ).Handle;
                    // Without a matching device path, the screen holding the owner handle is used,
                    // or the primary screen while no handle exists yet.
                    workingArea = windowHandle.ToInt32() > 0 
                                      ? Screen.FromHandle( windowHandle ).WorkingArea 
                                      : Screen.PrimaryScreen.WorkingArea;
                }
                var dpiScaleInfo = VisualTreeHelper.GetDpi( _Window );
                // Screen working areas are in device pixels and are divided by the DPI scale to
                // get WPF units. For example, a 2560×1400 area at scale 1.5 becomes about
                // 1706.7×933.3.
                return new Rect( workingArea.Left / dpiScaleInfo.DpiScaleX, 
                                 workingArea.Top / dpiScaleInfo.DpiScaleY, 
                                 workingArea.Width / dpiScaleInfo.DpiScaleX, 
                                 workingArea.Height / dpiScaleInfo.DpiScaleY );
            }
            if ( _Window.WindowState != WindowState.Minimized )
            {
                // In the normal state the owner window's own position and actual size are used.
                return new Rect( _Window.Left, _Window.Top, _Window.ActualWidth, _Window.ActualHeight );
            }
            // A minimized owner gives Rect.Empty, which the handlers check through IsEmpty before
            // moving any window.
            return Rect.Empty;
        }

        /// <summary>
        /// Raise the event DialogLoadedInt to notify subscribers about it.
        /// </summary>
        /// <param name="dialog">Opened dialog.</param>
        private void OnDialogLoaded( object dialog )
        {
            // Registration uses the view model's Window property, so that property must already be
            // set, as CreateWindow and ShowCustomWindowParallel do. A HashSet ignores the same
            // window added twice.
            if ( dialog is IInverseWindowDependency idDependency )
            {
                _ChildCustomWindows.Add( idDependency.Window );
            }
            DialogLoadedInt?.Invoke( dialog, new EventArgs() );
        }

        /// <summary>
        /// Raise the event DialogClosedInt to notify subscribers about it.
        /// </summary>
        /// <param name="dialog">Closed dialog.</param>
        private void OnDialogClosed( object dialog )
        {
            // Subscribers are told first. The window is then unregistered, and both window links
            // on the view model are cleared.
            DialogClosedInt?.Invoke( dialog, EventArgs.Empty );
            if ( !(dialog is IInverseWindowDependency idDependency) )
            {
                return;
            }
            _ChildCustomWindows.Remove( idDependency.Window );
            idDependency.Window = null;
            idDependency.ParentWindow = null;
        }
        #endregion Instance methods

        #region Instance fields

        /// <summary>
        /// Container window monitoring all events.
        /// </summary>
        private Window _Window;
        /// <summary>
        /// Dialog owner.
        /// </summary>
        private FrameworkElement _Owner;
        /// <summary>
        /// Hosting window of all presented UI Dialogs
        /// </summary>
        private UIWindow _ReservedWindow;
        /// <summary>
        /// Child custom windows: strong link if parent will be closed all windows also being closed. 
        /// </summary>
        private readonly HashSet<Window> _ChildCustomWindows = new HashSet<Window>();
        /// <summary>
        /// Field providing native interop methods.
        /// </summary>
        private readonly Helpers.INativeMethods _NativeMethods = new NativeMethods();
        #endregion Instance fields
    }
}
