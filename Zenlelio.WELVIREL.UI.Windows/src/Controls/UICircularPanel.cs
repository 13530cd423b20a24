using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// UICircularPanel is a standard layout control based on UIContourPanel.
    /// Child elements are laid out along a circle (contour) path.
    /// This type of layout is suitable for different kinds of Radial menu controls.
    /// </summary>
    public class UICircularPanel : UIContourPanel
    {
        /// <summary>
        /// An actual radius of the circle circumscribing the children elements,
        /// i.e. the central radius extended by half of the largest polygon side.
        /// </summary>
        public static readonly DependencyProperty ActualExternalRadiusProperty;
        /// <summary>
        /// An actual radius of the circle to place children elements over it.
        /// Only value in allowed range between MinRadius and MaxRadius will be applied.
        /// </summary>
        public static readonly DependencyProperty ActualRadiusProperty;
        /// <summary>
        /// The maximum size, in device-independent units (1/96th inch per unit),
        /// that determines the length of the circle radius of the panel.
        /// </summary>
        public static readonly DependencyProperty MaxRadiusProperty;
        /// <summary>
        /// The minimum size, in device-independent units (1/96th inch per unit),
        /// that determines the length of the circle radius of the panel.
        /// </summary>
        public static readonly DependencyProperty MinRadiusProperty;
        /// <summary>
        /// The desired radius size, in device-independent units (1/96th inch per unit),
        /// that determines the radius of the circle in the panel.
        /// Only value in allowed range between MinRadius and MaxRadius will be applied.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty;
        /// <summary>
        /// A value between [0.0, 360.0] defining the central angle in degree of circle
        /// to place children items.
        /// </summary>
        public static readonly DependencyProperty VisibleSectorAngleProperty;

        /// <summary>
        /// Both flags stay true except inside SetActualRadius and SetActualExternalRadius, so the
        /// coerce callbacks reject every other write and keep the current value.
        /// </summary>
        private bool _ActualRadiusLocked = true;
        private bool _ActualExternalRadiusLocked = true;

        ///<summary>
        /// Gets the actual circumscribed circle radius.
        ///</summary>
        [Description("Gets the actual circumscribed circle radius."), Category("UI")]
        public double ActualExternalRadius
        {
            // The setter always throws; the value changes only through SetActualExternalRadius
            // during arrange.
            get { return (double)GetValue(ActualExternalRadiusProperty); }
            // ReSharper disable ValueParameterNotUsed
            set { throw new Exception("An attempt to modify read-only property ActualExternalRadius"); }
            // ReSharper restore ValueParameterNotUsed
        }

        ///<summary>
        /// Gets actual radius.
        ///</summary>
        [Description("Gets actual radius."), Category("UI")]
        public double ActualRadius
        {
            // The setter always throws; the value changes only through SetActualRadius during
            // measure and arrange.
            get { return (double)GetValue(ActualRadiusProperty); }
            // ReSharper disable ValueParameterNotUsed
            set { throw new Exception("An attempt to modify read-only property ActualRadius"); }
            // ReSharper restore ValueParameterNotUsed
        }

        ///<summary>
        /// Defines maximum radius.
        ///</summary>
        [Description("Defines maximum radius."), Category("UI")]
        [TypeConverter(typeof(LengthConverter))]
        public double MaxRadius
        {
            get { return (double)GetValue(MaxRadiusProperty); }
            set { SetValue(MaxRadiusProperty, value); }
        }

        ///<summary>
        /// Defines minimum radius.
        ///</summary>
        [Description("Defines minimum radius."), Category("UI")]
        [TypeConverter(typeof(LengthConverter))]
        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            set { SetValue(MinRadiusProperty, value); }
        }

        ///<summary>
        /// Defines radius.
        ///</summary>
        [Description("Defines radius."), Category("UI")]
        [TypeConverter(typeof(LengthConverter))]
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        ///<summary>
        /// Defines an angle in degrees of visible sector of the circle.
        ///</summary>
        [Description("Defines an angle in degrees of visible sector of the circle."), Category("UI")]
        public double VisibleSectorAngle
        {
            get { return (double)GetValue(VisibleSectorAngleProperty); }
            set { SetValue(VisibleSectorAngleProperty, value); }
        }

        static UICircularPanel()
        {
            // Default NaN means "not yet computed" until the first arrange with at least one
            // visible child.
            ActualExternalRadiusProperty = DependencyProperty.Register(
                "ActualExternalRadius", typeof(double), typeof(UICircularPanel),
                new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UICircularPanel)o).CoerceActualExternalRadius(value)));

            ActualRadiusProperty = DependencyProperty.Register(
                "ActualRadius", typeof(double), typeof(UICircularPanel),
                new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UICircularPanel)o).CoerceActualRadius(value)));

            // Radius, MinRadius and MaxRadius coerce against each other, so setting them in a
            // different order can give different stored values; for example, with Radius 50
            // already set, MaxRadius 40 is stored as 50.
            MaxRadiusProperty = DependencyProperty.Register(
                "MaxRadius", typeof(double), typeof(UICircularPanel),
                new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, (o, value) => ((UICircularPanel)o).CoerceMaxRadius(value)));

            MinRadiusProperty = DependencyProperty.Register(
                "MinRadius", typeof(double), typeof(UICircularPanel),
                new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, (o, value) => ((UICircularPanel)o).CoerceMinRadius(value)));

            RadiusProperty = DependencyProperty.Register(
                "Radius", typeof(double), typeof(UICircularPanel),
                new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, (o, value) => ((UICircularPanel)o).CoerceRadius(value)));

            // Only arrange is invalidated, but arrange recomputes the visible item count, so a
            // smaller sector can hide items without a new measure.
            VisibleSectorAngleProperty = DependencyProperty.Register(
                "VisibleSectorAngle", typeof(double), typeof(UICircularPanel),
                new FrameworkPropertyMetadata(360.0, FrameworkPropertyMetadataOptions.AffectsArrange, null, (o, value) => ((UICircularPanel)o).CoerceVisibleSectorAngle(value)));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(UICircularPanel), new FrameworkPropertyMetadata(typeof(UICircularPanel)));
        }

        ///<summary>
        /// Creates <see cref="AutomationPeer"/> for this component.
        ///</summary>
        ///<returns>An instance of <see cref="UIFrameworkElementAutomationPeer"/> for this component.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIFrameworkElementAutomationPeer(this);
        }

        /// <summary>
        /// Provides measurement logic of the control in layout system
        /// and supports computing control's desired size depending on
        /// supplied available size.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns>Control's desired size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are measured with infinite space so their DesiredSize is their natural
            // size, which the polygon sides and the offsets in arrange rely on.
            foreach (UIElement element in InternalChildren)
            {
                element.Measure(InfinitySize);
            }

            int visibleItems;
            double actualRadius;
            // Calculate may replace availableSize, and the panel returns that size: with an
            // infinite dimension it asks for the circle diameter plus the largest item, and with
            // no usable radius it asks for 0 x 0.
            Calculate(ref availableSize, out visibleItems, out actualRadius);

            SetActualRadius(actualRadius);
            SetVisibleItemsCount(visibleItems);

            return availableSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a control's size.
        /// </summary>
        /// <param name="finalSize">Final area within the parent (for control) it needs to arrange its children.</param>
        /// <returns>The actual size that is used after the control is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var internalChildren =
                                   InternalChildren.Cast<FrameworkElement>().ToList();

            int visibleItems;
            double actualRadius;
            // The same calculation runs again with the final size, because the parent can give a
            // size other than the one measured, which can change the radius and the number of
            // visible items.
            double centralRadius = Calculate(ref finalSize, out visibleItems, out actualRadius);

            SetActualRadius(actualRadius);
            SetVisibleItemsCount(visibleItems);

            // Only a leading run of children is shown; the first child that does not fit hides it
            // and every later child.
            var visibleChildren = internalChildren.Take(visibleItems).ToList();

            if (visibleChildren.Count > 0)
            {
                var padding = Padding;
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

                var polygon = Polygon.Take(visibleItems).ToList();
                // polygon is not empty here because visibleChildren.Count is greater than zero, so
                // Max cannot throw.
                double maxDiameter = polygon.Max();

                double halfMaxDiameter = maxDiameter / 2;
                double radius = centralRadius + halfMaxDiameter;
                SetActualExternalRadius(radius);

                // ReSharper disable once AccessToModifiedClosure
                var angles = polygon.Select(c => 360 * Math.Asin(c / (2 * centralRadius)) / Math.PI).ToList();
                // With any alignment other than AfterLastElement, the unused part of the sector is
                // split evenly into a gap before each item, so 360° with four 60° items gives 30°
                // per gap; the gap never goes below zero.
                double startAngle = CloseContourContentAlignment == EUICloseContourAlignment.Densely
                    ? 0
                    : Math.Max((VisibleSectorAngle - angles.Sum()) / angles.Count, 0);
                // Left and Right alignment keep the external radius clear of the padding edge, and
                // any other value centres in the padded area.
                double centerX = HorizontalContentAlignment == HorizontalAlignment.Left
                                    ? padding.Left + radius
                                    : HorizontalContentAlignment == HorizontalAlignment.Right
                                        ? finalSize.Width - padding.Right - radius
                                        : padding.Left + (finalSize.Width - padding.Left - padding.Right) / 2;
                double centerY = VerticalContentAlignment == VerticalAlignment.Top
                                    ? padding.Top + radius
                                    : VerticalContentAlignment == VerticalAlignment.Bottom
                                        ? finalSize.Height - padding.Bottom - radius
                                        : padding.Top + (finalSize.Height - padding.Top - padding.Bottom) / 2;
                // The Top orientation reverses the angle direction to -1, so items advance
                // clockwise on screen; the 1 direction advances counter-clockwise because Y is
                // flipped below.
                double multiplierAngle = Orientation == EUIPanelOrientation.Clockwise ? -1 : 1;
                // The first edge is moved back from StartAngle by the first gap and by none, half
                // or all of the first item's angle, so that StartAngle falls on the item's centre,
                // or on its clockwise or counter-clockwise side.
                double currentAngle = (double.IsNaN(StartAngle) || double.IsInfinity(StartAngle) ? 0 : (StartAngle % 360))
                                        - multiplierAngle * (startAngle + (StartAngleContentAlignment == EUIStartAngleAlignment.Center
                                        ? angles[0] / 2 : StartAngleContentAlignment == EUIStartAngleAlignment.ClockwiseSide
                                        ? (Orientation == EUIPanelOrientation.Clockwise ? angles[0] : 0) : (Orientation == EUIPanelOrientation.Clockwise ? 0 : angles[0])));
                for (var i = 0; i < visibleChildren.Count; i++)
                {
                    // Adding 360 before the modulo keeps the angle in [0, 360) even when
                    // currentAngle is negative in the -1 direction.
                    double nextAngle = (360 + currentAngle + multiplierAngle * (startAngle + angles[i] / 2)) % 360;
                    double circleRadius = centralRadius;
                    double heightCorrection = 0.0;
                    if (EdgeContentAlignment == EUIEdgeAlignment.Stretch)
                    {
                        // Stretch places each item at half the actual radius and grows its
                        // arranged height, so it spans from the centre to the rim; the width is
                        // used when the item is rotated sideways.
                        circleRadius = actualRadius / 2;
                        heightCorrection = actualRadius -
                                                (RotationContentAlignment == EUIRotationAlignment.Left ||
                                                RotationContentAlignment == EUIRotationAlignment.Right
                                                ? visibleChildren[i].DesiredSize.Width
                                                : visibleChildren[i].DesiredSize.Height);
                    }
                    else if (EdgeContentAlignment != EUIEdgeAlignment.Center)
                    {
                        // For Inside or Outside, the item is pushed inward or outward so its near
                        // or far edge lines up with the edge of the largest item; the size used
                        // depends on how the item is rotated.
                        double referenceRadius = halfMaxDiameter;
                        switch (RotationContentAlignment)
                        {
                            case EUIRotationAlignment.None:
                                referenceRadius -= polygon[i] / 2;
                                break;
                            case EUIRotationAlignment.Top:
                            case EUIRotationAlignment.Bottom:
                                referenceRadius -= visibleChildren[i].DesiredSize.Height / 2;
                                break;
                            case EUIRotationAlignment.Left:
                            case EUIRotationAlignment.Right:
                                referenceRadius -= visibleChildren[i].DesiredSize.Width / 2;
                                break;
                        }
                        circleRadius += EdgeContentAlignment == EUIEdgeAlignment.Inside ? referenceRadius : -referenceRadius;
                    }

                    double angleRad = Math.PI * nextAngle / 180;
                    double positionX = centerX + circleRadius * Math.Cos(angleRad);
                    // Y is subtracted because screen Y grows downward, so 90° points up.
                    double positionY = centerY - circleRadius * Math.Sin(angleRad);

                    // The item is centred on its point, and its height includes the Stretch
                    // correction, which is zero in every other mode.
                    visibleChildren[i].Arrange(new Rect(positionX - visibleChildren[i].DesiredSize.Width / 2, positionY - (visibleChildren[i].DesiredSize.Height + heightCorrection) / 2, visibleChildren[i].DesiredSize.Width, (visibleChildren[i].DesiredSize.Height + heightCorrection)));

                    /* Rotation Alignment */
                    double additionalAngle = double.NaN;
                    // Any other rotation value leaves additionalAngle as NaN, which selects the
                    // identity transform below.
                    switch (RotationContentAlignment)
                    {
                        case EUIRotationAlignment.Top:
                            additionalAngle = 90;
                            break;

                        case EUIRotationAlignment.Bottom:
                            additionalAngle = -90;
                            break;

                        case EUIRotationAlignment.Left:
                            additionalAngle = 180;
                            break;

                        case EUIRotationAlignment.Right:
                            additionalAngle = 0;
                            break;
                    }
                    var renderTransformOrigin = new Point(.5, .5);
                    // The origin and the transform are written only when they differ, so repeated
                    // arranges do not make needless property changes.
                    if (visibleChildren[i].RenderTransformOrigin != renderTransformOrigin)
                    {
                        visibleChildren[i].RenderTransformOrigin = renderTransformOrigin;
                    }
                    var transform = double.IsNaN(additionalAngle)
                        ? Transform.Identity
                        : new RotateTransform(-nextAngle + additionalAngle);
                    if (visibleChildren[i].RenderTransform == null || visibleChildren[i].RenderTransform?.Value != transform.Value)
                    {
                        visibleChildren[i].RenderTransform = transform;
                    }

                    // The next start is the end of this item: its centre angle plus half its span.
                    // The gap is added again at the top of the next iteration.
                    currentAngle = (360 + nextAngle + multiplierAngle * angles[i] / 2) % 360;
                }
            }

            // Hidden children get an empty rect at the centre of the panel, so they do not render
            // but still have a layout slot.
            internalChildren.Except(visibleChildren).ToList().ForEach(item => item.Arrange(new Rect(finalSize.Width / 2, finalSize.Height / 2, 0, 0)));

            return finalSize;
        }

        /// <summary>
        /// Provides base value coercion logic of circle radius for inheritors.
        /// </summary>
        /// <param name="value">Control's desired circle radius.</param>
        /// <returns>Inheritor's new coerced value of Radius property.</returns>
        protected virtual object CoerceRadius(object value)
        {
            // NaN means "derive from panel size" and is passed through. Otherwise MaxRadius is
            // checked before MinRadius, so when Min > Max the result is MaxRadius.
            if (value is double && !double.IsNaN((double)value))
            {
                return !double.IsNaN(MaxRadius) && (double)value > MaxRadius
                   ? MaxRadius
                   : !double.IsNaN(MinRadius) && MinRadius > (double)value
                       ? MinRadius
                       : value;
            }

            return value;
        }

        /// <summary>
        /// Provides base value coercion logic of circle max radius for inheritors.
        /// </summary>
        /// <param name="value">Control's desired max radius.</param>
        /// <returns>Inheritor's new coerced value of MaxRadius property.</returns>
        protected virtual object CoerceMaxRadius(object value)
        {
            // A MaxRadius below the current Radius is raised to Radius, so lowering the limit
            // never cuts an already-set Radius here.
            if (value is double && !double.IsNaN((double)value))
            {
                return !double.IsNaN(Radius) && Radius > (double)value
                   ? Radius
                   : !double.IsNaN(MinRadius) && MinRadius > (double)value
                       ? MinRadius
                       : value;
            }

            return value;
        }

        /// <summary>
        /// Provides base value coercion logic of circle min radius for inheritors.
        /// </summary>
        /// <param name="value">Control's desired min radius.</param>
        /// <returns>Inheritor's new coerced value of MinRadius property.</returns>
        protected virtual object CoerceMinRadius(object value)
        {
            // A MinRadius above the current Radius is lowered to Radius.
            if (value is double && !double.IsNaN((double)value))
            {
                return !double.IsNaN(Radius) && (double)value > Radius
                   ? Radius
                   : !double.IsNaN(MaxRadius) && (double)value > MaxRadius
                       ? MaxRadius
                       : value;
            }

            return value;
        }

        /// <summary>
        /// Provides base value coercion logic of visible sector for inheritors.
        /// </summary>
        /// <param name="value">Control's desired visible sector angle.</param>
        /// <returns>Inheritor's new coerced value of VisibleSectorAngle property.</returns>
        protected virtual object CoerceVisibleSectorAngle(object value)
        {
            // NaN, infinity and negative values keep the current angle, and anything above 360 is
            // clamped to 360.
            return value is double && !double.IsNaN((double)value) && !double.IsInfinity((double)value) && (double)value >= 0
                   ? (double)value > 360 ? 360d : value
                   : VisibleSectorAngle;
        }

        /// <summary>
        /// An actual radius of circumscribed circle to place children elements over it.
        /// </summary>
        /// <param name="polygon">Required polygon size of children items.</param>
        /// <returns>Calculated actual radius value.</returns>
        protected static double CalculateCircumscribedCircleRadius(IList<double> polygon, double tol = 0.1, double range = 2d * Math.PI)
        {
            // double.MaxValue is the "no finite radius" result; callers compare against it with a
            // tolerance of 0.1.
            if (polygon == null || polygon.Count == 0 || range < double.Epsilon)
            {
                return double.MaxValue;
            }

            // A single item on a half circle or more needs only a radius of half its side.
            if (polygon.Count == 1 && range >= Math.PI)
            {
                return polygon[0] / 2;
            }

            // Sides equal within tol give the closed form R = s / (2·sin(range / 2n)); for
            // example, 4 sides of 100 on 2π give 100 / (2·sin 45°) ≈ 70.7.
            if (Math.Abs(polygon.Max() - polygon.Min()) < tol)
            {
                // equilateral polygon
                return polygon[0] / (2 * Math.Sin(range / (2 * polygon.Count)));
            }

            // general case
            double left = Math.Max(polygon.Sum() / range, polygon.Max() / 2);
            double right = polygon.Sum();

            while (Math.Abs(left - right) >= tol)
            {
                double center = (left + right) / 2;
                // ReSharper disable once AccessToModifiedClosure
                double sectorAngle = polygon.Sum(side => Math.Asin(side / (center * 2)));
                // The half-angles asin(s / 2R) shrink as R grows, so a sum below range/2 means the
                // radius is too large and the upper bound moves down.
                if (sectorAngle < range / 2)
                {
                    right = center;
                }
                else
                {
                    left = center;
                }
            }

            return (left + right) / 2;
        }

        /// <summary>
        /// Uses DesiredSize and a full 360° sector rather than VisibleSectorAngle, so the angles
        /// returned can differ from those used in arrange. Returns false, with null angles, when
        /// nothing fits.
        /// </summary>
        internal bool GetAnimationInfo(out double actualRadius, out IList<double> itemsAngles)
        {
            var raising = false;
            itemsAngles = null;

            var availableSize = DesiredSize;
            int visibleItems;
            var centralRadius = Calculate(Radius, MinRadius, MaxRadius, Width,
                                MinWidth, MaxWidth, Height, MinHeight, MaxHeight,
                                HorizontalAlignment, VerticalAlignment,
                                HorizontalContentAlignment, VerticalContentAlignment,
                                Padding, EdgeContentAlignment, Polygon, 360d, ref availableSize,
                                out visibleItems, out actualRadius);

            if (visibleItems > 0)
            {
                itemsAngles = Polygon.Take(visibleItems).Select(c => 360 * Math.Asin(c / (2 * centralRadius)) / Math.PI).ToList();
                raising = true;
            }

            return raising;
        }

        /// <summary>
        /// The flag opens the coerce gate only for this one write.
        /// </summary>
        private void SetActualRadius(double value)
        {
            _ActualRadiusLocked = false;
            SetValue(ActualRadiusProperty, value);
            _ActualRadiusLocked = true;
        }

        private void SetActualExternalRadius(double value)
        {
            _ActualExternalRadiusLocked = false;
            SetValue(ActualExternalRadiusProperty, value);
            _ActualExternalRadiusLocked = true;
        }

        private double Calculate(ref Size availableSize, out int visibleItems, out double actualRadius)
        {
            return Calculate(
                                Radius, MinRadius, MaxRadius, 
                                Width, MinWidth, MaxWidth,
                                Height, MinHeight, MaxHeight, 
                                HorizontalAlignment, VerticalAlignment, 
                                HorizontalContentAlignment, VerticalContentAlignment, 
                                Padding, EdgeContentAlignment, 
                                Polygon, VisibleSectorAngle, ref availableSize, 
                                out visibleItems, out actualRadius);
        }

        /// <summary>
        /// An actual radius of circumscribed circle to place children elements over it.
        /// Only value in allowed range between MinRadius and MaxRadius will be applied.
        ///
        /// The panel circumscribed circle could decrease if panel has size different from desired size.
        /// The panel circumscribed circle could reduce radius if there is not enough space for all items.
        /// </summary>
        /// <param name="radius">Set radius of circle.</param>
        /// <param name="minRadius">Min radius.</param>
        /// <param name="maxRadius">Max radius.</param>
        /// <param name="width">Width of a panel.</param>
        /// <param name="minWidth">Min width of a panel.</param>
        /// <param name="maxWidth">Max width of a panel.</param>
        /// <param name="height">Height of a panel.</param>
        /// <param name="minHeight">Min height of a panel.</param>
        /// <param name="maxHeight">Max height of a panel.</param>
        /// <param name="horizontalAlignment">Horizontal alignment of a panel inside contaiment parent.</param>
        /// <param name="verticalAlignment">Vertical alignment of a panel inside contaiment parent.</param>
        /// <param name="horizontalContentAlignment">Horizontal alignment of the content inside a panel.</param>
        /// <param name="verticalContentAlignment">Vertical alignment of the content inside a panel.</param>
        /// <param name="padding">Padding of the content.</param>
        /// <param name="edgeContentAlignment">Edge alignment of the content inside a panel.</param>
        /// <param name="polygon">Required polygon size of children items.</param>
        /// <param name="visibleSectorAngle">Angle in degre of visible circle sector.</param>
        /// <param name="availableSize">Required size for children items.</param>
        /// <param name="visibleItems">Number of visible items accordingly preserved nessesary shape of layout.</param>
        /// <param name="actualRadius">Provided radius to accommodate visible items.</param>
        /// <returns>Central radius of circle to place children items.</returns>
        private static double Calculate(
            double radius, double minRadius, double maxRadius,
            double width, double minWidth, double maxWidth,
            double height, double minHeight, double maxHeight,
            HorizontalAlignment horizontalAlignment,
            VerticalAlignment verticalAlignment,
            HorizontalAlignment horizontalContentAlignment,
            VerticalAlignment verticalContentAlignment,
            Thickness padding, EUIEdgeAlignment edgeContentAlignment,
            IList<double> polygon, double visibleSectorAngle, 
            ref Size availableSize, out int visibleItems, out double actualRadius)
        {
            // Resolution order: explicit Width, then the available width when the panel stretches,
            // otherwise infinity. MinWidth applies only to a finite width, and a finite MaxWidth
            // also replaces an infinite one.
            double locWidth = !double.IsNaN(width) && width >= 0 ? width : horizontalAlignment == HorizontalAlignment.Stretch && !double.IsNaN(availableSize.Width) ? availableSize.Width : double.PositiveInfinity;
            if (!double.IsNaN(minWidth) && !double.IsInfinity(minWidth) && !double.IsInfinity(locWidth) && minWidth >= 0 && minWidth > locWidth)
            {
                // minWidth is in a valid range
                locWidth = minWidth;
            }
            if (!double.IsNaN(maxWidth) && !double.IsInfinity(maxWidth) && (double.IsInfinity(locWidth) || (maxWidth >= 0 && locWidth > maxWidth)))
            {
                locWidth = maxWidth;
            }

            double locHeight = !double.IsNaN(height) && height >= 0 ? height : verticalAlignment == VerticalAlignment.Stretch && !double.IsNaN(availableSize.Height) ? availableSize.Height : double.PositiveInfinity;
            if (!double.IsNaN(minHeight) && !double.IsInfinity(minHeight) && !double.IsInfinity(locHeight) && minHeight >= 0 && minHeight > locHeight)
            {
                // minHeight is in a valid range
                locHeight = minHeight;
            }
            if (!double.IsNaN(maxHeight) && !double.IsInfinity(maxHeight) && (double.IsInfinity(locHeight) || (maxHeight >= 0 && locHeight > maxHeight)))
            {
                locHeight = maxHeight;
            }

            double maxDiameter = polygon.Count > 0 ? polygon.Max() : 0;
            double halfMaxDiameter = maxDiameter / 2;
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

            /* Basic circle */
            //+ The calculation is based on Radius value
            double locRadius = double.IsNaN(radius) || (!double.IsInfinity(radius) && radius >= 0) ? radius : 0;
            double locCentralRadius = double.NaN;
            double restrictedVisibleSectorAngle = Math.PI * visibleSectorAngle / 180;

            //+ The calculation is based on remaining panel space
            if (double.IsNaN(locRadius))
            {
                // Fits the central circle into each stretched dimension after padding and the
                // largest item; for example, a width of 300 with padding 10 on each side and a
                // largest side of 80 gives (300 − 20 − 80) / 2 = 100.
                locCentralRadius = Math.Min(
                    horizontalContentAlignment == HorizontalAlignment.Stretch && !double.IsInfinity(locWidth) ? (locWidth - padding.Left - padding.Right - maxDiameter) / 2 : double.MaxValue,
                    verticalContentAlignment == VerticalAlignment.Stretch && !double.IsInfinity(locHeight) ? (locHeight - padding.Top - padding.Bottom - maxDiameter) / 2 : double.MaxValue);
                // No stretched finite dimension constrains the circle, so the smallest radius that
                // fits the items in the sector is used. If even that is unbounded, NaN leads to
                // the empty layout below.
                if (locCentralRadius >= double.MaxValue)
                {
                    // Polygon defined infinity constrains
                    locCentralRadius = CalculateCircumscribedCircleRadius(polygon, range: restrictedVisibleSectorAngle);
                    if (Math.Abs(double.MaxValue - locCentralRadius) < 0.1)
                    {
                        locCentralRadius = double.NaN;
                    }
                }
            }
            else
            {
                //+ Check lite range
                if (!double.IsNaN(minRadius) && !double.IsInfinity(minRadius) && minRadius >= 0 && locRadius < minRadius)
                {
                    locRadius = minRadius;
                }
                if (!double.IsNaN(maxRadius) && !double.IsInfinity(maxRadius) && maxRadius >= 0 && locRadius > maxRadius)
                {
                    locRadius = maxRadius;
                }
            }

            //+ Coerce Radius value if it was desired but not set
            if (double.IsNaN(locRadius) && !double.IsNaN(locCentralRadius))
            {
                // Converts the central radius to a Radius as seen from the chosen edge. Clamping
                // to Min or Max then discards the central radius so it is derived again from the
                // clamped Radius.
                switch (edgeContentAlignment)
                {
                    case EUIEdgeAlignment.Outside:
                        locRadius = locCentralRadius - halfMaxDiameter;
                        break;
                    case EUIEdgeAlignment.Inside:
                    case EUIEdgeAlignment.Stretch:
                        locRadius = locCentralRadius + halfMaxDiameter;
                        break;
                    case EUIEdgeAlignment.Center:
                        locRadius = locCentralRadius;
                        break;
                }

                if (!double.IsNaN(minRadius) && !double.IsInfinity(minRadius) && minRadius >= 0 && locRadius < minRadius)
                {
                    locRadius = minRadius;
                    locCentralRadius = double.NaN;
                }

                if (!double.IsNaN(maxRadius) && !double.IsInfinity(maxRadius) && maxRadius >= 0 && locRadius > maxRadius)
                {
                    locRadius = maxRadius;
                    locCentralRadius = double.NaN;
                }
            }

            //+ Coerce CentralRadius value if it was desired but not set
            if (double.IsNaN(locCentralRadius) && !double.IsNaN(locRadius))
            {
                // Inverse of the mapping above. Inside and Stretch measure Radius at the outer
                // edge of the largest item, and Outside at its inner edge.
                switch (edgeContentAlignment)
                {
                    case EUIEdgeAlignment.Outside:
                        locCentralRadius = locRadius + halfMaxDiameter;
                        break;
                    case EUIEdgeAlignment.Inside:
                    case EUIEdgeAlignment.Stretch:
                        locCentralRadius = locRadius - halfMaxDiameter;
                        break;
                    case EUIEdgeAlignment.Center:
                        locCentralRadius = locRadius;
                        break;
                }
            }

            if (double.IsNaN(locRadius))
            {
                // With no usable radius, no items are shown and the panel asks for zero size.
                locRadius = locCentralRadius = 0;
                actualRadius = 0;
                visibleItems = 0;
                availableSize = new Size(0, 0);
            }
            else
            {
                actualRadius = locRadius;
                // Selecting possible number of visible items
                visibleItems = polygon.Select((d, i) => i).TakeWhile(
                        index => locCentralRadius - CalculateCircumscribedCircleRadius(polygon.Take(index + 1).ToList(), range: restrictedVisibleSectorAngle) >= -0.1).Count();
                availableSize = new Size(
                    double.IsInfinity(locWidth) ? locCentralRadius + locCentralRadius + maxDiameter : locWidth,
                    double.IsInfinity(locHeight) ? locCentralRadius + locCentralRadius + maxDiameter : locHeight);
            }

            return locCentralRadius;
        }

        private object CoerceActualRadius(object value)
        {
            // Outside a Set… call, every write, including ClearValue or a binding, resolves to the
            // current value. A non-double value becomes NaN.
            return _ActualRadiusLocked ? ActualRadius : value is double ? value : double.NaN;
        }

        private object CoerceActualExternalRadius(object value)
        {
            return _ActualExternalRadiusLocked ? ActualExternalRadius : value is double ? value : double.NaN;
        }
    }
}
