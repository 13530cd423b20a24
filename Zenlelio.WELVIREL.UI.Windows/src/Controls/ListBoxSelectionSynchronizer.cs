using System;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    ///   Synchronizes selections between a <see cref="ListBox" /> and <see cref="ISelectionControl{T}" />
    /// </summary>
    /// <remarks>
    ///   Should be disposed when not longer used.
    /// </remarks>
    /// <typeparam name="T"></typeparam>
    internal class ListBoxSelectionSynchronizer<T> : IDisposable where T : class
    {
        private bool _IsDisposed;

        /// <summary>
        ///   Prevents re-entrancy
        /// </summary>
        private bool _InternalSelectionUpdate;

        /// <summary>
        /// Only the list box's SelectionChanged is subscribed; changes to the selection model must
        /// be pushed in through the SynchronizeSelected and Initialize methods.
        /// </summary>
        private ListBox _ListBox;
        private ISelectionControl<T> _SelectionControl;

        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="listBox"></param>
        /// <param name="selectionControl"></param>
        public ListBoxSelectionSynchronizer(ListBox listBox, ISelectionControl<T> selectionControl)
        {
            _ListBox = listBox;
            _ListBox.SelectionChanged += ListBoxOnSelectionChanged;

            _SelectionControl = selectionControl;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_IsDisposed == false)
            {
                _ListBox.SelectionChanged -= ListBoxOnSelectionChanged;

                _ListBox = null;
                _SelectionControl = null;
                _IsDisposed = true;
            }
        }

        #endregion IDisposable Members

        #region Utility

        private void CheckDisposed()
        {
            if (_IsDisposed)
                throw new ObjectDisposedException(
                    "The synchronizer has already been disposed. Create a new instance to use it again.");
        }

        #endregion Utility

        /// <summary>
        ///   Synchronizes selection from ViewModel to Listbox and internal UI Selection state
        /// </summary>
        /// <remarks>
        ///   This method should become obsolete when MVVM supports generic CollectionChanged events. It's highly
        ///   bound to the use of Views/ListCollectionView, so that other views such as WrapPanels on WP7 that don't
        ///   provide synchronization themselves can participate in selection.
        /// </remarks>
        /// <param name="args"></param>
        public void SynchronizeSelectedItemsFromViewModel(NotifyCollectionChangedEventArgs args)
        {
            CheckDisposed();

            // A change caused by this synchronizer's own writes returns here, which stops the list
            // box and the model from echoing each other endlessly.
            if (_InternalSelectionUpdate)
            {
                return;
            }

            // Will be used to determine whether or not to bring selected item into view automatically
            bool selectionChanged = false;

            try
            {
                _InternalSelectionUpdate = true;

                // In multi-selection mode we need to synchronize the lists, in all other cases
                // the selection changed is enough
                if (_ListBox.SelectionMode == SelectionMode.Extended)
                {
                    // Remove first
                    if (args.Action == NotifyCollectionChangedAction.Remove ||
                        args.Action == NotifyCollectionChangedAction.Replace)
                    {
                        // Removals come before additions, so a Replace with an item that is in
                        // both the old and new lists leaves it selected.
                        var items = args.OldItems;

                        foreach (var item in items)
                            _ListBox.SelectedItems.Remove(item);
                    }

                    // The Count check avoids raising a SelectionChanged when there is nothing to
                    // clear.
                    if (args.Action == NotifyCollectionChangedAction.Reset && _ListBox.SelectedItems.Count > 0)
                    {
                        _ListBox.SelectedItems.Clear();
                    }

                    // Now add if needed
                    if (args.Action == NotifyCollectionChangedAction.Add
                        || args.Action == NotifyCollectionChangedAction.Replace)
                    {
                        var items = args.NewItems;
                        foreach (var item in items)
                            _ListBox.SelectedItems.Add(item);

                        if (args.NewItems.Count > 0)
                        {
                            selectionChanged = true;
                        }
                    }
                }

                // Now synchronize the displayed SelectedItem Selectionmodel over to the Listbox selection
                T selectedItem = _SelectionControl.SelectedItems?.FirstOrDefault();
                // The first selected item sets the model's SelectedItem and SelectedIndex; an
                // empty or null selection gives null and -1.
                int index = selectedItem == null ? -1 : _SelectionControl.Items.IndexOf(selectedItem);

                _SelectionControl.SelectedItem = selectedItem;
                _SelectionControl.SelectedIndex = index;


                // Single selection: See if the ViewModel SelectedItem was changed and update
                if (_ListBox.SelectionMode == SelectionMode.Single)
                {
                    _ListBox.SelectedItem = _SelectionControl.SelectedItem;

                    // Trigger because of select single item
                    selectionChanged = true;
                }
            }
            finally
            {
                // Reset in finally so an exception during syncing does not leave every later
                // update ignored.
                _InternalSelectionUpdate = false;
            }

            // This needs to happen after _InternalSelectionUpdate is false
            if (selectionChanged)
            {
                // Runs after the flag is cleared, so selection changes caused by scrolling into
                // view are synchronized again.
                if (_SelectionControl.AutomaticallyBringIntoViewSelectedItems)
                {
                    _SelectionControl.BringIntoViewSelectedItems();
                }
            }
        }

        /// <summary>
        ///   Synchronizes selection of a single item from Control to ViewModel and Listbox
        /// </summary>
        /// <param name="selectedItem"></param>
        public void SynchronizeSelectedItemFromViewModel(T selectedItem)
        {
            CheckDisposed();

            if (_InternalSelectionUpdate)
            {
                return;
            }

            try
            {
                _InternalSelectionUpdate = true;
                // When SelectedItems is not an IList<T>, the model's list is left untouched and
                // only the list box is updated.
                var itemsSourceList = _SelectionControl.SelectedItems as IList<T>;

                // First update ViewModel in all cases
                if (itemsSourceList != null)
                {
                    // only if single select or item is not currently in list
                    // otherwise we get rid of all multi-selection
                    if (itemsSourceList.Count > 1 ||
                        (itemsSourceList.Count == 1 && !itemsSourceList.Contains(selectedItem)))
                        itemsSourceList.Clear();
                }

                // Now update listbox (if necessary)
                if (_ListBox.SelectionMode == SelectionMode.Extended)
                {
                    if (_ListBox.SelectedItems.Count > 1 ||
                        (_ListBox.SelectedItems.Count == 1 && _ListBox.SelectedItems.Contains(selectedItem) == false))
                    {
                        _ListBox.SelectedItems.Clear();
                    }
                }

                if (_ListBox.SelectionMode == SelectionMode.Single)
                {
                    _ListBox.SelectedItem = selectedItem;

                    if (selectedItem != null)
                    {
                        if (itemsSourceList != null && !itemsSourceList.Contains(selectedItem))
                            itemsSourceList.Add(selectedItem);
                    }
                }
                else if ((_ListBox.SelectionMode == SelectionMode.Extended) && (selectedItem != null))
                {
                    if (itemsSourceList != null && (itemsSourceList.Contains(selectedItem) == false))
                    {
                        itemsSourceList.Add(selectedItem);
                    }

                    if (!_ListBox.SelectedItems.Contains(selectedItem))
                    {
                        _ListBox.SelectedItems.Add(selectedItem);
                    }
                }


                // Always update the selected index
                int index = (selectedItem == null)
                            ? -1
                            : _SelectionControl.Items.IndexOf(selectedItem);
                // A null item gives -1; an item missing from Items also gives -1 through IndexOf.
                _SelectionControl.SelectedIndex = index;
            }
            finally
            {
                _InternalSelectionUpdate = false;
            }

            // Unlike the collection sync, this runs after every call, even when nothing changed.
            if (_SelectionControl.AutomaticallyBringIntoViewSelectedItems)
            {
                _SelectionControl.BringIntoViewSelectedItems();
            }
        }

        /// <summary>
        ///   Initializes selections from the current Listbox items on load
        /// </summary>
        public void InitializeSelectedItemsFromListBox()
        {
            CheckDisposed();
            // A model without a SelectedItems collection is skipped silently.
            if (_SelectionControl.SelectedItems == null)
                return;

            // The list box's selection is treated as added and the model's current selection as
            // removed, so the model ends up mirroring the list box.
            ExecuteListBoxSelectionChange(
                SelectedListBoxItemsToList(),
                _SelectionControl.SelectedItems.ToList());
        }

        /// <summary>
        ///   Initializes the Selection State from the ViewModel item
        /// </summary>
        public void InitializeListBoxFromViewModel()
        {
            CheckDisposed();
            if (_SelectionControl.SelectedItems == null)
                return;

            // A single-selection list box cannot show more than one item, so a larger model
            // selection is rejected rather than truncated.
            if ((_ListBox.SelectionMode == SelectionMode.Single) &&
                (_SelectionControl.SelectedItems.Count() > 1))
            {
                throw new InvalidOperationException(
                    "In Single-Selection mode only one item is allowed in SelectedItems.");
            }

            // A Replace is built with the model's selection as new items and the list box's
            // selection as old ones, so the list box ends up mirroring the model.
            SynchronizeSelectedItemsFromViewModel(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Replace,
                    _SelectionControl.SelectedItems.ToList(),
                    SelectedListBoxItemsToList()));
        }

        private void ExecuteListBoxSelectionChange(IList addedItems, IList removedItems)
        {
            if (_InternalSelectionUpdate)
            {
                return;
            }

            try
            {
                _InternalSelectionUpdate = true;

                if (_ListBox.SelectionMode == SelectionMode.Single)
                {
                    var itemsSourceList = _SelectionControl.SelectedItems as IList<T>;
                    // Only alow one now in SelectedItems too
                    if (itemsSourceList != null)
                    {
                        if ((itemsSourceList.Count > 1) ||
                            ((itemsSourceList.Count == 1) &&
                             (!itemsSourceList.Contains((T)_ListBox.SelectedItem))))
                        {
                            itemsSourceList.Clear();
                        }
                    }

                    _SelectionControl.SelectedItem = (T)_ListBox.SelectedItem;
                    _SelectionControl.SelectedIndex = _ListBox.SelectedIndex;

                    if ((itemsSourceList != null) && (_SelectionControl.SelectedItem != null) &&
                        (!itemsSourceList.Contains((T)_ListBox.SelectedItem)))
                    {
                        itemsSourceList.Add(_SelectionControl.SelectedItem);
                    }
                }
                else if (_ListBox.SelectionMode == SelectionMode.Extended)
                {
                    var itemsSourceList = _SelectionControl.SelectedItems as IList<T>;

                    if (itemsSourceList != null)
                    {
                        // An empty list box selection with more than one model item clears the
                        // model at once instead of removing items one at a time.
                        if (_ListBox.SelectedItems.Count == 0 && itemsSourceList.Count > 1)
                        {
                            itemsSourceList.Clear();
                        }
                        else if (removedItems != null)
                        {
                            foreach (var item in removedItems)
                            {
                                // safeguard against list.Remove() exception on logical behind/foreground layouts
                                itemsSourceList.Remove((T)item);
                            }
                        }

                        if (addedItems != null)
                        {
                            foreach (var item in addedItems)
                            {
                                // Skips items already present so the model never holds duplicates.
                                if (!itemsSourceList.Contains(item))
                                {
                                    // safeguard against list.Add() exception on logical behind/foreground layouts
                                    itemsSourceList.Add((T)item);
                                }
                            }
                        }
                    }


                    // SelectedItems[0] is the earliest item still selected, which may differ from
                    // the list box's own SelectedItem.
                    var selectedItem = _ListBox.SelectedItems.Count > 0 ? (T)_ListBox.SelectedItems[0] : default(T);
                    int index = selectedItem == null ? -1 : _SelectionControl.Items.IndexOf(selectedItem);
                    _SelectionControl.SelectedItem = selectedItem;
                    _SelectionControl.SelectedIndex = index;
                }
                else
                {
                    // Only Single and Extended are handled; Multiple selection throws.
                    throw new InvalidOperationException(
                        $"The SelectionMode {_ListBox.SelectionMode} was not implemented for SelectionChange event of ListBox");
                }
            }
            finally
            {
                _InternalSelectionUpdate = false;
            }
        }

        private void ListBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExecuteListBoxSelectionChange(e.AddedItems, e.RemovedItems);
        }

        /// <summary>
        /// Copies into a new list so later changes to the list box selection do not affect the
        /// caller; every item must be a T or the cast throws.
        /// </summary>
        private List<T> SelectedListBoxItemsToList()
        {
            var result = new List<T>(_ListBox.SelectedItems.Count);
            var source = _ListBox.SelectedItems;
            foreach (var item in source)
                result.Add((T)item);

            return result;
        }
    }
}
