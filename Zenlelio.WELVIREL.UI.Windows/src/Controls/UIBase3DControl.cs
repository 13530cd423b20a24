/*
 * Base for WPF controls that draw an interactive 3D model in a templated Viewport3D, using an
 * orthographic camera, one ambient light and two directional lights. The LookDirection, Rotation
 * and UpDirection dependency properties are coerced, and every change calls the abstract
 * UpdateCamera. The lifecycle management object built in the constructor receives OnApplyTemplate
 * and reaches Initialize and Release through the explicit interface members. Initialize fills the
 * viewport, and Release empties it. Mouse hit tests pass the hit Model3D to the derived
 * InternalModelVisual3D. Static helpers build meshes and rotations, and appearance helpers pick
 * brushes by part state and light or dark color scheme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Derived classes supply UpdateCamera and InternalModelVisual3D; the template should contain a
  /// Viewport3D named PART_Viewport3D, otherwise Initialize adds no model, lights or camera.
  /// </summary>
  [TemplatePart(Name = "PART_Viewport3D", Type = typeof(Viewport3D))]
  [TemplatePart(Name = "PART_BackgroundElement", Type = typeof(FrameworkElement))]
  public abstract class UIBase3DControl : Control, IUILifeCycleManagedControl, IUIColorSchemeControl
  {
    /// <summary>
    /// Template part names looked up with GetTemplateChild in Initialize; they must match the
    /// TemplatePart attributes and the control template.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string Viewport3DName = "PART_Viewport3D";
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string BackgroundElementName = "PART_BackgroundElement";

    #region Properties
#pragma warning disable CA1001 // Unbrauchbare Typen wachrufen, da sie Felder besitzen, die IDisposable implementieren
    /// <summary>
    /// Created lazily in Initialize and disposed in Release; it routes IsEnabled changes to
    /// OnIsEnabledChanged so the hover state is recomputed when the control is enabled or disabled.
    /// </summary>
    private DependencyPropertyChangedNotifier<UIBase3DControl, bool> _IsEnabledNotifier = null;
#pragma warning restore CA1001 // Unbrauchbare Typen wachrufen, da sie Felder besitzen, die IDisposable implementieren

    /// <summary>
    /// Chooses between the light and dark brush sets in GetStateBrush; OnColorSchemeChanged sets it
    /// to false only for the Dark scheme, so a null scheme counts as light.
    /// </summary>
    private bool _IsLight = true;

    #region Dependency properties

    /// <summary>
    /// Default (-1, 0, 0); a zero-length value is replaced in OnCoerceLookDirection, and
    /// AffectsMeasure re-measures the control on change.
    /// </summary>
    public static readonly DependencyProperty LookDirectionProperty = DependencyProperty.Register(nameof(LookDirection), typeof(Vector3D), typeof(UIBase3DControl),
      new FrameworkPropertyMetadata(new Vector3D(-1, 0, 0), FrameworkPropertyMetadataOptions.AffectsMeasure,
        (o, args) =>
        {
          // UpDirection is coerced against the new look direction before UpdateCamera runs, so the
          // camera never sees an up vector that was only perpendicular to the old look direction.
          o.CoerceValue(UpDirectionProperty);
          ((UIBase3DControl)o).UpdateCamera();
        },
        (o, value) => ((UIBase3DControl)o).OnCoerceLookDirection(value)));

    [Category("UI")]
    [Description("Look direction in local coordinate system, defined by Rotation.")]
    public Vector3D LookDirection
    {
      get
      {
        // The stored value may have any length; the getter hands out a unit vector, e.g. a stored
        // (0, 0, 5) is read as (0, 0, 1).
        var lookDirection = (Vector3D)GetValue(LookDirectionProperty);
        lookDirection.Normalize();

        return lookDirection;
      }

      set { SetValue(LookDirectionProperty, value); }
    }

    /// <summary>
    /// Binds two-way by default and pushes bound sources on every change; animation is allowed
    /// here, which is why Release removes any running Rotation animation.
    /// </summary>
    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(Quaternion), typeof(UIBase3DControl),
      new FrameworkPropertyMetadata(Quaternion.Identity,
        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        (o, args) => ((UIBase3DControl)o).UpdateCamera(),
        (o, value) => ((UIBase3DControl)o).OnCoerceRotation(value),
        false, UpdateSourceTrigger.PropertyChanged));

    [Category("UI")]
    [Description("Rotation from local coordinate system to base coordinate system.")]
    public Quaternion Rotation
    {
      get { return (Quaternion)GetValue(RotationProperty); }
      set { SetValue(RotationProperty, value); }
    }

    /// <summary>
    /// Default (0, 0, 1); coercion makes it perpendicular to LookDirection, and it is re-coerced
    /// whenever LookDirection changes.
    /// </summary>
    public static readonly DependencyProperty UpDirectionProperty = DependencyProperty.Register(nameof(UpDirection), typeof(Vector3D), typeof(UIBase3DControl),
      new FrameworkPropertyMetadata(new Vector3D(0, 0, 1), FrameworkPropertyMetadataOptions.AffectsMeasure,
        (o, args) => { ((UIBase3DControl)o).UpdateCamera(); },
        (o, value) => ((UIBase3DControl)o).OnCoerceUpDirection(value)));

    [Category("UI")]
    [Description("Up direction in local coordinate system, defined by Rotation.")]
    public Vector3D UpDirection
    {
      get
      {
        // Coercion can leave a perpendicular vector shorter than one, so the getter normalizes it
        // as the LookDirection getter does.
        var upDirection = (Vector3D)GetValue(UpDirectionProperty);
        upDirection.Normalize();

        return upDirection;
      }

      set { SetValue(UpDirectionProperty, value); }
    }
    #endregion

    /// <summary>
    /// Unit quaternions that are each other's conjugate, so multiplying one by the other yields the
    /// identity rotation.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static readonly Quaternion _BaseRotation = new Quaternion(-0.5, -0.5, -0.5, 0.5);
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static readonly Quaternion _BaseRotationInv = new Quaternion(0.5, 0.5, 0.5, 0.5);

    /// <summary>
    /// Set from the template in Initialize and reset to null in Release; code reached from property
    /// change callbacks may run while it is still null.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected Viewport3D Viewport3D { get; private set; } = null;
    /// <summary>
    /// Template child whose hit testing depends on DirectEventSource; in the direct case Initialize
    /// replaces it with the control itself.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected FrameworkElement BackgroundElement { get; private set; } = null;
    /// <summary>
    /// The three lights are created once in the constructor and put into a Model3DGroup in the
    /// viewport by Initialize.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected AmbientLight AmbientLight { get; set; } = null;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected DirectionalLight FrontLight { get; set; } = null;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected DirectionalLight BackLight { get; set; } = null;
    #endregion

    #region Methods

    #region UI
    /// <summary>
    /// Called from every change of LookDirection, Rotation or UpDirection and at the end of
    /// Initialize, so it can run before a template is applied, while Viewport3D is null.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected abstract void UpdateCamera();
    #endregion

    #region Public
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected UIBase3DControl()
    {
      // Created first, because OnApplyTemplate and Dispose reach the lifecycle only through this
      // object.
      LifeCycleManagement = new UILifeCycleManagement<UIBase3DControl>(this);

      // Light levels as bytes: 256 * 0.4 = 102.4 rounds up to 103 for the ambient grey, and 256 *
      // 0.7 = 179.2 rounds up to 180 for both directional lights.
      var fAmbient = (byte)Math.Ceiling(256 * 0.4);
      var fBright = (byte)Math.Ceiling(256 * 0.7);

      AmbientLight = new AmbientLight(Color.FromRgb(fAmbient, fAmbient, fAmbient));
      // The directions are left at the zero vector here; derived code has to set them for the
      // directional lights to point anywhere.
      FrontLight = new DirectionalLight(Color.FromRgb(fBright, fBright, fBright), default);
      BackLight = new DirectionalLight(Color.FromRgb(fBright, fBright, fBright), default);
    }

    public void Dispose()
    {
      // Runs synchronously on the control's dispatcher thread, so it can be called from another
      // thread; the object is disposed only if it implements IDisposable, then dropped.
      Dispatcher.Invoke(() =>
      {
        (LifeCycleManagement as IDisposable)?.Dispose();

        LifeCycleManagement = null;
      });
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Sealed so derived controls cannot skip the forwarding call; after Dispose the lifecycle
    /// object is null and nothing is forwarded.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public sealed override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      (LifeCycleManagement as UILifeCycleManagement<UIBase3DControl>)?.OnApplyTemplate();
    }

    protected virtual void Initialize()
    {
      // The null check keeps repeated Initialize calls from subscribing OnIsEnabledChanged more
      // than once; Release sets the field back to null.
      if (_IsEnabledNotifier is null)
      {
        _IsEnabledNotifier = new DependencyPropertyChangedNotifier<UIBase3DControl, bool>(this, IsEnabledProperty);
        _IsEnabledNotifier.ValueChanged += OnIsEnabledChanged;
      }

      // Without a DirectEventSource the background and viewport take mouse input themselves; with
      // one, they are made invisible to hit tests.
      var isDirect = (ApplicationResources.Instance.DirectEventSource is null);

      BackgroundElement = GetTemplateChild(BackgroundElementName) as FrameworkElement;
      // In the direct case BackgroundElement ends up pointing at the control, not at the template
      // child.
      if (!(BackgroundElement is null))
      {
        BackgroundElement.IsHitTestVisible = isDirect;
        if (isDirect)
          BackgroundElement = this;
      }

      Viewport3D = GetTemplateChild(Viewport3DName) as Viewport3D;
      // A null viewport yields null, not false, so it is skipped; a viewport that still has
      // children is left as is, which keeps a second Initialize without Release from adding
      // duplicates.
      if (Viewport3D?.Children.Any() == false)
      {
        Viewport3D.SnapsToDevicePixels = true;

        // The model visual is added before the light visual; hit tests in
        // UpdateInternalModelVisual3D only count hits whose visual is this one.
        Viewport3D.Children.Add(InternalModelVisual3D);
        Viewport3D.IsHitTestVisible = isDirect;

        Model3DGroup lights = new Model3DGroup();
        lights.Children.Add(AmbientLight);
        lights.Children.Add(FrontLight);
        lights.Children.Add(BackLight);
        Viewport3D.Children.Add(new ModelVisual3D() { Content = lights });

        // Binding the camera Width to the viewport's ActualWidth makes one world unit span one
        // device-independent pixel horizontally, so models are sized in pixels and follow resizes.
        var camera = new OrthographicCamera();
        BindingOperations.SetBinding(camera, OrthographicCamera.WidthProperty, new Binding() { Source = Viewport3D, Path = new PropertyPath(ActualWidthProperty) });
        Viewport3D.Camera = camera;

        // Lets the derived class orient the new camera from the current properties.
        UpdateCamera();
      }
    }
    protected virtual void Release()
    {
      // Undoes Initialize's viewport work: children and the width binding are removed, then the
      // camera and viewport references are cleared so a later Initialize can start over.
      if (!(Viewport3D is null))
      {
        Viewport3D.Children.Clear();
        if (Viewport3D.Camera is OrthographicCamera camera)
          BindingOperations.ClearBinding(camera, OrthographicCamera.WidthProperty);
        Viewport3D.Camera = null;
        Viewport3D = null;
      }

      // The handler is detached before the notifier is disposed and cleared, so no IsEnabled
      // change reaches a released control.
      if (!(_IsEnabledNotifier is null))
      {
        _IsEnabledNotifier.ValueChanged -= OnIsEnabledChanged;
        _IsEnabledNotifier.Dispose();

        _IsEnabledNotifier = null;
      }

      // A null timeline removes any Rotation animation, so the property falls back to its base
      // value.
      BeginAnimation(RotationProperty, null);
    }

    /// <summary>
    /// The explicit members forward to the protected virtual methods so derived overrides run when
    /// the lifecycle manager calls them.
    /// </summary>
    void IUILifeCycleManagedControl.Initialize() => Initialize();

    void IUILifeCycleManagedControl.Release() => Release();
    #endregion

    #region Utilities
    /// <summary>
    /// A boxed Quaternion is accepted unchanged; any other value keeps the current Rotation.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected virtual Quaternion OnCoerceRotation(object value) => value as Quaternion? ?? Rotation;
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected virtual Vector3D OnCoerceLookDirection(object value)
    {
      // 0.5 * sqrt(3) is about 0.866, so 1 / (2 * halfSqrt3) = 1 / sqrt(3) is about 0.577, and the
      // replacement (0.577, 0.577, 0.577) is a unit diagonal.
      var halfSqrt3 = 0.5 * Math.Sqrt(3);
      var lookDirection = value as Vector3D? ?? LookDirection;
      // Only a vector of practically zero length is replaced; other values are stored as given and
      // normalized by the getter.
      if (lookDirection.Length < double.Epsilon)
        lookDirection = new Vector3D(1 / (2 * halfSqrt3), 1 / (2 * halfSqrt3), 1 / (2 * halfSqrt3));

      return lookDirection;
    }
    /// <summary>
    /// Uses the current LookDirection, so the result is perpendicular to it; a non-Vector3D value
    /// falls back to the current UpDirection.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected virtual Vector3D OnCoerceUpDirection(object value) => CheckAndCorrectPerpendicular(LookDirection, value as Vector3D? ?? UpDirection);
    #endregion

    #region InternalModelVisual3D
    /// <summary>
    /// One selectable piece of the 3D model: its kind, display state, the direction it sits in, and
    /// the pieces next to it.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected interface IPart
    {
      PartsType Type { get; }
      PartsState State { get; }
      Vector3D Dir { get; }

      IEnumerable<IPart> Neighbors { get; }
    }
    /// <summary>
    /// Adds what the owner needs to drive a piece: a hit test against the Model3D from a viewport
    /// hit, a writable state, and the geometry it renders.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected interface IPartExt : IPart
    {
      bool HitTest(Model3D hitModel);
      new PartsState State { get; set; }
      Model3D Model { get; }
    }
    /// <summary>
    /// Combines all pieces that point in one direction so they hit test, change state and render as
    /// a single piece.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected class PartsGroup : IPartExt
    {
      private readonly IPartExt[] _Parts = null;
      private PartsState _State = PartsState.Undefined;

      /// <summary>
      /// dir is normalized first; Vector3DEquals compares directions only, so parts with Dir (2, 0,
      /// 0) and (1, 0, 0) both join a group for (1, 0, 0).
      /// </summary>
      public PartsGroup(Vector3D dir, IPartExt[] availableParts)
      {
        dir.Normalize();
        Dir = dir;
        _Parts = availableParts.Where(part => Vector3DEquals(part.Dir, Dir)).ToArray();

        // Type is the single type shared by all members; it stays Undefined when the group is
        // empty or when any two members differ.
        Type = PartsType.Undefined;
        foreach (var part in _Parts)
        {
          if (Type == PartsType.Undefined)
            Type = part.Type;
          else if (part.Type != Type)
          {
            Type = PartsType.Undefined;
            break;
          }
        }

        // The group model holds each member's Model, so the group renders together with its
        // members.
        Model = new Model3DGroup() { Children = new Model3DCollection(_Parts.Select(part => part.Model)) };
      }

      /// <summary>
      /// True as soon as any member reports the hit; an empty group never reports one.
      /// </summary>
      public bool HitTest(Model3D hitModel) => _Parts.Any(part => part.HitTest(hitModel));
      public PartsType Type { get; }
      public Vector3D Dir { get; }
      public Model3D Model { get; }

      /// <summary>
      /// Setting pushes the value to each member and reads it back; if any member ends up in
      /// another state, the group reports Undefined. An empty group simply keeps the value.
      /// </summary>
      public PartsState State
      {
        get { return _State; }
        set
        {
          _State = value;
          foreach (var part in _Parts)
          {
            part.State = value;
            if (part.State != value)
              _State = PartsState.Undefined;
          }
        }
      }
      /// <summary>
      /// Null until the owner fills it in; the group does not compute it.
      /// </summary>
      public IEnumerable<IPart> Neighbors { get; set; } = null;
    }
    /// <summary>
    /// Default and Activated share the enabled brushes and Disabled and Deactivated share the
    /// disabled ones in GetStateBrush; Undefined and Hidden get Brushes.Transparent there, which
    /// SetBrush turns into no material.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected enum PartsState { Undefined, Default, Disabled, Activated, Deactivated, Hovered, Hidden }
    /// <summary>
    /// Undefined also marks a PartsGroup whose members differ in type.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected enum PartsType { Undefined, Corner, Edge, Plane, Axis, AxisLetter }

    /// <summary>
    /// The model visual the base control adds to the viewport and hit tests.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected abstract class BaseModelVisual3D : ModelVisual3D
    {
      /// <summary>
      /// Receives the Model3D under the mouse, or null when the mouse is not over this visual; the
      /// result is returned unchanged from UpdateInternalModelVisual3D.
      /// </summary>
      public abstract bool Update(Model3D hitModel);

      public abstract IPart HitPart { get; protected set; }
    }

    /// <summary>
    /// Added to the viewport by Initialize; UpdateInternalModelVisual3D does nothing while it is
    /// null.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected abstract UIBase3DControl.BaseModelVisual3D InternalModelVisual3D { get; }

    /// <summary>
    /// Uses the half-angle form: axis = from × to, w = from·to + |from||to|, then normalizes.
    /// Example: (1, 0, 0) to (0, 1, 0) gives (0, 0, 1, 1), normalized to (0, 0, 0.707, 0.707), a
    /// 90° turn about Z.
    /// </summary>
    public static Quaternion VecVecRot(Vector3D from, Vector3D to)
    {
      var cross = Vector3D.CrossProduct(from, to);

      // A zero cross product gives identity, both for equal and for opposite directions;
      // Vec2Vec2Rot turns opposite pairs by 180° before calling this.
      var res = cross == default ? Quaternion.Identity : new Quaternion(cross.X, cross.Y, cross.Z, Vector3D.DotProduct(from, to) + Math.Sqrt(from.Length * from.Length * to.Length * to.Length));
      if (!res.IsIdentity)
        res.Normalize();

      return res;
    }
    /// <summary>
    /// Finds one rotation that turns the pair (from1, from2) onto the pair (to1, to2). Coarse 90°
    /// and 180° turns are applied first, then two VecVecRot steps align the first vector and remove
    /// the remaining twist of the second. Each new step is multiplied onto the left of the running
    /// result.
    /// </summary>
    public static Quaternion Vec2Vec2Rot(Vector3D from1, Vector3D from2, Vector3D to1, Vector3D to2)
    {
      Quaternion rot = Quaternion.Identity;

      // All four vectors are normalized, so only their directions matter and the dot product
      // thresholds below are cosines.
      from1.Normalize();
      from2.Normalize();
      to1.Normalize();
      to2.Normalize();

      //[downside] check exceptional 90 degree case
      if (Math.Abs(Vector3D.DotProduct(from1, to2)) >= 0.5 && Math.Abs(Vector3D.DotProduct(from2, to1)) >= 0.5)
      {
        // Reached when from1 lies within 60° of ±to2 and from2 within 60° of ±to1. Example: from1
        // (1,0,0), from2 (0,1,0), to1 (0,1,0), to2 (-1,0,0): 90° about from1 × from2 = (0,0,1)
        // already maps both, and the later steps add nothing.
        var r = new Quaternion(Vector3D.CrossProduct(from1, from2), 90);
        rot = rot.IsIdentity ? r : r * rot;

        if (!rot.IsIdentity)
        {
          rot.Normalize();

          var rotMtx = Matrix3D.Identity;
          rotMtx.Rotate(rot);
          from1 *= rotMtx;
          from1.Normalize();
          from2 *= rotMtx;
          from2.Normalize();
        }
      }

      var r2 = Quaternion.Identity;
      // A cosine of -0.5 or less means from1 points at least 120° away from to1; a 180° turn about
      // from2 flips it so VecVecRot never gets an opposite pair.
      if (Vector3D.DotProduct(from1, to1) <= -0.5)
      {
        var r = new Quaternion(from2, 180);
        r2 = r2.IsIdentity ? r : r * r2;

        if (!r2.IsIdentity)
          r2.Normalize();
      }

      //[downside] check exceptional 180 degree case
      if (Vector3D.DotProduct(from2, to2) <= -0.5)
      {
        // Same for the second vector: 180° about from1 flips from2 while leaving from1 in place.
        var r = new Quaternion(from1, 180);
        r2 = r2.IsIdentity ? r : r * r2;

        if (!r2.IsIdentity)
          r2.Normalize();
      }

      // The flips are applied to the working vectors too, so the following steps start from the
      // flipped frame.
      if (!r2.IsIdentity)
      {
        var rotMtx = Matrix3D.Identity;
        rotMtx.Rotate(r2);
        from1 *= rotMtx;
        from1.Normalize();
        from2 *= rotMtx;
        from2.Normalize();

        rot = rot.IsIdentity ? r2 : r2 * rot;
      }

      // Aligns from1 with to1; from2 is then turned by the same rotation before its own alignment.
      var r3 = VecVecRot(from1, to1);
      rot = rot.IsIdentity ? r3 : r3 * rot;

      if (!rot.IsIdentity)
        rot.Normalize();

      // rotMtx2 stays the identity when r3 is the identity, so from2 is left unchanged in that
      // case.
      var rotMtx2 = Matrix3D.Identity;
      if (!r3.IsIdentity)
        rotMtx2.Rotate(r3);

      from2 *= rotMtx2;
      from2.Normalize();

      // The last step turns from2 onto to2; once from1 matches to1 and both pairs are
      // perpendicular, this is a twist about to1.
      r3 = VecVecRot(from2, to2);
      rot = rot.IsIdentity ? r3 : r3 * rot;

      if (!rot.IsIdentity)
        rot.Normalize();

      return rot;
    }
    /// <summary>
    /// Returns false when there is no viewport or model; otherwise returns whatever
    /// InternalModelVisual3D.Update reports for the current pointer position.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected virtual bool UpdateInternalModelVisual3D(System.Windows.Input.MouseDevice device = null)
    {
      // Before Initialize or after Release there is nothing to hit test.
      if (Viewport3D is null || InternalModelVisual3D is null)
        return false;

      //hit test of the mouse
      var pointer = device ?? System.Windows.Input.Mouse.PrimaryDevice;
      // The position is measured relative to the viewport because the hit test runs in viewport
      // coordinates.
      var mousePos = pointer.GetPosition(Viewport3D);
      // Only the nearest hit is taken; results that are not mesh hits become null and count as no
      // hit.
      var meshResult = VisualTreeHelper.HitTest(Viewport3D, mousePos) as RayMeshGeometry3DHitTestResult;
      // A mesh hit on any other visual is treated as no hit, so Update receives null and can clear
      // hover state.
      var isMeshResultVisual = (!(meshResult is null) && meshResult.VisualHit == InternalModelVisual3D);
      return InternalModelVisual3D.Update(isMeshResultVisual ? meshResult.ModelHit : null); //this gemoetry was hit
    }

    /// <summary>
    /// Recomputes hover and enabled state from the current mouse position.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected virtual void OnIsEnabledChanged(object sender, EventArgs args) => UpdateInternalModelVisual3D();
    #endregion

    #region Construction
    /// <summary>
    /// Wraps the mesh builder in a GeometryModel3D with front and back brushes; the
    /// (MeshGeometry3D)null argument selects the mesh-building overload.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static GeometryModel3D ConstructCylinder(Point3D origin, Vector3D dir, double radius, double height, Brush brush, Brush backBrush = null, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI, Vector3D? xDir = null)
    {
      // A new mesh is built each time, since null is passed as the mesh.
      var part = new GeometryModel3D() { Geometry = ConstructCylinder(origin, dir, radius, height, (MeshGeometry3D)null, segmentStartAngle: segmentStartAngle, segmentEndAngle: segmentEndAngle, xDir: xDir) };
      SetBrush(part, brush, backBrush);
      return part;
    }
    /// <summary>
    /// No back brush is passed, so SetBrush gives the back faces the front brush.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static GeometryModel3D ConstructCone(Point3D origin, Vector3D dir, double radius1, double radius2, double height, Brush brush, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI)
    {
      var part = new GeometryModel3D() { Geometry = ConstructCone(origin, dir, radius1, radius2, height, (MeshGeometry3D)null, segmentStartAngle: segmentStartAngle, segmentEndAngle: segmentEndAngle) };
      SetBrush(part, brush);
      return part;
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static GeometryModel3D ConstructSphere(Point3D center, Vector3D dir, double radius, Brush brush, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI)
    {
      var part = new GeometryModel3D() { Geometry = ConstructSphere(center, dir, radius, (MeshGeometry3D)null, segmentStartAngle: segmentStartAngle, segmentEndAngle: segmentEndAngle) };
      SetBrush(part, brush);
      return part;
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static GeometryModel3D ConstructParallelogram(Point3D p0, Vector3D v0, Vector3D v1, Brush brush)
    {
      var part = new GeometryModel3D() { Geometry = ConstructParallelogram(p0, v0, v1, (MeshGeometry3D)null) };
      SetBrush(part, brush);
      return part;
    }
    /// <summary>
    /// The mesh argument is passed on, so the torus can be appended to an existing mesh instead of
    /// a new one.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static GeometryModel3D ConstructTorus(Point3D center, Vector3D dir, double radius1, double radius2, Brush brush, MeshGeometry3D mesh = null, int numOfCirclePoints = 90, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI, bool isCloseSegment = false)
    {
      var part = new GeometryModel3D() { Geometry = ConstructTorus(center, dir, radius1, radius2, mesh, numOfCirclePoints: numOfCirclePoints, segmentStartAngle: segmentStartAngle, segmentEndAngle: segmentEndAngle, isCloseSegment: isCloseSegment) };
      SetBrush(part, brush);
      return part;
    }
    /// <summary>
    /// Builds a torus as a chain of short cylinders. Points lie on a circle of radius radius1 +
    /// radius2 around center, in the plane perpendicular to dir, and each cylinder of radius
    /// radius2 follows one chord between neighbouring points.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static MeshGeometry3D ConstructTorus(Point3D center, Vector3D dir, double radius1, double radius2, MeshGeometry3D mesh = null, int numOfCirclePoints = 90, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI, bool isCloseSegment = false)
    {
      dir.Normalize();
      // perp1 and perp2 span the ring plane; perp2 = dir × perp1 fixes the direction in which
      // angles grow.
      var perp1 = CheckAndCorrectPerpendicular(dir);
      var perp2 = Vector3D.CrossProduct(dir, perp1);

      // The point count scales with the arc: 90 points for a full turn, ceil(90 * 0.5) = 45 for a
      // half turn.
      var numOfPlots = (int)Math.Ceiling(numOfCirclePoints * ((segmentEndAngle - segmentStartAngle) / (2 * Math.PI)));

      var angle = segmentStartAngle;
      var angleStep = (segmentEndAngle - segmentStartAngle) / numOfPlots;

      var points = new Point3D[numOfPlots];
      for (int i = 0; i < numOfPlots; i++)
      {
        points[i] = center + (radius1 + radius2) * (perp1 * Math.Cos(angle) + perp2 * Math.Sin(angle));
        angle += angleStep;
      }

      // True for any arc shorter than a full turn; then the chord from the last point back to the
      // first is not built.
      var closeCylinderSegment = Math.Abs((2 * Math.PI) - Math.Abs(segmentEndAngle - segmentStartAngle)) > double.Epsilon;
      // End caps are added only for a partial arc when the caller asks for them.
      var isCloseCylinderSegment = closeCylinderSegment && isCloseSegment;

      // Full-turn example: 90 points give 90 chords 4° apart, the last joining point 89 to point
      // 0.
      for (int i = 0; i < numOfPlots; i++)
      {
        var start = points[i];
        var end = points[i == numOfPlots - 1 ? 0 : i + 1];
        var vec = end - start;
        var len = (double)vec.Length;
        vec.Normalize();

        //finish at point
        if (i == numOfPlots - 1 && closeCylinderSegment)
          break;

        // dir × chord points toward the ring center, so shifting the chord midpoint by radius2
        // that way puts the tube axis at about radius1; the cylinder starts there and runs one
        // chord length along the chord.
        var cirlceCenter = start + (radius2 * Vector3D.CrossProduct(dir, vec) + len / 2 * vec);
        // Only the first and the last built cylinder (index numOfPlots - 2 for a partial arc) are
        // capped, closing the two open ends of the arc.
        mesh = ConstructCylinder(cirlceCenter, vec, radius2, len, mesh, closeSegment: isCloseCylinderSegment && (i == 0 || i == numOfPlots - 2));
      }

      return mesh;
    }
    /// <summary>
    /// A cylinder is a cone with equal radii, so all tessellation and capping rules of
    /// ConstructCone apply.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static MeshGeometry3D ConstructCylinder(Point3D origin, Vector3D dir, double radius, double height, MeshGeometry3D mesh = null, int numOfCircles = 2, int numOfCirclePoints = 90, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI, bool closeSegment = false, Vector3D? xDir = null)
    {
      return ConstructCone(origin, dir, radius, radius, height, mesh, numOfCircles, numOfCirclePoints, segmentStartAngle, segmentEndAngle, closeSegment, xDir);
    }
    /// <summary>
    /// Builds a cone frustum along dir from origin over height. numOfCircles rings run from radius1
    /// to radius2, each with numOfPlots points. Neighbouring rings are joined by quads, a zero
    /// radius collapses a ring into one apex vertex, and flat caps are optional. Needs at least two
    /// rings, because ring spacing divides by numOfCircles - 1.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static MeshGeometry3D ConstructCone(Point3D origin, Vector3D dir, double radius1, double radius2, double height, MeshGeometry3D mesh = null, int numOfCircles = 2, int numOfCirclePoints = 90, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI, bool isCloseSegment = false, Vector3D? xDir = null)
    {
      dir.Normalize();
      // The default xDir is a unit vector perpendicular to dir; a caller-given xDir is used as
      // given and sets where angle 0 lies.
      if (xDir is null)
        xDir = CheckAndCorrectPerpendicular(dir);
      var yDir = Vector3D.CrossProduct(dir, xDir.Value);

      // Point count scales with the angular span; e.g. 0 to π with 90 points per circle gives 45
      // points.
      var numOfPlots = (int)Math.Ceiling(numOfCirclePoints * ((segmentEndAngle - segmentStartAngle) / (2 * Math.PI)));

      var angle = segmentStartAngle;
      var angleStep = (segmentEndAngle - segmentStartAngle) / numOfPlots;

      var circleDirs = new Vector3D[numOfPlots];
      for (int i = 0; i < numOfPlots; i++)
      {
        circleDirs[i] = Vector3D.Add(xDir.Value * Math.Cos(angle), yDir * Math.Sin(angle));
        angle += angleStep;
      }

      // With the default two rings, the rings sit at origin and origin + dir * height.
      var intervalLength = (double)height / (numOfCircles - 1);
      var intervalRadius = (double)(radius2 - radius1) / (numOfCircles - 1);
      // The slope (radius2 - radius1) / height tilts the normals so they stand perpendicular to a
      // slanted side.
      var diameterOffsetFactor = (radius2 - radius1) / height;

      // Ring 0 becomes an apex when radius1 is about zero, the last ring when radius2 is; -1 means
      // no apex.
      var capPoint = (radius1 <= 1e-6 ? 0 : (radius2 <= 1e-6 ? numOfCircles - 1 : -1));
      var origIndices = new int[numOfCircles, numOfPlots];
      if (mesh is null)
        mesh = new MeshGeometry3D();
      for (int i = 0; i < numOfCircles; i++)
      {
        // Ring i is centered i * intervalLength along dir from origin.
        var center = (i == 0 ? origin : Point3D.Add(origin, dir * i * intervalLength));

        // Every slot of an apex ring holds the same vertex index, which the triangulation below
        // detects to emit single triangles.
        if (i == capPoint)
        {
          var index = mesh.Positions.Count;
          for (int j = 0; j < numOfPlots; j++)
            origIndices[i, j] = index;

          mesh.Positions.Add(center);
          mesh.Normals.Add(i == 0 ? -dir : dir);
        }
        else
        {
          var radius = i == 0 ? radius1 : radius1 + intervalRadius * i;
          // The normal is taken from a point shifted along the axis by radius * slope. Example:
          // radius1 0, radius2 1, height 1 give slope 1, so a side normal leans 45° against dir,
          // perpendicular to the 45° side.
          var diameterOffset = Math.Abs(diameterOffsetFactor) > 1e-6 ? Point3D.Add(center, dir * (radius * diameterOffsetFactor)) : center;

          //points generated in originDir on a circle around the original point
          for (int j = 0; j < numOfPlots; j++)
          {
            var pos = Point3D.Add(center, circleDirs[j] * radius);
            var normal = Point3D.Subtract(pos, diameterOffset);
            normal.Normalize();

            origIndices[i, j] = mesh.Positions.Count;
            mesh.Positions.Add(pos);
            mesh.Normals.Add(normal);
          }
        }
      }

      // Each quad between ring j and j + 1 is split into two triangles; the last point wraps to
      // index 0. For a partial arc that wrap quad is skipped unless isCloseSegment, which closes
      // the gap with a flat strip.
      for (int j = 0; j < numOfCircles - 1; j++)
        for (int i = 0; i < numOfPlots; i++)
        {
          //finish at point
          if (!isCloseSegment && i == numOfPlots - 1 && numOfPlots < numOfCirclePoints)
            break;

          // c00 and c10 are neighbours on ring j; c01 and c11 are the matching points on ring j +
          // 1.
          var c00 = origIndices[j, i];
          var c10 = origIndices[j, i == numOfPlots - 1 ? 0 : i + 1];
          var c01 = origIndices[j + 1, i];
          var c11 = origIndices[j + 1, i == numOfPlots - 1 ? 0 : i + 1];

          // Identical indices mean that ring is an apex, so the quad degenerates to one triangle.
          if (c00 == c10)
          {
            mesh.TriangleIndices.Add(c00);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c11);
          }
          else if (c01 == c11)
          {
            mesh.TriangleIndices.Add(c00);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c10);
          }
          else
          {
            mesh.TriangleIndices.Add(c00);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c10);
            mesh.TriangleIndices.Add(c10);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c11);
          }
        }

      // Caps repeat the ring vertices with flat axial normals, so the cap shades flat without
      // changing the normals of the side.
      if (isCloseSegment)
      {
        //top
        if (capPoint != 0)
        {
          // The cap at origin is skipped when ring 0 is already an apex.
          var capPositionIndex = mesh.Positions.Count;
          mesh.Positions.Add(origin);
          mesh.Normals.Add(-dir);

          var capIndex = mesh.Positions.Count;
          for (int i = 0; i < numOfPlots; i++)
          {
            mesh.Positions.Add(mesh.Positions[origIndices[0, i]]);
            mesh.Normals.Add(-dir);
          }

          for (int i = 0; i < numOfPlots; i++)
          {
            //finish at point
            if (i == numOfPlots - 1 && numOfPlots < numOfCirclePoints)
              break;

            // The fan runs in the opposite order to the far cap so each cap faces outward along
            // its own normal.
            mesh.TriangleIndices.Add(i == numOfPlots - 1 ? capIndex : capIndex + i + 1);
            mesh.TriangleIndices.Add(capPositionIndex);
            mesh.TriangleIndices.Add(capIndex + i);
          }
        }

        //bottom
        if (capPoint != (numOfCircles - 1))
        {
          // The far cap at origin + dir * height is skipped when the last ring is an apex.
          var capPositionIndex = mesh.Positions.Count;
          mesh.Positions.Add(Point3D.Add(origin, dir * height));
          mesh.Normals.Add(dir);

          var capIndex = mesh.Positions.Count;
          for (int i = 0; i < numOfPlots; i++)
          {
            mesh.Positions.Add(mesh.Positions[origIndices[numOfCircles - 1, i]]);
            mesh.Normals.Add(dir);
          }

          for (int i = 0; i < numOfPlots; i++)
          {
            //finish at point
            if (i == numOfPlots - 1 && numOfPlots < numOfCirclePoints)
              break;

            mesh.TriangleIndices.Add(capIndex + i);
            mesh.TriangleIndices.Add(capPositionIndex);
            mesh.TriangleIndices.Add(i == numOfPlots - 1 ? capIndex : capIndex + i + 1);
          }
        }
      }

      return mesh;
    }
    /// <summary>
    /// Builds a sphere as numOfCircles rings stacked along dir from pole to pole. The two poles are
    /// single vertices, so the caps are triangle fans, and the ring points span the same angular
    /// range as ConstructCone.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static MeshGeometry3D ConstructSphere(Point3D center, Vector3D dir, double radius, MeshGeometry3D mesh = null, int numOfCircles = 45, int numOfCirclePoints = 45, double segmentStartAngle = 0, double segmentEndAngle = 2 * Math.PI, bool isCloseSegment = false)
    {
      dir.Normalize();
      // Ring positions start at the pole opposite dir and step toward center + dir * radius.
      var origin = Point3D.Add(center, -dir * radius);
      var perp1 = CheckAndCorrectPerpendicular(dir);
      var perp2 = Vector3D.CrossProduct(dir, perp1);

      var numOfPlots = (int)Math.Ceiling(numOfCirclePoints * ((segmentEndAngle - segmentStartAngle) / (2 * Math.PI)));

      var angle = segmentStartAngle;
      var angleStep = (segmentEndAngle - segmentStartAngle) / numOfPlots;

      var circleDirs = new Vector3D[numOfPlots];
      for (int i = 0; i < numOfPlots; i++)
      {
        circleDirs[i] = Vector3D.Add(perp1 * Math.Cos(angle), perp2 * Math.Sin(angle));
        angle += angleStep;
      }

      // Rings are spaced 2 / (numOfCircles - 1) sphere radii apart; with 45 rings that is 2 / 44,
      // about 0.045 radii.
      var intervalLength = 2 / (double)(numOfCircles - 1);

      var origIndices = new int[numOfCircles, numOfPlots];
      if (mesh is null)
        mesh = new MeshGeometry3D();
      for (int i = 0; i < numOfCircles; i++)
      {
        var pos = (i == 0 ? origin : Point3D.Add(origin, dir * i * intervalLength * radius));

        // The first and last rings are the poles, each one shared vertex with an axial normal.
        if (i == 0 || i == (numOfCircles - 1))
        {
          var index = mesh.Positions.Count;
          for (int j = 0; j < numOfPlots; j++)
            origIndices[i, j] = index;

          mesh.Positions.Add(pos);
          mesh.Normals.Add(i == 0 ? -dir : dir);
        }
        else
        {
          // At axial offset t = i * intervalLength from the pole, ring radius = radius * sqrt(1 -
          // (t - 1)^2); with 45 rings, i = 22 gives t = 1 and the full radius.
          var circleRadius = radius * Math.Sqrt(1 - Math.Pow(intervalLength * i - 1, 2));

          //points generated in originDir on a circle around the original point
          for (int j = 0; j < numOfPlots; j++)
          {
            var circelPos = Point3D.Add(pos, circleDirs[j] * circleRadius);
            var normal = Point3D.Subtract(circelPos, center);
            normal.Normalize();

            origIndices[i, j] = mesh.Positions.Count;
            mesh.Positions.Add(circelPos);
            mesh.Normals.Add(normal);
          }
        }
      }

      // Same quad and pole triangle rules as in ConstructCone; isCloseSegment here only keeps the
      // wrap quad of a partial arc, and no caps are added.
      for (int j = 0; j < numOfCircles - 1; j++)
        for (int i = 0; i < numOfPlots; i++)
        {
          //finish at point
          if (!isCloseSegment && i == numOfPlots - 1 && numOfPlots < numOfCirclePoints)
            break;

          var c00 = origIndices[j, i];
          var c10 = origIndices[j, i == numOfPlots - 1 ? 0 : i + 1];
          var c01 = origIndices[j + 1, i];
          var c11 = origIndices[j + 1, i == numOfPlots - 1 ? 0 : i + 1];

          if (c00 == c10)
          {
            mesh.TriangleIndices.Add(c00);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c11);
          }
          else if (c01 == c11)
          {
            mesh.TriangleIndices.Add(c00);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c10);
          }
          else
          {
            mesh.TriangleIndices.Add(c00);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c10);
            mesh.TriangleIndices.Add(c10);
            mesh.TriangleIndices.Add(c01);
            mesh.TriangleIndices.Add(c11);
          }
        }

      return mesh;
    }
    /// <summary>
    /// Adds a four-vertex parallelogram with corners p0, p0 + v0, p0 + v0 + v1 and p0 + v1, as two
    /// triangles with the same winding. Example: p0 at the origin, v0 (1, 0, 0) and v1 (0, 1, 0)
    /// give a unit square facing +Z.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static MeshGeometry3D ConstructParallelogram(Point3D p0, Vector3D v0, Vector3D v1, MeshGeometry3D mesh = null)
    {
      if (mesh is null)
        mesh = new MeshGeometry3D();

      // The index is taken before the triangle is appended, so the second triangle refers to the
      // new vertices even in a shared mesh.
      var index = mesh.Positions.Count;
      mesh = ConstructTriangle(p0, v0, v1, mesh);

      // The fourth corner comes next at index + 3; the triangle (index + 2, index + 3, index)
      // completes the shape.
      mesh.Positions.Add(Point3D.Add(p0, v1));
      mesh.TriangleIndices.Add(index + 2);
      mesh.TriangleIndices.Add(index + 3);
      mesh.TriangleIndices.Add(index + 0);

      mesh.Normals.Add(mesh.Normals[0]);
      return mesh;
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static MeshGeometry3D ConstructTriangle(Point3D p0, Vector3D v0, Vector3D v1, MeshGeometry3D mesh = null)
    {
      if (mesh is null)
        mesh = new MeshGeometry3D();

      // New vertices go after any already in the mesh, so several shapes can share one
      // MeshGeometry3D.
      var index = mesh.Positions.Count;
      mesh.Positions.Add(p0);
      mesh.Positions.Add(Point3D.Add(p0, v0));
      mesh.Positions.Add(Point3D.Add(p0, Vector3D.Add(v0, v1)));

      mesh.TriangleIndices.Add(index);
      mesh.TriangleIndices.Add(index + 1);
      mesh.TriangleIndices.Add(index + 2);

      // The face normal is v0 × v1, normalized, which matches the counter-clockwise order of the
      // three vertices.
      var normal = Vector3D.CrossProduct(v0, v1);
      normal.Normalize();
      mesh.Normals.Add(normal);
      mesh.Normals.Add(normal);
      mesh.Normals.Add(normal);

      return mesh;
    }

    /// <summary>
    /// The part must be a GeometryModel3D, or the cast throws. A null or Brushes.Transparent brush
    /// gives no material for that side, and a missing back brush falls back to the front brush.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static void SetBrush(Model3D part, Brush brush, Brush backBrush = null)
    {
      var gmpart = (GeometryModel3D)part;
      // Transparent brushes from GetStateBrush reach this line and remove the material, so the
      // part is not drawn.
      gmpart.Material = (brush is null || object.Equals(brush, Brushes.Transparent)) ? null : new DiffuseMaterial(brush);
      if (backBrush is null)
        backBrush = brush;
      gmpart.BackMaterial = (backBrush is null || object.Equals(backBrush, Brushes.Transparent)) ? null : new DiffuseMaterial(backBrush);
    }
    #endregion

    #region Axis
    /// <summary>
    /// Encodes the dominant axis as ±1 for X, ±2 for Y and ±3 for Z, signed like that component;
    /// e.g. (0.2, -0.9, 0.1) gives -2. A tie for the largest component, as in (1, 1, 0), gives 0.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static int GetMainDir(Vector3D vec)
    {
      var xAbs = Math.Abs((double)vec.X);
      var yAbs = Math.Abs((double)vec.Y);
      var zAbs = Math.Abs((double)vec.Z);

      if ((xAbs > yAbs) && (xAbs > zAbs))
        return Math.Sign(vec.X);
      if ((yAbs > xAbs) && (yAbs > zAbs))
        return Math.Sign(vec.Y) * 2;
      if ((zAbs > xAbs) && (zAbs > yAbs))
        return Math.Sign(vec.Z) * 3;
      return 0;
    }
    /// <summary>
    /// Moves to the next (increment 1) or previous (increment -1) axis in the ±1..±3 code, wrapping
    /// 3 to 1 and 1 to 3 and keeping the sign; e.g. GetNextDir(-3, 1) is -1, and a 0 input stays 0.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static int GetNextDir(int dir, int increment)
    {
      var orientation = Math.Sign(dir);
      dir = dir * orientation + increment;
      // Clamping to 3 or 1 wraps correctly only for increments of ±1.
      if (dir < 1)
        dir = 3;
      if (dir > 3)
        dir = 1;

      return dir * orientation;
    }
    /// <summary>
    /// Returns the first axis (1 X, 2 Y, 3 Z) whose normalized component is within tol of zero,
    /// unsigned; e.g. (1, 1, 0) gives 3. Zero-length, NaN and all-nonzero vectors give 0.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static int GetEdgeDir(Vector3D vec, double tol = 1e-6)
    {
      // A zero vector normalizes to NaN components, which the next check catches.
      vec.Normalize();
      if (double.IsNaN(vec.Length) || vec.Length < double.Epsilon)
        return 0;

      var xAbs = Math.Abs(vec.X);
      if (xAbs <= tol)
        return 1;

      var yAbs = Math.Abs(vec.Y);
      if (yAbs <= tol)
        return 2;

      var zAbs = Math.Abs(vec.Z);
      if (zAbs <= tol)
        return 3;

      return 0;
    }
    /// <summary>
    /// Inverse of the GetMainDir code: ±1, ±2, ±3 become signed unit axis vectors, e.g. -2 becomes
    /// (0, -1, 0).
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static Vector3D DirToVec(int dir)
    {
      var orientation = Math.Sign(dir);
      switch (dir * orientation)
      {
        case 1: return new Vector3D(orientation, 0, 0);
        case 2: return new Vector3D(0, orientation, 0);
        case 3: return new Vector3D(0, 0, orientation);
        // 0 or a magnitude above 3 is not an axis code and throws.
        default: throw new ArgumentException(nameof(dir));
      }
    }
    #endregion

    #region Math
    /// <summary>
    /// Compares directions only: both vectors are normalized, and 1 - cos(angle) ≤ 1e-6 accepts
    /// angles up to about 0.08°. A zero vector normalizes to NaN, so the comparison with it is
    /// false.
    /// </summary>
    public static bool Vector3DEquals(Vector3D vec1, Vector3D vec2, double tol = 1e-6)
    {
      vec1.Normalize();
      vec2.Normalize();

      var cos = Vector3D.DotProduct(vec1, vec2);
      return (1 - cos) <= tol;
    }
    /// <summary>
    /// Returns the part of perpendicularVec that is perpendicular to baseVec. A missing, zero or
    /// parallel perpendicularVec is replaced by a computed unit vector perpendicular to baseVec.
    /// The result has unit length only when the input was already perpendicular or was replaced.
    /// </summary>
    public static Vector3D CheckAndCorrectPerpendicular(Vector3D baseVec, Vector3D perpendicularVec = default(Vector3D))
    {
      baseVec.Normalize();
      perpendicularVec.Normalize();

      // double.Epsilon is the smallest positive double, so only exact zero or NaN lengths and
      // exactly parallel vectors trigger the replacement.
      if (double.IsNaN(perpendicularVec.Length) || (perpendicularVec.Length < double.Epsilon) || Vector3D.CrossProduct(baseVec, perpendicularVec).Length < double.Epsilon)
      {
        // Both candidates have zero dot product with baseVec. The first is used only when Z is
        // nonzero and Y differs from X, so neither candidate collapses to zero; e.g. base (0, 0,
        // 1) takes the second and gives (-1, 0, 0).
        perpendicularVec = Math.Abs(baseVec.Z) > double.Epsilon && Math.Abs(baseVec.Y - baseVec.X) > double.Epsilon
          ? new Vector3D(baseVec.Z, baseVec.Z, (-baseVec.X) - baseVec.Y)
          : new Vector3D((-baseVec.Y) - baseVec.Z, baseVec.X, baseVec.X);
        perpendicularVec.Normalize();
      }

      // For unit baseVec, base × (perp × base) = perp - (perp · base) base, so the component along
      // baseVec is removed.
      return Vector3D.CrossProduct(baseVec, Vector3D.CrossProduct(perpendicularVec, baseVec));
    }

    /// <summary>
    /// Projects onto the plane through the origin with the given normal; e.g. (1, 2, 3) with normal
    /// (0, 0, 2) gives (1, 2, 0).
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static Point3D ProjectPointOnPlane(Point3D pos, Vector3D normal)
    {
      normal.Normalize();

      // The point is treated as a vector from the origin, so planes not through the origin are not
      // handled.
      var posVec = new Vector3D(pos.X, pos.Y, pos.Z);
      var distanceFromPlane = Vector3D.DotProduct(posVec, normal);

      return pos - (distanceFromPlane * normal);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected static Vector3D Transform(Vector3D v, Matrix3D m)
    {
      // Multiplying a Vector3D by a Matrix3D ignores the translation part, and the normalization
      // drops any scaling, so the result is a unit direction.
      var res = v * m;
      res.Normalize();

      return res;
    }
    /// <summary>
    /// Turns a screen drag (dx, dy) into a 3D vector: X maps to LookDirection × UpDirection (screen
    /// right) and Y to -UpDirection, because screen Y grows downward. A downward drag thus gives a
    /// vector along -UpDirection.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected Vector3D TransformScreenVector(double dx, double dy)
    {
      var res = new Vector3D(dx, dy, 0);

      var baseDir = new Vector3D(1, 0, 0);
      var yDir = new Vector3D(0, 1, 0);

      var baseRotMtx = Matrix3D.Identity;
      // Vec2Vec2Rot supplies the rotation that carries the screen X and Y axes onto those two
      // camera directions.
      baseRotMtx.Rotate(Vec2Vec2Rot(baseDir, yDir, Vector3D.CrossProduct(LookDirection, UpDirection), -UpDirection));
      var result = res * baseRotMtx;

      return result;
    }
    /// <summary>
    /// q is multiplied onto the left of the current rotation; setting through the property runs
    /// coercion and UpdateCamera.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected void SetRotation(Quaternion q) => Rotation = Rotation.IsIdentity ? q : q * Rotation;
    #endregion

    #region Appearances
    /// <summary>
    /// One shared UILayer for every instance, overwritten on each GetLayerBrush call so no new
    /// object is allocated per lookup.
    /// </summary>
    private static UILayer _UILayerTmpObject = null;
    /// <summary>
    /// Null when the stored appearance is not a UILayerAppearance; otherwise indexed by the
    /// control's color scheme and the layer state.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected Brush GetBrush(System.Enum layer, EUILayerState state) => (((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(layer) as UILayerAppearance)?[ApplicationResources.GetColorScheme(this), state];
    /// <summary>
    /// Layout area and its modifiers are combined with a bitwise OR before the thickness is looked
    /// up.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected Thickness? GetSpacing(System.Enum spacing) => (((IUILayersStorage)ApplicationResources.Instance).GetLayerSpacing(spacing) as UILayerSpacing)?.GetThickness(ApplicationResources.GetSpacingScheme(this), UISettings.GetLayoutArea(this) | UISettings.GetLayoutAreaModifiers(this));
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected Brush GetLayerBrush(Enum layer, EUILayerState state)
    {
      // The shared object is created on first use and then only reset, so its Layer and State
      // always come from the current call.
      if (_UILayerTmpObject is null)
        _UILayerTmpObject = new UILayer(layer) { State = state };
      else
      {
        _UILayerTmpObject.Layer = layer;
        _UILayerTmpObject.State = state;
      }

      // Goes through the application's layer converter with the control's color scheme, giving the
      // same brush a binding with that converter would.
      return ApplicationResources.LayerConverter.Convert(ApplicationResources.GetColorScheme(this), typeof(Brush), _UILayerTmpObject, System.Globalization.CultureInfo.CurrentCulture) as Brush;
    }
    /// <summary>
    /// Picks brushes from _IsLight rather than from the color scheme lookup, so it follows
    /// OnColorSchemeChanged.
    /// </summary>
    protected Brush GetStateBrush(PartsState state, Enum layerKey)
    {
      // A null key gives null, which SetBrush also treats as no material.
      if (layerKey is null)
        return null;

      var appearance = ((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(layerKey);

      if (appearance is UILayerAppearance layerAppearance)
      {
        // Plain layer appearances use their enabled, disabled and hovered brushes.
        switch (state)
        {
          case PartsState.Default:
          case PartsState.Activated:
            return _IsLight ? layerAppearance.LightEnabled.Brush : layerAppearance.DarkEnabled.Brush;
          case PartsState.Disabled:
          case PartsState.Deactivated:
            return _IsLight ? layerAppearance.LightDisabled.Brush : layerAppearance.DarkDisabled.Brush;
          case PartsState.Hovered:
            return _IsLight ? layerAppearance.LightHovered.Brush : layerAppearance.DarkHovered.Brush;
          default:
            return Brushes.Transparent;
        }
      }

      // Icon appearances use their first foreground brushes for the same three groups of states.
      if (appearance is UILayerIconAppearance iconAppearance)
      {
        switch (state)
        {
          case PartsState.Default:
          case PartsState.Activated:
            return _IsLight ? iconAppearance.LightForeground1Default.Brush : iconAppearance.DarkForeground1Default.Brush;
          case PartsState.Disabled:
          case PartsState.Deactivated:
            return _IsLight ? iconAppearance.LightForeground1Disabled.Brush : iconAppearance.DarkForeground1Disabled.Brush;
          case PartsState.Hovered:
            return _IsLight ? iconAppearance.LightForeground1Hovered.Brush : iconAppearance.DarkForeground1Hovered.Brush;
          default:
            return Brushes.Transparent;
        }
      }

      // Any other appearance type, or none, gives Transparent, so parts using it are not drawn.
      return Brushes.Transparent;
    }
    /// <summary>
    /// Null for a null key or when the stored appearance is not an icon appearance.
    /// </summary>
    protected UIIconAppearanceBase GetIconAppearance(Enum layerKey) => layerKey is null ? null : (((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(layerKey) as UIIconAppearanceBase);
    #endregion

    /// <summary>
    /// Only the new scheme matters; any value other than Dark, including null, selects the light
    /// brushes.
    /// </summary>
    void IUIColorSchemeControl.OnColorSchemeChanged(EUIColorScheme? oldScheme, EUIColorScheme? newScheme) => _IsLight = (newScheme != EUIColorScheme.Dark);

    /// <summary>
    /// Set in the constructor and cleared by Dispose; callers reach it through as-casts with null
    /// checks, so after Dispose those calls do nothing.
    /// </summary>
    protected IUILifeCycleManagement LifeCycleManagement { get; private set; }
    #endregion
  }
}
