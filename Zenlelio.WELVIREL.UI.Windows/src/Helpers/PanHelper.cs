/*
 * Pans a target while the left mouse button is dragged. The helper registers itself with an
 * IDirectEventSource for five mouse event names. _LastMouseMovePosition holds the pan state: a
 * left-only press records it, each move while pressed shifts the target by the delta since the
 * last position, and a release ends the pan. A move without the button, or after IsPanAllowed is
 * cleared, also ends it. While dragging, the mouse is captured and the cursor service shows a pan
 * cursor; the old cursor is restored when the pan ends.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class PanHelper : FrameworkElement
    {
        #region fields

        /// <summary>
        /// Non-null from an accepted press until the pan ends. It is in the pan target's
        /// coordinates, as returned by GetPosition.
        /// </summary>
        private Point? _LastMouseMovePosition;
        /// <summary>
        /// Cursor that was active before the pan cursor was set; ResetTemporaryCursor restores it
        /// and clears this field.
        /// </summary>
        private UI.Enumerations.EUICursors? _OldCursor;
        private IDirectEventSource _DirectEventSource;

        private readonly IPanTargetContainer _PanTarget;
        private readonly IMouseDevice _MouseDevice;
        private readonly IUICursorService _CursorService;

        #endregion fields

        #region construction

        public PanHelper(IPanTargetContainer panTarget, IDirectEventSource directEventSource, IUICursorService cursorService)
        {
            _PanTarget = panTarget ?? throw new ArgumentNullException(nameof(panTarget), "The pan target must be a valid reference to an object.");
            _CursorService = cursorService ?? throw new ArgumentNullException(nameof(cursorService), "The visual tree root must be a valid reference to an object.");
            // Assigning the property rather than the field runs the event registration; the old
            // value is null at this point, so nothing is unregistered.
            DirectEventSource = directEventSource ?? throw new ArgumentNullException(nameof(directEventSource), "The direct event source must be a valid reference to an object.");

            _MouseDevice = new MouseDeviceWrapper();
        }

        internal PanHelper(IPanTargetContainer panTarget, IDirectEventSource directEventSource, IUICursorService cursorService, IMouseDevice device)
        : this(panTarget, directEventSource, cursorService)
        {
            // The chained constructor has already created a MouseDeviceWrapper; it is replaced
            // here by the given device.
            _MouseDevice = device;
        }

        #endregion construction

        #region public and internal properties

        /// <summary>
        /// Defaults to false, so no press is recorded until a caller enables panning.
        /// </summary>
        public bool IsPanAllowed { get; set; }

        public IDirectEventSource DirectEventSource
        {
            get => _DirectEventSource;
            set
            {
                // The old source is unregistered before the field is replaced; assigning the same
                // source unregisters and registers it again.
                OnDirectEventSourceChanged(_DirectEventSource, value);
                _DirectEventSource = value;
            }
        }

        #endregion public and internal properties

        #region event handling

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.Handled || !_PanTarget.IsPanningPossible)
            {
                return;
            }

            // A press counts only when the left button is the sole pressed button, as judged by
            // _MouseDevice.
            if (!_MouseDevice.HasOnlyLeftMouseButtonState(e))
            {
                return;
            }

            if (IsPanAllowed)
            {
                _LastMouseMovePosition = _PanTarget.GetPosition(e);
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Capture is released on every left-button release, even when panning is not possible.
            if (_PanTarget.IsMouseCaptured)
            {
                _PanTarget.ReleaseMouseCapture();
            }

            if (_LastMouseMovePosition.HasValue
            && _PanTarget.IsPanningPossible)
            {
                _LastMouseMovePosition = null;
                ResetTemporaryCursor();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Handled || !_PanTarget.IsPanningPossible)
            {
                return;
            }

            if (IsPanAllowed
            && _LastMouseMovePosition.HasValue
            && (_MouseDevice.GetLeftButtonState(e.MouseDevice) == MouseButtonState.Pressed))
            {
                // Capture and cursor are applied on every drag step; SetTemporaryCursor keeps the
                // cursor saved by the first step.
                _PanTarget.CaptureMouse();
                SetTemporaryCursor(UI.Enumerations.EUICursors.PanJustPushedByHand);

                var mousePos = _PanTarget.GetPosition(e);
                // Example: last position (10,10) and current (14,7) give a move of (4,-3). The
                // stored position is then updated, so each call to Move gets only the step since
                // the previous event.
                var move = mousePos - _LastMouseMovePosition.Value;
                _PanTarget.Move(move);
                _LastMouseMovePosition = mousePos;
            }
            else if (_LastMouseMovePosition.HasValue &&
                     (_MouseDevice.GetLeftButtonState(e.MouseDevice) != MouseButtonState.Pressed || !IsPanAllowed))
            {
                // Ends a pan whose release wasn't seen by the button-up handler, or one that was
                // disallowed mid-drag.
                if (_PanTarget.IsMouseCaptured)
                {
                    _PanTarget.ReleaseMouseCapture();
                }

                ResetTemporaryCursor();
                _LastMouseMovePosition = null;
            }
        }

        #endregion event handling

        #region event management

        private void OnDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue)
        {
            if (oldValue != null)
            {
                oldValue.Unregister("PreviewMouseLeftButtonUp", this);
                oldValue.Unregister("PreviewMouseLeftButtonDown", this);
                oldValue.Unregister("MouseMove", this);
                oldValue.Unregister("MouseEnter", this);
                oldValue.Unregister("MouseLeave", this);
            }
            if (newValue != null)
            {
                newValue.Register("PreviewMouseLeftButtonUp", this);
                newValue.Register("PreviewMouseLeftButtonDown", this);
                newValue.Register("MouseMove", this);
                newValue.Register("MouseEnter", this);
                newValue.Register("MouseLeave", this);
            }
        }

        #endregion event management

        #region helpers

        /// <summary>
        /// Saves the previous cursor only on a real change, so repeated calls with the same cursor
        /// never overwrite the saved original.
        /// </summary>
        private void SetTemporaryCursor(UI.Enumerations.EUICursors newCursor)
        {
            if (_CursorService.ActiveCursor != newCursor)
            {
                _OldCursor = _CursorService.ActiveCursor;
                _CursorService.ActiveCursor = newCursor;
            }
        }

        private void ResetTemporaryCursor()
        {
            // Writes back whatever was saved, which is null if no pan cursor was set since the
            // last reset.
            _CursorService.ActiveCursor = _OldCursor;
            _OldCursor = null;
        }

        #endregion helpers

        #region inner classes

        /// <summary>
        /// Wraps the two mouse-state queries; the internal constructor accepts a replacement
        /// implementation.
        /// </summary>
        internal interface IMouseDevice
        {
            MouseButtonState GetLeftButtonState(MouseDevice device);
            bool HasOnlyLeftMouseButtonState(MouseEventArgs e);
        }

        [ExcludeFromCodeCoverage]
        private class MouseDeviceWrapper : IMouseDevice
        {
            public MouseButtonState GetLeftButtonState(MouseDevice device)
            {
                return device.LeftButton;
            }

            public bool HasOnlyLeftMouseButtonState(MouseEventArgs e)
            {
                return e.HasOnlyMouseButtonState(MouseButton.Left, MouseButtonState.Pressed);
            }
        }

        #endregion inner classes
    }
}
