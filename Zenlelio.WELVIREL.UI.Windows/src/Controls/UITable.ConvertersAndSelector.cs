/*
 * Supplies the private converters the table's bindings use to compute cell paddings, header
 * margins, border thicknesses, frozen-column separator visibility, label indents and row heights
 * from several bound inputs, plus helpers for sibling item ids and mouse selection. Each
 * multi-value converter checks the count and types of its inputs, returns Binding.DoNothing when a
 * check fails so the target keeps its value, and throws from ConvertBack. ItemManagement keeps
 * sibling ids dense: AddItems shifts later siblings up before numbering the new items, and
 * RemoveItems shifts survivors down by the number of removed siblings ahead of them.
 * UITableSelector hooks the table's preview mouse events: a press on an already selected row
 * records a point, a move past the drag threshold clears it, and a release without a drag
 * collapses or toggles the selection.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;

    using Zenlelio.WELVIREL.UI.Windows.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    ///     Table control.
    /// </summary>
    public partial class UITable : Control, IDisposable
    {
        #region Value-Converters

        /// <summary>
        /// Computes a cell's padding from [column, cell count, current padding, padding amount,
        /// merged-frame flag]; the column must be both a DataGridColumn and an
        /// IUITableInternalHierarchicalColumn, or the binding does nothing.
        /// </summary>
        private sealed class IsFirstOrLastCellItemPaddingConverterInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Fewer than five values, or any value of the wrong type, leaves the target
                // unchanged.
                if (values == null || values == DependencyProperty.UnsetValue || values.Length < 5 || !(values[0] is DataGridColumn) || !(values[0] is IUITableInternalHierarchicalColumn) || !(values[1] is int) || !(values[2] is Thickness) || !(values[3] is double) || !(values[4] is bool))
                {
                    return Binding.DoNothing;
                }

                var dataGridColumn = (DataGridColumn)values[0];
                // Compared with display indexes below, so cellNumber - 1 is the display index of
                // the last cell.
                var cellNumber = (int)values[1];
                var orginalPadding = (Thickness)values[2];
                var padding = (double)values[3];
                var isMergedRindFrame = (bool)values[4];
                // Thickness is a struct, so the unboxed copy can be changed without touching the
                // source value.
                var resultThickness = orginalPadding;
                var dislayIndex = dataGridColumn.DisplayIndex;
                // In a merged frame the padding amount is ignored and the outermost cells only
                // grow by one unit on their outer side; a single cell at display index 0 grows on
                // both sides.
                if (isMergedRindFrame)
                {
                    if (dislayIndex == 0)
                    {
                        resultThickness.Left += 1;
                    }

                    if (dislayIndex == cellNumber - 1)
                    {
                        resultThickness.Right += 1;
                    }

                    return resultThickness;
                }

                // Outside a merged frame the padding amount replaces, rather than adds to, the
                // outer side of the first and last cells; with zero cells the original padding is
                // returned.
                switch (cellNumber)
                {
                    case 0:
                        return resultThickness;
                    case 1:
                        // A single cell is both first and last, so both sides take the padding.
                        resultThickness.Left = resultThickness.Right = padding;
                        break;
                    // Example: four cells and a padding of 8 give the cell at display index 0 Left
                    // = 8 and the cell at index 3 Right = 8, while cells 1 and 2 keep their
                    // original padding.
                    default:
                        if (dislayIndex == 0)
                        {
                            resultThickness.Left = padding;
                        }

                        if (dislayIndex == cellNumber - 1)
                        {
                            resultThickness.Right = padding;
                        }

                        break;
                }

                return resultThickness;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        /// <summary>
        /// Takes [display index, margin] and zeroes only the left margin of the header at display
        /// index 0; every other header keeps its margin.
        /// </summary>
        private sealed class IsFirstOrLastHeaderItemMarginConverterInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values == DependencyProperty.UnsetValue || values.Length < 2 || !(values[0] is int) || !(values[1] is Thickness))
                {
                    return Binding.DoNothing;
                }

                var dislayIndex = (int)values[0];
                var margin = (Thickness)values[1];
                if (dislayIndex == 0)
                {
                    margin.Left = 0;
                }

                return margin;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        /// <summary>
        /// Decides whether a column draws the separator after the frozen columns, from [frozen
        /// column count, this column's display index, all columns]; exactly four values are
        /// required, but only the first three are read.
        /// </summary>
        private sealed class FrozenColumnSeparatorIsVisible : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values == DependencyProperty.UnsetValue || values.Length != 4 || !(values[0] is int) || !(values[1] is int))
                {
                    return Binding.DoNothing;
                }

                var fcolumns = (int)values[0];
                var myIndex = (int)values[1];
                // Any collection that is not an ObservableCollection<DataGridColumn> is treated as
                // null here.
                var allColumns = values[2] as ObservableCollection<DataGridColumn>;

                // Default position of the separator is the last frozen slot, used when this column
                // is not frozen or no frozen column is visible.
                var displayIndexOfLastUnFrozenColumn = fcolumns - 1;

                // Only a frozen column needs the search, since hidden trailing frozen columns move
                // the separator back to the last visible one.
                if (myIndex < fcolumns && allColumns != null && allColumns.Any(c => c.DisplayIndex < fcolumns && c.Visibility == Visibility.Visible))
                {
                    var sortedColumns = allColumns.OrderBy(c => c.DisplayIndex)
                        .ToArray();

                    // Walks the sorted array backwards from the last frozen position, skipping
                    // positions past its end. Example: three frozen columns with the one at
                    // position 2 hidden put the separator on the column at display index 1.
                    for (var i = fcolumns - 1; i >= 0; i--)
                    {
                        if (i >= allColumns.Count || sortedColumns[i].Visibility != Visibility.Visible)
                        {
                            continue;
                        }

                        displayIndexOfLastUnFrozenColumn = sortedColumns[i].DisplayIndex;

                        break;
                    }
                }

                // True only with at least one frozen column, a non-negative index, a column that
                // is not the last in the collection, and a match with the chosen position; a null
                // collection makes the lifted comparison with its count false.
                return fcolumns > 0 && myIndex > -1 && myIndex < allColumns?
                           .Count - 1 && displayIndexOfLastUnFrozenColumn == myIndex;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        /// <summary>
        /// Turns a bound number into a member of the enum type given at construction; ConvertBack
        /// hands the value back unchanged.
        /// </summary>
        private class EnumConverterInt : IValueConverter
        {
            /// <summary>
            /// Enum type used for values that are not already enum values.
            /// </summary>
            private readonly Type _DataType;

            public EnumConverterInt(Type dataType)
            {
                this._DataType = dataType;
            }

            #region IValueConverter Members

            /// <summary>
            /// Converts a number to an Enum value.
            /// </summary>
            /// <param name="value">Object value to convert.</param>
            /// <param name="targetType">Target type to convert to.</param>
            /// <param name="parameter">Parameter to influence the conversion process.</param>
            /// <param name="culture">The culture info.</param>
            /// <returns>The converted value</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A value that is already an enum passes through as it is.
                dynamic enumobj = value as Enum;

                if (!(value is Enum))
                {
                    // Enum.ToObject maps the underlying number, so 2 becomes the member of
                    // _DataType whose value is 2, even when no named member has that value.
                    enumobj = Enum.ToObject(this._DataType, value);
                }

                return enumobj;
            }

            /// <summary>
            /// Returns the value unchanged.
            /// </summary>
            /// <param name="value">Object value to convert.</param>
            /// <param name="targetType">Target type to convert to.</param>
            /// <param name="parameter">Parameter to influence the conversion process.</param>
            /// <param name="culture">The culture info.</param>
            /// <returns>The unchanged value</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            #endregion IValueConverter Members
        }

        /// <summary>
        /// Indents a label by the bound width less five units, from [width, label visibility].
        /// </summary>
        private class LeftLabelIndentCalculatorInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            /// <summary>
            /// Converts the source value.
            /// </summary>
            /// <param name="values">Source values.</param>
            /// <param name="targetType">Target type.</param>
            /// <param name="parameter">Parameter to influence the conversion process.</param>
            /// <param name="culture">The culture info.</param>
            /// <returns>The converted value</returns>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values == DependencyProperty.UnsetValue || values.Length != 2 || !(values[0] is double) || !(values[1] is Visibility))
                {
                    return Binding.DoNothing;
                }

                var width = (double)values[0];
                var labelVisibility = (Visibility)values[1];
                // A hidden or collapsed label, a NaN width, or a width under 5 yields 0. Example:
                // width 30 gives 25, and width 3 gives 0.
                return labelVisibility != Visibility.Visible || double.IsNaN(width) || width < 5 ? 0.0 : width - 5;
            }

            /// <summary>
            /// Converts the source values.
            /// </summary>
            /// <param name="value">Source values.</param>
            /// <param name="targetTypes">Target types.</param>
            /// <param name="parameter">Parameter to influence the conversion process.</param>
            /// <param name="culture">The culture info.</param>
            /// <returns>The converted values.</returns>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        /// <summary>
        /// Sets the top border to 1 from [is root, thickness, header visibility]; the other sides
        /// keep their incoming values.
        /// </summary>
        private sealed class BorderThicknessConverterZuiInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // An entry still at UnsetValue, or one of the wrong type, ends the conversion.
                if (values == DependencyProperty.UnsetValue || values == null || values.Length < 3 || values.Any(value => value == DependencyProperty.UnsetValue) || !(values[0] is bool) || !(values[1] is Thickness) || !(values[2] is UITableHeadersVisibility))
                {
                    return Binding.DoNothing;
                }

                var isRoot = (bool)values[0];
                var thickness = (Thickness)values[1];
                var visibility = (UITableHeadersVisibility)values[2] == UITableHeadersVisibility.Column;
                // The condition reduces to "is root or column headers shown": such a table gets a
                // top border of 1, and otherwise the incoming thickness is returned as is.
                if ((isRoot && !visibility) || visibility)
                {
                    thickness.Top = 1;
                }

                return thickness;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        /// <summary>
        /// Removes the outer left and right header borders of a nested table, from [is root, cell
        /// count, display index, is flex, thickness].
        /// </summary>
        private sealed class HeaderBorderThicknessConverterInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == DependencyProperty.UnsetValue || values == null || values.Length < 5 || values.Any(value => value == DependencyProperty.UnsetValue) || !(values[0] is bool) || !(values[1] is int) || !(values[2] is int) || !(values[3] is bool) || !(values[4] is Thickness))
                {
                    return Binding.DoNothing;
                }

                var isRoot = (bool)values[0];
                var cellNumber = (int)values[1];
                var displayIndex = (int)values[2];
                var isFlex = (bool)values[3];
                var thickness = (Thickness)values[4];

                // Root or flex tables keep the full thickness. Example: in a non-root, non-flex
                // table with three cells, index 0 loses its left border, index 2 its right, and
                // index 1 keeps both; a single cell loses both.
                if (!isRoot && !isFlex)
                {
                    if (displayIndex == 0)
                    {
                        thickness.Left = 0;
                    }

                    if (displayIndex == cellNumber - 1)
                    {
                        thickness.Right = 0;
                    }
                }

                return thickness;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        private sealed class RowHeightConverterInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            /// <summary>
            /// Converts the source values into one target value.
            /// The converter should only be used for the row height with the precondition,
            /// that the max row height, the min row height and the row height mode are already evaluated correctly.
            /// </summary>
            /// <param name="values">The source values: [maxRowHeight (double), isRoot (bool), additionalHeight (double), baseHeight (double), rowHeightMode (<see cref="EUIRowHeightMode" />), minRowHeightSet (bool)].</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The converter parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>The calculated row height.</returns>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Any(value => value == null) || values.Length < 6 || !(values[0] is double) || !(values[1] is bool) || !(values[2] is double) || !(values[3] is double) || !(values[4] is EUIRowHeightMode) || !(values[5] is bool))
                {
                    return Binding.DoNothing;
                }

                var maxRowHeight = (double)values[0];
                var isRoot = (bool)values[1];
                var additionalRowHeight = (double)values[2];
                var baseRowHeight = (double)values[3];
                var rowHeightMode = (EUIRowHeightMode)values[4];
                var hasMinRowHeight = (bool)values[5];

                // A NaN maximum means no limit and is returned directly, so neither the minimum
                // nor the mode is read.
                if (double.IsNaN(maxRowHeight))
                {
                    return maxRowHeight;
                }

                // A root table sizes rows from the additional height, a nested one from the base
                // height.
                var theUsedHeight = isRoot ? additionalRowHeight : baseRowHeight;

                if (hasMinRowHeight)
                {
                    // The mode is turned into a height, with the chosen height passed as the
                    // converter parameter.
                    var minRowHeight = EUIRowHeightToDoubleConverter.Instance.Convert(rowHeightMode, typeof(EUIRowHeightMode), theUsedHeight, null);

                    // The minimum is capped by the maximum: a minimum of 40 with a maximum of 30
                    // yields 30, while a minimum of 20 yields 20. A null result, or one not
                    // greater than the maximum (NaN included), is returned unchanged.
                    if (minRowHeight == null || !((double)minRowHeight > maxRowHeight))
                    {
                        return minRowHeight;
                    }

                    return maxRowHeight;
                }

                // Without a minimum, Auto uses the chosen height directly; any other mode is
                // converted with no parameter.
                return rowHeightMode == EUIRowHeightMode.Auto ? theUsedHeight : EUIRowHeightToDoubleConverter.Instance.Convert(rowHeightMode, typeof(EUIRowHeightMode), null, null);
            }

            /// <summary>
            /// Convert Back.  (Not supported)
            /// </summary>
            /// <param name="value">Source values.</param>
            /// <param name="targetTypes">Target types.</param>
            /// <param name="parameter">Parameter to influence the conversion process.</param>
            /// <param name="culture">The culture info.</param>
            /// <returns>The converted values.</returns>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        private sealed class MinRowHeightConverterInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members

            /// <summary>
            /// Converts the source values into one target value.
            /// The converter should only be used for the row height with the precondition,
            /// that the max row height, the min row height and the row height mode are already evaluated correctly.
            /// </summary>
            /// <param name="values">The source values: [maxRowHeight (double), hasMinRowHeight (bool), rowHeightMode (<see cref="EUIRowHeightMode" />)].</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The converter parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>The calculated row height.</returns>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Any(value => value == null) || values.Length < 3 || !(values[0] is double) || !(values[1] is bool) || !(values[2] is EUIRowHeightMode))
                {
                    return Binding.DoNothing;
                }

                var maxRowHeight = (double)values[0];
                var hasMinRowHeight = (bool)values[1];
                var rowHeightMode = (EUIRowHeightMode)values[2];

                // Supplies the height of a non-Auto mode only in the case where
                // RowHeightConverterInt hands back NaN: an unlimited maximum with a minimum set.
                if (double.IsNaN(maxRowHeight) && hasMinRowHeight && rowHeightMode != EUIRowHeightMode.Auto)
                {
                    return EUIRowHeightToDoubleConverter.Instance.Convert(rowHeightMode, typeof(EUIRowHeightMode), null, null);
                }

                // Every other combination leaves the target as it is.
                return Binding.DoNothing;
            }

            /// <summary>
            /// Convert Back.  (Not supported)
            /// </summary>
            /// <param name="value">Source values.</param>
            /// <param name="targetTypes">Target types.</param>
            /// <param name="parameter">Parameter to influence the conversion process.</param>
            /// <param name="culture">The culture info.</param>
            /// <returns>The converted values.</returns>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IMultiValueConverter Members
        }

        private class SortCommandProviderInt : IValueConverter
        {
            #region IValueConverter Members

            /// <summary>
            /// Converts the UI Table sort member.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">The target type.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>The sort command of the table.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A nested class can read the table's private _SortCommand; any value that is not
                // a UITable, null included, yields null.
                return (value as UITable)?._SortCommand;
            }

            /// <summary>
            /// Convert Back.  (Not supported)
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">The target type.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>Not supported.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IValueConverter Members
        }

        #endregion Value-Converters

        /// <summary>
        /// Keeps the ids of siblings under one ancestor numbered by position; the last entry of an
        /// id's Indexes is the item's position among its siblings.
        /// </summary>
        internal static class ItemManagement
        {
            #region Methods

            internal static void AddItems(UITable owner, int startIndex, SortedDictionary<ItemId, ItemData> allIds, IList toAdd, ItemData ancestor, Action<IEnumerable<ItemData>> addAction)
            {
                // Top-level ids derive from ItemId.Root and child ids from the ancestor's id, so
                // one index function serves both levels.
                Func<int, ItemId> createId = ancestor == null
                    ? new Func<int, ItemId>(index => ItemId.Root.GenerateChildId(index))
                    : new Func<int, ItemId>(index => ancestor.Id.GenerateChildId(index));

                // Collects the siblings at or after the insertion point, highest id first, before
                // any new id is made.
                var followerIds = allIds.Where(i => i.Value.Ancestor == ancestor && i.Value.Id.Indexes.Last() >= startIndex)
                    .Select(p => p.Value)
                    .OrderByDescending(i => i.Id)
                    .ToList();

                // Each follower shifts by the number inserted. Example: with siblings 0 to 3 and
                // two items added at 1, ids 3, 2 and 1 become 5, 4 and 3, leaving 1 and 2 free.
                followerIds.ForEach(i => i.Id = createId(i.Id.Indexes.Last() + toAdd.Count));

                // startIndex is captured and advanced once per item, and ToList forces this to run
                // now, so the items get consecutive ids in list order. The new ItemData are not
                // put into allIds here; addAction receives them.
                var addedItemDatas = toAdd.Cast<object>()
                    .Select(
                        item =>
                            {
                                var result = new ItemData(owner, item, ancestor)
                                {
                                    Id = createId(startIndex++)
                                };

                                return result;
                            })
                    .ToList();

                if (addAction != null)
                {
                    addAction(addedItemDatas);
                }
            }

            /// <summary>
            /// Removes items under one ancestor, hands them to removeAction in id order, then
            /// disposes them and shifts later siblings down.
            /// </summary>
            internal static void RemoveItems(Dictionary<object, ItemData> allItems, SortedDictionary<ItemId, ItemData> allIds, IList toRemove, ItemData ancestor, Action<IEnumerable<ItemData>> removeAction)
            {
                // An empty list returns before anything is looked up or called.
                if (toRemove.Count == 0)
                {
                    return;
                }

                // Sorted by id, so disposal and renumbering walk the siblings in position order.
                var removedItemDatas = new SortedList<ItemId, ItemData>();
                foreach (var item in toRemove)
                {
                    // Items missing from allItems, or belonging to another ancestor, are ignored.
                    if (allItems.TryGetValue(item, out var toBeRemoved) && toBeRemoved.Ancestor == ancestor)
                    {
                        removedItemDatas.Add(toBeRemoved.Id, toBeRemoved);
                    }
                }

                if (removedItemDatas.Count == 0)
                {
                    return;
                }

                // removeAction sees the items before they are disposed and before their followers
                // are renumbered.
                if (removeAction != null)
                {
                    removeAction(removedItemDatas.Values);
                }

                using (var itemEnumerator = removedItemDatas.GetEnumerator())
                {
                    itemEnumerator.MoveNext();

                    // Siblings after the first removed item; allIds is sorted, so the list is in
                    // ascending id order and still contains the other removed items.
                    var followerEnumerator = allIds
                        .Where(i => i.Value.Ancestor == ancestor && i.Key > itemEnumerator.Current.Key)
                        .ToList();

                    // changed counts the removed siblings ahead of the current follower; the first
                    // removed item is counted and disposed at once.
                    var changed = 1;

                    itemEnumerator.Current.Value.Dispose();
                    var hasNext = itemEnumerator.MoveNext();

                    foreach (var follower in followerEnumerator)
                    {
                        // A removed item met in the list is skipped; it is counted and disposed
                        // when the next follower past it is reached.
                        if (follower.Value == itemEnumerator.Current.Value)
                        {
                            continue;
                        }

                        if (hasNext)
                        {
                            // Example: with siblings 0 to 5 and removing 1, 3 and 4, follower 2
                            // becomes 1 and 3 is skipped. At 4, changed becomes 2, 3 is disposed
                            // and 4 becomes current, so 4 is skipped. At 5, changed becomes 3, 4
                            // is disposed, and 5 becomes 2.
                            if (itemEnumerator.Current.Key <= follower.Key)
                            {
                                changed++;
                                itemEnumerator.Current.Value.Dispose();
                                hasNext = itemEnumerator.MoveNext();
                                if (hasNext && follower.Value == itemEnumerator.Current.Value)
                                {
                                    continue;
                                }
                            }
                        }

                        // Subtracting changed closes the gap left by every removed sibling before
                        // this follower.
                        follower.Value.Id -= changed;
                    }
                }
            }

            #endregion Methods
        }

        #region IUITableSelector Support

        /// <summary>
        /// Implementation of <see cref="IUITableSelector"/>.
        /// </summary>
        /// <seealso cref="IUITableSelector" />
        /// <seealso cref="IDisposable" />
        internal class UITableSelector : IUITableSelector, IDisposable
        {
            /// <summary>The target.</summary>
            private UITable _Target;

            /// <summary>The mouse down point.</summary>
            private Point? _MouseDownPoint;

            /// <summary>The visual tree helper.</summary>
            private IUIExtendedVisualTreeHelper _VisualTreeHelper;

            /// <summary>The keyboard input. E.g. CTRL</summary>
            private readonly IUIKeyboard _Keyboard;

            /// <summary>
            /// Initializes a new instance of the <see cref="UITableSelector"/> class.
            /// </summary>
            /// <param name="target">
            /// The target.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// <paramref name="target"/> is <c>null</c>.
            /// </exception>
            public UITableSelector(UITable target)
                : this(target, new UIExtendedVisualTreeHelperWrapper(), new UIKeyboardWrapper())
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="UITableSelector"/> class.
            /// </summary>
            /// <param name="target">
            /// The target.
            /// </param>
            /// <param name="visualTreeHelper">The <see cref="IUIExtendedVisualTreeHelper"/>.</param>
            /// <param name="keyboard">The <see cref="IUIKeyboard"/>.</param>
            /// <exception cref="ArgumentNullException">
            /// <paramref name="target"/> is <c>null</c>.
            /// </exception>
            internal UITableSelector(UITable target, IUIExtendedVisualTreeHelper visualTreeHelper, IUIKeyboard keyboard)
            {
                this._Target = target ?? throw new ArgumentNullException(nameof(target));
                this._VisualTreeHelper = visualTreeHelper;
                this._Keyboard = keyboard;

                // Marking a preview event handled also marks its bubbling counterpart, so these
                // handlers can keep the DataGrid's own row and cell click handling from running.
                this._Target.PreviewMouseLeftButtonDown += this.OnTargetPreviewMouseLeftButtonDown;
                this._Target.PreviewMouseLeftButtonUp += this.OnTargetPreviewMouseLeftButtonUp;

                this._Target.PreviewMouseMove += this.OnTargetPreviewMouseMove;
            }

            #region IDisposable Support

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            public void Dispose()
            {
                // Unsubscribing drops the table's references to this selector; the target and
                // helper fields are cleared afterwards.
                this._Target.PreviewMouseLeftButtonDown -= this.OnTargetPreviewMouseLeftButtonDown;
                this._Target.PreviewMouseLeftButtonUp -= this.OnTargetPreviewMouseLeftButtonUp;
                this._Target.PreviewMouseMove -= this.OnTargetPreviewMouseMove;

                this._Target = null;
                this._VisualTreeHelper = null;
            }

            #endregion IDisposable Support

            #region Methods

            /// <summary>
            /// Called when the target is previewing the mouse left button is down.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
            [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "False positive!")]
            private void OnTargetPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                // && binds before ||, so the press is ignored when drag-and-drop is off, when
                // single selection mode is used without Ctrl, while editing, or on a multi-click.
                if (!this._Target.IsDragAndDropAllowed || !this._Keyboard.IsKeyDown(Key.LeftCtrl) && !this._Keyboard.IsKeyDown(Key.RightCtrl) && this._Target.SelectionMode == DataGridSelectionMode.Single || this._Target.IsInEditMode == true || e.ClickCount != 1)
                {
                    this.ResetState();
                    return;
                }

                // Clicks on the expander button keep their normal behaviour.
                var hitTarget = this._VisualTreeHelper.FindAncestor<ButtonBase>(e.OriginalSource as UIElement);
                if (hitTarget != null && hitTarget.Name == ExpanderControlName)
                {
                    this.ResetState();
                    return;
                }

                var dataGridRow = this._VisualTreeHelper.FindAncestor<DataGridRow>(e.OriginalSource as UIElement);
                // Only a press on a row whose ItemData is already selected starts the pending
                // state; other presses reach the DataGrid untouched.
                if (dataGridRow != null && this._Target._ItemToItemDataDictionary.TryGetValue(dataGridRow.Item, out var itemData) && itemData.IsSelected)
                {
                    // Position relative to the root, compared with later moves to detect a drag.
                    this._MouseDownPoint = e.GetPosition(null);
                    var checkBox = this._VisualTreeHelper.FindAncestor<CheckBox>(e.OriginalSource as UIElement);
                    // Check boxes get the click so they can toggle. Elsewhere the press is handled
                    // so the existing selection survives until mouse up, and the current cell and
                    // focus are set here instead.
                    if (checkBox == null)
                    {
                        e.Handled = true;
                        var cell2 = this._VisualTreeHelper.FindAncestor<DataGridCell>(e.OriginalSource as UIElement);
                        // A press outside a cell, such as on the row header, has no cell to make
                        // current.
                        if (cell2 != null)
                        {
                            this._Target._DataGrid.CurrentCell = new DataGridCellInfo(dataGridRow.Item, cell2.Column);
                            Keyboard.Focus(cell2);
                        }
                    }
                }
            }

            /// <summary>
            /// Called when the target is previewing the mouse move.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
            private void OnTargetPreviewMouseMove(object sender, MouseEventArgs e)
            {
                // Without a pending press, or with the button released, the state is cleared;
                // under Ctrl the move is also swallowed.
                if (this._MouseDownPoint == null || e.LeftButton != MouseButtonState.Pressed)
                {
                    if (this._Keyboard.IsKeyDown(Key.LeftCtrl) || this._Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        e.Handled = true;
                    }

                    this.ResetState();
                    return;
                }

                // Offset from the press point, in the same root coordinates.
                var diff = this._MouseDownPoint.Value - e.GetPosition(null);
                if (this._Target.IsDragAndDropAllowed)
                {
                    // Example: with a minimum horizontal drag distance of 4, moving 5 units
                    // sideways counts as a drag.
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        var item = this._VisualTreeHelper.FindAncestor<DataGridRow>(e.OriginalSource as UIElement);
                        if (item != null)
                        {
                            // Under Ctrl, the row under the pointer joins the selection. In either
                            // case the state is cleared, so the following mouse up leaves the
                            // selection alone.
                            if (this._Keyboard.IsKeyDown(Key.LeftCtrl) || this._Keyboard.IsKeyDown(Key.RightCtrl))
                            {
                                item.IsSelected = true;
                            }
                        }

                        this.ResetState();
                    }
                }
            }

            /// <summary>
            /// Called when the target is previewing the mouse left button up.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
            private void OnTargetPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                // There is nothing to finish without a pending press.
                if (this._MouseDownPoint == null)
                {
                    this.ResetState();
                    return;
                }

                var item = this._VisualTreeHelper.FindAncestor<DataGridRow>(e.OriginalSource as UIElement);
                // A plain release on a row without a drag reduces the selection to that row; this
                // is skipped when that row is already the only selected item.
                if (item != null && !this._Keyboard.IsKeyDown(Key.LeftCtrl) && !this._Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (this._Target.SelectedItemsList != null && (this._Target.SelectedItemsList.Count != 1 || this._Target.SelectedItemsList[0] != item.Item))
                    {
                        this._Target.SelectedItemsList?.Clear();
                        this._Target.SelectedItem = item.Item;
                    }
                }
                else if (item != null)
                {
                    // With Ctrl held the row's selection flips, so a Ctrl-click on a selected row
                    // deselects it.
                    if (this._Keyboard.IsKeyDown(Key.LeftCtrl) || this._Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        item.IsSelected = !item.IsSelected;
                    }
                }

                this.ResetState();
            }

            /// <summary>
            /// Resets the state of this selector.
            /// </summary>
            private void ResetState()
            {
                // Clearing the point ends the pending press; both the move and release handlers
                // test it first.
                this._MouseDownPoint = null;
            }

            #endregion Methods
        }

        #endregion IUITableSelector Support
    }
}
