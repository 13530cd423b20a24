/*
 * A toggle button that keeps its selectable items in a ComboBox template part and copies the
 * selected item's icon, command and command parameter onto itself. Items come either from
 * ItemsSource, whose replacements and collection changes a weak handler forwards into the combo
 * box, or from Items, which is a plain cached list until the template exists. SelectedIndex and
 * SelectedItem values set before the first template are coerced to their defaults and parked in
 * deferred fields. InitializeDeferredValues applies them once the control is both loaded and
 * templated. SetSelectedItem is the shared step run after loading, template application, source
 * changes, combo selection changes and command changes on the selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// OnApplyTemplate looks up this part by name and throws through UIExceptions when it is
    /// absent; because Items is the content property, XAML children land in Items, which is the
    /// cached list until the combo box exists.
    /// </summary>
    [TemplatePart(Name = _COMBO_BOX_TEMPLATE_NAME, Type = typeof(ComboBox))]
    [DefaultProperty("Items")]
    [ContentProperty("Items")]
    public class UIDropDownToggleButton : UIToggleButton, IUICheckSelectedDropDownItem, IUIToolBarDropDownToggleButtonItem
    {
        #region fields

        private const String _COMBO_BOX_TEMPLATE_NAME = "PART_ItemContainer";

        /// <summary>
        /// When true, OnApplyTemplate flushes cached items and applies deferred selection again on
        /// every template, not only the first one.
        /// </summary>
        internal Boolean _ToolBarOverride;
        /// <summary>
        /// Set by the first OnApplyTemplate and never reset; until then both coerce callbacks park
        /// incoming selection values and return defaults.
        /// </summary>
        private Boolean _IsTemplateApplied;
        /// <summary>
        /// While true, ItemContainer_SelectionChanged returns at once; SetSelectedItem holds it
        /// true around its own writes of SelectedItem and SelectedIndex.
        /// </summary>
        private Boolean _UpdateInternally;
        /// <summary>
        /// Records that the button had focus when the drop-down opened, so
        /// OnItemsContainerDropDownClosed can give focus back.
        /// </summary>
        private Boolean _WasFocusedBeforeDropDownOpened;
        /// <summary>
        /// Set when closing the drop-down refocuses the button; the next key up then skips the
        /// Space branch once and goes straight to base handling.
        /// </summary>
        private Boolean _IgnoreKeyUp;
        /// <summary>
        /// Parked by OnCoerceSelectedItem before the first template and consumed by
        /// InitializeDeferredValues, which prefers it over a parked index.
        /// </summary>
        private IUIDropDownItem _DeferredSelectedItem;
        /// <summary>
        /// Parked by OnCoerceSelectedIndex before the first template; only non-negative values are
        /// stored.
        /// </summary>
        private Int32? _DeferredSelectedIndex;
        private ComboBox _ItemsContainer;
        /// <summary>
        /// Holds items added through Items before the combo box exists; OnApplyTemplate moves them
        /// into the combo box and sets this back to null.
        /// </summary>
        private List<IUIDropDownItem> _CachedItems;
        /// <summary>
        /// Watches the ItemsSource collection for replacement and change notifications; it is null
        /// between Unloaded and the next Loaded.
        /// </summary>
        private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIDropDownItem>> _ItemsSourceEventsHandler;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Gets or sets the value of the ItemsSourceProperty. 
        /// </summary>
        public IEnumerable<IUIDropDownItem> ItemsSource
        {
            get { return (IEnumerable<IUIDropDownItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        ///<summary>The backing store for the ItemsSource property.</summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<IUIDropDownItem>), typeof(UIDropDownToggleButton), 
            new FrameworkPropertyMetadata(new PropertyChangedCallback((d, e) =>
                            {
                                // Only retargets the handler; when it is null because the control
                                // is unloaded, OnLoaded later points a new handler at the current
                                // ItemsSource.
                                var handler = ((UIDropDownToggleButton)d)._ItemsSourceEventsHandler;
                                if (handler != null)
                                    handler.Target = e.NewValue as IEnumerable<IUIDropDownItem>;
                            })));


        /// <summary>
        /// Gets or sets the value of the SelectedIndexProperty. 
        /// </summary>
        public Int32 SelectedIndex
        {
            get { return (Int32)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        ///<summary>The backing store for the SelectedIndex property.</summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(Int32), typeof(UIDropDownToggleButton),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, null, new CoerceValueCallback(OnCoerceSelectedIndex)));


        /// <summary>
        /// Gets or sets the value of the ItemSelectedProperty. 
        /// </summary>
        public IUIDropDownItem SelectedItem
        {
            get { return (IUIDropDownItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        ///<summary>The backing store for the SelectedItem property.</summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(IUIDropDownItem), typeof(UIDropDownToggleButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged, new CoerceValueCallback(OnCoerceSelectedItem)));


        /// <summary>
        /// Moves the CommandChanged subscription from the old item to the new one, so a command
        /// change on the selected item re-runs SetSelectedItem; only concrete UIDropDownItem
        /// instances are subscribed.
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is UIDropDownToggleButton dropDown))
                return;

            if (e.OldValue is UIDropDownItem oldItem)
                oldItem.CommandChanged -= dropDown.CommandChanged;

            if (e.NewValue is UIDropDownItem newItem)
                newItem.CommandChanged += dropDown.CommandChanged;

            // Raised after the subscription swap, so SelectionChanged listeners already see the
            // new item wired up.
            dropDown.SelectionChanged?.Invoke(dropDown, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the value of the ShowContentInHeaderProperty. 
        /// </summary>
        public Boolean ShowContentInHeader
        {
            get { return (Boolean)GetValue(ShowContentInHeaderProperty); }
            set { SetValue(ShowContentInHeaderProperty, value); }
        }
        ///<summary>The Backing store for the ShowContentInHeader property.</summary>
        public static readonly DependencyProperty ShowContentInHeaderProperty =
            DependencyProperty.Register("ShowContentInHeader", typeof(Boolean), typeof(UIDropDownToggleButton), new PropertyMetadata(false));


        #endregion

        #region RoutedEvents

        /// <summary>
        /// Raised from the Mode property-changed callback registered in the static constructor,
        /// bubbling up from this button.
        /// </summary>
        public event RoutedEventHandler ModeChanged
        {
            add { AddHandler(ModeChangedEvent, value); }
            remove { RemoveHandler(ModeChangedEvent, value); }
        }

        /// <summary>
        /// Registers the ModeChangedEvent.
        /// </summary>
        public static readonly RoutedEvent ModeChangedEvent =
            EventManager.RegisterRoutedEvent("ModeChanged", RoutingStrategy.Bubble, typeof(RoutedEventArgs), typeof(UIDropDownToggleButton));

        #endregion

        #region CLR events

        /// <summary>
        /// Occures whenever the selected item changes.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion

        #region ctor

        /// <summary>
        /// Static ctor.
        /// </summary>
        static UIDropDownToggleButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIDropDownToggleButton), new FrameworkPropertyMetadata(typeof(UIDropDownToggleButton)));
            // Command gets its coercion from DropDownHelper.CoerceCommand, which is shared with
            // the helper's command wrapper type used below.
            ButtonBase.CommandProperty.OverrideMetadata(typeof(UIDropDownToggleButton), new FrameworkPropertyMetadata(null, null, Helpers.DropDownHelper.CoerceCommand));

            // Mode changes raise ModeChanged; the coercion throws InvalidOperationException for
            // every mode except DefaultSmall, DefaultLarge and PrimaryLarge, so an unsupported
            // value fails at the setter.
            ModeProperty.OverrideMetadata(typeof(UIDropDownToggleButton), new FrameworkPropertyMetadata(new PropertyChangedCallback((d, e) =>
                                                                                                                                  {
                                                                                                                                      (d as UIDropDownToggleButton)?.RaiseEvent(new RoutedEventArgs(ModeChangedEvent));
                                                                                                                                  }),
                                                                                                         new CoerceValueCallback((d, v) =>
                                                                                                                                 {
                                                                                                                                     var val = (EButtonMode)v;
                                                                                                                                     if (val != EButtonMode.DefaultSmall && val != EButtonMode.DefaultLarge && val != EButtonMode.PrimaryLarge)
                                                                                                                                         throw new InvalidOperationException($"The value {val} is not supported by this control.");
                                                                                                                                     return v;
                                                                                                                                 })));
        }

        /// <summary>
        /// Public default ctor.
        /// </summary>
        public UIDropDownToggleButton()
        {
            // The listener service must exist before the next line, which builds the ItemsSource
            // handler from it.
            ListenerService = new UIWeakEventListenerService();
            _ItemsSourceEventsHandler = ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIDropDownItem>, IUIDropDownItem>(OnItemsSourceChanged, OnItemsSourceCollectionChanged);
            var dropDownButtonCommandWrapper = new Helpers.DropDownHelper.DropDownButtonCommandWrapper();
            // SetSelectedItem casts Command back to this wrapper type and swaps only its inner
            // command, so Command must stay a wrapper for the selection mirroring to work.
            Command = dropDownButtonCommandWrapper;

            // Loaded and Unloaded form a pair: Unloaded disposes the ItemsSource handler and
            // detaches the combo box events, and Loaded restores both.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region event handler

        /// <summary>
        /// Is invoked on Loaded event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // The handler is null only after an unload, so a reload recreates it and targets the
            // current ItemsSource.
            if (_ItemsSourceEventsHandler == null)
            {
                _ItemsSourceEventsHandler = ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIDropDownItem>, IUIDropDownItem>(OnItemsSourceChanged, OnItemsSourceCollectionChanged);
                _ItemsSourceEventsHandler.Target = ItemsSource;
            }

            // Handlers are removed before they are added, so a combo box already wired by
            // OnApplyTemplate does not receive each event twice.
            if (_ItemsContainer != null)
            {
                _ItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                _ItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                _ItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
                _ItemsContainer.SelectionChanged += ItemContainer_SelectionChanged;
                _ItemsContainer.DropDownOpened += OnItemsContainerDropDownOpened;
                _ItemsContainer.DropDownClosed += OnItemsContainerDropDownClosed;
            }

            // ItemsSource is used when set, otherwise Items, which is either the combo box items
            // or the cached list.
            var items = ItemsSource as IEnumerable ?? Items;
            // This is a no-op unless the template has also been applied, so whichever of Loaded
            // and OnApplyTemplate comes last applies the parked selection.
            InitializeDeferredValues(items);

            if (SelectedIndex > -1 || SelectedItem != null)
                SetSelectedItem();

            // The binding source is the list Items returns at this moment, which is the cached
            // list if the template is not applied yet; it is set only when no value is present.
            if (UISettings.GetInternalVariable(this) == null)
                BindingOperations.SetBinding(this, UISettings.InternalVariableProperty, new Binding { Path = new PropertyPath("Count"), Source = Items });
        }

        /// <summary>
        /// Is invoked on Unloaded event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            if (_ItemsSourceEventsHandler != null)
            {
                // Clearing Target before disposing detaches the handler from the source
                // collection, so the source cannot keep raising into this control.
                _ItemsSourceEventsHandler.Target = null;
                _ItemsSourceEventsHandler.Dispose();
                _ItemsSourceEventsHandler = null;
            }

            // Cached items not yet moved into a combo box are dropped here.
            if (_CachedItems != null)
            {
                _CachedItems.Clear();
                _CachedItems = null;
            }

            // Events are detached but the combo box reference is kept, so OnLoaded can reattach
            // them later.
            if (_ItemsContainer != null)
            {
                _ItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                _ItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                _ItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
            }

            if (UISettings.GetInternalVariable(this) != null)
                BindingOperations.ClearBinding(this, UISettings.InternalVariableProperty);
        }

        /// <summary>
        /// Runs the unload cleanup synchronously on the UI thread at Send priority, after removing
        /// the Loaded and Unloaded subscriptions so a later load does not reconnect anything.
        /// </summary>
        public override void Dispose()
        {
            Dispatcher?.Invoke(() =>
                               {
                                   Loaded -= OnLoaded;
                                   Unloaded -= OnUnloaded;

                                   OnUnloaded(this, new RoutedEventArgs());
                               },
                               System.Windows.Threading.DispatcherPriority.Send);

            base.Dispose();
        }

        public override void OnApplyTemplate()
        {
            ComboBox oldItemsContainer = null;

            // call base implementation
            base.OnApplyTemplate();

            // Detaches the old combo box and keeps it in oldItemsContainer, so its items can be
            // moved across below.
            if (_ItemsContainer != null)
            {
                oldItemsContainer = _ItemsContainer;
                oldItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                oldItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                oldItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
                _ItemsContainer = null;
            }

            // The direct cast throws if the named part exists but is not a ComboBox.
            _ItemsContainer = (ComboBox)GetTemplateChild(_COMBO_BOX_TEMPLATE_NAME);
            if (_ItemsContainer == null)
                throw UIExceptions.ThrowUITemplateKeyException(_COMBO_BOX_TEMPLATE_NAME, typeof(ComboBox));

            // migrate the items of the old container to the new one
            if (oldItemsContainer != null && oldItemsContainer.HasItems)
            {
                // remove items from the old combo box and add it to the new one
                var oldItems = oldItemsContainer.Items.Cast<IUIDropDownItem>().ToList();
                // Each item leaves the old combo box before joining the new one, so no item is
                // held by both at once.
                foreach (var oldItem in oldItems)
                {
                    oldItemsContainer.Items.Remove(oldItem);
                    _ItemsContainer.Items.Add(oldItem);
                }

                // Restores the selection on the new combo box; Items[0] is reachable because the
                // old box had items and they were all moved across.
                if (SelectedIndex > -1)
                    _ItemsContainer.SetCurrentValue(Selector.SelectedIndexProperty, SelectedIndex);
                else
                    _ItemsContainer.SetCurrentValue(Selector.SelectedItemProperty, SelectedItem ?? _ItemsContainer.Items[0]);
            }

            // apply the deferred values, if the template was not applied before
            if (!_IsTemplateApplied || _ToolBarOverride)
            {
                // Setting this first makes the coerce callbacks pass values through from here on,
                // so InitializeDeferredValues can write real selection values.
                _IsTemplateApplied = true;
                // Cached items arrive as one Add; after this the cache is null and Items reads
                // from the combo box.
                if (_CachedItems?.Any() == true)
                {
                    _ItemsContainer.Items.AddItems(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _CachedItems));
                    _CachedItems = null;
                }

                var items = ItemsSource as IEnumerable ?? Items;
                InitializeDeferredValues(items);
            }

            // Handlers are attached after the moves and the cache flush, so those item transfers
            // do not run ItemContainer_SelectionChanged.
            _ItemsContainer.SelectionChanged += ItemContainer_SelectionChanged;
            _ItemsContainer.DropDownOpened += OnItemsContainerDropDownOpened;
            _ItemsContainer.DropDownClosed += OnItemsContainerDropDownClosed;

            // On first application, a source that was already filled is replayed as a single Add.
            // Its items therefore reach the combo box that did not exist when they were added.
            if (oldItemsContainer == null && ItemsSource?.Any() == true)
                OnItemsSourceCollectionChanged(ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ItemsSource.ToList()));

            // Re-mirrors the selection now that the combo box holds its items.
            if (SelectedIndex > -1 || SelectedItem != null)
                SetSelectedItem();
        }

        #endregion

        #region events

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Any focus gain marks the button as focused, so closing the drop-down later returns
            // focus to it.
            _WasFocusedBeforeDropDownOpened = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Focus moving into the open drop-down keeps the flag, so the close handler can still
            // restore focus.
            if (!_ItemsContainer.IsDropDownOpen)
                _WasFocusedBeforeDropDownOpened = false;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // With zero or one item the helper is not called and only the base toggle handling
            // applies.
            if (Items.Count > 1)
                DropDownHelper.MouseDown(_ItemsContainer);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (Items.Count > 1)
                DropDownHelper.MouseUp();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Space while the drop-down is open selects the keyboard-focused item, or null if none
            // is focused; writing the combo box selection too runs ItemContainer_SelectionChanged,
            // and Handled keeps base from toggling.
            if (e.Key == Key.Space && _ItemsContainer.IsDropDownOpen)
            {
                SelectedItem = FocusedItem;
                _ItemsContainer.SelectedItem = SelectedItem;
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Consumes the flag set when the drop-down closed and refocused the button; that key
            // up goes to base handling instead of the Space branch.
            if (_IgnoreKeyUp)
            {
                _IgnoreKeyUp = false;
            }
            else if (e.Key == Key.Space && IsFocused)
            {
                // Space released on the focused button opens the drop-down through the helper and
                // returns without base handling, so it does not toggle the button.
                _WasFocusedBeforeDropDownOpened = true;
                DropDownHelper.KeyUp(_ItemsContainer);
                e.Handled = true;
                return;
            }

            base.OnKeyUp(e);
        }

        private void InitializeDeferredValues(IEnumerable items)
        {
            // Copied into a list because both branches need IndexOf or positional access.
            var itemList = items.Cast<Object>().ToList();

            // Needs loaded state, an applied template and at least one item; otherwise the parked
            // values stay for a later call.
            if (!IsLoaded || !_IsTemplateApplied || !itemList.Any())
                return;

            if (_DeferredSelectedItem != null)
            {
                // Once the template is applied the coerce callbacks pass values through; the index
                // becomes -1 when the parked item is not in the list.
                SetValue(SelectedItemProperty, _DeferredSelectedItem);
                SetValue(SelectedIndexProperty, itemList.IndexOf(SelectedItem));
                _DeferredSelectedItem = null;
            }
            else if (_DeferredSelectedIndex != null)
            {
                // The index is set first because the item lookup reads the coerced SelectedIndex.
                // An index beyond the list end selects the last entry, as in SetSelectedItem;
                // SelectedIndex itself keeps the parked value.
                SetValue(SelectedIndexProperty, _DeferredSelectedIndex.Value);
                SetValue(SelectedItemProperty, itemList[Math.Min(SelectedIndex, itemList.Count - 1)]);
                _DeferredSelectedIndex = null;
            }
        }

        /// <summary>
        /// If there is only one item in the items collection, select it.
        /// </summary>
        /// <param name="list">the item collection.</param>
        private void SelectIfSoleItem(IList list)
        {
            // Only an exact count of one triggers selection; an empty list or several items leave
            // SelectedItem unchanged.
            if (list.Count == 1)
                SelectedItem = list[0] as IUIDropDownItem;
        }

        #endregion

        #region private id used to set attached properties

        /// <summary>
        /// Updates the icon, command and command parameter from the selected item.
        /// </summary>
        private void SetSelectedItem()
        {
            var itemContainer = _ItemsContainer;
            // Without a combo box or with an empty one nothing is mirrored and the current icon
            // and command stay as they are.
            if (itemContainer == null || !itemContainer.HasItems)
                return;

            IUIDropDownItem selectedItem;
            if (SelectedIndex > -1)
            {
                var count = itemContainer.Items.Count;
                var index = SelectedIndex;
                // An index past the end is clamped to the last item: SelectedIndex 7 with three
                // items reads Items[2].
                if (SelectedIndex >= count)
                    index = count - 1;

                selectedItem = itemContainer.Items[index] as IUIDropDownItem;
            }
            else
            {
                // With no index set, the combo box's own selection is used.
                selectedItem = itemContainer.SelectedItem as IUIDropDownItem;
            }

            var commandWrapper = (DropDownHelper.DropDownButtonCommandWrapper)Command;
            // The inner command is cleared first, so it stays null unless a selected item supplies
            // a new one.
            commandWrapper.Command = null;

            if (selectedItem != null)
            {
                var checkableItem = selectedItem as UIDropDownItem;
                // UIDropDownItem instances supply an icon object used as is; other items have
                // their Icon passed through UIIconBase.Create.
                Icon = checkableItem != null ? checkableItem.Icon : UIIconBase.Create(selectedItem.Icon);
                CommandParameter = selectedItem.CommandParameter;
                commandWrapper.Command = selectedItem.Command;
            }
            else
            {
                var items = itemContainer.Items.Cast<IUIDropDownItem>();
                var list = items as IList<IUIDropDownItem> ?? items.ToList();

                if (list.Any())
                {
                    // With no selection, the last item flagged IsSelected is adopted; among
                    // several flagged items the later one wins.
                    var toSelect = list.LastOrDefault(item => item.IsSelected);
                    if (toSelect != null)
                    {
                        // The flag stays true across both writes, so a combo SelectionChanged
                        // raised meanwhile does not run the mirroring again.
                        _UpdateInternally = true;
                        SetValue(SelectedItemProperty, toSelect);
                        SetValue(SelectedIndexProperty, Items.IndexOf(toSelect));
                        _UpdateInternally = false;
                    }
                }
                else
                {
                    Icon = UIIcon.Create(Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.DropDown);
                    ((DropDownHelper.DropDownButtonCommandWrapper)Command).Command = null;
                    CommandParameter = null;
                }
            }
        }

        private void ItemContainer_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (_UpdateInternally)
                return;

            var itemContainer = sender as ComboBox;

            if (itemContainer != null)
            {
                var isOpen = itemContainer.IsDropDownOpen;
                // An open drop-down replacing an earlier selection unchecks the button here;
                // CheckItem below checks it again while the drop-down is still open.
                if (IsChecked != false && isOpen && e.RemovedItems.Count > 0)
                {
                    // reset the toggle button state, if the mouse leaves the dropdown window (mouse up)
                    IsChecked = false;
                }

                // Before load only the combo box changes; OnLoaded picks the selection up from
                // SelectedIndex or SelectedItem later.
                if (IsLoaded)
                {
                    SetCurrentValue(SelectedIndexProperty, itemContainer.SelectedIndex);
                    SetCurrentValue(SelectedItemProperty, itemContainer.SelectedItem);
                    SetSelectedItem();
                }

                ((IUICheckSelectedDropDownItem)this).CheckItem(itemContainer.SelectedItem);
            }
        }

        private void OnItemsSourceCollectionChanged(IEnumerable<IUIDropDownItem> sender, Object e)
        {
            // Changes are ignored until the combo box exists, since OnApplyTemplate replays a
            // filled source; any argument other than NotifyCollectionChangedEventArgs returns
            // without change.
            if (_ItemsContainer == null || !(e is NotifyCollectionChangedEventArgs args))
                return;

            var childItems = _ItemsContainer.Items;

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    childItems.AddItems(args);
                    // After an add or a remove, a list left with exactly one item selects it.
                    SelectIfSoleItem(childItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    childItems.RemoveItems(args);
                    SelectIfSoleItem(childItems);
                    break;
                case NotifyCollectionChangedAction.Move:
                    childItems.MoveItems(args);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    childItems.ReplaceItems(args);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    childItems.ResetItems(args);
                    break;
            }

            // Runs after every handled action, so icon and command follow items that moved, were
            // replaced or disappeared.
            SetSelectedItem();
        }

        private void OnItemsSourceChanged(IEnumerable<IUIDropDownItem> oldValue, IEnumerable<IUIDropDownItem> newValue)
        {
            if (_ItemsContainer != null && newValue != null)
            {
                // A replaced source resets the combo box items to a copy of the new sequence; a
                // null source leaves the current items in place.
                _ItemsContainer.Items.ResetItems(newValue.ToList());
                SelectIfSoleItem(_ItemsContainer.Items);
            }
        }

        private void OnItemsContainerDropDownOpened(Object sender, EventArgs e)
        {
            // Refreshes each item's can-execute state as the drop-down opens, so disabled commands
            // show before the user picks.
            DropDownHelper.UpdateItemsCanExecute(Items, _ItemsContainer);
        }

        private void OnItemsContainerDropDownClosed(Object sender, EventArgs e)
        {
            if (_WasFocusedBeforeDropDownOpened)
            {
                // The flag is set before Focus so the key up that follows is not treated as a new
                // Space press on the button.
                _IgnoreKeyUp = true;
                Focus();
            }
        }

        private void CommandChanged(Object sender, EventArgs e)
        {
            // The selected item's command changed, so the wrapper and command parameter are
            // rebuilt from it.
            SetSelectedItem();
        }

        private static Object OnCoerceSelectedIndex(DependencyObject sender, Object newValue)
        {
            var dropDown = sender as UIDropDownToggleButton;
            if (dropDown == null)
                return newValue;

            // Before the first template a non-negative index is parked and -1 is returned:
            // SelectedIndex 2 set in XAML reads -1 until InitializeDeferredValues writes 2; a
            // negative value leaves any parked index as it is.
            if (!dropDown._IsTemplateApplied)
            {
                if ((Int32)newValue > -1)
                    dropDown._DeferredSelectedIndex = (Int32)newValue;
                return SelectedIndexProperty.DefaultMetadata.DefaultValue;
            }

            return newValue;
        }

        private static Object OnCoerceSelectedItem(DependencyObject sender, Object newValue)
        {
            var dropDown = sender as UIDropDownToggleButton;
            if (dropDown == null)
                return newValue;

            if (!dropDown._IsTemplateApplied)
            {
                // Every value is parked, null included, so setting null before the template clears
                // an item parked earlier.
                dropDown._DeferredSelectedItem = newValue as IUIDropDownItem;
                return SelectedItemProperty.DefaultMetadata.DefaultValue;
            }

            return newValue;
        }

        #endregion

        #region IUICheckSelectedItem

        void IUICheckSelectedDropDownItem.CheckItem(Object item)
        {
            // Acts only while the drop-down is open or Enter is held inside the combo box: it
            // checks the button, runs the item's command through the helper and closes the
            // drop-down.
            if (_ItemsContainer.IsDropDownOpen || (_ItemsContainer.IsKeyboardFocusWithin && Keyboard.IsKeyDown(Key.Enter)))
            {
                IsChecked = true;
                DropDownHelper.ThrowItemCommand(item as IUIDropDownItem);
                _ItemsContainer.IsDropDownOpen = false;
            }
        }

        #endregion

        #region internal id used to set attached properties

        /// <summary>
        /// Gets the items list either from the underlying ComboBox  or the CachedItems.
        /// </summary>
        public virtual IList Items => _ItemsContainer != null ? _ItemsContainer.Items : _CachedItems ?? (_CachedItems = new List<IUIDropDownItem>());

        /// <summary>
        /// Gets the focused dropdown item.
        /// </summary>
        private IUIDropDownItem FocusedItem
        {
            get
            {
                // search within the current focused item
                if (_ItemsContainer != null)
                {
                    // The foreach casts each item to IUIDropDownItem; items without a generated
                    // container are skipped.
                    foreach (IUIDropDownItem item in _ItemsContainer.Items)
                    {
                        var genContainer = _ItemsContainer.ItemContainerGenerator.ContainerFromItem(item);
                        if (genContainer != null && genContainer is UIDropDownItem itemContainer && itemContainer.IsFocused)
                            return item;
                    }
                }

                // Null is also the result before the template exists or when no container has
                // focus, and OnKeyDown then clears SelectedItem.
                return null;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Private accessor for the listener service.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private IUIWeakEventListenerServiceExt ListenerService { get; }

        #endregion

        #region IUIItem Members

        object IUIItem.ToolTip => base.ToolTip;

        bool IUIItem.IsEnabled { get => IsEnabled; set
        {
            base.IsEnabled = value;
        } }

        #endregion

        #region IUIHideableItem Members

        Boolean IUIHideableItem.IsHidden
        {
            // Hidden and Collapsed both count as hidden; setting true always collapses.
            get { return Visibility != Visibility.Visible; }
            set { Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        bool IUIToolBarDropDownToggleButtonItem.IsChecked
        {
            // An indeterminate (null) IsChecked reads as false here.
            get => IsChecked.GetValueOrDefault();
            set => IsChecked = value;
        }

        #endregion

        #region IUIToolBarDropDownButtonItem Implementation

        /// <summary>
        /// The cast is lazy, so the sequence reflects whichever list Items returns when it is
        /// enumerated.
        /// </summary>
        IEnumerable<IUIDropDownItem> IUIToolBarDropDownBaseItem.Items => Items.Cast<IUIDropDownItem>();

        #endregion
    }
}
