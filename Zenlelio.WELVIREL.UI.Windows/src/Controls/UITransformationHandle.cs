/*
 * Turns left-button drags on three axis rings into changes of the inherited Rotation property of a
 * WPF 3D control, showing a knob under the pointer and highlighting the arc swept on the ring.
 * Mouse down hit-tests the viewport, disables the rings of the other axes and places the knobs.
 * Each later move either updates hover state or, while the button is held, measures the pointer's
 * screen angle about the control centre, unwraps the 360°→0° jump by counting crossings of the
 * upper vertical half-axis, and composes a quaternion about the knob axis onto the rotation
 * captured at mouse down. The drag fields (_DragState, the crossing counters, _LastRotationAngle,
 * _DragStartSegment and the direction fields) are shared between the mouse handlers and must be
 * cleared together by ResetTransformationMembers. The nested TransformationHandle owns all parts
 * and rebuilds its Content from their models, so CreateModel must run after any part replaces its
 * Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Point = System.Windows.Point;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Implements IUITransformationHandleTestData explicitly near the end, so knob positions, knob
    /// angles and the highlighted segments of the X ring can be read through that interface without
    /// adding public members.
    /// </summary>
    public class UITransformationHandle : UIBase3DControl, IDisposable, IUITransformationHandleTestData
    {
        /// <summary>
        /// Layer keys passed to GetStateBrush for the activated brushes of the three rings; the
        /// default and hovered brushes come from LayerDefault.
        /// </summary>
        public enum LayerActive
        {
            RotationHandleX,
            RotationHandleY,
            RotationHandleZ,
            RotationHandleKnobX,
            RotationHandleKnobY,
            RotationHandleKnobZ,
            RotationHandleKnobOrigin
        }

        /// <summary>
        /// Layer keys for the default and hovered ring brushes, and for the hover brush of each
        /// knob, which HandleKnob picks from its HandleKnobType.
        /// </summary>
        public enum LayerDefault
        {
            RotationHandleX,
            RotationHandleY,
            RotationHandleZ,
            RotationHandleKnobX,
            RotationHandleKnobY,
            RotationHandleKnobZ,
            RotationHandleKnobOrigin
        }

        /// <summary>
        /// Selects which LayerDefault knob brush a HandleKnob uses when hovered or activated;
        /// TransformationHandle.Update switches the drag knob between the three axis values to
        /// match the ring under the pointer.
        /// </summary>
        private enum HandleKnobType
        {
            [Description("Moves with the input element position during MouseOver and Drag along x-Axis Handle")]
            PositionDragX,

            [Description("Moves with the input element position during MouseOver and Drag along y-Axis Handle")]
            PositionDragY,

            [Description("Moves with the input element position during MouseOver and Drag along z-Axis Handle")]
            PositionDragZ,

            [Description("Stays on input element position when Drag starts along Handle")]
            PositionOrigin
        }

        /// <summary>
        /// Flag set that says which rings can be used; the change callback calls UpdateModel, which
        /// shows the rings whose flag is set, hides the others and then re-clips through
        /// UpdateCamera.
        /// </summary>
        public static readonly DependencyProperty DegreesOfFreedomProperty = DependencyProperty.Register(
            "DegreesOfFreedom",
            typeof(EUITransformationDegreesOfFreedom),
            typeof(UITransformationHandle),
            new FrameworkPropertyMetadata(
                EUITransformationDegreesOfFreedom.RotationAll,
                FrameworkPropertyMetadataOptions.AffectsRender,
                (d, e) =>
                {
                    ((UITransformationHandle)d).UpdateModel();
                }));

        public EUITransformationDegreesOfFreedom DegreesOfFreedom
        {
            get => (EUITransformationDegreesOfFreedom)this.GetValue(DegreesOfFreedomProperty);

            set => this.SetValue(DegreesOfFreedomProperty, value);
        }

        /// <summary>
        /// 2π radians; used to wrap segment angles and to reduce the drag angle to less than one
        /// full turn.
        /// </summary>
        private const double _FULL_CIRCLE = 2 * Math.PI;

        /// <summary>
        /// The negated default of LookDirection, i.e. the vector from the centre toward the default
        /// camera position; assigned in the static constructor.
        /// </summary>
        private static readonly Vector3D _DefaultCameraDirection;
        /// <summary>
        /// Unit X, Y and Z axes used as the construction directions of the three rings and of both
        /// knobs, and as the direction the drag knob returns to on button up.
        /// </summary>
        private static readonly Vector3D _DefaultRotationHandleDirectionX;
        private static readonly Vector3D _DefaultRotationHandleDirectionY;
        private static readonly Vector3D _DefaultRotationHandleDirectionZ;

        /// <summary>
        /// Ring radius in model units (152); it also scales the camera distance and light vectors
        /// in UpdateCamera and is the distance at which knobs are placed from the centre.
        /// </summary>
        private readonly double _Radius;
        /// <summary>
        /// Signed distance along the camera vector below which a point counts as behind the rings:
        /// segments there become Deactivated (transparent) and a drag cannot start while the drag
        /// knob lies there. With -10, a point at -5 still counts as in front.
        /// </summary>
        private readonly double _ClippingThreshold;
        /// <summary>
        /// Holds every visible part; InternalModelVisual3D returns it, which is why the handlers
        /// can cast InternalModelVisual3D to TransformationHandle.
        /// </summary>
        private readonly TransformationHandle _Model;

        /// <summary>
        /// Set by Escape during a drag; while set, drag moves and segment clipping are skipped, and
        /// the next button up or mouse enter with the button released clears it.
        /// </summary>
        private bool _IsTransformationCanceled;
        /// <summary>
        /// Set only by a press accepted in OnMouseLeftButtonDown; OnMouseMove uses it to pick the
        /// drag branch. Cleared on button up and on every mouse enter.
        /// </summary>
        private bool _IsMouseLeftButtonDown;

        /// <summary>
        /// Raw control coordinates of the pointer at the end of the previous move; OnMouseMove
        /// converts it to centred coordinates to detect crossings of the upper vertical half-axis.
        /// </summary>
        private Point _MousePositionCurrent;
        private Point _MousePositionNew;
        /// <summary>
        /// Pointer position at mouse down in centred coordinates with Y pointing up; every drag
        /// angle is measured from it, not from the previous move.
        /// </summary>
        private Point _MousePositionStart;
        /// <summary>
        /// Point on the ring circle (radius _Radius) where the knobs were last placed from a hit;
        /// reused for the knobs on mouse down and button up, including when the press itself
        /// missed.
        /// </summary>
        private Point3D _MousePositionOnHandle;
        /// <summary>
        /// Hit point projected into the ring plane at ring radius, captured once per drag start;
        /// each move rotates it by deltaAngle about the knob axis to place the drag knob. Cleared
        /// by ResetTransformationMembers.
        /// </summary>
        private Point3D? _CurrentProjectedHitPoint;

        /// <summary>
        /// Rotation captured at mouse down. Each move composes its delta onto this value rather
        /// than onto the previous move's result, and CancelTransformation restores it.
        /// </summary>
        private Quaternion _RotationStart = Quaternion.Identity;

        /// <summary>
        /// Watch Rotation and LookDirection so the camera-facing vector used for clipping and drag
        /// direction is recomputed whenever either changes; created in Initialize, disposed in
        /// Release.
        /// </summary>
        private DependencyPropertyChangedNotifier<UIBase3DControl, Quaternion> _RotationNotifier;
        private DependencyPropertyChangedNotifier<UIBase3DControl, Vector3D> _LookDirectionNotifier;

        /// <summary>
        /// Screen angle in degrees from the previous drag move; NaN means no move has been measured
        /// yet, and the first drag move seeds it with the start angle.
        /// </summary>
        private double _LastRotationAngle = double.NaN;
        /// <summary>
        /// True when the press landed on any model; a drag already in progress continues only while
        /// it is set.
        /// </summary>
        private bool _MouseDownHit;
        /// <summary>
        /// Set when a drag reverses direction; the following DragStarted pass then keeps the
        /// existing _DragStartSegment instead of looking it up again.
        /// </summary>
        private bool _RestartWhileDragging;
        /// <summary>
        /// Counts of pointer crossings of the upper vertical half-axis, clockwise and
        /// counter-clockwise, since the drag began; used to unwrap the jump between 360° and 0°.
        /// Reset on direction reversal and by ResetTransformationMembers.
        /// </summary>
        private byte _PassedZeroCountCw;
        private byte _PassedZeroCountCcw;
        /// <summary>
        /// +1 or -1 from the drag branch, or null when no drag direction is known;
        /// _StartRotationDir is fixed at drag start and compared with the sign of each later angle.
        /// </summary>
        private int? _StartRotationDir;
        private int? _LastRotationDir;
        /// <summary>
        /// Ring hovered on the previous move; set back to Undefined once the pointer leaves it.
        /// </summary>
        private RotationHandle _LastRing;
        /// <summary>
        /// Visible ring under the pointer and the invisible, wider hit ring of the same axis; both
        /// are chosen only while hovering with the button released, so a drag keeps the ring it
        /// started on.
        /// </summary>
        private RotationHandle _CurrentRing;
        private RotationHandle _CurrentHitRing;
        /// <summary>
        /// Segment of the visible ring where the drag began: (segment start point, segment angle in
        /// radians, segment). Item2 is the base angle of the highlighted sweep.
        /// </summary>
        private Tuple<Point3D, double, RotationHandleSegment> _DragStartSegment;
        /// <summary>
        /// Moves from NoDrag to DragStarted on the first drag move, then to Drag; Canceled when the
        /// press hit nothing, which keeps OnMouseMove from starting a drag.
        /// </summary>
        private DragState _DragState;
        /// <summary>
        /// Result of the most recent viewport hit test; null when the pointer is over no mesh.
        /// </summary>
        private RayMeshGeometry3DHitTestResult _HitTest;

        /// <summary>
        /// True from the first drag move on a ring until ResetTransformationMembers; the CLR setter
        /// throws, so the control sets it only through SetValue.
        /// </summary>
        public static readonly DependencyProperty IsRotationChangingProperty = DependencyProperty.Register(
            "IsRotationChanging",
            typeof(bool),
            typeof(UITransformationHandle),
            new PropertyMetadata(false));
        
        public bool IsRotationChanging
        {
            get => (bool)this.GetValue(IsRotationChangingProperty);
            set => throw new NotSupportedException($"An attempt to modify read-only property {nameof(IsRotationChanging)}");
        }
        /// <summary>
        /// Negates the metadata default of LookDirection so _DefaultCameraDirection points from the
        /// centre toward the camera.
        /// </summary>
        static UITransformationHandle()
        {
            Vector3D dir = (Vector3D)LookDirectionProperty.DefaultMetadata.DefaultValue;
            _DefaultCameraDirection = new Vector3D(-dir.X, -dir.Y, -dir.Z);
            _DefaultRotationHandleDirectionX = new Vector3D(1, 0, 0);
            _DefaultRotationHandleDirectionY = new Vector3D(0, 1, 0);
            _DefaultRotationHandleDirectionZ = new Vector3D(0, 0, 1);
        }

        /// <summary>
        /// _Radius and _ClippingThreshold are assigned before the model is created because the
        /// TransformationHandle constructor reads _Parent._Radius to size the rings and place the
        /// knobs.
        /// </summary>
        public UITransformationHandle()
        {
            _Radius = 152;
            _ClippingThreshold = -10;
            _Model = new TransformationHandle(this);

            // Applies DegreesOfFreedom to the parts; the UpdateCamera call it ends with does
            // nothing while Viewport3D is null.
            this.UpdateModel();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Runs before the notifiers are created, so the values applied here cannot reach
            // OnRotationNotifierValueChanged or OnLookDirectionNotifierValueChanged.
            LifeCycleManagement.ApplyAndPopAllDeferredValues();

            _RotationNotifier = new DependencyPropertyChangedNotifier<UIBase3DControl, Quaternion>(this, RotationProperty);
            _LookDirectionNotifier = new DependencyPropertyChangedNotifier<UIBase3DControl, Vector3D>(this, LookDirectionProperty);

            _RotationNotifier.ValueChanged += this.OnRotationNotifierValueChanged;
            _LookDirectionNotifier.ValueChanged += this.OnLookDirectionNotifierValueChanged;

            UpdateCamera();
            // OnMouseLeftButtonDown gives the control keyboard focus, so Escape during a drag
            // arrives here.
            KeyDown += OnKeyDown;
        }

        /// <summary>
        /// Unsubscribes before disposing and nulls each notifier, so a second Release call skips
        /// them.
        /// </summary>
        protected override void Release()
        {
            if (_RotationNotifier != null)
            {
                _RotationNotifier.ValueChanged -= this.OnRotationNotifierValueChanged;
                _RotationNotifier.Dispose();
                _RotationNotifier = null;
            }

            if (_LookDirectionNotifier != null)
            {
                _LookDirectionNotifier.ValueChanged -= this.OnLookDirectionNotifierValueChanged;
                _LookDirectionNotifier.Dispose();
                _LookDirectionNotifier = null;
            }

            this.KeyDown -= OnKeyDown;

            base.Release();
        }

        /// <summary>
        /// Orbits the orthographic camera instead of turning the model: the look vector is rotated
        /// by _BaseRotation combined with Rotation, scaled to 2.5 × _Radius = 380 units, and the
        /// camera sits at its negation. Example: LookDirection (0,0,-1) with identity rotations
        /// gives LookDirection (0,0,-380) and Position (0,0,380).
        /// </summary>
        protected override void UpdateCamera()
        {
            if (Viewport3D != null)
            {
                OrthographicCamera camera = (OrthographicCamera)Viewport3D.Camera;
                Matrix3D m = Matrix3D.Identity;
                // _BaseRotation alone is used while Rotation is identity; otherwise the two are
                // multiplied.
                Quaternion q = Rotation.IsIdentity ? _BaseRotation : _BaseRotation * Rotation;

                if (!q.IsIdentity)
                {
                    m.Rotate(q);
                }

                camera.LookDirection = (LookDirection * m) * 5.0 * 0.5 * _Radius;
                camera.Position = new Point3D
                {
                    X = -camera.LookDirection.X,
                    Y = -camera.LookDirection.Y,
                    Z = -camera.LookDirection.Z
                };

                // UpDirection is rotated by the same matrix so the camera's roll follows the
                // rotation.
                camera.UpDirection = UpDirection * m;

                // Front light along the rotated look vector scaled by 4 × _Radius; the back light
                // points the opposite way.
                FrontLight.Direction = (LookDirection * m) * 8.0 * 0.5 * _Radius;
                BackLight.Direction = -FrontLight.Direction;

                // Clipping is skipped after Escape so segment states are not changed until the
                // cancelled drag's button is released.
                if (!_IsTransformationCanceled)
                {
                    // -LookDirection × m is the camera-facing vector, the same one SetCameraVector
                    // stores; segments behind the clipping threshold become transparent.
                    ClipSegments(-LookDirection * m);
                    this.UpdateInternalModelVisual3D(null);
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Presses while the pointer is not over the control are ignored and no drag state is
            // touched.
            if (!this.IsMouseOver)
            {
                return;
            }

            base.OnMouseLeftButtonDown(e);

            _IsMouseLeftButtonDown = true;
            e.Handled = true;
            
            Keyboard.Focus(this);

            Point p = Mouse.GetPosition(this);
            // Converts to centred coordinates with Y up: in a 200×200 control a press at (150,50)
            // becomes (50,50).
            _MousePositionStart = new Point(p.X - (0.5 * ActualWidth), (0.5 * ActualHeight) - p.Y);

            HandleKnob handleKnobOrigin = _Model._HandleKnobOrigin;
            HandleKnob handleKnobDrag = _Model._HandleKnobDrag;
            _HitTest = VisualTreeHelper.HitTest(Viewport3D, e.MouseDevice.GetPosition(this)) as RayMeshGeometry3DHitTestResult;
            Model3D modelHit = _HitTest?.ModelHit;
            _MouseDownHit = modelHit != null;

            // On a hit, the knob point is the hit projected into the plane normal to the drag
            // knob's axis, scaled to the ring radius; on a miss the state becomes Canceled, so no
            // drag can start until a reset.
            if (_HitTest != null && _MouseDownHit)
            {
                _MousePositionOnHandle = GetTransformedPointFromPoint(
                    _HitTest.PointHit,
                    _Model._HandleKnobDrag.Dir,
                    _Radius);
            }
            else
            {
                _DragState = DragState.Canceled;
            }

            if (modelHit != null)
            {
                // With no explicit parts GetHitRing searches every ring in Parts order (visible X,
                // Y, Z, then hit rings); Disabled rings never match.
                RotationHandle handleRing = _Model.GetHitRing(modelHit);

                if (handleRing != null)
                {
                    // Every handle of another axis that is not Hidden becomes Disabled, so only
                    // this axis can be hovered or hit during the drag.
                    DisableHandles(handleRing.Axis);
                    // Places the origin knob on the ring at the press point, using that ring's
                    // direction and no offset.
                    handleKnobOrigin.Construct(_MousePositionOnHandle, handleRing.Dir, 0);
                }
            }

            // Keeps the drag knob's current direction; if the press missed, the last known
            // _MousePositionOnHandle is used.
            handleKnobDrag.Construct(_MousePositionOnHandle);

            ((TransformationHandle)this.InternalModelVisual3D).CreateModel();
            UpdateInternalModelVisual3D(e.MouseDevice);
            // Captured after the model update, so it is the rotation that every delta of this drag
            // is composed onto.
            _RotationStart = Rotation;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves outside the control change neither hover nor drag state and do not update
            // _MousePositionCurrent.
            if (!this.IsMouseOver)
            {
                return;
            }

            HandleKnob handleKnobDrag = _Model._HandleKnobDrag;
            RotationHandle handleRingX = _Model._RingX;
            RotationHandle handleRingY = _Model._RingY;
            RotationHandle handleRingZ = _Model._RingZ;
            RotationHandle handleRingHitX = _Model._RingHitX;
            RotationHandle handleRingHitY = _Model._RingHitY;
            RotationHandle handleRingHitZ = _Model._RingHitZ;
            // Camera-facing vector maintained by SetCameraVector; used below for the drag start
            // test and to pick the angle sign.
            Vector3D cameraVector = _Model._CameraVector.Dir;

            _MousePositionNew = Mouse.GetPosition(this);
            // Previous and new pointer positions in centred, Y-up coordinates, needed to detect
            // crossings of the upper vertical half-axis.
            Point mousePositionCurrent = new Point(_MousePositionCurrent.X - (0.5 * ActualWidth), (0.5 * ActualHeight) - _MousePositionCurrent.Y);
            Point mousePositionNew = new Point(_MousePositionNew.X - (0.5 * ActualWidth), (0.5 * ActualHeight) - _MousePositionNew.Y);
            _HitTest = VisualTreeHelper.HitTest(Viewport3D, e.MouseDevice.GetPosition(this)) as RayMeshGeometry3DHitTestResult;
            Model3D modelHit = _HitTest?.ModelHit;

            // hover parts
            if (!_IsMouseLeftButtonDown && e.MouseDevice.LeftButton == MouseButtonState.Released)
            {
                // hit & update new ring
                if (handleRingHitX.HitTest(modelHit))
                {
                    // Hit rings are tested X, then Y, then Z, and the first match wins; the
                    // visible ring of the same axis becomes the one shown as hovered.
                    _CurrentRing = handleRingX;
                    _CurrentHitRing = handleRingHitX;
                }
                else if (handleRingHitY.HitTest(modelHit))
                {
                    _CurrentRing = handleRingY;
                    _CurrentHitRing = handleRingHitY;
                }
                else if (handleRingHitZ.HitTest(modelHit))
                {
                    _CurrentRing = handleRingZ;
                    _CurrentHitRing = handleRingHitZ;
                }
                else
                {
                    // Nothing hit: both are cleared, and the block below returns the previous ring
                    // to Undefined.
                    _CurrentRing = null;
                    _CurrentHitRing = null;
                }

                if (_CurrentRing != null)
                {
                    // The Hovered state is passed on to every segment of the ring that is not
                    // Deactivated.
                    _CurrentRing.State = PartsState.Hovered;

                    // hit on ring?
                    if (modelHit != null)
                    {
                        // Moves the drag knob to where the pointer meets the ring, projected into
                        // the ring plane and scaled to this ring's radius.
                        var point = GetTransformedPointFromPoint(
                            _HitTest.PointHit,
                            handleKnobDrag.Dir,
                            _CurrentRing._Radius);

                        handleKnobDrag.Construct(
                            point,
                            handleKnobDrag.Dir);

                        _MousePositionOnHandle = point;
                    }
                }

                // change cached ring to undefined (default) state?
                if (_LastRing != null && _LastRing != _CurrentRing)
                {
                    // Returns the previously hovered ring to its default look once the pointer has
                    // moved to another ring or off all rings.
                    _LastRing.State = PartsState.Undefined;
                }

                ((TransformationHandle)this.InternalModelVisual3D).CreateModel();
                this.UpdateInternalModelVisual3D(e.MouseDevice);
            }

            // drag
            else if (_IsMouseLeftButtonDown)
            {
                // A drag continues while the press hit something and a drag is in progress, or
                // starts while none is running and the drag knob is in front of the clipping
                // threshold. Example: a knob at -152 along the camera vector (behind the centre)
                // fails the -10 test, so no drag starts there.
                if ((_MouseDownHit && (_DragState == DragState.Drag || _DragState == DragState.DragStarted)) ||
                    (_DragState == DragState.NoDrag &&
                    PointDistanceToPlane(handleKnobDrag.Pos, cameraVector) > _ClippingThreshold))
                {
                    // After Escape the rest of the drag is ignored until the button is released.
                    if (_IsTransformationCanceled) 
                    {
                        return;
                    }

                    // Captures the mouse for the rest of the drag; the capture is released on
                    // button up and in CancelTransformation.
                    this.CaptureMouse();

                    // Screen angles in degrees about the control centre: 0 at the top, increasing
                    // counter-clockwise (left 90, bottom 180, right 270).
                    double rotationAngleStart = GetPictureElementAngle(_MousePositionStart.X, _MousePositionStart.Y, false);
                    double rotationAngleEnd = GetPictureElementAngle(mousePositionNew.X, mousePositionNew.Y, false);

                    // The first move of a drag has no previous angle, so the start angle stands in
                    // for it.
                    if (double.IsNaN(_LastRotationAngle))
                    {
                        _LastRotationAngle = rotationAngleStart;
                    }

                    // Set to the camera vector's component along the knob axis's main direction;
                    // its sign decides below whether screen motion is inverted. Results of
                    // GetMainDir other than ±1, ±2 or ±3 leave it 0.
                    double angleProduct = 0;

                    switch (GetMainDir(handleKnobDrag.Dir))
                    {
                        case -1:
                        case 1:
                            angleProduct = cameraVector.X;
                            break;

                        case -2:
                        case 2:
                            angleProduct = cameraVector.Y;
                            break;

                        case -3:
                        case 3:
                            angleProduct = cameraVector.Z;
                            break;
                    }

                    // Raw difference in degrees; the two branches further down replace it after
                    // the pointer has crossed the top.
                    double deltaAngle = rotationAngleEnd - rotationAngleStart;
                    int rotationDir = 1;

                    // Moving from x ≥ 0 to x < 0 while above the centre crosses the top
                    // counter-clockwise, where the measured angle jumps from near 360 to near 0.
                    if (mousePositionNew.X < 0 && mousePositionCurrent.X >= 0 && mousePositionNew.Y > 0)
                    {
                        _PassedZeroCountCcw++;
                    }
                    
                    // Moving from x < 0 to x ≥ 0 above the centre crosses the top clockwise, where
                    // the angle jumps from near 0 to near 360.
                    if (mousePositionCurrent.X < 0 && mousePositionNew.X >= 0 && mousePositionNew.Y > 0)
                    {
                        _PassedZeroCountCw++;
                    }

                    // Clockwise is -1: the angle fell with no counter-clockwise crossing, or rose
                    // after a clockwise crossing (the 0→360 jump). Example: last 30°, now 20°, no
                    // crossings, gives -1.
                    if ((_LastRotationAngle > rotationAngleEnd && _PassedZeroCountCcw == 0) || (_LastRotationAngle < rotationAngleEnd && _PassedZeroCountCw > 0))
                    {
                        rotationDir = -1;
                    }

                    // Unwraps clockwise drags past the top: start 20°, one clockwise crossing, end
                    // 340° gives -20 - 360 + 340 = -40°.
                    if (_PassedZeroCountCw > _PassedZeroCountCcw && rotationDir < 0)
                    {
                        deltaAngle = -rotationAngleStart - (_PassedZeroCountCw * 360) + rotationAngleEnd;
                    }
                    else if (_PassedZeroCountCw < _PassedZeroCountCcw && rotationDir > 0)
                    {
                        // Unwraps counter-clockwise drags past the top: start 340°, one
                        // counter-clockwise crossing, end 10° gives 360 - 340 + 10 = 30°.
                        deltaAngle = (_PassedZeroCountCcw * 360) - rotationAngleStart + rotationAngleEnd;
                    }

                    _LastRotationAngle = rotationAngleEnd;

                    // When the camera vector's component along the ring axis exceeds 0.025,
                    // direction and delta are both negated, so the same screen motion turns the
                    // object the other way depending on which side of the ring faces the camera.
                    if (angleProduct > 0.025)
                    {
                        rotationDir *= -1;
                        deltaAngle *= -1;
                    }

                    // Radians reduced below one turn; the remainder keeps its sign, so -400°
                    // becomes about -0.698 rad (-40°).
                    double angle = (MathHelpers.DegreeToRadian(deltaAngle)) % _FULL_CIRCLE;

                    // First drag move on a hovered ring: IsRotationChanging goes true, the
                    // projected hit point and start segment are captured, and the state becomes
                    // DragStarted. A press that began with no hovered ring leaves _CurrentHitRing
                    // null and skips this.
                    if (_DragState == DragState.NoDrag && _CurrentHitRing != null)
                    {
                        this.SetValue(IsRotationChangingProperty, true);

                        // Captured once per drag and rotated back by -angle about the knob axis,
                        // so that rotating it by each move's deltaAngle places the knob along the
                        // ring.
                        if (_HitTest != null && !_CurrentProjectedHitPoint.HasValue)
                        {
                            _CurrentProjectedHitPoint = GetTransformedPointFromPoint(
                                _HitTest.PointHit,
                                handleKnobDrag.Dir,
                                _CurrentRing._Radius,
                                -angle);
                        }

                        // After a direction reversal the start segment is kept; only the flag is
                        // cleared.
                        if (_RestartWhileDragging)
                        {
                            _RestartWhileDragging = false;
                        }
                        else if (_DragStartSegment == null)
                        {
                            // Looks up the hit segment on the invisible ring, then takes the
                            // segment at the same index on the visible ring; both rings are built
                            // with the same range and step, so index i has the same angle on each.
                            // If the hit ring has no match the visible ring is searched, and a
                            // null result skips the highlighting below while the rotation still
                            // applies.
                            _DragStartSegment = _CurrentHitRing._SegmentData
                                .FirstOrDefault(seg => Equals(seg.Item3.Model, modelHit));

                            _DragStartSegment = _DragStartSegment == null
                                ? _CurrentRing._SegmentData.FirstOrDefault(seg => Equals(seg.Item3.Model, modelHit))
                                : _CurrentRing._SegmentData[_CurrentHitRing._SegmentData.IndexOf(_DragStartSegment)];
                        }

                        // PrepareRingSegmentRotation resets the ring's highlight direction flags;
                        // the start direction is what later moves compare against.
                        _DragState = DragState.DragStarted;
                        _CurrentRing.PrepareRingSegmentRotation();
                        _StartRotationDir = rotationDir;
                        handleKnobDrag.StartAngle = angle;
                    }

                    // Highlights the arc from the start segment's angle to that angle plus the
                    // current sweep, wrapped into [0, 2π]. Example: start 6.0 rad with angle 0.5
                    // gives 6.5, wrapped to about 0.217.
                    if (_DragStartSegment != null 
                        && (_DragState == DragState.DragStarted || _DragState == DragState.Drag))
                    {
                        _DragState = DragState.Drag;

                        double segmentStartAngle = _DragStartSegment.Item2;
                        double segmentEndAngle = segmentStartAngle + angle;

                        if (segmentEndAngle > _FULL_CIRCLE)
                            segmentEndAngle -= _FULL_CIRCLE;
                        else if (segmentEndAngle < 0)
                            segmentEndAngle = _FULL_CIRCLE + segmentEndAngle;

                        // A sweep whose sign differs from the start direction (zero included)
                        // restarts the drag: counters and angles are cleared and the state returns
                        // to NoDrag with _RestartWhileDragging set. The early return applies no
                        // rotation for this move and skips the bookkeeping at the end of the
                        // method, so _MousePositionCurrent and _LastRing keep their earlier
                        // values.
                        int deltaDir = Math.Sign(angle);

                        if (deltaDir != _StartRotationDir)
                        {
                            _DragState = DragState.NoDrag;
                            _RestartWhileDragging = true;
                            _PassedZeroCountCcw = _PassedZeroCountCw = 0;
                            _LastRotationAngle = double.NaN;
                            _LastRotationDir = _StartRotationDir = null;
                            return;
                        }

                        _CurrentRing?.SetRingSegmentColorByAngle(
                            segmentStartAngle,
                            segmentEndAngle,
                            rotationDir,
                            _LastRotationDir ?? rotationDir);
                    }

                    // Fed to the next SetRingSegmentColorByAngle call so the ring can tell when
                    // the direction flipped between moves.
                    _LastRotationDir = rotationDir;

                    // Starts from the drag-start rotation, normalised unless identity, so the
                    // result is the total rotation since mouse down.
                    Quaternion rotation = _RotationStart;

                    if (!rotation.IsIdentity)
                    {
                        rotation.Normalize();
                    }

                    // The knob's Dir already contains _BaseRotation (applied in the part
                    // constructors), so the inverse is applied to get the axis in the space
                    // Rotation uses.
                    Matrix3D m = Matrix3D.Identity;
                    Quaternion v = _BaseRotation;
                    v.Invert();

                    m.Rotate(v); // Invert to get object space --- its antisymmetric!

                    // Quaternion's angle argument is in degrees, so deltaAngle is passed
                    // unconverted.
                    Quaternion q = new Quaternion(handleKnobDrag.Dir * m, deltaAngle);

                    if (!q.IsIdentity)
                    {
                        q.Normalize();
                    }

                    // Composes the drag delta onto the start rotation; an identity start is
                    // replaced by the delta alone.
                    rotation = rotation.IsIdentity ? q : q * rotation;

                    // Moves the drag knob by the same deltaAngle around its axis, starting from
                    // the point captured at drag start; Angle is kept in radians for the test
                    // interface.
                    if (_CurrentProjectedHitPoint.HasValue)
                    {
                        Vector3D v1 = new Vector3D(_CurrentProjectedHitPoint.Value.X, _CurrentProjectedHitPoint.Value.Y, _CurrentProjectedHitPoint.Value.Z);
                        Matrix3D n = Matrix3D.Identity;
                        n.Rotate(new Quaternion(handleKnobDrag.Dir, deltaAngle));
                        v1 *= n;
                        Point3D p = new Point3D(v1.X, v1.Y, v1.Z);
                        handleKnobDrag.Angle = angle;
                        handleKnobDrag.Construct(p, handleKnobDrag.Dir);
                    }

                    // Rotation changes reach OnRotationNotifierValueChanged through
                    // _RotationNotifier, which refreshes the camera vector.
                    Rotation = rotation;
                    ((TransformationHandle)this.InternalModelVisual3D).CreateModel();
                }
            }

            // Saved for the next move's crossing test and its hover-reset check.
            _MousePositionCurrent = _MousePositionNew;
            _LastRing = _CurrentRing;
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releases while the pointer is not over the control are not processed here;
            // OnMouseEnter clears the leftover state later when the button is already up.
            if (!this.IsMouseOver)
            {
                return;
            }

            base.OnMouseLeftButtonUp(e);

            _IsMouseLeftButtonDown = false;
            this.ReleaseMouseCapture();

            // After Escape this release only clears the flag, because CancelTransformation has
            // already reset rotation, parts and drag fields.
            if (_IsTransformationCanceled)
            {
                _IsTransformationCanceled = false;
                return;
            }

            // Whether the release lands on a model decides if the ring stays Hovered and the drag
            // knob stays visible.
            _HitTest = VisualTreeHelper.HitTest(Viewport3D, e.MouseDevice.GetPosition(this)) as RayMeshGeometry3DHitTestResult;

            this.ResetTransformationMembers(_HitTest?.ModelHit != null);

            // Returns the drag knob to the X axis direction at the last ring position, ready for
            // the next hover.
            _Model._HandleKnobDrag.Construct(
                _MousePositionOnHandle,
                _DefaultRotationHandleDirectionX);

            // Re-enables rings disabled at mouse down; Hidden rings, whose axis is off in
            // DegreesOfFreedom, are left hidden.
            foreach (IPartExt part in _Model.Parts)
            {
                if (part is RotationHandle && part.State == PartsState.Disabled)
                {
                    part.State = PartsState.Undefined;
                }
            }

            this.CreateModel(e.MouseDevice);
            this._HitTest = null;
        }

        /// <summary>
        /// With the button released on entry, any leftover drag state is cleared, for example a
        /// drag whose button-up was skipped because the pointer was outside.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Always cleared, so entering with the button already held neither hovers nor drags
            // until it is released.
            _IsMouseLeftButtonDown = false;

            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                // Rotation reset?
                this.ResetTransformationMembers();

                if (_IsTransformationCanceled)
                {
                    _IsTransformationCanceled = false;
                }
            }

            foreach (IPartExt part in _Model.Parts)
            {
                if (part is RotationHandle && part.State == PartsState.Disabled)
                {
                    part.State = PartsState.Undefined;
                }
            }
            
            ((TransformationHandle)this.InternalModelVisual3D).CreateModel();
            UpdateInternalModelVisual3D(e.MouseDevice);
        }

        /// <summary>
        /// Both knobs become Undefined, which paints them transparent; ring states are left
        /// unchanged.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            HandleKnob handleKnobDrag = _Model._HandleKnobDrag;
            HandleKnob handleKnobOrigin = _Model._HandleKnobOrigin;

            handleKnobDrag.State = handleKnobOrigin.State = PartsState.Undefined;
        }

        /// <summary>
        /// Rotation values go through LifeCycleManagement before the base coercion; Initialize
        /// applies the pushed values with ApplyAndPopAllDeferredValues.
        /// </summary>
        protected override Quaternion OnCoerceRotation(object value)
        {
            object deferredValue = LifeCycleManagement.PushDeferredValue(
                RotationProperty,
                value,
                1);

            return base.OnCoerceRotation(deferredValue);
        }

        /// <summary>
        /// Unlike Rotation, the pushed LookDirection value is returned directly, with no base
        /// coercion.
        /// </summary>
        protected override Vector3D OnCoerceLookDirection(object value)
        {
            return (Vector3D)LifeCycleManagement.PushDeferredValue(
                LookDirectionProperty,
                value,
                2);
        }

        protected override Vector3D OnCoerceUpDirection(object value)
        {
            return (Vector3D)LifeCycleManagement.PushDeferredValue(
                UpDirectionProperty,
                value,
                3);
        }

        /// <summary>
        /// Rebuilds the model group from the current part models and then updates the visual with
        /// the given mouse device, or none.
        /// </summary>
        private void CreateModel(MouseDevice device = null)
        {
            ((TransformationHandle)this.InternalModelVisual3D).CreateModel();
            UpdateInternalModelVisual3D(device);
        }

        /// <summary>
        /// Parts implementing ITransformationHandle whose axis flag is set in DegreesOfFreedom
        /// become Undefined, and the others become Hidden (transparent segments). Example:
        /// RotationX alone leaves both X rings usable and hides the Y and Z rings. UpdateCamera
        /// then re-clips the enabled rings.
        /// </summary>
        private void UpdateModel()
        {
            foreach (IPartExt part in _Model.Parts)
            {
                if (part is ITransformationHandle transformationHandle)
                {
                    if (part is RotationHandle
                        && (transformationHandle.Axis == EUISpatialDimensions.X && DegreesOfFreedom.HasFlag(EUITransformationDegreesOfFreedom.RotationX)
                        || transformationHandle.Axis == EUISpatialDimensions.Y && DegreesOfFreedom.HasFlag(EUITransformationDegreesOfFreedom.RotationY)
                        || transformationHandle.Axis == EUISpatialDimensions.Z && DegreesOfFreedom.HasFlag(EUITransformationDegreesOfFreedom.RotationZ)))
                    {
                        part.State = PartsState.Undefined;
                        continue;
                    }

                    part.State = PartsState.Hidden;
                }
            }

            this.UpdateCamera();
        }

        /// <summary>
        /// Signed distance from a point to the plane through the origin with the given normal:
        /// dot(n, p) / |n|. Example: point (0,0,-152) with normal (0,0,1) gives -152, below the -10
        /// clipping threshold.
        /// </summary>
        private static double PointDistanceToPlane(Point3D point, Vector3D planeNormal)
        {
            return
                (planeNormal.X * point.X + planeNormal.Y * point.Y + planeNormal.Z * point.Z) /
                Math.Sqrt(Math.Pow(planeNormal.X, 2) + Math.Pow(planeNormal.Y, 2) + Math.Pow(planeNormal.Z, 2));
        }

        /// <summary>
        /// Stores -LookDirection rotated by _BaseRotation and Rotation as the camera vector part's
        /// Dir, the same vector UpdateCamera uses for clipping.
        /// </summary>
        private void SetCameraVector()
        {
            TransformationHandle handleModel = this.InternalModelVisual3D as TransformationHandle;
            TransformationHandleCameraVector cameraVector = handleModel?._CameraVector;

            if (cameraVector != null)
            {
                Matrix3D m = Matrix3D.Identity;
                Quaternion v = Rotation.IsIdentity ? _BaseRotation : _BaseRotation * Rotation;

                if (!v.IsIdentity)
                {
                    m.Rotate(v);
                }

                Vector3D normLookDir = -LookDirection;
                Vector3D newDir = normLookDir * m;
                cameraVector.Dir = newDir;
            }
        }

        /// <summary>
        /// Cancels mouse control and resets the last state.
        /// </summary>
        private void CancelTransformation()
        {
            // Restoring _RotationStart undoes the whole drag, because every move composed its
            // delta onto that value.
            this.ReleaseMouseCapture();
            Rotation = _RotationStart;
            _IsTransformationCanceled = true;

            // Re-enables disabled rings and hides both knobs; ResetTransformationMembers then
            // clears the drag fields and IsRotationChanging.
            _Model.ResetHandles();
            _Model.ResetKnobs();
            this.ResetTransformationMembers();

            this.CreateModel();
        }

        /// <summary>
        /// Angle of a centred, Y-up screen point measured counter-clockwise from the positive Y
        /// axis: top 0, left 90, bottom 180, right 270. Examples: (-1,1) gives 0 + atan(1/1) = 45,
        /// and (1,1) gives 270 + 45 = 315. At the origin atan(0/0) is NaN and 0 is returned.
        /// </summary>
        private static double GetPictureElementAngle(double x, double y, bool isRadial = true)
        {
            int dirX = Math.Sign(x);
            int dirY = Math.Sign(y);
            double cathetOpposite = Math.Abs(y);
            double cathetAdjacent = Math.Abs(x);

            double offsetAngle = 0;

            // Lower-left quadrant: the catheti are swapped and keep their negative signs, so their
            // ratio is positive; (-1,-1) gives 90 + 45 = 135.
            if (dirX == -1 && dirY == -1)
            {
                offsetAngle = 90;
                cathetOpposite = x;
                cathetAdjacent = y;
            }

            // Lower-right quadrant including the negative Y axis: (0,-1) gives 180 + 0 and (1,-1)
            // gives 225. The positive X axis also matches here but is taken over by the next test.
            if (dirX > -1 && dirY < +1)
            {
                offsetAngle = 180;
            }

            // Upper-right quadrant including the positive X axis: (1,0) gives 270 + atan(0) = 270.
            if (dirX == +1 && dirY > -1)
            {
                offsetAngle = 270;
                cathetOpposite = x;
                cathetAdjacent = y;
            }

            // Division by zero gives ±∞ and atan returns ±π/2, so (-1,0) gives 0 + 90 = 90.
            double angle = Math.Atan(cathetAdjacent / cathetOpposite);

            // Callers in this class pass false, so the arctangent is converted to degrees to match
            // the degree offsets.
            if (!isRadial)
            {
                angle = ((angle / Math.PI) * 180);
            }

            return double.IsNaN(angle) ? 0 : (offsetAngle + angle);
        }

        /// <summary>
        /// Normalises the direction before using it as the plane normal for ProjectPointOnPlane, so
        /// the result is not scaled by the length of the direction vector.
        /// </summary>
        private static Vector3D GetTransformedVectorFromPoint(Point3D startPoint, Vector3D direction)
        {
            direction.Normalize();
            Point3D projectedPointOnPlane = ProjectPointOnPlane(startPoint, direction);

            return new Vector3D(projectedPointOnPlane.X, projectedPointOnPlane.Y, projectedPointOnPlane.Z);
        }

        /// <summary>
        /// Projects the point into the plane normal to direction, rotates it about that direction
        /// by angle (Quaternion takes degrees), and rescales it to length factor, giving a point on
        /// a circle of that radius. Example: a projection of (0,3,4) with factor 152 becomes (0,
        /// 91.2, 121.6).
        /// </summary>
        private static Point3D GetTransformedPointFromPoint(Point3D startPoint, Vector3D direction, double factor, double angle = 0)
        {
            Matrix3D m = Matrix3D.Identity;
            m.Rotate(new Quaternion(direction, angle));
            Vector3D hitToCenter = GetTransformedVectorFromPoint(startPoint, direction) * m;
            hitToCenter.Normalize();
            hitToCenter *= factor;

            return new Point3D(hitToCenter.X, hitToCenter.Y, hitToCenter.Z);
        }

        /// <summary>
        /// Ends a drag. The drag knob is hidden unless the release hit a model and the knob is in
        /// front of the clipping threshold. The current ring becomes Hovered on a hit and Undefined
        /// otherwise, and all drag fields go back to their idle values.
        /// </summary>
        private void ResetTransformationMembers(bool hit = false)
        {
            HandleKnob handleKnobDrag = _Model._HandleKnobDrag;
            TransformationHandleCameraVector cameraVector = _Model._CameraVector;

            // clip drag handle knob?
            if (!hit || PointDistanceToPlane(handleKnobDrag.Pos, cameraVector.Dir) < _ClippingThreshold)
            {
                handleKnobDrag.State = PartsState.Undefined;
            }

            if (_CurrentRing != null)
            {
                // Runs before the ring's State is reassigned: selected segments behind the
                // threshold become Deactivated, and the State setter then skips them, so they stay
                // transparent.
                _CurrentRing.ClipSegments(cameraVector.Dir, true);
                _CurrentRing.State = hit ? PartsState.Hovered : PartsState.Undefined;
                // Cleared only after the deselect pass above has used it.
                _CurrentRing._SelectedSegments.Clear();
            }

            // These fields are reset together; leftover crossing counts or a stale
            // _LastRotationAngle would corrupt the angle unwrapping of the next drag.
            _MouseDownHit = false;
            _DragState = DragState.NoDrag;
            _DragStartSegment = null;
            _PassedZeroCountCcw = _PassedZeroCountCw = 0;
            _LastRotationAngle = double.NaN;
            _LastRotationDir = _StartRotationDir = null;
            _CurrentProjectedHitPoint = null;

            UpdateInternalModelVisual3D(null);

            this.SetValue(IsRotationChangingProperty, false);
        }

        /// <summary>
        /// Re-clips only the axes enabled in DegreesOfFreedom, both visible and hit rings, so
        /// hidden rings keep their Hidden segment states.
        /// </summary>
        private void ClipSegments(Vector3D cameraVector)
        {
            if (this.DegreesOfFreedom.HasFlag(EUITransformationDegreesOfFreedom.RotationX))
            {
                _Model._RingX.ClipSegments(cameraVector);
                _Model._RingHitX.ClipSegments(cameraVector);
            }

            if (this.DegreesOfFreedom.HasFlag(EUITransformationDegreesOfFreedom.RotationY))
            {
                _Model._RingY.ClipSegments(cameraVector);
                _Model._RingHitY.ClipSegments(cameraVector);
            }

            if (this.DegreesOfFreedom.HasFlag(EUITransformationDegreesOfFreedom.RotationZ))
            {
                _Model._RingZ.ClipSegments(cameraVector);
                _Model._RingHitZ.ClipSegments(cameraVector);
            }
        }

        /// <summary>
        /// Every handle of another axis that is not Hidden becomes Disabled; Disabled rings fail
        /// HitTest, so hover and GetHitRing ignore them until they are set back to Undefined on
        /// button up, mouse enter or cancel.
        /// </summary>
        private void DisableHandles(EUISpatialDimensions axis)
        {
            foreach (IPartExt part in _Model.Parts)
            {
                if (part is ITransformationHandle handle && handle.Axis != axis && part.State != PartsState.Hidden)
                {
                    part.State = PartsState.Disabled;
                }
            }
        }


        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Escape cancels only while the left button is held and no cancel is already active;
            // handling the key stops it from propagating further.
            if (!_IsTransformationCanceled && e.Key == Key.Escape && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.CancelTransformation();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rotation and LookDirection changes both refresh the camera vector, because it depends on
        /// both.
        /// </summary>
        private void OnRotationNotifierValueChanged(object sender, EventArgs eventArgs)
        {
            this.SetCameraVector();
        }

        private void OnLookDirectionNotifierValueChanged(object sender, EventArgs eventArgs)
        {
            this.SetCameraVector();
        }

        protected override BaseModelVisual3D InternalModelVisual3D => _Model;

        /// <summary>
        /// Default and hovered ring brushes come from LayerDefault; the activated ones below use
        /// LayerActive with the Default state.
        /// </summary>
        private Brush DefaultBrushRotationHandleX => GetStateBrush(PartsState.Default, LayerDefault.RotationHandleX);
        private Brush DefaultBrushRotationHandleY => GetStateBrush(PartsState.Default, LayerDefault.RotationHandleY);
        private Brush DefaultBrushRotationHandleZ => GetStateBrush(PartsState.Default, LayerDefault.RotationHandleZ);

        private Brush HoveredBrushRotationHandleX => GetStateBrush(PartsState.Hovered, LayerDefault.RotationHandleX);
        private Brush HoveredBrushRotationHandleY => GetStateBrush(PartsState.Hovered, LayerDefault.RotationHandleY);
        private Brush HoveredBrushRotationHandleZ => GetStateBrush(PartsState.Hovered, LayerDefault.RotationHandleZ);

        private Brush ActivatedBrushRotationHandleX => GetStateBrush(PartsState.Default, LayerActive.RotationHandleX);
        private Brush ActivatedBrushRotationHandleY => GetStateBrush(PartsState.Default, LayerActive.RotationHandleY);
        private Brush ActivatedBrushRotationHandleZ => GetStateBrush(PartsState.Default, LayerActive.RotationHandleZ);

        /// <summary>
        /// Fully transparent white, created fresh on each access; gives the wide hit rings no
        /// visible colour while their geometry stays in the model.
        /// </summary>
        private Brush InvisibleBrush => new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));

        /// <summary>
        /// Returns the visible ring for an axis; values other than X, Y and Z fall back to the X
        /// ring.
        /// </summary>
        private RotationHandle GetHandle(EUISpatialDimensions axis)
        {
            switch (axis)
            {
                case EUISpatialDimensions.X:
                    return _Model._RingX;
                case EUISpatialDimensions.Y:
                    return _Model._RingY;
                case EUISpatialDimensions.Z:
                    return _Model._RingZ;
                default:
                    return _Model._RingX;
            }
        }

        /// <summary>
        /// Copies (segment start point, angle) pairs from the visible ring of the axis, keeping
        /// only Activated segments when returnActivatedOnly is true.
        /// </summary>
        private List<Tuple<Point3D, double>> GetRotationHandleSegmentData(EUISpatialDimensions axis, bool returnActivatedOnly = false)
        {
            List<Tuple<Point3D, double, RotationHandleSegment>> data = this.GetHandle(axis)._SegmentData;
            List<Tuple<Point3D, double>> segmentData = new List<Tuple<Point3D, double>>();

            foreach (Tuple<Point3D, double, RotationHandleSegment> data2 in data)
            {
                if (returnActivatedOnly && data2.Item3.State != PartsState.Activated) continue;
                
                segmentData.Add(new Tuple<Point3D, double>(data2.Item1, data2.Item2));
            }

            return segmentData;
        }

        /// <summary>
        /// Highlighted sweep measured in steps: 6 Activated segments × 5° in radians ≈ 0.524 rad
        /// (30°).
        /// </summary>
        private double GetRotationHandleXAngleDelta(EUISpatialDimensions axis)
        {
            IUITransformationHandleTestData testData = this;
            List<Tuple<Point3D, double>> data = GetRotationHandleSegmentData(axis, true);

            return data.Count * testData.RotationHandleAngleStep;
        }

        /// <summary>
        /// Absolute change in knob angle between drag start and the latest move, both in radians.
        /// </summary>
        private double GetHandleKnobOriginAngleDelta()
        {
            IUITransformationHandleTestData testData = this;
            return Math.Abs(testData.HandleKnobOriginAngle - testData.HandleKnobOriginStartAngle);
        }

        private double GetHandleKnobDragAngleDelta()
        {
            IUITransformationHandleTestData testData = this;
            return Math.Abs(testData.HandleKnobDragAngle - testData.HandleKnobDragStartAngle);
        }

        #region IUITransformationHandleTestData Implementation

        Point3D IUITransformationHandleTestData.HandleKnobOriginPos => _Model._HandleKnobOrigin.Pos;
        double IUITransformationHandleTestData.HandleKnobOriginStartAngle => _Model._HandleKnobOrigin.StartAngle;
        double IUITransformationHandleTestData.HandleKnobOriginAngle => _Model._HandleKnobOrigin.Angle;
        double IUITransformationHandleTestData.HandleKnobOriginAngleDelta => GetHandleKnobOriginAngleDelta();

        bool IUITransformationHandleTestData.HandleKnobOriginIsUndefined =>
            _Model._HandleKnobOrigin.State == PartsState.Undefined;

        bool IUITransformationHandleTestData.HandleKnobOriginIsActivated =>
            _Model._HandleKnobOrigin.State == PartsState.Activated;

        Point3D IUITransformationHandleTestData.HandleKnobDragPos => _Model._HandleKnobDrag.Pos;
        double IUITransformationHandleTestData.HandleKnobDragStartAngle =>
            _Model._HandleKnobDrag.StartAngle;

        double IUITransformationHandleTestData.HandleKnobDragAngle => _Model._HandleKnobDrag.Angle;
        double IUITransformationHandleTestData.HandleKnobDragAngleDelta => GetHandleKnobDragAngleDelta();

        bool IUITransformationHandleTestData.HandleKnobDragIsUndefined =>
            _Model._HandleKnobDrag.State == PartsState.Undefined;

        bool IUITransformationHandleTestData.HandleKnobDragIsActivated =>
            _Model._HandleKnobDrag.State == PartsState.Activated;

        double IUITransformationHandleTestData.RotationHandleAngleStep => RotationHandle._StepAngle;

        /// <summary>
        /// The visible ring's state is compared with the enum's zero value, the hit ring's state
        /// with Undefined.
        /// </summary>
        bool IUITransformationHandleTestData.RotationHandleXIsUndefined =>
            _Model._RingX.State == 0 || _Model._RingHitX.State == PartsState.Undefined;

        bool IUITransformationHandleTestData.RotationHandleXIsHovered =>
            _Model._RingX.State == PartsState.Hovered || _Model._RingHitX.State == PartsState.Hovered;

        double IUITransformationHandleTestData.RotationHandleXAngleDelta =>
            this.GetRotationHandleXAngleDelta(EUISpatialDimensions.X);

        List<Tuple<Point3D, double>> IUITransformationHandleTestData.RotationHandleXSegmentData =>
            GetRotationHandleSegmentData(EUISpatialDimensions.X);

        List<Tuple<Point3D, double>> IUITransformationHandleTestData.RotationHandleXHighlightedSegmentData =>
            GetRotationHandleSegmentData(EUISpatialDimensions.X, true);

        #endregion

        /// <summary>
        /// Owns every part and builds the displayed Model3DGroup from them. The order of Parts
        /// decides which ring GetHitRing returns first and the order of children in the group.
        /// </summary>
        private class TransformationHandle : BaseModelVisual3D
        {
            internal readonly double _HandleSegmentRadius;
            internal readonly double _HandleHitSegmentRadius;
            internal readonly double _HandleKnobRadius;
            internal readonly HandleKnob _HandleKnobDrag;
            internal readonly HandleKnob _HandleKnobOrigin;
            internal readonly RotationHandle _RingX;
            internal readonly RotationHandle _RingY;
            internal readonly RotationHandle _RingZ;
            internal readonly RotationHandle _RingHitX;
            internal readonly RotationHandle _RingHitY;
            internal readonly RotationHandle _RingHitZ;
            internal readonly TransformationHandleCameraVector _CameraVector;

            private readonly UITransformationHandle _Parent;

            public TransformationHandle(UITransformationHandle parent)
            {
                _Parent = parent;
                this.HitPart = null;

                // Rings use the parent's radius around the origin; visible segments are 2 units
                // thick and hit segments 16, so the invisible ring is much easier to hit than the
                // drawn one.
                double r = _Parent._Radius;
                Point3D o = new Point3D(0.0, 0.0, 0.0);

                _HandleSegmentRadius = 2;
                _HandleHitSegmentRadius = 16;
                _HandleKnobRadius = 5;
                // Both knobs start on the ring, _Radius along a direction perpendicular to the X
                // axis; the drag knob shows X-axis colours and the origin knob its own.
                _HandleKnobDrag = new HandleKnob(_Parent, o, _DefaultRotationHandleDirectionX, _HandleKnobRadius, r, HandleKnobType.PositionDragX);
                _HandleKnobOrigin = new HandleKnob(_Parent, o, _DefaultRotationHandleDirectionX, _HandleKnobRadius, r, HandleKnobType.PositionOrigin);

                _CameraVector = new TransformationHandleCameraVector(o, _DefaultCameraDirection);
                _RingX = new RotationHandle(_Parent, o, _DefaultRotationHandleDirectionX, EUISpatialDimensions.X, r, _HandleSegmentRadius, _Parent.DefaultBrushRotationHandleX, _Parent.HoveredBrushRotationHandleX, _Parent.ActivatedBrushRotationHandleX);
                _RingY = new RotationHandle(_Parent, o, _DefaultRotationHandleDirectionY, EUISpatialDimensions.Y, r, _HandleSegmentRadius, _Parent.DefaultBrushRotationHandleY, _Parent.HoveredBrushRotationHandleY, _Parent.ActivatedBrushRotationHandleY);
                _RingZ = new RotationHandle(_Parent, o, _DefaultRotationHandleDirectionZ, EUISpatialDimensions.Z, r, _HandleSegmentRadius, _Parent.DefaultBrushRotationHandleZ, _Parent.HoveredBrushRotationHandleZ, _Parent.ActivatedBrushRotationHandleZ);

                // Hit rings get only the transparent brush; they exist for hit testing and drive
                // the visible ring of the same axis.
                _RingHitX = new RotationHandle(_Parent, o, _DefaultRotationHandleDirectionX, EUISpatialDimensions.X, r, _HandleHitSegmentRadius, _Parent.InvisibleBrush);
                _RingHitY = new RotationHandle(_Parent, o, _DefaultRotationHandleDirectionY, EUISpatialDimensions.Y, r, _HandleHitSegmentRadius, _Parent.InvisibleBrush);
                _RingHitZ = new RotationHandle(_Parent, o, _DefaultRotationHandleDirectionZ, EUISpatialDimensions.Z, r, _HandleHitSegmentRadius, _Parent.InvisibleBrush);

                this.Parts = new IPartExt[]
                {
                    _HandleKnobDrag,
                    _HandleKnobOrigin,
                    _RingX, _RingY, _RingZ,
                    _RingHitX, _RingHitY, _RingHitZ,
                    _CameraVector
                };

                // Builds the initial Content so the control has a model before any mouse input.
                this.CreateModel();
            }

            /// <summary>
            /// Finds the ring hit by hitModel, limited to one hit ring when DegreesOfFreedom is
            /// exactly one axis, and picks the matching segment. While no drag runs, the drag knob
            /// is switched to that ring's colours and direction; then both knob states are set and
            /// the result says whether a segment was hit.
            /// </summary>
            public override bool Update(Model3D hitModel)
            {
                this.HitPart = null;

                Matrix3D m = Matrix3D.Identity;

                if (!_Parent.Rotation.IsIdentity)
                {
                    m.Rotate(_Parent.Rotation);
                }

                RotationHandle ringHit;
                IPart hit = null;

                // Only a single-axis value restricts the search; any other value, including two
                // axes, searches all three hit rings.
                switch (_Parent.DegreesOfFreedom)
                {
                    case EUITransformationDegreesOfFreedom.RotationX:
                        ringHit = this.GetHitRing(hitModel, _RingHitX);
                        break;
                    case EUITransformationDegreesOfFreedom.RotationY:
                        ringHit = this.GetHitRing(hitModel, _RingHitY);
                        break;
                    case EUITransformationDegreesOfFreedom.RotationZ:
                        ringHit = this.GetHitRing(hitModel, _RingHitZ);
                        break;
                    default:
                        ringHit = this.GetHitRing(hitModel, _RingHitX, _RingHitY, _RingHitZ);
                        break;
                }

                if (ringHit != null)
                {
                    // The segment is taken from the invisible hit ring, whose models are the ones
                    // hit testing returns.
                    hit = ringHit._SegmentData.FirstOrDefault(seg => Equals(seg.Item3.Model, hitModel))?.Item3;

                    switch (ringHit.Axis)
                    {
                        case EUISpatialDimensions.X:
                            _HandleKnobDrag.HandleKnobType = HandleKnobType.PositionDragX;
                            // The knob direction follows the hovered ring only before a drag, so
                            // the rotation axis stays fixed while dragging.
                            if (_Parent._DragState == DragState.NoDrag)
                            {
                                _HandleKnobDrag.Construct(_RingX.Dir);
                            }
                            break;
                        case EUISpatialDimensions.Y:
                            _HandleKnobDrag.HandleKnobType = HandleKnobType.PositionDragY;
                            if (_Parent._DragState == DragState.NoDrag)
                            {
                                _HandleKnobDrag.Construct(_RingY.Dir);
                            }
                            break;
                        case EUISpatialDimensions.Z:
                            _HandleKnobDrag.HandleKnobType = HandleKnobType.PositionDragZ;
                            if (_Parent._DragState == DragState.NoDrag)
                            {
                                _HandleKnobDrag.Construct(_RingZ.Dir);
                            }
                            break;
                    }
                }

                // Knob states are frozen while the control is disabled or a cancelled drag is
                // still held.
                if (_Parent.IsEnabled && !_Parent._IsTransformationCanceled)
                {
                    if (_Parent._DragState == DragState.NoDrag)
                    {
                        // Before a drag the drag knob is shown when it has a model and the pointer
                        // is on a segment or the press hit something.
                        _HandleKnobDrag.State = (_HandleKnobDrag.Model != null && (hit != null || _Parent._MouseDownHit))
                            ? PartsState.Activated
                            : PartsState.Undefined;
                    }
                    else if (_Parent._DragState == DragState.Drag && Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        _HandleKnobDrag.State = PartsState.Activated;
                    }
                    else
                    {
                        _HandleKnobDrag.State = PartsState.Undefined;
                    }

                    // The origin knob is shown only while the drag knob is Activated, the button
                    // is held and there is a hit, marking where the drag began.
                    _HandleKnobOrigin.State = (_HandleKnobOrigin.Model != null &&
                        ((hit != null || _Parent._MouseDownHit) &&
                        _HandleKnobDrag.State == PartsState.Activated && Mouse.LeftButton == MouseButtonState.Pressed))
                            ? PartsState.Activated
                            : PartsState.Undefined;
                }

                this.HitPart = hit;

                return this.HitPart != null;
            }

            /// <summary>
            /// Replaces Content with a new group of the parts' current models, skipping nulls; must
            /// run after any knob Construct call, because Construct swaps in a new Model that the
            /// old group does not contain.
            /// </summary>
            internal void CreateModel()
            {
                this.Content = new Model3DGroup
                {
                    Children = new Model3DCollection(
                        this.Parts
                            .Select(part => part.Model)
                            .Where(model => model != null))
                };
            }

            /// <summary>
            /// Searches the given parts or, when none are given, every ring in Parts order; the
            /// first ring whose HitTest matches wins, and Disabled rings never match.
            /// </summary>
            internal RotationHandle GetHitRing(Model3D modelPart, params IPartExt[] parts)
            {
                var cleanParts = parts;
                if (parts.Length == 0)
                {
                    cleanParts = this.Parts.Where(item => item is RotationHandle).ToArray();
                }

                foreach (IPartExt part in cleanParts)
                {
                    if (part is RotationHandle && part.HitTest(modelPart))
                    {
                        return (RotationHandle)part;
                    }
                }

                return null;
            }

            /// <summary>
            /// Sets Disabled rings back to Undefined; Hidden rings stay hidden.
            /// </summary>
            internal void ResetHandles()
            {
                foreach (IPartExt part in this.Parts)
                {
                    if (part is RotationHandleBase && part.State == PartsState.Disabled)
                    {
                        part.State = PartsState.Undefined;
                    }
                }
            }

            internal void ResetKnobs()
            {
                _HandleKnobDrag.State = PartsState.Undefined;
                _HandleKnobOrigin.State = PartsState.Undefined;
            }

            public override IPart HitPart { get; protected set; }
            public IEnumerable<IPartExt> Parts { get; }
        }

        /// <summary>
        /// Holds the camera-facing direction used for clipping, the drag start test and the angle
        /// sign; its Model is never assigned, so CreateModel filters it out, and HitTest always
        /// returns false.
        /// </summary>
        private class TransformationHandleCameraVector : IPartExt
        {
            private readonly Point3D _Origin;

            public TransformationHandleCameraVector(Point3D origin, Vector3D direction)
            {
                _Origin = origin;
                Matrix3D m = Matrix3D.Identity;

                // Applies _BaseRotation to the initial direction, as the knob and ring
                // constructors do.
                if (!_BaseRotation.IsIdentity)
                {
                    m.Rotate(_BaseRotation);
                }

                Dir = direction * m;
            }

            public bool HitTest(Model3D hitModel)
            {
                return false;
            }

            private GeometryModel3D ConstructArrow(Vector3D vec)
            {
                MeshGeometry3D arrowShaft = ConstructCylinder(_Origin, vec, 1, 40);
                arrowShaft = ConstructCone(Point3D.Add(_Origin, vec * 40), vec, 4, 0, 15, arrowShaft);

                GeometryModel3D part = new GeometryModel3D
                {
                    Geometry = arrowShaft,
                    Material = new DiffuseMaterial(Brushes.Transparent),
                    BackMaterial = new DiffuseMaterial(Brushes.Transparent)
                };

                SetBrush(part, Brushes.White);

                return part;
            }

            public PartsType Type { get; }

            public PartsState State { get; set; }
            public Model3D Model { get; }

            public Vector3D Dir { get; set; }
            public IEnumerable<IPart> Neighbors { get; }
        }

        /// <summary>
        /// A sphere of radius _Radius placed a distance from an origin along a vector perpendicular
        /// to Dir. Each Construct overload replaces Model with a new GeometryModel3D painted for
        /// the current state.
        /// </summary>
        private class HandleKnob : IPartExt
        {
            private readonly UITransformationHandle _Parent;
            private readonly Point3D _Origin;
            private readonly double _Radius;

            private PartsState _State;
            private Brush _HoverBrush;
            private HandleKnobType _HandleKnobType;

            public HandleKnob(
                UITransformationHandle parent,
                Point3D origin,
                Vector3D direction,
                double radius,
                double originDistance = 0,
                HandleKnobType handleKnobType = HandleKnobType.PositionDragX)
            {
                _Parent = parent;
                // Assigned after _Parent, because the HandleKnobType setter reads brushes through
                // _Parent.
                this.HandleKnobType = handleKnobType;
                _Origin = origin;
                _Radius = radius;

                // This is the camera fix
                Matrix3D m = Matrix3D.Identity;

                if (!_BaseRotation.IsIdentity)
                {
                    m.Rotate(_BaseRotation);
                }

                // Dir includes _BaseRotation; later Construct calls overwrite it with the
                // direction passed in.
                Dir = direction * m;

                // Places the initial sphere at originDistance from the origin along the
                // perpendicular xDir, with angle 0.
                this.Model = this.Construct(_Origin, this.Dir, originDistance, _Radius, 0);
            }

            public bool HitTest(Model3D hitModel)
            {
                return this.Model == hitModel;
            }

            /// <summary>
            /// Keeps the current Dir with no offset, so the sphere sits at the given point.
            /// </summary>
            internal void Construct(Point3D origin)
            {
                this.Model = this.Construct(origin, this.Dir, 0, _Radius, 0);
            }

            /// <summary>
            /// Keeps the original origin and moves the sphere to originDistance along a
            /// perpendicular of the new direction.
            /// </summary>
            internal void Construct(Vector3D direction, double originDistance = 0)
            {
                this.Dir = direction;
                this.Model = this.Construct(_Origin, direction, originDistance, _Radius, 0);
            }

            internal void Construct(Point3D origin, Vector3D direction, double originDistance = 0)
            {
                this.Dir = direction;
                this.Model = this.Construct(origin, direction, originDistance, _Radius, 0);
            }

            /// <summary>
            /// The new model is painted for the current _State, so rebuilding a knob keeps it
            /// visible or hidden as before.
            /// </summary>
            private GeometryModel3D Construct(Point3D origin, Vector3D direction, double originDistance, double radius, double angle)
            {
                GeometryModel3D part = new GeometryModel3D
                {
                    Geometry = this.Construct(origin, direction, originDistance, radius, angle, null)
                };

                SetHandleBrush(part, _State);

                return part;
            }

            /// <summary>
            /// Pos records the origin argument, not the offset centre; with originDistance 0 the
            /// two coincide. xDir and yDir = dir × xDir span the plane normal to dir, and the
            /// centre is origin + originDistance × (cos(angle)·xDir + sin(angle)·yDir).
            /// </summary>
            private MeshGeometry3D Construct(Point3D origin, Vector3D dir, double originDistance, double radius, double angle, MeshGeometry3D mesh)
            {
                this.Pos = origin;
                dir.Normalize();

                Vector3D xDir = CheckAndCorrectPerpendicular(dir);
                Vector3D yDir = Vector3D.CrossProduct(dir, xDir);

                // This is needed to be orthogonal to the camera vector
                Vector3D c = Vector3D.Add(xDir, yDir);

                Point3D c1 = origin + (originDistance * ((xDir * Math.Cos(angle)) + (yDir * Math.Sin(angle))));

                if (mesh == null)
                {
                    mesh = new MeshGeometry3D();
                }

                return ConstructSphere(c1, c, radius, mesh);
            }

            /// <summary>
            /// Activated and Hovered use the hover brush; every other state is transparent, so
            /// Undefined hides the knob.
            /// </summary>
            private void SetHandleBrush(Model3D part, PartsState state)
            {
                Brush b;

                if (state == PartsState.Activated || state == PartsState.Hovered)
                {
                    b = _HoverBrush;
                }
                else
                {
                    b = Brushes.Transparent;
                }

                SetBrush(part, b);
            }

            /// <summary>
            /// Picks the hover brush for the type but does not repaint the current Model; the new
            /// brush shows at the next State change or Construct.
            /// </summary>
            public HandleKnobType HandleKnobType
            {
                get => _HandleKnobType;
                set
                {
                    _HandleKnobType = value;

                    switch (_HandleKnobType)
                    {
                        case HandleKnobType.PositionDragX:
                            _HoverBrush = _Parent.GetStateBrush(PartsState.Hovered,
                                LayerDefault.RotationHandleKnobX);
                            break;

                        case HandleKnobType.PositionDragY:
                            _HoverBrush = _Parent.GetStateBrush(PartsState.Hovered,
                                LayerDefault.RotationHandleKnobY);
                            break;

                        case HandleKnobType.PositionDragZ:
                            _HoverBrush = _Parent.GetStateBrush(PartsState.Hovered,
                                LayerDefault.RotationHandleKnobZ);
                            break;

                        default:
                            _HoverBrush = _Parent.GetStateBrush(PartsState.Hovered,
                                LayerDefault.RotationHandleKnobOrigin);
                            break;
                    }
                }
            }

            public PartsType Type { get; }

            /// <summary>
            /// Assigning the current state does nothing; a new state repaints the model only when
            /// one exists.
            /// </summary>
            public PartsState State
            {
                get => _State;
                set
                {
                    if (value != _State)
                    {
                        _State = value;

                        if (this.Model == null)
                        {
                            return;
                        }

                        SetHandleBrush(this.Model, value);
                    }
                }
            }

            public Model3D Model { get; internal set; }
            public Vector3D Dir { get; private set; }
            public IEnumerable<IPart> Neighbors { get; }

            /// <summary>
            /// Centre argument of the last Construct; StartAngle and Angle are radians written by
            /// OnMouseMove and read through the test interface.
            /// </summary>
            public Point3D Pos { get; private set; }
            public double StartAngle { get; internal set; }
            public double Angle { get; internal set; }
        }

        /// <summary>
        /// Keeps an origin and four optional brushes (default, hover, activate, back), all null
        /// unless given.
        /// </summary>
        private abstract class TransformationHandleBase
        {
            protected readonly Point3D _Origin;
            protected readonly Brush _Brush;
            protected readonly Brush _HoverBrush;
            protected readonly Brush _ActivateBrush;
            protected readonly Brush _BackBrush;

            protected TransformationHandleBase(
                Point3D origin,
                Brush brush = null,
                Brush hoverBrush = null,
                Brush activateBrush = null,
                Brush backBrush = null)
            {
                _Origin = origin;
                _Brush = brush;
                _HoverBrush = hoverBrush;
                _ActivateBrush = activateBrush;
                _BackBrush = backBrush;
            }
        }

        /// <summary>
        /// Adds a radius and an angle range (default 0 to 2π) for rings and their segments.
        /// </summary>
        private abstract class RotationHandleBase : TransformationHandleBase
        {
            protected readonly double _SegmentStartAngle;
            protected readonly double _SegmentEndAngle;

            internal readonly double _Radius;

            protected RotationHandleBase(
                Point3D origin,
                double radius,
                Brush brush = null,
                Brush hoverBrush = null,
                Brush activateBrush = null,
                Brush backBrush = null, 
                double segmentStartAngle = 0, 
                double segmentEndAngle = _FULL_CIRCLE)
                : base(origin, brush, hoverBrush, activateBrush, backBrush)
            {
                // A NaN or infinite radius leaves _Radius at 0; the RotationHandle default of NaN
                // would do that.
                if (!(double.IsNaN(radius) || double.IsInfinity(radius)))
                {
                    _Radius = radius;
                }

                _SegmentStartAngle = segmentStartAngle;
                _SegmentEndAngle = segmentEndAngle;
            }
        }

        /// <summary>
        /// A ring made of cylinder segments, one per 5° step; the ring's State is copied to every
        /// segment that is not Deactivated, and during a drag single segments are Activated to show
        /// the swept arc.
        /// </summary>
        private class RotationHandle : RotationHandleBase, IPartExt, ITransformationHandle
        {
            /// <summary>
            /// 5° in radians (about 0.0873); spacing between segment start angles and the unit of
            /// RotationHandleAngleStep.
            /// </summary>
            internal static readonly double _StepAngle = MathHelpers.DegreeToRadian(5);
            /// <summary>
            /// Used to size each cylinder so neighbouring segments meet along the circle.
            /// </summary>
            private static readonly double _StepCylinderAngle = MathHelpers.DegreeToRadian(5);
            private static readonly double _CircleArc = MathHelpers.DegreeToRadian(360);

            /// <summary>
            /// (segment start point on the circle, its angle in radians, segment), in increasing
            /// angle order from _SegmentStartAngle.
            /// </summary>
            internal List<Tuple<Point3D, double, RotationHandleSegment>> _SegmentData;
            /// <summary>
            /// Segments Activated by the current drag; the deselect pass of ClipSegments works
            /// through it and ResetTransformationMembers clears it.
            /// </summary>
            internal readonly List<RotationHandleSegment> _SelectedSegments;

            private readonly double _SegmentRadius;
            private readonly UITransformationHandle _Parent;
            private PartsState _State;
            /// <summary>
            /// True from PrepareRingSegmentRotation until the first SetRingSegmentColorByAngle
            /// call.
            /// </summary>
            private bool _NewRotation;
            /// <summary>
            /// Remember which way the sweep flipped since the drag began; they decide whether the
            /// start and end angles are swapped when the arc is computed.
            /// </summary>
            private bool _DirectionInvertedToPositiveDuringRotation;
            private bool _DirectionInvertedToNegativeDuringRotation;

            public RotationHandle(
                UITransformationHandle parent,
                Point3D origin,
                Vector3D direction,
                EUISpatialDimensions axis,
                double radius = double.NaN,
                double segmentRadius = double.NaN,
                Brush brush = null,
                Brush hoverBrush = null,
                Brush activateBrush = null,
                Brush backBrush = null,
                double segmentStartAngle = 0,
                double segmentEndAngle = _FULL_CIRCLE)
                : base(origin, radius, brush, hoverBrush, activateBrush, backBrush, segmentStartAngle, segmentEndAngle)
            {
                _Parent = parent;
                this.Axis = axis;
                _SelectedSegments = new List<RotationHandleSegment>();

                // A segment radius that is not a number leaves _SegmentRadius at 0.
                if (segmentRadius.IsNumber())
                {
                    _SegmentRadius = segmentRadius;
                }

                // This is the camera fix
                Matrix3D m = Matrix3D.Identity;

                if (!_BaseRotation.IsIdentity)
                {
                    m.Rotate(_BaseRotation);
                }

                // Dir includes _BaseRotation; OnMouseMove removes it again before building the
                // rotation quaternion.
                this.Dir = direction * m;

                this.Model = new Model3DGroup();

                this.ConstructRingSegments();
            }

            /// <summary>
            /// Disabled rings never report a hit; otherwise any segment whose model is hitModel
            /// counts.
            /// </summary>
            public bool HitTest(Model3D hitModel)
            {
                return this.State != PartsState.Disabled
                       && _SegmentData.Any(data => data.Item3.HitTest(hitModel));
            }

            internal void PrepareRingSegmentRotation()
            {
                _NewRotation = true;
                _DirectionInvertedToPositiveDuringRotation = false;
                _DirectionInvertedToNegativeDuringRotation = false;
            }

            /// <summary>
            /// With deselect, only the selected segments are re-evaluated, which ends a drag's
            /// highlight; otherwise every segment except Activated ones is, so camera updates
            /// during a drag keep the highlighted arc.
            /// </summary>
            internal void ClipSegments(Vector3D cameraVector, bool deselect = false)
            {
                if (deselect)
                {
                    foreach (var data in _SelectedSegments)
                    {
                        Tuple<Point3D, double, RotationHandleSegment> orgData =
                            _SegmentData.First(item => item.Item3 == data);

                        data.State = PointDistanceToPlane(orgData.Item1, cameraVector) < _Parent._ClippingThreshold
                            ? PartsState.Deactivated
                            : this.State;
                    }

                    return;
                }

                foreach (Tuple<Point3D, double, RotationHandleSegment> data in _SegmentData)
                {
                    if (data.Item3.State == PartsState.Activated)
                        continue;

                    // Example: a segment starting at (0,0,-152) with camera vector (0,0,1) is at
                    // -152 < -10 and becomes Deactivated (transparent), while one at (152,0,0) is
                    // at 0 and takes the ring's state.
                    data.Item3.State = PointDistanceToPlane(data.Item1, cameraVector) < _Parent._ClippingThreshold
                        ? PartsState.Deactivated
                        : this.State;
                }
            }

            /// <summary>
            /// Turns the sweep between startAngle and endAngle into an arc (tmpStart, tmpEnd),
            /// ordered by direction and by whether the direction flipped during the drag. Segments
            /// strictly inside the arc, with wrap-around when tmpStart &gt; tmpEnd, become
            /// Activated; Activated segments outside it drop back to Hovered.
            /// </summary>
            internal void SetRingSegmentColorByAngle(double startAngle, double endAngle, int dir, int lastDir)
            {
                double tmpStart;
                double tmpEnd;

                if (dir < 0)
                {
                    if (lastDir >= 0)
                    {
                        // Flipping from positive to negative sets the negative flag only if the
                        // drag had not already flipped to positive.
                        _DirectionInvertedToNegativeDuringRotation = !_DirectionInvertedToPositiveDuringRotation;
                    }

                    // On the first call, or without a flip, a clockwise sweep runs from endAngle
                    // up to startAngle: start 1.0 and end 0.6 activate the segments with angles
                    // strictly between 0.6 and 1.0.
                    tmpStart = _NewRotation || !_DirectionInvertedToNegativeDuringRotation ? endAngle : startAngle;
                    tmpEnd = _NewRotation || !_DirectionInvertedToNegativeDuringRotation ? startAngle : endAngle;

                    // Segment 0 lies at angle 0, which the strict comparison below can exclude, so
                    // it is activated explicitly once the arc reaches 0.
                    if (tmpStart <= 0)
                    {
                        RotationHandleSegment firstData = _SegmentData.First().Item3;
                        firstData.State = PartsState.Activated;
                        _SelectedSegments.Add(firstData);
                    }

                    if (_NewRotation)
                    {
                        _NewRotation = false;
                    }
                }
                else
                {
                    if (lastDir < 0)
                    {
                        // Flipping from negative to positive sets the positive flag only if the
                        // drag had not already flipped to negative.
                        _DirectionInvertedToPositiveDuringRotation = !_DirectionInvertedToNegativeDuringRotation;
                    }

                    tmpStart = _NewRotation || !_DirectionInvertedToPositiveDuringRotation ? startAngle : endAngle;
                    tmpEnd = _NewRotation || !_DirectionInvertedToPositiveDuringRotation ? endAngle : startAngle;

                    // The last segment, at the highest angle, is activated explicitly once the arc
                    // reaches it, because the strict upper bound below can exclude it.
                    if (tmpEnd >= _SegmentData.Last().Item2)
                    {
                        RotationHandleSegment lastData = _SegmentData.Last().Item3;
                        lastData.State = PartsState.Activated;
                        _SelectedSegments.Add(lastData);
                    }

                    if (_NewRotation)
                    {
                        _NewRotation = false;
                    }
                }

                // Example of wrap-around: tmpStart 6.0 and tmpEnd 0.3 activate the segments at
                // 345°–355° and 0°–15°.
                foreach (Tuple<Point3D, double, RotationHandleSegment> data in _SegmentData)
                {
                    double dataAngle = data.Item2;

                    if (((tmpStart < tmpEnd) && (dataAngle > tmpStart) && (dataAngle < tmpEnd))
                        || (tmpStart > tmpEnd) && (dataAngle > tmpStart || dataAngle < tmpEnd))
                    {
                        if (!_SelectedSegments.Contains(data.Item3))
                        {
                            data.Item3.State = PartsState.Activated;
                            _SelectedSegments.Add(data.Item3);
                        }
                    }
                    else if (data.Item3.State == PartsState.Activated)
                    {
                        // Segments that leave the arc fall back to Hovered and leave the
                        // selection.
                        data.Item3.State = PartsState.Hovered;
                        _SelectedSegments.Remove(data.Item3);
                    }
                }
            }

            /// <summary>
            /// Copies the ring's state to every segment except Deactivated ones, which stay
            /// transparent until clipping re-evaluates them; Activated segments are overwritten
            /// too.
            /// </summary>
            private void SetSegmentsState()
            {
                foreach (Tuple<Point3D, double, RotationHandleSegment> data in _SegmentData)
                {
                    RotationHandleSegment segment = data.Item3;

                    if (segment.State == PartsState.Deactivated)
                    {
                        continue;
                    }

                    segment.State = this.State;
                }
            }

            /// <summary>
            /// Builds a frame (xDir, yDir) in the plane normal to Dir, steps around it from the
            /// start angle in 5° increments, and adds one cylinder per step from that point on the
            /// circle toward the next one.
            /// </summary>
            private void ConstructRingSegments()
            {
                Vector3D xDir = CheckAndCorrectPerpendicular(this.Dir);
                Vector3D yDir = Vector3D.CrossProduct(this.Dir, xDir);
                int count = (int)Math.Ceiling((_SegmentEndAngle - _SegmentStartAngle) / _StepAngle);

                double angle = _SegmentStartAngle;
                // Cylinder length sin(5°) × (ring radius + segment radius): about 13.4 for the
                // visible ring (152 + 2) and 14.6 for the hit ring (152 + 16).
                double offset = Math.Sin(_StepCylinderAngle) * (_Radius + _SegmentRadius);
                KeyValuePair<Vector3D, double>[] dataNonLinkedList = new KeyValuePair<Vector3D, double>[count];

                for (int i = 0; i < count; i++)
                {
                    dataNonLinkedList[i] =
                        new KeyValuePair<Vector3D, double>((xDir * Math.Cos(angle)) + (yDir * Math.Sin(angle)),
                            angle);

                    angle += _StepAngle;
                }

                // True when the angle range is not a full circle; such arcs are not closed back to
                // the first point.
                bool partlyDraw = Math.Abs(_FULL_CIRCLE - Math.Abs(_SegmentEndAngle - _SegmentStartAngle)) > double.Epsilon;

                _SegmentData = new List<Tuple<Point3D, double, RotationHandleSegment>>(count);

                for (int i = 0; i < count; i++)
                {
                    Vector3D p1 = dataNonLinkedList[i].Key;
                    // The last step points back to the first one, which closes a full ring.
                    Vector3D p2 = dataNonLinkedList[(i == count - 1) ? 0 : i + 1].Key;

                    Vector3D dir = p2 - p1;
                    dir.Normalize();

                    // A partial arc stops before the closing segment.
                    if (i == count - 1 & partlyDraw) break;

                    Point3D o = _Origin + (dataNonLinkedList[i].Key * _Radius);
                    RotationHandleSegment part = new RotationHandleSegment(
                        o,
                        dir,
                        _SegmentRadius,
                        offset,
                        _Brush,
                        _HoverBrush,
                        _ActivateBrush,
                        _BackBrush,
                        _SegmentStartAngle,
                        _CircleArc,
                        Vector3D.CrossProduct(dataNonLinkedList[i].Key, dir));

                    ((Model3DGroup)this.Model).Children.Add(part.Model);
                    // The stored angle is this step's start angle; highlighting and the test data
                    // read it.
                    _SegmentData.Add(new Tuple<Point3D, double, RotationHandleSegment>(o, dataNonLinkedList[i].Value, part));
                }
            }

            public EUISpatialDimensions Axis { get; }
            public PartsType Type { get; }

            /// <summary>
            /// Unlike HandleKnob, every assignment is passed on to the segments, even when the
            /// value does not change.
            /// </summary>
            public PartsState State
            {
                get => _State;
                set
                {
                    _State = value;
                    this.SetSegmentsState();
                }
            }

            public Model3D Model { get; }
            public Vector3D Dir { get; }
            public IEnumerable<IPart> Neighbors { get; }
        }

        /// <summary>
        /// One cylinder of a ring, built with the default and back brushes; its State setter
        /// repaints it on every assignment.
        /// </summary>
        private class RotationHandleSegment : RotationHandleBase, IPartExt
        {
            private PartsState _State;

            public RotationHandleSegment(
                Point3D origin,
                Vector3D dir,
                double radius,
                double height,
                Brush brush,
                Brush hoverBrush,
                Brush activateBrush,
                Brush backBrush,
                double segmentStartAngle,
                double segmentEndAngle,
                Vector3D? xDir)
                : base(origin, radius, brush, hoverBrush, activateBrush, backBrush, segmentStartAngle, segmentEndAngle)
            {
                this.Dir = dir;
                this.Model = ConstructCylinder(origin, this.Dir, radius, height, _Brush, _BackBrush, segmentStartAngle, segmentEndAngle, xDir);
            }

            public bool HitTest(Model3D hitModel)
            {
                return this.Model == hitModel;
            }

            public PartsType Type { get; }

            public PartsState State
            {
                get => _State;
                set
                {
                    switch (value)
                    {
                        // Deactivated and Hidden make both faces transparent; other states use the
                        // matching front brush with the back brush.
                        case PartsState.Deactivated:
                        case PartsState.Hidden:
                            SetBrush(this.Model, Brushes.Transparent, Brushes.Transparent);
                            break;
                        case PartsState.Hovered:
                            SetBrush(this.Model, _HoverBrush, _BackBrush);
                            break;
                        case PartsState.Activated:
                            SetBrush(this.Model, _ActivateBrush, _BackBrush);
                            break;
                        default:
                            SetBrush(this.Model, _Brush, _BackBrush);
                            break;
                    }

                    _State = value;
                }
            }

            public Model3D Model { get; }
            public Vector3D Dir { get; }
            public IEnumerable<IPart> Neighbors { get; }
        }

        /// <summary>
        /// Canceled is set only by a press that hit nothing; ResetTransformationMembers always
        /// returns the state to NoDrag.
        /// </summary>
        private enum DragState
        {
            NoDrag,
            DragStarted,
            Drag,
            Canceled
        }

        /// <summary>
        /// Lets UpdateModel and DisableHandles group parts by axis without knowing their concrete
        /// type.
        /// </summary>
        private interface ITransformationHandle
        {
            EUISpatialDimensions Axis { get; }
        }
    }
}
