/*
 * Lays child elements out along the outline of a WPF Geometry, treating each child as a circle
 * whose radius is half of the matching Polygon value, and can rotate each child to follow the
 * outline's normal. Measure and arrange both run the same Calculate pipeline. It sizes the
 * geometry box from the size limits, alignment and padding, then flattens the first figure into a
 * dense clockwise point list with per-point normals and rotates that list to the start angle. It
 * then bisects over the edge indent while FitToPolyline greedily places circles. Measure publishes
 * the results through read-only dependency properties guarded by lock flags, and arrange reuses
 * the measured edge indent to position the first VisibleItemsCount children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Places items on the first figure of Geometry and exposes the computed geometry box, outer
    /// box and edge indent as read-only properties.
    /// </summary>
    public class UIGeometryPanel : UIContourPanel
    {
        #region Fields

        /// <summary>
        /// Each lock flag is true except while the matching private setter runs; the coercion
        /// callbacks return the current value while locked, so outside SetValue or binding writes
        /// to the Actual* properties are ignored.
        /// </summary>
        private bool _ActualGeometryWidthLocked = true;
        private bool _ActualGeometryHeightLocked = true;
        private bool _ActualExternalGeometryWidthLocked = true;
        private bool _ActualExternalGeometryHeightLocked = true;
        private bool _ActualEdgeIndentLocked = true;

        #endregion

        #region DependencyProperty: ActualEdgeIndent
        /// <summary>
        /// Defaults to NaN, which the measure pass treats as no indent yet found, so Calculate
        /// falls back to EdgeIndent; coercion keeps it read-only outside SetActualEdgeIndent.
        /// </summary>
        public static readonly DependencyProperty ActualEdgeIndentProperty = DependencyProperty.Register(nameof(ActualEdgeIndent), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UIGeometryPanel)o).CoerceActualEdgeIndent(value)));
        /// <summary>
        ///     Gets actual edge indent.
        /// </summary>
        [System.ComponentModel.Description("Gets actual edge indent.")]
        [System.ComponentModel.Category("UI")]
        public double ActualEdgeIndent
        {
            get => (double)GetValue(ActualEdgeIndentProperty);
            // Writes through the CLR setter always throw; the value changes only through
            // SetActualEdgeIndent during measure.
            set => throw new Exception($"An attempt to modify read-only property {nameof(ActualEdgeIndent)}");
        }
        #endregion

        #region DependencyProperty: ActualExternalGeometryHeight
        /// <summary>
        /// Height of the geometry box grown by the edge indent on both sides, as computed by
        /// GetAvailableSpace; read-only through its coercion callback.
        /// </summary>
        public static readonly DependencyProperty ActualExternalGeometryHeightProperty = DependencyProperty.Register(nameof(ActualExternalGeometryHeight), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UIGeometryPanel)o).CoerceActualExternalGeometryHeight(value)));
        /// <summary>
        ///     Gets geometry actual height.
        /// </summary>
        [System.ComponentModel.Description("Gets geometry actual height.")]
        [System.ComponentModel.Category("UI")]
        public double ActualExternalGeometryHeight
        {
            get => (double)GetValue(ActualExternalGeometryHeightProperty);
            set => throw new Exception($"An attempt to modify read-only property {nameof(ActualExternalGeometryHeight)}");
        }
        #endregion

        #region DependencyProperty: ActualExternalGeometryWidth
        /// <summary>
        /// Width of the geometry box grown by the edge indent on both sides, as computed by
        /// GetAvailableSpace; read-only through its coercion callback.
        /// </summary>
        public static readonly DependencyProperty ActualExternalGeometryWidthProperty = DependencyProperty.Register(nameof(ActualExternalGeometryWidth), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UIGeometryPanel)o).CoerceActualExternalGeometryWidth(value)));
        /// <summary>
        ///     Gets geometry actual width.
        /// </summary>
        [System.ComponentModel.Description("Gets geometry actual width.")]
        [System.ComponentModel.Category("UI")]
        public double ActualExternalGeometryWidth
        {
            get => (double)GetValue(ActualExternalGeometryWidthProperty);
            set => throw new Exception($"An attempt to modify read-only property {nameof(ActualExternalGeometryWidth)}");
        }
        #endregion

        #region DependencyProperty: ActualGeometryHeight
        /// <summary>
        /// Height the geometry is scaled to during layout, after alignment and padding; read-only
        /// through its coercion callback.
        /// </summary>
        public static readonly DependencyProperty ActualGeometryHeightProperty = DependencyProperty.Register(nameof(ActualGeometryHeight), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UIGeometryPanel)o).CoerceActualGeometryHeight(value)));
        /// <summary>
        ///     Gets geometry actual height.
        /// </summary>
        [System.ComponentModel.Description("Gets geometry actual height.")]
        [System.ComponentModel.Category("UI")]
        public double ActualGeometryHeight
        {
            get => (double)GetValue(ActualGeometryHeightProperty);
            set => throw new Exception($"An attempt to modify read-only property {nameof(ActualGeometryHeight)}");
        }
        #endregion

        #region DependencyProperty: ActualGeometryWidth
        /// <summary>
        /// Width the geometry is scaled to during layout, after alignment and padding; read-only
        /// through its coercion callback.
        /// </summary>
        public static readonly DependencyProperty ActualGeometryWidthProperty = DependencyProperty.Register(nameof(ActualGeometryWidth), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UIGeometryPanel)o).CoerceActualGeometryWidth(value)));
        /// <summary>
        ///     Gets geometry actual width.
        /// </summary>
        [System.ComponentModel.Description("Gets geometry actual width.")]
        [System.ComponentModel.Category("UI")]
        public double ActualGeometryWidth
        {
            get => (double)GetValue(ActualGeometryWidthProperty);
            set => throw new Exception($"An attempt to modify read-only property {nameof(ActualGeometryWidth)}");
        }
        #endregion

        #region DependencyProperty: ArrangeFilter
        /// <summary>
        /// FitToPolyline invokes the filter with each candidate centre and radius; a false result
        /// skips that point, and a null filter accepts every point.
        /// </summary>
        public static readonly DependencyProperty ArrangeFilterProperty = DependencyProperty.Register(nameof(ArrangeFilter), typeof(UIGeometryPanelArrangeFilter), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        ///     Defines filter method for special arrangement logic.
        /// </summary>
        [System.ComponentModel.Description("Defines filter method for special arrangement logic.")]
        [System.ComponentModel.Category("UI")]
        public UIGeometryPanelArrangeFilter ArrangeFilter
        {
            get => (UIGeometryPanelArrangeFilter)GetValue(ArrangeFilterProperty);
            set => SetValue(ArrangeFilterProperty, value);
        }
        #endregion

        #region DependencyProperty: EdgeIndent
        /// <summary>
        /// A finite value fixes the edge indent; NaN or infinity lets Calculate search between
        /// MinEdgeIndent and MaxEdgeIndent. Coercion keeps a finite value inside the min and max
        /// bounds.
        /// </summary>
        public static readonly DependencyProperty EdgeIndentProperty = DependencyProperty.Register(nameof(EdgeIndent), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure, null, (o, value) => ((UIGeometryPanel)o).CoerceEdgeIndent(value)));
        /// <summary>
        ///     Defines indent between geometry edge and item.
        /// </summary>
        [System.ComponentModel.Description("Defines indent between geometry edge and item.")]
        [System.ComponentModel.Category("UI")]
        public double EdgeIndent
        {
            get => (double)GetValue(EdgeIndentProperty);
            set => SetValue(EdgeIndentProperty, value);
        }
        #endregion

        #region DependencyProperty: Geometry
        /// <summary>
        /// Changing the geometry invalidates measure and calls the virtual OnGeometryChanged hook
        /// with the old and new values.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(nameof(Geometry), typeof(Geometry), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => ((UIGeometryPanel)o).OnGeometryChanged(args.OldValue as Geometry, args.NewValue as Geometry)));
        /// <summary>
        ///     Defines arrangement geometry.
        /// </summary>
        [System.ComponentModel.Description("Defines arrangement geometry.")]
        [System.ComponentModel.Category("UI")]
        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            set => SetValue(GeometryProperty, value);
        }
        #endregion

        #region DependencyProperty: IsGaplessCompletePlacementRequired
        /// <summary>
        /// When true, a filter rejection discards every item placed so far, and a result with fewer
        /// items than radii becomes empty; with an automatic edge indent it also pins the maximum
        /// indent to the minimum.
        /// </summary>
        public static readonly DependencyProperty IsGaplessCompletePlacementRequiredProperty = DependencyProperty.Register(nameof(IsGaplessCompletePlacementRequired), typeof(bool), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        ///     Defines, is it required to place only all items and only together, or it is enough to fit as much as possible items in one or more blocks.
        /// </summary>
        [System.ComponentModel.Description("Defines, is it required to place only all items and only together, or it is enough to fit as much as possible items in one or more blocks.")]
        [System.ComponentModel.Category("UI")]
        public bool IsGaplessCompletePlacementRequired
        {
            get => (bool)GetValue(IsGaplessCompletePlacementRequiredProperty);
            set => SetValue(IsGaplessCompletePlacementRequiredProperty, value);
        }
        #endregion

        #region DependencyProperty: ItemsIndent
        /// <summary>
        /// Added to the neighbour's radius in the overlap test, so it acts as the minimum clear
        /// space between two placed items.
        /// </summary>
        public static readonly DependencyProperty ItemsIndentProperty = DependencyProperty.Register(nameof(ItemsIndent), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        ///     Defines indent between items.
        /// </summary>
        [System.ComponentModel.Description("Defines indent between items.")]
        [System.ComponentModel.Category("UI")]
        public double ItemsIndent
        {
            get => (double)GetValue(ItemsIndentProperty);
            set => SetValue(ItemsIndentProperty, value);
        }
        #endregion

        #region DependencyProperty: MaxEdgeIndent
        /// <summary>
        /// Upper bound of the edge indent search; coercion keeps it no lower than EdgeIndent or
        /// MinEdgeIndent.
        /// </summary>
        public static readonly DependencyProperty MaxEdgeIndentProperty = DependencyProperty.Register(nameof(MaxEdgeIndent), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure, null, (o, value) => ((UIGeometryPanel)o).CoerceMaxEdgeIndent(value)));
        /// <summary>
        ///     Defines maximum edge indent.
        /// </summary>
        [System.ComponentModel.Description("Defines maximum edge indent.")]
        [System.ComponentModel.Category("UI")]
        public double MaxEdgeIndent
        {
            get => (double)GetValue(MaxEdgeIndentProperty);
            set => SetValue(MaxEdgeIndentProperty, value);
        }
        #endregion

        #region DependencyProperty: MinEdgeIndent
        /// <summary>
        /// Lower bound of the edge indent search; coercion keeps it no higher than EdgeIndent or
        /// MaxEdgeIndent.
        /// </summary>
        public static readonly DependencyProperty MinEdgeIndentProperty = DependencyProperty.Register(nameof(MinEdgeIndent), typeof(double), typeof(UIGeometryPanel), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure, null, (o, value) => ((UIGeometryPanel)o).CoerceMinEdgeIndent(value)));
        /// <summary>
        ///     Defines minimum edge indent.
        /// </summary>
        [System.ComponentModel.Description("Defines minimum edge indent.")]
        [System.ComponentModel.Category("UI")]
        public double MinEdgeIndent
        {
            get => (double)GetValue(MinEdgeIndentProperty);
            set => SetValue(MinEdgeIndentProperty, value);
        }
        #endregion

        #region Constructors & Destructor
        static UIGeometryPanel()
        {
            // Points the default style key at this type so a theme style keyed by UIGeometryPanel
            // applies.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIGeometryPanel), new FrameworkPropertyMetadata(typeof(UIGeometryPanel)));
        }
        #endregion

        #region Protected/Internal Methods

        /// <summary>
        /// Measures children first because their DesiredSize is read later in arrange, then runs
        /// the full layout calculation and publishes its results.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (FrameworkElement item in InternalChildren)
            {
                // Each child is measured against InfinitySize, so its desired size comes from its
                // own content and not from its slot on the outline.
                item.Measure(InfinitySize);
            }

            // NaN makes Calculate start from EdgeIndent instead of a previously found indent, so
            // every measure pass searches afresh.
            double actualEdgeIndent = double.NaN;
            // Calculate rewrites availableSize to the size the panel needs, which is what this
            // method returns.
            var visibleItems = Calculate(ref availableSize, out Rect geometryRect, out Rect externalGeometryRect, ref actualEdgeIndent);
            SetActualGeometryWidth(geometryRect.Width);
            SetActualGeometryHeight(geometryRect.Height);
            SetActualExternalGeometryWidth(externalGeometryRect.Width);
            SetActualExternalGeometryHeight(externalGeometryRect.Height);
            // Only measure stores the found indent; arrange reads it back so both passes place
            // items with the same indent.
            SetActualEdgeIndent(actualEdgeIndent);
            SetVisibleItemsCount(visibleItems?.Count ?? 0);

            // Returns the size computed by Calculate, not the size that was offered.
            return availableSize;
        }

        /// <summary>
        /// Reruns the layout calculation for the final size, then centres each visible child on its
        /// computed point and rotates it along the outline normal.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var children = InternalChildren.Cast<FrameworkElement>().ToList();
            // Starts from the indent found during measure; because it is not NaN, Calculate
            // searches from that value instead of from EdgeIndent.
            double actualEdgeIndent = ActualEdgeIndent;
            var visibleItems = Calculate(ref finalSize, out Rect geometryRect, out Rect externalGeometryRect, ref actualEdgeIndent);
            SetActualGeometryWidth(geometryRect.Width);
            SetActualGeometryHeight(geometryRect.Height);
            SetActualExternalGeometryWidth(externalGeometryRect.Width);
            SetActualExternalGeometryHeight(externalGeometryRect.Height);
            SetVisibleItemsCount(visibleItems?.Count ?? 0);

            // Children are matched to positions by order, so only the first VisibleItemsCount
            // children can be placed.
            var notHidenItems = children.Take(VisibleItemsCount).ToList();

            // Positions are applied only when the number of children taken equals the number of
            // computed points; otherwise every child falls through to the collapsed arrangement
            // below.
            if (notHidenItems.Count > 0
                && notHidenItems.Count == (visibleItems?.Count ?? 0))
            {
                for (var i = 0; i < notHidenItems.Count; i++)
                {
                    // The computed points are relative to the padded area, so the padding offset
                    // is added back here.
                    var x = visibleItems[i].X + Padding.Left;
                    var y = visibleItems[i].Y + Padding.Top;

                    // Arranges the child at its desired size with its centre on the computed
                    // point.
                    notHidenItems[i].Arrange(new Rect(x - (notHidenItems[i].DesiredSize.Width / 2), y - (notHidenItems[i].DesiredSize.Height / 2), notHidenItems[i].DesiredSize.Width, notHidenItems[i].DesiredSize.Height));

                    // Z and W hold the outline normal at this point; its angle in degrees drives
                    // the rotation.
                    var angle = MathHelpers.VectorToAngle(new Vector2(visibleItems[i].Z, visibleItems[i].W), 360);

                    // NaN stays when RotationContentAlignment matches none of the four cases,
                    // which leaves the child unrotated.
                    double alignmentIndent = double.NaN;
                    switch (RotationContentAlignment)
                    {
                        // The quarter-turn offsets flip sign between Inside and other edge
                        // alignments, so content turns toward or away from the outline as
                        // requested.
                        case EUIRotationAlignment.Top: alignmentIndent = EdgeContentAlignment == EUIEdgeAlignment.Inside ? 90 : -90; break;
                        case EUIRotationAlignment.Bottom: alignmentIndent = EdgeContentAlignment == EUIEdgeAlignment.Inside ? -90 : 90; break;
                        case EUIRotationAlignment.Left: alignmentIndent = EdgeContentAlignment == EUIEdgeAlignment.Inside ? 180 : 0; break;
                        case EUIRotationAlignment.Right: alignmentIndent = EdgeContentAlignment == EUIEdgeAlignment.Inside ? 0 : 180; break;
                    }

                    // Rotation is about the child's centre, which matches the centred arrangement
                    // above.
                    var renderTransformOrigin = new Point(0.5, 0.5);
                    // Assigns only on change, so an unchanged layout does not invalidate the
                    // child's rendering again.
                    if (notHidenItems[i].RenderTransformOrigin != renderTransformOrigin)
                    {
                        notHidenItems[i].RenderTransformOrigin = renderTransformOrigin;
                    }

                    // Example: a normal at 30 degrees with Top alignment and Inside edge alignment
                    // gives a rotation of -30 + 90 = 60 degrees.
                    var newTransform = !double.IsNaN(alignmentIndent)
                        ? new RotateTransform(-angle + alignmentIndent)
                        : Transform.Identity;
                    // Compares matrices instead of transform instances, so a fresh but equal
                    // transform does not replace the current one.
                    if (notHidenItems[i].RenderTransform == null || notHidenItems[i].RenderTransform.Value != newTransform.Value)
                    {
                        notHidenItems[i].RenderTransform = newTransform;
                    }
                }
            }

            // Children without a computed position are arranged to a zero-size rectangle at the
            // centre of the final size, which leaves them with no visible area.
            children.Except(notHidenItems).ToList().ForEach(item => item.Arrange(new Rect(finalSize.Width / 2, finalSize.Height / 2, 0, 0)));

            return finalSize;
        }

        /// <summary>
        /// Called from the Geometry property-changed callback with the old and new values; this
        /// implementation does nothing.
        /// </summary>
        protected virtual void OnGeometryChanged(Geometry oldValue, Geometry newValue)
        {
        }

        /// <summary>
        /// Clamps a finite EdgeIndent into MinEdgeIndent and MaxEdgeIndent, skipping any bound that
        /// is NaN; NaN itself passes through unchanged and means the indent is searched. Example:
        /// with Min 2 and Max 10, setting 15 yields 10 and setting 1 yields 2.
        /// </summary>
        protected virtual object CoerceEdgeIndent(object value)
        {
            if (value is double doubleValue
                && !double.IsNaN(doubleValue))
            {
                // The maximum is checked first, so if the bounds cross the maximum wins for values
                // above it.
                return !double.IsNaN(MaxEdgeIndent) && doubleValue > MaxEdgeIndent
                    ? MaxEdgeIndent
                    : !double.IsNaN(MinEdgeIndent) && MinEdgeIndent > doubleValue
                        ? MinEdgeIndent
                        : value;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Keeps a finite maximum from dropping below EdgeIndent or MinEdgeIndent. Example: with
        /// EdgeIndent 6, setting MaxEdgeIndent to 4 yields 6. NaN passes through unchanged.
        /// </summary>
        protected virtual object CoerceMaxEdgeIndent(object value)
        {
            return value is double doubleValue && !double.IsNaN(doubleValue)
                ? (!double.IsNaN(EdgeIndent) && EdgeIndent > doubleValue
                            ? EdgeIndent
                            : (!double.IsNaN(MinEdgeIndent) && MinEdgeIndent > doubleValue
                                ? MinEdgeIndent
                                : value))
                : value;
        }

        /// <summary>
        /// Keeps a finite minimum from rising above EdgeIndent or MaxEdgeIndent. Example: with
        /// EdgeIndent 3, setting MinEdgeIndent to 5 yields 3. NaN passes through unchanged.
        /// </summary>
        protected virtual object CoerceMinEdgeIndent(object value)
        {
            return value is double doubleValue && !double.IsNaN(doubleValue)
                ? (!double.IsNaN(EdgeIndent) && doubleValue > EdgeIndent
                            ? EdgeIndent
                            : (!double.IsNaN(MaxEdgeIndent) && doubleValue > MaxEdgeIndent
                                ? MaxEdgeIndent
                                : value))
                : value;
        }

        #endregion

        #region Internal methods
        /// <summary>
        /// Runs the same placement as layout but with a caller-supplied geometry, padding and
        /// filter, sized from the current RenderSize. Only the item points are returned; the
        /// rectangles and indent are discarded, and no property on the panel changes.
        /// </summary>
        internal IList<Vector4> GetVisibleItems(Geometry geometry, Thickness padding, UIGeometryPanelArrangeFilter filter)
        {
            Size availableSize = RenderSize;
            var result = Calculate(geometry,
                                           Width,
                                           MinWidth,
                                           MaxWidth,
                                           Height,
                                           MinHeight,
                                           MaxHeight,
                                           HorizontalAlignment,
                                           VerticalAlignment,
                                           HorizontalContentAlignment,
                                           VerticalContentAlignment,
                                           padding,
                                           StartAngle,
                                           StartAngleContentAlignment,
                                           Orientation,
                                           CloseContourContentAlignment,
                                           EdgeContentAlignment,
                                           Polygon.Select(d => d / 2).ToList(),
                                           filter,
                                           ItemsIndent,
                                           IsGaplessCompletePlacementRequired,
                                           EdgeIndent,
                                           MinEdgeIndent,
                                           MaxEdgeIndent,
                                           ref availableSize,
                                           out Rect geometryRect,
                                           out Rect externalGeometryRect,
                                           out double actualEdgeIndent);
            return result;
        }

        /// <summary>
        /// Turns each figure of the geometry into a pair: First holds points spaced no more than
        /// density apart, each with a normal in Z and W; Second holds the raw flattened points used
        /// as the outline for clearance tests. Both are made clockwise and fitted to size.
        /// </summary>
        internal static IEnumerable<IPair<IList<Vector4>, IList<Vector2>>> GeometryToPointsClockwise(Geometry data, Size size, float density = 0.5f, float tol = 0.0001f)
        {
            // Translates the bounds to the origin so the scale below maps them exactly onto
            // 0..size.
            data = Geometry.Combine(Geometry.Empty, data, GeometryCombineMode.Union, new TranslateTransform(-data.Bounds.Left, -data.Bounds.Top));
            // Scales each axis separately, so a 100 by 50 geometry fitted to 200 by 200 stretches
            // by 2 horizontally and 4 vertically.
            data.Transform = new ScaleTransform(size.Width / data.Bounds.Width, size.Height / data.Bounds.Height);
            // Flattening turns curves into polyline and line segments within the relative
            // tolerance, so only those two segment kinds need handling below.
            var result = data.GetFlattenedPathGeometry(tol, ToleranceType.Relative)
                             .Figures.Select(figure =>
                             {
                                 var points = figure.Segments.Select(segment => segment is PolyLineSegment polyLineSegment ? polyLineSegment.Points :
                                                                                 segment is LineSegment lineSegment ? new Point[] { lineSegment.Point }
                                                                                                                    : Enumerable.Empty<Point>())
                                                             .SelectMany(spt => spt, (spt, subpt) => subpt)
                                                             .Select(pt => new Vector2((float)pt.X, (float)pt.Y))
                                                             .ToList();
                                 // Repeats the first point at the end of a closed figure unless
                                 // the figure already ends there, so the walk comes back to the
                                 // start.
                                 if (figure.IsClosed && points.Count > 1 && Vector2.Distance(points[0], points[points.Count - 1]) > tol)
                                 {
                                     points.Add(points[0]);
                                 }
                                 var polyline = new List<Vector2>();
                                 Vector2? lastPoint = null;
                                 foreach (var pt in points)
                                 {
                                     if (lastPoint.HasValue)
                                     {
                                         var len = Vector2.Distance(pt, lastPoint.Value);
                                         // Points closer than tol to the previous kept point are
                                         // dropped, so duplicate vertices add no zero-length
                                         // steps.
                                         if (len < tol)
                                         {
                                             continue;
                                         }
                                         // Splits a segment into ceil(len / density) equal steps.
                                         // Example: len 5 with density 2 gives 3 steps, adding
                                         // points at 1/3 and 2/3 before the end point itself.
                                         var cnt = 1f / (float)Math.Ceiling(len / density);
                                         for (var delta = cnt; delta < 1f; delta += cnt)
                                         {
                                             polyline.Add(Vector2.Lerp(lastPoint.Value, pt, delta));
                                         }
                                     }
                                     polyline.Add(pt);
                                     lastPoint = pt;
                                 }
                                 // When ToClockwise produces a reordered list, the dense points
                                 // take that order and the raw points are reversed so both lists
                                 // run the same way.
                                 if (MathHelpers.ToClockwise(polyline, out var clockwise, 10))
                                 {
                                     polyline = clockwise.ToList();
                                     points.Reverse();
                                 }
                                 var vecs = new List<Vector4>();
                                 // With one or two points there are no neighbours on both sides,
                                 // so all points share one normal: the segment's perpendicular for
                                 // two points, or the +X direction for one.
                                 if (polyline.Count < 3)
                                 {
                                     var vec = polyline.Count == 2 ? MathHelpers.GetClockwiseSegmentConvexPerpendicular(polyline[0], polyline[1]) : new Vector2(1f, 0f);
                                     polyline.ForEach(pt => vecs.Add(new Vector4(pt, vec.X, vec.Y)));
                                 }
                                 else if (figure.IsClosed && polyline.Count > 3)
                                 {
                                     var vec = MathHelpers.GetClockwiseSegmentConvexPerpendicular(polyline[polyline.Count - 2], polyline[1], polyline[0]);
                                     vecs.Add(new Vector4(polyline[0], vec.X, vec.Y));
                                     for (var i = 1; i < polyline.Count - 1; i++)
                                     {
                                         // Each interior normal comes from the point's two
                                         // neighbours.
                                         vec = MathHelpers.GetClockwiseSegmentConvexPerpendicular(polyline[i - 1], polyline[i + 1], polyline[i]);
                                         vecs.Add(new Vector4(polyline[i], vec.X, vec.Y));
                                     }
                                     vec = MathHelpers.GetClockwiseSegmentConvexPerpendicular(polyline[polyline.Count - 2], polyline[1], polyline[polyline.Count - 1]);
                                     vecs.Add(new Vector4(polyline[polyline.Count - 1], vec.X, vec.Y));
                                 }
                                 else
                                 {
                                     // Open figures, and closed figures with exactly three points,
                                     // compute interior normals only; each end point copies the
                                     // normal of its nearest interior neighbour.
                                     for (var i = 1; i < polyline.Count - 1; i++)
                                     {
                                         var vec = MathHelpers.GetClockwiseSegmentConvexPerpendicular(polyline[i - 1], polyline[i + 1], polyline[i]);
                                         if (i == 1)
                                         {
                                             vecs.Add(new Vector4(polyline[i - 1], vec.X, vec.Y));
                                         }
                                         vecs.Add(new Vector4(polyline[i], vec.X, vec.Y));
                                         if (i == polyline.Count - 2)
                                         {
                                             vecs.Add(new Vector4(polyline[i + 1], vec.X, vec.Y));
                                         }
                                     }
                                 }

                                 // The outline list drops every point whose index is a multiple of
                                 // 10, starting with index 0.
                                 return new Pair<IList<Vector4>, IList<Vector2>>(vecs, points.Where((s, i) => i % 10 != 0).ToList());
                             })
                             .ToList();

            return result;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Unlocks the property just long enough for its coercion callback to accept the new value;
        /// the same pattern repeats in each setter below.
        /// </summary>
        private void SetActualGeometryWidth(double value)
        {
            _ActualGeometryWidthLocked = false;
            SetValue(ActualGeometryWidthProperty, value);
            _ActualGeometryWidthLocked = true;
        }

        private void SetActualGeometryHeight(double value)
        {
            _ActualGeometryHeightLocked = false;
            SetValue(ActualGeometryHeightProperty, value);
            _ActualGeometryHeightLocked = true;
        }

        private void SetActualExternalGeometryWidth(double value)
        {
            _ActualExternalGeometryWidthLocked = false;
            SetValue(ActualExternalGeometryWidthProperty, value);
            _ActualExternalGeometryWidthLocked = true;
        }

        private void SetActualExternalGeometryHeight(double value)
        {
            _ActualExternalGeometryHeightLocked = false;
            SetValue(ActualExternalGeometryHeightProperty, value);
            _ActualExternalGeometryHeightLocked = true;
        }

        private void SetActualEdgeIndent(double value)
        {
            _ActualEdgeIndentLocked = false;
            SetValue(ActualEdgeIndentProperty, value);
            _ActualEdgeIndentLocked = true;
        }

        /// <summary>
        /// While unlocked, a double passes through and anything else becomes NaN; while locked, the
        /// current value is returned, so the write has no effect.
        /// </summary>
        private object CoerceActualGeometryWidth(object value)
        {
            return !_ActualGeometryWidthLocked
                ? (value is double ? value : double.NaN)
                : ActualGeometryWidth;
        }

        private object CoerceActualGeometryHeight(object value)
        {
            return !_ActualGeometryHeightLocked
                ? (value is double ? value : double.NaN)
                : ActualGeometryHeight;
        }

        private object CoerceActualExternalGeometryWidth(object value)
        {
            return !_ActualExternalGeometryWidthLocked
                ? (value is double ? value : double.NaN)
                : ActualExternalGeometryWidth;
        }

        private object CoerceActualExternalGeometryHeight(object value)
        {
            return !_ActualExternalGeometryHeightLocked
                ? (value is double ? value : double.NaN)
                : ActualExternalGeometryHeight;
        }

        private object CoerceActualEdgeIndent(object value)
        {
            return !_ActualEdgeIndentLocked
                ? (value is double ? value : double.NaN)
                : ActualEdgeIndent;
        }

        /// <summary>
        /// Feeds the panel's current properties into the static calculation. A NaN actualEdgeIndent
        /// selects EdgeIndent as the starting indent, and on return it holds the indent that was
        /// found.
        /// </summary>
        private IList<Vector4> Calculate(ref Size availableSize, out Rect geometryRect, out Rect externalGeometryRect, ref double actualEdgeIndent)
        {
            var result = Calculate(Geometry,
                                   Width,
                                   MinWidth,
                                   MaxWidth,
                                   Height,
                                   MinHeight,
                                   MaxHeight,
                                   HorizontalAlignment,
                                   VerticalAlignment,
                                   HorizontalContentAlignment,
                                   VerticalContentAlignment,
                                   Padding,
                                   StartAngle,
                                   StartAngleContentAlignment,
                                   Orientation,
                                   CloseContourContentAlignment,
                                   EdgeContentAlignment,
                                   Polygon.Select(d => d / 2).ToList(),
                                   ArrangeFilter,
                                   ItemsIndent,
                                   IsGaplessCompletePlacementRequired,
                                   double.IsNaN(actualEdgeIndent) ? EdgeIndent : actualEdgeIndent,
                                   MinEdgeIndent,
                                   MaxEdgeIndent,
                                   ref availableSize,
                                   out geometryRect,
                                   out externalGeometryRect,
                                   out actualEdgeIndent);
            return result;
        }

        /// <summary>
        /// Computes item centres with normals in Z and W, the panel size, the geometry and outer
        /// rectangles, and the chosen edge indent. It returns null when there is nothing to place,
        /// and may return an empty list when nothing fits.
        /// </summary>
        private static IList<Vector4> Calculate(Geometry geometry, double width, double minWidth, double maxWidth, double height, double minHeight, double maxHeight, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalContentAlignment, VerticalAlignment verticalContentAlignment, Thickness padding, double startAngle, EUIStartAngleAlignment startAngleContentAlignment, EUIPanelOrientation orientation, EUICloseContourAlignment closeContourContentAlignment, EUIEdgeAlignment edgeContentAlignment, IList<double> radiuses, UIGeometryPanelArrangeFilter filter, double itemsIndent, bool isGapless, double edgeIndent, double minEdgeIndent, double maxEdgeIndent, ref Size availableSize, out Rect geometryRect, out Rect externalGeometryRect, out double actualEdgeIndent)
        {
            // Centred items sit on the outline itself, so the indent range collapses to zero.
            if (edgeContentAlignment == EUIEdgeAlignment.Center)
            {
                minEdgeIndent = 0d;
                maxEdgeIndent = 0d;
            }
            else
            {
                // With no fixed indent, a missing minimum becomes 0 and a missing maximum copies
                // the minimum. Gapless mode also pins the maximum to the minimum, so no search
                // takes place.
                if (double.IsNaN(edgeIndent)
                    || double.IsInfinity(edgeIndent))
                {
                    if (double.IsNaN(minEdgeIndent)
                        || double.IsInfinity(minEdgeIndent))
                    {
                        minEdgeIndent = 0;
                    }

                    if (double.IsNaN(maxEdgeIndent)
                        || double.IsInfinity(maxEdgeIndent))
                    {
                        maxEdgeIndent = minEdgeIndent;
                    }

                    if (isGapless)
                    {
                        maxEdgeIndent = minEdgeIndent;
                    }
                }
                else
                {
                    // A fixed indent collapses the range, so the search below returns that value
                    // directly.
                    minEdgeIndent = edgeIndent;
                    maxEdgeIndent = edgeIndent;
                }
            }

            // No geometry, empty bounds or no radii gives a zero size and a null result; the
            // indent reported is the resolved minimum.
            if (geometry == null
                || geometry.Bounds == Rect.Empty
                || radiuses.Count == 0)
            {
                availableSize = new Size(0, 0);
                geometryRect = new Rect(availableSize);
                externalGeometryRect = geometryRect;
                actualEdgeIndent = minEdgeIndent;
                return null;
            }

            // An explicit non-negative Width wins. Otherwise a non-Stretch alignment or a NaN
            // offer means size to content (infinity). Example: Width NaN, Stretch and 300 offered
            // gives 300, and a MaxWidth of 200 then caps it to 200.
            double horizontalSpace = !double.IsNaN(width) && width >= 0 ? width : horizontalAlignment != HorizontalAlignment.Stretch || double.IsNaN(availableSize.Width) ? double.PositiveInfinity : availableSize.Width;
            // MinWidth raises only a finite space; a size-to-content width is left infinite.
            if (!double.IsNaN(minWidth) && !double.IsInfinity(minWidth) && !double.IsInfinity(horizontalSpace) && minWidth >= 0 && minWidth > horizontalSpace)
            {
                horizontalSpace = minWidth;
            }
            // MaxWidth caps an infinite space as well as a larger finite one, so size-to-content
            // is bounded by it.
            if (!double.IsNaN(maxWidth) && !double.IsInfinity(maxWidth) && (double.IsInfinity(horizontalSpace) || maxWidth >= 0 && horizontalSpace > maxWidth))
            {
                horizontalSpace = maxWidth;
            }

            // Same rules as the horizontal space, applied to Height, MinHeight and MaxHeight.
            double verticalSpace = !double.IsNaN(height) && height >= 0 ? height : verticalAlignment != VerticalAlignment.Stretch || double.IsNaN(availableSize.Height) ? double.PositiveInfinity : availableSize.Height;
            if (!double.IsNaN(minHeight) && !double.IsInfinity(minHeight) && !double.IsInfinity(verticalSpace) && minHeight >= 0 && minHeight > verticalSpace)
            {
                verticalSpace = minHeight;
            }
            if (!double.IsNaN(maxHeight) && !double.IsInfinity(maxHeight) && (double.IsInfinity(verticalSpace) || maxHeight >= 0 && verticalSpace > maxHeight))
            {
                verticalSpace = maxHeight;
            }

            // Thickness is a value type, so replacing NaN sides with 0 affects only this local
            // copy.
            if (double.IsNaN(padding.Left))
            {
                padding.Left = 0;
            }

            if (double.IsNaN(padding.Right))
            {
                padding.Right = 0;
            }

            if (double.IsNaN(padding.Top))
            {
                padding.Top = 0;
            }

            if (double.IsNaN(padding.Bottom))
            {
                padding.Bottom = 0;
            }

            // Room reserved around the geometry for items that stick out past the outline: none
            // for Inside or Stretch, the largest radius for Center, twice it otherwise. Example:
            // radii 5 and 8 give 8 for Center and 16 for Outside.
            var indent = edgeContentAlignment == EUIEdgeAlignment.Inside || edgeContentAlignment == EUIEdgeAlignment.Stretch ? 0 : (radiuses.Count > 0 ? radiuses.Max() : 0) * (edgeContentAlignment == EUIEdgeAlignment.Center ? 1 : 2);

            var externalSize = geometry.Bounds.Size;
            double x, y, ex, ey;
            double width2 = externalSize.Width;
            double height2 = externalSize.Height;

            // The HorizontalAlignment and VerticalAlignment values are passed as integers;
            // GetAvailableSpace reads 0 as start, 1 as centre, 2 as end and anything else as
            // stretch.
            availableSize.Width = GetAvailableSpace(horizontalSpace, padding.Left, padding.Right, indent, (int)horizontalContentAlignment, ref width2, out x, out double ewidth, out ex);
            availableSize.Height = GetAvailableSpace(verticalSpace, padding.Top, padding.Bottom, indent, (int)verticalContentAlignment, ref height2, out y, out double eheight, out ey);

            geometryRect = new Rect(x, y, width2, height2);
            externalGeometryRect = new Rect(ex, ey, ewidth, eheight);

            // Only the first figure is used. FirstOrDefault stops the lazy Select after one
            // element, so later figures are never reshaped, although all of them are flattened.
            var firstPolyline = GeometryToPointsClockwise(geometry, geometryRect.Size, 2)
                           .Select(ps =>
                           {
                               var polyline = ps.First;
                               var shape = ps.Second;

                               // An open line is followed by its own points in reverse, so the
                               // walk goes out and comes back along both sides before wrapping.
                               if (!IsClosePolyline(polyline))
                               {
                                   polyline = polyline.Concat(polyline.Reverse().ToList()).ToList();
                               }

                               var pointsX = polyline.Select(pt => pt.X).ToList();
                               var pointsY = polyline.Select(pt => pt.Y).ToList();
                               var minX = pointsX.Min();
                               var maxX = pointsX.Max();
                               var minY = pointsY.Min();
                               var maxY = pointsY.Max();
                               // The centre is the midpoint of the points' bounding box, not their
                               // average.
                               var center = new Vector2((minX + maxX) / 2, (minY + maxY) / 2);
                               var relativeAnglesInfo = polyline.Select((pt, i) =>
                                                                    {
                                                                        // Angle of each point around the centre, measured
                                                                        // from startAngle and normalised to 0..360;
                                                                        // Clockwise orientation mirrors it so that
                                                                        // increasing angle follows the clockwise direction.
                                                                        var angle = MathHelpers.NormalizeAngle(MathHelpers.AngleToRelativeAngle(MathHelpers.VectorToAngle(new Vector2(pt.X, pt.Y) - center, 360), (float)startAngle, 360), 360);
                                                                        if (orientation == EUIPanelOrientation.Clockwise)
                                                                        {
                                                                            angle = 360 - angle;
                                                                        }
                                                                        return new Pair<int, double>(i, angle);
                                                                    }).OrderBy(pair => pair.Second).ToList();
                               // Among points tied with the smallest angle (within 0.0001), the
                               // one farthest from the centre is chosen, so on concave outlines
                               // the start lies on the outer edge.
                               var sameAngleDistancesSortedDescedning = relativeAnglesInfo.Where(pair => Math.Abs(pair.Second - relativeAnglesInfo[0].Second) <= 0.0001f).OrderByDescending(pair => Vector2.DistanceSquared(center, new Vector2(polyline[pair.First].X, polyline[pair.First].Y)));
                               var firstIndex = sameAngleDistancesSortedDescedning.FirstOrDefault();
                               var startPointIndex = firstIndex != null ? firstIndex.First : -1;
                               if (startPointIndex >= 0)
                               {
                                   // Rotates the list so that walking begins at the chosen start
                                   // point.
                                   polyline = polyline.Skip(startPointIndex).Take(polyline.Count - startPointIndex).Concat(polyline.Take(startPointIndex)).ToList();
                               }

                               return new Pair<IList<Vector4>, IList<Vector2>>(orientation == EUIPanelOrientation.Clockwise
                                                                                   ? polyline
                                                                                   : polyline.Reverse().ToList(),
                                                                               shape);
                           })
                           .FirstOrDefault();

            var rs = radiuses.Select(r => (float)r).ToList();

            // No figure produced points, so nothing is placed and the indent is reported as 0.
            if (firstPolyline == null)
            {
                actualEdgeIndent = 0;
                return null;
            }

            // Bisects the edge indent between min and max (tolerance 2, at most 8 halvings),
            // fitting items at each trial. A fit is exact when its count equals the radius count;
            // otherwise the fit whose count is closer to the radius count is preferred.
            actualEdgeIndent = FunctionParameterOptimization((float)minEdgeIndent,
                                                           (float)maxEdgeIndent,
                                                           2f,
                                                           ei => FitToPolyline(firstPolyline.First,
                                                                               firstPolyline.Second,
                                                                               rs,
                                                                               startAngleContentAlignment == EUIStartAngleAlignment.Center,
                                                                               edgeContentAlignment != EUIEdgeAlignment.Center ? edgeContentAlignment == EUIEdgeAlignment.Outside : null,
                                                                               filter,
                                                                               isGapless,
                                                                               false,
                                                                               (float)itemsIndent,
                                                                               ei),
                                                           r => r.Count == radiuses.Count ? 0 : (r.Count > radiuses.Count ? 1 : -1),
                                                           (left, right) =>
                                                           {
                                                               var xDist = Math.Abs(radiuses.Count - left.Count);
                                                               var yDist = Math.Abs(radiuses.Count - right.Count);
                                                               return xDist != yDist ? (xDist > yDist ? 1 : -1) : 0;
                                                           },
                                                           out IList<Vector4> result,
                                                           8);

            // Spread mode refits the closed contour with the found indent, widening the spacing so
            // that the items use up the spare length; it runs only when at least two items were
            // placed.
            if (closeContourContentAlignment == EUICloseContourAlignment.Spread
                && result.Count > 1)
            {
                result = FitToPolyline(firstPolyline.First,
                                              firstPolyline.Second,
                                              rs,
                                              startAngleContentAlignment == EUIStartAngleAlignment.Center,
                                              edgeContentAlignment != EUIEdgeAlignment.Center ? edgeContentAlignment == EUIEdgeAlignment.Outside : null,
                                              filter,
                                              isGapless,
                                              true,
                                              (float)itemsIndent,
                                              (float)actualEdgeIndent,
                                              result.Count);
            }

            return result;
        }

        /// <summary>
        /// Generic bisection. It returns l at once if l gives an exact fit, and when l and r give
        /// the same category it returns the better end by compare. Otherwise it halves toward the
        /// point where the category changes, then tries the midpoint and falls back to an exact
        /// end.
        /// </summary>
        private static TParameter FunctionParameterOptimization<TParameter, TResult>(TParameter min, TParameter max, TParameter tolerance, Func<TParameter, TResult> function, Func<TResult, int> evaluate, Func<TResult, TResult, int> compare, out TResult result, int maxIter = int.MaxValue) where TParameter : struct, IConvertible, IComparable where TResult : class
        {
            // Parameters are moved into decimal for the arithmetic and cast back through dynamic,
            // which needs the runtime binder and a TParameter that accepts a decimal conversion.
            var tol = tolerance.ToDecimal(CultureInfo.InvariantCulture);
            var l = min.ToDecimal(CultureInfo.InvariantCulture);
            var r = max.ToDecimal(CultureInfo.InvariantCulture);
            TResult rr1 = default;
            TResult rr2 = default;
            // A range narrower than the tolerance skips straight to evaluating its midpoint.
            if (Math.Abs(l - r) >= tol)
            {
                rr1 = function((TParameter)(dynamic)l);
                result = rr1;
                var rrr1 = evaluate(rr1);
                if (rrr1 == 0)
                {
                    return (TParameter)(dynamic)l;
                }
                rr2 = function((TParameter)(dynamic)r);
                var rrr2 = evaluate(rr2);
                // Both ends fall in the same category, so there is no sign change to bisect; ties
                // keep the lower end.
                if (rrr1 == rrr2)
                {
                    if (compare(rr1, rr2) > 0)
                    {
                        result = rr2;
                        l = r;
                    }
                    return (TParameter)(dynamic)l;
                }
                var i = 0;
                // Example: min 0, max 10, tolerance 2 halves the range to 5, 2.5 and then 1.25,
                // stopping after three steps.
                while (Math.Abs(l - r) >= tol && i++ < maxIter)
                {
                    var m = (l + r) / 2;
                    var rr = function((TParameter)(dynamic)m);
                    rrr1 = evaluate(rr1);
                    var rrr = evaluate(rr);
                    // The half that keeps the change in category from l is kept: a differing
                    // midpoint becomes the new right end, and a matching one becomes the new left
                    // end.
                    if (rrr1 != rrr)
                    {
                        r = m;
                        rr2 = rr;
                    }
                    else
                    {
                        l = m;
                        rr1 = rr;
                    }
                }
            }
            var param = (TParameter)(dynamic)((l + r) / 2);
            result = function(param);
            // When the midpoint is not exact, an exact right end is used, and an exact left end
            // overrides it, so the lower indent wins when both ends fit.
            if (evaluate(result) != 0)
            {
                if (rr2 != null
                    && evaluate(rr2) == 0)
                {
                    param = (TParameter)(dynamic)r;
                    result = rr2;
                }
                if (rr1 != null
                    && evaluate(rr1) == 0)
                {
                    param = (TParameter)(dynamic)l;
                    result = rr1;
                }
            }
            return param;
        }

        /// <summary>
        /// A polyline counts as closed when circles of radius density around its first and last
        /// points intersect.
        /// </summary>
        private static bool IsClosePolyline(IList<Vector4> polyline, float density = 0.5f)
        {
            return polyline.Count > 1 && MathHelpers.AreCirclesIntersect(new Vector2(polyline[0].X, polyline[0].Y),
                                                                         density,
                                                                         new Vector2(polyline[polyline.Count - 1].X,
                                                                         polyline[polyline.Count - 1].Y), density);
        }

        /// <summary>
        /// Lays one axis out: xy and wh are the geometry's start and length; exy and ewh are the
        /// same grown by indent on each side. The return value is the panel's extent. Example:
        /// fixed 200, padding 10 and 10, length 100, indent 16, centred gives xy 50, ewh 132 and
        /// exy 34.
        /// </summary>
        private static double GetAvailableSpace(double fixedSize, double plt, double prb, double indent, int align, ref double wh, out double xy, out double ewh, out double exy)
        {
            xy = plt;
            exy = xy - indent;
            ewh = wh + indent + indent;
            double result;
            // With no fixed size the panel takes the content plus padding, and the geometry stays
            // at the start padding.
            if (double.IsInfinity(fixedSize))
            {
                result = wh + plt + prb;
            }
            else
            {
                result = fixedSize;
                switch (align)
                {
                    case 0: break;
                    case 1:
                        xy = plt + (fixedSize - plt - prb) / 2 - wh / 2;
                        exy = plt + (fixedSize - plt - prb) / 2 - ewh / 2;
                        break;
                    case 2:
                        xy = fixedSize - prb - wh;
                        exy = xy - indent;
                        break;
                    default:
                        // Stretch replaces the geometry length with the padded space and grows the
                        // outer length to match.
                        wh = fixedSize - plt - prb;
                        ewh = wh + indent + indent;
                        break;
                }
            }
            // Padding larger than the space can make lengths negative; they are clamped to 0.
            if (ewh < 0)
            {
                ewh = 0;
            }
            if (wh < 0)
            {
                wh = 0;
            }
            if (result < 0)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Walks the polyline from its start and wraps around. At each point it tries to place the
        /// next item's circle at the point, or offset along the normal by radius plus gap, and
        /// keeps the first position that overlaps no placed item, clears the outline and passes the
        /// filter. The walk stops after all radii are placed or after the passes below.
        /// </summary>
        private static IList<Vector4> FitToPolyline(IList<Vector4> polyline, IList<Vector2> shape, IList<float> radiuses, bool firstItemPositioning, bool? positioning, UIGeometryPanelArrangeFilter filter, bool withoutFilterGaps, bool isSpread, float indent, float gap, int expectedCountOfPoints = -1)
        {
            IList<Vector4> result = new List<Vector4>();
            var i = 0;
            // currRad is read before any placeholder is prepended, so a placeholder is offset and
            // tested with the first real radius.
            var currRad = radiuses[i];
            var shape2 = positioning.HasValue ? shape : null;
            // Without first-item positioning, a zero-radius placeholder is placed first and
            // removed at the end, so the first real item is placed where its circle just clears
            // the start point.
            if (!firstItemPositioning)
            {
                radiuses = new float[1].Concat(radiuses).ToList();
            }
            var l = polyline.Count - 1;
            var discontinuity = -1;
            var repeated = 0;
            // The loop ends when the walk reaches the index of the last placement again, meaning a
            // full circuit found no room for another item.
            for (var ndx = 0; ndx != discontinuity; ndx = ndx != l ? ndx + 1 : 0)
            {
                var pt4 = polyline[ndx];
                var pt2 = new Vector2(pt4.X, pt4.Y);
                // Outside moves the centre outward along the normal by radius plus gap, and inside
                // moves it inward, so the circle's edge ends up the gap away from the outline.
                var pt = !positioning.HasValue ? pt2 : positioning.Value ? pt2 + new Vector2(pt4.Z, pt4.W) * (currRad + gap) : pt2 - new Vector2(pt4.Z, pt4.W) * (currRad + gap);
                // The overlap test pads each placed item's radius with indent, except the
                // placeholder, which keeps radius 0.
                if (!result.Where((item, ind) => MathHelpers.AreCirclesIntersect(pt, currRad, new Vector2(item.X, item.Y), radiuses[ind] + ((!firstItemPositioning && ind == 0) ? 0 : indent))).Any()
                    && (!shape2?.Any(p => Vector2.DistanceSquared(pt2, p) > float.Epsilon && Vector2.Distance(p, pt) < currRad + gap) ?? true))
                {
                    if (filter?.Invoke(pt.X, pt.Y, currRad) ?? true)
                    {
                        result.Add(new Vector4(pt, pt4.Z, pt4.W));
                        i++;
                        if (i >= radiuses.Count)
                        {
                            break;
                        }
                        currRad = radiuses[i];
                        // Records where the last item went, so the loop condition ends the walk
                        // one full circuit later.
                        discontinuity = ndx;
                    }
                    else if (withoutFilterGaps)
                    {
                        // In gapless mode a rejected point restarts placement from scratch, so
                        // only an unbroken run of accepted points survives.
                        discontinuity = -1;
                        result.Clear();
                        i = 0;
                    }
                }
                // At the end of the list the walk stops if nothing is placed yet, or after its
                // second pass; otherwise it wraps to index 0.
                if (ndx == l && (++repeated == 2 || discontinuity < 0))
                {
                    break;
                }
            }
            if (!firstItemPositioning)
            {
                radiuses = radiuses.Skip(1).ToList();
                result = result.Skip(1).ToList();
            }
            // Gapless mode is all or nothing: any result shorter than the radius list becomes
            // empty.
            if (withoutFilterGaps
                && radiuses.Count != result.Count)
            {
                result.Clear();
            }
            if (isSpread
                && result.Count > 1
                && (expectedCountOfPoints <= 0 || result.Count == expectedCountOfPoints)
                && IsClosePolyline(polyline))
            {
                // Free length at the seam between the last and first items, measured in a straight
                // line and floored. For example, a centre distance of 50.7 with radii 5 and 5 and
                // an indent of 0 gives 40.
                var start2endDelta = (float)Math.Floor(Vector2.Distance(new Vector2(result[0].X, result[0].Y), new Vector2(result[result.Count - 1].X, result[result.Count - 1].Y)) - radiuses[0] - radiuses[result.Count - 1] - indent);
                var averSegDelta = 0f;
                // Despite its name, averSegDelta holds the sum of the floored free lengths between
                // neighbouring items, not their average.
                for (var j = 1; j < result.Count; ++j)
                {
                    averSegDelta += (float)Math.Floor(Vector2.Distance(new Vector2(result[j].X, result[j].Y), new Vector2(result[j - 1].X, result[j - 1].Y)) - radiuses[j] - radiuses[j - 1] - indent);
                }
                // Runs again with the item indent enlarged by a share of the spare length, 75%
                // from the seam gap and 25% from the summed gaps, divided by the item count.
                // Example: a seam of 40, gaps summing to 8 and 4 items give an added indent of (30
                // + 2) / 4 = 8. Spreading repeats only while that share is above 0, so it stops
                // once the floored gaps leave no spare length.
                var res = FitToPolyline(polyline,
                                        shape,
                                        radiuses,
                                        firstItemPositioning,
                                        positioning,
                                        filter,
                                        withoutFilterGaps,
                                        0.75f * start2endDelta + 0.25f * averSegDelta > 0,
                                        indent + (0.75f * start2endDelta + 0.25f * averSegDelta) / result.Count,
                                        gap,
                                        result.Count);
                // The spread result is used only if it keeps every item; otherwise the tighter
                // result stands.
                if (res.Count == result.Count)
                {
                    result = res;
                }
            }
            return result;
        }
        #endregion
    }
}
