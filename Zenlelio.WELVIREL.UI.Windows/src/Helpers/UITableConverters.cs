/*
 * WPF binding converters for a data grid that shows tree rows. They map rows, cells and headers to
 * their items, hierarchy data and visible column lists, turn those into flags, and turn flags and
 * modes into thicknesses, brushes, visibilities, row heights and sort commands. The chain class
 * runs a fixed sequence of these, so a header or cell converter that yields a column plus its
 * visible columns can feed the first/last and frozen-column checks. Every converter here is one
 * way: each ConvertBack throws NotSupportedException. Binding.DoNothing and
 * DependencyProperty.UnsetValue end a chain early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

// The data grid converters that UITable (UITable.PropertiesAndDragDrop.cs) chains for its cell, row and header
// templates. A UITableValueConverterGroup hands the result of one converter to the next; the first
// converter of a multi binding gets all bound values, the later ones the result before them.
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Implements both converter interfaces so one instance can serve a Binding and a MultiBinding,
    /// and both Convert overloads share Chain.
    /// </summary>
    internal sealed class UITableValueConverterGroup : IMultiValueConverter, IValueConverter
    {
        /// <summary>
        /// Entries are untyped objects; an entry that implements neither converter interface is
        /// passed over and leaves the current value as it was.
        /// </summary>
        private readonly object[] _Converters;

        public UITableValueConverterGroup(params object[] converters)
        {
            // A null params array becomes empty, and Chain then returns its input unchanged.
            _Converters = converters ?? Array.Empty<object>();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => Chain(values, targetType, parameter, culture);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Chain(value, targetType, parameter, culture);

        /// <summary>
        /// Worked example: a multi binding gives [row], and the converters are
        /// DataGridRowToItemConverter then IsItemExpandableConverter. The first is single-valued,
        /// so it gets the array's first element, the row, and returns the item. The second gets
        /// that item and returns a bool, and it alone is passed the real targetType.
        /// </summary>
        private object Chain(object input, Type targetType, object parameter, CultureInfo culture)
        {
            var current = input;
            for (int i = 0; i < _Converters.Length; i++)
            {
                // Stops before any converter would receive a sentinel as if it were data, and
                // returns the sentinel so the binding keeps or skips its value.
                if (current == Binding.DoNothing || current == DependencyProperty.UnsetValue)
                {
                    return current;
                }

                // Only the last converter sees the binding's target type.
                var type = i == _Converters.Length - 1 ? targetType : typeof(object);
                // An array goes to the multi-value form when the converter supports it, even if it
                // also implements IValueConverter.
                if (current is object[] values && _Converters[i] is IMultiValueConverter multi)
                {
                    current = multi.Convert(values, type, parameter, culture);
                }
                else if (_Converters[i] is IValueConverter single)
                {
                    // An array reaching a single-value converter is reduced to its first element;
                    // an empty array gives null.
                    current = single.Convert(current is object[] array ? array.FirstOrDefault() : current, type, parameter, culture);
                }
                else if (_Converters[i] is IMultiValueConverter multiOnly)
                {
                    // A single value for a multi-only converter is wrapped in a one-element array.
                    current = multiOnly.Convert(new[] { current }, type, parameter, culture);
                }
            }

            return current;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Base of the one-way converters below.</summary>
    internal abstract class UITableOneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Gives the mouse-over state it gets, false for anything that is not a bool.</summary>
    internal sealed class MouseOverConverterBase : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b;
    }

    /// <summary>Row or cell (first bound value) to the table item it shows.</summary>
    internal sealed class DataGridRowToItemConverter : UITableOneWayConverter
    {
        /// <summary>
        /// A row yields its Item; any other element, such as a cell, yields its DataContext; a
        /// non-element or null yields null.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as DataGridRow)?.Item ?? (value as FrameworkElement)?.DataContext;
    }

    internal sealed class DataGridCellToItemConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as FrameworkElement)?.DataContext;
    }

    /// <summary>Table item to its hierarchy data (the table item itself when it is one).</summary>
    internal sealed class ItemToTreeNodeConverter : UITableOneWayConverter
    {
        /// <summary>
        /// Returns null for anything that is not hierarchy data, so converters after it see null.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as Controls.UITable.IItemData;
    }

    internal sealed class IsItemExpandableConverter : UITableOneWayConverter
    {
        /// <summary>
        /// Null or non-hierarchy input counts as not expandable.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as Controls.UITable.IItemData)?.IsExpandable ?? false;
    }

    /// <summary>Indent of a tree item: its hierarchy level times the indent per level (parameter, default 16).</summary>
    internal sealed class LeftThicknessConverterZUI : IMultiValueConverter, IValueConverter
    {
        /// <summary>
        /// Only the first bound value is used; a null or empty array gives level 0.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => Convert(values?.FirstOrDefault(), targetType, parameter, culture);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter counts only as a boxed double; a string from XAML such as "20" is not
            // a double, so 16 is used.
            var indent = parameter is double d ? d : 16.0;
            var level = value is Controls.UITable.IItemData data ? data.HierarchyLevel : value is int i ? i : 0;
            // Returns a double, not a Thickness. Example: level 3 at 16 gives 48.0; a negative
            // level is clamped, so it gives 0.
            return Math.Max(0, level) * indent;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    internal sealed class DoubleToGridLengthConverter : UITableOneWayConverter
    {
        public Type TargetType { get; set; } = typeof(GridLength);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is GridLength ? value : value is double d && !double.IsNaN(d) ? new GridLength(d) : GridLength.Auto;
    }

    internal sealed class DoubleToThicknessConverter : UITableOneWayConverter
    {
        public Type TargetType { get; set; } = typeof(Thickness);

        /// <summary>A double becomes a left indent; a thickness passes.</summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Thickness ? value : value is double d && !double.IsNaN(d) ? new Thickness(d, 0, 0, 0) : new Thickness(0);
    }

    /// <summary>Hierarchical selection: the item and whether it or one of its ancestors is selected.</summary>
    internal sealed class SelectedItemsHierarchicalConverter : IMultiValueConverter
    {
        /// <summary>
        /// The first hierarchy item among the values is used, wherever it sits. Walking Ancestor
        /// upward, a child of a selected parent gives true. The loop ends only when the Ancestor
        /// chain ends in null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // OfType skips nulls and non-hierarchy values; with none left the result is false.
            var data = values?.OfType<Controls.UITable.IItemData>().FirstOrDefault();
            for (var item = data; item != null; item = item.Ancestor)
            {
                if (item.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Selected state to the selection foreground (highlight brush) or null for the base foreground.</summary>
    internal sealed class ForegroundSelectedItemsToSelectionColorConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? SystemColors.HighlightTextBrush : null;
    }

    /// <summary>Falls back to the control text brush when no selection foreground is given.</summary>
    internal sealed class BaseForegroundProvider : UITableOneWayConverter
    {
        /// <summary>
        /// Only null is replaced; any other value, brush or not, passes through as given.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value ?? SystemColors.ControlTextBrush;
    }

    /// <summary>Column header to the visible columns of its grid and the header's column.</summary>
    internal sealed class DataGridColumnHeaderToItemsConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var header = value as DataGridColumnHeader;
            var grid = header?.FindAncestor<DataGrid>();
            // Output is the pair [column, visible columns] that IsFirstOrLastHeaderItemConverter
            // and IsLastFrozenColumnConverter read by position; a header without a column or grid
            // gives DoNothing, which also stops a chain.
            return header?.Column == null || grid == null ? Binding.DoNothing : new object[] { header.Column, VisibleColumns(grid) };
        }

        /// <summary>
        /// Hidden and Collapsed columns are both dropped, and order follows DisplayIndex, so user
        /// reordering counts. A new list is built on each call.
        /// </summary>
        internal static IList<DataGridColumn> VisibleColumns(DataGrid grid) => grid.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
    }

    /// <summary>Cell to its column and the visible columns of its grid.</summary>
    internal sealed class DataGridCellColumnToColumnsConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var cell = value as DataGridCell;
            var grid = cell?.FindAncestor<DataGrid>();
            // Same pair layout as the header converter, so the same downstream converters work for
            // cells.
            return cell?.Column == null || grid == null ? Binding.DoNothing : new object[] { cell.Column, DataGridColumnHeaderToItemsConverter.VisibleColumns(grid) };
        }
    }

    /// <summary>Column and visible columns to whether the column is the first or the last one shown.</summary>
    internal sealed class IsFirstOrLastHeaderItemConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any missing or mistyped piece, or an empty column list, gives false; the List built
            // by VisibleColumns satisfies the IList check.
            if (values == null || values.Length < 2 || !(values[0] is DataGridColumn column) || !(values[1] is IList<DataGridColumn> columns) || columns.Count == 0)
            {
                return false;
            }

            // Compared by reference. A single visible column is both first and last, so it gives
            // true; a column absent from the list gives false.
            return ReferenceEquals(columns[0], column) || ReferenceEquals(columns[columns.Count - 1], column);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Item to whether it is the first or last visible item of its level.</summary>
    internal sealed class IsFirstOrLastItemConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Top-level items, which have no Ancestor, always give false, even when they are shown
            // first or last.
            if (!(value is Controls.UITable.IItemData data) || data.Ancestor == null)
            {
                return false;
            }

            // Siblings are filtered and listed anew for each item, so the cost grows with the
            // number of siblings.
            var siblings = data.Ancestor.Children.Where(c => c.IsVisible).ToList();
            // The Count check covers a parent whose children are all invisible; an invisible item
            // is not in the list and gives false.
            return siblings.Count > 0 && (ReferenceEquals(siblings[0], data) || ReferenceEquals(siblings[siblings.Count - 1], data));
        }
    }

    internal sealed class IsLastFrozenColumnConverter : IMultiValueConverter, IValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is DataGridColumn column) || !(values[1] is IList<DataGridColumn> columns))
            {
                return false;
            }

            // Checks only the listed, visible columns. Example: frozen columns at DisplayIndex 0
            // and 1 give true for 1 and false for 0; a hidden frozen column further right is
            // ignored.
            return column.IsFrozen && !columns.Any(c => c.IsFrozen && c.DisplayIndex > column.DisplayIndex);
        }

        /// <summary>
        /// The single-value form has no column list and always gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => false;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    internal sealed class LastFrozenColumnVisibilityConverter : UITableOneWayConverter
    {
        /// <summary>
        /// Non-bool input counts as false; Collapsed takes no layout space, unlike Hidden.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>True gives a zero thickness; false the padding given as parameter (or none).</summary>
    internal sealed class ZeroThicknessWhenTrueConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? new Thickness(0) : Binding.DoNothing;
    }

    internal sealed class ZeroThicknessWhenTrueButPaddingWhenFalseConverter : UITableOneWayConverter
    {
        /// <summary>
        /// The parameter counts only as a boxed Thickness; otherwise the default is 4 left and 4
        /// right. True always gives zero.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? new Thickness(0) : parameter as Thickness? ?? new Thickness(4, 0, 4, 0);
    }

    internal sealed class ZeroThicknessWhenFalseButPaddingWhenTrueConverter : UITableOneWayConverter
    {
        /// <summary>
        /// The mirror of the converter above: padding for true, zero for false or non-bool input.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? parameter as Thickness? ?? new Thickness(4, 0, 4, 0) : new Thickness(0);
    }

    /// <summary>Negative left margin that pulls the first cell's content under the expander.</summary>
    internal sealed class ExpanderIndentConverter : UITableOneWayConverter
    {
        public enum ConvertModes
        {
            Margin,
            NegativeMargin
        }

        /// <summary>
        /// Defaults to Margin, the first enum value, so the indent is positive unless
        /// NegativeMargin is set.
        /// </summary>
        public ConvertModes Mode { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The indent applies only when the value is true. Example: true, no parameter,
            // NegativeMargin gives Thickness(-16,0,0,0); false gives zero in either mode.
            var indent = value is bool b && b ? (parameter is double d ? d : 16.0) : 0.0;
            return new Thickness(Mode == ConvertModes.NegativeMargin ? -indent : indent, 0, 0, 0);
        }
    }

    /// <summary>Border thickness of the grid lines: 1 with grid lines, 0 without.</summary>
    internal sealed class BorderThicknessConverterZUI : IMultiValueConverter
    {
        /// <summary>
        /// Only a first value equal to None gives 0.0; any other grid-lines value, a missing value
        /// or another type gives 1.0, as a double.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values?.FirstOrDefault() is UI.Enumerations.EUITableGridLinesVisibility visibility && visibility == UI.Enumerations.EUITableGridLinesVisibility.None ? 0.0 : 1.0;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Keeps only the bottom line of a thickness (the row separator).</summary>
    internal sealed class SubtractThicknessConverter : UITableOneWayConverter
    {
        /// <summary>
        /// Example: Thickness(1,2,3,4) becomes (0,0,0,4), and 2.0 becomes (0,0,0,2); other input
        /// gives DoNothing.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Thickness t ? new Thickness(0, 0, 0, t.Bottom) : value is double d ? new Thickness(0, 0, 0, d) : Binding.DoNothing;
    }

    internal sealed class HeaderBorderThicknessConverter : UITableOneWayConverter
    {
        /// <summary>
        /// The bottom line is at least 1: bottom 0 gives 1, bottom 2 gives 2, and non-Thickness
        /// input gives 1.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Thickness t ? new Thickness(0, 0, 0, Math.Max(1, t.Bottom)) : new Thickness(0, 0, 0, 1);
    }

    /// <summary>Row height of the table's row height mode (first bound value).</summary>
    internal sealed class RowHeightConverterZUI : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => RowHeight(values?.FirstOrDefault());

        /// <summary>
        /// XS 24, S 32, Auto NaN, and any other mode 40. A non-mode value also gives NaN, which WPF
        /// reads as an automatic height.
        /// </summary>
        internal static double RowHeight(object mode) => mode is Windows.Enumerations.EUIRowHeightMode m
            ? m switch
            {
                Windows.Enumerations.EUIRowHeightMode.XS => 24.0,
                Windows.Enumerations.EUIRowHeightMode.S => 32.0,
                Windows.Enumerations.EUIRowHeightMode.Auto => double.NaN,
                _ => 40.0
            }
            : double.NaN;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    internal sealed class MinRowHeightConverterZUI : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var height = RowHeightConverterZUI.RowHeight(values?.FirstOrDefault());
            // NaN becomes 24, so the minimum is always finite. Example: Auto gives 24, S gives 32.
            return double.IsNaN(height) ? 24.0 : height;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    internal sealed class DataGridColumnHeaderToColumnConverter : UITableOneWayConverter
    {
        /// <summary>
        /// Null for a non-header or a header with no column.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as DataGridColumnHeader)?.Column;
    }

    /// <summary>Column to a command that sorts the grid by it (ascending, then descending).</summary>
    internal sealed class UITableColumnToSortCommandConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DataGridColumn column))
            {
                return null;
            }

            // A new command is made on each conversion and holds the column. A null or descending
            // direction becomes ascending, and ascending becomes descending. The second delegate
            // reads CanUserSort each time it runs.
            return new RelayCommand(_ =>
            {
                column.SortDirection = column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }, _ => column.CanUserSort);
        }
    }

    internal sealed class DataGridHeadersVisibilityConverter : UITableOneWayConverter
    {
        /// <summary>
        /// Column and All both carry the Column bit and give true; Row and None give false.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DataGridHeadersVisibility v && (v & DataGridHeadersVisibility.Column) != 0;
    }

    internal sealed class UnnecessaryHeaderHidingConverter : UITableOneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>Left label of a tree item: a template where the label is an element or text, none otherwise.</summary>
    internal sealed class UITableValueDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any non-null label gets a template, whatever its type; a missing label or
            // non-hierarchy item gives null.
            var label = (item as Controls.UITable.IItemData)?.LeftLabel;
            if (label == null)
            {
                return null;
            }

            // A template is built on each call. Its ContentPresenter has the label object as fixed
            // Content, so every instance of that template presents the same object.
            var factory = new FrameworkElementFactory(typeof(ContentPresenter));
            factory.SetValue(ContentPresenter.ContentProperty, label);
            return new DataTemplate { VisualTree = factory };
        }
    }
}
