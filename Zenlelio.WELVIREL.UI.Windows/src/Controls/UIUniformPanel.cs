/*
 * Places children in one row of equal cells sized to the widest and tallest counted child, and
 * raises events when the measured height turns zero or non-zero. Children that are Hidden or
 * measure zero wide are not counted and get an empty rectangle. Arrange reads the system DPI,
 * works in device pixels, rounds cell widths up to whole pixels and spreads the rounding
 * difference one pixel at a time over cells before converting back. _OldSize is the only state
 * carried between passes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using System;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// UIUniformPanel will place all its children, sized to 
    /// the dimensions of the largest child.  UniformPanel can be 
    /// arranged horizontally / vertically.
    /// </summary>

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UIUniformPanel : Panel
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public delegate void ItemsVisibleEventHandler(object sender, ItemsVisibleEventArgs e);
        public event ItemsVisibleEventHandler GotDimension;
        public event ItemsVisibleEventHandler LostDimension;

        /// <summary>
        /// Desired size from the previous measure. Its height decides whether GotDimension or
        /// LostDimension fires.
        /// </summary>
        private Size _OldSize;

        protected override Size MeasureOverride(Size availableSize)
        {
            Size maxSize = new Size();
            Size desiredSize = new Size();
            double count = InternalChildren.Count;

            double itemWidth = 0;
            double itemHeight = 0;

            // The foreach casts, so every child must be a FrameworkElement. Only Hidden is
            // excluded up front; Collapsed children measure zero wide and drop out through the
            // width test.
            foreach (FrameworkElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Hidden)
                    count--; //dont count hidden items
                else
                {
                    child.Measure(availableSize);
                    itemWidth = child.DesiredSize.Width;
                    itemHeight = child.DesiredSize.Height;

                    // Height is taken before the zero-width test, so a zero-wide child can still
                    // set the row height.
                    if (itemHeight > maxSize.Height)
                        maxSize.Height = itemHeight;

                    if (Math.Abs(itemWidth) < double.Epsilon)
                    {
                        count--; //dont count 0-size width items
                        continue;
                    }
                    else
                    {
                        if (AreItemsSpreadToSpace)
                        {
                            // The width is divided by the count as reduced so far, not by the
                            // final number of cells.
                            child.Measure(new Size(availableSize.Width / count, availableSize.Height));
                            itemWidth = child.DesiredSize.Width;
                        }
                    }

                    if (itemWidth > maxSize.Width)
                        maxSize.Width = itemWidth;
                }
            }

            // Example: children measuring 40, 0 and 70 wide give two cells of 70, for a desired
            // width of 140.
            desiredSize.Width += maxSize.Width * count;
            desiredSize.Height = Math.Max(desiredSize.Height, maxSize.Height);

            // LostDimension fires when the height drops from positive to zero, and GotDimension
            // when it rises from zero. The argument tells whether any child was counted.
            if (_OldSize.Height > 0 && Math.Abs(desiredSize.Height) < double.Epsilon)
            {
                RaiseLostDimensionEvent(count > 0);
                _OldSize = desiredSize;
                return desiredSize;
            }

            if (_OldSize.Height < double.Epsilon && Math.Abs(desiredSize.Height) > 0)
                RaiseGotDimensionEvent(count > 0);

            _OldSize = desiredSize;
            return desiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            float dpiX;
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                dpiX = g.DpiX;
            // The DPI comes from a screen device context, so for example a system DPI of 144 gives
            // a factor of 1.5.
            double factor = (dpiX / 96.0);

            Size _desiredSize = new Size(finalSize.Width * factor, finalSize.Height * factor);
            // Children that are not Hidden and have a positive desired width. This count is the
            // number of cells Arrange divides the width among.
            var InternalChildrenVisible = InternalChildren.Cast<FrameworkElement>().Where(ic => (ic.Visibility != Visibility.Hidden) && ic.DesiredSize.Width > 0);
            var InternalChildrenVisibleCount = InternalChildrenVisible.Count();

            // Infinite or NaN sizes become zero, so the rounding in Arrange works on finite
            // values.
            Size panelSize = new Size(double.IsInfinity(_desiredSize.Width) || double.IsNaN(_desiredSize.Width) ? 0 : _desiredSize.Width, double.IsInfinity(_desiredSize.Height) || double.IsNaN(_desiredSize.Height) ? 0 : _desiredSize.Height);
            Size itemSize = new Size();

            foreach (FrameworkElement child in InternalChildren)
            {
                var itemWidth = child.DesiredSize.Width * factor;
                var itemHeight = child.DesiredSize.Height * factor;

                if ((child.Visibility == Visibility.Hidden) 
                    || (itemWidth < double.Epsilon) 
                    || (Math.Abs(itemWidth) < double.Epsilon))
                    continue;

                if (itemWidth > itemSize.Width)
                    itemSize.Width = itemWidth;
                if (itemHeight > itemSize.Height)
                    itemSize.Height = itemHeight;
            }

            return Arrange(itemSize, panelSize, InternalChildrenVisibleCount, factor);
        }

        /// <summary>
        /// itemSize and panelSize arrive multiplied by factor, and each rectangle and the result
        /// are divided by it again. Derived classes can override this to lay out differently.
        /// </summary>
        protected virtual Size Arrange(Size itemSize, Size panelSize, int noOfItems, double factor)
        {
            // Holds the total row width in pixels, the cell width times the number of cells.
            int columns = (int)Math.Ceiling(itemSize.Width * noOfItems);

            int extraSpace = 0;
            int gapItemCounter = 0;
            int gapItemCounterRemaining = 0;

            Size retVal = new Size();
            double offsetX = 0;
            double offsetY = 0;

            if (columns > 0 && !double.IsNaN(panelSize.Width))
            {
                if (panelSize.Width > columns)
                {
                    itemSize.Width = Math.Ceiling(panelSize.Width / noOfItems);
                }

                retVal.Width = Math.Ceiling(Math.Max(columns, panelSize.Width));
                columns = (int)Math.Ceiling(itemSize.Width * noOfItems);
                // Example at factor 1: a 301-pixel panel with three 50-pixel cells makes each cell
                // ceil(100.33) = 101 wide, columns 303 and extraSpace -2.
                extraSpace = (columns == 0) ? 0 : (int)(retVal.Width - columns);
            }

            if (itemSize.Height > 0 && !double.IsNaN(panelSize.Height))
            {
                if (panelSize.Height > itemSize.Height)
                    itemSize.Height = panelSize.Height;

                retVal.Height = Math.Ceiling(Math.Max(itemSize.Height, panelSize.Height));
            }

            if (extraSpace != 0)
            {
                gapItemCounterRemaining = extraSpace;
                // Every gapItemCounter-th child gets one pixel more or less until extraSpace is
                // used up. In the example 3 / 2 = 1, so the first two cells shrink to 100 and the
                // third stays 101, for 301 in all.
                gapItemCounter = noOfItems / Math.Abs(extraSpace);
            }

            double extraSpc = panelSize.Width - columns;

            for (int i = 0; i < InternalChildren.Count; i++)
            {
                if (InternalChildren[i].Visibility == Visibility.Hidden || ((FrameworkElement)InternalChildren[i]).DesiredSize.Width < double.Epsilon)                
                {
                    // Skipped children are still arranged, at the current offset with no size, so
                    // they take no room in the row.
                    InternalChildren[i].Arrange(new Rect(offsetX, offsetY, 0, 0));
                    continue;
                }

                int extraWidth = 0;
                // i counts all children, skipped ones included, so skipped children shift which
                // cells receive the adjusted pixel.
                if (false == IsGapNotSpreadToItems && extraSpace != 0 &&
                    gapItemCounterRemaining != 0 && gapItemCounter > 0 && i % gapItemCounter == gapItemCounter - 1)
                {
                    extraWidth = extraSpace < 0 ? -1 : 1;
                    gapItemCounterRemaining = gapItemCounterRemaining < 0 ? gapItemCounterRemaining + 1 : gapItemCounterRemaining - 1;
                }
                var childWidth = (itemSize.Width + extraWidth) / factor;
                if (i == 0 && extraSpc > 0)
                    childWidth += extraSpc;

                InternalChildren[i].Arrange(
                                        new Rect(offsetX, offsetY, 
                                                childWidth, itemSize.Height / factor)
                                        );
                offsetX += childWidth;
            }

            return new Size(retVal.Width / factor, retVal.Height / factor);
        }

        private void RaiseGotDimensionEvent(bool areItemsVisible)
        {
            if (GotDimension != null)
                GotDimension(this, new ItemsVisibleEventArgs(areItemsVisible));
        }

        private void RaiseLostDimensionEvent(bool areItemsVisible)
        {
            if (LostDimension != null)
                LostDimension(this, new ItemsVisibleEventArgs(areItemsVisible));
        }

        /// <summary>
        /// When true, arrange keeps every cell at the rounded-up width instead of spreading the
        /// pixel difference.
        /// </summary>
        public bool IsGapNotSpreadToItems { get; set; }
        /// <summary>
        /// When true, measure measures each child again with the available width divided by the
        /// running cell count.
        /// </summary>
        public bool AreItemsSpreadToSpace { get; set; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ItemsVisibleEventArgs : EventArgs
    {
        public ItemsVisibleEventArgs(bool areItemsVisible)
        {
            AreItemsVisible = areItemsVisible;
        }

        /// <summary>
        /// True when at least one child was counted as a cell in the measure that raised the event.
        /// </summary>
        public bool AreItemsVisible { get; }
    }
}
