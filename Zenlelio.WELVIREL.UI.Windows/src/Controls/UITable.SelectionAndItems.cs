/*
 * Turns row clicks in the inner DataGrid into the table's own selection state (SelectedItemsList
 * and SelectedItem), keeps the grid's flat row list in step with a tree of ItemData, and builds
 * and mirrors columns. OnDataGridSelectionChanged works out which items to add and which to
 * remove, passes both sets through SelectionPreprocessing, and applies the result. On most paths
 * it then clears the grid's own selection, so the grid does not keep a selection of its own. Rows
 * enter and leave through AddItems, RemoveItems and the batched visibility updates, which insert
 * rows in Id order. _ItemToItemDataDictionary, _DataGridItems and several lock flags are shared by
 * these paths and guard against re-entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;


namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public partial class UITable : Control, IDisposable
  {

    /// <summary>
    /// Handles every selection change of the inner grid. The grid's selection is only a signal of
    /// which row was clicked; the real selection lives in SelectedItemsList/SelectedItem and is
    /// computed here from keyboard modifiers and the previous anchor.
    /// </summary>
    private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs args)
    {
      // SelectionChanged is a routed event, so selectors nested inside cells bubble their changes
      // here; only the table's own grid is processed.
      if (!Equals(args.OriginalSource, this._DataGrid))
      {
        return;
      }

      // Takes the first added item, or else the first removed item, so a change that only
      // deselects a row still names that row.
      var newSelected = args.AddedItems.Count > 0 ? args.AddedItems[0] : args.RemovedItems.Count > 0 ? args.RemovedItems[0] : null;

      // The lock is set while this handler clears the grid selection itself, so the events raised
      // by that clearing count as already handled.
      var isHandled = this._IsDataGridSelectionLocked;

      // A mouse change whose pointer is on a button inside this same table does not change the
      // selection; a CheckBox is the exception and still selects its row.
      if (!isHandled && Mouse.DirectlyOver != null && !this._IsKeyboardNavigation)
      {
        var button = (Mouse.DirectlyOver as ButtonBase) ?? ((Mouse.DirectlyOver as UIElement).FindAncestor<ButtonBase>());

        isHandled = button != null && Equals(button.FindAncestor<UITable>(), this);
        if (isHandled)
        {
          // Marks the change as mouse-driven so the handled branch below clears the grid's
          // highlight.
          this._DataGridMouseUp = MouseButton.Left;
          if (Mouse.DirectlyOver is CheckBox)
          {
            isHandled = false;
          }
        }
      }

      // Snapshot of the current selection: the bound list, or else SelectedItem as a one-item
      // list, or else empty. It is a copy, and it is edited below to become the resulting
      // selection.
      var oldSelected = (this.SelectedItemsList == null ? (this.SelectedItem == null ? Enumerable.Empty<object>() : new[] { this.SelectedItem }) : this.SelectedItemsList.Cast<object>()).ToList();

      // A right-click on a row that is already selected keeps the existing selection as it is.
      if (!isHandled && newSelected != null && this._DataGridMouseUp == MouseButton.Right && oldSelected.Contains(newSelected))
      {
        isHandled = true;
      }

      if (isHandled)
      {
        // Only mouse-driven handled changes clear the grid selection. The previous lock value is
        // restored rather than false, so an outer lock holder keeps its lock.
        if (this._DataGridMouseUp != null)
        {
          isHandled = this._IsDataGridSelectionLocked;
          this._IsDataGridSelectionLocked = true;
          this._DataGrid.SelectedItem = null;
          this._DataGrid.SelectedIndex = -1;
          this._IsDataGridSelectionLocked = isHandled;
        }
      }
      else if (newSelected != null)
      {
        this._IsDataGridSelectionLocked = true;

        // Regular holds the items to add and Exceptional the items to remove; both start empty.
        var newSelectedRegular = new object[0];
        var newSelectedExceptional = new object[0];

        // The table behaves as single-select when the mode is Single or when no list is bound to
        // hold several items.
        var isSingleSelection = this.SelectionMode == DataGridSelectionMode.Single || this.SelectedItemsList == null;

        // The Shift-range anchor falls back to the first currently selected item.
        if (this._PrevSelectedItem == null && oldSelected.Count > 0)
        {
          this._PrevSelectedItem = oldSelected[0];
        }

        // Shift range, used only when the anchor row is visible. Example: anchor at index 5 and
        // click at index 2 swap to 2..5, so rows 2 to 5 are added and the other old items are
        // removed. newSelected is reset to the anchor so the anchor stays fixed.
        if (!isSingleSelection && this._PrevSelectedItem != null && (Keyboard.Modifiers & ModifierKeys.Shift) != 0
          && this._ItemToItemDataDictionary[this._PrevSelectedItem].IsVisible)
        {
          var currentRowIndex = this._DataGrid.Items.IndexOf(this._PrevSelectedItem);
          var clickedRowIndex = this._DataGrid.Items.IndexOf(newSelected);

          if (currentRowIndex >= 0 && clickedRowIndex >= 0)
          {
            List<object> rowsToSelect;

            if (currentRowIndex > clickedRowIndex)
            {
              var temp = clickedRowIndex;

              clickedRowIndex = currentRowIndex;
              currentRowIndex = temp;
            }

            rowsToSelect = new List<object>();
            for (var i = currentRowIndex; i <= clickedRowIndex; i++)
            {
              rowsToSelect.Add(this._DataGrid.Items.GetItemAt(i));
            }

            newSelectedExceptional = oldSelected.Except(rowsToSelect).ToArray();
            newSelectedRegular = rowsToSelect.ToArray();
            newSelected = this._PrevSelectedItem;
          }
        }
        else if (Keyboard.Modifiers == ModifierKeys.Control)
        {
          // With Ctrl in single mode, the whole old selection is removed and the clicked row is
          // added only if it was not already selected, so a Ctrl-click on the selected row clears
          // it. In multi mode the clicked row is toggled.
          if (isSingleSelection)
          {
            newSelectedExceptional = oldSelected.ToArray();
          }
          else if (oldSelected.Contains(newSelected))
          {
            newSelectedExceptional = new[] { newSelected };
          }

          if (!oldSelected.Contains(newSelected))
          {
            newSelectedRegular = new[] { newSelected };
          }
        }
        else
        {
          // A plain click replaces the whole selection with the clicked row.
          newSelectedRegular = new[] { newSelected };
          newSelectedExceptional = oldSelected.ToArray();
        }

        // Additions are filtered first, and anything still being added is dropped from the
        // removals, so a row that stays selected is not removed and then re-added. Branch
        // expansion is allowed only in multi mode.
        var newSelectedRegularFinal = this.SelectionPreprocessing(newSelectedRegular, true, !isSingleSelection).ToList();
        newSelectedExceptional = newSelectedExceptional.Except(newSelectedRegularFinal).ToArray();
        var newSelectedExceptionalFinal = this.SelectionPreprocessing(newSelectedExceptional, false, !isSingleSelection).ToList();

        // In single mode, if the filter refused to deselect any old item, the addition is dropped.
        // Example: old {A}, click B, and the filter blocks deselecting A, so A stays and B is not
        // added.
        if (isSingleSelection && newSelectedExceptional.Except(newSelectedExceptionalFinal).Any())
        {
          newSelectedRegularFinal = new List<object>();
        }

        // oldSelected becomes the resulting selection: the remaining old items in their order,
        // followed by the additions.
        newSelectedRegularFinal.ForEach(i => oldSelected.Add(i));
        newSelectedExceptionalFinal.ForEach(i => oldSelected.Remove(i));

        this.SetIsSelectedItemsChanging(true);

        // Removals are applied before additions, and the Contains checks keep the bound list free
        // of duplicates.
        if (this.SelectedItemsList != null && (newSelectedExceptionalFinal.Count > 0 || newSelectedRegularFinal.Count > 0))
        {
          newSelectedExceptionalFinal.ForEach(i =>
          {
            if (this.SelectedItemsList.Contains(i))
            {
              this.SelectedItemsList.Remove(i);
            }
          });

          newSelectedRegularFinal.ForEach(i =>
          {
            if (!this.SelectedItemsList.Contains(i))
            {
              this.SelectedItemsList.Add(i);
            }
          });
        }

        // SelectedItem becomes the first item of the resulting selection, which is the earliest
        // surviving old item and not necessarily the clicked row.
        object newSelectedItem = oldSelected.Count > 0 ? oldSelected[0] : null;
        if (this.SelectedItem != newSelectedItem)
        {
          this.SelectedItem = newSelectedItem;
        }

        this.SetIsSelectedItemsChanging(false);

        // Updates the anchor for the next Shift click; after a Shift range it remains the previous
        // anchor.
        this._PrevSelectedItem = newSelected;
        this._DataGrid.SelectedItem = null;
        this._DataGrid.SelectedIndex = -1;
        this._IsDataGridSelectionLocked = false;
        this._IsKeyboardNavigation = false;
      }

      // The mouse marker is reset, and SelectionChanged is raised, for every change from the own
      // grid, including handled ones.
      this._DataGridMouseUp = null;

      this.SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns the set of items the SelectionFilter allows to be selected (isSelect true) or
    /// deselected (false); with no filter every item passes. The result is a HashSet, so duplicates
    /// collapse.
    /// </summary>
    private IEnumerable<object> SelectionPreprocessing(IEnumerable<object> items, bool isSelect, bool isBranchSelectionAvailable)
    {
      var result = new HashSet<object>();
      if (items != null)
      {
        foreach (var item in items)
        {
          if (this.SelectionFilter == null)
          {
            result.Add(item);
            continue;
          }

          var availableActions = this.SelectionFilter(item, isSelect);
          var isItemSelectionAvailable = (availableActions & EUITableSelectionActions.Self) != 0;
          // Branch expansion needs both the caller's permission and the AncestorsAndDescendants
          // flag from the filter.
          var isAncestorsAndDescendantsSelectionAvailable = isBranchSelectionAvailable && (availableActions & EUITableSelectionActions.AncestorsAndDescendants) != 0;

          if (isAncestorsAndDescendantsSelectionAvailable)
          {
            // Expands to the items from GetBranch, leaving out the item itself when Self is not
            // allowed. The recursive call passes false, so each branch member is filtered on its
            // own but not expanded again.
            result.UnionWith(this.SelectionPreprocessing(
              isItemSelectionAvailable ? this._ItemToItemDataDictionary[item].GetBranch().Select(i => i.Item) : this._ItemToItemDataDictionary[item].GetBranch().Where(i => i.Item != item).Select(i => i.Item),
              isSelect, false));
          }
          else if (isItemSelectionAvailable)
          {
            result.Add(item);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Selects every registered item. It does nothing while either item lock is set, in single
    /// mode, with no bound list, or when the list count already equals the number of registered
    /// items.
    /// </summary>
    private void SelectAll()
    {
      if (this._IsItemSelectionLocked || this._IsItemsSelectionLocked || this.SelectionMode == DataGridSelectionMode.Single || this.SelectedItemsList == null || this.SelectedItemsList?.Count == this._ItemToItemDataDictionary.Count)
      {
        return;
      }

      try
      {
        this.SetIsSelectedItemsChanging(true);

        this.SelectedItemsList?.Clear();
        foreach (var pair in this._ItemToItemDataDictionary)
        {
          // Marks every entry of the dictionary as selected, not only the rows that are currently
          // shown in the grid.
          pair.Value.IsSelected = true;
          this.SelectedItemsList?.Add(pair.Key);
        }

        object newSelectedItem = this.SelectedItemsList != null && this.SelectedItemsList.Count > 0 ? this.SelectedItemsList[0] : this._ItemToItemDataDictionary.Count > 0 ? this._ItemToItemDataDictionary.First().Key : null;
        if (this.SelectedItem != newSelectedItem)
        {
          this.SelectedItem = newSelectedItem;
        }
      }
      finally
      {
        // The finally block resets the changing flag even if filling the list throws.
        this.SetIsSelectedItemsChanging(false);
      }
    }

    /// <summary>
    /// Registers a tree of ItemData with a depth-first walk that uses an explicit stack of
    /// enumerators; an ItemData enumerates its children. Only the children of visible items are
    /// walked, and only visible items are handed to the grid.
    /// </summary>
    private void AddItems(IEnumerable<ItemData> items)
    {
      if (items == null)
      {
        return;
      }

      var visibleItems = new List<ItemData>();
      var enumStack = new Stack<IEnumerator<ItemData>>(new[] { items.GetEnumerator() });
      do
      {
        var enumCurrent = enumStack.Peek();
        if (enumCurrent.MoveNext())
        {
          var item = enumCurrent.Current;
          // A null entry, or an Item that is already registered, throws.
          if (item != null && !this._ItemToItemDataDictionary.Keys.Contains(item.Item))
          {
            this._ItemToItemDataDictionary[item.Item] = item;
          }
          else
          {
            throw new InvalidOperationException("Item is already added to List. It is not possible to add the same item more than once");
          }

          if (item.IsVisible)
          {
            visibleItems.Add(item);
            enumStack.Push(item.GetEnumerator());
          }
        }
        else
        {
          // A finished enumerator is popped and disposed, and the walk resumes with its parent's
          // enumerator.
          enumStack.Pop().Dispose();
        }

      } while (enumStack.Count > 0);
      this.AddItemsInDataGrid(visibleItems);
    }

    private void RemoveItems(IEnumerable<ItemData> items)
    {
      // A null or empty input returns before anything changes.
      var removedItems = items != null ? items.ToList() : null;
      if (removedItems == null || !removedItems.Any())
      {
        return;
      }

      // Uses the caller's list directly when it already is one, and otherwise the materialized
      // copy.
      var removedItemsList = items as IList<ItemData> ?? removedItems;
      foreach (var removedItem in removedItemsList)
      {
        this.RemoveFromLists(removedItem);
      }

      // Removes from the grid the union of the branches of all removed items, so related rows go
      // too.
      var affectedItems = removedItemsList.Aggregate(Enumerable.Empty<ItemData>(), (acc, i) => acc.Union(i.GetBranch())).ToList();
      this.RemoveItemsFromDataGrid(affectedItems);
    }

    /// <summary>
    /// Strips an item and, children first, all its descendants from the highlighted, separated and
    /// hovered lists. ToList snapshots Children before the recursion.
    /// </summary>
    private void RemoveFromLists(ItemData item)
    {
      if (item.Children != null)
      {
        item.Children.ToList().ForEach(this.RemoveFromLists);
      }
      if (this.HighlightedItemsList != null && this.HighlightedItemsList.Contains(item.Item))
      {
        this.HighlightedItemsList.Remove(item.Item);
      }
      if (this.SeparatedItemsList != null && this.SeparatedItemsList.Contains(item.Item))
      {
        this.SeparatedItemsList.Remove(item.Item);
      }
      if (this.AdditionalHoveredItemsList != null && this.AdditionalHoveredItemsList.Contains(item.Item))
      {
        this.AdditionalHoveredItemsList.Remove(item.Item);
      }
    }

    /// <summary>
    /// Merges new rows into _DataGridItems, which is expected to be sorted by Id. Because the
    /// additions are sorted too, index only moves forward. Example: grid Ids [1,4,7] and adding
    /// [3,5] put 3 at index 1 and then 5 after 4, giving [1,3,4,5,7].
    /// </summary>
    private void AddItemsInDataGrid(IEnumerable<ItemData> items)
    {
      var itemsToAdd = items.Where(i => i?.Item != null).OrderBy(i => i.Id).ToList();
      var len = this._DataGridItems.Count;
      var index = 0;
      itemsToAdd.ForEach(item =>
      {
        while (index < len && this._ItemToItemDataDictionary[this._DataGridItems[index]].Id < item.Id)
        {
          ++index;
        }
        this._DataGridItems.Insert(index, item.Item);
        // The index steps past the inserted row and len grows, so the next, larger Id keeps
        // scanning from there.
        ++index;
        ++len;
      });
    }

    private void RemoveItemsFromDataGrid(IEnumerable<ItemData> items)
    {
      if (items == null)
      {
        return;
      }

      foreach (var i in items)
      {
        if (i.Item != null)
        {
          this._DataGridItems.Remove(i.Item);
        }
      }
    }

    /// <summary>
    /// Queues a visibility change. Outside a batch it sets the lock and flushes at once; inside a
    /// batch the change waits for UnlockUpdateItemsVisibility.
    /// </summary>
    private void UpdateItemVisibility(ItemData item)
    {
      this._ItemsToUpdate.Add(item);

      if (!this._LockUpdateItemVisibility)
      {
        this._LockUpdateItemVisibility = true;
        this.UnlockUpdateItemsVisibility();
      }
    }

    private void LockUpdateItemsVisibility()
    {
      if (this._LockUpdateItemVisibility)
      {
        return;
      }

      // Starting a batch discards stale queued changes; a batch already in progress is left
      // untouched.
      this._ItemsToUpdate.Clear();
      this._LockUpdateItemVisibility = true;
    }

    /// <summary>
    /// Flushes the batch: hidden items leave the grid, then visible ones are merged back in Id
    /// order, and the queue and lock are reset.
    /// </summary>
    private void UnlockUpdateItemsVisibility()
    {
      if (!this._LockUpdateItemVisibility)
      {
        return;
      }

      var itemsToRemove = new List<ItemData>();
      var itemsToAdd = new List<ItemData>();

      foreach (var i in this._ItemsToUpdate)
      {
        if (i.Item != null && !i.IsVisible)
        {
          itemsToRemove.Add(i);
        }
        else if (i.Item != null && i.IsVisible)
        {
          itemsToAdd.Add(i);
        }
      }

      this.RemoveItemsFromDataGrid(itemsToRemove);
      this.AddItemsInDataGrid(itemsToAdd);

      this._ItemsToUpdate.Clear();
      this._LockUpdateItemVisibility = false;
    }

    private void ClearAll()
    {
      // Root items, those without an Ancestor, are collected before the dictionaries are cleared;
      // only these roots are disposed directly.
      var rootItems = this._ItemIdToItemDataDictionary.Where(pair => pair.Value.Ancestor == null).Select(pair => pair.Value).ToList();

      this._DataGridItems.Clear();
      this._ItemToItemDataDictionary.Clear();
      this._ItemIdToItemDataDictionary.Clear();

      rootItems.ForEach(data => data.Dispose());
    }

    /// <summary>
    /// Mirrors the table's UITableColumn collection into the grid's columns through InternalColumn.
    /// Add and Remove are applied item by item; every other action rebuilds the whole list from
    /// Columns.
    /// </summary>
    private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      if (this._DataGrid == null)
      {
        return;
      }

      switch (args.Action)
      {
        case NotifyCollectionChangedAction.Add:
          foreach (UITableColumn i in args.NewItems)
          {
            this._DataGrid.Columns.Add(i.InternalColumn);
          }
          break;

        case NotifyCollectionChangedAction.Remove:
          foreach (UITableColumn i in args.OldItems)
          {
            this._DataGrid.Columns.Remove(i.InternalColumn);
          }
          break;

        default:
          this._DataGrid.Columns.Clear();
          foreach (var column in this.Columns)
          {
            this._DataGrid.Columns.Add(column.InternalColumn);
          }
          break;
      }

      // Always ends with a Reset notification so the grid-column handler reprocesses all columns.
      this.OnDataGridColumnsCollectionChanged(this._DataGrid.Columns, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void UpdateAutoGeneratedColumns(IEnumerable oldItemsSource, bool oldIsAutoGenerateColumns)
    {
      if (this.ItemsSource == oldItemsSource && this.IsAutoGenerateColumns == oldIsAutoGenerateColumns)
      {
        return;
      }

      if (oldIsAutoGenerateColumns)
      {
        var oldColl = (oldItemsSource as DataView)?.Table?.Columns;
        if (oldColl != null)
        {
          this._DataColumnItemsListener.DataColumnCollectionChanged -= this.OnDataColumnCollectionChanged;
          this._DataColumnItemsListener.Unregister();
        }
      }

      var newColl = (this.ItemsSource as DataView)?.Table?.Columns;
      if (this.IsAutoGenerateColumns && newColl != null)
      {
        this._DataColumnItemsListener.Register(newColl);
        this._DataColumnItemsListener.DataColumnCollectionChanged += this.OnDataColumnCollectionChanged;
      }

      // Refreshes in every case, even when newColl is null because the new source is not a
      // DataView.
      this.OnDataColumnCollectionChanged(newColl, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, newColl));
    }

    /// <summary>
    /// Chooses a column kind from the DataColumn's type. An enum or an ItemsSource extended
    /// property gives a combo box; bool gives a check box; other primitives except char give a
    /// numeric column; bool? gives a three-state check box; string and char give a text column;
    /// anything else gives a template column.
    /// </summary>
    private UITableColumn DataColumnToUITableColumn(DataColumn dc)
    {
      PropertyInfo[] properties;
      UITableColumn currentRet;
      UITableColumn retColumn = null;

      var colKeys = dc.ExtendedProperties.Keys.OfType<string>().ToList();

      if (dc.DataType.IsEnum || colKeys.Contains(nameof(UITableComboBoxColumn.ItemsSource)))
      {
        var comboBoxColumn = new UITableComboBoxColumn
        {
          Header = dc.Caption ?? dc.ColumnName,
          AutoGeneratedColumnName = dc.ColumnName,
          IsReadOnly = dc.ReadOnly,
        };

        if (dc.DataType.IsEnum)
        {
          comboBoxColumn.SelectedItemBinding = new Binding(dc.ColumnName)
          {
            Converter = new EnumConverterInt(dc.DataType),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
          };
          comboBoxColumn.ItemsSource = new Binding { Source = Enum.GetValues(dc.DataType) };
        }
        else
        {
          comboBoxColumn.SelectedItemBinding = new Binding(dc.ColumnName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        retColumn = comboBoxColumn;
      }
      else if (dc.DataType.IsPrimitive)
      {
        if (dc.DataType == typeof(bool))
        {
          retColumn = new UITableCheckBoxColumn
          {
            Binding = new Binding(dc.ColumnName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
            Header = dc.Caption ?? dc.ColumnName,
            AutoGeneratedColumnName = dc.ColumnName,
            IsReadOnly = dc.ReadOnly
          };
        }
        else if (dc.DataType != typeof(char))
        {
          retColumn = new UITableNumericColumn
          {
            Binding = new Binding(dc.ColumnName),
            Header = dc.Caption ?? dc.ColumnName,
            AutoGeneratedColumnName = dc.ColumnName,
            IsReadOnly = dc.ReadOnly
          };

          // Non-floating numeric types are shown with a precision of 0.
          if (dc.DataType != typeof(double) && dc.DataType != typeof(float))
          {
            ((UITableNumericColumn) retColumn).Precision = new Binding { Source = 0 };
          }
        }
      }
      else if (dc.DataType == typeof(bool?))
      {
        retColumn = new UITableCheckBoxColumn
        {
          Binding = new Binding(dc.ColumnName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
          Header = dc.Caption ?? dc.ColumnName,
          AutoGeneratedColumnName = dc.ColumnName,
          IsReadOnly = dc.ReadOnly,
          IsThreeState = true
        };
      }

      if (retColumn == null)
      {
        if (dc.DataType == typeof(string) || dc.DataType == typeof(char))
        {
          retColumn = new UITableTextColumn
          {
            Binding = new Binding(dc.ColumnName),
            Header = dc.Caption ?? dc.ColumnName,
            AutoGeneratedColumnName = dc.ColumnName,
            IsReadOnly = dc.ReadOnly,
          };
        }
        else
        {
          // The fallback template binds the cell value to a ContentControl and lets
          // AutoGenerateTemplateColumnSelectorInt pick its template.
          var template = new FrameworkElementFactory(typeof(ContentControl));
          template.SetBinding(ContentControl.ContentProperty, new Binding(dc.ColumnName));
          template.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding
          {
            Source = new AutoGenerateTemplateColumnSelectorInt(this)
          });

          retColumn = new UITableTemplateColumn
          {
            Header = dc.Caption ?? dc.ColumnName,
            AutoGeneratedColumnName = dc.ColumnName,
            IsReadOnly = dc.ReadOnly,
            CellTemplate = new DataTemplate() { VisualTree = template }
          };
        }
      }

      // Extended properties are set by reflection on public writable properties whose names equal
      // the keys. A direct type match is tried first, then wrapping the value in a Binding for a
      // single BindingBase property, then converting the value's invariant string with the
      // property type's TypeConverter. A key that matches nothing is skipped.
      if (dc.ExtendedProperties.Count > 0)
      {
        properties = retColumn.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        currentRet = retColumn;
        colKeys
          .ForEach(key =>
          {
            var availableProperties = properties.Where(pi => pi.Name == key && pi.CanWrite)
              .Select(pi => new { Type = pi.PropertyType, Setter = pi.GetSetMethod() }).Where(mi => mi.Type != null)
              .ToList();
            var value = dc.ExtendedProperties[key];
            var currentValue = value;
            var getterInfo = availableProperties.SingleOrDefault(pair => currentValue != null ? pair.Type.IsInstanceOfType(currentValue) : !pair.Type.IsValueType)?.Setter;
            if (getterInfo == null && availableProperties.Count == 1 && typeof(BindingBase).IsAssignableFrom(availableProperties[0].Type))
            {
              getterInfo = availableProperties[0].Setter;
              value = new Binding { Source = value };
            }
            if (getterInfo == null && value != null)
            {
              var valueStr = value.ToString();
              var currentConversion = availableProperties.Select(pair => new { Value = TypeDescriptor.GetConverter(pair.Type).ConvertFromInvariantString(valueStr), pair.Setter }).FirstOrDefault(pair => pair.Value != null);
              if (currentConversion != null)
              {
                getterInfo = currentConversion.Setter;
                value = currentConversion.Value;
              }
            }
            getterInfo?.Invoke(currentRet, new[] { value });
          });
      }

      // The customizer receives the column by ref and may change or replace it before it is
      // returned.
      this.AutoGeneratedColumnsCustomizer?.Invoke(dc, ref retColumn);

      return retColumn;
    }

    /// <summary>
    /// Finds the realized cell for an item and column through the item's Row. If the cell is not
    /// yet generated, it scrolls it into view and asks again. It returns null for an unknown item,
    /// a row that is not realized, or a column that is not in the grid.
    /// </summary>
    private DataGridCell GetCell(object item, DataGridColumn column)
    {
      DataGridCell ret = null;

      if (column != null)
      {
        var row = item != null && this._ItemToItemDataDictionary.ContainsKey(item) ? this._ItemToItemDataDictionary[item].Row : null;

        if (row != null)
        {
          var columnCellPresenter = row.FindVisualChildren<DataGridCellsPresenter>()?.FirstOrDefault();
          var columnIndex = this._DataGrid.Columns.IndexOf(column);
          if (columnCellPresenter != null && columnIndex >= 0)
          {
            ret = columnCellPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            if (ret == null)
            {
              this._DataGrid.ScrollIntoView(item, column);
              ret = columnCellPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            }
          }
        }
      }

      return ret;
    }
  }

}
