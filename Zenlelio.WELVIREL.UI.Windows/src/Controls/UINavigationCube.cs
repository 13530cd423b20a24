/*
 * Shows a small 3D navigation cube with coordinate axes and axis letters, and turns clicks on its
 * faces, edges and corners, or on two rotation buttons, into animated changes of the inherited
 * Rotation property. Pointer input from the background element and the Viewport3D goes through
 * UpdateInternalModelVisual3D, which lets the nested Cube visual give every part a PartsState and
 * record the hit part. A left press followed by a release on a hit part is dispatched by part type
 * to the On...Clicked handlers. Each handler builds a target quaternion from RotationChangingTo
 * (or Rotation) and hands it to StartAnimation, which publishes the target and drives Rotation
 * through a private animated quaternion property. GetFrontView and GetOpenBookView classify the
 * current view; the part state setters, the rotation buttons and Cube.Update all read them, and
 * edit mode is either forced by IsInEditMode or, when that is null, follows the pointer hover.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Initialize looks up both parts by these names with GetTemplateChild and throws a
    /// NullReferenceException when the template has no UIButton under either name.
    /// </summary>
    [TemplatePart(Name = CounterclockwiseRotationButtonName, Type = typeof(UIButton))]
    [TemplatePart(Name = ClockwiseRotationButtonName, Type = typeof(UIButton))]
    public class UINavigationCube: UIBase3DControl
    {
        /// <summary>
        /// EditorBrowsable(Never) hides the constant from IntelliSense, but it stays public so
        /// templates can use the exact part name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string CounterclockwiseRotationButtonName = "PART_CounterclockwiseRotationButton";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string ClockwiseRotationButtonName = "PART_ClockwiseRotationButton";

        /// <summary>
        /// Both button fields are assigned in Initialize and set back to null in Release;
        /// UpdateRotationButtons does nothing while either one is null.
        /// </summary>
        private UIButton _CounterclockwiseRotationButton;
        private UIButton _ClockwiseRotationButton;
        /// <summary>
        /// Read by the coercion callback of RotationChangingToProperty: while true, any SetValue on
        /// that property is coerced back to the current value. SetRotationChangingTo clears the
        /// flag only around its own SetValue. The field starts false, so the property accepts
        /// values until SetRotationChangingTo runs for the first time.
        /// </summary>
        private bool _RotationChangingToLocked;

        /// <summary>
        /// Created lazily by the InternalModelVisual3D getter and then reused, so all part objects
        /// and their cached states live as long as the control.
        /// </summary>
        private BaseModelVisual3D _InternalModelVisual3D;

        /// <summary>
        /// Default duration is 400 ms; StartAnimation treats TimeSpan.Zero as a request to jump to
        /// the target with no animation.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register(nameof(AnimationDuration), typeof(TimeSpan), typeof(UINavigationCube), new PropertyMetadata(new TimeSpan(0, 0, 0, 0, 400)));
        /// <summary>
        /// The default QuarticEase with EaseOut decelerates toward the end; StartAnimation copies
        /// the current value onto each QuaternionAnimation it creates.
        /// </summary>
        public static readonly DependencyProperty AnimationEasingFunctionProperty = DependencyProperty.Register(nameof(AnimationEasingFunction), typeof(IEasingFunction), typeof(UINavigationCube), new PropertyMetadata(new QuarticEase { EasingMode = EasingMode.EaseOut }));

        /// <summary>
        /// Null means edit mode follows hover (see IsInEditModeInt). Any change recomputes part
        /// states through UpdateInternalModelVisual3D(null) and refreshes the rotation buttons,
        /// because both depend on the effective edit mode.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(nameof(IsInEditMode), typeof(bool?), typeof(UINavigationCube), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) =>
            {
                ((UINavigationCube)o).UpdateInternalModelVisual3D(null);
                ((UINavigationCube)o).UpdateRotationButtons();
            }));

        /// <summary>
        /// Print mode makes Cube.Update show only axes and letters and makes GetFrontView and
        /// GetOpenBookView return 0, so a change runs the same refresh pair as edit mode.
        /// </summary>
        public static readonly DependencyProperty IsInPrintModeProperty = DependencyProperty.Register(nameof(IsInPrintMode), typeof(bool), typeof(UINavigationCube), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) =>
            {
                ((UINavigationCube)o).UpdateInternalModelVisual3D(null);
                ((UINavigationCube)o).UpdateRotationButtons();
            }));

        /// <summary>
        /// Private animation carrier: StartAnimation animates this property rather than Rotation,
        /// and this callback copies each animated value into Rotation. The copy happens only while
        /// RotationChangingTo is non-null, so setting RotationAnimation outside an animation never
        /// moves Rotation. The inequality test skips writes when the values already match, as when
        /// StartAnimation seeds this property with the current Rotation.
        /// </summary>
        private static readonly DependencyProperty RotationAnimationProperty = DependencyProperty.Register(nameof(RotationAnimation), typeof(Quaternion), typeof(UINavigationCube), new FrameworkPropertyMetadata(Quaternion.Identity, FrameworkPropertyMetadataOptions.NotDataBindable, (o, args) =>
            {
                var b = (UINavigationCube)o;
                if (b.RotationChangingTo != null && b.Rotation != (Quaternion)args.NewValue)
                {
                    b.Rotation = (Quaternion)args.NewValue;
                }
            }, null, false, UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Holds the pending animation target. The coercion callback returns the current value
        /// whenever _RotationChangingToLocked is true, so once SetRotationChangingTo has run, a
        /// SetValue or binding from outside leaves the property unchanged.
        /// </summary>
        public static readonly DependencyProperty RotationChangingToProperty = DependencyProperty.Register(nameof(RotationChangingTo), typeof(Quaternion?), typeof(UINavigationCube),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, null, (o, value) =>
            {
                var b = (UINavigationCube)o;
                return !b._RotationChangingToLocked? value : ((UINavigationCube)o).RotationChangingTo;
            }));

        /// <summary>
        /// A change moves the PreviewMouseMove, PreviewMouseUp and PreviewMouseDown registrations
        /// from the old source to the new one through OnCustomDirectEventSourceChanged.
        /// </summary>
        public static readonly DependencyProperty CustomDirectEventSourceProperty = DependencyProperty.Register(nameof(CustomDirectEventSource), typeof(IDirectEventSource),
            typeof(UINavigationCube), new PropertyMetadata(null, (o, args) =>
            {
                 ((UINavigationCube)o).OnCustomDirectEventSourceChanged((IDirectEventSource)args.OldValue, (IDirectEventSource)args.NewValue);
            }));

        /// <summary>
        /// Gets the half size of a cube.
        /// </summary>
        private const double _HALF_SIZE = 20;

        /// <summary>
        /// Gets the maximum value of the cosine of an angle between two vectors to consider it as a vectors pointing in the same direction when front view is setting.
        /// </summary>
        private const double _FRONT_VIEW_DOT_TOL = 0.05;

        /// <summary>
        /// Gets the maximum value of the cosine of an angle between two vectors to consider it as a vectors orthogonal to each other when open book view is setting.
        /// </summary>
        private const double _OPEN_BOOK_VIEW_TOL = 0.12;

        /// <summary>
        /// Gets or sets the duration of an animation triggered by clicking any part of the cube.
        /// </summary>
        [Category("UI")]
        [Description("Defines animation duration.")]
        public TimeSpan AnimationDuration
        {
            get
            {
                return (TimeSpan)GetValue(AnimationDurationProperty);
            }

            set
            {
                SetValue(AnimationDurationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the easing function of an animation triggered by clicking any part of the cube.
        /// </summary>
        [Category("UI")]
        [Description("Defines animation easing function.")]
        public IEasingFunction AnimationEasingFunction
        {
            get
            {
                return (IEasingFunction)GetValue(AnimationEasingFunctionProperty);
            }

            set
            {
                SetValue(AnimationEasingFunctionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value of custom event source to subscribe to mouse events.
        /// </summary>
        [Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
        [Category("UI")]
        public IDirectEventSource CustomDirectEventSource
        {
            get
            {
                return (IDirectEventSource)GetValue(CustomDirectEventSourceProperty);
            }

            set
            {
                SetValue(CustomDirectEventSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is in edit mode.
        /// </summary>
        [Category("UI")]
        [Description("Defines is control in edit mode.")]
        public bool? IsInEditMode
        {
            get
            {
                return (bool?)GetValue(IsInEditModeProperty);
            }

            set
            {
                SetValue(IsInEditModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is in print mode.
        /// </summary>
        [Category("UI")]
        [Description("Defines is control in print mode.")]
        public bool IsInPrintMode
        {
            get
            {
                return (bool)GetValue(IsInPrintModeProperty);
            }

            set
            {
                SetValue(IsInPrintModeProperty, value);
            }
        }

        /// <summary>
        /// Private CLR wrapper over the animation carrier; StartAnimation writes it to give a
        /// To-only animation its starting value and to realign the base value after completion.
        /// </summary>
        private Quaternion RotationAnimation
        {
            get
            {
                return (Quaternion)GetValue(RotationAnimationProperty);
            }

            set
            {
                SetValue(RotationAnimationProperty, value);
            }
        }

        /// <summary>
        /// Gets a value of the target <see cref="UIBase3DControl.Rotation"/> property animation if the animation is running now, otherwise null.
        /// </summary>
        [Category("UI")]
        [Description("Gets target value of Rotation property animation, if null - no animation is running.")]
        public Quaternion? RotationChangingTo
        {
            get
            {
                return (Quaternion?)GetValue(RotationChangingToProperty);
            }

            // Writing through this setter always throws; the value changes only through
            // SetRotationChangingTo. The getter is non-null between the start of an animation and
            // its Completed handler, and null otherwise.
            set => throw new Exception(@$"An attempt to modify read-only property {nameof(RotationChangingTo)}");
        }

        /// <summary>
        /// The Cube is built on first access; its constructor creates every part with this control
        /// as parent, so part state setters can query GetFrontView, GetOpenBookView, Rotation and
        /// LookDirection on it.
        /// </summary>
        protected override BaseModelVisual3D InternalModelVisual3D
        {
            get => _InternalModelVisual3D ?? (_InternalModelVisual3D = new Cube(this));
        }

        /// <summary>
        /// An explicit IsInEditMode wins; null falls back to the hover flag. Example: IsInEditMode
        /// false never allows interaction, true always allows it, and null allows it only while
        /// IsMouseOverInt is true.
        /// </summary>
        private bool IsInEditModeInt => IsInEditMode ?? IsMouseOverInt;

        private bool _IsMouseOverInt;
        /// <summary>
        /// The hover flag is fed by the background move and leave handlers and, when no direct
        /// event source exists, by the IsMouseOver notifier.
        /// </summary>
        private bool IsMouseOverInt
        {
            get
            {
                return _IsMouseOverInt;
            }

            set
            {
                if (_IsMouseOverInt != value)
                {
                    _IsMouseOverInt = value;
                    // Hover only affects IsInEditModeInt when IsInEditMode is null, so only then
                    // does a hover change recompute part states and buttons; assigning an
                    // unchanged value does nothing at all.
                    if (!IsInEditMode.HasValue)
                    {
                        UpdateInternalModelVisual3D(null);
                        UpdateRotationButtons();
                    }
                }
            }
        }

        /// <summary>
        /// Set by a qualifying left press in OnViewport3DPreviewMouseDown and cleared after every
        /// release, so a click counts only when both press and release happen on the viewport with
        /// the control interactive.
        /// </summary>
        private bool _MouseDown;

        /// <summary>
        /// Exists only when neither a custom nor an application-wide direct event source was
        /// available in Initialize; it then copies the IsMouseOver property into the hover flag.
        /// </summary>
        private DependencyPropertyChangedNotifier<UINavigationCube, bool> _IsMouseOverNotifier;

        static UINavigationCube()
        {
            // Points the default style key at this type so the theme style for UINavigationCube,
            // which supplies the two PART_ buttons, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UINavigationCube), new FrameworkPropertyMetadata(typeof(UINavigationCube)));
        }

        /// <summary>
        /// Wires the control once the template is applied: registers with the current direct event
        /// source, resolves and subscribes the two rotation buttons, hooks viewport press and
        /// release, and, when a background element exists, hooks pointer move and leave and sets
        /// the initial hover state.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Release later calls UnregisterAll with CurrentEventSource, the same
            // custom-or-application source evaluated here.
            RegisterAll(CurrentEventSource);

            _CounterclockwiseRotationButton = GetTemplateChild(CounterclockwiseRotationButtonName)
                as UIButton;
            // The exception stops Initialize before the clockwise button and the viewport handlers
            // are attached.
            if (_CounterclockwiseRotationButton == null)
            {
                throw new NullReferenceException("Unsuitable template. PART_CounterclockwiseRotationButton control is missing.");
            }
            _CounterclockwiseRotationButton.Click += OnCounterclockwiseRotationButtonClick;

            _ClockwiseRotationButton = GetTemplateChild(ClockwiseRotationButtonName)
                as UIButton;
            if (_ClockwiseRotationButton == null)
            {
                throw new NullReferenceException("Unsuitable template. PART_ClockwiseRotationButton control is missing.");
            }
            _ClockwiseRotationButton.Click += OnClockwiseRotationButtonClick;
            // Sets initial button icons and visibility; this is the first point where both buttons
            // exist, so earlier calls to UpdateRotationButtons returned without effect.
            UpdateRotationButtons();
            Viewport3D.PreviewMouseUp += OnViewport3DPreviewMouseUp;
            Viewport3D.PreviewMouseDown += OnViewport3DPreviewMouseDown;

            // With no background element, no hover tracking and no custom-source registration are
            // set up, so IsMouseOverInt stays false unless set elsewhere.
            if (BackgroundElement != null)
            {
                // Passing null as the old value makes this a pure registration of the custom
                // source that was already set before the template was applied.
                OnCustomDirectEventSourceChanged(null, CustomDirectEventSource);
                BackgroundElement.PreviewMouseMove += OnBackgroundElementPreviewMouseMove;
                BackgroundElement.MouseLeave += OnBackgroundElementOnMouseLeave;
                // With null event args the move handler samples Mouse.PrimaryDevice, so the hover
                // flag reflects the pointer position at the moment the template is applied instead
                // of waiting for the first move.
                OnBackgroundElementPreviewMouseMove(BackgroundElement, null);
                // When any direct event source exists, no notifier is created and hover relies on
                // the move and leave handlers alone.
                if (CustomDirectEventSource == null && ApplicationResources.Instance.DirectEventSource == null)
                {
                    _IsMouseOverNotifier = new DependencyPropertyChangedNotifier<UINavigationCube, bool>(this, IsMouseOverProperty);
                    _IsMouseOverNotifier.ValueChanged += OnIsMouseOverChanged;
                }
            }
        }

        /// <summary>
        /// Reverses Initialize: detaches every handler it attached, nulls the buttons so
        /// UpdateRotationButtons becomes a no-op, disposes the hover notifier, unregisters from the
        /// event source, and only then calls base.Release. Each step checks for null, so it
        /// tolerates a control whose Initialize stopped early.
        /// </summary>
        protected override void Release()
        {
            if (BackgroundElement != null)
            {
                // Passing null as the new value only unregisters the custom source from the
                // background element and the viewport.
                OnCustomDirectEventSourceChanged(CustomDirectEventSource, null);
                BackgroundElement.PreviewMouseMove -= OnBackgroundElementPreviewMouseMove;
                BackgroundElement.MouseLeave -= OnBackgroundElementOnMouseLeave;
            }

            if (Viewport3D != null)
            {
                Viewport3D.PreviewMouseUp -= OnViewport3DPreviewMouseUp;
                Viewport3D.PreviewMouseDown -= OnViewport3DPreviewMouseDown;
            }

            if (_CounterclockwiseRotationButton != null)
            {
                _CounterclockwiseRotationButton.Click -= OnCounterclockwiseRotationButtonClick;
                _CounterclockwiseRotationButton = null;
            }

            if (_ClockwiseRotationButton != null)
            {
                _ClockwiseRotationButton.Click -= OnClockwiseRotationButtonClick;
                _ClockwiseRotationButton = null;
            }

            if (_IsMouseOverNotifier != null)
            {
                _IsMouseOverNotifier.ValueChanged -= OnIsMouseOverChanged;
                _IsMouseOverNotifier.Dispose();
                _IsMouseOverNotifier = null;
            }

            UnregisterAll(CurrentEventSource);

            base.Release();
        }

        protected override void UpdateCamera()
        {
            if (Viewport3D != null)
            {
                // The cast requires the template's Viewport3D to use an OrthographicCamera; any
                // other camera type throws an InvalidCastException here.
                var camera = (OrthographicCamera)Viewport3D.Camera;
                var mat = Matrix3D.Identity;
                // When Rotation is identity only _BaseRotation is used; otherwise _BaseRotation is
                // combined with Rotation, with _BaseRotation on the left.
                var rot = (Rotation.IsIdentity ? _BaseRotation : _BaseRotation * Rotation);
                if(!rot.IsIdentity)
                {
                    mat.Rotate(rot);
                }

                // The rotated look direction is scaled by 5 × 20 = 100, and the camera is placed
                // at its negation, so it looks through the origin. Example: LookDirection (0, 0,
                // −1) with no rotation gives LookDirection (0, 0, −100) and Position (0, 0, 100).
                camera.LookDirection = LookDirection * mat * 5 * _HALF_SIZE;

                camera.Position =
                    new Point3D(
                        -camera.LookDirection.X,
                        -camera.LookDirection.Y,
                        -camera.LookDirection.Z
                    );

                // The up direction goes through the same matrix, so the camera roll follows
                // Rotation as well as the viewing direction.
                camera.UpDirection = UpDirection * mat;

                // Light directions are scaled by 8 × 20 = 160 along the rotated look direction,
                // and the back light points exactly the opposite way.
                FrontLight.Direction = LookDirection * mat * 8 * _HALF_SIZE;
                BackLight.Direction = -FrontLight.Direction;
                // A new camera orientation changes which parts face the viewer and the front and
                // open-book classifications, so part states and button icons are recomputed.
                UpdateInternalModelVisual3D(null);
                UpdateRotationButtons();
            }
        }

        /// <summary>
        /// Is called when the cube planes part is clicked.
        /// </summary>
        /// <param name="part">Corresponding part.</param>
        protected virtual void OnCubePlaneAreaClicked(IPart part)
        {
            // Get a current viewing direction vector and transform it to local coordinates that match the position of the coordinate axes cube.
            var rot = RotationChangingTo ?? Rotation;
            // rot starts from the pending target while an animation runs, so a click during an
            // animation composes onto where that animation will end, not onto the current frame.
            // Normalizing keeps repeated compositions at unit length.
            if (!rot.IsIdentity)
            {
                rot.Normalize();
            }

            var mat = Matrix3D.Identity;
            if (!rot.IsIdentity)
            {
                mat.Rotate(rot);
            }

            var dir = LookDirection * mat;
            dir.Normalize();
            var upDir = UpDirection * mat;
            upDir.Normalize();

            // Among the hit part's Neighbors of type Edge, the one whose direction best matches
            // the current up vector is picked; it decides which way will be up after the turn.
            // With no hit part or no Edge neighbor the result is null and no rotation starts.
            var outline = part != null
                ? part.Neighbors.Where(n => n.Type == PartsType.Edge)
                    .OrderByDescending(n => Vector3D.DotProduct(upDir, n.Dir)).FirstOrDefault()
                        : null;
            if (part != null && outline != null)
            {
                // For unit a, (a × b) × a equals b − a(a·b): the part of the chosen edge direction
                // perpendicular to the face direction. Example: part.Dir (0, 0, 1) and outline.Dir
                // (0, 1, 1)/√2 give a × b = (−1, 0, 0)/√2, then (0, 1, 0)/√2, normalized to (0, 1,
                // 0).
                var side = Vector3D.CrossProduct(Vector3D.CrossProduct(part.Dir, outline.Dir), part.Dir);
                side.Normalize();

                // Vec2Vec2Rot gets the current toward-viewer vector (−dir) with its up vector,
                // plus the face direction with the side vector; its result is multiplied in front
                // of the current rotation, normalized, and passed to StartAnimation.
                var rot0 = Vec2Vec2Rot(-dir, upDir, part.Dir, side);
                rot = rot.IsIdentity ? rot0 : rot0 * rot;
                if (!rot.IsIdentity)
                {
                    rot.Normalize();
                }

                StartAnimation(rot);
            }
        }

        /// <summary>
        /// Is called when the cube edges part is clicked.
        /// </summary>
        /// <param name="part">Corresponding part.</param>
        protected virtual void OnCubeEdgeAreaClicked(IPart part)
        {
            // Get a current viewing direction vector and transform it to local coordinates that match the position of the coordinate axes cube.
            var rot = RotationChangingTo ?? Rotation;
            if (!rot.IsIdentity)
            {
                rot.Normalize();
            }

            var mat = Matrix3D.Identity;
            if (!rot.IsIdentity)
            {
                mat.Rotate(rot);
            }

            var dir = LookDirection * mat;
            dir.Normalize();

            // With no hit part no rotation starts.
            if (part == null)
            {
                return;
            }

            // GetEdgeDir reduces the edge direction to an axis code (the cube-edge layer lookups
            // below map codes 1, 2 and 3 to X, Y and Z), and DirToVec turns that code into the
            // vector used as the turning axis.
            var ndir = DirToVec(GetEdgeDir(part.Dir));

            // The turn is 90 degrees (WPF quaternion angles are in degrees). The sign of the
            // triple product part.Dir · (ndir × dir) picks the direction; if it is 0, Math.Sign
            // returns 0, the quaternion has angle 0, and the target equals the current rotation.
            var rot0 = new Quaternion(ndir, 90 * Math.Sign(Vector3D.DotProduct(part.Dir, Vector3D.CrossProduct(ndir, dir))));
            rot = rot.IsIdentity ? rot0 : rot0 * rot;
            if (!rot.IsIdentity)
            {
                rot.Normalize();
            }
            StartAnimation(rot);
        }

        /// <summary>
        /// Is called when the cube corners part is clicked.
        /// </summary>
        /// <param name="part">Corresponding part.</param>
        protected virtual void OnCubeCornerAreaClicked(IPart part)
        {
            // Get a current viewing direction vector and transform it to local coordinates that match the position of the coordinate axes cube.
            var rot = RotationChangingTo ?? Rotation;
            if (!rot.IsIdentity)
            {
                rot.Normalize();
            }

            var mat = Matrix3D.Identity;
            if (!rot.IsIdentity)
            {
                mat.Rotate(rot);
            }

            var dir = LookDirection * mat;
            dir.Normalize();
            var upDir = UpDirection * mat;
            upDir.Normalize();

            // Same approach as the plane handler, but the neighbor that sets the future up
            // direction must be of type Plane instead of Edge.
            var outline = part != null
                ? part.Neighbors.Where(n => n.Type == PartsType.Plane)
                    .OrderByDescending(n => Vector3D.DotProduct(upDir, n.Dir)).FirstOrDefault()
                        : null;
            if (part != null && outline != null)
            {
                // Same vector triple product as for planes: the chosen face direction with its
                // component along the corner direction removed, then normalized.
                var side = Vector3D.CrossProduct(Vector3D.CrossProduct(part.Dir, outline.Dir), part.Dir);
                side.Normalize();

                // The corner direction takes the place of the face direction, so the animation
                // aims the clicked corner at the viewer with the chosen face side as up.
                var rot0 = Vec2Vec2Rot(-dir, upDir, part.Dir, side);
                rot = rot.IsIdentity ? rot0 : rot0 * rot;
                if (!rot.IsIdentity)
                {
                    rot.Normalize();
                }

                StartAnimation(rot);
            }
        }

        /// <summary>
        /// Is called when the cube planes, edges or corners part is clicked.
        /// </summary>
        /// <param name="part">Corresponding part.</param>
        protected virtual void OnCubeMixedAreaClicked(IPart part)
        {
        }

        /// <summary>
        /// Base handling runs first; the rotation buttons are then refreshed because GetFrontView
        /// depends on the control's state.
        /// </summary>
        protected override void OnIsEnabledChanged(object sender, EventArgs args)
        {
            base.OnIsEnabledChanged(sender, args);
            UpdateRotationButtons();
        }

        /// <summary>
        /// Opens the coercion gate for exactly one SetValue and closes it again, so after each call
        /// outside writes to RotationChangingTo are rejected.
        /// </summary>
        private void SetRotationChangingTo(Quaternion? value)
        {
            _RotationChangingToLocked = false;
            SetValue(RotationChangingToProperty, value);
            _RotationChangingToLocked = true;
        }

        /// <summary>
        /// With a zero duration the target is applied to Rotation at once and any published target
        /// is cleared. Otherwise the target is published first, which lets the RotationAnimation
        /// callback write Rotation, and a To-only QuaternionAnimation then runs from the current
        /// base value of RotationAnimation.
        /// </summary>
        private void StartAnimation(Quaternion to)
        {
            if (AnimationDuration == TimeSpan.Zero)
            {
                SetRotationChangingTo(null);
                Rotation = to;
                return;
            }
            var from = Rotation;
            SetRotationChangingTo(to);
            // from was read before the target was published; if Rotation no longer equals it, no
            // animation starts and the target is cleared again.
            if (from == Rotation)
            {
                // Seeding the carrier with Rotation gives the To-only animation its start value;
                // the callback sees equal values and does not write Rotation.
                RotationAnimation = Rotation;
                // HoldEnd keeps the final animated value in effect until the Completed handler
                // removes the animation.
                var anim = new QuaternionAnimation(to, AnimationDuration) { EasingFunction = AnimationEasingFunction, FillBehavior = FillBehavior.HoldEnd };
                anim.Completed += (o, e) =>
                {
                    // Removing the animation lets RotationAnimation fall back to its base value;
                    // the explicit write that follows sets Rotation to the published target, so
                    // Rotation ends exactly on it.
                    BeginAnimation(RotationAnimationProperty, null);
                    if (RotationChangingTo != null)
                    {
                        Rotation = RotationChangingTo.Value;
                    }

                    // The target is cleared before UpdateRotationButtons runs, because that method
                    // leaves the buttons unchanged while a target is pending.
                    SetRotationChangingTo(null);
                    UpdateRotationButtons();
                    // Realigns the base value with the final rotation so the next animation starts
                    // from here.
                    RotationAnimation = Rotation;
                };
                // SnapshotAndReplace replaces any animation already running on the carrier and
                // continues from its current animated value, so quick repeated clicks chain
                // without a jump.
                BeginAnimation(RotationAnimationProperty, anim, HandoffBehavior.SnapshotAndReplace);
            }
            else
            {
                SetRotationChangingTo(null);
            }
        }

        /// <summary>
        /// Leaving the background clears hover, which with IsInEditMode null ends edit mode and
        /// repaints the parts.
        /// </summary>
        private void OnBackgroundElementOnMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverInt = false;
        }

        /// <summary>
        /// Each call moves one event registration between sources: the move event on the background
        /// element, and press and release on the viewport.
        /// </summary>
        private void OnCustomDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue)
        {
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(PreviewMouseMove), BackgroundElement);
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(PreviewMouseUp), Viewport3D);
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(PreviewMouseDown), Viewport3D);
        }

        /// <summary>
        /// Counterpart of RegisterAll with the same element and event pairs; Release calls it with
        /// CurrentEventSource.
        /// </summary>
        private void UnregisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Unregister(source, BackgroundElement, nameof(PreviewMouseMove), nameof(MouseLeave));
            CustomDirectEventSourceHelper.Unregister(source, Viewport3D, nameof(PreviewMouseUp), nameof(PreviewMouseDown));
        }

        /// <summary>
        /// Registers move and leave on the background element, and release and press on the
        /// viewport, with the given source.
        /// </summary>
        private void RegisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Register(source, BackgroundElement, nameof(PreviewMouseMove), nameof(MouseLeave));
            CustomDirectEventSourceHelper.Register(source, Viewport3D, nameof(PreviewMouseUp), nameof(PreviewMouseDown));
        }

        /// <summary>
        /// Notifier path: copies the WPF IsMouseOver value into the hover flag, which refreshes
        /// parts when edit mode depends on hover.
        /// </summary>
        private void OnIsMouseOverChanged(object sender, System.EventArgs args)
        {
            IsMouseOverInt = IsMouseOver;
        }

        /// <summary>
        /// A click is dispatched only when UpdateInternalModelVisual3D reports a hit for the
        /// release position and the matching left press was recorded. Plane, Corner and Edge go to
        /// their handlers; any other type, for example Axis or AxisLetter, goes to
        /// OnCubeMixedAreaClicked.
        /// </summary>
        private void OnViewport3DPreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            if (UpdateInternalModelVisual3D(args.MouseDevice))
            {
                if (args.ChangedButton == MouseButton.Left && _MouseDown)
                {
                    if (InternalModelVisual3D.HitPart != null)
                    {
                        switch (InternalModelVisual3D.HitPart.Type)
                        {
                            case PartsType.Plane: OnCubePlaneAreaClicked(InternalModelVisual3D.HitPart); break;
                            case PartsType.Corner: OnCubeCornerAreaClicked(InternalModelVisual3D.HitPart); break;
                            case PartsType.Edge: OnCubeEdgeAreaClicked(InternalModelVisual3D.HitPart); break;
                            default: OnCubeMixedAreaClicked(InternalModelVisual3D.HitPart); break;
                        }
                    }
                    // The release is marked handled only in interactive mode, so in print mode or
                    // outside edit mode it continues to other handlers.
                    if (!IsInPrintMode && IsInEditModeInt)
                    {
                        args.Handled = true;
                    }
                }
            }
            // Always reset, so a later release without a new qualifying press does nothing.
            _MouseDown = false;
        }

        private void OnViewport3DPreviewMouseDown(object sender, MouseButtonEventArgs args)
        {
            // The && chain runs UpdateInternalModelVisual3D only when the control is interactive
            // and not printing; the press must also be the left button for it to count.
            if (!IsInPrintMode && IsInEditModeInt && UpdateInternalModelVisual3D(args.MouseDevice) && args.ChangedButton == MouseButton.Left)
            {
                _MouseDown = true;
                // Handling the preview press keeps the underlying content from also acting on a
                // press that started on the cube.
                args.Handled = true;
            }
            else
            {
                _MouseDown = false;
            }
        }

        private void OnBackgroundElementPreviewMouseMove(object sender, MouseEventArgs args)
        {
            if (BackgroundElement != null)
            {
                // Null args come from the call in Initialize; the primary mouse device is used
                // then.
                var mouseDevice = args?.MouseDevice ?? Mouse.PrimaryDevice;
                // Hover requires the control to be visible and enabled and a visual hit on the
                // background element at the pointer position.
                IsMouseOverInt = IsVisible && IsEnabled &&
                    VisualTreeHelper.HitTest(BackgroundElement, mouseDevice.GetPosition(BackgroundElement)) != null;

                // In interactive mode the parts are recomputed for the pointer position so the
                // part under it gets its hover state, and the move is consumed.
                if (!IsInPrintMode && IsInEditModeInt && UpdateInternalModelVisual3D(mouseDevice))
                {
                    if (args != null)
                    {
                        args.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the button icon from the front-view code: ±1 uses the X icon, ±2 the Y icon, ±3
        /// the Z icon. Code 0, which also comes back outside interactive mode or in print mode,
        /// collapses both buttons.
        /// </summary>
        private void UpdateRotationButtons()
        {
            if (_ClockwiseRotationButton != null && _CounterclockwiseRotationButton != null)
            {
                UIIconAppearanceBase iconAppearance;
                // GetFrontView without an argument classifies the current Rotation, not a pending
                // target.
                switch (GetFrontView())
                {
                    case -1:
                    case 1: iconAppearance = GetIconAppearance(LayerDefault.RotationButtonIconX); break;

                    case -2:
                    case 2: iconAppearance = GetIconAppearance(LayerDefault.RotationButtonIconY); break;

                    case -3:
                    case 3: iconAppearance = GetIconAppearance(LayerDefault.RotationButtonIconZ); break;

                    default: iconAppearance = null; break;
                }

                // While an animation target is pending the buttons keep their current icon and
                // visibility; the Completed handler calls this method again after clearing the
                // target.
                if (RotationChangingTo == null)
                {
                    if (iconAppearance != null)
                    {
                        _ClockwiseRotationButton.IconAppearance = iconAppearance;
                        _ClockwiseRotationButton.Visibility = Visibility.Visible;
                        _CounterclockwiseRotationButton.IconAppearance = iconAppearance;
                        _CounterclockwiseRotationButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _ClockwiseRotationButton.Visibility = Visibility.Collapsed;
                        _CounterclockwiseRotationButton.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the view by −90 degrees about the front axis. The front view is classified from
        /// the pending target when there is one, so clicks during an animation chain. Without a
        /// front view nothing animates and the click stays unhandled.
        /// </summary>
        private void OnCounterclockwiseRotationButtonClick(object sender, RoutedEventArgs args)
        {
            var rot = RotationChangingTo ?? Rotation;
            if (!rot.IsIdentity)
            {
                rot.Normalize();
            }

            var frontView = GetFrontView(rot);
            if (frontView != 0)
            {
                // DirToVec receives the signed code, so the sign of the front view goes into the
                // axis vector.
                var rot0 = new Quaternion(DirToVec(frontView), -90);
                rot = rot.IsIdentity ? rot0 : rot0 * rot;
                if (!rot.IsIdentity)
                {
                    rot.Normalize();
                }

                StartAnimation(rot);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Mirror of the counterclockwise handler with a +90 degree turn.
        /// </summary>
        private void OnClockwiseRotationButtonClick(object sender, RoutedEventArgs args)
        {
            var rot = RotationChangingTo ?? Rotation;
            if (!rot.IsIdentity)
            {
                rot.Normalize();
            }

            var frontView = GetFrontView(rot);
            if (frontView != 0)
            {
                var rot0 = new Quaternion(DirToVec(frontView), 90);
                rot = rot.IsIdentity ? rot0 : rot0 * rot;
                if (!rot.IsIdentity)
                {
                    rot.Normalize();
                }

                StartAnimation(rot);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Returns ±1, ±2 or ±3 when the toward-viewer vector lies close to the +/− X, Y or Z axis,
        /// and 0 otherwise or when the control is not interactive or is printing. Example: dir (0,
        /// 0, −1) gives −dir·Z = 1, so 3; dir (0.1, 0, 0.995) gives about −0.995, so −3.
        /// </summary>
        private int GetFrontView(Quaternion? ofRotation = null)
        {
            int frontView = 0;
            if (!IsInPrintMode && IsInEditModeInt)
            {
                var rot = ofRotation ?? Rotation;
                if (!rot.IsIdentity)
                {
                    rot.Normalize();
                }

                var mat = Matrix3D.Identity;
                if (!rot.IsIdentity)
                {
                    mat.Rotate(rot);
                }

                var dir = LookDirection * mat;
                dir.Normalize();

                var dot = Vector3D.DotProduct(-dir, new Vector3D(1, 0, 0));
                // The threshold is 1 − 0.05 = 0.95, about 18 degrees from the axis. If one
                // component reaches 0.95, the others are at most √(1 − 0.9025) ≈ 0.31, so at most
                // one axis can pass and the X, Y, Z test order does not change the result.
                if (Math.Abs(dot) >= (1.0 - _FRONT_VIEW_DOT_TOL))
                {
                    frontView = Math.Sign(dot);
                }
                else
                {
                    dot = Vector3D.DotProduct(-dir, new Vector3D(0, 1, 0));
                    if (Math.Abs(dot) >= (1.0 - _FRONT_VIEW_DOT_TOL))
                    {
                        frontView = 2 * Math.Sign(dot);
                    }
                    else
                    {
                        dot = Vector3D.DotProduct(-dir, new Vector3D(0, 0, 1));
                        if (Math.Abs(dot) >= (1.0 - _FRONT_VIEW_DOT_TOL))
                        {
                            frontView = 3 * Math.Sign(dot);
                        }
                    }
                }
            }

            return frontView;
        }

        /// <summary>
        /// Uses the same gating and view direction as GetFrontView but passes the direction to
        /// GetEdgeDir with the 0.12 open-book tolerance. Cube.Update compares the result with 1, 2
        /// and 3, and SidePlane compares it with the absolute main-axis code.
        /// </summary>
        private int GetOpenBookView(Quaternion? ofRotation = null)
        {
            int edgeDir = 0;
            if (!IsInPrintMode && IsInEditModeInt)
            {
                var rot = ofRotation ?? Rotation;
                if (!rot.IsIdentity)
                {
                    rot.Normalize();
                }

                var mat = Matrix3D.Identity;
                if (!rot.IsIdentity)
                {
                    mat.Rotate(rot);
                }

                var dir = LookDirection * mat;
                dir.Normalize();
                edgeDir = GetEdgeDir(dir, _OPEN_BOOK_VIEW_TOL);
            }

            return edgeDir;
        }

        /// <summary>
        /// The custom source wins over the application-wide one; the result can be null when
        /// neither is set.
        /// </summary>
        private IDirectEventSource CurrentEventSource => CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource;

        /// <summary>
        /// Keys passed to GetStateBrush: SidePlane, SideEdge, SideCorner and CubeEdge parts use
        /// them for the Activated and Deactivated states.
        /// </summary>
        public enum LayerActive
        {
            SidePlane,
            SideEdge,
            SideCorner,
            CubeEdgeX,
            CubeEdgeY,
            CubeEdgeZ,
        }

        /// <summary>
        /// Keys passed to GetStateBrush for default, disabled and hover appearances, for axes and
        /// axis letters in every visible state, and, through the RotationButtonIcon entries, to
        /// GetIconAppearance for the button icons.
        /// </summary>
        public enum LayerDefault
        {
            SidePlane,
            SideEdge1,
            SideEdge2,
            SideCorner1,
            SideCorner2,
            CubeEdgeX,
            CubeEdgeY,
            CubeEdgeZ,
            CubeCorner,
            CoordinateAxisX,
            CoordinateAxisY,
            CoordinateAxisZ,
            RotationButtonIconX,
            RotationButtonIconY,
            RotationButtonIconZ,
            TextX,
            TextY,
            TextZ,
        }

        /// <summary>
        /// The central square of one cube face. Dir is the normalized cross product of the two span
        /// vectors, mapped through _BaseRotationInv, while the geometry keeps the base-rotated span
        /// vectors it was given.
        /// </summary>
        private class SidePlane : IPartExt
        {
            private readonly UINavigationCube _Parent;

            public SidePlane(UINavigationCube parent, Point3D pt, Vector3D v1, Vector3D v2)
            {
                _Parent = parent;

                var mat = Matrix3D.Identity;
                if (!_BaseRotationInv.IsIdentity)
                {
                    mat.Rotate(_BaseRotationInv);
                }

                var vec = Vector3D.CrossProduct(v1, v2) * mat;
                vec.Normalize();
                Dir = vec;

                // 28 = 2 × 20 − 2 × 6: the face width minus a 6-unit border on each side that
                // holds the SideEdge and SideCorner strips; ConstructSide passes a start point 6
                // units in along both spans.
                Model = ConstructParallelogram(pt, v1 * 28, v2 * 28, Brushes.Transparent);
            }

            /// <summary>
            /// Matches by reference against the single model, so only this square counts as a hit.
            /// </summary>
            public bool HitTest(Model3D hitModel) => Model == hitModel;

            private PartsState _State;

            public PartsType Type => PartsType.Plane;
            public Model3D Model { get; }
            public Vector3D Dir { get; }
            public PartsState State
            {
                get
                {
                    return _State;
                }

                set
                {
                    var frontView = _Parent.GetFrontView();
                    if (_PrevFrontView != frontView)
                    {
                        // Crossing between no front view (0) and any front view resets _State to
                        // Undefined, so the equality test below cannot skip repainting even if the
                        // requested state is unchanged. Example: 0 → 2 resets, 1 → 2 does not; the
                        // initial −4 resets on the first call only when that call sees 0.
                        if (_PrevFrontView == 0 || frontView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    // In a front view every part whose Dir has a dot product of 0.5 or less with
                    // the front axis vector is forced to Deactivated, whatever state was
                    // requested.
                    if (frontView != 0 && Vector3D.DotProduct(DirToVec(frontView), Dir) <= 0.5)
                    {
                        value = PartsState.Deactivated;
                    }
                    _PrevFrontView = frontView;

                    var openBookView = _Parent.GetOpenBookView();
                    if (_PrevOpenBookView != openBookView)
                    {
                        if (_PrevOpenBookView == 0 || openBookView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    _PrevOpenBookView = openBookView;

                    // In an open-book view the plane whose main axis code equals the open-book
                    // code is forced to Deactivated.
                    if (openBookView != 0 && openBookView == Math.Abs(GetMainDir(Dir)))
                    {
                        value = PartsState.Deactivated;
                    }

                    // Brushes change only when the state changes; the switch assigns the new state
                    // and paints in one step.
                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            case PartsState.Default:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerDefault.SidePlane),
                                        Brushes.Transparent);
                                    break;
                                }

                            case PartsState.Disabled:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerDefault.SidePlane),
                                        Brushes.Transparent);
                                    break;
                                }

                            case PartsState.Hovered:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerDefault.SidePlane),
                                        null);
                                    break;
                                }

                            case PartsState.Activated:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerActive.SidePlane),
                                        null);
                                    break;
                                }

                            case PartsState.Deactivated:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerActive.SidePlane),
                                        null);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            // Undefined is only an internal reset marker; requesting it throws an
                            // ArgumentException.
                            case PartsState.Undefined: throw new ArgumentException("value");
                        }
                    }
                }
            }

            /// <summary>
            /// Leaf parts have no neighbors; Cube assigns Neighbors only to its PartsGroup entries.
            /// </summary>
            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }
            /// <summary>
            /// −4 matches no view code, so the first call always counts as a change of view.
            /// </summary>
            private int _PrevFrontView = -4;
            private int _PrevOpenBookView = -4;
        }

        /// <summary>
        /// A 6-unit-wide strip along one face edge, built from a 1-unit inner strip and a 5-unit
        /// outer strip, both 28 long. In the default states they use the SideEdge2 and SideEdge1
        /// layers; Dir is (v1 × v2 − v2) mapped through _BaseRotationInv.
        /// </summary>
        private class SideEdge : IPartExt
        {
            private readonly UINavigationCube _Parent;

            public SideEdge(UINavigationCube parent, Point3D pt, Vector3D v1, Vector3D v2)
            {
                _Parent = parent;

                var mat = Matrix3D.Identity;
                if (!_BaseRotationInv.IsIdentity)
                {
                    mat.Rotate(_BaseRotationInv);
                }

                var vec = (Vector3D.CrossProduct(v1, v2) + -v2) * mat;
                vec.Normalize();
                Dir = vec;

                _Model = new Model3DGroup();
                _Model.Children.Add(ConstructParallelogram(pt, v1 * 28, v2, Brushes.Transparent));
                // The second strip starts at pt + v2, right after the 1-unit strip, so together
                // they cover the 6-unit border.
                _Model.Children.Add(ConstructParallelogram(Point3D.Add(pt, v2), v1 * 28, v2 * 5, Brushes.Transparent));
            }

            /// <summary>
            /// A hit on either strip counts as a hit on the edge.
            /// </summary>
            public bool HitTest(Model3D hitModel) => _Model.Children.Any(part => part == hitModel);

            private readonly Model3DGroup _Model;
            private PartsState _State;

            public PartsType Type => PartsType.Edge;



            public Model3D Model => _Model;
            public Vector3D Dir { get; }



            public PartsState State
            {
                get => _State;
                set
                {
                    // Same front-view handling as SidePlane; this part has no open-book rule.
                    var frontView = _Parent.GetFrontView();
                    if (_PrevFrontView != frontView)
                    {
                        if (_PrevFrontView == 0 || frontView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    if (frontView != 0 && Vector3D.DotProduct(DirToVec(frontView), Dir) <= 0.5)
                    {
                        value = PartsState.Deactivated;
                    }
                    _PrevFrontView = frontView;

                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            case PartsState.Default:
                            case PartsState.Disabled:
                            case PartsState.Hovered:
                                {
                                    SetBrush(_Model.Children[0],
                                        _Parent.GetStateBrush(value, LayerDefault.SideEdge2),
                                        Brushes.Transparent);
                                    SetBrush(_Model.Children[1],
                                        _Parent.GetStateBrush(value, LayerDefault.SideEdge1),
                                        Brushes.Transparent);
                                    break;
                                }

                            case PartsState.Activated:
                            case PartsState.Deactivated:
                                {
                                    SetBrush(_Model.Children[0],
                                        _Parent.GetStateBrush(value, LayerActive.SideEdge), null);
                                    SetBrush(_Model.Children[1],
                                        _Parent.GetStateBrush(value, LayerActive.SideEdge), null);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(_Model.Children[0], null, null);
                                    SetBrush(_Model.Children[1], null, null);
                                    break;
                                }

                            case PartsState.Undefined: throw new ArgumentException("value");
                        }
                    }
                }
            }

            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }
            private int _PrevFrontView = -4;
        }

        /// <summary>
        /// A 6 × 6 square at a face corner: Children[0] is an L-shaped border 1 unit wide, and
        /// Children[1] is the 5 × 5 square starting at pt + v1 + v2.
        /// </summary>
        private class SideCorner : IPartExt
        {
            private readonly UINavigationCube _Parent;

            public SideCorner(UINavigationCube parent, Point3D pt, Vector3D v1, Vector3D v2)
            {
                _Parent = parent;

                var mat = Matrix3D.Identity;
                if (!_BaseRotationInv.IsIdentity)
                {
                    mat.Rotate(_BaseRotationInv);
                }

                // Dir is the position vector of the corner point, so it points from the cube
                // center toward that corner. Example: the first corner of a positive side has pt
                // (20, 20, 20), so Dir is proportional to (1, 1, 1) before mapping.
                var vec = new Vector3D(pt.X, pt.Y, pt.Z) * mat;
                vec.Normalize();
                Dir = vec;

                _Model = new Model3DGroup();

                // The first call receives a null mesh, the second receives the first result, and
                // its return value becomes the geometry of a single GeometryModel3D: a 6 × 1 strip
                // plus a 1 × 5 strip.
                var geom3d = ConstructParallelogram(pt, v1 * 6, v2, (MeshGeometry3D)null);
                geom3d = ConstructParallelogram(Point3D.Add(pt, v2), v1, v2 * 5, geom3d);

                _Model.Children.Add(
                    new GeometryModel3D
                    {
                        Geometry = geom3d,
                        Material = new DiffuseMaterial(Brushes.Transparent),
                        BackMaterial = new DiffuseMaterial(Brushes.Transparent)
                    });

                _Model.Children.Add(ConstructParallelogram(Point3D.Add(pt, Vector3D.Add(v1, v2)), v1 * 5, v2 * 5, Brushes.Transparent));
            }

            public bool HitTest(Model3D hitModel) => _Model.Children.Any(part => part == hitModel);

            private readonly Model3DGroup _Model;
            private PartsState _State;

            public PartsType Type => PartsType.Corner;



            public Model3D Model => _Model;
            public Vector3D Dir { get; }



            public PartsState State
            {
                get => _State;
                set
                {
                    // Same front-view handling as the other side parts; no open-book rule applies
                    // here.
                    var frontView = _Parent.GetFrontView();
                    if (_PrevFrontView != frontView)
                    {
                        if (_PrevFrontView == 0 || frontView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    if (frontView != 0 && Vector3D.DotProduct(DirToVec(frontView), Dir) <= 0.5)
                    {
                        value = PartsState.Deactivated;
                    }
                    _PrevFrontView = frontView;

                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            case PartsState.Default:
                            case PartsState.Disabled:
                            case PartsState.Hovered:
                                {
                                    SetBrush(_Model.Children[0],
                                        _Parent.GetStateBrush(value, LayerDefault.SideCorner2),
                                        Brushes.Transparent);
                                    SetBrush(_Model.Children[1],
                                        _Parent.GetStateBrush(value, LayerDefault.SideCorner1),
                                        Brushes.Transparent);
                                    break;
                                }

                            case PartsState.Activated:
                            case PartsState.Deactivated:
                                {
                                    SetBrush(_Model.Children[0],
                                        _Parent.GetStateBrush(value, LayerActive.SideCorner), Brushes.Transparent);
                                    SetBrush(_Model.Children[1],
                                        _Parent.GetStateBrush(value, LayerActive.SideCorner), Brushes.Transparent);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(_Model.Children[0], null, null);
                                    SetBrush(_Model.Children[1], null, null);
                                    break;
                                }

                            case PartsState.Undefined: throw new ArgumentException("value");
                        }
                    }
                }
            }

            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }
            private int _PrevFrontView = -4;
        }

        /// <summary>
        /// A thin cylinder along one of the 12 cube edges. Dir is the normalized edge-midpoint
        /// direction, such as (1, 1, 0)/√2. It shows the active layer when Activated or
        /// Deactivated, the default layer when hovered, and no brush otherwise.
        /// </summary>
        private class CubeEdge : IPartExt
        {
            private static readonly Point3D _Origin = new Point3D(0, 0, 0);
            /// <summary>
            /// 20√2 ≈ 28.28 is the distance from the center to an edge midpoint; for edge (1, 1,
            /// 0)/√2 it gives the point (20, 20, 0).
            /// </summary>
            private static readonly double _HalfDiagonal2d = _HALF_SIZE * Math.Sqrt(2);
            private readonly UINavigationCube _Parent;
            private int _PrevFrontView = -4;
            private int _PrevOpenBookView = -4;

            public CubeEdge(UINavigationCube parent, Vector3D vec)
            {
                _Parent = parent;

                vec.Normalize();
                Dir = vec;
                
                var rot = Matrix3D.Identity;
                if (!_BaseRotation.IsIdentity)
                {
                    rot.Rotate(_BaseRotation);
                }

                var ndir = DirToVec(GetEdgeDir(Dir)) * rot;
                ndir.Normalize();
                // The start point is moved 14 back along the edge axis and the length is 2 × 20 −
                // 2 × 6 = 28, so the cylinder spans ±14 around the edge midpoint and leaves 6
                // units at each end beside the corners.
                Model = ConstructCylinder(_Origin + (Dir * rot * _HalfDiagonal2d - ndir * 14), ndir, 1, 2 * _HALF_SIZE - 2 * 6, Brushes.Transparent);
            }

            public bool HitTest(Model3D hitModel) => Model == hitModel;

            private PartsState _State;

            public PartsType Type => PartsType.Edge;



            public Model3D Model { get; }
            public Vector3D Dir { get; }



            public PartsState State
            {
                get => _State;
                set
                {
                    var frontView = _Parent.GetFrontView();
                    if (_PrevFrontView != frontView)
                    {
                        if (_PrevFrontView == 0 || frontView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    if (frontView != 0 && Vector3D.DotProduct(DirToVec(frontView), Dir) <= 0.5)
                    {
                        value = PartsState.Deactivated;
                    }
                    _PrevFrontView = frontView;

                    var openBookView = _Parent.GetOpenBookView();
                    if (_PrevOpenBookView != openBookView)
                    {
                        if (_PrevOpenBookView == 0 || openBookView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    _PrevOpenBookView = openBookView;

                    // In an open-book view, edges whose axis code differs from the open-book code
                    // are forced to Deactivated when their Dir points away from the viewer
                    // (negative dot with −dir). This uses the parent's current Rotation, not a
                    // pending target.
                    if (openBookView != 0 && openBookView != GetEdgeDir(Dir))
                    {
                        var rot = Matrix3D.Identity;
                        if (!_Parent.Rotation.IsIdentity)
                        {
                            rot.Rotate(_Parent.Rotation);
                        }

                        var dir = _Parent.LookDirection * rot;
                        dir.Normalize();
                        if (Vector3D.DotProduct(Dir, -dir) < 0)
                        {
                            value = PartsState.Deactivated;
                        }
                    }

                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            case PartsState.Default:
                            case PartsState.Disabled:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Activated:
                            case PartsState.Deactivated:
                                {
                                    SetBrush(Model, _Parent.GetStateBrush(value, LayerActiveCubeEdge), null);
                                    break;
                                }

                            case PartsState.Hovered:
                                {
                                    SetBrush(Model, _Parent.GetStateBrush(value, LayerDefaultCubeEdge), null);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Undefined: throw new ArgumentException("value");
                        }
                    }
                }
            }

            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }

            /// <summary>
            /// Maps edge code 1, 2 or 3 to the X, Y or Z default layer; any other code yields null.
            /// </summary>
            private Enum LayerDefaultCubeEdge
            {
                get
                {
                    var edgeDir = GetEdgeDir(Dir);
                    switch (edgeDir)
                    {
                        case 1: return LayerDefault.CubeEdgeX;
                        case 2: return LayerDefault.CubeEdgeY;
                        case 3: return LayerDefault.CubeEdgeZ;
                        default: return null;
                    }
                }
            }

            /// <summary>
            /// Same mapping as LayerDefaultCubeEdge, with the active layer keys.
            /// </summary>
            private Enum LayerActiveCubeEdge
            {
                get
                {
                    var edgeDir = GetEdgeDir(Dir);
                    switch (edgeDir)
                    {
                        case 1: return LayerActive.CubeEdgeX;
                        case 2: return LayerActive.CubeEdgeY;
                        case 3: return LayerActive.CubeEdgeZ;
                        default: return null;
                    }
                }
            }
        }

        /// <summary>
        /// A small sphere near each cube corner. Only the Hovered state gives it a brush; every
        /// other state clears it.
        /// </summary>
        private class CubeCorner : IPartExt
        {
            private readonly UINavigationCube _Parent;
            private int _PrevFrontView = -4;
            private int _PrevOpenBookView = -4;

            public CubeCorner(UINavigationCube parent, Vector3D vec)
            {
                _Parent = parent;

                vec.Normalize();
                Dir = vec;

                var rot = Matrix3D.Identity;
                if (!_BaseRotation.IsIdentity)
                {
                    rot.Rotate(_BaseRotation);
                }

                vec *= rot;
                vec.Normalize();

                // r = 20 − 1.5 = 18.5, so the center sits 1.5 units inside each face plane.
                // Math.Sign keeps only the octant: vec (1, −1, 1)/√3 gives (18.5, −18.5, 18.5).
                var r = _HALF_SIZE - 1.5;
                var origin = new Point3D(Math.Sign(vec.X) * r, Math.Sign(vec.Y) * r, Math.Sign(vec.Z) * r);
                Model = ConstructSphere(origin, vec, 2.8, Brushes.Transparent);
            }

            public bool HitTest(Model3D hitModel) => Model == hitModel;

            private PartsState _State;

            public PartsType Type => PartsType.Corner;



            public Model3D Model { get; }
            public Vector3D Dir { get; }



            public PartsState State
            {
                get => _State;
                set
                {
                    var frontView = _Parent.GetFrontView();
                    if (_PrevFrontView != frontView)
                    {
                        if (_PrevFrontView == 0 || frontView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    if (frontView != 0 && Vector3D.DotProduct(DirToVec(frontView), Dir) <= 0.5)
                    {
                        value = PartsState.Deactivated;
                    }
                    _PrevFrontView = frontView;

                    var openBookView = _Parent.GetOpenBookView();
                    if (_PrevOpenBookView != openBookView)
                    {
                        if (_PrevOpenBookView == 0 || openBookView == 0)
                        {
                            _State = PartsState.Undefined;
                        }
                    }
                    _PrevOpenBookView = openBookView;

                    // In an open-book view, corners whose Dir makes an angle of 120 degrees or
                    // more with the toward-viewer vector (dot ≤ −0.5) are forced to Deactivated,
                    // which clears their brush even when hovered.
                    if (openBookView != 0)
                    {
                        var rot = Matrix3D.Identity;
                        if (!_Parent.Rotation.IsIdentity)
                        {
                            rot.Rotate(_Parent.Rotation);
                        }

                        var dir = _Parent.LookDirection * rot;
                        dir.Normalize();
                        if (Vector3D.DotProduct(Dir, -dir) <= -0.5)
                        {
                            value = PartsState.Deactivated;
                        }
                    }

                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            case PartsState.Default:
                            case PartsState.Disabled:
                            case PartsState.Activated:
                            case PartsState.Deactivated:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Hovered:
                                {
                                    SetBrush(Model, _Parent.GetStateBrush(value, LayerDefault.CubeCorner), null);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Undefined: throw new ArgumentException("value");
                        }
                    }
                }
            }

            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }
        }

        /// <summary>
        /// An arrow from the origin along the base-rotated axis: a shaft of length 40 followed by a
        /// cone starting at 40. Hovered leaves the brush as it was, and Deactivated is rejected
        /// like Undefined.
        /// </summary>
        private class CoordinateAxis : IPartExt
        {
            private readonly UINavigationCube _Parent;

            public CoordinateAxis(UINavigationCube parent, Vector3D dir)
            {
                _Parent = parent;

                dir.Normalize();
                Dir = dir;

                var rot = Matrix3D.Identity;
                if (!_BaseRotation.IsIdentity)
                {
                    rot.Rotate(_BaseRotation);
                }

                Model = ConstructArrow(new Point3D(0, 0, 0), (dir * rot));
            }

            public bool HitTest(Model3D hitModel) => Model == hitModel;

            private static GeometryModel3D ConstructArrow(Point3D pt, Vector3D vec)
            {
                // ConstructCylinder gets a null mesh, and ConstructCone gets that result; the cone
                // starts at pt + vec × 40, the shaft's far end.
                var geom = ConstructCylinder(pt, vec, 1, 40, (MeshGeometry3D)null);
                geom = ConstructCone(Point3D.Add(pt, vec * 40), vec, 4, 0, 15, geom);

                return new GeometryModel3D
                {
                    Geometry = geom,
                    Material = new DiffuseMaterial(Brushes.Transparent),
                    BackMaterial = new DiffuseMaterial(Brushes.Transparent)
                };
            }

            private PartsState _State;

            public PartsType Type => PartsType.Axis;



            public Model3D Model { get; }
            public Vector3D Dir { get; }



            public PartsState State
            {
                get => _State;
                set
                {
                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            // Hovered records the state without repainting, so a hovered axis
                            // keeps whichever brush it had.
                            case PartsState.Hovered:
                                break;

                            case PartsState.Default:
                            case PartsState.Disabled:
                            case PartsState.Activated:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerDefaultCoordinateAxis), null);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Undefined: throw new ArgumentException("value");
                            // Cube.Update assigns Deactivated only to parts of type Edge, so axes
                            // do not reach this case there.
                            case PartsState.Deactivated: throw new ArgumentException("value");
                        }
                    }
                }
            }

            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }

            /// <summary>
            /// X is chosen when Dir has an X component beyond 1e-6, otherwise Y under the same
            /// test, otherwise Z.
            /// </summary>
            private Enum LayerDefaultCoordinateAxis => Math.Abs(Dir.X) > 1e-6 ? LayerDefault.CoordinateAxisX : Math.Abs(Dir.Y) > 1e-6 ? LayerDefault.CoordinateAxisY : LayerDefault.CoordinateAxisZ;
        }

        /// <summary>
        /// A letter mesh placed 65 units along its base-rotated axis and turned to face the camera
        /// each time it is set to Default or Disabled.
        /// </summary>
        private class CoordinateAxisLetter : IPartExt
        {
            private readonly UINavigationCube _Parent;
            private readonly Point3D _Origin;

            public CoordinateAxisLetter(UINavigationCube parent, Vector3D dir)
            {
                _Parent = parent;

                dir.Normalize();
                Dir = dir;

                var rot = Matrix3D.Identity;
                if (!_BaseRotation.IsIdentity)
                {
                    rot.Rotate(_BaseRotation);
                }

                var ndir = dir * rot;
                _Origin = Point3D.Add(new Point3D(0, 0, 0), ndir * 65);

                // The letter is laid out with Z as its up vector and X as its front vector, both
                // base-rotated; its plane is spanned by v1 and v2 × v1.
                var v1 = _UpDir * rot;
                var v2 = _FrontDir * rot;
                Model = ConstructLetter(
                    _Origin,
                    v1,
                    Vector3D.CrossProduct(v2, v1));
            }

            public bool HitTest(Model3D hitModel) => Model == hitModel;

            /// <summary>
            /// Computes a rotation that takes the letter's front and up vectors, in the
            /// base-rotated frame, onto the current toward-viewer and camera-up vectors, and
            /// applies it about _Origin.
            /// </summary>
            public void UpdateTransform()
            {
                var rot0 = _BaseRotation;
                var rot = Matrix3D.Identity;
                if (!rot0.IsIdentity)
                {
                    rot.Rotate(rot0);
                }
                var frontDir = _FrontDir * rot;
                var upDir = _UpDir * rot;

                // Same composition as UpdateCamera: _BaseRotation alone, or _BaseRotation combined
                // with Rotation.
                rot0 = _Parent.Rotation.IsIdentity ? _BaseRotation : _BaseRotation * _Parent.Rotation;
                rot = Matrix3D.Identity;
                if (!rot0.IsIdentity)
                {
                    rot.Rotate(rot0);
                }
                var dir = -_Parent.LookDirection * rot;
                var dir2 = _Parent.UpDirection * rot;

                rot0 = Vec2Vec2Rot(frontDir, upDir, dir, dir2);
                rot = Matrix3D.Identity;
                if(!rot0.IsIdentity)
                {
                    // RotateAt keeps _Origin fixed, so the letter turns in place instead of
                    // swinging around the cube center.
                    rot.RotateAt(rot0, _Origin);
                }

                // A new transform is built each call, replacing the previous one instead of adding
                // to it.
                Model.Transform = new MatrixTransform3D(rot);
            }

            /// <summary>
            /// Picks one of three strip layouts with the same Dir test as LayerDefaultText; each
            /// layout is built from parallelograms measured in v1 and v2 units around pt and merged
            /// into one mesh.
            /// </summary>
            private GeometryModel3D ConstructLetter(Point3D pt, Vector3D v1, Vector3D v2)
            {
                MeshGeometry3D geom;
                if (Math.Abs(Dir.X) > 1e-6)
                {
                    geom = ConstructParallelogram(Point3D.Add(pt, Vector3D.Add(v1 * 4, v2 * 4)), Vector3D.Add(-v1 * 8, -v2 * 6), -v2, (MeshGeometry3D)null);
                    geom = ConstructParallelogram(Point3D.Add(pt, Vector3D.Add(v1 * 4, -v2 * 2)), Vector3D.Add(-v1 * 8, v2 * 6), -v2, geom);
                }
                else if (Math.Abs(Dir.Y) > 1e-6)
                {
                    geom = ConstructParallelogram(pt, Vector3D.Add(v1 * 4, v2 * 3), v2, (MeshGeometry3D)null);
                    geom = ConstructParallelogram(pt, Vector3D.Add(v1 * 4, -v2 * 3), v2, geom);
                    geom = ConstructParallelogram(pt, v2, -v1 * 4, geom);
                }
                else
                {
                    geom = ConstructParallelogram(Point3D.Add(pt, Vector3D.Add(v1 * 4, v2 * 3)), -v1, -v2 * 6, (MeshGeometry3D)null);
                    geom = ConstructParallelogram(Point3D.Add(pt, Vector3D.Add(v1 * 3, -v2 * 2)), Vector3D.Add(-v1 * 6, v2 * 5), -v2, geom);
                    geom = ConstructParallelogram(Point3D.Add(pt, Vector3D.Add(-v1 * 3, v2 * 3)), -v1, -v2 * 6, geom);
                }

                return new GeometryModel3D
                {
                    Geometry = geom,
                    Material = new DiffuseMaterial(Brushes.Transparent),
                    BackMaterial = new DiffuseMaterial(Brushes.Transparent)
                };
            }

            private PartsState _State;

            public PartsType Type => PartsType.AxisLetter;
            public Model3D Model { get; }
            public Vector3D Dir { get; }



            public PartsState State
            {
                get => _State;
                set
                {
                    if (_State != value)
                    {
                        switch (_State = value)
                        {
                            case PartsState.Default:
                            case PartsState.Disabled:
                                {
                                    SetBrush(Model,
                                        _Parent.GetStateBrush(value, LayerDefaultText), null);
                                    break;
                                }

                            case PartsState.Activated:
                            case PartsState.Deactivated:
                            case PartsState.Hovered:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Hidden:
                                {
                                    SetBrush(Model, null, null);
                                    break;
                                }

                            case PartsState.Undefined: throw new ArgumentException("value");
                        }
                    }

                    // Runs on every assignment that leaves the letter in Default or Disabled, even
                    // an unchanged one, so the letter follows the camera each time Cube.Update
                    // runs.
                    if (_State == PartsState.Default || _State == PartsState.Disabled)
                    {
                        UpdateTransform();
                    }
                }
            }

            public IEnumerable<IPart> Neighbors { get => Enumerable.Empty<IPart>(); }

            private Enum LayerDefaultText => Math.Abs(Dir.X) > 1e-6 ? LayerDefault.TextX : Math.Abs(Dir.Y) > 1e-6 ? LayerDefault.TextY : LayerDefault.TextZ;
            private static readonly Vector3D _FrontDir = new Vector3D(1, 0, 0);
            private static readonly Vector3D _UpDir = new Vector3D(0, 0, 1);
        }

        /// <summary>
        /// Builds all parts, wraps them in direction groups with neighbor lists, publishes their
        /// models as Content, and on each Update assigns every group, axis and letter a state and
        /// records the hit part.
        /// </summary>
        private class Cube : BaseModelVisual3D
        {
            public override IPart HitPart { get; protected set; }

            private readonly UINavigationCube _Parent;
            private readonly IPartExt[] _Parts;

            public Cube(UINavigationCube parent)
            {
                _Parent = parent;
                HitPart = null;

                // 6 sides × 9 parts (4 corners, 4 edges, 1 plane) = 54, plus 12 cube edges and 8
                // cube corners, gives 74 parts shared by every PartsGroup below.
                var partsCube = ConstructSide(new Vector3D(0, 0, 1)).Concat(ConstructSide(new Vector3D(0, 1, 0)))
                    .Concat(ConstructSide(new Vector3D(1, 0, 0))).Concat(ConstructSide(new Vector3D(0, 0, -1)))
                    .Concat(ConstructSide(new Vector3D(0, -1, 0))).Concat(ConstructSide(new Vector3D(-1, 0, 0)))
                    .Concat(new IPartExt[]
                    {
                        // Cube edges
                        new CubeEdge(_Parent, new Vector3D(1, 1, 0)),
                        new CubeEdge(_Parent, new Vector3D(-1, 1, 0)),
                        new CubeEdge(_Parent, new Vector3D(1, -1, 0)),
                        new CubeEdge(_Parent, new Vector3D(-1, -1, 0)),
                        new CubeEdge(_Parent, new Vector3D(1, 0, 1)),
                        new CubeEdge(_Parent, new Vector3D(-1, 0, 1)),
                        new CubeEdge(_Parent, new Vector3D(1, 0, -1)),
                        new CubeEdge(_Parent, new Vector3D(-1, 0, -1)),
                        new CubeEdge(_Parent, new Vector3D(0, 1, 1)),
                        new CubeEdge(_Parent, new Vector3D(0, -1, 1)),
                        new CubeEdge(_Parent, new Vector3D(0, 1, -1)),
                        new CubeEdge(_Parent, new Vector3D(0, -1, -1)),
                        // Cube corners
                        new CubeCorner(_Parent, new Vector3D(1, 1, 1)),
                        new CubeCorner(_Parent, new Vector3D(-1, 1, 1)),
                        new CubeCorner(_Parent, new Vector3D(1, -1, 1)),
                        new CubeCorner(_Parent, new Vector3D(-1, -1, 1)),
                        new CubeCorner(_Parent, new Vector3D(1, 1, -1)),
                        new CubeCorner(_Parent, new Vector3D(-1, 1, -1)),
                        new CubeCorner(_Parent, new Vector3D(1, -1, -1)),
                        new CubeCorner(_Parent, new Vector3D(-1, -1, -1))
                    }).ToArray();

                // 3 axes, 26 direction groups (8 corner, 12 edge and 6 face directions) and 3
                // letters, 32 entries in all; Update assigns states only to these entries.
                _Parts = new IPartExt[]
                {
                    new CoordinateAxis(_Parent, new Vector3D(1, 0, 0)),
                    new CoordinateAxis(_Parent, new Vector3D(0, 1, 0)),
                    new CoordinateAxis(_Parent, new Vector3D(0, 0, 1)),
                    new PartsGroup(new Vector3D(1, 1, 1), partsCube),
                    new PartsGroup(new Vector3D(-1, 1, 1), partsCube),
                    new PartsGroup(new Vector3D(1, -1, 1), partsCube),
                    new PartsGroup(new Vector3D(-1, -1, 1), partsCube),
                    new PartsGroup(new Vector3D(1, 1, -1), partsCube),
                    new PartsGroup(new Vector3D(-1, 1, -1), partsCube),
                    new PartsGroup(new Vector3D(1, -1, -1), partsCube),
                    new PartsGroup(new Vector3D(-1, -1, -1), partsCube),
                    new PartsGroup(new Vector3D(1, 1, 0), partsCube),
                    new PartsGroup(new Vector3D(-1, 1, 0), partsCube),
                    new PartsGroup(new Vector3D(1, -1, 0), partsCube),
                    new PartsGroup(new Vector3D(-1, -1, 0), partsCube),
                    new PartsGroup(new Vector3D(1, 0, 1), partsCube),
                    new PartsGroup(new Vector3D(-1, 0, 1), partsCube),
                    new PartsGroup(new Vector3D(1, 0, -1), partsCube),
                    new PartsGroup(new Vector3D(-1, 0, -1), partsCube),
                    new PartsGroup(new Vector3D(0, 1, 1), partsCube),
                    new PartsGroup(new Vector3D(0, -1, 1), partsCube),
                    new PartsGroup(new Vector3D(0, 1, -1), partsCube),
                    new PartsGroup(new Vector3D(0, -1, -1), partsCube),
                    new PartsGroup(new Vector3D(1, 0, 0), partsCube),
                    new PartsGroup(new Vector3D(-1, 0, 0), partsCube),
                    new PartsGroup(new Vector3D(0, 1, 0), partsCube),
                    new PartsGroup(new Vector3D(0, -1, 0), partsCube),
                    new PartsGroup(new Vector3D(0, 0, 1), partsCube),
                    new PartsGroup(new Vector3D(0, 0, -1), partsCube),
                    new CoordinateAxisLetter(_Parent, new Vector3D(1, 0, 0)),
                    new CoordinateAxisLetter(_Parent, new Vector3D(0, 1, 0)),
                    new CoordinateAxisLetter(_Parent, new Vector3D(0, 0, 1))
                };

                foreach (var part in _Parts.OfType<PartsGroup>())
                {
                    // Each group's neighbors are all other non-axis entries whose Dir has a dot
                    // product above 0.5 with the group's Dir; axis letters can be included, so the
                    // click handlers filter neighbors by Type.
                    part.Neighbors = _Parts.Where(p => p != part && p.Type != PartsType.Axis && Vector3D.DotProduct(part.Dir, p.Dir) > 0.5).ToArray();
                }

                // Content holds the models of _Parts in array order: axes first, then groups, then
                // letters.
                Content = new Model3DGroup { Children = new Model3DCollection(_Parts.Select(part => part.Model)) };
            }

            public override bool Update(Model3D hitModel)
            {
                // HitPart is cleared first, and the print-mode branch never sets it, so that
                // branch always returns false.
                HitPart = null;
                var rot = Matrix3D.Identity;
                if (!_Parent.Rotation.IsIdentity)
                {
                    rot.Rotate(_Parent.Rotation);
                }

                var lookDir = _Parent.LookDirection * rot;
                lookDir.Normalize();

                if (_Parent.IsInPrintMode)
                {
                    // Print mode

                    // Finding one axis letter with the direction closest to the direction of the viewpoint
                    var closeToLookDirLetter = _Parts.FirstOrDefault(part => part.Type == PartsType.AxisLetter &&
                        Math.Abs(Vector3D.DotProduct(part.Dir, -lookDir)) > 0.94);

                    // The matching threshold 0.94 is about 20 degrees from the view axis;
                    // FirstOrDefault hides at most one letter, and every part other than axes and
                    // letters is hidden.
                    foreach (var part in _Parts)
                    {
                        if (part.Type == PartsType.Axis || part.Type == PartsType.AxisLetter)
                        {
                            // Deactivate axis letters close to the direction of the viewpoint only in print mode
                            if (part == closeToLookDirLetter)
                            {
                                part.State = PartsState.Hidden;
                            }
                            else
                            {
                                part.State = _Parent.IsEnabled ? PartsState.Default : PartsState.Disabled;
                            }
                        }
                        else
                        {
                            part.State = PartsState.Hidden;
                        }
                    }
                }
                else if (_Parent.IsEnabled && _Parent.IsInEditModeInt)
                {
                    // Filled only without a front view: these are the edges nearest the viewer
                    // that get deactivated in open-book or general views.
                    IPart xAxisEdge = null;
                    IPart yAxisEdge = null;
                    IPart zAxisEdge = null;
                    if (_Parent.GetFrontView() == 0)
                    {
                        var orientedView = _Parent.GetOpenBookView();
                        // Code 0 picks one edge for each axis; code k picks only the edge for axis
                        // k. For X, the candidates are Edge parts whose Dir has no X component,
                        // and the one most facing the viewer wins.
                        if (orientedView == 0 || orientedView == 1)
                            xAxisEdge = _Parts.Where(part =>
                                    part.Type == PartsType.Edge && Math.Abs(part.Dir.X) <= 1e-6)
                                .OrderByDescending(part => Vector3D.DotProduct(part.Dir, -lookDir)).FirstOrDefault();
                        if (orientedView == 0 || orientedView == 2)
                            yAxisEdge = _Parts.Where(part =>
                                    part.Type == PartsType.Edge && Math.Abs(part.Dir.Y) <= 1e-6)
                                .OrderByDescending(part => Vector3D.DotProduct(part.Dir, -lookDir)).FirstOrDefault();
                        if (orientedView == 0 || orientedView == 3)
                            zAxisEdge = _Parts.Where(part =>
                                    part.Type == PartsType.Edge && Math.Abs(part.Dir.Z) <= 1e-6)
                                .OrderByDescending(part => Vector3D.DotProduct(part.Dir, -lookDir)).FirstOrDefault();
                    }

                    foreach (var part in _Parts)
                    {
                        // The selected edges take precedence over hover, so they cannot become
                        // HitPart.
                        if (part == xAxisEdge || part == yAxisEdge || part == zAxisEdge)
                        {
                            // Deactivate nearest edges to fix axes consistency if camera get to be orthogonal to any axis
                            if (part != null) part.State = PartsState.Deactivated;
                        }
                        else if (part.HitTest(hitModel))
                        {
                            // Activate part if it hits
                            part.State = PartsState.Hovered;
                            // A part's setter can replace the requested state, for example with
                            // Deactivated in a front view, so HitPart is kept only if Hovered
                            // stuck.
                            if (part.State == PartsState.Hovered)
                            {
                                HitPart = part;
                            }
                        }
                        else
                        {
                            // Every other part is shown in its active appearance, subject to the
                            // rewrites inside its setter.
                            part.State = PartsState.Activated;
                        }
                    }
                }
                else
                {
                    // Outside interaction the threshold is 0.87, about 30 degrees, wider than the
                    // 0.94 used for printing.
                    var closeToLookDirLetter= _Parts.FirstOrDefault(part => part.Type == PartsType.AxisLetter &&
                        Math.Abs(Vector3D.DotProduct(part.Dir, -lookDir)) > 0.87);
                    foreach (var part in _Parts)
                    {
                        part.State = part == closeToLookDirLetter ? PartsState.Hidden :
                            _Parent.IsEnabled ? PartsState.Default : PartsState.Disabled;
                    }
                    // Returns whether anything was hit, even though HitPart stays null in this
                    // mode.
                    return hitModel != null;
                }
                return HitPart != null;
            }

            /// <summary>
            /// Builds the nine parts of one face from a corner origin and two base-rotated span
            /// vectors.
            /// </summary>
            private IPartExt[] ConstructSide(Vector3D vec)
            {
                var mainDir = GetMainDir(vec);
                // The vector must reduce to a main axis code; a code of 0 throws an
                // ArgumentException.
                if (mainDir == 0)
                {
                    throw new ArgumentException("vec");
                }

                var dir = mainDir;
                var sign = Math.Sign(dir);
                // The origin is the cube corner (20, 20, 20) for positive sides and (−20, −20,
                // −20) for negative ones; both spans run 40 units from there across the face.
                var origin = new Point3D(sign * _HALF_SIZE, sign * _HALF_SIZE, sign * _HALF_SIZE);
                var mat = Matrix3D.Identity;
                if (!_BaseRotation.IsIdentity)
                {
                    mat.Rotate(_BaseRotation);
                }

                // dir is reassigned inside this call, so tdir is derived from ldir's code rather
                // than from the face's code.
                var ldir = DirToVec(dir = GetNextDir(-dir, sign)) * mat;
                var tdir = DirToVec(GetNextDir(dir, sign)) * mat;

                // Corners sit at the four face corners, each span pair turned 90 degrees from the
                // previous one (ldir, tdir → tdir, −ldir → −ldir, −tdir → −tdir, ldir); edges
                // start 6 units from a corner, and the plane starts at 6 along both spans, giving
                // 6 + 28 + 6 = 40.
                return new IPartExt[]
                {
                    // Corners of the side plane
                    new SideCorner(_Parent, origin, ldir, tdir),
                    new SideCorner(_Parent, Point3D.Add(origin, ldir * 2 * _HALF_SIZE), tdir, -ldir),
                    new SideCorner(_Parent, Point3D.Add(origin, ldir * 2 * _HALF_SIZE + tdir * 2 * _HALF_SIZE), -ldir, -tdir),
                    new SideCorner(_Parent, Point3D.Add(origin, tdir * 2 * _HALF_SIZE), -tdir, ldir),

                    // Edges of the side plane
                    new SideEdge(_Parent, Point3D.Add(origin, ldir * 6), ldir, tdir),
                    new SideEdge(_Parent, Point3D.Add(origin, ldir * 2 * _HALF_SIZE + tdir * 6), tdir, -ldir),
                    new SideEdge(_Parent, Point3D.Add(origin, ldir * (2 * _HALF_SIZE - 6) + tdir * 2 * _HALF_SIZE), -ldir, -tdir),
                    new SideEdge(_Parent, Point3D.Add(origin, tdir * (2 * _HALF_SIZE - 6)), -tdir, ldir),

                    // Plane
                    new SidePlane(_Parent, Point3D.Add(origin, ldir * 6 + tdir * 6), ldir, tdir)
                };
            }
        }
    }
}
