/*
 * Keeps the table's per-item data in step with its ItemsSource and with the selected, highlighted,
 * separated and additionally hovered item collections. Each collection-changed event comes in
 * through an overload with a sender, which runs the work on the dispatcher thread, using a
 * blocking Invoke when the event is raised on another thread. Source changes are applied item by
 * item for IList sources. Other sources are rebuilt through ResetItems, which locks the other
 * handlers and re-applies selection and item state once the dispatcher is idle. Each state handler
 * works out the added and removed items, then sets one flag on each matching ItemData in
 * _ItemToItemDataDictionary, with its own lock flag against re-entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls {
    public partial class UITable : Control, IDisposable {
        /// <summary>
        /// CheckAccess is true only on the dispatcher's own thread. From other threads the change
        /// goes through Invoke, so the caller waits until it is applied. If Dispatcher is null,
        /// neither branch runs the handler.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            if (base.Dispatcher?.CheckAccess() ?? false) {
                OnItemsSourceCollectionChanged(args);
            }
            else {
                base.Dispatcher?.Invoke(() => { OnItemsSourceCollectionChanged(args); });
            }
        }

        private void OnItemsSourceCollectionChanged(NotifyCollectionChangedEventArgs args) {
            // Only IList sources get item-by-item updates, because AddItems casts the source to
            // IList to find where new items start. Any other enumerable is rebuilt on every
            // change.
            if (ItemsSource is IList) {
                switch (args.Action) {
                    case NotifyCollectionChangedAction.Add:
                        AddItems(args);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        RemoveItems(args, true);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        MoveReplaceItems(args);
                        break;
                    default: {
                            // Reset and any other action rebuild the table, but only when there is
                            // something to clear or load. An empty table with an empty or null
                            // source is left alone.
                            if (_ItemToItemDataDictionary.Count > 0 || (ItemsSource != null && ItemsSource.Cast<object>().Any())) {
                                ResetItems();
                            }

                            break;
                        }
                }
            }
            else {
                if (_ItemToItemDataDictionary.Count > 0 || (ItemsSource != null && ItemsSource.Cast<object>().Any())) {
                    ResetItems();
                }
            }

            // Re-reads the ScrollViewer's Visibility binding so it is evaluated against the
            // changed set of items. UpdateTarget pulls the value again from the binding source.
            if (_ScrollViewer != null) {
                var be = BindingOperations.GetBindingExpression(_ScrollViewer, VisibilityProperty);
                be?.UpdateTarget();
            }
        }

        /// <summary>
        /// Does nothing when the event carries no new items.
        /// </summary>
        private void AddItems(NotifyCollectionChangedEventArgs args) {
            if (args.NewItems != null && args.NewItems.Count > 0) {
                var items = (IList) ItemsSource;

                // NewStartingIndex is -1 when the sender gives no position. The new items are then
                // at the end of the source, which already holds them.
                var startingIndex = (args.NewStartingIndex >= 0) ? args.NewStartingIndex : items.Count - args.NewItems.Count;

                // Example: a source of 10 items reports 3 new items without an index, so
                // startingIndex is 10 - 3 = 7. The callback gives ItemManagement the AddItems
                // overload that takes a collection.
                ItemManagement.AddItems(this, startingIndex, _ItemIdToItemDataDictionary, args.NewItems, null, (coll) => AddItems(coll));
            }
        }

        /// <summary>
        /// removeFromSelection is true only for a Remove action. Replace and Move go through
        /// MoveReplaceItems with the default false, so their items are not taken out of the
        /// selection.
        /// </summary>
        private void RemoveItems(NotifyCollectionChangedEventArgs args, bool removeFromSelection = false) {
            if (args.OldItems != null && (args.OldItems.Count > 0)) {
                if (removeFromSelection) {
                    foreach (var item in args.OldItems) {
                        // SelectedItem is compared by reference here, since both sides are typed
                        // object.
                        if (SelectedItem == item) {
                            SelectedItem = null;
                        }

                        SelectedItemsList?.Remove(item);
                    }
                }

                // The callback gives ItemManagement the RemoveItems overload that takes a
                // collection. Both the item-keyed and the id-keyed dictionaries are passed in.
                ItemManagement.RemoveItems(_ItemToItemDataDictionary, _ItemIdToItemDataDictionary, args.OldItems, null, (coll) => RemoveItems(coll));
            }
        }

        /// <summary>
        /// Old items are removed before the new ones are added. For a Move, the same objects leave
        /// their old position and come back at NewStartingIndex.
        /// </summary>
        private void MoveReplaceItems(NotifyCollectionChangedEventArgs args) {
            RemoveItems(args);
            AddItems(args);
        }

        /// <summary>
        /// Rebuilds all rows from the current ItemsSource. Once the dispatcher is idle, it restores
        /// what it can of the previous selection and re-applies the highlight, separator and hover
        /// lists.
        /// </summary>
        private void ResetItems() {
            // The previous selection is kept only when the source has items. For an empty or null
            // source both values are null and nothing is restored later; for example, a source
            // cleared to zero items loses its selection.
            var prevSelectedItem = ((ItemsSource?.Cast<object>().Any()) ?? false) ? SelectedItem : null;
            var prevSelectedItems = (ItemsSource?.Cast<object>().Any()) ?? false ? SelectedItemsList?.Cast<object>().ToList() : null;

            ClearAll();
            if (ItemsSource != null) {
                // Each item gets a new ItemData whose Id is a root child id built from its
                // zero-based position in the source, so the first item gets GenerateChildId(0).
                AddItems(ItemsSource.Cast<object>().ToList().Select((item, pos) => new ItemData(this, item, null) { Id = ItemId.Root.GenerateChildId(pos) }).ToList());

                // While these flags are set, the highlight, separator, hover and selected-items
                // handlers return at once, so they ignore changes as the rebuilt rows settle.
                // _IsItemSelectionLocked is raised alongside them.
                _IsItemSelectionLocked = true;
                _IsItemsSelectionLocked = true;
                _IsItemsHighlightLocked = true;
                _IsItemsSeparatorsLocked = true;
                _IsItemsAdditionalHovered = true;

                // ApplicationIdle runs this after pending dispatcher work of higher priority, such
                // as layout and rendering, has finished. The flags are released first so the
                // replays below are not ignored.
                base.Dispatcher?.InvokeAsync(() => {
                    _IsItemSelectionLocked = false;
                    _IsItemsSelectionLocked = false;
                    _IsItemsHighlightLocked = false;
                    _IsItemsSeparatorsLocked = false;
                    _IsItemsAdditionalHovered = false;

                    if (SelectedItemsList != null) {
                        // The old SelectedItem is put back only if nothing set a new one in the
                        // meantime and the object is still a row in the rebuilt table.
                        if (prevSelectedItem != null && SelectedItem == null && _ItemToItemDataDictionary.ContainsKey(prevSelectedItem)) {
                            SelectedItem = prevSelectedItem;
                        }

                        // Previously selected items are added back one by one if they are not
                        // null, are not already in the list and still exist in the table.
                        var prevSelectedItems2 = prevSelectedItems?.Except(SelectedItemsList.Cast<object>())?.Where((item) => item != null && _ItemToItemDataDictionary.ContainsKey(item)).ToList();
                        if ((prevSelectedItems2 != null) && (prevSelectedItems2.Count > 0)) {
                            prevSelectedItems2.ForEach((item) => { SelectedItemsList.Add(item); });
                        }
                        else {
                            // With nothing to add, a Reset is replayed so that each ItemData's
                            // IsSelected matches the current list.
                            OnSelectedItemsCollectionChanged(SelectedItemsList, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                        }
                    }
                    else {
                        if (prevSelectedItem != null && SelectedItem == null && _ItemToItemDataDictionary.ContainsKey(prevSelectedItem)) {
                            SelectedItem = prevSelectedItem;
                        }
                        else {
                            // Replays the current SelectedItem so the rebuilt rows reflect it.
                            OnSelectedItemChanged(null, SelectedItem);
                        }
                    }

                    // The rebuilt ItemData objects are new, so each state list that is set is
                    // re-applied through its own handler.
                    if (HighlightedItemsList != null) {
                        OnHighlightedItemsChanged(null, HighlightedItemsList);
                    }

                    if (SeparatedItemsList != null) {
                        OnSeparatedItemsChanged(null, SeparatedItemsList);
                    }

                    if (AdditionalHoveredItemsList != null) {
                        OnAdditionalHoveredItemsChanged(null, AdditionalHoveredItemsList);
                    }

                    // Headers visibility is re-evaluated last, after all item state is in place.
                    OnHeadersVisibilityChanged(HeadersVisibility);
                }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        private void OnHighlightedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            if (base.Dispatcher?.CheckAccess() ?? false) {
                OnHighlightedItemsCollectionChanged(args);
            }
            else {
                base.Dispatcher?.Invoke(() => { OnHighlightedItemsCollectionChanged(args); });
            }
        }

        /// <summary>
        /// Sets ItemData.IsHighlighted from a change to HighlightedItemsList. The lock flag keeps
        /// the handler from running again while it is active and while ResetItems holds it.
        /// </summary>
        private void OnHighlightedItemsCollectionChanged(NotifyCollectionChangedEventArgs args) {
            if (!_IsItemsHighlightLocked && (ItemsSource != null)) {
                _IsItemsHighlightLocked = true;

                object[] addedItems = Array.Empty<object>();
                object[] removedItems = Array.Empty<object>();

                switch (args.Action) {
                    case NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null) {
                            addedItems = args.NewItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }
                        if (args.NewItems != null) {
                            addedItems = args.NewItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset compares the whole list against the rows now highlighted. Example:
                        // A and B are highlighted and the list is now B and C, so added is B and
                        // C, and removed becomes A after the Except below.
                        addedItems = (HighlightedItemsList?.Cast<object>() ?? Enumerable.Empty<object>()).ToArray();
                        removedItems = _ItemToItemDataDictionary.Where(p => p.Value.IsHighlighted).Select(p => p.Key).ToArray();
                        break;
                }

                var addedItemsList = addedItems.ToList();
                // Except drops items that are also being added, so a Replace with the same object,
                // or a Reset item still in the list, stays highlighted. Except also removes
                // duplicates.
                var removedItemsList = removedItems.Except(addedItemsList).ToList();

                if (addedItemsList.Count > 0 || removedItemsList.Count > 0) {
                    addedItemsList.ForEach((i) => {
                        // Items that have no row in the table are skipped.
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].IsHighlighted = true;
                        }
                    });

                    removedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].IsHighlighted = false;
                        }
                    });
                }

                _IsItemsHighlightLocked = false;
            }
        }

        private void OnSeparatedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            if (base.Dispatcher?.CheckAccess() ?? false) {
                OnSeparatedItemsCollectionChanged(args);
            }
            else {
                base.Dispatcher?.Invoke(() => { OnSeparatedItemsCollectionChanged(args); });
            }
        }

        /// <summary>
        /// Follows the same steps as the highlight handler, but for ItemData.HasSeparator, with
        /// _IsItemsSeparatorsLocked as its lock.
        /// </summary>
        private void OnSeparatedItemsCollectionChanged(NotifyCollectionChangedEventArgs args) {
            if (!_IsItemsSeparatorsLocked && (ItemsSource != null)) {
                _IsItemsSeparatorsLocked = true;

                object[] addedItems = Array.Empty<object>();
                object[] removedItems = Array.Empty<object>();

                switch (args.Action) {
                    case NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null) {
                            addedItems = args.NewItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }
                        if (args.NewItems != null) {
                            addedItems = args.NewItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        addedItems = (SeparatedItemsList?.Cast<object>() ?? Enumerable.Empty<object>()).ToArray();
                        removedItems = _ItemToItemDataDictionary.Where(p => p.Value.HasSeparator).Select(p => p.Key).ToArray();
                        break;
                }

                var addedItemsList = addedItems.ToList();
                var removedItemsList = removedItems.Except(addedItemsList).ToList();

                if (addedItemsList.Count > 0 || removedItemsList.Count > 0) {
                    addedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].HasSeparator = true;
                        }
                    });

                    removedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].HasSeparator = false;
                        }
                    });
                }

                // Margins are recomputed after every handled change, even when no flag changed.
                UpdateSeparators();

                _IsItemsSeparatorsLocked = false;
            }
        }

        /// <summary>
        /// Sets the left margin of every separated row in the table to 7, plus scroll, plus the
        /// widths of the columns shown before the last hierarchical column. Example: that column is
        /// at DisplayIndex 2, index 0 is 40 wide, index 1 is collapsed and scroll is 0, so the
        /// margin is 47. With no separated items or no columns, nothing changes.
        /// </summary>
        private void UpdateSeparators(double scroll = 0) {
            if (SeparatedItemsList != null && SeparatedItemsList.Count > 0 && _DataGrid?.Columns != null && _DataGrid.Columns.Count > 0) {
                var columns = _DataGrid.Columns.Where(i => i is IUITableInternalHierarchicalColumn).ToList();
                double defaultLeftMargin = 7 + scroll;
                // Without a hierarchical column, the margin stays 7 plus scroll.
                if (columns.Any()) {
                    // This is the last column in the order of the Columns collection, not by
                    // display index.
                    var column = columns.Last();
                    for (int i = 0; i < column.DisplayIndex; i++) {
                        var c = _DataGrid.Columns.FirstOrDefault((c) => c.DisplayIndex == i);
                        // Only Collapsed columns are skipped; a Hidden column still adds its
                        // ActualWidth.
                        defaultLeftMargin += (c != null && c.Visibility != Visibility.Collapsed) ? c.ActualWidth : 0;
                    }
                }

                foreach (var item in SeparatedItemsList) {
                    if (_ItemToItemDataDictionary.ContainsKey(item)) {
                        _ItemToItemDataDictionary[item].SeparatorLeftMargin = defaultLeftMargin;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search for the first visual whose runtime type equals type exactly, so
        /// subclasses do not match. ApplyTemplate runs before the children are walked, so a control
        /// whose template was not yet applied exposes its parts. Returns null when nothing matches
        /// or element is null.
        /// </summary>
        private Visual GetVisualChild(Visual element, Type type) {
            if (element == null || element.GetType() == type) {
                return element;
            }
            (element as FrameworkElement)?.ApplyTemplate();

            Visual child = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); ++i) {
                var v = VisualTreeHelper.GetChild(element, i) as Visual;

                child = GetVisualChild(v, type);
                if (child != null) {
                    break;
                }
            }

            return child;
        }

        private void OnAdditionalHoveredItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            if (base.Dispatcher?.CheckAccess() ?? false) {
                OnAdditionalHoveredItemsCollectionChanged(args);
            }
            else {
                base.Dispatcher?.Invoke(() => { OnAdditionalHoveredItemsCollectionChanged(args); });
            }
        }

        /// <summary>
        /// Follows the same steps as the highlight handler, but for ItemData.IsHovered, with
        /// _IsItemsAdditionalHovered as its lock.
        /// </summary>
        private void OnAdditionalHoveredItemsCollectionChanged(NotifyCollectionChangedEventArgs args) {
            if (!_IsItemsAdditionalHovered && (ItemsSource != null)) {
                _IsItemsAdditionalHovered = true;

                object[] addedItems = Array.Empty<object>();
                object[] removedItems = Array.Empty<object>();

                switch (args.Action) {
                    case NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null) {
                            addedItems = args.NewItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }
                        if (args.NewItems != null) {
                            addedItems = args.NewItems.Cast<object>().ToArray();
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        addedItems = (AdditionalHoveredItemsList?.Cast<object>() ?? Enumerable.Empty<object>()).ToArray();
                        removedItems = _ItemToItemDataDictionary.Where(p => p.Value.IsHovered).Select(p => p.Key).ToArray();
                        break;
                }

                var addedItemsList = addedItems.ToList();
                var removedItemsList = removedItems.Except(addedItemsList).ToList();

                if (addedItemsList.Count > 0 || removedItemsList.Count > 0) {
                    addedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].IsHovered = true;
                        }
                    });

                    removedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].IsHovered = false;
                        }
                    });
                }

                _IsItemsAdditionalHovered = false;
            }
        }

        /// <summary>
        /// Recurses to the outermost ancestor first, so expansion runs from the root down. The item
        /// itself is not expanded, and a null item does nothing.
        /// </summary>
        private void ExpandAncestor(ItemData item) {
            if (item?.Ancestor != null) {
                ExpandAncestor(item.Ancestor);
                item.Ancestor.IsExpanded = true;
            }
        }

        /// <summary>
        /// Only switching the property on brings the current selection into view; switching it off
        /// does nothing.
        /// </summary>
        private static void OnAutomaticallyBringIntoViewSelectedItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs args) {
            UITable uiTable = (UITable) o;
            if (uiTable.AutomaticallyBringIntoViewSelectedItems) {
                uiTable.BringIntoViewSelectedItems();
            }
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            if (base.Dispatcher.CheckAccess()) {
                OnSelectedItemsCollectionChanged(args);
            }
            else {
                base.Dispatcher.Invoke(() => { OnSelectedItemsCollectionChanged(args); });
            }
        }

        /// <summary>
        /// Applies a change of SelectedItemsList, or a replayed Reset, to ItemData.IsSelected. It
        /// then keeps SelectedItem inside the list, brings the selection into view and raises
        /// SelectionChanged.
        /// </summary>
        private void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs args) {
            if (!_IsItemsSelectionLocked && (ItemsSource != null)) {
                _IsItemsSelectionLocked = true;

                _PrevSelectedItem = null;

                // Single mode also applies when there is no SelectedItemsList, and then only the
                // first new item is marked. Example: adding X and Y in Single mode marks only X.
                var isSingle = (SelectionMode == DataGridSelectionMode.Single) || (SelectedItemsList == null);

                object[] addedItems = Array.Empty<object>();
                object[] removedItems = Array.Empty<object>();

                switch (args.Action) {
                    case NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null) {
                            if (isSingle) {
                                if (args.NewItems.Count > 0) {
                                    addedItems = new object[] {args.NewItems[0]!};
                                }
                            }
                            else {
                                addedItems = args.NewItems.Cast<object>().ToArray();
                            }
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }

                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        if (args.OldItems != null) {
                            removedItems = args.OldItems.Cast<object>().ToArray();
                        }

                        if (args.NewItems != null) {
                            if (isSingle) {
                                if (args.NewItems.Count > 0) {
                                    addedItems = new object[] { args.NewItems[0]! };
                                }
                            }
                            else {
                                addedItems = args.NewItems.Cast<object>().ToArray();
                            }
                        }

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset takes the list, or just SelectedItem when there is no list. It
                        // clears IsSelected on currently selected rows that are not in it.
                        addedItems = (SelectedItemsList == null ? ((SelectedItem == null) ? Enumerable.Empty<object>() : new[] { SelectedItem }) : SelectedItemsList?.Cast<object>()).ToArray();
                        removedItems = _ItemToItemDataDictionary.Where(p => p.Value.IsSelected).Select(p => p.Key).ToArray();
                        break;
                }

                var addedItemsList = addedItems.ToList();
                var removedItemsList = removedItems.Except(addedItemsList).ToList();

                // An empty list passes this check even with no added or removed items, so
                // SelectedItem is cleared below.
                if (addedItemsList.Count > 0 || removedItemsList.Count > 0 || SelectedItemsList?.Count == 0) {
                    addedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].IsSelected = true;
                        }
                    });

                    removedItemsList.ForEach((i) => {
                        if (_ItemToItemDataDictionary.ContainsKey(i)) {
                            _ItemToItemDataDictionary[i].IsSelected = false;
                        }
                    });

                    // The previous value is restored rather than false, so a lock held by
                    // ResetItems survives this handler.
                    var lockTemp = _IsItemSelectionLocked;
                    try {
                        _IsItemSelectionLocked = true;

                        if (SelectedItemsList != null && SelectedItemsList.Count > 0) {
                            // SelectedItem is kept if it is still in the list; otherwise it moves
                            // to the list's first item.
                            if (SelectedItem != null && SelectedItemsList.Contains(SelectedItem)) {
                                // current selected item stays
                            }
                            else {
                                SelectedItem = SelectedItemsList[0];
                            }
                        }
                        else {
                            if (SelectedItem != null) {
                                SelectedItem = null;
                            }
                        }
                    }
                    finally {
                        _IsItemSelectionLocked = lockTemp;
                    }
                }

                _IsItemsSelectionLocked = false;

                // Removals skip bringing into view, since they add nothing to show.
                if (args.Action != NotifyCollectionChangedAction.Remove) {
                    if (AutomaticallyBringIntoViewSelectedItems) {
                        BringIntoViewSelectedItems();
                    }
                }

                // SelectionChanged fires on every pass past the guard, even when no row changed.
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
