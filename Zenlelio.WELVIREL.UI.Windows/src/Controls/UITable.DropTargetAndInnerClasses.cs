/*
 * Defines nested helper types of the table control. The drop-target provider turns a drop position
 * (top, bottom or center of a row) into two things: a 2-pixel line adorner, and a target
 * collection with an index where the dragged items are moved or inserted. Drag info objects carry
 * the dragged rows from source to target. UITableComparer orders rows in one of three ways: by the
 * sorted column's member path, by their positions in a cached earlier item list, or by their
 * current positions. The file also holds an exception type, edit-cell data, two data template
 * selectors, an automation peer and the field block of ItemData. Everything in the drop code
 * depends on _AdornerPosition, which must be set before AttachAdorner, MoveDraggedItems or
 * InsertDraggedItems is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using ScrollChangedEventArgs = System.Windows.Controls.ScrollChangedEventArgs;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using TextBox = System.Windows.Controls.TextBox;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [TemplatePart(Name = "PART_DataGrid", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_ExpanderControl", Type = typeof(ToggleButton))]
    public partial class UITable : Control, IDisposable
    {
        /// <summary>
        /// An implementation of the <see cref="UITableDragDropProvider"/> class
        /// that represents a drop target.
        /// </summary>
        internal sealed partial class UITableDragTargetProvider : UITableDragDropProvider, IUIDragTargetProvider
        {
            #region Inner Types

            /// <summary>
            /// Snapshot of the row under the drop point. The move and insert methods use Index as
            /// the row's position among its siblings in the ancestor's children, or in the root
            /// items source.
            /// </summary>
            private class DropTargetInfo
            {
                #region Constructors

                public DropTargetInfo(ItemData itemData, int index)
                {
                    ItemData = itemData;
                    // The ancestor is read once, here, so a later change of the row's parent is
                    // not reflected; a null itemData gives a null ancestor.
                    ItemDataAncestor = itemData?.Ancestor;
                    Index = index;
                }

                #endregion Constructors

                #region Properties

                public ItemData ItemData { get; }

                public ItemData ItemDataAncestor { get; }

                public int Index { get; }

                #endregion Properties
            }

            #endregion Inner Types

            #region Methods

            /// <summary>
            /// Draws at most one line adorner at a time. It returns at once if an adorner is
            /// already attached, if there is no element, or if the drop position is Center. It also
            /// does nothing without an adorner layer, so DetachAdorner must run before a new line
            /// can appear on another row.
            /// </summary>
            private void AttachAdorner(FrameworkElement adornedElement, double offset, int hierarchyLevel = 0)
            {
                if (_Adorner != null || adornedElement == null)
                {
                    return;
                }

                // A Center drop makes the items children of the row, so no insertion line is
                // drawn.
                if (_AdornerPosition == AdornerPosition.Center)
                {
                    return;
                }

                // The line is the border's only visible side: its top edge for a Top drop,
                // otherwise its bottom edge.
                var thickness = _AdornerPosition == AdornerPosition.Top ? new Thickness(0, 2, 0, 0) : new Thickness(0, 0, 0, 2);
                if (double.IsNaN(offset))
                {
                    // NaN means the caller gave no offset; a Top line is shifted up by its own
                    // 2-pixel thickness, while a Bottom line keeps offset 0.
                    offset = _AdornerPosition == AdornerPosition.Top ? -2 : 0;
                }

                if (_AdornerLayer != null)
                {
                    // The layer and overlay are made non-hit-testable so drag events keep reaching
                    // the rows underneath.
                    _AdornerLayer.IsHitTestVisible = false;

                    // The container that is shown as adorner.
                    var container = new Border
                    {
                        IsHitTestVisible = false,
                        Width = adornedElement.RenderSize.Width,
                        Height = adornedElement.RenderSize.Height,
                        BorderBrush = new SolidColorBrush(UIColors.GS_80),
                        BorderThickness = thickness,
                        VerticalAlignment = VerticalAlignment.Top,
                    };

                    // The horizontal inset depends on the theme. Outside LowContrastDark it is a
                    // fixed 32 on the left and 7 on the right at every level. In LowContrastDark
                    // it is 0 at the root, and deeper rows add the checkbox/expander width plus 16
                    // per level. Example: level 2, not standalone, Large spacing gives 24 + 2*16 =
                    // 56; other spacing gives 64; standalone gives 32.
                    double offsetLeft, rightOffset;
                    if (!(ApplicationResources.Instance.ActiveThemeType == EUITheme.LowContrastDark))
                    {
                        offsetLeft = 25.0d;

                        // Offset for the expander, the check box, and the image
                        const double additionalOffset = 7.0d;

                        offsetLeft += additionalOffset;
                        rightOffset = additionalOffset;
                    }
                    else
                    {
                        offsetLeft = 0;
                        rightOffset = 0;
                        if (hierarchyLevel > 0)
                        {
                            double widthCheckboxExpander;
                            bool isStandalone = _Element.IsStandalone;
                            if (isStandalone)
                            {
                                widthCheckboxExpander = 0.0d;
                            }
                            else
                            {
                                widthCheckboxExpander = (ApplicationResources.GetSpacingScheme(_Element) == EUISpacingScheme.Large) ?
                                    24.0d :
                                    32.0d;
                            }

                            offsetLeft = widthCheckboxExpander + (hierarchyLevel * 16.0d);
                        }
                    }

                    // Creates a new <see cref="UIFrameworkElementAdorner"/> in order to overlay the adorned element.
                    var adorner = new UIFrameworkElementAdorner(container, adornedElement, false)
                    {
                        IsHitTestVisible = false,
                        OffsetTop = offset,
                        OffsetLeft = offsetLeft,
                        OffsetRight = rightOffset,
                        Name = "DragDropAdorner"
                    };

                    // Storing the adorner lets DetachAdorner remove it, and lets the guard at the
                    // top block a second line.
                    _AdornerLayer.Add(adorner);
                    _Adorner = adorner;
                }
            }

            /// <summary>
            /// Removes the current line and disconnects its child border. Clearing _Adorner allows
            /// the next AttachAdorner; it is a no-op when nothing is attached.
            /// </summary>
            private void DetachAdorner()
            {
                if (_AdornerLayer == null ||
                    _Adorner == null)
                {
                    return;
                }

                _AdornerLayer.Remove(_Adorner);
                _Adorner.DisconnectChild();
                _Adorner = null;
            }

            /// <summary>
            /// Moves the dragged items to the specified position.
            /// </summary>
            /// <param name="dropInfo">The info related to the drop operation.</param>
            /// <param name="dragInfo">The info related to the drag operation.</param>
            private void MoveDraggedItems(DropTargetInfo dropInfo, UITableDragInfo dragInfo)
            {
                // Reorders rows within a collection. The target is chosen in this order: the row's
                // children, its ancestor's children, the root items source. When none applies,
                // nothing happens.
                if (dragInfo == null ||
                    dropInfo == null)
                {
                    return;
                }

                int index = -1;

                Action<int, int> moveAction = null;
                // A Center drop appends the items to the end of the target row's children.
                if (dropInfo.ItemData != null && _AdornerPosition == AdornerPosition.Center)
                {
                    index = dropInfo.ItemData.Children.Count;
                    moveAction = (o, n) => { dropInfo.ItemData.MoveItem(o, n); };
                }
                else if (dropInfo.ItemData != null && dropInfo.ItemData.Any()
                         && dropInfo.ItemData.IsExpanded && _AdornerPosition == AdornerPosition.Bottom)
                {
                    index = 0;
                    moveAction = (o, n) => { dropInfo.ItemData.MoveItem(o, n); };
                }
                else if (dropInfo.ItemDataAncestor != null)
                {
                    index = dropInfo.Index;
                    if (_AdornerPosition == AdornerPosition.Bottom &&
                        index + 1 <= dropInfo.ItemDataAncestor.Children.Count)
                    {
                        index++;
                    }

                    index = index > dropInfo.ItemDataAncestor.Children.Count
                        ? dropInfo.ItemDataAncestor.Children.Count
                        : index;

                    moveAction = (o, n) => { dropInfo.ItemDataAncestor.MoveItem(o, n); };
                }

                // Looks up a public "Move" method on the runtime type of the items source by
                // reflection; the result is null if there is none.
                var moveOperation = _Element.ItemsSource?.GetType().GetMethod("Move");
                // Root-level fallback, used when no hierarchical target was found. It needs an
                // IList source that also has a Move method; otherwise no move action is set and
                // nothing moves.
                if (index < 0)
                {
                    var itemSource = _Element.ItemsSource as IList;
                    if (itemSource != null && moveOperation != null)
                    {
                        index = dropInfo.Index;
                        if (_AdornerPosition == AdornerPosition.Bottom &&
                            index + 1 <= itemSource.Count)
                        {
                            index++;
                        }

                        index = index > itemSource.Count ? itemSource.Count : index;
                        moveAction = (o, n) =>
                        {
                            moveOperation.Invoke(_Element.ItemsSource, new object[] { o, n });
                        };
                    }
                }

                if (index >= 0 && moveAction != null)
                {
                    // The selection is cleared first so that only the moved items end up selected.
                    _Element.SelectedItemsList?.Clear();
                    index = Math.Max(0, index);

                    // Items are processed from last to first. If DraggedItems is in ascending
                    // source order, this keeps their relative order. Items above the drop point go
                    // to index, and each one pushes the next source up by one (offsetUp). Example:
                    // sources 4 and 5 dropped at 1: Move(5,1), then Move(5,1) again, since the old
                    // item 4 is now at 5. Items below go to index-1, index-2 and so on
                    // (offsetDown). Example: sources 1 and 2 dropped at 5: Move(2,4), then
                    // Move(1,3), so both land just before the original item 5.
                    var offsetUp = 0;
                    var offsetDown = -1;
                    for (int i = dragInfo.DraggedItems.Count - 1; i >= 0; i--)
                    {
                        UITableItemDragInfo draggedItem = dragInfo.DraggedItems[i];
                        int sourceIndex = draggedItem.SourceIndex;
                        if (sourceIndex > index)
                        {
                            moveAction(sourceIndex + offsetUp, index);

                            offsetUp++;
                        }
                        else if (sourceIndex < index)
                        {
                            moveAction(sourceIndex, index + offsetDown);
                            offsetDown--;
                        }
                        else
                        {
                            moveAction(sourceIndex, index);
                        }

                        // The table is laid out after each move, before the item's ItemData is
                        // looked up to restore its selection.
                        _Element.UpdateLayout();

                        // Moved items that have an ItemData entry are marked selected and added
                        // back to SelectedItemsList.
                        if (_Element._ItemToItemDataDictionary.TryGetValue(draggedItem.Item, out var itemData))
                        {
                            itemData.IsSelected = true;
                            _Element.SelectedItemsList?.Add(draggedItem.Item);
                        }
                    }
                }
            }

            /// <summary>
            /// Inserts the dragged items to the specified position.
            /// </summary>
            /// <param name="dropInfo">The info related to the drop operation.</param>
            /// <param name="draggedItems">The cloned items which should be inserted at the drop position.</param>
            private void InsertDraggedItems(DropTargetInfo dropInfo, IList<UITableItemDragInfo> draggedItems)
            {
                // Inserts cloned items using the same target cascade as MoveDraggedItems. The root
                // fallback needs only an IList, because Insert is part of that interface.
                if (draggedItems == null ||
                    dropInfo == null)
                {
                    return;
                }

                int index = -1;
                Action<int, object> action = null;
                var checkExpandParent = false;
                if (dropInfo.ItemData != null && _AdornerPosition == AdornerPosition.Center)
                {
                    index = dropInfo.ItemData.Children.Count;
                    action = (i, o) => { dropInfo.ItemData.InsertItem(i, o); };
                    // Drops into a row (Center, or first child of an expanded row) set
                    // checkExpandParent, so the row and its parents are expanded afterwards and
                    // the new children are visible.
                    checkExpandParent = true;
                }
                else if (dropInfo.ItemData != null && dropInfo.ItemData.Any()
                         && dropInfo.ItemData.IsExpanded && _AdornerPosition == AdornerPosition.Bottom)
                {
                    index = 0;
                    action = (i, o) => { dropInfo.ItemData.InsertItem(i, o); };
                    checkExpandParent = true;
                }
                else if (dropInfo.ItemDataAncestor != null)
                {
                    index = dropInfo.Index;
                    if (_AdornerPosition == AdornerPosition.Bottom &&
                        index + 1 <= dropInfo.ItemDataAncestor.Children.Count)
                    {
                        index++;
                    }

                    index = index > dropInfo.ItemDataAncestor.Children.Count
                        ? dropInfo.ItemDataAncestor.Children.Count
                        : index;

                    // A clamped index equal to the count makes the insert append at the end of the
                    // ancestor's children.
                    action = (i, o) => { dropInfo.ItemDataAncestor.InsertItem(i, o); };
                }

                if (index < 0)
                {
                    var itemsSource = _Element.ItemsSource as IList;
                    if (itemsSource != null)
                    {
                        index = dropInfo.Index;
                        if (_AdornerPosition == AdornerPosition.Bottom &&
                            index + 1 <= itemsSource.Count)
                        {
                            index++;
                        }

                        index = index > itemsSource.Count ? itemsSource.Count : index;
                        // IList.Insert at an index equal to Count appends, so a Bottom drop on the
                        // last root row adds the items at the end.
                        action = (i, o) => { itemsSource.Insert(i, o); };
                    }
                }

                if (index >= 0 && action != null)
                {
                    _Element.SelectedItemsList?.Clear();
                    index = Math.Max(0, index);
                    // Every item is inserted at the same index from last to first, so the final
                    // order matches draggedItems. Example: A, B at index 2: B goes to 2, then A
                    // goes to 2, giving A, B.
                    for (int i = draggedItems.Count - 1; i >= 0; i--)
                    {
                        object item = draggedItems[i].Item;
                        action(index, item);

                        _Element.UpdateLayout();

                        if (_Element._ItemToItemDataDictionary.TryGetValue(item, out var itemData))
                        {
                            itemData.IsSelected = true;
                            _Element.SelectedItemsList?.Add(item);
                        }
                    }

                    if (checkExpandParent)
                    {
                        // Expansion runs once, after all inserts, and only for drops into a row.
                        dropInfo.ItemData?.ExpandHierarchyUp();
                    }
                }
            }

            /// <summary>
            /// Event raisers for the provider; the null-conditional invoke makes each one a no-op
            /// when there are no subscribers.
            /// </summary>
            private void OnDropFinished(DragAction action)
            {
                DropFinished?.Invoke(this, action);
            }

            private void OnDragEntered()
            {
                DragEntered?.Invoke(this, EventArgs.Empty);
            }

            private void OnDragLeft()
            {
                DragLeft?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Passes the current drag point to DraggingOver listeners.
            /// </summary>
            private void OnDragOver(Point dragPoint)
            {
                DraggingOver?.Invoke(this, dragPoint);
            }

            #endregion Methods
        }

        /// <summary>
        /// Carries the dragged rows and whether they share an ancestor. CommonAncestor is not set
        /// by the constructor and stays null until assigned.
        /// </summary>
        internal class UITableDragInfo
        {
            #region Constructors

            public UITableDragInfo(List<UITableItemDragInfo> draggedItems, bool itemsHaveCommonAncestor)
            {
                DraggedItems = draggedItems;
                ItemsHaveCommonAncestor = itemsHaveCommonAncestor;
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Orders the dragged items by its ID.
            /// </summary>
            public void OrderItemsById()
            {
                // Replaces DraggedItems with a new list sorted by each item's Id.Indexes using
                // ItemIndexComparer; the list given to the constructor is no longer referenced
                // afterwards.
                DraggedItems = DraggedItems.OrderBy(i => i.Data.Id.Indexes, new UITableDragSourceProvider.ItemIndexComparer()).ToList();
            }

            #endregion Methods

            #region Properties

            /// <summary>
            /// The private setter means only OrderItemsById can replace the list after
            /// construction.
            /// </summary>
            public IList<UITableItemDragInfo> DraggedItems { get; private set; }

            public bool ItemsHaveCommonAncestor { get; set; }

            /// <summary>
            /// Gets or sets the common ancestor of the <see cref="DraggedItems"/>.
            /// </summary>
            public ItemData CommonAncestor { get; set; }

            #endregion Properties
        }

        /// <summary>
        /// Fixed snapshot of one dragged row, taken when the drag starts; later changes to the
        /// ItemData do not update Item, ItemType or SourceIndex.
        /// </summary>
        internal class UITableItemDragInfo
        {
            #region Constructors

            public UITableItemDragInfo(ItemData itemData)
            {
                Data = itemData;
                Item = itemData.Item;
                // A null item gives a null ItemType.
                ItemType = itemData.Item?.GetType();
                // SourceIndex is the last entry of Id.Indexes, which the move code uses as the
                // position in the row's own list; Last() throws InvalidOperationException if
                // Indexes is empty.
                SourceIndex = itemData.Id.Indexes.Last();
            }

            #endregion Constructors

            #region Properties

            public Type ItemType { get; }

            public object Item { get; }

            public ItemData Data { get; }

            public int SourceIndex { get; }

            #endregion Properties
        }

        [Serializable]
        public class WrongColumnsCombinationException : Exception
        {
            /// <summary>
            /// The parameterless constructor supplies a fixed message about RowHeight and
            /// non-template columns.
            /// </summary>
            public WrongColumnsCombinationException() : base("RowHeight property different from 30px is not possible by non-UITableTemplateColumn.")
            { }

            public WrongColumnsCombinationException(string message) : base(message)
            { }

            public WrongColumnsCombinationException(string message, Exception innerException) : base(message, innerException)
            { }

            /// <summary>
            /// Serialization constructor for the [Serializable] exception, restoring its state from
            /// SerializationInfo.
            /// </summary>
            protected WrongColumnsCombinationException(SerializationInfo info, StreamingContext context) : base(info, context)
            { }
        }

        /// <summary>
        /// Holds information about a currently edited cell
        /// </summary>
        public class CurrentEditCellData
        {
            #region Constructors

            /// <summary>
            /// Initialize a new instance of <see cref="CurrentEditCellData"/>
            /// </summary>
            /// <param name="item">The data item of a row that holds an edit cell</param>
            /// <param name="columnIndex">The index of a column that holds an edit cell</param>
            public CurrentEditCellData(object item, uint columnIndex)
            {
                // Both values are fixed once built; item is not checked, so it may be null.
                Item = item;
                ColumnIndex = columnIndex;
            }

            #endregion Constructors

            #region Properties

            /// <summary>
            /// Gets the data item of a row that holds an edit cell
            /// </summary>
            public object Item { get; }

            /// <summary>
            /// Gets the column index of a cell that is currently edited
            /// </summary>
            public uint ColumnIndex { get; }

            #endregion Properties
        }

        #region UITableComparer

        /// <summary>
        /// IComparer that reads all sort state through accessors on every call, so it always uses
        /// the table's current column, path and collections.
        /// </summary>
        internal class UITableComparer : IComparer
        {
            #region Fields

            /// <summary>
            /// Lazily filled from _OldItemsAccessor by OldItems and kept until ResetOldItemsCache;
            /// if the accessor returns null, it is called again on every access.
            /// </summary>
            private List<object> _OldItems;
            private readonly Func<List<object>> _OldItemsAccessor;
            private readonly Func<string> _SortMemberPathAccessor;
            private readonly Func<IUITableColumn> _SortTableColumnAccessor;
            private readonly Func<DataGridColumn> _SortTableInternalColumnAccessor;
            private readonly Func<ListCollectionView> _SortedDataGridItemsAccessor;
            private readonly Func<ObservableCollection<object>> _DataGridItemsAccessor;

            #endregion Fields

            #region Constructors

            public UITableComparer(Func<List<object>> oldItemsAccessor,
                                   Func<string> sortMemberPathAccessor,
                                   Func<IUITableColumn> sortTableColumnAccessor,
                                   Func<DataGridColumn> sortTableInternalColumnAccessor,
                                   Func<ListCollectionView> sortedDataGridItemsAccessor,
                                   Func<ObservableCollection<object>> dataGridItemsAccessor)
            {
                // Every accessor is required; a null one throws ArgumentNullException at
                // construction.
                _OldItemsAccessor = oldItemsAccessor ?? throw new ArgumentNullException(nameof(oldItemsAccessor));
                _SortMemberPathAccessor = sortMemberPathAccessor ?? throw new ArgumentNullException(nameof(sortMemberPathAccessor));
                _SortTableColumnAccessor = sortTableColumnAccessor ?? throw new ArgumentNullException(nameof(sortTableColumnAccessor));
                _SortTableInternalColumnAccessor = sortTableInternalColumnAccessor ?? throw new ArgumentNullException(nameof(sortTableInternalColumnAccessor));
                _SortedDataGridItemsAccessor = sortedDataGridItemsAccessor ?? throw new ArgumentNullException(nameof(sortedDataGridItemsAccessor));
                _DataGridItemsAccessor = dataGridItemsAccessor ?? throw new ArgumentNullException(nameof(dataGridItemsAccessor));
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// There are three strategies. A sortable column with a direction compares values by
            /// member path. A still-sorted internal column with cached items keeps the earlier
            /// order. Otherwise rows are compared by current position.
            /// </summary>
            public int Compare(object x, object y)
            {
                var sortTableColumn = _SortTableColumnAccessor();
                var tableInternalColumn = _SortTableInternalColumnAccessor();
                if (sortTableColumn != null &&
                    sortTableColumn.CanUserSort)
                {
                    if (sortTableColumn.SortDirection != null &&
                        x != null &&
                        y != null)
                    {
                        var sourcePropertyNames = _SortMemberPathAccessor();

                        // The path is split on dots. The first segment is matched against the
                        // view's ItemProperties and read through its PropertyDescriptor; the rest
                        // are read by reflection. Example: "Address.City" reads Address by
                        // descriptor, then City via ReflectOnPath.
                        var pathComponents = sourcePropertyNames?.Split('.').ToList();
                        var itemProperties = _SortedDataGridItemsAccessor().ItemProperties;
                        var itemPropertyInfo = itemProperties?.FirstOrDefault(info => pathComponents?.Any() == true && info.Name == pathComponents[0]);
                        if (itemPropertyInfo != null &&
                            pathComponents != null)
                        {
                            pathComponents.RemoveAt(0);
                            var valueX = (itemPropertyInfo.Descriptor as PropertyDescriptor)?.GetValue(x);
                            valueX = ReflectOnPath(valueX, pathComponents);

                            var valueY = (itemPropertyInfo.Descriptor as PropertyDescriptor)?.GetValue(y);
                            valueY = ReflectOnPath(valueY, pathComponents);

                            if (valueX is IComparable &&
                                valueY is IComparable)
                            {
                                int result = Comparer.Default.Compare(valueX, valueY);
                                if (result != 0)
                                {
                                    // Descending order negates the default comparison result.
                                    return sortTableColumn.SortDirection == ListSortDirection.Ascending ? result : -result;
                                }

                                return 0;
                            }
                        }

                        // If the path cannot be resolved or either value is not IComparable, the
                        // column's sort direction is cleared and the code falls through to
                        // position order.
                        sortTableColumn.SortDirection = null;
                    }
                    else if (tableInternalColumn != null &&
                             tableInternalColumn.SortDirection != null &&
                             OldItems != null &&
                             OldItems.Count > 1) //<== Any() not possible due to performance issue (e.g. for CatalogTable which holds 5000 dataitems)
                    {
                        // Items found in the cached list keep their old relative positions, and
                        // items that are new sort after found ones.
                        int xPos = GetPosition(x);
                        int yPos = GetPosition(y);
                        // Both were not found.
                        if (xPos == yPos)
                        {
                            return 0;
                        }

                        // x is new, y exist
                        if (xPos < 0)
                        {
                            return 1;
                        }

                        // y is new, x exist
                        if (yPos < 0)
                        {
                            return -1;
                        }

                        // Both exists.
                        return Comparer<int>.Default.Compare(xPos, yPos);
                    }
                }

                // In the fallback the internal column's direction is cleared, and rows are
                // compared by their index in the current collection; an item not present gets -1
                // and sorts first.
                if (tableInternalColumn != null)
                {
                    tableInternalColumn.SortDirection = null;
                }

                var collection = _DataGridItemsAccessor();

                var result1 = Comparer<int>.Default.Compare(collection.IndexOf(x), collection.IndexOf(y));
                return result1;
            }

            /// <summary>
            /// Forces the next comparison to fetch a fresh snapshot through the accessor.
            /// </summary>
            public void ResetOldItemsCache()
            {
                _OldItems = null;
            }

            /// <summary>
            /// Follows property names by reflection. Each step uses GetProperty(name), which finds
            /// public properties. A null link or a missing property yields null, which then fails
            /// the IComparable check in Compare; a null or empty path returns the object unchanged.
            /// </summary>
            private static object ReflectOnPath(object o, IEnumerable<string> pathComponents)
            {
                object graphObject = o;
                if (pathComponents == null)
                {
                    return graphObject;
                }

                foreach (var item in pathComponents)
                {
                    if (graphObject == null)
                    {
                        return null;
                    }

                    PropertyInfo pi = graphObject.GetType().GetProperty(item);
                    if (pi == null)
                    {
                        return null;
                    }

                    graphObject = pi.GetValue(graphObject, null);
                }

                return graphObject;
            }

            /// <summary>
            /// Returns the item's index in the cached list. An item not in that list borrows the
            /// index of the nearest earlier item in the current collection that is in the list.
            /// Example: current [A, N, B], cached [A, B]: N gets 0, the index of A. The result is
            /// -1 if nothing earlier qualifies or there is no cache.
            /// </summary>
            private int GetPosition(object item)
            {
                int pos = OldItems?.IndexOf(item) ?? -1;
                if (pos >= 0 || OldItems == null)
                {
                    return pos;
                }

                // TakeWhile stops at the item itself; with object operands, != compares
                // references.
                var items = _DataGridItemsAccessor();
                // Old items do not hold "original" item
                // therefore find item, which is in old items
                var prevOldItem = items
                                   .TakeWhile(o => o != item)
                                   .Reverse()
                                   .FirstOrDefault(OldItems.Contains);
                if (prevOldItem != null)
                {
                    return OldItems.IndexOf(prevOldItem);
                }

                return -1;
            }

            #endregion Methods

            #region Properties

            /// <summary>
            /// The first read calls the accessor and caches the result.
            /// </summary>
            private List<object> OldItems => _OldItems ?? (_OldItems = _OldItemsAccessor());

            #endregion Properties
        }

        #endregion UITableComparer

        /// <summary>
        /// Exposes the table to UI Automation with the default FrameworkElementAutomationPeer
        /// behavior; it overrides nothing.
        /// </summary>
        private class UITableAutomationPeer : FrameworkElementAutomationPeer
        {
            public UITableAutomationPeer(FrameworkElement owner) : base(owner)
            { }
        }

        /// <summary>
        /// Picks an implicit DataTemplate keyed by the item's runtime type. TryFindResource starts
        /// at the parent table and walks up to application resources; if no template is found, it
        /// falls back to the base selector. A null item returns null.
        /// </summary>
        private class AutoGenerateTemplateColumnSelectorInt : DataTemplateSelector
        {
            #region Fields

            private readonly UITable _Parent;

            #endregion Fields

            #region Constructors

            public AutoGenerateTemplateColumnSelectorInt(UITable parent)
            { _Parent = parent; }

            #endregion Constructors

            #region Methods

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (item == null)
                {
                    return null;
                }

                return (_Parent.TryFindResource(new DataTemplateKey(item.GetType())) as DataTemplate ?? base.SelectTemplate(item, container));
            }

            #endregion Methods
        }

        private class LeftLabelTemplateSelectorInt : DataTemplateSelector
        {
            #region Methods

            /// <summary>
            /// Only EUIColors and EUITableRowColors values get a dedicated template from
            /// application resources; every other value, or a missing resource, uses the base
            /// selector.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate template = null;
                if (item is EUIColors ||
                    item is EUITableRowColors)
                {
                    if (item is EUIColors)
                    {
                        template = Application.Current.TryFindResource(DefaultEUIColorsLeftLabelTemplateKey) as DataTemplate;
                    }
                    else if (item is EUITableRowColors)
                    {
                        template = Application.Current.TryFindResource(DefaultEUITableRowColorsLeftLabelTemplateKey) as DataTemplate;
                    }
                }

                return template ?? base.SelectTemplate(item, container);
            }

            #endregion Methods
        }

        #region ItemData

        internal partial class ItemData : UIViewModel, IItemData, IEnumerable<ItemData>
        {
            #region Fields

            /// <summary>
            /// Child rows of this row. The drop code checks Any() together with IsExpanded to
            /// decide whether a Bottom drop goes to the first child.
            /// </summary>
            private List<ItemData> _Children;

            private BindingResolver<IEnumerable<object>> _ChildrenCollectionProperty;
            private IEnumerable<object> _ChildrenCollection;
            private BindingResolver<bool> _IsExpandedProperty;
            private BindingResolver<EUITableItemExpandMode> _ExpandModeProperty;
            private BindingResolver<EUITableItemExpanderVisibility> _ExpanderVisibilityProperty;
            private BindingResolver<object> _LeftLabelProperty;
            private BindingResolver<double> _LeftLabelOffsetProperty;
            private BindingResolver<EUITableRowColors> _RowColorProperty;

            // id is int on columnss index
            private readonly Dictionary<int, BindingResolver<bool>> _IsCellReadOnlyProperties;

            /// <summary>
            /// The grid row this ItemData is currently tied to; the remaining fields hold the row's
            /// expansion, selection, highlight, separator and hover flags.
            /// </summary>
            private DataGridRow _Row;
            private bool _IsExpanded;
            private bool _IsSelected;
            private bool _IsHighlighted;
            private bool _HasSeparator;
            private bool _IsHovered;

            #endregion Fields
        }

        #endregion ItemData
    }
}
