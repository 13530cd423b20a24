using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITable : Control, IDisposable
    {
        /// <summary>
        /// Called when <see cref="SeparatedItems"/> property is changed.
        /// Automatically unregisters old collection and registers new one, handles their notifications.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="SeparatedItems"/>.</param>
        /// <param name="newValue">New value of <see cref="SeparatedItems"/>.</param>
        protected virtual void OnSeparatedItemsChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The listener is one shared instance, so it is only detached when the old collection
            // could have been registered, and the handler is removed before the listener lets go
            // of the collection.
            if (oldValue is INotifyCollectionChanged)
            {
                _SeparatedItemsListener.CollectionChanged -= OnSeparatedItemsCollectionChanged;
                _SeparatedItemsListener.Unregister();
            }

            if (newValue is INotifyCollectionChanged)
            {
                _SeparatedItemsListener.Register(newValue);
                _SeparatedItemsListener.CollectionChanged += OnSeparatedItemsCollectionChanged;
            }

            // A Reset is sent even for a null or non-notifying collection, so the handler rebuilds
            // its state from the whole new value; the new collection is passed as the sender.
            OnSeparatedItemsCollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Called when <see cref="AdditionalHoveredItems"/> property is changed.
        /// Automatically unregisters old collection and registers new one, handles their notifications.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="AdditionalHoveredItems"/>.</param>
        /// <param name="newValue">New value of <see cref="AdditionalHoveredItems"/>.</param>
        protected virtual void OnAdditionalHoveredItemsChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Same unregister, register and Reset order as for SeparatedItems, using its own
            // listener and handler.
            if (oldValue is INotifyCollectionChanged)
            {
                _AdditionalHoveredItemsListener.CollectionChanged -= OnAdditionalHoveredItemsCollectionChanged;
                _AdditionalHoveredItemsListener.Unregister();
            }

            if (newValue is INotifyCollectionChanged)
            {
                _AdditionalHoveredItemsListener.Register(newValue);
                _AdditionalHoveredItemsListener.CollectionChanged += OnAdditionalHoveredItemsCollectionChanged;
            }

            OnAdditionalHoveredItemsCollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        

        /// <summary>
        /// Called when <see cref="SelectedItem"/> property is changed.
        /// Updates the selection state of the old and new item and keeps <see cref="SelectedItems"/> in sync.
        /// Invokes the <see cref="SelectionChanged"/> event.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="SelectedItem"/>.</param>
        /// <param name="newValue">New value of <see cref="SelectedItem"/>.</param>
        protected virtual void OnSelectedItemChanged(object oldValue, object newValue)
        {
            // In the designer, selection changes are not tracked at all.
            if (_IsInDesignMode)
            {
                return;
            }
            else if (ReferenceEquals(oldValue, newValue) || Equals(oldValue, newValue))
            {
                // Values that are the same reference or compare equal need no work, and no
                // SelectionChanged is raised.
                return;
            }
            else if (!_IsItemSelectionLocked && ItemsSource != null)
            {
                // The flag is set before any item state changes and cleared on every exit path
                // below, so a nested call to this method during the update falls through the
                // else-if and does nothing.
                _IsItemSelectionLocked = true;
                _PrevSelectedItem = null;
                // Values missing from the item dictionary are not items of the current source, so
                // they are treated as null and their state is left alone.
                if (oldValue != null && !_ItemToItemDataDictionary.ContainsKey(oldValue))
                {
                    oldValue = null;
                }

                if (newValue != null && !_ItemToItemDataDictionary.ContainsKey(newValue))
                {
                    newValue = null;
                }

                // Neither value is a known item, so there is nothing to update; the lock is
                // released before the early return.
                if (oldValue == null && newValue == null)
                {
                    _IsItemSelectionLocked = false;
                    return;
                }

                if (newValue != null)
                {
                    _ItemToItemDataDictionary[newValue].IsSelected = true;
                }
                
                // In this branch SelectedItemsList is not touched and only the old item's flag is
                // cleared: either there is no list, or in Extended mode the list already starts
                // with the new item. Example: list [B, C], old A, new B → A.IsSelected becomes
                // false and the list stays [B, C].
                if (SelectedItemsList == null || SelectionMode == DataGridSelectionMode.Extended && SelectedItemsList.Count > 0 && ReferenceEquals(SelectedItemsList[0], newValue))
                {
                    if (oldValue != null)
                    {
                        _ItemToItemDataDictionary[oldValue].IsSelected = false;
                    }
                }
                else
                {
                    // Every list entry except the new item is deselected, or all entries when the
                    // new item is null; the list is copied so later edits to it don't disturb this
                    // set.
                    List<object> itemsToDeselect = (SelectedItemsList == null ? Enumerable.Empty<object>() : newValue == null ? SelectedItemsList.Cast<object>() : SelectedItemsList.Cast<object>().Except(new[] {newValue})).ToList();
                    // The old item joins the set without duplicates. Example: list [A, B], old A,
                    // new C → remove set {A, B}, and after the steps below the list is [C].
                    List<object> itemsToRemove = (oldValue != null ? itemsToDeselect.Union(new[] {oldValue}) : itemsToDeselect).ToList();
                    
                    // IsSelected is cleared only for entries that are still known items; list
                    // entries that aren't keys in the dictionary are skipped here but still
                    // removed from the list below.
                    itemsToRemove.ForEach(i =>
                    {
                        if (_ItemToItemDataDictionary.ContainsKey(i))
                        {
                            _ItemToItemDataDictionary[i].IsSelected = false;
                        }
                    });

                    // Adding before removing means that, whenever there is a new item, the list
                    // never passes through an empty state.
                    if (newValue != null && !SelectedItemsList.Contains(newValue))
                    {
                        SelectedItemsList.Add(newValue);
                    }

                    itemsToRemove.ForEach(i =>
                    {
                        if (SelectedItemsList.Contains(i))
                        {
                            SelectedItemsList.Remove(i);
                        }
                    });
                }

                // The lock is released before bringing items into view and raising the event, so
                // handlers of SelectionChanged can change the selection again.
                _IsItemSelectionLocked = false;
                if (AutomaticallyBringIntoViewSelectedItems)
                {
                    BringIntoViewSelectedItems();
                }
                // Raised only on this path, never for design mode, equal values, a locked
                // re-entry, a null ItemsSource or two unknown values.
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Called when <see cref="SelectedItems"/> property is changed.
        /// Automatically unregisters old collection and registers new one to handle their notifications.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="SelectedItems"/>.</param>
        /// <param name="newValue">New value of <see cref="SelectedItems"/>.</param>
        protected virtual void OnSelectedItemsChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // A collection remembered through a weak reference, if still alive, replaces oldValue
            // so the listener is detached from that collection; the reference is then cleared so
            // it is used only once.
            if (_OldSelectedItemsReference != null && this._OldSelectedItemsReference.TryGetTarget(out INotifyCollectionChanged lastCollection))
            {
                oldValue = lastCollection as IEnumerable;
            }

            _OldSelectedItemsReference = null;
            if (oldValue is INotifyCollectionChanged)
            {
                _SelectedItemsListener.CollectionChanged -= OnSelectedItemsCollectionChanged;
                _SelectedItemsListener.Unregister();
            }

            if (newValue is INotifyCollectionChanged)
            {
                _SelectedItemsListener.Register(newValue);
                _SelectedItemsListener.CollectionChanged += OnSelectedItemsCollectionChanged;
            }

            // Both emptiness checks enumerate the collections; a Reset is sent only if at least
            // one side has items, so replacing an empty collection with another empty one does
            // nothing further.
            bool oldValueEmpty = oldValue == null || !oldValue.Cast<object>().Any();
            bool newValueEmpty = newValue == null || !newValue.Cast<object>().Any();
            if (!oldValueEmpty || !newValueEmpty)
            {
                OnSelectedItemsCollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Called when <see cref="CurrentEditCell"/> is changed.
        /// Sets <see cref="DataGrid.CurrentCell"/> to <see cref="CurrentEditCell"/> value. 
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="CurrentEditCell"/>.</param>
        /// <param name="newValue">New value of <see cref="CurrentEditCell"/>.</param>
        protected virtual void OnCurrentEditCellChanged(CurrentEditCellData oldValue, CurrentEditCellData newValue)
        {
            // Requires the grid and either a null request with at least one column, or a column
            // index inside the range 0 to Columns.Count - 1.
            if (_DataGrid != null && (newValue == null ? Columns.Count > 0 : newValue.ColumnIndex >= 0 && newValue.ColumnIndex < Columns.Count))
            {
                // The grid's current cell is rewritten only when it differs from the requested
                // item or column, or when the request is null; an out-of-range index is ignored.
                if (newValue == null || newValue.Item != _DataGrid.CurrentCell.Item || newValue.ColumnIndex < 0 || newValue.ColumnIndex >= Columns.Count || !ReferenceEquals(Columns[(int)newValue.ColumnIndex].InternalColumn, _DataGrid.CurrentCell.Column))
                {
                    // The previous lock value is restored instead of being set to false, so a call
                    // made inside an already locked region leaves that region locked.
                    bool oldIsDataGridSelectionLocked = _IsDataGridSelectionLocked;
                    _IsDataGridSelectionLocked = true;
                    _DataGridMouseUp = null;
                    // A null request moves the current cell to the first column with no item; this
                    // requires at least one column, which the outer check ensures.
                    _DataGrid.CurrentCell = new DataGridCellInfo(newValue?.Item, newValue == null ? Columns[0].InternalColumn : Columns[(int)newValue.ColumnIndex].InternalColumn);
                    _IsDataGridSelectionLocked = oldIsDataGridSelectionLocked;
                }
            }
        }

        /// <summary>
        /// Called when <see cref="IsInEditMode" /> property is changed.
        /// Tries to setup <see cref="DataGrid"/> to match the new <see cref="IsInEditMode" /> value.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="IsInEditMode"/>.</param>
        /// <param name="newValue">New value of <see cref="IsInEditMode"/>.</param>
        protected virtual void OnIsInEditModeChanged(bool? oldValue, bool? newValue)
        {
            // Nothing happens before the grid exists, when the change comes from internal code, or
            // when the old value is null, so the first assignment from null is not forwarded to
            // the grid.
            if (_DataGrid != null && !_InternalSetIsInEditMode && oldValue != null)
            {
                if (newValue != null && newValue.Value)
                {
                    // If the grid refuses to begin editing, the property is set back to false so
                    // it matches the grid.
                    if (!_DataGrid.BeginEdit())
                    {
                        IsInEditMode = false;
                        return;
                    }
                }
                else if (oldValue.Value)
                {
                    // Leaving edit mode, to false or null, cancels the grid's edit instead of
                    // committing it.
                    _DataGrid.CancelEdit();
                }
            }
        }

        /// <summary>
        /// Called when <see cref="IsAutoGenerateColumns"/> property is changed.
        /// Triggers  <see cref="UITable.UpdateAutoGeneratedColumns(IEnumerable, Boolean)"/> to automatically generate <see cref="UITableColumn"/>`s based on <see cref="ItemsSource"/>.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="IsAutoGenerateColumns"/>.</param>
        /// <param name="newValue">New value of <see cref="IsAutoGenerateColumns"/>.</param>
        protected virtual void OnIsAutoGenerateColumnsChanged(bool oldValue, bool newValue)
        {
            UpdateAutoGeneratedColumns(ItemsSource, oldValue);
        }

        protected virtual void OnDataColumnCollectionChanged(object sender, CollectionChangeEventArgs args)
        {
            // Before the grid exists, columns are collected in a lazily created pending list;
            // afterwards Columns is edited directly.
            IList<UITableColumn> columns = _DataGrid == null ? _AutoGeneratedColumnsInitialization ?? (_AutoGeneratedColumnsInitialization = new List<UITableColumn>()) : Columns;
            DataColumnCollection columnCollection = (ItemsSource as DataView)?.Table?.Columns;
            List<UITableColumn> toRemove = columns.Where(column => !string.IsNullOrWhiteSpace(column.AutoGeneratedColumnName)).ToList();
            List<UITableColumn> toAdd = null;
            if (columnCollection != null && IsAutoGenerateColumns)
            {
                // Columns whose name still exists in the table are kept instead of recreated.
                // Example: current auto columns Name and Age, table columns Name and City → Age is
                // removed, Name is kept and City is added.
                List<UITableColumn> toReuse = toRemove.Where(column => columnCollection.Contains(column.AutoGeneratedColumnName)).ToList();
                toRemove = toRemove.Except(toReuse).ToList();
                // Names in the skip collection never produce a column, and a null result from the
                // conversion is dropped.
                toAdd = columnCollection.OfType<DataColumn>().Where(dc => !AutoGeneratedColumnsNamesSkipCollection.Contains(dc.ColumnName) && toReuse.All(column => column.AutoGeneratedColumnName != dc.ColumnName)).Select(DataColumnToUITableColumn).Where(column => column != null).ToList();
            }

            toRemove.ForEach(column => columns.Remove(column));
            toAdd?.ForEach(column => columns.Add(column));
        }

        private void SetIsSelectedItemsChanging(bool value)
        {
            // The flag is false only during this SetValue and true afterwards, whatever it was
            // before, so code that checks it can tell this internal write from other writes.
            _IsSelectedItemsChangingLocked = false;
            SetValue(IsSelectedItemsChangingProperty, value);
            _IsSelectedItemsChangingLocked = true;
        }

        private void SetHoveredItem(object value)
        {
            // Same pattern as SetIsSelectedItemsChanging: the HoveredItem write is let through
            // only for this call.
            _HoveredItemChangingLocked = false;
            SetValue(HoveredItemProperty, value);
            _HoveredItemChangingLocked = true;
        }

        private void OnBorderModeChanged(EUIBorderMode value)
        {
            SetIsStandalone(value, HeadersVisibility);
        }
        
        /// <summary>
        /// &amp;&amp; binds tighter than ||. The control is standalone when set so explicitly, or
        /// when in Auto mode and either only column headers are shown outside an Explorer area, or
        /// it sits in a TabControl area that is not the default main area. Example: Auto, Column
        /// headers, area TabControl|Explorer → the first part fails, and the second holds unless
        /// DefaultMainArea is set.
        /// </summary>
        private static Boolean GetIsStandalone(EUIBorderMode bm, UITableHeadersVisibility hv, EUILayoutAreaType la)
        {
            return bm == EUIBorderMode.Standalone ||
                    bm == EUIBorderMode.Auto &&
                    (hv == UITableHeadersVisibility.Column && !la.CheckFlags(EUILayoutAreaType.Explorer) ||
                     la.CheckFlags(EUILayoutAreaType.TabControl) && !la.CheckFlags(EUILayoutAreaType.DefaultMainArea));
        }

        private void SetIsStandalone(EUIBorderMode borderMode, UITableHeadersVisibility headerVisibility)
        {
            SetValue(IsStandaloneProperty, GetIsStandalone(borderMode, headerVisibility, UISettings.GetLayoutArea(this)));
            // The grid's internal state is brought back in line after every change of the
            // standalone value.
            EnsureDataGridInternalConsistency();
        }

        private void OnDragSourceDragFinished(object sender, DragAction e)
        {
            // The source flag lets the target enter and leave handlers ignore this control's own
            // drag, so IsDragging stays true while its rows are dragged out and back.
            _IsDragSource = false;
            SetValue(IsDraggingProperty, false);
        }

        private void OnDragSourceDragStarted(object sender, EventArgs e)
        {
            _IsDragSource = true;
            SetValue(IsDraggingProperty, true);
        }

        private void OnDropTargetDropFinished(object sender, DragAction e)
        {
            SetValue(IsDraggingProperty, false);
        }

        private void OnTargetDragLeft(object sender, EventArgs e)
        {
            if (!_IsDragSource)
            {
                SetValue(IsDraggingProperty, false);
            }
        }

        private void OnTargetDragEntered(object sender, EventArgs e)
        {
            if (!_IsDragSource)
            {
                SetValue(IsDraggingProperty, true);
            }
        }

        private void OnTargetDraggingOver(object sender, Point dragPoint)
        {
            // A scroll step is forced for the first position and whenever the pointer has moved;
            // otherwise the timer's 250 ms throttle applies.
            bool forceScroll = !_AutoScrollMousePosition.HasValue || _AutoScrollMousePosition.Value != dragPoint;
            _AutoScrollMousePosition = dragPoint;
            OnAutoScrollTimerTick(forceScroll);
        }

        private void OnAutoScrollTimerTick(bool forceScroll)
        {
            DateTime time = DateTime.Now;
            // Reads as (position known and forced) or at least 250 ms since the last step.
            if (_AutoScrollMousePosition.HasValue && forceScroll || (time - _LastScrollTime).TotalMilliseconds >= 250)
            {
                FrameworkElement content = _ScrollViewer.Content as FrameworkElement;
                // top is the height left over below the content, null when the content is not a
                // FrameworkElement. Example: control 400, content 380 → top 20, so a pointer at Y
                // ≤ 52 scrolls up.
                double? top = ActualHeight - content?.ActualHeight;
                double dragPointTop = _AutoScrollMousePosition.Value.Y;
                // A pointer within 32 units of the control's bottom edge scrolls down by one unit
                // per step.
                double dragPointBottom = ActualHeight - _AutoScrollMousePosition.Value.Y;
                if (dragPointTop <= 32 + top && top != null)
                {
                    _ScrollViewer.ScrollToVerticalOffset(_ScrollViewer.VerticalOffset - 1);
                }
                else if (dragPointBottom <= 32)
                {
                    _ScrollViewer.ScrollToVerticalOffset(_ScrollViewer.VerticalOffset + 1);
                }

                // The time is stored only when a step was evaluated, which restarts the 250 ms
                // window.
                _LastScrollTime = time;
            }
        }

        private void UpdateDeferredInitializedValues()
        {
            // Values held back by CoerceHeadersVisibility before load and template are applied
            // once here, then cleared so they are not applied again.
            if (_HeadersVisibilityDeferredInitialize != null)
            {
                this.UpdateBoundValue(HeadersVisibilityProperty, _HeadersVisibilityDeferredInitialize);
                _HeadersVisibilityDeferredInitialize = null;
            }

            if (_GridLinesVisibilityDeferredInitialize != null)
            {
                this.UpdateBoundValue(GridLinesVisibilityProperty, _GridLinesVisibilityDeferredInitialize);
                _GridLinesVisibilityDeferredInitialize = null;
            }
        }

        private void OnSortColumn(UITableColumn column)
        {
            // Sorting is refused while the view is adding or editing an item.
            if (column != null && column.CanUserSort && !_SortedDataGridItems.IsAddingNew && !_SortedDataGridItems.IsEditingItem)
            {
                // Clicking a sorted column flips its direction; clicking an unsorted one clears
                // every column's direction and starts it ascending.
                if (column.SortDirection != null)
                {
                    column.SortDirection = column.SortDirection.Value == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
                else
                {
                    foreach (UITableColumn tableColumn in Columns)
                    {
                        tableColumn.SortDirection = null;
                    }

                    column.SortDirection = ListSortDirection.Ascending;
                }

                UpdateSorting(column);
            }
        }

        private void OnSortedDataGridItemsChanging(object sender, EventArgs args)
        {
            // Detached before the sorted view changes and re-attached in the Changed handler once
            // the listener points at the new items.
            _LastDataGridItems.PropertyChanged -= OnDataGridItemPropertyChanged;
        }

        private void OnSortedDataGridItemsChanged(object sender, EventArgs args)
        {
            _LastDataGridItems.UnregisterAll();
            (_SortedDataGridItems.CustomSort as UITableComparer)?.ResetOldItemsCache();
            // The handler is only re-attached when the grid has items, so an empty grid keeps no
            // item subscriptions.
            if (_DataGrid.Items.Count > 0)
            {
                _LastDataGridItems.Register(_DataGrid.Items.OfType<INotifyPropertyChanged>(), new[] { string.Empty });
                _LastDataGridItems.PropertyChanged += OnDataGridItemPropertyChanged;
            }
        }

        private void OnDataGridItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a change to the current sort column's SortMemberPath, compared by exact
            // invariant culture, can affect the order.
            if (_SortColumn != null && sender != null && !string.IsNullOrWhiteSpace(args.PropertyName) && string.Equals(args.PropertyName, _SortColumn.InternalColumn.SortMemberPath, StringComparison.InvariantCulture))
            {
                bool resetSort = false;
                if (_SortedDataGridItems.CustomSort != null && _DataGrid.Items.Count > 1)
                {
                    // Only the item's two neighbours are checked. Example: keys [1, 5, 9] with the
                    // middle changed to 10 → Compare(10, 9) > 0, so the sort is reset.
                    int itemIndex = _DataGrid.Items.IndexOf(sender);
                    object previousItem = itemIndex > 0 ? _DataGrid.Items[itemIndex - 1] : null;
                    object nextItem = itemIndex < _DataGrid.Items.Count - 1 ? _DataGrid.Items[itemIndex + 1] : null;

                    resetSort = previousItem != null && _SortedDataGridItems.CustomSort.Compare(previousItem, sender) > 0 || nextItem != null && _SortedDataGridItems.CustomSort.Compare(sender, nextItem) > 0;
                }

                if (resetSort)
                {
                    // When the item is out of order, the column's sort direction is cleared
                    // instead of the item being moved.
                    _SortColumn.SortDirection = null;
                }
            }
        }

        private void UpdateSorting(UITableColumn sortColumn = null)
        {
            // Without an argument, the first column that already has a direction becomes the sort
            // column; if none has one, nothing changes.
            _SortColumn = sortColumn ?? Columns.FirstOrDefault(column => column.SortDirection != null);
            if (_SortColumn != null)
            {
                foreach (UITableColumn column in Columns)
                {
                    if (!ReferenceEquals(column, _SortColumn))
                    {
                        column.SortDirection = null;
                    }
                }

                // DeferRefresh batches the changes so the view is refreshed once, when the block
                // ends.
                using (_SortedDataGridItems.DeferRefresh())
                {
                    // The inner column is always marked Ascending whatever the table column's
                    // direction; the comparer's lambdas read _SortColumn on each call, so a later
                    // change of sort column is seen without a new comparer.
                    _SortColumn.InternalColumn.SortDirection = ListSortDirection.Ascending;
                    // The item list for the comparer is built from the targets registered on the
                    // item listener each time it is called.
                    Func<List<object>> getItems = () => ((IUIWeakPropertyEventListenersExt)_LastDataGridItems).TargetPropertyNamesPairs.Select(pair => pair.First).ToList<object>();
                    _SortedDataGridItems.CustomSort = new UITableComparer(getItems, () => _SortColumn?.InternalColumn.SortMemberPath, () => _SortColumn, () => _SortColumn?.InternalColumn, () => _SortedDataGridItems, () => _DataGridItems);
                }
            }
        }

        private UITableHeadersVisibility CoerceHeadersVisibility(UITableHeadersVisibility newValue)
        {
            // The default value always passes through unchanged.
            UITableHeadersVisibility defaultValue = (UITableHeadersVisibility)HeadersVisibilityProperty.GetMetadata(typeof(UITable)).DefaultValue;
            if (defaultValue == newValue)
            {
                return defaultValue;
            }

            // Before the control is loaded and templated, the requested value is stored and the
            // default is used; UpdateDeferredInitializedValues applies it later.
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                _HeadersVisibilityDeferredInitialize = newValue;
                return defaultValue;
            }

            return newValue;
        }

        private void OnHeadersVisibilityChanged(UITableHeadersVisibility hv)
        {
            SetIsStandalone(BorderMode, hv);

            if (hv == UITableHeadersVisibility.Column)
            {
                // In column-header mode, a fresh width dictionary is created and right-clicks open
                // the header context menu; otherwise both are dropped.
                _ColumnAbsoluteWidths = new Dictionary<DataGridColumn, DataGridLength>();
                MouseRightButtonUp += OnMouseRightButtonUp;
            }
            else
            {
                _ColumnAbsoluteWidths?.Clear();
                _ColumnAbsoluteWidths = null;
                MouseRightButtonUp -= OnMouseRightButtonUp;
                // The scroll viewer's Visibility binding is re-read so it reflects the new header
                // mode.
                _ScrollViewer?.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            }
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            DataGridColumnHeader columnHeader = e.OriginalSource as DataGridColumnHeader;
            // The click may land on an element inside a header, so the visual ancestors are
            // searched for the header.
            if (originalSource != null && columnHeader == null)
            {
                columnHeader = originalSource.FindAncestor<DataGridColumnHeader>();
            }

            if (columnHeader != null)
            {
                PrepareHeaderContextMenu(columnHeader);
            }
        }
    }
}
