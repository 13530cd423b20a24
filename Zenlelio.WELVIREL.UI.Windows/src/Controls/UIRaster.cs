using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Design;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System.Collections;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// A base class used inside the different panels which uses three settings for columns and rows on when arranging the children items: Absolute (exact pixel width/height), Auto (width/height of the item) and Star (control width/height divided by the total amount of columns/rows).
	/// Have also additional properties for each children: Column, ColumnSpan, Row and RowSpan.
	/// </summary>
	/// <remarks>Similar to Grid control component of WPF, except that each child could be placed manually on arrange based on its Row and Column, and especially there is no limitation of amount of rows and/or columns.</remarks>
	public abstract class UIRaster : Panel
	{
		/// <summary>
		/// Column attached property to set for children items used to calculate their location.
		/// </summary>
		public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(UIRaster), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure, null, CoerceColumn));

		/// <summary>
		/// ColumnSpan attached property to set for children items used to calculate their location.
		/// </summary>
		public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(UIRaster), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure, null, CoerceColumnSpan));

		/// <summary>
		/// Width of a column (column spacing).
		/// </summary>
		internal static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(GridLength), typeof(UIRaster), new FrameworkPropertyMetadata(GridLength.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure));

		/// <summary>
		/// Indexes of resizable columns.
		/// If null or no index is set, then no any column would be resizable.
		/// </summary>
		public static readonly DependencyProperty ResizableColumnIndexesProperty = DependencyProperty.Register("ResizableColumnIndexes", typeof(IEnumerable<byte>), typeof(UIRaster), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

		internal static readonly DependencyProperty MaxColumnsProperty = DependencyProperty.Register("MaxColumns", typeof(byte), typeof(UIRaster), new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.AffectsMeasure));

		internal static readonly DependencyProperty MaxRowsProperty = DependencyProperty.Register("MaxRows", typeof(byte), typeof(UIRaster), new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.AffectsMeasure));

		internal static readonly DependencyProperty MinColumnsProperty = DependencyProperty.Register("MinColumns", typeof(byte), typeof(UIRaster), new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.AffectsMeasure));

		internal static readonly DependencyProperty MinMaxMarginProperty = DependencyProperty.Register("MinMaxMargin", typeof(Thickness), typeof(UIRaster), new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsMeasure));

		internal static readonly DependencyProperty MinRowsProperty = DependencyProperty.Register("MinRows", typeof(byte), typeof(UIRaster), new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.AffectsMeasure));

		/// <summary>
		/// Row attached property to set for children items used to calculate their location.
		/// </summary>
		public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(UIRaster), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure, null, CoerceRow));

		/// <summary>
		/// Height of a row (row spacing).
		/// </summary>
		internal static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight", typeof(GridLength), typeof(UIRaster), new FrameworkPropertyMetadata(GridLength.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure));

		/// <summary>
		/// RowSpan attached property to set for children items used to calculate their location.
		/// </summary>
		public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(UIRaster), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure, null, CoerceRowSpan));

		/// <summary>
		/// Padding of the panel.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(UIRaster), new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsMeasure));

		public static readonly DependencyProperty ForceMeasure = DependencyProperty.RegisterAttached("ForceMeasure", typeof(bool), typeof(UIRaster), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

		#region Properties

		#region Attached Properties

		#region Column/ColumnSpan

		/// <summary>
		/// The column in which this element is positioned, as determined by the Grid object.
		/// If not specified -1, then all items would be filled.
		/// </summary>
		/// <param name="element">The item where Column attached property is set.</param>
		public static int GetColumn(FrameworkElement element)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			return (int)element.GetValue(ColumnProperty);
		}

		public static void SetColumn(FrameworkElement element, int value)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			element.SetValue(ColumnProperty, value);
		}

		public static int GetColumnSpan(FrameworkElement element)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			return (int)element.GetValue(ColumnSpanProperty);
		}

		public static void SetColumnSpan(FrameworkElement element, int value)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			element.SetValue(ColumnSpanProperty, value);
		}

		#endregion Column/ColumnSpan

		#region Row/RowSpan

		/// <summary>
		/// The row in which this element is positioned, as determined by the Grid object.
		/// If not specified -1, then all items would be filled.
		/// </summary>
		/// <param name="element">The item where Row attached property is set.</param>
		public static int GetRow(FrameworkElement element)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			return (int)element.GetValue(RowProperty);
		}

		public static void SetRow(FrameworkElement element, int value)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			element.SetValue(RowProperty, value);
		}

		public static int GetRowSpan(FrameworkElement element)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			return (int)element.GetValue(RowSpanProperty);
		}

		public static void SetRowSpan(FrameworkElement element, int value)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			element.SetValue(RowSpanProperty, value);
		}

		#endregion Row/RowSpan

		#endregion Attached Properties

		#region Columns/Rows settings

		/// <summary>
		/// Gets or sets the width of the column.
		/// </summary>
		/// <value>The column width.</value>
		[Category("UI"), Description("Gets or sets the width of the column.")]
		internal GridLength ColumnWidth
		{
			get => (GridLength)GetValue(ColumnWidthProperty);
			set => SetValue(ColumnWidthProperty, value);
		}

		/// <summary>
		/// Gets or sets the collection of resizable columns indexes.
		/// </summary>
		[Category("UI"), Description("Gets or sets the collection of resizable columns indexes."), TypeConverter(typeof(ResizableColumnIndexesTypeConverter))]
		public IEnumerable<byte> ResizableColumnIndexes
		{
			get => (IEnumerable<byte>)GetValue(ResizableColumnIndexesProperty);
			set => SetValue(ResizableColumnIndexesProperty, value);
		}

		/// <summary>
		/// Gets or sets the maximum number of columns.
		/// </summary>
		/// <value>The maximum number of columns.</value>
		[Category("UI"), Description("Gets or sets the maximum number of columns.")]
		internal byte MaxColumns
		{
			get => (byte)GetValue(MaxColumnsProperty);
			set => SetValue(MaxColumnsProperty, value);
		}

		/// <summary>
		/// Gets or sets the maximum number of rows.
		/// </summary>
		/// <value>The maximum number of rows.</value>
		[Category("UI"), Description("Gets or sets the maximum number of rows.")]
		internal byte MaxRows
		{
			get => (byte)GetValue(MaxRowsProperty);
			set => SetValue(MaxRowsProperty, value);
		}

		/// <summary>
		/// Gets or sets the minimum number of columns.
		/// </summary>
		/// <value>The minimum number of columns.</value>
		[Category("UI"), Description("Gets or sets the minimum number of columns.")]
		internal byte MinColumns
		{
			get => (byte)GetValue(MinColumnsProperty);
			set => SetValue(MinColumnsProperty, value);
		}

		/// <summary>
		/// Gets the margin of the first and last row and column in panel.
		/// </summary>
		/// <value>The MinMaxMargin.</value>
		[Category("UI"), Description("Gets the margin of the first and last row and column in panel.")]
		internal Thickness MinMaxMargin
		{
			get => (Thickness)GetValue(MinMaxMarginProperty);
			set => SetValue(MinMaxMarginProperty, value);
		}

		/// <summary>
		/// Gets or sets the minimum number of rows.
		/// </summary>
		/// <value>The minimum number of rows.</value>
		[Category("UI"), Description("Gets or sets the minimum number of rows.")]
		internal byte MinRows
		{
			get => (byte)GetValue(MinRowsProperty);
			set => SetValue(MinRowsProperty, value);
		}

		/// <summary>
		/// Gets or sets the height of the row.
		/// </summary>
		/// <value>The row height.</value>
		[Category("UI"), Description("Gets or sets the height of the row.")]
		internal GridLength RowHeight
		{
			get => (GridLength)GetValue(RowHeightProperty);
			set => SetValue(RowHeightProperty, value);
		}

		public Thickness Padding
		{
			get => (Thickness)GetValue(PaddingProperty);
			set => SetValue(PaddingProperty, value);
		}

		public enum Spacing : int
		{
			ColumnWidth = 0
		}

		#endregion Columns/Rows settings

		#region Obsolete attached properties

		/// <summary>
		/// Only kept so existing markup still loads. Layout does not read it.
		/// </summary>
		[Obsolete("This Attached Property is deprecated. It is no longer needed to force a remeasure because the default measurement invalidation has been restored.")]
		public static bool GetForceMeasure(FrameworkElement element)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			return (bool)element.GetValue(ForceMeasure);
		}

		public static void SetForceMeasure(FrameworkElement element, bool value)
		{
			if (element == null)
			{
				throw new NullReferenceException("The passed parameter element was a null reference.");
			}
			element.SetValue(ForceMeasure, value);
		}

		#endregion Obsolete attached properties

		#endregion Properties

		/// <summary>
		/// This is the gap between 1.0 and the next larger double, used as the threshold for
		/// treating a size as zero.
		/// </summary>
		private const double MachineEpsilon = 2.220446049250313e-16;

		private double[] _ColumnsCache = null;
		private double[] _RowsCache = null;

		private double[] _ColumnsSumCache = null;
		private double[] _RowsSumCache = null;

		private ColumnRowInfo[] _ColumnRowInfoCache = null;

		#region Methods

		/// <summary>
		/// Measures each child item placed into this Raster (Panel) base on Arrange settings.
		/// </summary>
		/// <param name="items">The layout items (children) for which to measure.</param>
		/// <param name="columnRowInfoCache">Information about columns and rows corresponding to the positions and sizes of each item.</param>
		/// <param name="availableSize">Window size.</param>
		protected internal virtual void MeasureItems(FrameworkElement[] items, ColumnRowInfo[] columnRowInfoCache, Size availableSize)
		{
			// A star width is divided evenly by the number of columns used by the children, so it
			// depends on LastColumn and not on MaxColumns.
			var columnWidth = ColumnWidth.IsStar ? new GridLength(availableSize.Width / (columnRowInfoCache.Max(info => info.LastColumn) + 1)) : ColumnWidth;
			var pre_columns = Enumerable.Repeat(columnWidth.Value, columnRowInfoCache.Max(cri => cri.LastColumn + 1)).ToArray();

			var columns_amout = pre_columns.Length;
			if (columns_amout > 0)
			{
				pre_columns[0] += MinMaxMargin.Left;
			}
			// The right margin is added only when the columns reach MaxColumns, and then to column
			// MaxColumns - 1. With the default of 255, this needs 255 columns.
			if (columns_amout >= MaxColumns)
			{
				pre_columns[MaxColumns - 1] += MinMaxMargin.Right;
			}
			// Every resizable column gets the same weight of 1.0, so free space is shared equally.
			var resize_columns = ResizableColumnIndexes?.OrderBy(i => i).Select(i => Pair.CreateReadOnly(i, 1.0)).ToArray();

			ExpandResizableColumns(ref pre_columns, availableSize, resize_columns);

			var rowHeight = RowHeight.IsStar ? new GridLength(availableSize.Height / (columnRowInfoCache.Max(info => info.LastRow) + 1)) : RowHeight;

			for (int i = 0, l = items.Length; i < l; i++)
			{
				var columnInfoCache = columnRowInfoCache[i];
				var calculated_width = columnWidth.Value;
				var preCalculateWidth = true;
				// For a fixed width that covers a resizable column, the width is summed from the
				// already grown columns, so the child is measured at the size it will be arranged
				// at.
				if (ColumnWidth.IsAbsolute && ResizableColumnIndexes?.Any(index => index >= columnInfoCache.FirstColumn && index <= columnInfoCache.LastColumn) == true)
				{
					calculated_width = pre_columns[columnInfoCache.FirstColumn];
					for (var col = columnInfoCache.FirstColumn + 1; col <= columnInfoCache.LastColumn; col++)
					{
						calculated_width += pre_columns[col];
					}
				}
				else if (ColumnWidth.IsAbsolute)
				{
					calculated_width = columnWidth.Value * columnInfoCache.Columns;
					if (columnInfoCache.FirstColumn == 0)
					{
						calculated_width += MinMaxMargin.Left;
					}
					if (columnInfoCache.LastColumn == MaxColumns - 1)
					{
						calculated_width += MinMaxMargin.Right;
					}
				}
				else
				{
					// Auto and star widths are left to MeasureItem, which measures with an
					// unbounded width in that case.
					preCalculateWidth = false;
				}
				MeasureItem(items[i], columnInfoCache, preCalculateWidth ? new GridLength(calculated_width) : columnWidth, rowHeight, MinMaxMargin, preCalculateWidth);
			}
		}

		/// <summary>
		/// Gets the columns and rows.
		/// </summary>
		/// <returns>Column and row info corresponding to the positions and sizes of each item. First out parm array contains the sizes of columns. Second out parm array contains the sizes of rows.</returns>
		/// <param name="columns">Columns cache. Out param.</param>
		/// <param name="rows">Rows cache. Out param.</param>
		/// <param name="availableSize">Window size.</param>
		/// <param name="items">Child items.</param>
		/// <param name="columnRowInfo">Column info cache. Preventing recalculation if not being null.</param>
		/// <param name="measureItems">Indicate, if need to measure items. Must be false if measuring is already done by user.</param>
		protected internal virtual ColumnRowInfo[] GetColumnsAndRows(out double[] columns, out double[] rows, Size availableSize, FrameworkElement[] items = null, ColumnRowInfo[] columnRowInfo = null, bool measureItems = true)
		{
			// Info supplied by the caller replaces the cached one. It also turns off
			// resizable-column growth in the call below, since the weights are passed only when
			// columnRowInfo is null.
			if (columnRowInfo != null)
			{
				_ColumnRowInfoCache = columnRowInfo;
			}
			// All three caches must exist to reuse a result. ResetColumnsAndRowsCache clears them
			// before each measure.
			if (_ColumnsCache == null ||
				_RowsCache == null ||
				_ColumnRowInfoCache == null)
			{
				if (items == null)
				{
					items = InternalChildren.OfType<FrameworkElement>().ToArray();
				}
				// With no children, empty arrays are cached, so later callers get zero columns and
				// rows instead of a failing Max over an empty sequence.
				if (items.Length != 0)
				{
					if (_ColumnRowInfoCache == null)
					{
						_ColumnRowInfoCache = GetColumnRowInfo(items);
					}
					if (measureItems)
					{
						MeasureItems(items, _ColumnRowInfoCache, availableSize);
					}
					// A star width becomes an equal share of the available width. For example, 600
					// across 3 columns gives 200 for each column.
					GetColumnsAndRowsOfMeasuredItems(out columns, out rows, _ColumnRowInfoCache, items, MinMaxMargin, MaxColumns, MaxRows, ColumnWidth.IsStar ? new GridLength(availableSize.Width / (_ColumnRowInfoCache.Max(info => info.LastColumn) + 1)) : ColumnWidth, RowHeight.IsStar ? new GridLength(availableSize.Height / (_ColumnRowInfoCache.Max(info => info.LastRow) + 1)) : RowHeight, availableSize, columnRowInfo == null ? ResizableColumnIndexes?.OrderBy(i => i).Select(i => Pair.CreateReadOnly(i, 1.0)).ToArray() : null);
					_ColumnsCache = columns;
					_RowsCache = rows;
				}
				else
				{
					_ColumnsCache = Array.Empty<double>();
					_RowsCache = Array.Empty<double>();
					_ColumnRowInfoCache = Array.Empty<ColumnRowInfo>();
				}
			}
			columns = _ColumnsCache;
			rows = _RowsCache;

			return _ColumnRowInfoCache;
		}

		/// <summary>
		/// Gets the columns and rows of measured items.
		/// </summary>
		/// <param name="columns">Columns cache. Out param.</param>
		/// <param name="rows">Rows cache. Out param.</param>
		/// <param name="columnRowInfo">Column and row info corresponding to the positions and sizes of each item.</param>
		/// <param name="items">Child items.</param>
		/// <param name="minMaxMargin">Margin for fitting first and last rows and/or columns how best.</param>
		/// <param name="maxColumns">Calculate max columns.</param>
		/// <param name="maxRows">Calculate max rows.</param>
		/// <param name="columnWidth">Measured width of columns.</param>
		/// <param name="rowHeight">Measured height of rows.</param>
		/// <param name="availableSize">Window size.</param>
		/// <param name="resizableColumnIndexesWeightPairs">Weight of each resizable column index which determines how column grows if free space is available.</param>
		protected internal virtual void GetColumnsAndRowsOfMeasuredItems(out double[] columns, out double[] rows, ColumnRowInfo[] columnRowInfo, FrameworkElement[] items, Thickness minMaxMargin, int maxColumns, int maxRows, GridLength columnWidth, GridLength rowHeight, Size availableSize, IReadOnlyList<IPair<byte, double>> resizableColumnIndexesWeightPairs)
		{
			GetColumnsAndRowsOfMeasuredItemsInternal(out columns, out rows, columnRowInfo, items, minMaxMargin, maxColumns, maxRows, columnWidth, rowHeight);
			if (columnWidth.IsAbsolute)
			{
				ExpandResizableColumns(ref columns, availableSize, resizableColumnIndexesWeightPairs);
			}
		}

		/// <summary>
		/// Free space is split between the resizable columns by weight. With 500 available, columns
		/// summing to 400 and two columns of weight 1.0, each of them grows by 50.
		/// </summary>
		protected internal virtual void ExpandResizableColumns(ref double[] columns, Size availableSize, IReadOnlyList<IPair<byte, double>> resizableColumnIndexesWeightPairs)
		{
			// Nothing grows when the width is unbounded or NaN, or when no resizable indexes are
			// given.
			if (!double.IsNaN(availableSize.Width) && !double.IsInfinity(availableSize.Width) && resizableColumnIndexesWeightPairs != null && resizableColumnIndexesWeightPairs.Count > 0)
			{
				var numOfColumns = columns.Length;
				// Indexes at or beyond the current column count are ignored.
				var pairs = resizableColumnIndexesWeightPairs.Where(pair => pair.First < numOfColumns).ToList();
				var free = availableSize.Width - columns.Sum();
				// When the columns already fill or exceed the available width, they are left
				// unchanged and are never shrunk.
				if (free.Compare(0) > 0 && pairs.Count > 0)
				{
					var weightSum = pairs.Sum(pair => pair.Second);
					free /= weightSum;
					foreach (var pair in pairs)
					{
						columns[pair.First] += pair.Second * free;
					}
				}
			}
		}

		internal static void GetColumnsAndRowsOfMeasuredItemsInternal(out double[] columns, out double[] rows, ColumnRowInfo[] columnRowInfo, FrameworkElement[] items, Thickness minMaxMargin, int maxColumns, int maxRows, GridLength columnWidth, GridLength rowHeight)
		{
			columns = columnWidth.IsAbsolute ? Enumerable.Repeat(columnWidth.Value, columnRowInfo.Max(cri => cri.LastColumn + 1)).ToArray() : FitItems(items.Select(item => item.DesiredSize.Width).ToArray(), index => true, index => columnRowInfo[index].FirstColumn, index => columnRowInfo[index].LastColumn);

			rows = rowHeight.IsAbsolute ? Enumerable.Repeat(rowHeight.Value, columnRowInfo.Max(cri => cri.LastRow + 1)).ToArray() : FitItems(items.Select(item => item.DesiredSize.Height).ToArray(), index => true, index => columnRowInfo[index].FirstRow, index => columnRowInfo[index].LastRow);

			var check = columns.Length;
			if (check > 0)
			{
				columns[0] += minMaxMargin.Left;
			}
			if (check >= maxColumns)
			{
				columns[maxColumns - 1] += minMaxMargin.Right;
			}
			check = rows.Length;
			if (check > 0)
			{
				rows[0] += minMaxMargin.Top;
			}
			if (check >= maxRows)
			{
				rows[maxRows - 1] += minMaxMargin.Bottom;
			}
		}

		/// <summary>
		/// Fits the overlapping items cells by its biggest size.
		/// </summary>
		/// <returns>The fitted items.</returns>
		/// <param name="sizes">Sizes of each item.</param>
		/// <param name="isAvailableForFit">Determine, if item is not being already fitted.</param>
		/// <param name="firstCellOfItem">First cell of item getter.</param>
		/// <param name="lastCellOfItem">Last cell of item getter.</param>
		protected internal static double[] FitItems(double[] sizes, Predicate<int> isAvailableForFit, Func<int, int> firstCellOfItem, Func<int, int> lastCellOfItem)
		{
			// Each item's size is split evenly over the cells it spans, and each cell keeps its
			// shares sorted largest first. For example, an item of 100 spanning cells 0 and 1
			// starts as a share of 50 in each cell.
			var defined = sizes.Select((s, index) => { var cells = lastCellOfItem(index) - firstCellOfItem(index) + 1; return Enumerable.Range(firstCellOfItem(index), cells).Select(c => new ItemInfo(index, c, s / cells)).ToList(); }).SelectMany(pairs => pairs).Where(pair => isAvailableForFit(pair.Index)).GroupBy(pair => pair.Cell).OrderBy(group => group.Key).ToDictionary(group => group.Key, group => group.OrderByDescending(pair => pair.Size).ToArray());
			// Only items spanning more than one cell are redistributed below. Single-cell items
			// keep their share, which is their full size.
			var expanded = defined.Values.SelectMany(list => list).GroupBy(pair => pair.Index).Where(group => group.Count() > 1).ToDictionary(group => group.Key, group => group.OrderBy(pair => pair.Cell).ToArray());

			IReadOnlyList<double> prev;
			var next = sizes.Length == 0 ? Array.Empty<double>() : Enumerable.Repeat(0.0, Enumerable.Range(0, sizes.Length).Max(lastCellOfItem) + 1).ToArray();

			// This repeats until no cell size changes, because moving one spanning item's shares
			// can change which item is largest in a neighbouring cell.
			do
			{
				prev = next;

				foreach (var pair in expanded)
				{
					// A cell where another item is the largest contributes that item's size as a
					// fixed part. Cells where this item is already the largest are marked 0.0 and
					// share what is left.
					var delim = pair.Value.ToDictionary(info => info.Cell, info => defined[info.Cell][0].Index == info.Index ? 0.0 : defined[info.Cell][0].Size);
					// This is the leftover of the item's size spread over its free cells. For
					// example, a 100 item spanning cells 0 and 1, with an 80 item alone in cell 0,
					// gives a residue of (100 - 80) / 1 = 20, so the columns become [80, 20].
					var residue = (sizes[pair.Key] - delim.Values.Sum()) / delim.Values.Count(h => h < MachineEpsilon);
					// A negative or tiny residue means the fixed cells already cover the item, so
					// it adds nothing.
					if (residue < MachineEpsilon) { residue = 0.0; };
					for (int index = 0, count = pair.Value.Length; index < count; index++)
					{
						var item = pair.Value[index];
						item.Size = delim[item.Cell] < MachineEpsilon ? residue : delim[item.Cell];
					}
				}

				// Each cell is re-sorted so that index 0 holds its largest share again before
				// sizes are read out.
				defined.ToList().ForEach(pair => defined[pair.Key] = pair.Value.OrderByDescending(p => p.Size).ToArray());
				// Cells that no item covers keep their previous size, which starts at 0.0.
				next = prev.ToList().Select((h, i) => defined.ContainsKey(i) ? defined[i][0].Size : h).ToArray();
			} while (!prev.SequenceEqual(next, DoubleFloatHelpers.CreateDoubleEqualityComparer()));

			return next;
		}

		/// <summary>
		/// Reset cache calculated for previous frame/window size by the next time when cache will be created due to each manipulation with panel.
		/// </summary>
		protected internal virtual void ResetColumnsAndRowsCache()
		{
			_ColumnsCache = null;
			_ColumnsSumCache = null;
			_RowsCache = null;
			_RowsSumCache = null;
			_ColumnRowInfoCache = null;
		}

		/// <summary>
		/// Measure a child item base on Arrange settings.
		/// </summary>
		/// <param name="item">The item to mesaure.</param>
		/// <param name="columnRowInfo">Column and row info corresponding to the positions and sizes of each item.</param>
		/// <param name="columnWidth">Arranging column width.</param>
		/// <param name="rowHeight">Arranging row height.</param>
		/// <param name="margin">Panel top/bottom/left/right margins for fitting first and last rows and/or columns how best.</param>
		/// <param name="preCalculatedWidth">Set to true, if item already knows its size.</param>
		protected internal virtual void MeasureItem(FrameworkElement item, ColumnRowInfo columnRowInfo, GridLength columnWidth, GridLength rowHeight, Thickness margin, bool preCalculatedWidth = false)
		{
			// The item is measured again unless its current desired size already matches the
			// computed fixed cell size, within 0.01, in both directions.
			var preCalculateWidth = false;
			var width = columnWidth.Value;

			if (!preCalculatedWidth)
			{
				if (columnWidth.IsAbsolute)
				{
					width = columnWidth.Value * columnRowInfo.Columns;
					if (columnRowInfo.FirstColumn == 0)
					{
						width += margin.Left;
					}
					if (columnRowInfo.LastColumn == MaxColumns - 1)
					{
						width += margin.Right;
					}
					preCalculateWidth = Math.Abs(item.DesiredSize.Width - width) < 0.01;
				}
				else
				{
					// Non-fixed sizes measure with infinity so that the item reports its natural
					// size, which FitItems then uses.
					width = double.PositiveInfinity;
				}
			}

			var preCalculateHeight = false;
			double height;
			if (rowHeight.IsAbsolute)
			{
				height = rowHeight.Value * columnRowInfo.Rows;
				if (columnRowInfo.FirstRow == 0)
				{
					height += margin.Top;
				}
				if (columnRowInfo.LastRow == MaxRows - 1)
				{
					height += margin.Bottom;
				}
				preCalculateHeight = Math.Abs(item.DesiredSize.Height - height) < 0.01;
			}
			else
			{
				height = double.PositiveInfinity;
			}

			if (preCalculateWidth && preCalculateHeight)
			{
				return;
			}

			item.Measure(new Size(width, height));
		}

		/// <summary>
		/// Gets the column row info.
		/// </summary>
		/// <returns>Column and row info corresponding to the positions and sizes of each item.</returns>
		/// <param name="items">The items (children) for which to get column row info.</param>
		protected internal virtual ColumnRowInfo[] GetColumnRowInfo(FrameworkElement[] items)
		{
			// Rules: a negative column or row becomes 0, and a span below 1 counts as 1. The last
			// cell is clipped to MaxColumns - 1 or MaxRows - 1. A start at or beyond the maximum
			// gives first 0 and last -1, which is an empty range.
			var count = items.Length;
			if (count == 0)
			{
				return Array.Empty<ColumnRowInfo>();
			}
			var result = new ColumnRowInfo[count];
			for (int i = 0; i < count; i++)
			{
				var item = items[i];
				var col = GetColumn(item);
				if (col < 0)
				{
					col = 0;
				}
				var colSpan = GetColumnSpan(item);
				var col_last = col + colSpan - 1;
				if (col_last < col)
				{
					col_last = col;
				}
				if (col_last >= MaxColumns)
				{
					col_last = MaxColumns - 1;
				}
				if (col >= MaxColumns)
				{
					col = 0;
					col_last = -1;
				}
				var row = GetRow(item);
				if (row < 0)
				{
					row = 0;
				}
				var rowSpan = GetRowSpan(item);
				var row_last = row + rowSpan - 1;
				if (row_last < row)
				{
					row_last = row;
				}
				if (row_last >= MaxRows)
				{
					row_last = MaxRows - 1;
				}
				if (row >= MaxRows)
				{
					row = 0;
					row_last = -1;
				}
				result[i] = new ColumnRowInfo(col, col_last, row, row_last);
			}
			return result;
		}

		protected internal Size Calculate(Size finalSize, out ArrangeInfo[] arrangeInfo)
		{
			var children = InternalChildren.OfType<FrameworkElement>().ToArray();
			// The info cache is dropped here because GetColumnsAndRows passes resizable weights
			// only when it builds the info itself. Keeping a cache handed in from measure would
			// skip the column growth.
			if (ResizableColumnIndexes?.Any() == true)
			{
				_ColumnRowInfoCache = null;
			}
			var infoCache = GetColumnsAndRows(out double[] columns, out double[] rows, finalSize, children, measureItems: false);

			// The running sums are built once per cache reset. With zero or one column the array
			// itself already is its own running sum.
			if (_ColumnsSumCache == null)
			{
				var count = columns.Length;
				if (count > 1)
				{
					_ColumnsSumCache = new double[count];
					_ColumnsSumCache[0] = columns[0];
					for (int i = 1; i < count; i++)
					{
						_ColumnsSumCache[i] = _ColumnsSumCache[i - 1] + columns[i];
					}
				}
				else
				{
					_ColumnsSumCache = columns;
				}
			}
			if (_RowsSumCache == null)
			{
				var count = rows.Length;
				if (count > 1)
				{
					_RowsSumCache = new double[count];
					_RowsSumCache[0] = rows[0];
					for (int i = 1; i < count; i++)
					{
						_RowsSumCache[i] = _RowsSumCache[i - 1] + rows[i];
					}
				}
				else
				{
					_RowsSumCache = rows;
				}
			}

			var count2 = children.Length;
			arrangeInfo = new ArrangeInfo[count2];

			for (int i = 0; i < count2; i++)
			{
				var child = children[i];
				var columnIndex = infoCache[i].FirstColumn;
				// Cell offsets come from running sums. For columns [10, 20, 30] the sums are [10,
				// 30, 60], so an item in columns 1 to 2 gets x = 10 and width = 60 - 10 = 50.
				var col_x = columnIndex > 0 ? _ColumnsSumCache[columnIndex - 1] : 0;
				columnIndex = infoCache[i].LastColumn;
				// A LastColumn of -1 marks an item whose first column lies beyond MaxColumns, and
				// such an item gets zero width.
				var col_width = columnIndex >= 0 ? _ColumnsSumCache[columnIndex] - col_x : 0;
				var rowIndex = infoCache[i].FirstRow;
				var row_y = rowIndex > 0 ? _RowsSumCache[rowIndex - 1] : 0;
				rowIndex = infoCache[i].LastRow;
				var row_height = rowIndex >= 0 ? _RowsSumCache[rowIndex] - row_y : 0;
				// Stretch, and any other value not listed, keeps the full cell width. The other
				// alignments shrink the item to its desired width inside the cell.
				switch (child.HorizontalAlignment)
				{
					case HorizontalAlignment.Left:
						col_width = child.DesiredSize.Width;
						break;
					case HorizontalAlignment.Right:
						col_x += col_width - child.DesiredSize.Width;
						col_width = child.DesiredSize.Width;
						break;
					case HorizontalAlignment.Center:
						col_x += (col_width - child.DesiredSize.Width) / 2;
						col_width = child.DesiredSize.Width;
						break;
				}
				switch (child.VerticalAlignment)
				{
					case VerticalAlignment.Top:
						row_height = child.DesiredSize.Height;
						break;
					case VerticalAlignment.Bottom:
						row_y += row_height - child.DesiredSize.Height;
						row_height = child.DesiredSize.Height;
						break;
					case VerticalAlignment.Center:
						row_y += (row_height - child.DesiredSize.Height) / 2;
						row_height = child.DesiredSize.Height;
						break;
				}
				arrangeInfo[i] = new ArrangeInfo(child, new Rect(col_x, row_y, col_width, row_height));
			}

			var count1 = MaxColumns;
			var count3 = _ColumnsSumCache.Length;
			// The reported extent is the running sum at the last column that exists, counting no
			// more than MaxColumns.
			var x = count3 == 0 ? 0 : _ColumnsSumCache[(count1 > count3 ? count3 : count1) - 1];
			count1 = MaxRows;
			count3 = _RowsSumCache.Length;
			var y = count3 == 0 ? 0 : _RowsSumCache[(count1 > count3 ? count3 : count1) - 1];
			// An infinite sum, for example from infinitely sized cells, falls back to the size
			// given for arranging.
			return new Size(double.IsInfinity(x) ? finalSize.Width : x, double.IsInfinity(y) ? finalSize.Height : y);
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			// An unbounded width would make each star column infinite, so it is treated as 0 here.
			if (ColumnWidth.IsStar && double.IsInfinity(availableSize.Width))
			{
				availableSize.Width = 0;
			}
			if (RowHeight.IsStar && double.IsInfinity(availableSize.Height))
			{
				availableSize.Height = 0;
			}
			var items = InternalChildren.OfType<FrameworkElement>().ToArray();

			var infoCache = GetColumnRowInfo(items);

			// Items that can have height are grouped by first row. The group with the smallest
			// first row is flagged FirstItem.
			var rowClosingItems = infoCache.Select((info, index) => (Item: items[index], Info: info)).OrderBy(p => p.Info.LastRow).Where(p => IsItemCouldHasHeight(p.Item)).GroupBy(p => p.Info.FirstRow).OrderBy(g => g.Key).FirstOrDefault()?.Select(p => p.Item).ToList();
			// The group with the largest last row is flagged LastItem. Collapsed and zero-height
			// items are skipped, so the flags land on visible content.
			var rowClosingItems2 = infoCache.Select((info, index) => (Item: items[index], Info: info)).OrderBy(p => p.Info.LastRow).Where(p => IsItemCouldHasHeight(p.Item)).GroupBy(p => p.Info.LastRow).OrderBy(g => g.Key).LastOrDefault()?.Select(p => p.Item).ToList();

			foreach (var item in items)
			{
				// InRaster is always set. FirstItem and LastItem are set or cleared on every
				// measure, so they follow changes to the rows.
				var extFlags = LayoutAreaHelpers.SetFlags(UISettings.GetLayoutAreaModifiers(item), EUILayoutAreaType.InRaster);
				extFlags = rowClosingItems != null && rowClosingItems.Any(li => item == li) ? LayoutAreaHelpers.SetFlags(extFlags, EUILayoutAreaType.FirstItem) : LayoutAreaHelpers.ResetFlags(extFlags, EUILayoutAreaType.FirstItem);
				extFlags = rowClosingItems2 != null && rowClosingItems2.Any(li => item == li) ? LayoutAreaHelpers.SetFlags(extFlags, EUILayoutAreaType.LastItem) : LayoutAreaHelpers.ResetFlags(extFlags, EUILayoutAreaType.LastItem);
				UISettings.SetLayoutAreaModifiers(item, extFlags);
			}
			ResetColumnsAndRowsCache();
			GetColumnsAndRows(out var c, out var r, availableSize, items, columnRowInfo: infoCache);
			double width;
			// MinColumns of 0 or 255 means unset, and so does a non-fixed width. Then the size is
			// the sum of the finite, positive columns, up to MaxColumns.
			if (MinColumns <= 0 || MinColumns == 255 || !ColumnWidth.IsAbsolute)
			{
				width = c.Take(MaxColumns).Where(w => !double.IsInfinity(w) && !double.IsNaN(w) && w >= MachineEpsilon).Sum();
			}
			else
			{
				// For example, ColumnWidth 100, MinColumns 3 and margins of 5 and 5 give 310.
				width = ColumnWidth.Value * MinColumns + MinMaxMargin.Left + MinMaxMargin.Right;
			}

			var defw = width;

			double height;
			if (MinRows <= 0 || MinRows == 255 || !RowHeight.IsAbsolute)
			{
				height = r.Take(MaxRows).Where(h => !double.IsInfinity(h) && !double.IsNaN(h) && h >= MachineEpsilon).Sum();
			}
			else
			{
				height = RowHeight.Value * MinRows + MinMaxMargin.Top + MinMaxMargin.Bottom;
			}

			var defh = height;

			return new Size(defw + Padding.Left + Padding.Right, defh + Padding.Top + Padding.Bottom);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (ResizableColumnIndexes?.Any() == true)
			{
				ResetColumnsAndRowsCache();
			}
			// Padding is removed before the cells are laid out and added back to each child's
			// position. The result is never smaller than finalSize.
			var size = Calculate(new Size(finalSize.Width - Padding.Left - Padding.Right, finalSize.Height - Padding.Top - Padding.Bottom), out var arrangeInfo);

			foreach (var info in arrangeInfo)
			{
				info.Element.Arrange(new Rect(info.FinalSize.X + Padding.Left, info.FinalSize.Y + Padding.Top, info.FinalSize.Width, info.FinalSize.Height));
			}
			return new Size(Math.Max(size.Width + Padding.Left + Padding.Right, finalSize.Width), Math.Max(size.Height + Padding.Top + Padding.Bottom, finalSize.Height));
		}

		protected static bool IsItemCouldHasWidth(FrameworkElement item)
		{
			return item != null && item.Visibility != Visibility.Collapsed && (double.IsNaN(item.Width) || item.Width > MachineEpsilon) && (double.IsNaN(item.MaxWidth) || item.MaxWidth > MachineEpsilon);
		}

		/// <summary>
		/// A negative vertical margin or an already rendered height counts as having height, even
		/// when Height or MaxHeight is 0.
		/// </summary>
		protected static bool IsItemCouldHasHeight(FrameworkElement item)
		{
			return item != null && item.Visibility != Visibility.Collapsed && (((double.IsNaN(item.Height) || item.Height > MachineEpsilon) && (double.IsNaN(item.MaxHeight) || item.MaxHeight > MachineEpsilon)) || item.RenderSize.Height > MachineEpsilon || item.Margin.Top < -MachineEpsilon || item.Margin.Bottom < -MachineEpsilon);
		}

		#endregion Methods

		#region Dependency properties and their callback methods

		/// <summary>
		/// An int below 0 is not accepted, and the current value is kept instead. Elements that are
		/// not a FrameworkElement throw.
		/// </summary>
		private static object CoerceColumn(DependencyObject obj, object value)
		{
			var item = obj as FrameworkElement;
			if (item == null)
			{
				throw new ArgumentException("Column property could be set only for FrameworkElement.");
			}
			if (value is int v && v >= 0)
			{
				return value;
			}
			return GetColumn(item);
		}

		/// <summary>
		/// A span below 1 is not accepted, and the current span is kept.
		/// </summary>
		private static object CoerceColumnSpan(DependencyObject obj, object value)
		{
			var item = obj as FrameworkElement;
			if (item == null)
			{
				throw new ArgumentException("ColumnSpan property could be set only for FrameworkElement.");
			}
			if (value is int v && v >= 1)
			{
				return value;
			}
			return GetColumnSpan(item);
		}

		private static object CoerceRow(DependencyObject obj, object value)
		{
			var item = obj as FrameworkElement;
			if (item == null)
			{
				throw new ArgumentException("Row property could be set only for FrameworkElement.");
			}
			if (value is int v && v >= 0)
			{
				return value;
			}
			return GetRow(item);
		}

		private static object CoerceRowSpan(DependencyObject obj, object value)
		{
			var item = obj as FrameworkElement;
			if (item == null)
			{
				throw new ArgumentException("RowSpan property could be set only for FrameworkElement.");
			}
			if (value is int v && v >= 1)
			{
				return value;
			}
			return GetRowSpan(item);
		}

		#endregion Dependency properties and their callback methods

		#region Class data

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private class ItemInfo
		{
			public ItemInfo(int index, int cell, double size)
			{
				Index = index;
				Cell = cell;
				Size = size;
			}

			public int Index
			{
				get;
			}

			public int Cell
			{
				get;
			}

			public double Size
			{
				get; set;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal readonly struct ColumnRowInfo
		{
			public ColumnRowInfo(int firstColumn, int lastColumn, int firstRow, int lastRow)
			{
				FirstColumn = firstColumn;
				LastColumn = lastColumn;
				FirstRow = firstRow;
				LastRow = lastRow;
			}

			public int FirstColumn { get; }
			public int LastColumn { get; }

			/// <summary>
			/// Inclusive count of columns. For an empty range with first 0 and last -1, this is 0.
			/// </summary>
			public int Columns
			{
				get
				{
					return LastColumn - FirstColumn + 1;
				}
			}

			public int FirstRow { get; }
			public int LastRow { get; }

			public int Rows
			{
				get
				{
					return LastRow - FirstRow + 1;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal readonly struct ArrangeInfo
		{
			public ArrangeInfo(FrameworkElement element, Rect finalSize)
			{
				Element = element;
				FinalSize = finalSize;
			}

			public FrameworkElement Element { get; }
			public Rect FinalSize { get; }
		}

		internal class ResizableColumnIndexesTypeConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// Converting to text is allowed only when there is no context instance.
				return context is null || context.Instance is null;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				if (value is string source && !string.IsNullOrWhiteSpace(source))
				{
					// Text starting with "{" is handed to the base converter, for example as
					// markup extension syntax.
					if (source.TrimStart(' ').StartsWith("{", StringComparison.Ordinal))
					{
						return base.ConvertFrom(context, culture, value);
					}
					// Spaces and commas both separate values, so "0, 2 3" gives [0, 2, 3]. Text
					// that is not a number from 0 to 255 throws NotSupportedException.
					return source.Split(new char[] { ' ', ',' }).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => { if (!byte.TryParse(s, out var b)) { throw new NotSupportedException(); } return b; }).ToList();
				}
				return null;
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				// Values are joined with ", ". Null or non-byte input gives an empty string.
				return (value is IEnumerable<byte> inte ? inte.Aggregate(string.Empty, (a, v) => a + (string.IsNullOrEmpty(a) ? v.ToString() : string.Format(", {0}", (v)))) : null) ?? string.Empty;
			}
		}

		#endregion Class data
	}
}
