/*
 * Holds the per-row state of a hierarchical table and the WPF converters its row, cell and header
 * templates bind to. ItemData wraps one source item and keeps its position as an ItemId path. It
 * registers itself in the table's id dictionary and tracks expansion, selection, hover and
 * separator state. It also pushes visibility and expansion changes down through its children.
 * ItemId is a value type: a path of child indexes compared in depth-first order, with Root as the
 * empty path. The converters turn bound values into row links, hover flags, expander visibility,
 * indents, brushes and header or cell margins; the multi-value ones return Binding.DoNothing when
 * the inputs have the wrong count or types.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public partial class UITable : Control, IDisposable
  {
    internal partial class ItemData : UIViewModel, IItemData, IDisposable, IEnumerable<ItemData>, IEnumerable
    {
      /// <summary>
      /// Owning table; the Id setter and the child-management methods read and write its
      /// dictionaries through this reference.
      /// </summary>
      public UITable Table { get; private set; }

      IEnumerable<IItemData> IItemData.Children => Children;

      /// <summary>
      /// Returns the live backing list, not a copy. It is null until ResetItems builds it and stays
      /// null when there is no child collection, so callers must check for null.
      /// </summary>
      public IList<ItemData> Children => _Children;

      IItemData IItemData.Ancestor => Ancestor;

      public ItemData Ancestor { get; private set; }

      public object Item { get; private set; }

      /// <summary>
      /// Setting a new id keeps the table's id-to-item dictionary in step, re-keys the whole
      /// subtree and recomputes the automation id.
      /// </summary>
      public ItemId Id
      {
        get
        {
          return _Id;
        }

        set
        {
          if (_Id != value)
          {
            // Root ids are never stored in the dictionary, so only a real old id is removed. This
            // keeps each id mapped to at most one item.
            if (_Id != ItemId.Root)
            {
              Table._ItemIdToItemDataDictionary.Remove(_Id);
            }

            _Id = value;
            if (_Id != ItemId.Root)
            {
              Table._ItemIdToItemDataDictionary[_Id] = this;

              // Each child keeps its own last index but takes the new prefix. For example, when
              // the parent moves from \0.2 to \0.3, child \0.2.1 becomes \0.3.1. Assigning through
              // the child's setter repeats this down the subtree.
              if (_Children != null)
              {
                _Children.ForEach(c =>
                {
                  if (c.Id != ItemId.Root)
                  {
                    c.Id = Id.GenerateChildId(c.Id.Indexes.Last());
                  }
                });
              }
            }

            // An item that supplies its own non-null automation id keeps it; otherwise the id is
            // the AUTOMATIONID_ITEM prefix plus the path text. The value is recomputed on every id
            // change, including a change to Root.
            AutomationId = (Item is IUIAutomationId columnAutomation && (columnAutomation).AutomationId != null ? (columnAutomation).AutomationId : AUTOMATIONID_ITEM + _Id.ToString());
          }
        }
      }

      public string AutomationId { get; private set; }

      /// <summary>
      /// Drag and drop is offered when there is no child collection at all, or when that collection
      /// implements the non-generic IList.
      /// </summary>
      public bool IsDragAndDropAvailable { get { return _ChildrenCollection == null || (_ChildrenCollection as IList) != null; } }

      public DataGridRow Row
      {
        get
        {
          return _Row;
        }
        set
        {
          // Runs only when SetProperty reports a change. A new row can change the reported level
          // and visibility, so the whole subtree is refreshed with hierarchy notifications.
          if (SetProperty(ref _Row, value, "Row"))
          {
            OnPropertyChanged(() => HierarchyLevel);
            UpdateVisibility(raiseHierarchyChanged: true);
          }
        }
      }

      public bool IsExpandable
      {
        get
        {
          // Only the Auto mode, or the lack of a valid mode property, lets the user toggle
          // expansion. Other modes make the item non-expandable even when it has a child
          // collection.
          return _ChildrenCollection != null &&
              (_ExpandModeProperty == null || !_ExpandModeProperty.IsValid || _ExpandModeProperty.Value == EUITableItemExpandMode.Auto);
        }
      }

      public bool HasChildren { get { return _Children != null && _Children.Count > 0; } }

      public bool IsExpanded
      {
        get
        {
          EUITableItemExpandMode expandMode = _ExpandModeProperty != null && _ExpandModeProperty.IsValid ? _ExpandModeProperty.Value : EUITableItemExpandMode.Auto;

          // In Always mode the item counts as expanded whenever it has children, whatever
          // _IsExpanded holds. In Auto mode it follows _IsExpanded, and any other mode yields
          // false.
          return (HasChildren && expandMode == EUITableItemExpandMode.Always) ||
                 (expandMode == EUITableItemExpandMode.Auto && _IsExpanded);
        }

        set
        {
          // Compares against the stored flag, not the mode-adjusted getter, so a set can store a
          // value that the getter then overrides.
          if (_IsExpanded != value)
          {
            // The flag change, the write-back and the subtree refresh are wrapped between the
            // table's Lock and Unlock visibility calls, so the table sees them as one batch.
            Table.LockUpdateItemsVisibility();
            _IsExpanded = value;

            // Writes the new state back to the bound expansion property, but only when that
            // property is present and valid.
            if (_IsExpandedProperty != null && _IsExpandedProperty.IsValid)
            {
              _IsExpandedProperty.Value = value;
            }

            OnPropertyChanged("IsExpanded");

            // Expanding does not change any child's level, so no hierarchy notification is raised.
            UpdateExpansionAndVisibilityOnChildren(false);
            Table.UnlockUpdateItemsVisibility();
          }
        }
      }

      public EUITableItemExpanderVisibility ExpanderVisibility => _ExpanderVisibilityProperty == null || !_ExpanderVisibilityProperty.IsValid ? EUITableItemExpanderVisibility.Auto : _ExpanderVisibilityProperty.Value;

      /// <summary>
      /// Computed recursively up the ancestor chain. A top-level item is 0 and a grandchild is 2.
      /// </summary>
      public int HierarchyLevel => Ancestor == null ? 0 : Ancestor.HierarchyLevel + 1;

      /// <summary>
      /// True only when every ancestor up to the top is both visible and expanded.
      /// </summary>
      public bool IsVisible => Ancestor == null || (Ancestor.IsVisible && Ancestor.IsExpanded);

      public bool IsSelected
      {
        get
        {
          return _IsSelected;
        }

        set
        {
          SetProperty(ref _IsSelected, value, "IsSelected");
        }
      }

      public bool IsHighlighted
      {
        get
        {
          return _IsHighlighted;
        }

        set
        {
          SetProperty(ref _IsHighlighted, value, "IsHighlighted");
        }
      }

      public bool HasSeparator
      {
        get
        {
          return _HasSeparator;
        }

        set
        {
          SetProperty(ref _HasSeparator, value, "HasSeparator");
        }
      }

      /// <summary>
      /// Gets or sets the left margin for the separator.
      /// </summary>
      public double SeparatorLeftMargin
      {
        get
        {
          return _SeparatorMargin;
        }

        set
        {
          SetProperty(ref _SeparatorMargin, value, "SeparatorLeftMargin");
        }
      }

      public object LeftLabel => _LeftLabelProperty?.Value;

      public double LeftLabelOffset
      {
        get
        {
          // A missing or invalid property gives 0.
          double value = _LeftLabelOffsetProperty != null && _LeftLabelOffsetProperty.IsValid ? _LeftLabelOffsetProperty.Value : 0;
          // A NaN or infinite value falls back to the property's default, or to 0 when there is no
          // property. For example, a value of NaN with a default of 4 yields 4.
          return double.IsNaN(value) || double.IsInfinity(value) ? _LeftLabelOffsetProperty?.DefaultValue ?? 0 : value;
        }
      }

      /// <summary>
      /// Falls back to None when the property is absent or invalid.
      /// </summary>
      public EUITableRowColors RowColor => _RowColorProperty == null || !_RowColorProperty.IsValid ? EUITableRowColors.None : _RowColorProperty.Value;

      public bool IsHovered
      {
        get
        {
          return _IsHovered;
        }

        set
        {
          SetProperty(ref _IsHovered, value, "IsHovered");
        }
      }

      private static readonly IEnumerator<ItemData> _EmptyEnumerator = Enumerable.Empty<ItemData>().GetEnumerator();

      private void RemoveItems(NotifyCollectionChangedEventArgs args, bool removeFromSelection = false)
      {
        // Does nothing when there are no children yet or the event carries no removed items.
        if (_Children != null && args.OldItems != null && args.OldItems.Count > 0)
        {
          if (removeFromSelection && Table != null)
          {
            // With removeFromSelection, a removed item is cleared from the single selection if it
            // is the selected one, and removed from the selected-items list.
            foreach (object item in args.OldItems)
            {
              if (Table.SelectedItem == item)
              {
                Table.SelectedItem = null;
              }

              Table.SelectedItemsList?.Remove(item);
            }
          }

          if (Table != null)
          {
            // Hands both table dictionaries, the removed source items and this item to
            // ItemManagement, with the overload below as the callback that removes the resolved
            // ItemData entries.
            ItemManagement.RemoveItems(Table._ItemToItemDataDictionary, Table._ItemIdToItemDataDictionary, args.OldItems, this, RemoveItems);
          }
        }
      }

      private void RemoveItems(IEnumerable<ItemData> items)
      {
        // Materialized once so the same sequence is not enumerated twice: once for the table and
        // once for the child list.
        ItemData[] itemsToRemove = items as ItemData[] ?? items.ToArray();

        Table.RemoveItems(itemsToRemove);
        foreach (ItemData item in itemsToRemove)
        {
          _Children.Remove(item);
        }
      }

      private void MoveReplaceItems(NotifyCollectionChangedEventArgs args)
      {
        // A move or replace is handled as a removal that leaves the selection untouched, followed
        // by an add.
        RemoveItems(args, false);
        AddItems(args);
      }

      /// <summary>
      /// Resets the children.
      /// </summary>
      private void ResetItems()
      {
        if (_Children != null)
        {
          // The old children are taken off the table and disposed before the list is dropped.
          Table.RemoveItems(_Children);
          _Children.ForEach(c => c.Dispose());
          _Children.Clear();
          _Children = null;
        }

        if (_ChildrenCollection != null)
        {
          // The counter is captured by the lambda and ToList runs the query once, so children are
          // numbered in collection order. For example, under parent \2 they become \2.0, \2.1 and
          // so on. Each Id assignment also registers the child in the id dictionary, because a
          // child id always has at least one index.
          int pos = 0;
          _Children = _ChildrenCollection
              .Select(item => new ItemData(Table, item, this) { Id = Id.GenerateChildId(pos++) })
              .ToList();

          // When the child collection is null, _Children stays null after the reset and nothing is
          // added.
          Table.AddItems(_Children);
        }
      }

      /// <summary>
      /// Asks the table to update this item, raises IsVisible, then recurses. UpdateVisibility and
      /// UpdateExpansionAndVisibility call each other through the children, so one call walks the
      /// whole subtree depth first.
      /// </summary>
      private void UpdateVisibility(bool raiseHierarchyChanged = false)
      {
        Table.UpdateItemVisibility(this);
        OnPropertyChanged(() => IsVisible);
        UpdateExpansionAndVisibilityOnChildren(raiseHierarchyChanged);
      }

      private void UpdateExpansionAndVisibilityOnChildren(bool raiseHierarchyChanged)
      {
        if (_Children == null)
        {
          return;
        }

        foreach (ItemData child in _Children)
        {
          child.UpdateExpansionAndVisibility(raiseHierarchyChanged);
        }
      }

      private void UpdateExpansionAndVisibility(bool raiseHierarchyChanged)
      {
        if (raiseHierarchyChanged)
        {
          OnPropertyChanged(() => HierarchyLevel);
        }

        UpdateVisibility();

        // A visible item whose valid mode is not Auto has its expansion forced: Always sets it to
        // true and any other mode sets it to false. The IsExpanded setter then refreshes this
        // item's own children if the value changed.
        if (IsVisible && _ExpandModeProperty != null && _ExpandModeProperty.IsValid)
        {
          EUITableItemExpandMode expandMode = _ExpandModeProperty.Value;
          if (expandMode != EUITableItemExpandMode.Auto)
          {
            IsExpanded = expandMode == EUITableItemExpandMode.Always;
          }
        }
      }
    }

    /// <summary>
    /// Path of child indexes from the top level, ordered depth first; Root has no indexes.
    /// </summary>
    internal struct ItemId : IEquatable<ItemId>, IComparable<ItemId>
    {
      public static readonly ItemId Root = new ItemId(null);

      /// <summary>
      /// An empty array is normalized to null, so an empty path and a null path both equal Root.
      /// </summary>
      public ItemId(int[] indexes) => Indexes = indexes == null || indexes.Length == 0 ? null : indexes;

      /// <summary>
      /// Gets the id.
      /// </summary>
      public IList<int> Indexes { get; }

      /// <summary>
      /// Copies the indexes before appending, so the current id is never changed. For example,
      /// Root.GenerateChildId(3) gives \3.
      /// </summary>
      public ItemId GenerateChildId(int index)
      {
        List<int> result = Indexes?.ToList() ?? new List<int>();

        result.Add(index);

        return new ItemId(result.ToArray());
      }

      /// <summary>
      /// object.Equals boxes both values and ends in the CompareTo-based Equals, so two ids with
      /// different arrays but the same indexes are equal.
      /// </summary>
      public static bool operator ==(ItemId a, ItemId b) => object.Equals(a, b);

      public static bool operator !=(ItemId a, ItemId b) => !object.Equals(a, b);

      /// <summary>
      /// Relies on CompareTo returning exactly 1 or -1 for unequal ids, which it does.
      /// </summary>
      public static bool operator >(ItemId a, ItemId b) => a.CompareTo(b) == 1;

      public static bool operator <(ItemId a, ItemId b) => a.CompareTo(b) == -1;

      public static bool operator <=(ItemId a, ItemId b) => a.CompareTo(b) <= 0;

      public static bool operator >=(ItemId a, ItemId b) => a.CompareTo(b) >= 0;

      /// <summary>
      /// Shifts only the last index and copies the array. For example, \1.4 + 2 gives \1.6. The
      /// operand must not be Root, because Root has no indexes to copy.
      /// </summary>
      public static ItemId operator +(ItemId a, int value)
      {
        int[] indexes = a.Indexes.ToArray();
        int high = indexes.Length - 1;
        indexes[high] += value;
        return new ItemId(indexes);
      }

      public static ItemId operator -(ItemId a, int value) => a + (value * -1);

      public bool Equals(ItemId other) => CompareTo(other) == 0;

      public override bool Equals(object obj)
      {
        if (obj is ItemId id)
        {
          return Equals(id);
        }

        return false;
      }

      public override int GetHashCode()
      {
        if (Indexes != null && Indexes.Count > 0)
        {
          // XORs the element hashes, and the first element seeds the value. Whenever the running
          // value reaches 0, the next element replaces it instead. For example, [1,1,2] gives 1,
          // then 0, then 2.
          return Indexes.Aggregate(0, (accu, curr) => accu == 0 ? curr.GetHashCode() : accu ^ curr.GetHashCode());
        }

        return 0;
      }

      public int CompareTo(ItemId other)
      {
        // Reference equality covers two Root ids, whose Indexes are both null.
        if (Indexes == other.Indexes)
        {
          return 0;
        }

        // Root sorts before every other id.
        if (Indexes == null && other.Indexes != null)
        {
          return -1;
        }

        if (other.Indexes == null)
        {
          return 1;
        }

        int high = Indexes?.Count ?? 0;

        if (other.Indexes.Count < high)
        {
          high = other.Indexes.Count;
        }

        // Compares the shared prefix index by index; the first difference decides the order.
        for (int i = 0; i < high; i++)
        {
          if (Indexes[i] != other.Indexes[i])
          {
            if (Indexes[i] < other.Indexes[i])
            {
              return -1;
            }
            else
            {
              return 1;
            }
          }
        }

        // With equal prefixes, equal lengths mean equal paths and the shorter path comes first.
        // This gives the order \1 < \1.0 < \1.1 < \2.
        if (Indexes?.Count == other.Indexes.Count)
        {
          return 0;
        }
        else if (Indexes?.Count < other.Indexes.Count)
        {
          return -1;
        }
        else
        {
          return 1;
        }
      }

      public override string ToString()
      {
        // The text is a backslash followed by invariant-culture indexes joined with dots. Root
        // gives \ and [0,2] gives \0.2.
        string result = "\\";

        if (Indexes != null && Indexes.Count > 0)
        {
          // The empty seed is replaced by the first element, so no leading dot appears.
          result += Indexes.Select(i => i.ToString(CultureInfo.InvariantCulture)).Aggregate(string.Empty, (accu, curr) => string.IsNullOrWhiteSpace(accu) ? curr : accu + "." + curr);
        }

        return result;
      }
    }

    /// <summary>
    /// Expects the hover flag, the row item and the table. It returns the hover flag unchanged and
    /// updates the table's hovered item as a side effect.
    /// </summary>
    private sealed class DataGridRowMouseOver : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length != 3)
        {
          return Binding.DoNothing;
        }

        object item = values[1];

        if (values[2] is UITable table && values[0] is bool isHovered)
        {
          // The new-item placeholder and items without an ItemData entry are ignored.
          if (item != null && item != CollectionView.NewItemPlaceholder && table._ItemToItemDataDictionary.TryGetValue(item, out ItemData data))
          {
            if (isHovered)
            {
              // The previously hovered item is cleared first, so through this converter only the
              // newest item keeps its hover flag.
              ResetHoveredItem(table);
              table.SetHoveredItem(item);
              if (data != null)
              {
                data.IsHovered = true;
              }
            }
            else if (table.HoveredItem != null && table.HoveredItem == item)
            {
              // Leaving a row clears the hover state only if that row's item is the one currently
              // recorded.
              table.SetHoveredItem(null);
              if (data != null)
              {
                data.IsHovered = false;
              }
            }
          }
        }

        return values[0];
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }

      private void ResetHoveredItem(UITable table)
      {
        if (table.HoveredItem != null && table._ItemToItemDataDictionary.TryGetValue(table.HoveredItem, out ItemData data))
        {
          data.IsHovered = false;
          table.SetHoveredItem(null);
        }
      }
    }

    /// <summary>
    /// Expects the row, its item and the table, and resolves the item to its ItemData.
    /// </summary>
    private sealed class DataGridRowToTreeItem : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length != 3 ||
            !(values[0] is DataGridRow row))
        {
          return Binding.DoNothing;
        }

        if (values[2] is UITable table && values[1] != CollectionView.NewItemPlaceholder && values[1] != null)
        {
          // Copies the table's color scheme onto the row before it is bound.
          ApplicationResources.SetColorScheme(row, ApplicationResources.GetColorScheme(table));

          // Looks up the item in the dictionary, and falls back to the item itself when it is
          // already an ItemData.
          ItemData result = table._ItemToItemDataDictionary.ContainsKey(values[1]) ? table._ItemToItemDataDictionary[values[1]] : values[1] as ItemData;
          if (result != null)
          {
            // Assigning the row triggers the Row setter's level and visibility refresh for this
            // item's subtree.
            result.Row = row;
          }

          return result;
        }

        return null;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Expects the cell, an unused value, the has-children flag, the expandable flag and the
    /// expander visibility.
    /// </summary>
    private sealed class DataGridCellToToggleButtonVisibility : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length != 5 ||
            !(values[0] is DataGridCell) ||
            !(values[2] is bool) ||
            !(values[3] is bool) ||
            !(values[4] is EUITableItemExpanderVisibility))
        {
          return Binding.DoNothing;
        }

        DataGridCell cell = (values[0] as DataGridCell);
        bool hasChildren = (bool)values[2];
        bool itemIsExpandable = (bool)values[3];
        EUITableItemExpanderVisibility expanderVisibility = (EUITableItemExpanderVisibility)values[4];

        IUITableInternalHierarchicalColumn column = cell.Column as IUITableInternalHierarchicalColumn;
        if (column == null)
        {
          // Non-hierarchical columns get Hidden, which in WPF keeps the layout space.
          return Visibility.Hidden;
        }

        if (expanderVisibility == EUITableItemExpanderVisibility.Never)
        {
          return Visibility.Collapsed;
        }

        // In Auto mode, a value of true for has-children with a value of false for expandable
        // gives Hidden; in Always mode children alone are enough for Visible.
        return hasChildren && (itemIsExpandable || expanderVisibility == EUITableItemExpanderVisibility.Always) ? Visibility.Visible : Visibility.Hidden;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    private sealed class HeadersVisibilityToVisibilityConverter : IValueConverter
    {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        bool isVisible = false;

        if (value is UITableHeadersVisibility && parameter is UITableHeadersVisibility)
        {
          UITableHeadersVisibility headersVisibility = (UITableHeadersVisibility)value;
          UITableHeadersVisibility testVisibility = (UITableHeadersVisibility)parameter;

          if (headersVisibility == UITableHeadersVisibility.Column)
          {
            // Visible only when headers are Column and the parameter is Column or None; every
            // other combination gives Collapsed.
            isVisible = testVisibility == UITableHeadersVisibility.Column || testVisibility == UITableHeadersVisibility.None;
          }
        }

        if (targetType == typeof(Visibility))
        {
          return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        // Any target type other than Visibility gets UnsetValue.
        return DependencyProperty.UnsetValue;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    private sealed class UITableHeadersVisibilityToDataGridHeaderVisibilityConverter : IValueConverter
    {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        if (value is UITableHeadersVisibility)
        {
          UITableHeadersVisibility headersVisibility = (UITableHeadersVisibility)value;
          // Column maps to the DataGrid's Column value; every other value maps to None.
          if (headersVisibility == UITableHeadersVisibility.Column)
          {
            return DataGridHeadersVisibility.Column;
          }
          else
          {
            return DataGridHeadersVisibility.None;
          }
        }
        else
        {
          return DependencyProperty.UnsetValue;
        }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    private sealed class ItemExpanderIndentConverterInt : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length != 3 ||
            !(values[0] is int) || !(values[1] is double) || !(values[2] is double))
        {
          return Binding.DoNothing;
        }

        double level = (int)values[0];
        double offset = (double)values[1];
        double indent = (double)values[2];

        // Level 2 with an indent of 16 and an offset of 4 gives 36.
        double result = (level * indent) + offset;

        // Results below double.Epsilon, including negative ones, become 0.
        return result < double.Epsilon ? 0 : result;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    private sealed class SelectionColorConverterInt : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length != 4 ||
            !(values[0] is bool) ||
            !(values[1] is UITable) ||
            !(values[2] is Brush) ||
            !(values[3] is Brush))
        {
          return Binding.DoNothing;
        }

        bool isSelected = (bool)values[0];
        UITable table = (UITable)values[1];
        Brush background = (Brush)values[2];
        Brush selectedBackground = (Brush)values[3];

        // The selected brush is used only when the item is selected and the table enables the
        // alternative node selection color.
        if (isSelected && table.IsAlternativeNodeSelectionColor)
        {
          return selectedBackground;
        }

        return background;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Expects the column count, the header index, the padding, the text view margin, the border
    /// mode, the forced-tree flag and the tree-available flag. It reads the vertical scroll bar
    /// visibility from values[8]; values[7] is not read.
    /// </summary>
    private sealed class IsFirstOrLastHeaderItemPaddingConverterInt : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length < 7 ||
            !(values[0] is int) ||
            !(values[1] is int) ||
            !(values[2] is Thickness) ||
            !(values[3] is Thickness) ||
            !(values[4] is EUIBorderMode) ||
            !(values[5] is bool) ||
            !(values[6] is bool) ||
            !(values[8] is ScrollBarVisibility))
        {
          return Binding.DoNothing;
        }

        int count = (int)values[0];
        int index = (int)values[1];
        Thickness padding = (Thickness)values[2];
        Thickness textViewMargin = (Thickness)values[3];
        EUIBorderMode borderMode = (EUIBorderMode)values[4];
        bool forceTreeLayout = (bool)values[5];
        bool isTreeAvailable = (bool)values[6];
        Thickness result = padding;
        ScrollBarVisibility vbVisibility = (ScrollBarVisibility)values[8];

        // The text box's own view margin is added horizontally to the bound margin.
        textViewMargin.Left += UITextBox._TextViewMargin.Left;
        textViewMargin.Right += UITextBox._TextViewMargin.Right;

        if (forceTreeLayout)
        {
          // In forced tree layout, padding is kept, except that the last column gets a right value
          // of 16 while the vertical scroll bar is not disabled.
          if (count - 1 == index && vbVisibility != ScrollBarVisibility.Disabled)
          {
            result.Right = 16;
          }

          return result;
        }

        switch (count)
        {
          case 0:
            return padding;
          case 1:
            // A single column takes both the left and the right margin.
            result.Left = textViewMargin.Left;
            result.Right = textViewMargin.Right;
            break;
          default:
            if (index == 0)
            {
              // The first column takes the left margin, which is 1 less in Integrated border mode
              // when a tree is available. Middle columns keep the padding: for example, index 1 of
              // 3 is unchanged.
              result.Left = borderMode == EUIBorderMode.Integrated && isTreeAvailable ? textViewMargin.Left - 1 : textViewMargin.Left;
            }

            if (index == count - 1)
            {
              result.Right = textViewMargin.Right;
            }

            break;
        }

        return result;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    private sealed class IsFirstOrLastCellItemMarginConverterInt : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length < 2 ||
            !(values[0] is int) ||
            !(values[1] is int))
        {
          return Binding.DoNothing;
        }

        int count = (int)values[0];
        int index = (int)values[1];
        // Gives 1 on the left of the first column and 1 on the right of the last, so one column
        // gets both, and middle columns get 0.
        Thickness result = new Thickness
        {
          Left = index == 0 ? 1 : 0,
          Right = index == count - 1 ? 1 : 0
        };

        return result;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Follows the same rules as the header padding converter. The index comes from the column's
    /// DisplayIndex, the count comes from the table's columns and the scroll bar visibility comes
    /// from values[9].
    /// </summary>
    private sealed class IsFirstOrLastCellContentPresenterMarginConverterInt : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        if (values == null || values == DependencyProperty.UnsetValue || values.Length < 7 ||
            !(values[0] is UITable) ||
            !(values[1] is IUITableInternalColumn) ||
            !(values[2] is Thickness) ||
            !(values[3] is Thickness) ||
            !(values[4] is EUIBorderMode) ||
            !(values[5] is bool) ||
            !(values[6] is bool) ||
            !(values[9] is ScrollBarVisibility))
        {
          return Binding.DoNothing;
        }

        UITable table = (UITable)values[0];
        IUITableInternalColumn column = (IUITableInternalColumn)values[1];
        Thickness padding = (Thickness)values[2];
        Thickness textViewMargin = (Thickness)values[3];
        EUIBorderMode bordermode = (EUIBorderMode)values[4];
        bool forceTreeLayout = (bool)values[5];
        bool isTreeAvailable = (bool)values[6];
        Thickness result = padding;

        // The column must be a DataGridColumn as well as an IUITableInternalColumn, or this cast
        // throws.
        int index = ((DataGridColumn)column).DisplayIndex;

        ScrollBarVisibility vbVisibility = (ScrollBarVisibility)values[9];

        textViewMargin.Left += UITextBox._TextViewMargin.Left;
        textViewMargin.Right += UITextBox._TextViewMargin.Right;

        int count = table.Columns.Count;

        if (forceTreeLayout)
        {
          if (count - 1 == index && vbVisibility != ScrollBarVisibility.Disabled)
          {
            result.Right = 16;
          }

          return result;
        }

        // Columns nested under a hierarchical column keep the plain padding.
        if (column.Parent is IUITableHierarchicalColumn)
        {
          return result;
        }

        switch (count)
        {
          case 0:
            return padding;
          case 1:
            result.Left = textViewMargin.Left;
            result.Right = textViewMargin.Right;
            break;
          default:
            if (index == 0)
            {
              result.Left = bordermode == EUIBorderMode.Integrated && isTreeAvailable ? textViewMargin.Left - 1 : textViewMargin.Left;
            }

            if (index == count - 1)
            {
              result.Right = textViewMargin.Right;
            }

            break;
        }

        return result;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }
  }
}
