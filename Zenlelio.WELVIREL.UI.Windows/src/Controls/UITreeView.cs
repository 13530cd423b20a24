/*
 * Extends the WPF TreeView with a multi-item selection held in SelectedItems. Extended mode adds
 * Ctrl toggling, Shift ranges and a select-all command. Mouse presses and arrow keys mark the next
 * SelectedItemChanged as user-driven, so UpdateSelection rewrites SelectedItems; outside edits to
 * SelectedItems reach the containers through its CollectionChanged handler. Both directions find
 * items by walking the data through each type's HierarchicalDataTemplate ItemsSource path, caching
 * child collections and root-to-item paths. They then expand ancestors one dispatcher turn at a
 * time and set IsSelected while the base TreeView's non-public IsSelectionChangeActive flag is set
 * by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The mouse handler matches both parts by name. A press inside the header of the item that is
    /// already SelectedItem runs UpdateSelection directly. A press on the toggle button flips
    /// expansion while selection changes are ignored.
    /// </summary>
    [TemplatePart(Name = "PART_Header", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_ToggleButton", Type = typeof(ToggleButton))]
    public class UITreeView : TreeView, IDisposable
    {
        public enum LayerActive { BgFill, BgStroke, Txt, Icn }
        public enum LayerActivePrimary { BgFill, BgStroke, Txt }
        public enum LayerDefault { BgFill, BgStroke, Txt, Icn }
        public enum Spacing { Margin, ItemMinHeight, ItemPadding, ItemContentMargin }
        /// <summary>
        /// Single keeps SelectedItems to the clicked item. Extended lets UpdateSelection toggle
        /// with Ctrl, build ranges with Shift, and lets the select-all command run.
        /// </summary>
        public enum UITreeViewSelectionMode { Single = 0, Extended = 2 }
        /// <summary>
        /// Resolved once in the static constructor and null when TreeView has no such non-public
        /// instance property, in which case LockUISelectionUpdate and UnlockUISelectionUpdate do
        /// nothing.
        /// </summary>
        private static readonly PropertyInfo _IsSelectionChangeActive;

        #region Private readonly Fields
        /// <summary>
        /// Template found for each item type, with null stored when none was found so the resource
        /// lookup is not repeated. OnItemsChanged keeps it because it is keyed by type, and only
        /// OnUnloaded empties it.
        /// </summary>
        private readonly Dictionary<Type, HierarchicalDataTemplate> _HdtDictionary = new Dictionary<Type, HierarchicalDataTemplate>();
        /// <summary>
        /// Child collection of each data item, or null when its template gives none. Emptied
        /// whenever the top-level Items change.
        /// </summary>
        private readonly Dictionary<object, IEnumerable> _CollectionsDictionary = new Dictionary<object, IEnumerable>();
        /// <summary>
        /// Path from a top-level item down to the keyed item, item included. It is reused only
        /// after IsAncestorPathValid confirms it.
        /// </summary>
        private readonly Dictionary<object, List<object>> _AncestorsDictionary = new Dictionary<object, List<object>>();
        #endregion

        #region Private Fields

        /// <summary>
        /// Snapshot of SelectedItems after the last sync. Ctrl, Shift and Reset handling diff
        /// against it to find containers that must be deselected.
        /// </summary>
        private List<object> _PrevSelectedItems = new List<object>();
        /// <summary>
        /// True while UpdateSelection or the CollectionChanged handler edits SelectedItems, so
        /// those edits do not re-enter the handler.
        /// </summary>
        private bool _IsSelectedItemsUpdateLocked;
        /// <summary>
        /// SelectedItem after the last UpdateSelection; it is the anchor of the next Shift range.
        /// </summary>
        private object _PrevSelectedItem;
        /// <summary>
        /// Set by a left-button press or an Up/Down key, and cleared by the next
        /// OnSelectedItemChanged that routes the change through UpdateSelection.
        /// </summary>
        private bool _IsLeftButtonDown;
        /// <summary>
        /// True from a toggle-button press until the dispatcher reaches ContextIdle;
        /// OnSelectedItemChanged and UpdateSelection return at once while it is set.
        /// </summary>
        private bool _IsIgnoreSelectionChange;
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(UITreeView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(UITreeViewSelectionMode), typeof(UITreeView),
            new PropertyMetadata(UITreeViewSelectionMode.Single, OnSelectionModeChanged));

        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(EUISelectionType), typeof(UITreeView),
            new PropertyMetadata(EUISelectionType.Default));
        public static readonly DependencyProperty SelectAllCommandProperty = DependencyProperty.Register("SelectAllCommand", typeof(ICommand), typeof(UITreeView));

        [Description("Gets or sets the visual appearance for special use cases.")]
        [Category("UI")]
        public EUISelectionType Mode
        {
            get => (EUISelectionType) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Each Loaded replaces it with a new RelayCommand and Unloaded sets it to null, so a value
        /// assigned from outside is overwritten when the control loads.
        /// </summary>
        public ICommand SelectAllCommand
        {
            get => (ICommand)GetValue(SelectAllCommandProperty);
            set => SetValue(SelectAllCommandProperty, value);
        }
        #endregion

        /// <summary>
        /// Gets selected items list.
        /// </summary>
        [Category("UI")]
        [Description("Gets selected items list.")]
        public IList SelectedItems
        {
            // Reading the property creates and stores an ObservableCollection on first use. The
            // Loaded handler relies on this because it casts the value to
            // INotifyCollectionChanged.
            get
            {
                var selectedItems = (IList)GetValue(SelectedItemsProperty);
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<object>();
                    SetValue(SelectedItemsProperty, selectedItems);
                }
                return selectedItems;
            }
            private set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TreeView selection mode
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the TreeView selection mode")]
        public UITreeViewSelectionMode SelectionMode
        {
            get { return (UITreeViewSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        #region ctor
        static UITreeView()
        {
            _IsSelectionChangeActive = typeof(TreeView).GetProperty("IsSelectionChangeActive", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public UITreeView()
        {
            Unloaded += OnUnloaded;

            // Subscribing here, not in the constructor, pairs with the unsubscribe in OnUnloaded,
            // so each load and unload cycle attaches the handler exactly once.
            Loaded += (s, e) =>
            {
                ((INotifyCollectionChanged)SelectedItems).CollectionChanged += SelectedItemsCollectionChanged;
                SelectAllCommand = new RelayCommand(OnSelectAllExecute, OnSelectAllCanExecute);
            };
        }

        /// <summary>
        /// Also empties the caches because they hold data items, so stale objects are not kept once
        /// the control leaves the tree.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            SelectAllCommand = null;
            ((INotifyCollectionChanged)SelectedItems).CollectionChanged -= SelectedItemsCollectionChanged;
            _PrevSelectedItems.Clear();
            _HdtDictionary.Clear();
            _CollectionsDictionary.Clear();
            _AncestorsDictionary.Clear();
        }

        /// <summary>
        /// Runs synchronously on the control's dispatcher thread. Unloaded is detached first, so
        /// the cleanup in OnUnloaded runs here and not again later. Repeating it after an earlier
        /// unload does no harm: removing a detached handler has no effect and the clears are
        /// idempotent.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }
        #endregion

        /// <summary>
        /// Arrow navigation is handled as if it were a click, so the selection change it causes
        /// goes through UpdateSelection and honours Ctrl and Shift.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
                _IsLeftButtonDown = true;
        }

        /// <summary>
        /// Child collections and ancestor paths may no longer match the new top-level items.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            _AncestorsDictionary.Clear();
            _CollectionsDictionary.Clear();
        }

        /// <summary>
        /// A change after a press or arrow key is user-driven and handled by UpdateSelection. Any
        /// other change is programmatic: every item in SelectedItems is shown as selected again,
        /// and the new SelectedItem is deselected visually unless it is already in SelectedItems.
        /// </summary>
        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            if (_IsIgnoreSelectionChange) return;
            if (_IsLeftButtonDown)
            {
                _IsLeftButtonDown = false;
                UpdateSelection();
            }
            else
            {
                UpdateUISelection(SelectedItems, true);
                if (!SelectedItems.Contains(SelectedItem))
                    UpdateUISelection(new[] { SelectedItem }, false);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _IsLeftButtonDown = true;
            // Nothing special happens when no item is selected yet; the press then reaches the
            // base TreeView normally.
            if (e.MouseDevice.DirectlyOver is UIElement directlyOver && SelectedItem != null)
            {
                var header = ExtendedVisualTreeHelper.FindVisualParent(directlyOver, "PART_Header");
                if (header != null)
                {
                    var uiItem = FindItemContainer(SelectedItem) as TreeViewItem;
                    var containerItem = ExtendedVisualTreeHelper.FindAncestor<TreeViewItem>(header);
                    // Clicking the header of the item that already is SelectedItem does not change
                    // SelectedItem, so no SelectedItemChanged would follow. Calling
                    // UpdateSelection here lets Ctrl remove that item or a plain click collapse
                    // the selection onto it. Presses on an enabled button inside that header are
                    // left to the button.
                    if (object.Equals(uiItem, containerItem) && !IsEnabledButtonInHeader(uiItem, directlyOver))
                    {
                        UpdateSelection();
                        e.Handled = true;
                    }
                }
                else
                {
                    var toggleButton = ExtendedVisualTreeHelper.FindVisualParent(e.MouseDevice.DirectlyOver as UIElement, "PART_ToggleButton") as ToggleButton;
                    if (toggleButton != null)
                    {
                        var oldUiItem = FindItemContainer(SelectedItem) as TreeViewItem;

                        // Expanding or collapsing is done by hand and the event is marked handled.
                        // The previously selected container is selected again at once and once
                        // more at ContextIdle, after layout has settled, before changes stop being
                        // ignored.
                        _IsIgnoreSelectionChange = true;
                        toggleButton.IsChecked = !toggleButton.IsChecked;
                        if (oldUiItem != null)
                            oldUiItem.IsSelected = true;
                        Dispatcher?.InvokeAsync(() =>
                        {
                            if (oldUiItem != null)
                                oldUiItem.IsSelected = true;
                            _IsIgnoreSelectionChange = false;
                        }, DispatcherPriority.ContextIdle);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the data children of an item, or null before loading or when its template gives
        /// none. The tree itself maps to Items. Every level uses the tree's ItemTemplate when one
        /// is set, otherwise the resource keyed by the item's type. Only a Binding ItemsSource with
        /// a path is followed, evaluated against the item itself. Example: ItemsSource="{Binding
        /// Children}" yields item.Children. Results are cached, null included.
        /// </summary>
        private IEnumerable FindItemChildrenCollection(object item)
        {
            if (!IsLoaded)
                return null;

            if (item.Equals(this))
                return Items;

            if (_CollectionsDictionary.ContainsKey(item))
                return _CollectionsDictionary[item];

            var itemType = item.GetType();
            HierarchicalDataTemplate hdt;

            if (_HdtDictionary.ContainsKey(itemType))
                hdt = _HdtDictionary[itemType];
            else
            {
                if (ItemTemplate != null)
                    hdt = ItemTemplate as HierarchicalDataTemplate;
                else
                {
                    try
                    {
                        hdt = FindResource(new DataTemplateKey(itemType)) as HierarchicalDataTemplate;
                    }
                    catch (ResourceReferenceKeyNotFoundException)
                    {
                        hdt = null;
                    }
                    catch (ArgumentNullException)
                    {
                        hdt = null;
                    }
                }
                _HdtDictionary[itemType] = hdt;
            }

            IEnumerable collection = null;

            if (hdt?.ItemsSource is Binding ib && ib.Path != null)
                collection =  GetItemPropertyPathValue(item, ib.Path.Path, ib.Path.PathParameters?.ToArray()) as IEnumerable;
 
            _CollectionsDictionary[item] = collection;

            return _CollectionsDictionary[item];
        }

        /// <summary>
        /// Walks a dotted path over public instance getters, one segment per recursion. Example:
        /// "Group.Children" reads item.Group and then Group.Children. A missing property or null
        /// value ends the walk with null. The parameters reach only the last getter.
        /// </summary>
        private object GetItemPropertyPathValue(object item, string path, object[] parameters)
        {
            object itemValue = null;
            if (!string.IsNullOrWhiteSpace(path))
            {
                var dotPos = path.IndexOf('.', StringComparison.InvariantCulture);
                var propName = dotPos < 0 ? path : path.Substring(0, dotPos);
                var itemProp = item.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
                if (itemProp != null)
                {
                    var getMethod = itemProp.GetGetMethod();
                    if (getMethod != null)
                        itemValue = getMethod.Invoke(item, dotPos < 0 ? parameters : null);
                }
                if (itemValue != null && dotPos >= 0)
                    itemValue = GetItemPropertyPathValue(itemValue, path.Substring(dotPos + 1), parameters);
            }
            return itemValue;
        }

        /// <summary>
        /// Depth-first search returning the path from a top-level item down to the item, or null
        /// when it is absent. The first match wins. Example: roots A and B, where B has child x and
        /// x has child y; searching for y returns [B, x, y]. The outer call, with items null, uses
        /// the cache and caches misses; nested calls search the children passed in.
        /// </summary>
        private List<object> FindItemAncestors(object item, IEnumerable items = null)
        {
            IList temp = null;
            List<object> ancestors = null;
            var toCache = items == null;
            if (toCache)
            {
                if (_AncestorsDictionary.ContainsKey(item) && IsAncestorPathValid(_AncestorsDictionary[item]))
                    return _AncestorsDictionary[item];
                temp = Items;
            }
            else
                temp = items as IList ?? items.Cast<object>().ToList();

            if (temp.Contains(item))
            {
                ancestors = new List<object> { item };
                // The list stored here is the same instance that callers later prefix with Insert,
                // so the entry ends up holding the full path.
                _AncestorsDictionary[item] = ancestors;
            }
            else
            {
                foreach (var genItem in temp)
                {
                    var children = FindItemChildrenCollection(genItem);
                    if (children != null)
                    {
                        ancestors = FindItemAncestors(item, children);
                        if (ancestors != null)
                        {
                            ancestors.Insert(0, genItem);
                            break;
                        }
                    }
                }
                if (toCache)
                    _AncestorsDictionary[item] = ancestors;
            }
            return ancestors;
        }

        /// <summary>
        /// A cached path stays valid only while its first element is still a top-level item and
        /// each next element is still in the children of the one before it. Those children come
        /// from _CollectionsDictionary, so the check uses the cached collection instances.
        /// </summary>
        private bool IsAncestorPathValid(List<object> path)
        {
            if (path == null || path.Count == 0 || !Items.Contains(path[0]))
                return false;
            for (var i = 1; i < path.Count; i++)
            {
                var children = FindItemChildrenCollection(path[i - 1]);
                if (children == null || !children.Cast<object>().Contains(path[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// ContainerFromItem only knows direct children. When the item is not found at this level,
        /// each realized child container is searched recursively. Items under collapsed or
        /// unrealized parents are not found, which yields null.
        /// </summary>
        private ItemsControl FindItemContainer(object item, ItemsControl parent = null)
        {
            if (parent == null) parent = this;
            var result = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
            if (result == null)
                foreach (var parentItem in parent.Items)
                {
                    var container = parent.ItemContainerGenerator.ContainerFromItem(parentItem) as ItemsControl;
                    if (container != null)
                        result = FindItemContainer(item, container);
                    if (result != null)
                        break;
                }
            return result;
        }

        /// <summary>
        /// Walks visual parents up from the pressed element, not counting the element itself. It
        /// stops with false on reaching the item container and returns IsEnabled of the first
        /// ButtonBase met before that.
        /// </summary>
        private static bool IsEnabledButtonInHeader(TreeViewItem container, DependencyObject directlyOver)
        {
            var parentElement = VisualTreeHelper.GetParent(directlyOver);
            if (parentElement == container)
                return false;
            if (parentElement is ButtonBase elButtonBase)
                return elButtonBase.IsEnabled;
            return IsEnabledButtonInHeader(container, parentElement);
        }

        private bool OnSelectAllCanExecute() => Items.Count > 0;

        /// <summary>
        /// Only acts in Extended mode. The current visual selection is cleared first because Clear
        /// raises Reset, which the handler diffs against the snapshot.
        /// </summary>
        private void OnSelectAllExecute()
        {
            if (SelectionMode == UITreeViewSelectionMode.Extended)
            {
                UpdateUISelection(SelectedItems, false);
                SelectedItems.Clear();
                SelectAllItems(Items);
            }
        }

        /// <summary>
        /// Adds every item of the collection, expanding parents so their children get containers.
        /// Adding an item also raises CollectionChanged, and with no lock held the handler selects
        /// it visually.
        /// </summary>
        private void SelectAllItems(ItemCollection items)
        {
            var isRetryNeeded = false;
            foreach (var item in items)
            {
                if (item != null && !SelectedItems.Contains(item))
                {
                    var ancestors = FindItemAncestors(item);
                    // The last element of an ancestor path is the item itself, so this looks up
                    // the item's own container.
                    if (FindItemContainer(ancestors?.Last() ?? item) is TreeViewItem container)
                    {

                        if (!SelectedItems.Contains(item))
                            SelectedItems.Add(item);
                        if (container.Items.Count == 0)
                        {
                            var lockValue = LockUISelectionUpdate();
                            container.IsSelected = true;
                            UnlockUISelectionUpdate(lockValue);
                        }
                        else
                        {
                            container.IsExpanded = true;
                            var lockValue = LockUISelectionUpdate();
                            container.IsSelected = true;
                            UnlockUISelectionUpdate(lockValue);
                            // Children containers exist only after the expansion is laid out, so
                            // the child collection is processed later at ContextIdle.
                            Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, SelectAllItems, container.Items);
                        }
                    }
                    else
                        isRetryNeeded = true;
                }
            }
            // Items without a container are retried as a whole later. Items already added are
            // skipped by the Contains check.
            if (isRetryNeeded)
                Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, SelectAllItems, items);
        }

        /// <summary>
        /// Switching to Single trims SelectedItems to SelectedItem, or replaces it with
        /// SelectedItem when absent, which then may be null. Each removal raises CollectionChanged,
        /// which deselects the removed containers. Switching to Extended changes nothing.
        /// </summary>
        private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UITreeView uiTreeView && !e.NewValue.Equals(e.OldValue))
            {
                if ((UITreeViewSelectionMode)e.NewValue == UITreeViewSelectionMode.Single)
                {
                    if (uiTreeView.SelectedItems.Contains(uiTreeView.SelectedItem))
                        uiTreeView.SelectedItems.Cast<object>().Where(item => item != uiTreeView.SelectedItem).ToList().ForEach(item => uiTreeView.SelectedItems.Remove(item));
                    else
                    {
                        uiTreeView.SelectedItems.Clear();
                        uiTreeView.SelectedItems.Add(uiTreeView.SelectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites SelectedItems after a user-driven change of SelectedItem. While it runs, the
        /// lock keeps the CollectionChanged handler out. Each branch syncs the containers itself,
        /// then records the new anchor and snapshot.
        /// </summary>
        private void UpdateSelection()
        {
            if (_IsIgnoreSelectionChange) return;
            _IsSelectedItemsUpdateLocked = true;
            // Ctrl toggles the clicked item. When it is removed, the diff against the previous
            // snapshot deselects its container, which the base TreeView still shows as selected.
            if (SelectionMode == UITreeViewSelectionMode.Extended &&
                (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (SelectedItems.Contains(SelectedItem))
                    SelectedItems.Remove(SelectedItem);
                else
                    SelectedItems.Add(SelectedItem);
                UpdateUISelection(SelectedItems, true);
                UpdateUISelection(_PrevSelectedItems.Except(SelectedItems.Cast<object>()), false);
            }
            else if (SelectionMode == UITreeViewSelectionMode.Extended &&
                ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) &&
                GetShiftSelectionSequences(out var start, out var stop, out var between))
            {
                // Shift extends the existing selection. The items on the stop path, apart from the
                // anchor, are toggled. Then the start path, the siblings between and the siblings
                // ahead of the stop path are added with their whole subtrees.
                foreach (var item in stop.Except(new[] { _PrevSelectedItem }))
                {
                    if (SelectedItems.Contains(item))
                        SelectedItems.Remove(item);
                    else
                        SelectedItems.Add(item);
                }

                if (start != null)
                {
                    var first = start[0];
                    ShiftSelectStartSequence(first, start.Except(new[] { start[0] }).ToList());

                    // A start of length one means the anchor is itself a child of the shared
                    // parent, so the anchor and all its descendants join the range.
                    if (start.Count == 1 && !stop[0].Equals(first))
                    {
                        var firstChildren = FindItemChildrenCollection(first);
                        if (firstChildren != null)
                        {
                            var firstChildrenList = firstChildren.Cast<object>().ToList();
                            ShiftSelectBetween(firstChildrenList.GetRange(0, firstChildrenList.Count));
                        }
                        ShiftSelectBetween(start);
                    }
                }

                ShiftSelectBetween(between);

                // stop[0] is the stop-side child of the shared parent. It becomes the parent of
                // the next level, and the rest of the stop path is walked below it.
                var commonParent = stop[0];
                stop.RemoveRange(0, 1);
                ShiftSelectStopSequence(commonParent, stop);
                UpdateUISelection(SelectedItems, true);
                UpdateUISelection(_PrevSelectedItems.Except(SelectedItems.Cast<object>()), false);
            }
            else
            {
                // Without modifiers, or when no range can be built, a click on an item already in
                // SelectedItems keeps just that item; otherwise SelectedItems is replaced by it.
                if (SelectedItems.Contains(SelectedItem))
                {
                    var temp = SelectedItems.Cast<object>().Where(item => item != SelectedItem).ToList();
                    UpdateUISelection(temp, false);
                    temp.ForEach(item => SelectedItems.Remove(item));
                }
                else
                {
                    UpdateUISelection(SelectedItems, false);
                    SelectedItems.Clear();
                    SelectedItems.Add(SelectedItem);
                }
            }
            _PrevSelectedItem = SelectedItem;
            _PrevSelectedItems = SelectedItems.Cast<object>().ToList();
            _IsSelectedItemsUpdateLocked = false;
        }

        /// <summary>
        /// Mirrors outside edits of SelectedItems onto the containers. Move is not handled.
        /// </summary>
        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (!_IsSelectedItemsUpdateLocked)
            {
                _IsSelectedItemsUpdateLocked = true;
                switch (notifyCollectionChangedEventArgs.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        UpdateUISelection(notifyCollectionChangedEventArgs.NewItems, true);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        UpdateUISelection(notifyCollectionChangedEventArgs.OldItems, false);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        UpdateUISelection(notifyCollectionChangedEventArgs.OldItems, false);
                        UpdateUISelection(notifyCollectionChangedEventArgs.NewItems, true);
                        break;
                    // A Reset event carries no item lists, so the containers to change are found
                    // by diffing against the snapshot in both directions.
                    case NotifyCollectionChangedAction.Reset:
                        UpdateUISelection(_PrevSelectedItems.Except((IEnumerable<object>)SelectedItems), false);
                        UpdateUISelection(((IEnumerable<object>)SelectedItems).Except(_PrevSelectedItems), true);
                        break;
                }
                _PrevSelectedItems = SelectedItems.Cast<object>().ToList();
                _IsSelectedItemsUpdateLocked = false;
            }
        }

        /// <summary>
        /// Splits the Shift range at the deepest parent shared by the anchor and the clicked item.
        /// Example: roots A, B, C, D with anchor B/x and click D/y. No parent is shared below the
        /// tree, and indices 1 and 3 give start [B, x], stop [D, y] and between [C]. The path whose
        /// child has the lower index is start. Returns false when there is no anchor or the same
        /// item is clicked.
        /// </summary>
        private bool GetShiftSelectionSequences(out List<object> start, out List<object> stop, out List<object> between)
        {
            start = stop = between = null;

            if (SelectedItem != null && _PrevSelectedItem != null && SelectedItem != _PrevSelectedItem)
            {
                var itemsAncestors = new[]
                {
                    FindItemAncestors(_PrevSelectedItem),
                    FindItemAncestors(SelectedItem)
                };
                object commonParent = this;

                int i = 0, iPrevLength = itemsAncestors[0].Count, iItemLength = itemsAncestors[1].Count;
                for (; i < iPrevLength && i < iItemLength; i++)
                {
                    if (itemsAncestors[0][i] == itemsAncestors[1][i])
                        commonParent = itemsAncestors[0][i];
                    else
                    {
                        var tempPrevSeq = itemsAncestors[0].GetRange(i, itemsAncestors[0].Count - i);
                        var tempItemSeq = itemsAncestors[1].GetRange(i, itemsAncestors[1].Count - i);
                        var commonItems = FindItemChildrenCollection(commonParent);
                        var commonItemsList = commonItems as IList ?? commonItems.Cast<object>().ToList();
                        var commonIndices = new[]
                        {
                            commonItemsList.IndexOf(tempPrevSeq[0]),
                            commonItemsList.IndexOf(tempItemSeq[0])
                        };

                        if (commonIndices[0] > commonIndices[1])
                        {
                            start = tempItemSeq;
                            stop = tempPrevSeq;
                            if (commonIndices[0] - commonIndices[1] > 1)
                                between = commonItemsList.Cast<object>().ToList().GetRange(commonIndices[1] + 1, commonIndices[0] - commonIndices[1] - 1);
                        }
                        else
                        {
                            start = tempPrevSeq;
                            stop = tempItemSeq;
                            if (commonIndices[1] - commonIndices[0] > 1)
                                between = commonItemsList.Cast<object>().ToList().GetRange(commonIndices[0] + 1, commonIndices[1] - commonIndices[0] - 1);
                        }
                        break;
                    }
                }
                // One item is an ancestor of the other. Example: anchor A and click A/b/c give
                // stop [A, b, c] and no start. The range then runs down the longer path from the
                // shared item.
                if (stop == null && iPrevLength != iItemLength && itemsAncestors[0][i - 1] == commonParent && itemsAncestors[1][i - 1] == commonParent)
                {
                    if (iPrevLength > iItemLength)
                        stop = itemsAncestors[0].GetRange(i - 1, itemsAncestors[0].Count - i + 1);
                    else
                        stop = itemsAncestors[1].GetRange(i - 1, itemsAncestors[1].Count - i + 1);
                }
            }

            return stop != null;
        }

        /// <summary>
        /// At each level of the start path, the siblings after the path element are added with
        /// their subtrees. The element itself is added only at the last level, where it is the
        /// anchor end.
        /// </summary>
        private void ShiftSelectStartSequence(object commonParent, List<object> start)
        {
            if (start.Count > 0)
            {
                var parentItems = FindItemChildrenCollection(commonParent).Cast<object>().ToList();
                var index = parentItems.IndexOf(start[0]);
                if (index > -1)
                {
                    var from = start.Count > 1 ? index + 1 : index;
                    ShiftSelectBetween(parentItems.GetRange(from, parentItems.Count - from));
                }
                ShiftSelectStartSequence(start[0], start.Except(new[] { start[0] }).ToList());
            }
        }

        /// <summary>
        /// At each level of the stop path, the siblings before the path element are added with
        /// their subtrees. The path elements themselves were already toggled by UpdateSelection.
        /// </summary>
        private void ShiftSelectStopSequence(object commonParent, List<object> stop)
        {
            if (stop.Count > 0)
            {
                var parentItems = FindItemChildrenCollection(commonParent).Cast<object>().ToList();
                var index = parentItems.IndexOf(stop[0]);
                ShiftSelectBetween(parentItems.GetRange(0, index));
                ShiftSelectStopSequence(stop[0], stop.Except(new[] { stop[0] }).ToList());
            }
        }

        /// <summary>
        /// Recurses through the data children rather than containers, so collapsed and unrealized
        /// descendants are included. The recursion ends where FindItemChildrenCollection returns
        /// null.
        /// </summary>
        private void ShiftSelectBetween(IEnumerable list)
        {
            if (list != null)
            {
                foreach (var item in list)
                {
                    if (!SelectedItems.Contains(item))
                        SelectedItems.Add(item);
                    ShiftSelectBetween(FindItemChildrenCollection(item));
                }
            }
        }

        /// <summary>
        /// Items not found anywhere in the data are skipped. The argument array is the flag
        /// followed by the root-to-item path, for example [true, B, x, y].
        /// </summary>
        private void UpdateUISelection(IEnumerable items, bool isSelect)
        {
            foreach (var item in items)
            {
                if (item != null)
                {
                    var ancestors = FindItemAncestors(item);
                    if (ancestors != null && ancestors.Count > 0)
                        ExpandAndSelect(new object[] { isSelect }.Concat(ancestors).ToArray());
                }
            }
        }

        /// <summary>
        /// Consumes one path element per call. Ancestors are expanded even when deselecting, and
        /// each next level waits for ContextIdle so its containers are generated. The last
        /// element's IsSelected is set under the lock.
        /// </summary>
        private void ExpandAndSelect(object[] args)
        {
            var item = FindItemContainer(args[1]) as TreeViewItem;
            if (item != null)
            {
                if (args.Length == 2)
                {
                    var lockValue = LockUISelectionUpdate();
                    var isSelect = (bool)args[0];
                    item.IsSelected = isSelect;
                    UnlockUISelectionUpdate(lockValue);
                    return;
                }

                item.IsExpanded = true;
                item.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, ExpandAndSelect, args.Except(new[] { args[1] }).ToArray());
            }
            else
            {
                // A container that is still missing after a layout pass is not going to appear.
                UpdateLayout();
                if (FindItemContainer(args[1]) != null)
                    Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, ExpandAndSelect, args);
            }
        }

        /// <summary>
        /// Returns the earlier flag value so nested lock and unlock pairs restore the outer state
        /// instead of forcing false.
        /// </summary>
        private object LockUISelectionUpdate()
        {
            if (_IsSelectionChangeActive == null)
                return null;
            var previousLockValue = _IsSelectionChangeActive.GetValue(this, null);
            _IsSelectionChangeActive.SetValue(this, true, null);
            return previousLockValue;
        }

        /// <summary>
        /// Writes back exactly the value LockUISelectionUpdate returned, including null when the
        /// property is missing.
        /// </summary>
        private void UnlockUISelectionUpdate(object lockObject)
        {
            _IsSelectionChangeActive?.SetValue(this, lockObject, null);
        }
    }
}
