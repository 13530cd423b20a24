/*
 * Assigns every editor child a column range and a row range for the raster. Row and column come
 * from the raster's own values, and a negative row-plus-span marks an item as unmapped. For an
 * unmapped item, Grid values are used unless both are set locally, and otherwise defaults apply.
 * Unmapped items take the top rows in order, every other row is shifted down by their count, and
 * the ranges are clipped to MaxColumns and MaxRows.
 */
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public sealed class UIEditorRaster : UIRaster
  {
    static UIEditorRaster()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIEditorRaster), new FrameworkPropertyMetadata(typeof(UIEditorRaster)));
    }

    protected internal override ColumnRowInfo[] GetColumnRowInfo(FrameworkElement[] items)
    {
      int noItems = items.Length;
      if (noItems == 0) { return new ColumnRowInfo[0]; }

      var rows    = new int[noItems];
      var rowSpan = new int[noItems];
      var cols    = new int[noItems];
      var colSpan = new int[noItems];
      int noUnmapped   = 0;
      int noMapped = 0;
      for (int i = 0; i < noItems; i++)
      {
        FrameworkElement item = items[i];

        int rowNo = GetRow(item);
        var rs = GetRowSpan(item);

        // For an unmapped row, the Grid values replace the raster values unless Grid.Row and
        // Grid.RowSpan are both set locally; in that case the row stays unmapped for now.
        if (rowNo + rs < 0)
        {
          if (DependencyPropertyHelper.GetValueSource(item, Grid.RowProperty).BaseValueSource != BaseValueSource.Local || DependencyPropertyHelper.GetValueSource(item, Grid.RowSpanProperty).BaseValueSource != BaseValueSource.Local)
          {
            rowNo = Grid.GetRow(item);
            rs = Grid.GetRowSpan(item);
          }
        }
        else
        {
          // For a mapped row, a negative row is clamped to 0 and a span below 1 is raised to 1.
          if (rowNo < 0) { rowNo = 0; }
          if (rs < 1) { rs = 1; }
        }

        int colNo = GetColumn(item);
        var cs = GetColumnSpan(item);

        if (colNo + cs < 0)
        {
          if (DependencyPropertyHelper.GetValueSource(item, Grid.ColumnProperty).BaseValueSource != BaseValueSource.Local || DependencyPropertyHelper.GetValueSource(item, Grid.ColumnSpanProperty).BaseValueSource != BaseValueSource.Local)
          {
            colNo = Grid.GetColumn(item);
            cs = Grid.GetColumnSpan(item);

            if (rowNo + rs < 0)
            {
              // unmapped Root item must be always placed in a new row at the beginning
              rowNo = 0;
              rs = 1;
            }
          }
          else if (rowNo + rs < 0)
          {
            // When both row and column are unmapped and the Grid column is set locally, the item
            // spans columns 0 to 11 and its row stays unmapped.
            colNo = 0;
            cs = 12;
          }
          else
          {
            // When the row is mapped, the column falls back to 0 with span 1.
            colNo = 0;
            cs = 1;
          }
        }
        else
        {
          if (colNo < 0) { colNo = 0; }
          if (cs < 1) { cs = 1; }
          if (rowNo + rs < 0)
          {
            // unmapped Root item must be always placed in a new row at the beginning
            rowNo = 0;
            rs = 1;
          }
        }

        // Counts the items still unmapped after the fallbacks. Entries with span -1000 are
        // excluded here because they are handled separately below.
        if (rs != -1000 && rowNo + rs < 0)
          noUnmapped++;

        rows[i] = rowNo;
        rowSpan[i] = rs;
        cols[i] = colNo;
        colSpan[i] = cs;
      }

      // Map unmapped items from the end
      int unmapped = 0;
      int mapped = noUnmapped + noMapped;
      var infos = new ColumnRowInfo[noItems];
      for (int i = 0; i < noItems; i++)
      {
        int columnPos = cols[i];
        int lastColNo;

        // A start column at or past MaxColumns yields the empty column range 0 to -1.
        if (columnPos >= MaxColumns) // ColumnSpan beyond MaxColumns (userError)
        {
          columnPos = 0;
          lastColNo = -1;
        }
        else
        {
          lastColNo = columnPos + colSpan[i] - 1;
          if (lastColNo >= MaxColumns)
          {
            lastColNo = MaxColumns - 1;
          }
        }

        // RootNode
        if (rowSpan[i] == -1000)
        {
          // Entries with row span -1000 sit on row noUnmapped, the first row after the unmapped
          // ones.
          infos[i] = new ColumnRowInfo(columnPos, lastColNo, noUnmapped, noUnmapped);
          continue;
        }

        int rowNo = rows[i];
        int rs = rowSpan[i];

        // unmapped if rowNo + rs < 0
        if (rowNo + rs < 0)
        {
          // Unmapped items fill rows 0, 1, 2 and onward in item order.
          infos[i] = new ColumnRowInfo(columnPos, lastColNo, unmapped, unmapped);
          unmapped++;
          continue;
        }

        // Example: with two unmapped items, an item at row 1 with span 2 covers rows 3 to 4, and
        // with MaxRows 4 it is clipped to row 3. A start at or past MaxRows gives the empty range
        // 0 to -1.
        int firstRowNo = rowNo + mapped;

        if (firstRowNo >= MaxRows)
        {
          infos[i] = new ColumnRowInfo(columnPos, lastColNo, 0, -1);
        }
        else
        {
          int lastRowNo = firstRowNo + rs - 1;
          infos[i] = lastRowNo >= MaxRows ? new ColumnRowInfo(columnPos, lastColNo, firstRowNo, MaxRows - 1) : new ColumnRowInfo(columnPos, lastColNo, firstRowNo, lastRowNo);
        }
      }
      return infos;
    }

    public enum EditorSpacing
    {
      Margin,
      MinMaxMargin
    }
  }
}
