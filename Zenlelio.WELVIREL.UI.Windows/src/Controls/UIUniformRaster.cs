/*
 * Arranges its children in a uniform grid whose column count aims at a square layout, limited by
 * the available width and MinColumnWidth, and fills cells row by row in child order.
 * MeasureOverride records the raw available size, turns unbounded star dimensions into zero,
 * assigns cells through GetColumnRowInfo, asks UIRaster for column and row sizes, then sums the
 * visible tracks as its desired size. The MeasureItems and GetColumnsAndRowsOfMeasuredItems
 * overrides adjust how UIRaster sizes items and tracks, applying the minimum sizes.
 * _LastAvailableSize carries the measure size over to the cell assignment. Two binding converters
 * expose the same column and row counting for use outside the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIUniformRaster : UIRaster
    {
        /// <summary>
        /// Tracks smaller than this, as well as infinite or NaN tracks, are left out of the desired
        /// size that MeasureOverride sums.
        /// </summary>
        private const double _MIN_VISIBLE_SIZE = 2.220446049250313e-16;

        /// <summary>
        /// Holds the raw size passed to the last MeasureOverride, before infinite values are
        /// replaced, for use by GetColumnRowInfo. It starts as Size.Empty, whose width is negative
        /// infinity, so before the first measure the column count is based on ActualWidth.
        /// </summary>
        private Size _LastAvailableSize = Size.Empty;

        /// <summary>
        /// The DependencyProperty define the minimum width of each column.
        /// </summary>
        public static readonly DependencyProperty MinColumnWidthProperty =
            DependencyProperty.Register("MinColumnWidth", typeof(double), typeof(UIUniformRaster),
                                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The DependencyProperty define the minimum height of each row.
        /// </summary>
        public static readonly DependencyProperty MinRowHeightProperty =
            DependencyProperty.Register("MinRowHeight", typeof(double), typeof(UIUniformRaster),
                                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Minimum width of each column.
        /// </summary>
        public double MinColumnWidth
        {
            get { return (double)GetValue(MinColumnWidthProperty); }
            set { SetValue(MinColumnWidthProperty, value); }
        }

        /// <summary>
        /// Minimum height of each row.
        /// </summary>
        public double MinRowHeight
        {
            get { return (double)GetValue(MinRowHeightProperty); }
            set { SetValue(MinRowHeightProperty, value); }
        }

        /// <inheritdoc />
        protected internal override void MeasureItems(System.Windows.FrameworkElement[] items,
                                                      ColumnRowInfo[] columnRowInfoCache, Size availableSize)
        {
            // Keeps a star, auto or finite column width as it is. Only an infinite pixel width is
            // replaced: by the available width split over the columns in use (highest LastColumn
            // plus one), or by MinColumnWidth when the width is unbounded too. For example, 300
            // available with LastColumn values up to 2 gives three columns of 100.
            GridLength columnWidth = ColumnWidth.IsStar || ColumnWidth.IsAuto ||
                                     double.IsInfinity(ColumnWidth.Value) == false
                                         ? ColumnWidth
                                         : double.IsInfinity(availableSize.Width) == false
                                             ? new GridLength(availableSize.Width / (columnRowInfoCache.Max(info => info.LastColumn) + 1))
                                             : new GridLength(MinColumnWidth);

            // Same choice for rows: an infinite pixel height becomes the available height divided
            // by the highest LastRow plus one, or MinRowHeight when the height is unbounded.
            GridLength rowHeight = RowHeight.IsStar || RowHeight.IsAuto || double.IsInfinity(RowHeight.Value) == false
                                       ? RowHeight
                                       : double.IsInfinity(availableSize.Height) == false
                                           ? new GridLength(availableSize.Height / (columnRowInfoCache.Max(info => info.LastRow) + 1))
                                           : new GridLength(MinRowHeight);

            int itemLength = items.Length;
            // Items and the cache are indexed in parallel, so the cache must hold at least one
            // entry per item, as GetColumnRowInfo produces.
            for (int index = 0; index < itemLength; index++)
            {
                MeasureItem(items[index], columnRowInfoCache[index], columnWidth, rowHeight, MinMaxMargin);
            }
        }

        /// <inheritdoc />
        protected internal override void GetColumnsAndRowsOfMeasuredItems(out double[] columns, out double[] rows, ColumnRowInfo[] columnRowInfo,
                                                                          FrameworkElement[] items, Thickness minMaxMargin, int maxColumns, int maxRows,
                                                                          GridLength columnWidth, GridLength rowHeight, Size availableSize,
                                                                          IReadOnlyList<IPair<byte, double>> resizableColumnIndexesWeightPairs)
        {
            // Raises a pixel width to at least MinColumnWidth before the base computes tracks; for
            // example, 40 becomes 60 when the minimum is 60. Star and auto widths are passed on
            // untouched.
            GridLength newColumnWidth = columnWidth.IsStar || columnWidth.IsAuto
                                            ? columnWidth
                                            : new GridLength(Math.Max(columnWidth.Value, MinColumnWidth));

            // Same floor for rows, using MinRowHeight.
            GridLength newRowHeight = rowHeight.IsStar || rowHeight.IsAuto
                                          ? rowHeight
                                          : new GridLength(Math.Max(rowHeight.Value, MinRowHeight));

            base.GetColumnsAndRowsOfMeasuredItems(out columns, out rows, columnRowInfo, items, minMaxMargin, maxColumns, maxRows,
                                                  newColumnWidth, newRowHeight, availableSize, resizableColumnIndexesWeightPairs);
        }

        /// <inheritdoc />
        protected internal override ColumnRowInfo[] GetColumnRowInfo(FrameworkElement[] items)
        {
            int numberOfItems = items.Length;
            // No items means no cells; the column count below is never computed for an empty
            // panel.
            if (numberOfItems == 0)
            {
                return Array.Empty<ColumnRowInfo>();
            }

            ColumnRowInfo[] info = new ColumnRowInfo[numberOfItems];

            // An unbounded measure width, or no measure yet, falls back to the current
            // ActualWidth.
            double width = double.IsInfinity(_LastAvailableSize.Width) ? this.ActualWidth : _LastAvailableSize.Width;
            int numberOfColumns = GetNumberOfColumns(width, MinColumnWidth, numberOfItems);

            for (int i = 0; i < numberOfItems; i++)
            {
                // Fills row by row. With 7 items, width 500 and MinColumnWidth 100,
                // GetNumberOfColumns gives min(floor(500/100)=5, ceil(sqrt 7)=3) = 3 columns, so
                // item 4 lands in column 1 of row 1.
                int column = i % numberOfColumns;
                int row = i / numberOfColumns;

                // The same column and row are passed for both ends, so each item is kept to the
                // single cell given by its index.
                info[i] = new ColumnRowInfo(column, column, row, row);
            }
            return info;
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Clears the column and row cache before each arrange, as MeasureOverride does before
            // measuring, so each pass starts from an empty cache.
            ResetColumnsAndRowsCache();
            return base.ArrangeOverride(finalSize);
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size availableSize)
        {
            // Stored before the substitution below, so GetColumnRowInfo still sees an unbounded
            // width and uses ActualWidth instead of zero.
            _LastAvailableSize = availableSize;

            // A star column cannot share out infinite space, so an unbounded width is measured as
            // zero; the same holds for star rows below.
            if (ColumnWidth.IsStar && double.IsInfinity(availableSize.Width))
            {
                availableSize.Width = 0;
            }
            if (RowHeight.IsStar && double.IsInfinity(availableSize.Height))
            {
                availableSize.Height = 0;
            }

            FrameworkElement[] items = InternalChildren.OfType<FrameworkElement>().ToArray();
            ColumnRowInfo[] columnRowInfo = GetColumnRowInfo(items);
            // The cache is cleared after the cell assignment is rebuilt, so GetColumnsAndRows
            // works from the new layout.
            ResetColumnsAndRowsCache();

            double[] columns;
            double[] rows;
            GetColumnsAndRows(out columns, out rows, availableSize, items, columnRowInfo, true);

            // The desired size adds up at most MaxColumns columns and MaxRows rows, skipping any
            // that are infinite, NaN or below _MIN_VISIBLE_SIZE; for example, columns 100, 100 and
            // infinity sum to 200.
            double maxWidth = columns.Take(MaxColumns).Where(w => !(double.IsInfinity(w) || double.IsNaN(w) || w < _MIN_VISIBLE_SIZE)).Sum();
            double maxHeight = rows.Take(MaxRows).Where(h => !(double.IsInfinity(h) || double.IsNaN(h) || h < _MIN_VISIBLE_SIZE)).Sum();

            return new Size(maxWidth, maxHeight);
        }

        private static int GetNumberOfColumns(double width, double minColumnWidth, int numberOfItems)
        {
            // The minimum is floored at 1 so that a zero minimum cannot divide by zero. The count
            // aims for a near-square grid, is capped by how many minimum-width columns fit, and is
            // never below one. Example: width 250, minimum 0 and 10 items give min(250,
            // ceil(3.16)=4) = 4; a width of 0 gives 0, which is raised to 1.
            int maxColumns = (int)Math.Floor(width / Math.Max(1, minColumnWidth));
            int itemSpaces = (int)Math.Ceiling(Math.Sqrt(numberOfItems));
            int columns = Math.Min(itemSpaces, maxColumns);
            return columns < 1 ? 1 : columns;
        }

        private static int GetNumberOfRows(double height, double minRowHeight, int numberOfItems, int numberOfColumns)
        {
            // Gives the rows the items need at the given column count, capped by how many
            // minimum-height rows fit, never below one; for example, 10 items in 4 columns need
            // ceil(2.5)=3 rows.
            int maxRows = (int)Math.Floor(height / Math.Max(1, minRowHeight));
            int itemSpaces = (int)Math.Ceiling((double)numberOfItems / (double)numberOfColumns);
            int rows = Math.Min(maxRows, itemSpaces);
            return rows < 1 ? 1 : rows;
        }

        #region Converter

        /// <summary>
        /// Binding converter that yields a row height from the item count (int), minimum column
        /// width, minimum row height, available width and available height (doubles), plus an
        /// optional Thickness margin at index 5.
        /// </summary>
        private class RowHeightCalculator : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Any missing, unset or wrongly typed value makes the binding keep its current
                // target value instead of failing.
                if (values == DependencyProperty.UnsetValue ||
                    values == null ||
                    values.Length < 5 ||
                    (values[4] is double)==false ||
                    (values[3] is double)==false ||
                    (values[2] is double)==false ||
                    (values[1] is double)==false ||
                    (values[0] is int)==false ||
                    values.Any(i=>i==DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }

                double availableHeight = (double)values[4];
                double availableWidth = (double)values[3];
                double minRowHeight = (double)values[2];
                double minColumnWidth = (double)values[1];
                int numberOfItems = (int)values[0];
                Thickness margin = (values.Length >= 6 && values[5] is Thickness) ? (Thickness)values[5] : new Thickness(0);

                double width = Math.Max(0.0, availableWidth - margin.Left - margin.Right);
                int maxColumns = GetNumberOfColumns(width, minColumnWidth, numberOfItems);

                double height = Math.Max(0.0, availableHeight - margin.Top - margin.Bottom);
                // Rows are additionally capped at the column count. Example with 10 items, 400 by
                // 300, both minimums 100 and no margin: 4 columns and min(3, 3) = 3 rows, so each
                // row is 300/3 = 100.
                int maxRows = Math.Min(GetNumberOfRows(height, minRowHeight, numberOfItems, maxColumns), maxColumns);
                return new GridLength(height / maxRows);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // Conversion only runs toward the target; writing back through this converter
                // throws.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Binding converter that yields a column width from the item count (int), minimum column
        /// width and available width (doubles), with an optional Thickness margin at index 3.
        /// </summary>
        private class ColumnWidthCalculator : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // At least four values are required, so the margin slot must be present, even
                // though a non-Thickness value there counts as no margin.
                if (values == DependencyProperty.UnsetValue ||
                    values == null ||
                    values.Length < 4 ||
                    (values[2] is double) == false ||
                    (values[1] is double) == false ||
                    (values[0] is int) == false ||
                    values.Any(i => i == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }

                double availableWidth = (double)values[2];
                double minColumnWidth = (double)values[1];
                int numberOfItems = (int)values[0];
                Thickness margin = (values.Length >= 3 && values[3] is Thickness) ? (Thickness)values[3] : new Thickness(0);

                // Example: 400 wide with a margin of 10 on the left and right leaves 380; with 10
                // items and minimum 100 the count is min(floor(3.8)=3, 4) = 3, giving about 126.67
                // per column.
                double width = Math.Max(0.0, availableWidth - margin.Left - margin.Right);
                int maxColumns = GetNumberOfColumns(width, minColumnWidth, numberOfItems);
                return new GridLength(width / maxColumns);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Each access creates a new converter instance; both properties are hidden from editor
        /// browsing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter RowHeightCalculatorConverter => new RowHeightCalculator();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter ColumnWidthCalculatorConverter => new ColumnWidthCalculator();

        #endregion
    }
}
