/*
 * A WPF templated control that turns right-button mouse drags into 3D rotation quaternions. A
 * right-button press records the start point and picks a rotation center. Mouse moves past the
 * system drag distance place the rotation-center part once, swap the cursor, capture the mouse and
 * apply incremental rotations through SetRotation. Release restores the cursor and clears the drag
 * flags. Initialize and Release register and unregister MouseRightButtonDown with the active event
 * sources. The control is also an IDirectEventSource that forwards registrations to a router it
 * creates on first use.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Initialize throws when the applied template has no UIRotationCenter under this name.
    /// </summary>
    [TemplatePart(Name = _ROTATION_CENTER_NAME, Type = typeof(UIRotationCenter))]
    public class UITransformationHelper : UIBase3DControl, IDirectEventSource
    {
        #region Fields

        private const String _ROTATION_CENTER_NAME = "PART_RotationCenter";
        private UIRotationCenter _RotationCenter;
        /// <summary>
        /// _InputStartPos is the press point and is used only for the drag threshold.
        /// _InputCurrentPos is the last point that produced a rotation, so each rotation uses the
        /// delta since then. _RotationCenterPos is the center chosen at press time.
        /// </summary>
        private Point _InputStartPos, _InputCurrentPos, _InputNewPos, _RotationCenterPos;
        /// <summary>
        /// The radius cancels out in RotateRollingBall, so the angle in degrees is simply drag
        /// length divided by pi.
        /// </summary>
        private const Double _ROLLING_BALL_RADIUS = 180.0;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Gets or sets a custom event source to get preview mouse and key events from this source.
        /// </summary>
        [Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
        [Category("UI")]
        public IUICursorService CustomCursorService
        {
            get { return (IUICursorService)GetValue(CustomCursorServiceProperty); }
            set { SetValue(CustomCursorServiceProperty, value); }
        }

        /// <summary>
        /// Changing this moves the MouseRightButtonDown registration from the old source to the new
        /// one. When it is null, Initialize uses the control itself as the source.
        /// </summary>
        public IDirectEventSource CustomDirectEventSource
        {
            get { return (IDirectEventSource)GetValue(CustomDirectEventSourceProperty); }
            set { SetValue(CustomDirectEventSourceProperty, value); }
        }

        public Boolean IsRotationCenterVisible
        {
            get { return (Boolean)GetValue(IsRotationCenterVisibleProperty); }
            set { SetValue(IsRotationCenterVisibleProperty, value); }
        }

        /// <summary>
        /// The setter throws, and only SetValue calls inside the control change the value. It
        /// becomes true on the first move that applies a rotation and false on a right-button
        /// release over the control.
        /// </summary>
        public Boolean IsRotationChanging
        {
            get { return (Boolean)GetValue(IsRotationChangingProperty); }
            set { throw new NotSupportedException($"An attempt to modify read-only property {nameof(IsRotationChanging)}"); }
        }

        /// <summary>
        /// This holds the NaN default until the first drag in a gesture passes the threshold and
        /// SetRotationCenter publishes the chosen point.
        /// </summary>
        public Point RotationCenter
        {
            get { return (Point)GetValue(RotationCenterProperty); }
            set { throw new NotSupportedException($"An attempt to modify read-only property {nameof(RotationCenter)}"); }
        }

        /// <summary>
        /// When set, it maps the press point to the rotation center and overrides both the pointer
        /// and the viewport-center choices. Left Ctrl still selects the camera-axis rotation mode.
        /// </summary>
        public Func<Point, Point> RotationCenterValidator
        {
            get => (Func<Point, Point>)GetValue(RotationCenterValidatorProperty);
            set => SetValue(RotationCenterValidatorProperty, value);
        }

        #endregion

        #region Dependency Properties Initialization

        public static readonly DependencyProperty CustomCursorServiceProperty;
        public static readonly DependencyProperty CustomDirectEventSourceProperty;
        public static readonly DependencyProperty IsRotationCenterVisibleProperty;
        public static readonly DependencyProperty IsRotationChangingProperty;
        public static readonly DependencyProperty RotationCenterProperty;
        public static readonly DependencyProperty RotationCenterValidatorProperty;

        #endregion

        #region .Ctor

        static UITransformationHelper()
        {
            // The callback hands the new value to OnCustomCursorServiceChanged, which falls back
            // to the application cursor service on null.
            CustomCursorServiceProperty = DependencyProperty.Register(nameof(CustomCursorService), typeof(IUICursorService), typeof(UITransformationHelper), new PropertyMetadata(null, (d, e) =>
            {
                ((UITransformationHelper)d).OnCustomCursorServiceChanged((IUICursorService)e.NewValue);
            }));

            CustomDirectEventSourceProperty = DependencyProperty.Register(nameof(CustomDirectEventSource), typeof(IDirectEventSource), typeof(UITransformationHelper), new PropertyMetadata(null, (o, args) =>
            {
                ((UITransformationHelper)o).OnCustomDirectEventSourceChanged((IDirectEventSource)args.OldValue, (IDirectEventSource)args.NewValue);
            }));

            IsRotationCenterVisibleProperty = DependencyProperty.Register(nameof(IsRotationCenterVisible), typeof(Boolean), typeof(UITransformationHelper), new PropertyMetadata(true));
            IsRotationChangingProperty = DependencyProperty.Register(nameof(IsRotationChanging), typeof(Boolean), typeof(UITransformationHelper), new PropertyMetadata(false));
            RotationCenterProperty = DependencyProperty.Register(nameof(RotationCenter), typeof(Point), typeof(UITransformationHelper), new PropertyMetadata(new Point(Double.NaN, Double.NaN)));
            RotationCenterValidatorProperty = DependencyProperty.Register(nameof(RotationCenterValidator), typeof(Func<Point, Point>), typeof(UITransformationHelper), new PropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(UITransformationHelper), new FrameworkPropertyMetadata(typeof(UITransformationHelper)));
        }

        /// <summary>
        /// At construction the property still holds its default, so the fallback service is used. A
        /// later assignment replaces it through the property callback.
        /// </summary>
        public UITransformationHelper()
        {
            _CursorService = CustomCursorService ?? ApplicationResources.Instance.CursorService;
        }

        #endregion

        #region UI3DControl Members

        protected override BaseModelVisual3D InternalModelVisual3D { get; }

        protected override void Initialize()
        {
            base.Initialize();

            RegisterAll(CurrentEventSource);

            _RotationCenter = GetTemplateChild(_ROTATION_CENTER_NAME) as UIRotationCenter;
            if (_RotationCenter == null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(_ROTATION_CENTER_NAME, typeof(UIRotationCenter), null);
            }

            // A null old value makes ChangeRegister only register. With no custom source, the
            // request ends up in this control's own InputEventRouter.
            OnCustomDirectEventSourceChanged(null, CustomDirectEventSource ?? this);
        }

        protected override void Release()
        {
            // Teardown runs in the reverse order of Initialize, unregistering before the template
            // part reference is dropped.
            OnCustomDirectEventSourceChanged(CustomDirectEventSource ?? this, null);

            UnregisterAll(CurrentEventSource);
            _RotationCenter = null;

            base.Release();
        }

        protected override void UpdateCamera()
        {

        }

        #endregion

        #region Event handlers

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Any capture left over from an earlier gesture is released before the press is
            // evaluated.
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            if (!IsMouseOver) { return; }

            base.OnMouseRightButtonDown(e);

            // Drag state is reset so that each press starts a new gesture, and all three positions
            // start at the press point.
            _DragStarted = _IsCtrlKeyDown = false;
            _IsMouseRightButtonDown = true;
            Point pos = e.GetPosition(this);
            _InputStartPos = _InputCurrentPos = _RotationCenterPos = pos;

            // Only the left Ctrl key is checked, and only at press time. Pressing Ctrl mid-drag
            // does not switch modes.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                _IsCtrlKeyDown = true;
            }

            if (RotationCenterValidator != null)
            {
                _RotationCenterPos = this.RotationCenterValidator.Invoke(pos);
                return;
            }

            _RotationCenterPos = _IsCtrlKeyDown
                ? Helpers.MathHelpers.GetViewportCenter(ActualWidth, ActualHeight)
                : pos;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!IsMouseOver) { return; }

            base.OnMouseMove(e);

            // Both the flag and the live button state are required. Because OnMouseEnter clears
            // the flag, a button already held when entering the control does not rotate anything.
            if (_IsMouseRightButtonDown && Mouse.RightButton == MouseButtonState.Pressed)
            {
                _InputNewPos = e.GetPosition(this);
                // The threshold is measured from the press point, not the last point. A pointer
                // that drifts back near the start stops producing rotations.
                if (Math.Abs(_InputNewPos.X - _InputStartPos.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(_InputNewPos.Y - _InputStartPos.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The rotation-center part is positioned once per gesture, on the first move
                    // past the threshold.
                    if (!_DragStarted)
                    {
                        SetRotationCenter();
                        _DragStarted = true;
                    }

                    SetCursor(EUICursors.ComputerGraphics);
                    CaptureMouse();

                    // _InputCurrentPos advances only after a rotation is applied. Small moves
                    // therefore accumulate until the transformed vector reaches length 1.
                    var iptX = _InputNewPos.X - _InputCurrentPos.X;
                    var iptY = _InputNewPos.Y - _InputCurrentPos.Y;
                    Vector3D screenVectorDir = TransformScreenVector(iptX, iptY);
                    var screenVectorLength = screenVectorDir.Length;

                    if (screenVectorLength >= 1)
                    {
                        SetValue(IsRotationChangingProperty, true);
                        // Both the look direction and the drag vector pass through the current
                        // rotation's matrix, so the new axis is derived in the already rotated
                        // frame.
                        Matrix3D rotMat = Rotation.AsMatrix();
                        // Viewport coordinates are needed only for the angle in RotateCameraAxis,
                        // but they are computed for both modes.
                        Point currentNormal = Helpers.MathHelpers.ScreenToViewportCoordinates(_InputCurrentPos, ActualWidth, ActualHeight);
                        Point newNormal = Helpers.MathHelpers.ScreenToViewportCoordinates(_InputNewPos, ActualWidth, ActualHeight);

                        if (_IsCtrlKeyDown)
                        {
                            RotateCameraAxis(Transform(LookDirection, rotMat), currentNormal, newNormal);
                        }
                        else
                        {
                            RotateRollingBall(Transform(LookDirection, rotMat), Transform(screenVectorDir, rotMat), screenVectorLength);
                        }

                        _InputCurrentPos = _InputNewPos;
                    }
                }
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Capture and cursor are restored even when the release happens outside the control,
            // before the IsMouseOver check.
            ReleaseMouseCapture();

            ResetCursor();

            // Only a real drag marks the event handled. A plain right click without movement still
            // reaches other handlers.
            if (_DragStarted)
            {
                e.Handled = true;
            }

            if (!IsMouseOver) { return; }

            base.OnMouseRightButtonUp(e);

            SetValue(IsRotationChangingProperty, false);

            _IsMouseRightButtonDown = _IsCtrlKeyDown = false;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // This keeps a right button held during entry from being treated as a press made
            // inside the control.
            _IsMouseRightButtonDown = false;
        }

        private void OnCustomDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue)
        {
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(MouseRightButtonDown), this);
        }

        private void UnregisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Unregister(source, this, new[] { nameof(MouseRightButtonDown) });
        }

        private void RegisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Register(source, this, new[] { nameof(MouseRightButtonDown) });
        }

        /// <summary>
        /// The cursor remembered for ResetCursor is re-read from the new service, so a later reset
        /// restores that service's cursor.
        /// </summary>
        private void OnCustomCursorServiceChanged(IUICursorService newValue)
        {
            _CursorService = newValue ?? ApplicationResources.Instance.CursorService;
            _CurrentCursor = _CursorService?.ActiveCursor;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The axis is perpendicular to both the view direction and the drag, which gives a
        /// trackball-like tilt. For example, a drag vector of length 10 gives 10*180/(pi*180),
        /// about 3.18 degrees.
        /// </summary>
        private void RotateRollingBall(Vector3D transformedLookDirection, Vector3D screenVectorDir, Double screenVectorLength)
        {
            var axis = Vector3D.CrossProduct(transformedLookDirection, screenVectorDir);
            var angle = screenVectorLength * _ROLLING_BALL_RADIUS / (Math.PI * _ROLLING_BALL_RADIUS);

            SetRotation(new Quaternion(axis, angle));
        }

        /// <summary>
        /// Vector.AngleBetween returns the signed angle in degrees between the two viewport-space
        /// points, so circling the viewport origin rolls around the negated look direction. For
        /// example, moving from (1,0) to (0,1) gives 90 degrees.
        /// </summary>
        private void RotateCameraAxis(Vector3D transformedLookDirection, Point currentPosition, Point newPosition)
        {
            var axis = -transformedLookDirection;
            var angle = Vector.AngleBetween(currentPosition.ToVector(), newPosition.ToVector());
            SetRotation(new Quaternion(axis, angle));
        }

        /// <summary>
        /// The previous cursor is saved only when the cursor actually changes. Repeated calls
        /// during one drag therefore keep the cursor from before the drag.
        /// </summary>
        private void SetCursor(EUICursors newCursor)
        {
            var service = _CursorService;
            var prev = service.ActiveCursor;
            if (prev != newCursor)
            {
                _CurrentCursor = prev;
                service.ActiveCursor = newCursor;
            }
        }

        /// <summary>
        /// This is a no-op when the service already shows the saved cursor. Otherwise it restores
        /// that cursor and clears the saved value.
        /// </summary>
        private void ResetCursor()
        {
            var service = _CursorService;
            if (service.ActiveCursor != _CurrentCursor)
            {
                service.ActiveCursor = _CurrentCursor;
                _CurrentCursor = null;
            }
        }

        private void SetRotationCenter()
        {
            SetValue(RotationCenterProperty, _RotationCenterPos);
            // Canvas.Left and Canvas.Top take effect only when the part's layout parent is a
            // Canvas.
            Canvas.SetLeft(_RotationCenter, _RotationCenterPos.X);
            Canvas.SetTop(_RotationCenter, _RotationCenterPos.Y);
        }

        #endregion

        #region IDirectEventSource Members

        /// <summary>
        /// Requests are forwarded to the lazily created router, and the method returns true only if
        /// the router reports success.
        /// </summary>
        bool IDirectEventSource.Register(string eventName, FrameworkElement element)
        {
            return InputEventRouter?.Register(eventName, element) == true;
        }

        bool IDirectEventSource.Unregister(string eventName, FrameworkElement element)
        {
            return InputEventRouter?.Unregister(eventName, element) == true;
        }

        private IDirectEventSource CurrentEventSource => CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource;
        /// <summary>
        /// The router is built on first use, bound to this control, and then reused for every later
        /// request.
        /// </summary>
        private IDirectEventSource InputEventRouter => _InputEventsRouter ??= new RegisteredElementInputEventRouter(this);
        private IDirectEventSource _InputEventsRouter;
        private Boolean _IsCtrlKeyDown, _IsMouseRightButtonDown, _DragStarted;
        private IUICursorService _CursorService;
        private EUICursors? _CurrentCursor;

        #endregion
    }
}
