using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Rotation center control is a 3D user control.
    /// </summary>
    public class UIRotationCenter : UIBase3DControl
    {
        #region dimensions of 3D content:

        /// <summary>
        /// Half size of 3D content.
        /// </summary>
        private const double _HALF_SIZE = 25.00;

        /// <summary>
        /// 3D content of this instance.
        /// </summary>
        private BaseModelVisual3D _InternalModelVisual3D;

        #endregion dimensions of 3D content:

        #region constructor

        /// <summary>
        /// Initializes the <see cref="UIRotationCenter"/> type.
        /// </summary>
        static UIRotationCenter()
        {
            // The default style key points at this type, so its theme style is looked up instead
            // of the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIRotationCenter),
                new FrameworkPropertyMetadata(typeof(UIRotationCenter)));
        }

        #endregion constructor

        #region layer enumerations

        /// <summary>
        /// Defines fill layers different from that managed by the <see cref="ApplicationResources"/>.
        /// </summary>
        public enum LayerDefault
        {
            /// <summary>
            /// Defines the stroke operation of the background shape layer.
            /// </summary>
            BgStroke = 0,

            /// <summary>
            /// Defines the x-axis operation of the coordinate system layer.
            /// </summary>
            AxisX = 1,

            /// <summary>
            /// Defines the y-axis operation of the coordinate system layer.
            /// </summary>
            AxisY = 2,

            /// <summary>
            /// Defines the z-axis operation of the coordinate system layer.
            /// </summary>
            AxisZ = 3
        }

        #endregion layer enumerations

        #region UIBase3DControl methods

        /// <summary>
        /// This method will be invoked when the <see cref="UIBase3DControl.Viewport3D"/> value changes.
        /// </summary>
        protected override void UpdateCamera()
        {
            // Update instance of type UIBase3DControl.ViewPort3D:

            if (Viewport3D != null)
            {
                // The cast assumes the template always supplies an orthographic camera; any other
                // camera type throws an InvalidCastException here.
                OrthographicCamera camera = (OrthographicCamera)Viewport3D.Camera;
                Matrix3D matrix = Matrix3D.Identity;
                // Skipping the multiplication when Rotation is identity leaves the base rotation
                // as the only orientation applied.
                Quaternion quaternion =
                    Rotation.IsIdentity
                    ? _BaseRotation
                    : _BaseRotation * Rotation;
                // Rotating by an identity quaternion would change nothing, so the matrix stays
                // Identity in that case.
                if (!quaternion.IsIdentity)
                    matrix.Rotate(quaternion);
                // The camera sits five half-sizes out along the rotated look direction; with a
                // half size of 25 the look vector has length 125 when LookDirection is a unit
                // vector.
                camera.LookDirection = LookDirection * matrix * 5.00 * _HALF_SIZE;
                // The position is the negated look vector, so the camera always looks straight at
                // the origin where the axes cross.
                camera.Position = new Point3D(
                    -camera.LookDirection.X,
                    -camera.LookDirection.Y,
                    -camera.LookDirection.Z);
                // The up direction must be rotated by the same matrix as the look direction or the
                // view would roll against the model.
                camera.UpDirection = UpDirection * matrix;
                // The front light uses the same rotated direction, scaled by eight half-sizes, and
                // the back light points exactly opposite so both sides of the axes are lit.
                FrontLight.Direction = LookDirection * matrix * 8.00 * _HALF_SIZE;
                BackLight.Direction = -FrontLight.Direction;

                // Update instance of type UIBase3DControl.BaseModelVisual3D:

                UpdateInternalModelVisual3D(null);
            }
        }

        /// <summary>
        /// Update hit model.
        /// </summary>
        /// <param name="e">
        /// Information about mouse up event.
        /// </param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // The hit model is refreshed before the base handler runs so handlers further down
            // already see the part under the mouse.
            UpdateInternalModelVisual3D(e.MouseDevice);
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Update hit model.
        /// </summary>
        /// <param name="e">
        /// Information about mouse down event.
        /// </param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            UpdateInternalModelVisual3D(e.MouseDevice);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Update hit model.
        /// </summary>
        /// <param name="e">
        /// Information about mouse move event.
        /// </param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            UpdateInternalModelVisual3D(e.MouseDevice);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// This type property will provide a extended version of the content.
        /// </summary>
        protected override BaseModelVisual3D InternalModelVisual3D =>
            _InternalModelVisual3D ?? (_InternalModelVisual3D = new CoordinateSystem());
        #endregion UIBase3DControl methods

        #region CoordinateAxis type definition

        /// <summary>
        /// Defines a single axis of a 3D coordinate system.
        /// </summary>
        private sealed class CoordinateAxis
            : IPartExt
        {
            #region State implementation

            /// <summary>
            /// State of this instance
            /// </summary>
            private PartsState _State;

            /// <summary>
            /// Gets or sets the state of this instance
            /// </summary>
            public PartsState State
            {
                // PartsState is compared by value; setting the current state again does nothing,
                // including repainting.
                get { return _State; }

                set
                {
                    if (_State != value)
                    {
                        _State = value;
                        // Only Default repaints the axis; other non-default states are stored
                        // without changing the brush, and the enum's default value is rejected
                        // after it has already been stored.
                        if (value == PartsState.Default)
                            SetBrush(Model, Layer7Default);
                        else if (value == default(PartsState))
                            throw new ArgumentException(nameof(value));
                    }
                }
            }
            #endregion State implementation

            #region IPartExt implementation

            /// <summary>
            /// Gets the enumeration item of interface <see cref="IPart"/>
            /// </summary>
            public PartsType Type { get; } = PartsType.Axis;

            public bool HitTest(Model3D hitModel)
            {
                // Hit testing compares by reference, so only the exact model instance built in the
                // constructor counts as a hit.
                return ReferenceEquals(Model, hitModel);
            }

            /// <summary>
            /// Construct new instance of a coordinate axis with specified dir vector.      
            /// </summary>
            public CoordinateAxis(Vector3D dir)
            {
                // Normalizing first keeps the stored Dir a unit vector, so the brush choice and
                // the axis length do not depend on the caller's vector length.
                dir.Normalize();
                Dir = dir;
                // Dir keeps the unrotated direction, while the geometry uses the direction rotated
                // by the shared base rotation.
                Matrix3D matrix = Matrix3D.Identity;
                if (!_BaseRotation.IsIdentity)
                    matrix.Rotate(_BaseRotation);
                dir *= matrix;
                // The cylinder starts one half size behind the origin and is two half sizes long,
                // so each axis runs from -25 to +25 through the center.
                Model = ConstructAxis(new Point3D(0, 0, 0) + (-dir * _HALF_SIZE), dir);
                // State starts at its default value, so assigning Default here passes the equality
                // check and applies the initial brush.
                State = PartsState.Default;
            }
            #endregion IPartExt implementation

            #region construct 3D content
            /// <summary>
            /// Construct axis.
            /// </summary>
            /// <param name="pt">
            /// Position of the axis.
            /// </param>
            /// <param name="vec">
            /// Direction of the axis.
            /// </param>
            /// <returns>
            /// The 3D model of the axis.
            /// </returns>
            private static GeometryModel3D ConstructAxis(Point3D pt, Vector3D vec)
            {
                // The radius is 1.0 against a length of 50, giving a thin rod.
                MeshGeometry3D geometry = ConstructCylinder(pt, vec, 1.00, _HALF_SIZE * 2);
                return new GeometryModel3D
                {
                    Geometry = geometry,
                    Material = new DiffuseMaterial(Brushes.Transparent),
                    BackMaterial = new DiffuseMaterial(Brushes.Transparent)
                };
            }
            #endregion construct 3D content
            #region visuelle properties
            private static Brush GetEnabledLayerBrush(Enum enumKey)
            {
                // Returns null when the layer has no UILayerAppearance registered, leaving the
                // axis without a brush.
                return ((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(enumKey)
                    is UILayerAppearance appearance ? appearance.LightEnabled.Brush : null;
            }

            private Brush Layer7Default
            {
                get
                {
                    // The first component above the 1e-6 tolerance picks the color, so only X, Y
                    // and Z unit vectors map cleanly to the three axis layers.
                    if (Math.Abs(Dir.X) > 0.000001)
                        return GetEnabledLayerBrush(LayerDefault.AxisX);
                    if (Math.Abs(Dir.Y) > 0.000001)
                        return GetEnabledLayerBrush(LayerDefault.AxisY);
                    return GetEnabledLayerBrush(LayerDefault.AxisZ);
                }
            }
            #endregion visuelle properties


            /// <summary>
            /// Gets direction vector.
            /// </summary>
            public Vector3D Dir { get; }

            /// <summary>
            /// Gets model of this instance.
            /// </summary>
            public Model3D Model { get; }

            /// <summary>
            /// Gets neighbors of this instance.
            /// </summary>
            public IEnumerable<IPart> Neighbors => Enumerable.Empty<IPart>();
        }
        #endregion CoordinateAxis type definition

        #region CoordinateSystem type definition

        /// <summary>
        /// Defines a 3D coordinate system.
        /// </summary>
        private sealed class CoordinateSystem
            : BaseModelVisual3D
        {
            #region construct and init 3D content

            /// <summary>
            /// This type will construct and initialize a new instance with all contents of the <see cref="UIRotationCenter"/> object class.
            /// </summary>
            public CoordinateSystem()
            {
                // Axes are created in X, Y, Z order and their models are added to the group in
                // that same order.
                IEnumerable<IPartExt> parts = new IPartExt[]
                {
                    new CoordinateAxis(new Vector3D(1, 0, 0)),
                    new CoordinateAxis(new Vector3D(0, 1, 0)),
                    new CoordinateAxis(new Vector3D(0, 0, 1))
                };
                Content = new Model3DGroup {
                    Children = new Model3DCollection(
                        parts.Select(part => part.Model))
                };
            }

            /// <summary>
            /// Update hit model.
            /// </summary>
            /// <param name="hitModel">
            /// Mesh to check if this instance is configured.
            /// </param>
            /// <returns>
            /// Always <b>false</b>.
            /// </returns>
            public override bool Update(Model3D hitModel)
            {
                // The axes are static, so a hit never changes this model and nothing needs
                // redrawing.
                return false;
            }
            #endregion construct and init 3D content

            #region overrided hit part methods

            /// <summary>
            /// Gets part refered with 'hitModel'. 
            /// </summary>
            public override IPart HitPart { get; protected set; }
            #endregion overrided hit part methods
        }

        #endregion CoordinateSystem type definition
    }
}
