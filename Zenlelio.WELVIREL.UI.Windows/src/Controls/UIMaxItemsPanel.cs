using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// This class is a stack panel that can contain a max number of items as specified by the
    /// MaxItems attribute. Any items beyond that limit will not be rendered.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UIMaxItemsPanel : StackPanel
    {
        #region Fields
        /// <summary>
        /// Backing store for the MaxItems dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxItemsProperty =
            DependencyProperty.Register("MaxItems", typeof(int), typeof(UIMaxItemsPanel), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Set while the limit applies, so only children this panel collapsed are shown again.
        /// </summary>
        private bool _IsLimited;
        #endregion

        #region Properties
        /// <summary>
        /// The maximum number of items that will be rendered in the panel, or -1 for unlimited.
        /// </summary>
        public int MaxItems
        {
            get => (int) GetValue(MaxItemsProperty);

            set => SetValue(MaxItemsProperty, value);
        }
        #endregion

        #region Methods
        /// <inheritdoc />
        protected override Size ArrangeOverride(Size finalSize)
        {
            // When MaxItems is zero or more and the child count is below it, the stock StackPanel
            // layout is used; at exactly MaxItems children the custom path still runs, with the
            // same visible result.
            if (MaxItems < 0 || VisualChildrenCount < MaxItems)
            {
                return base.ArrangeOverride(finalSize);
            }

            if (Orientation == Orientation.Horizontal)
            {
                // Children from index MaxItems on get an empty rect at the running offset, so they
                // are arranged but take no space.
                var used = InternalArrange(
                    (i, a, f) => i < MaxItems
                        ? new Rect(a, 0, f.DesiredSize.Width, finalSize.Height)
                        : new Rect(a, 0, 0, 0),
                    f => f.DesiredSize.Width);
                // The width used is the sum of desired widths over every child, hidden ones
                // included; collapsed children measure to zero, so only the first MaxItems add to
                // it.
                return new Size(used, finalSize.Height);
            }
            else
            {
                var used = InternalArrange(
                    (i, a, f) => i < MaxItems
                        ? new Rect(0, a, finalSize.Width, f.DesiredSize.Height)
                        : new Rect(0, a, 0, 0),
                    f => f.DesiredSize.Height);
                return new Size(finalSize.Width, used);
            }
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            // The base measure runs first so every child has a DesiredSize; the results are then
            // overwritten by a second Measure call per child.
            var result = base.MeasureOverride(constraint);
            if (MaxItems < 0 || VisualChildrenCount < MaxItems)
            {
                for (int i = 0; _IsLimited && i < Children.Count; i++)
                {
                    if (Children[i] is FrameworkElement element && element.Visibility == Visibility.Collapsed)
                    {
                        element.Visibility = Visibility.Visible;
                    }
                }

                _IsLimited = false;
                return result;
            }

            _IsLimited = true;

            if (Orientation == Orientation.Horizontal)
            {
                // Example: constraint width 300 with three children of desired width 100, 120 and
                // 90 and MaxItems 2 gives them 300, 200 and 0, and the panel reports width 220.
                return InternalMeasure(
                    constraint.Width,
                    (i, f) => i < MaxItems ? f.DesiredSize.Width : 0,
                    (i, f) => i < MaxItems ? f.DesiredSize.Height : 0,
                    (i, r) => i >= MaxItems ? new Size(0, 0) : new Size(r, constraint.Height),
                    (a, o) => new Size(a, o));
            }
            else
            {
                return InternalMeasure(
                    constraint.Height,
                    (i, f) => i < MaxItems ? f.DesiredSize.Height : 0,
                    (i, f) => i < MaxItems ? f.DesiredSize.Width : 0,
                    (i, r) => i >= MaxItems ? new Size(0, 0) : new Size(constraint.Width, r),
                    (a, o) => new Size(o, a));
            }
        }

        /// <summary>
        /// Method used to arrange the contents of the panel.
        /// </summary>
        /// <param name="rectAccessor">Parameter used to modify the <see cref="Rect" /> of the current element.</param>
        /// <param name="usedAreaAccessor">Parameter used to get the used area of the panel.</param>
        /// <returns>The used area of the panel.</returns>
        private double InternalArrange(Func<int, double, FrameworkElement, Rect> rectAccessor, Func<FrameworkElement, double> usedAreaAccessor)
        {
            var used = 0.0;
            // A child that is not a FrameworkElement is skipped by Arrange, but is still handed to
            // usedAreaAccessor, whose lambdas read DesiredSize from it.
            for (int i = 0; i < Children.Count; i++)
            {
                var element = Children[i] as FrameworkElement;
                element?.Arrange(rectAccessor(i, used, element));
                used += usedAreaAccessor(element);
            }

            return used;
        }

        /// <summary>
        /// Method used to measure the contents of the panel.
        /// </summary>
        /// <param name="maxArea">Parameter used to specify the max area of the panel.</param>
        /// <param name="areaAccessor">Parameter used to access the area of the current element.</param>
        /// <param name="otherAccessor">
        /// Parameter used to access the "other area" of the current element (width for horizontal,
        /// height for vertical).
        /// </param>
        /// <param name="availableSize">Parameter used to set the available size with the current area.</param>
        /// <param name="sizeCreator">Parameter used to create the returned <see cref="Size" />.</param>
        /// <returns>A <see cref="Size" /> that corresponds to the maximum area that the panel can use.</returns>
        private Size InternalMeasure(
            double maxArea,
            Func<int, FrameworkElement, double> areaAccessor,
            Func<int, FrameworkElement, double> otherAccessor,
            Func<int, double, Size> availableSize,
            Func<double, double, Size> sizeCreator)
        {
            var used = 0.0;
            var currentMaxArea = maxArea;
            var maxOther = 0.0;

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is FrameworkElement element)
                {
                    if (i >= MaxItems)
                    {
                        // Once the limit is reached the remaining budget drops to zero, so every
                        // later child is measured against an empty size.
                        currentMaxArea = 0.0;
                        // Setting Visibility inside measure changes each child's layout state, so
                        // this loop must stay in line with the index test in ArrangeOverride.
                        element.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        element.Visibility = Visibility.Visible;
                    }

                    element.Measure(availableSize(i, currentMaxArea));
                    var area = areaAccessor(i, element);
                    maxOther = Math.Max(maxOther, otherAccessor(i, element));
                    if (i < MaxItems)
                    {
                        // Only children within the limit take from the remaining space; the budget
                        // can go negative when children ask for more than the constraint.
                        currentMaxArea -= area;
                        used += area;
                    }
                }
            }

            return sizeCreator(used, maxOther);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Property used to retrieve the number of visual children that will be rendered in this panel.
        /// </summary>
        protected int InternalVisualChildrenCount => VisualChildrenCount >= MaxItems && MaxItems >= 0
                ? MaxItems
                : VisualChildrenCount;
        #endregion
    }
}
