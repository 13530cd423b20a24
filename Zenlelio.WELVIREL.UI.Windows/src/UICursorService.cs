/*
 * Tracks and sets the cursor of one WPF element by EUICursors value, translating to and from
 * Cursor objects through UICursors.Dictionary and running each read or write on the element's
 * dispatcher thread. A DependencyPropertyChangedNotifier watches the element's Cursor property and
 * turns its changes into ActiveCursorChanged. ScheduleProcessingCursorAsync shows a processing
 * cursor at once and starts a DispatcherTimer at ApplicationIdle priority whose tick restores the
 * idle cursor. The _IsTimerLocked flag is 1 from a schedule until its tick, and other calls return
 * false in that window. Dispose stops the timer and releases the notifier on the dispatcher
 * thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Manages a target elements cursor. This class is threadsafe.
    /// </summary>
    public class UICursorService : IUICursorService
    {
        /// <summary>
        /// Holds the target element as its Source; ActiveCursor reads the element from here, so the
        /// service keeps no separate reference to it.
        /// </summary>
        private DependencyPropertyChangedNotifier<FrameworkElement, Cursor> _CursorNotifier;
        /// <summary>
        /// 1 while a scheduled processing cursor waits for its idle tick, 0 otherwise; it is a long
        /// so Interlocked.Read and Exchange can act on it.
        /// </summary>
        private long _IsTimerLocked;
        private Dispatcher _Dispatcher;
        private DispatcherTimer _DispatcherTimer;

        /// <summary>
        /// Creates a new instance of <see cref="UICursorService"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public UICursorService(FrameworkElement targetElement)
        {
            if (targetElement is null)
            {
                throw new ArgumentNullException(nameof(targetElement));
            }

            _CursorNotifier = new DependencyPropertyChangedNotifier<FrameworkElement, Cursor>(targetElement, FrameworkElement.CursorProperty);
            // Forwards every change of the element's Cursor with this service as sender and empty
            // arguments, whether the change came from this service or elsewhere.
            _CursorNotifier.ValueChanged += (object sender, EventArgs args) => ActiveCursorChanged?.Invoke(this, EventArgs.Empty);
            _Dispatcher = targetElement.Dispatcher;
        }

        #region Implementation
        #region IUICursorService
        #region IDisposable
        public void Dispose()
        {
            // After an off-thread Dispose this field is null, so a later call does nothing.
            if (_Dispatcher != null!)
            {
                // On the UI thread the timer and notifier are released at once; from any other
                // thread that work is queued to the dispatcher.
                if (_Dispatcher.CheckAccess())
                {
                    _DispatcherTimer?.Stop();
                    _CursorNotifier?.Dispose();
                }
                else
                {
                    //Over-closure of these variable references is necessary due to a microsoft, WPF framework bug. 
                    //They will lead to ExecutionEngineExceptions without it. 
                    //Microsoft might fix this bug in the future.
                    //https://github.com/dotnet/runtime/issues/37089
                    //https://aka.ms/dotnet-issue-policy
                    //Tested on version 4.8.
                    Dispatcher dispatcher = _Dispatcher;
                    _Dispatcher = null;
                    DispatcherTimer dispatcherTimer = _DispatcherTimer;
                    _DispatcherTimer = null;
                    DependencyPropertyChangedNotifier<FrameworkElement, Cursor> cursorNotifier = _CursorNotifier;
                    _CursorNotifier = null;
                    // ContextIdle priority runs the release after pending input and render work
                    // already queued on the dispatcher.
                    dispatcher.InvokeAsync(() =>
                    {
                        dispatcherTimer?.Stop();
                        cursorNotifier?.Dispose();
                    }, DispatcherPriority.ContextIdle);
                }
            }
        }
        #endregion
        #region IUICursorService           
        /// <summary>
        /// Sets the <see cref="FrameworkElement.Cursor"/> property of the target control.
        /// </summary>
        public async Task<bool> ScheduleProcessingCursorAsync(
            EUICursors? processingCursor = EUICursors.Wait, EUICursors? idleCursor = null)
        {
            // A pending schedule makes this call return false at once without touching the cursor.
            if (Interlocked.Read(ref _IsTimerLocked) != 0)
            {
                return false;
            }
            Interlocked.Exchange(ref _IsTimerLocked, 1);
            var dispatcherOperation = _Dispatcher.InvokeAsync(() =>
                    {
                        // Runs on the dispatcher thread, so the setter takes its direct path.
                        ActiveCursor = processingCursor;
                        // Each schedule makes a fresh timer; the field only keeps the latest one
                        // so Dispose can stop it.
                        _DispatcherTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle, _Dispatcher);
                        // With the default zero interval the tick is queued at ApplicationIdle
                        // priority, so it fires once the dispatcher has drained all busier work,
                        // which restores the idle cursor after the UI has settled.
                        _DispatcherTimer.Tick += (object o, EventArgs e) =>
                        {
                            (o as DispatcherTimer)?.Stop();
                            // Clears the flag before restoring the cursor so a new schedule is
                            // accepted from here on.
                            Interlocked.Exchange(ref _IsTimerLocked, 0);
                            ActiveCursor = idleCursor;
                        };
                        _DispatcherTimer.Start();
                    }
                , DispatcherPriority.Send);

            // Completes when the processing cursor is set and the timer started, not when the idle
            // cursor returns.
            await dispatcherOperation.Task.ConfigureAwait(true);
            return true;
        }

        #region private
        /// <summary>
        /// Finds the enum key whose cached Cursor is the element's current Cursor; for a cursor not
        /// taken from the dictionary, or null, it returns null.
        /// </summary>
        private static EUICursors? GetActiveCursor(FrameworkElement targetElement)
        {
            var validCursors = UICursors.Dictionary
                    .Where((pair) => pair.Value == targetElement.Cursor)
                    .Select((pair) => pair.Key)
                    .ToArray()
                ;
            return !validCursors.Any() ? null : validCursors.First();
        }

        private static void SetActiveCursor(FrameworkElement targetElement, EUICursors? value)
        {
            // A null value clears the element's own cursor; a non-null value takes the cached
            // instance, which keeps GetActiveCursor able to match it later.
            targetElement.Cursor = value == null ? null : UICursors.Dictionary[value.Value];
        }
        #endregion
        #endregion
        #region IUICursor
        /// <inheritdoc/>
        public EUICursors? ActiveCursor
        {
            get
            {
                EUICursors? ret = null;
                FrameworkElement targetElement = _CursorNotifier.Source;
                if (targetElement != null!)
                {
                    if (targetElement.Dispatcher.CheckAccess())
                    {
                        ret = GetActiveCursor(targetElement);
                    }
                    else
                    {
                        // Invoke blocks this thread until the dispatcher has run the lookup, so
                        // ret is set before it is returned.
                        _ = targetElement.Dispatcher.Invoke(() => ret = GetActiveCursor(targetElement));
                    }
                }
                return ret;
            }
            set
            {
                FrameworkElement targetElement = _CursorNotifier.Source;
                if (targetElement != null!)
                {
                    if (targetElement.Dispatcher.CheckAccess())
                    {
                        SetActiveCursor(targetElement, value);
                    }
                    else
                    {
                        // Synchronous, so the cursor is already set when the setter returns.
                        targetElement.Dispatcher.Invoke(() => SetActiveCursor(targetElement, value));
                    }
                }
            }
        }

        public event EventHandler ActiveCursorChanged;
        #endregion
        #endregion
        #endregion
    }
}
