/*
 * Lays out the visible children as a uniform grid. It fits as many equal-width columns as the
 * minimum item width allows, and every row is as tall as the tallest child. Both layout passes
 * build a GridSettings from the current size and MinItemWidth, then pass it with the children to
 * the static MeasureChildren and ArrangeChildren. GridSettings counts visible children from their
 * DesiredSize when its row count is asked for, so that count is only correct after the children
 * have been measured. With an unbounded width the grid becomes a single row that never wraps.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <inheritdoc />
    internal class AvailableSoftwarePanel : Panel
    {
        #region Members

        private double _MinItemWidth;

        #endregion

        #region Properties

        public double MinItemWidth
        {
            get => _MinItemWidth;
            set
            {
                _MinItemWidth = value;
                // Requests a new layout so the column count and column width are recomputed from
                // the new minimum.
                InvalidateVisual();
            }
        }

        #endregion

        #region MatchItemPanel

        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected override Size MeasureOverride(Size availableSize)
        {
            // A fresh GridSettings is built for each pass because the column count and width
            // depend on the size offered in that pass.
            return MeasureChildren(new GridSettings(InternalChildren, availableSize, MinItemWidth), InternalChildren, availableSize);
        }

        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected override Size ArrangeOverride(Size finalSize)
        {
            return ArrangeChildren(new GridSettings(InternalChildren, finalSize, MinItemWidth), InternalChildren, finalSize);
        }

        /// <summary>
        /// Check children
        /// </summary>
        internal static Size MeasureChildren(GridSettings gridSettings, ICollection internalChildren, Size availableSize)
        {
            var count = 0;
            var itemHeight = 0d;

            var maximumHeight = 0d;

            foreach (UIElement child in internalChildren)
            {
                // Every child is measured at one column's width and the full available height,
                // including collapsed ones; only visible children with a non-zero desired width
                // and height count toward the grid.
                child.Measure(new Size(gridSettings.ColumnWidth, availableSize.Height));
                if ((child.Visibility != Visibility.Collapsed) && (child.DesiredSize.Width > 0) && (child.DesiredSize.Height > 0))
                {
                    maximumHeight = Math.Max(maximumHeight, child.DesiredSize.Height);
                    count++;
                }
            }

            // With unbounded columns the panel is as wide as all counted items side by side;
            // otherwise it fills its column count, e.g. 4 columns of 150 give 600 even with only
            // two items.
            var totalWidth = double.IsInfinity(gridSettings.ColumnCount) ? gridSettings.ColumnWidth * count : gridSettings.ColumnWidth * gridSettings.ColumnCount;
            itemHeight = maximumHeight;
            // The row count is taken after the loop because GridSettings counts items from
            // DesiredSize, which the Measure calls above have just set; e.g. 5 items in 4 columns
            // give 2 rows, each as tall as the tallest child.
            var totalHeight = (itemHeight * gridSettings.CalculateRowCount());

            return new Size(totalWidth, totalHeight);
        }

        /// <summary>
        /// Check children
        /// </summary>
        internal static Size ArrangeChildren(GridSettings gridSettings, ICollection internalChildren, Size finalSize)
        {
            var itemWidth = gridSettings.ColumnWidth;
            var rowCount = gridSettings.CalculateRowCount();
            // Rows split the final height evenly instead of reusing the measured tallest height,
            // and zero rows give an item height of zero.
            var itemHeight = rowCount > 0 ? finalSize.Height / rowCount : 0d;

            // For unbounded columns this stays infinite, which turns off the wrapping check below.
            var maximumWidth = double.IsInfinity(gridSettings.ColumnCount) ? gridSettings.ColumnCount : gridSettings.ColumnWidth * gridSettings.ColumnCount;
            var height = 0d;
            var width = 0d;

            foreach (UIElement child in internalChildren)
            {
                if ((child.Visibility != Visibility.Collapsed) && (child.DesiredSize.Width >= 2.220446049250313e-16) && (child.DesiredSize.Height >= 2.220446049250313e-16))
                {
                    // Wraps once the next x position reaches the row width: with 4 columns of 150,
                    // the fifth item would start at x 600, so it moves to x 0 one row down.
                    if (!double.IsInfinity(maximumWidth) && (width >= maximumWidth))
                    {
                        width = 0;
                        height += itemHeight;
                    }

                    child.Arrange(new Rect(width, height, gridSettings.ColumnWidth, itemHeight));
                    width += itemWidth;
                }
            }

            var totalWidth = 0.0d;
            var totalHeight = 0.0d;

            // An empty panel reports zero size; otherwise the height ends at the bottom of the
            // last row placed.
            if (internalChildren.Count > 0)
            {
                totalWidth = gridSettings.ColumnCount * itemWidth;
                totalHeight = height + itemHeight;
            }

            return new Size(totalWidth , totalHeight);
        }

        #endregion

        #region Helpers

        private static double CalculateItemWidth(double panelWidth, double minItemWidth)
        {
            // There is always at least one column, even when the panel is narrower than the
            // minimum, and the width is spread evenly: 600 wide at minimum 150 gives 4 columns of
            // 150, while 100 wide gives one column of 100.
            var columnCount = Math.Max(1, Math.Floor(panelWidth / minItemWidth));
            var itemWidth = panelWidth / columnCount;
            return itemWidth;
        }

        #endregion

        #region Hilfsklassen

        /// <summary>
        /// Holds the column count and column width for one layout pass, plus the child collection
        /// that its row count is derived from.
        /// </summary>
        internal class GridSettings
        {
            private readonly ICollection _InternalChildren;

            public GridSettings(ICollection internalChildren, Size availableSize, double minItemWidth)
            {
                // An infinite width is replaced by double.MaxValue to keep the division in
                // CalculateItemWidth finite, while the column count itself is still marked
                // infinite.
                var panelWidth = double.IsInfinity(availableSize.Width) ? double.MaxValue : availableSize.Width;
                var itemWidth = CalculateItemWidth(panelWidth, minItemWidth);
                // A zero or negative width falls back to a single column.
                var columnCount = double.IsInfinity(availableSize.Width) ? double.PositiveInfinity : (panelWidth > 0 ? Math.Floor(panelWidth / itemWidth) : 1);

                _InternalChildren = internalChildren;
                ColumnCount = columnCount;
                ColumnWidth = itemWidth;
            }

            /// <summary>
            /// Calculates the row count.
            /// </summary>
            public double CalculateRowCount()
            {
                var objectCount = CountVisibleItems();

                // Unbounded columns mean a single row; otherwise the count rounds up, e.g. 5 items
                // in 4 columns give 2 rows.
                var rowCount = double.IsInfinity(ColumnCount) ? 1 : Math.Ceiling(objectCount / ColumnCount);
                // With no visible items the count is forced to 0, in the unbounded case as well.
                rowCount = objectCount == 0 ? 0 : rowCount;

                return rowCount;
            }

            /// <summary>
            /// Determine the number of visible controls
            /// </summary>
            private int CountVisibleItems()
            {
                var objectCount = 0;

                foreach (UIElement child in _InternalChildren)
                {
                    // This is the same visibility rule MeasureChildren uses, so both agree on
                    // which children take up a cell.
                    if ((child.Visibility != Visibility.Collapsed) && (child.DesiredSize.Width > 0) && (child.DesiredSize.Height > 0))
                    {
                        objectCount++;
                    }
                }

                return objectCount;
            }

            #region Properties

            public double ColumnCount { get; }

            public double ColumnWidth { get; }

            #endregion
        }

        #endregion
    }
}
