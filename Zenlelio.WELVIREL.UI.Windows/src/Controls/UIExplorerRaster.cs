/*
 * Lays out explorer children in a single column with one row each. Items with a negative row take
 * the first rows in item order, every other row is shifted down by their count, and RowSpan above
 * 1 throws. When the available height is finite, items are measured top to bottom, each offered
 * the height left after the items above it and an alignment gap from GetAlignmentRowHeight; an
 * infinite height uses the base measuring. The obsolete IsContentWithBorder attached property is
 * still registered in the static constructor, and its accessors reject a null element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public sealed class UIExplorerRaster : UIRaster
  {
    /// <summary>
    /// The field is assigned in the static constructor. AffectsParentMeasure makes a change
    /// re-measure the panel that holds the element.
    /// </summary>
    [Obsolete("This Attached Dependency Property is no longer necessary and supported. (Support ends with Version 14.00)")]
    public static readonly DependencyProperty IsContentWithBorderProperty;

    [Obsolete("This Attached Dependency Property Getter is no longer necessary and supported. (Support ends with Version 14.00)")]
    public static bool GetIsContentWithBorder(FrameworkElement element)
    {
      if (element == null)
      {
        throw new NullReferenceException("The passed parameter element was a null reference.");
      }

      return (bool)element.GetValue(IsContentWithBorderProperty);
    }

    [Obsolete("This Attached Dependency Property Setter is no longer necessary and supported. (Support ends with Version 14.00)")]
    public static void SetIsContentWithBorder(FrameworkElement element, bool value)
    {
      if (element == null)
      {
        throw new NullReferenceException("The passed parameter element was a null reference.");
      }

      element.SetValue(IsContentWithBorderProperty, value);
    }

    static UIExplorerRaster()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIExplorerRaster), new FrameworkPropertyMetadata(typeof(UIExplorerRaster)));

      IsContentWithBorderProperty = DependencyProperty.RegisterAttached("IsContentWithBorder", typeof(bool), typeof(UIExplorerRaster), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
    }

    protected internal override void MeasureItems(FrameworkElement[] items, ColumnRowInfo[] columnRowInfoCache, Size availableSize)
    {
      // With unbounded height there is no remaining height to share out, so the base measuring is
      // used.
      if (Double.IsPositiveInfinity(availableSize.Height))
      {
        base.MeasureItems(items, columnRowInfoCache, availableSize);
        return;
      }

      double firstRowMargin = 0;

      var length = columnRowInfoCache.Length;
      var columnLength = ColumnWidth;

      // A star column width splits the available width evenly over the columns up to the highest
      // LastColumn. Rows built by this class's GetColumnRowInfo all end at column 0, which gives
      // the full width.
      if (ColumnWidth.IsStar)
      {
        var maxColumn = 0;

        for (var i = 0; i < length; ++i)
        {
          var column = columnRowInfoCache[i].LastColumn;
          if (column > maxColumn)
          {
            maxColumn = column;
          }
        }

        columnLength = new GridLength(availableSize.Width / (maxColumn + 1));
      }

      // Despite its name, this sums heights: the gaps plus the desired heights of the items
      // measured so far. It is the y offset handed to GetAlignmentRowHeight.
      var usedWidth = 0d;

      // This is the height still free for the items not yet measured.
      var englishHeight = availableSize.Height;

      length = items.Length;

      for (var i = 0; i < length; i++)
      {
        // Example: with 10.3 used so far and no top margin on the next row, the gap is 0.7, so the
        // item starts on a whole pixel. The free height shrinks by the gap but never below 0.
        var rowMargin = GetAlignmentRowHeight(items, columnRowInfoCache, i, 0, firstRowMargin, usedWidth);
        englishHeight = Math.Max(0, englishHeight - rowMargin);
        usedWidth += rowMargin;

        var itemHeight = new GridLength(englishHeight);
        // Each item is offered all of the remaining height. Its desired height is then taken from
        // the remaining height and added to the running offset.
        MeasureItem(items[i], columnRowInfoCache[i], columnLength, itemHeight, MinMaxMargin, preCalculatedWidth: false);

        usedWidth += items[i].DesiredSize.Height;
        englishHeight -= items[i].DesiredSize.Height;
      }
    }

    protected internal override ColumnRowInfo[] GetColumnRowInfo(FrameworkElement[] items)
    {
      var noItems = items.Length;
      if (noItems == 0) { return new ColumnRowInfo[0]; }

      var rows = new int[noItems];
      var noUnmapped = 0;
      for (int i = 0; i < noItems; i++)
      {
        FrameworkElement item = items[i];

        // Only single-row items are supported, so a span above 1 throws.
        if (GetRowSpan(item) > 1)
        {
          throw new Exception("RowSpan property is not supported in UIExplorerRaster.");
        }

        var rowPos = GetRow(item);
        rows[i] = rowPos;

        if (rowPos < 0)
        {
          noUnmapped++;
        }
      }

      // Map unmapped items from the end
      int unmapped = 0;
      var infos = new ColumnRowInfo[noItems];
      for (int i = 0; i < noItems; i++)
      {
        var rowpos = rows[i];

        if (rowpos < 0)
        {
          // Items with a negative row fill rows 0, 1, 2 and onward in item order, always in column
          // 0.
          infos[i] = new ColumnRowInfo(0, 0, unmapped, unmapped);
          unmapped++;
          continue;
        }

        // Example: rows -1, 0, -1, 2 become 0, 2, 1, 4. A result at or past MaxRows gives the
        // empty range 0 to -1.
        var firstRowNo = rowpos + noUnmapped;

        infos[i] = firstRowNo >= MaxRows ? new ColumnRowInfo(0, 0, 0, -1) : new ColumnRowInfo(0, 0, firstRowNo, firstRowNo);
      }
      return infos;
    }

    /// <summary>
    /// The gap before item i is firstRowMargin when i is firstVisibleRowIndex. Otherwise it is the
    /// distance from y up to the next whole number, minus the largest top margin of items whose
    /// FirstRow equals i, floored at 0. Example: y of 10.3 with a top margin of 0.5 gives 0.2, and
    /// with a top margin of 2 gives 0.
    /// </summary>
    private double GetAlignmentRowHeight(FrameworkElement[] items, ColumnRowInfo[] columnRowInfo, int i, int firstVisibleRowIndex, double firstRowMargin, double y)
    {
      double rowMargin;

      if (i == firstVisibleRowIndex)
      {
        rowMargin = firstRowMargin;
      }
      else
      {
        // A fraction of 1E-3 or less is left as it is instead of being turned into the rest up to
        // 1.
        rowMargin = y % 1;

        if (rowMargin > 1E-3)
        {
          rowMargin = 1 - rowMargin;
        }

        var columnCount = columnRowInfo.Length;
        // Starting at double.MinValue marks that no item begins on row i; in that case no margin
        // is subtracted.
        var rowMaxMargin = double.MinValue;
        for (int j = 0; j < columnCount; j++)
        {
          if (columnRowInfo[j].FirstRow != i) { continue; }

          var item = items[j];
          var itemMargin = item.Margin.Top;

          if (DoubleFloatHelpers.Compare(rowMaxMargin, itemMargin) >= 0) { continue; }

          rowMaxMargin = itemMargin;
        }

        if (!DoubleFloatHelpers.Equals(rowMaxMargin, double.MinValue))
        {
          rowMargin -= rowMaxMargin;
        }

        // Values below a tiny positive threshold, including negatives, become 0.
        if (rowMargin < 2.220446049250313E-16)
        {
          rowMargin = 0;
        }
      }

      return rowMargin;
    }

    public enum ExplorerSpacing
    {
      Margin,
      MinMaxMargin
    }
  }
}
