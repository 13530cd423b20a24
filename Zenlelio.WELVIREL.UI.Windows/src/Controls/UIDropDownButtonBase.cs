/*
 * Base for buttons whose entries live in a templated ComboBox part and whose Command runs the
 * selected entry's command. Before the template exists, items go into a cached list, and
 * SelectedIndex or SelectedItem writes are coerced to their defaults while the values are parked.
 * OnApplyTemplate, and OnLoaded if it comes later, move the cache into the combo box and replay
 * the parked selection. A weak handler mirrors ItemsSource and its collection changes into the
 * combo box items, and SetSelectedItem re-resolves the selected entry after each change. Loaded
 * and Unloaded attach and detach combo box handlers and the weak listener, and Dispose runs the
 * unload teardown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [TemplatePart(Name = _COMBO_BOX_TEMPLATE_NAME, Type = typeof(ComboBox))]
    public abstract class UIDropDownButtonBase : UIButtonBase, IUICheckSelectedDropDownItem
    {
        #region Constructors

        /// <summary>
        /// The static readonly fields are assigned only here. The coerce callbacks registered here
        /// read _IsTemplateApplied on the instance to decide whether a value is parked.
        /// </summary>
        static UIDropDownButtonBase()
        {
            ItemsSourceProperty = DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(System.Collections.Generic.IEnumerable<IUIDropDownItem>),
                typeof(UIDropDownButtonBase),
                new FrameworkPropertyMetadata((d, e) =>
                {
                    // The handler is null after OnUnloaded disposes it. A change made then is
                    // picked up when OnLoaded builds a new handler and targets it at the current
                    // ItemsSource.
                    var handler = ((UIDropDownButtonBase)d)._ItemsSourceEventsHandler;
                    if (handler != null)
                        handler.Target = e.NewValue as System.Collections.Generic.IEnumerable<IUIDropDownItem>;
                }));

            // Mode is attached and inherits, so SetMode on a container reaches the buttons inside
            // it. Each change affects measure and raises ModeChanged, but only when the changed
            // element is itself a drop-down button.
            ModeProperty = DependencyProperty.RegisterAttached(
                nameof(Mode),
                typeof(EDropDownButtonMode),
                typeof(UIDropDownButtonBase),
                new FrameworkPropertyMetadata(
                    EDropDownButtonMode.DefaultSmall,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits,
                    (d, e) =>
                    {
                        var @this = d as UIDropDownButtonBase;
                        @this?.RaiseEvent(new RoutedEventArgs(ModeChangedEvent));
                    })
            );

            // -1 means no index. The coerce callback parks values set before the template exists.
            SelectedIndexProperty = DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(UIDropDownButtonBase),
                new FrameworkPropertyMetadata(-1,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                    null,
                    OnCoerceSelectedIndex));

            // The change callback moves the CommandChanged subscription to the new entry and
            // raises SelectionChanged.
            SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(IUIDropDownItem), typeof(UIDropDownButtonBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedItemPropertyChanged, OnCoerceSelectedItem));

            ModeChangedEvent = EventManager.RegisterRoutedEvent(
                nameof(ModeChanged),
                RoutingStrategy.Bubble,
                typeof(RoutedEventArgs),
                typeof(UIDropDownButtonBase));

            // Command values for this type pass through DropDownHelper.CoerceCommand.
            CommandProperty.OverrideMetadata(typeof(UIDropDownButtonBase), new FrameworkPropertyMetadata(null, null, DropDownHelper.CoerceCommand));
        }

        /// <summary>
        /// The weak handler is created before anything can set ItemsSource. A single wrapper is
        /// installed as Command, and SetSelectedItem later swaps only the wrapper's inner command,
        /// so the Command object itself never changes.
        /// </summary>
        protected UIDropDownButtonBase()
        {
            ListenerService = new UIWeakEventListenerService();

            _ItemsSourceEventsHandler = ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<System.Collections.Generic.IEnumerable<IUIDropDownItem>, IUIDropDownItem>(
                OnItemsSourceChanged,
                OnItemsSourceCollectionChanged,
                null,
                null);

            var commandWrapper = new DropDownHelper.DropDownButtonCommandWrapper();

            Command = commandWrapper;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Rebuilds what OnUnloaded tore down, so a control that is unloaded and loaded again works
        /// again. Each handler is removed before being added, so it is not attached twice when
        /// OnApplyTemplate has already subscribed it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_ItemsSourceEventsHandler == null)
            {
                _ItemsSourceEventsHandler = ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<System.Collections.Generic.IEnumerable<IUIDropDownItem>, IUIDropDownItem>(
                    OnItemsSourceChanged,
                    OnItemsSourceCollectionChanged,
                    null,
                    null);
                _ItemsSourceEventsHandler.Target = ItemsSource;
            }

            if (ItemsContainer != null)
            {
                ItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                ItemsContainer.SelectionChanged += ItemContainer_SelectionChanged;
                ItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                ItemsContainer.DropDownOpened += OnItemsContainerDropDownOpened;
                ItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
                ItemsContainer.DropDownClosed += OnItemsContainerDropDownClosed;
            }

            // The parked selection is replayed here too, because InitializeDeferredValues needs
            // IsLoaded, which is still false if OnApplyTemplate ran first.
            InitializeDeferredValues(ItemsSource ?? (System.Collections.IEnumerable)Items);

            if (SelectedIndex > -1 || SelectedItem != null)
                SetSelectedItem();

            // Binds UISettings.InternalVariableProperty to the Count of the Items list current at
            // load time, unless that property already has a value.
            if (UISettings.GetInternalVariable(this) == null)
            {
                System.Windows.Data.BindingOperations.SetBinding(this, UISettings.InternalVariableProperty,
                    new System.Windows.Data.Binding(nameof(Items.Count)) { Source = Items });
            }
        }

        /// <summary>
        /// Removes every subscription this control holds while it is out of the tree. The handler
        /// is untargeted before it is disposed, and items still waiting in the cache are discarded.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_ItemsSourceEventsHandler != null)
            {
                _ItemsSourceEventsHandler.Target = null;
                _ItemsSourceEventsHandler.Dispose();
                _ItemsSourceEventsHandler = null;
            }

            if (_CachedItems != null)
            {
                _CachedItems.Clear();
                _CachedItems = null;
            }

            if (ItemsContainer != null)
            {
                ItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                ItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                ItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
            }

            if (UISettings.GetInternalVariable(this) != null)
            {
                System.Windows.Data.BindingOperations.ClearBinding(this, UISettings.InternalVariableProperty);
            }
        }

        #endregion

        #region ItemsSource & Mode & SelectedIndex & SelectedItem

        /// <summary>
        /// Created once in the constructor. OnLoaded reuses it to build a new handler after an
        /// unload.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private IUIWeakEventListenerServiceExt ListenerService { get; }

        public System.Collections.Generic.IEnumerable<IUIDropDownItem> ItemsSource
        {
            get => (System.Collections.Generic.IEnumerable<IUIDropDownItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public EDropDownButtonMode Mode
        {
            get => (EDropDownButtonMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Attached setter. A null element throws NullReferenceException with a message.
        /// </summary>
        public static void SetMode(UIElement element, EDropDownButtonMode value)
        {
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            element.SetValue(ModeProperty, value);
        }

        public static EDropDownButtonMode GetMode(UIElement element)
        {
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            return (EDropDownButtonMode)element.GetValue(ModeProperty);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public IUIDropDownItem SelectedItem
        {
            get => (IUIDropDownItem)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        #endregion

        #region Events

        /// <summary>
        /// A plain CLR event raised on every change of the effective SelectedItem, including
        /// internal writes and replayed parked values.
        /// </summary>
        public event EventHandler SelectionChanged;

        public event RoutedEventHandler ModeChanged
        {
            add => AddHandler(ModeChangedEvent, value);
            remove => RemoveHandler(ModeChangedEvent, value);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Name of the required ComboBox part. OnApplyTemplate throws if it is missing or is not a
        /// ComboBox.
        /// </summary>
        private const string _COMBO_BOX_TEMPLATE_NAME = "PART_ItemContainer";
        // Hack to not loosing focus on ToolBar Override
        internal bool _ToolBarOverride = false;
        /// <summary>
        /// Set by the first OnApplyTemplate. Until then, the coerce callbacks park selection values
        /// instead of accepting them.
        /// </summary>
        private bool _IsTemplateApplied;

        // Some properties can not be set, because this or the ComboBox is not build.
        // Therefore save for later and set in template applied.
        private bool _UpdateInternally = false;
        /// <summary>
        /// Set by gaining focus or by a Space key-up. It is cleared on focus loss only while the
        /// list is closed, and DropDownClosed reads it to give focus back to the button.
        /// </summary>
        private bool _WasFocusedBeforeDropDownOpened = false;
        /// <summary>
        /// Set when focus is handed back after the list closes. The next key-up then only clears it
        /// and skips the Space handling.
        /// </summary>
        private bool _IgnoreKeyUp = false;

        /// <summary>
        /// Parked by OnCoerceSelectedItem and cleared once InitializeDeferredValues replays it.
        /// </summary>
        private IUIDropDownItem _DeferredSelectedItem;
        /// <summary>
        /// Nullable, so that "nothing parked" differs from a parked index of 0.
        /// </summary>
        private int? _DeferredSelectedIndex;

        /// <summary>
        /// Holds items added through Items before the combo box exists. OnApplyTemplate moves them
        /// in and drops the list, and OnUnloaded discards it.
        /// </summary>
        private System.Collections.Generic.List<IUIDropDownItem> _CachedItems;
        /// <summary>
        /// Weak subscription to ItemsSource and its collection changes. It is null between
        /// OnUnloaded and the next OnLoaded.
        /// </summary>
        private IUIWeakCollectionAndPropertiesEventsHandler<System.Collections.Generic.IEnumerable<IUIDropDownItem>> _ItemsSourceEventsHandler;
        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty ModeProperty;
        public static readonly DependencyProperty SelectedIndexProperty;
        public static readonly DependencyProperty SelectedItemProperty;

        public static readonly RoutedEvent ModeChangedEvent;
        #endregion

        #region Dependency property callbacks

        /// <summary>
        /// Before the template exists, a non-negative index is parked and the property is coerced
        /// to -1. Negative values are not parked, so they cannot overwrite an earlier parked index.
        /// For example, SelectedIndex = 2 set in markup reads -1 until InitializeDeferredValues
        /// sets 2. Once the template exists, the value passes unchanged.
        /// </summary>
        private static object OnCoerceSelectedIndex(DependencyObject sender, object newValue)
        {
            var @this = sender as UIDropDownButtonBase;
            if (@this == null)
                return newValue;

            if (!@this._IsTemplateApplied)
            {
                if ((int)newValue > -1)
                    @this._DeferredSelectedIndex = (int)newValue;
                return SelectedIndexProperty.DefaultMetadata.DefaultValue;
            }

            return newValue;
        }

        /// <summary>
        /// Unlike the index, any value is parked here, including null, so a later null clears an
        /// earlier parked item. The property stays null until the replay.
        /// </summary>
        private static object OnCoerceSelectedItem(DependencyObject sender, object newValue)
        {
            var @this = sender as UIDropDownButtonBase;
            if (@this == null)
                return newValue;

            if (!@this._IsTemplateApplied)
            {
                @this._DeferredSelectedItem = newValue as IUIDropDownItem;
                return SelectedItemProperty.DefaultMetadata.DefaultValue;
            }

            return newValue;
        }

        /// <summary>
        /// Does nothing without a combo box or with no entries. SelectedIndex takes precedence over
        /// the combo box's own selection, and an index past the end is clamped: with 3 entries and
        /// SelectedIndex 5, entry 2 is used. The wrapper's inner command is cleared first, so a
        /// lookup that yields no IUIDropDownItem leaves no stale command behind.
        /// </summary>
        protected virtual void SetSelectedItem()
        {
            var itemsContainer = ItemsContainer;
            if (itemsContainer == null || !itemsContainer.HasItems)
                return;

            IUIDropDownItem selectedItem;
            if (SelectedIndex > -1)
            {
                var count = itemsContainer.Items.Count;
                var index = SelectedIndex;
                if (SelectedIndex >= count)
                    index = count - 1;

                selectedItem = itemsContainer.Items[index] as IUIDropDownItem;
            }
            else
            {
                selectedItem = itemsContainer.SelectedItem as IUIDropDownItem;
            }

            var commandWrapper = Command as DropDownHelper.DropDownButtonCommandWrapper;
            if (commandWrapper != null)
                commandWrapper.Command = null;

            if (selectedItem != null)
            {
                // CommandParameter is copied from the entry even if Command has been replaced by
                // something other than the wrapper.
                CommandParameter = selectedItem.CommandParameter;

                if (commandWrapper != null)
                    commandWrapper.Command = selectedItem.Command;
            }
            else
            {
                // With no resolvable selection, the last entry flagged IsSelected is written to
                // both properties and the method returns. It returns without wiring that entry's
                // command. _UpdateInternally makes ItemContainer_SelectionChanged return early if
                // these writes reach the combo box while they run.
                var items = itemsContainer.Items.Cast<IUIDropDownItem>();
                System.Collections.Generic.IList<IUIDropDownItem> dropDownItems = items as System.Collections.Generic.IList<IUIDropDownItem> ?? items.ToList();

                if (dropDownItems.Any())
                {
                    var item = dropDownItems.LastOrDefault(dropDownItem => dropDownItem.IsSelected);
                    if (item != null)
                    {
                        _UpdateInternally = true;
                        SetValue(SelectedItemProperty, item);
                        SetValue(SelectedIndexProperty, Items.IndexOf(item));
                        _UpdateInternally = false;
                        return;
                    }
                }
                else
                {
                    Icon = UIIcon.Create(Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.TransparentIcon);
                    CommandParameter = null;
                }
            }
        }

        /// <summary>
        /// Replays a selection parked by the coerce callbacks once the control is loaded, templated
        /// and has entries; until then the parked value is kept. A parked item takes precedence
        /// over a parked index. An item not in the list gets index -1, and an index beyond the list
        /// selects the last entry while SelectedIndex keeps the parked value.
        /// </summary>
        private void InitializeDeferredValues(System.Collections.IEnumerable items)
        {
            // Materialised so that Count, IndexOf and indexing work on both a generic ItemsSource
            // and the non-generic Items.
            var itemCollection = items.Cast<object>().ToList();
            if (!IsLoaded || !_IsTemplateApplied || !itemCollection.Any())
                return;

            if (_DeferredSelectedItem != null)
            {
                SetValue(SelectedItemProperty, _DeferredSelectedItem);
                // The index is looked up in the list the caller passed, which is ItemsSource when
                // that is set, not the combo box items.
                SetValue(SelectedIndexProperty, itemCollection.IndexOf(SelectedItem));
                _DeferredSelectedItem = null;
            }
            else if (_DeferredSelectedIndex.HasValue)
            {
                SetValue(SelectedIndexProperty, _DeferredSelectedIndex.Value);
                SetValue(SelectedItemProperty, itemCollection[Math.Min(SelectedIndex, itemCollection.Count - 1)]);
                _DeferredSelectedIndex = null;
            }
        }

        /// <summary>
        /// Only UIDropDownItem entries are watched. When the selected one swaps its command,
        /// CommandChanged re-runs SetSelectedItem and the wrapper follows.
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var @this = sender as UIDropDownButtonBase;
            if (@this == null)
                return;

            UIDropDownItem oldValue = e.OldValue as UIDropDownItem;
            if (oldValue != null)
                oldValue.CommandChanged -= @this.CommandChanged;

            UIDropDownItem newValue = e.NewValue as UIDropDownItem;
            if (newValue != null)
                newValue.CommandChanged += @this.CommandChanged;

            @this.SelectionChanged?.Invoke(@this, EventArgs.Empty);
        }

        /// <summary>
        /// When exactly one entry is present after a change, it becomes SelectedItem. Any other
        /// count leaves the selection alone.
        /// </summary>
        private void SelectIfSoleItem(System.Collections.IList list)
        {
            if (list.Count == 1)
            {
                SelectedItem = list[0] as IUIDropDownItem;
            }
        }

        /// <summary>
        /// Copies the combo box selection into this control and re-resolves the command, but only
        /// once the control is loaded. IsDropDownOpen is read before those updates run. If the
        /// change came while the list was open, or with Enter held, the entry's command is fired
        /// through DropDownHelper.ThrowItemCommand and the list is closed.
        /// </summary>
        private void ItemContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_UpdateInternally)
            {
                return;
            }

            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                var isDropDownOpen = comboBox.IsDropDownOpen;

                if (IsLoaded)
                {
                    SetCurrentValue(SelectedIndexProperty, comboBox.SelectedIndex);
                    SetCurrentValue(SelectedItemProperty, comboBox.SelectedItem);
                    SetSelectedItem();
                }

                if (isDropDownOpen || Keyboard.IsKeyDown(Key.Enter))
                {
                    DropDownHelper.ThrowItemCommand(comboBox.SelectedItem as IUIDropDownItem);
                    comboBox.IsDropDownOpen = false;
                }
            }
        }

        private void OnItemsSourceCollectionChanged(System.Collections.Generic.IEnumerable<IUIDropDownItem> sender, object e)
        {
            // Skipped when no combo box exists yet or the argument is not
            // NotifyCollectionChangedEventArgs. In that case the change is not mirrored at all.
            if (ItemsContainer == null ||
                !(e is System.Collections.Specialized.NotifyCollectionChangedEventArgs args))
                return;

            ItemCollection itemContainerItems = ItemsContainer.Items;
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Add and Remove may leave a single entry, which is then auto-selected. Move,
                    // Replace and Reset are only mirrored.
                    ListHelper.AddItems(itemContainerItems, args);
                    SelectIfSoleItem(itemContainerItems);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    ListHelper.RemoveItems(itemContainerItems, args);
                    SelectIfSoleItem(itemContainerItems);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    ListHelper.MoveItems(itemContainerItems, args);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    ListHelper.ReplaceItems(itemContainerItems, args);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    ListHelper.ResetItems(itemContainerItems, args);
                    break;
                default:
                    break;
            }

            // Runs after every mirrored action, so the command follows the changed list.
            SetSelectedItem();
        }

        /// <summary>
        /// A new source replaces every combo box entry. A null source leaves the current entries in
        /// place, and without a combo box nothing happens until OnApplyTemplate replays the source.
        /// </summary>
        private void OnItemsSourceChanged(System.Collections.Generic.IEnumerable<IUIDropDownItem> oldValue, System.Collections.Generic.IEnumerable<IUIDropDownItem> newValue)
        {
            if (ItemsContainer != null && newValue != null)
            {
                ListHelper.ResetItems(ItemsContainer.Items, newValue.ToList());
                SelectIfSoleItem(ItemsContainer.Items);
            }
        }

        /// <summary>
        /// Asks DropDownHelper to update the entries' can-execute state each time the list opens.
        /// </summary>
        private void OnItemsContainerDropDownOpened(object sender, EventArgs e)
        {
            DropDownHelper.UpdateItemsCanExecute(Items, ItemsContainer);
        }

        /// <summary>
        /// If the button had focus before the list opened, focus returns to it, and the key-up that
        /// follows is ignored once.
        /// </summary>
        private void OnItemsContainerDropDownClosed(object sender, EventArgs e)
        {
            if (_WasFocusedBeforeDropDownOpened)
            {
                _IgnoreKeyUp = true;
                Focus();
            }
        }

        private void CommandChanged(object sender, EventArgs e)
        {
            SetSelectedItem();
        }
        #endregion

        #region IUICheckSelectedDropDownItem

        /// <summary>
        /// Fires the entry's command and closes the list only while it is open. When the list is
        /// closed, nothing happens.
        /// </summary>
        void IUICheckSelectedDropDownItem.CheckItem(object item)
        {
            if (ItemsContainer.IsDropDownOpen)
            {
                DropDownHelper.ThrowItemCommand(item as IUIDropDownItem);
                ItemsContainer.IsDropDownOpen = false;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Before the template exists, this returns a lazily created List. Afterwards it returns
        /// the combo box ItemCollection. A reference taken earlier points at the cache, which
        /// OnApplyTemplate copies into the combo box and then stops using.
        /// </summary>
        public virtual System.Collections.IList Items
        {
            get
            {
                if (ItemsContainer == null)
                    return _CachedItems ?? (_CachedItems = new System.Collections.Generic.List<IUIDropDownItem>());

                return ItemsContainer.Items;
            }
        }

        /// <summary>
        /// Assigned by OnApplyTemplate from the PART_ItemContainer part.
        /// </summary>
        protected ComboBox ItemsContainer { get; set; }

        /// <summary>
        /// Returns the entry whose generated container is a focused UIDropDownItem. Entries with no
        /// generated container are skipped, and null means none is focused.
        /// </summary>
        private IUIDropDownItem FocusedItem
        {
            get
            {
                if (ItemsContainer != null)
                {
                    foreach (IUIDropDownItem item in ItemsContainer.Items)
                    {
                        var container = ItemsContainer.ItemContainerGenerator.ContainerFromItem(item);
                        if (container != null)
                        {
                            UIDropDownItem ddItem = container as UIDropDownItem;
                            if (ddItem != null && ddItem.IsFocused)
                                return item;
                        }
                    }
                }

                return null;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Records focus so that DropDownClosed can later hand it back.
            _WasFocusedBeforeDropDownOpened = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // The flag survives focus loss while the list is open, so focus moving into the open
            // list does not clear it.
            if (!ItemsContainer.IsDropDownOpen)
                _WasFocusedBeforeDropDownOpened = false;
        }

        /// <summary>
        /// Runs only the base handler, without this class's drop-down handling.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected void OriginalOnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            OriginalOnPreviewMouseDown(e);

            // With more than one entry, the press goes to DropDownHelper.MouseDown with the combo
            // box. With zero or one entry, only the base handling runs.
            if (Items.Count > 1)
                DropDownHelper.MouseDown(ItemsContainer);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected void OriginalOnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            OriginalOnPreviewMouseUp(e);

            // Mirrors the entry-count rule of OnPreviewMouseDown, so a release reaches
            // DropDownHelper only when its press did.
            if (Items.Count > 1)
                DropDownHelper.MouseUp();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // We want to focus and select the item while focused
            // Therefore we need to use focus and KeyDown (Space) in this case
            if (e.Key == Key.Space && ItemsContainer.IsDropDownOpen)
            {
                // Takes whichever entry is focused, possibly null, and pushes it into the combo
                // box. Because the list is open, the resulting SelectionChanged fires that entry's
                // command and closes the list.
                SelectedItem = FocusedItem;
                ItemsContainer.SelectedItem = SelectedItem;
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// A Space release while the button itself has focus marks focus, hands the combo box to
        /// DropDownHelper.KeyUp and stops the event there. The single key-up that follows a focus
        /// hand-back only clears _IgnoreKeyUp and then reaches base.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (_IgnoreKeyUp)
            {
                _IgnoreKeyUp = false;
            }
            else if (e.Key == Key.Space && IsFocused)
            {
                _WasFocusedBeforeDropDownOpened = true;
                DropDownHelper.KeyUp(ItemsContainer);
                e.Handled = true;
                return;
            }

            base.OnKeyUp(e);
        }
        #endregion

        /// <summary>
        /// The Loaded and Unloaded handlers are unhooked and the unload teardown runs synchronously
        /// on the UI thread at Send priority before base disposal. Because they are unhooked, a
        /// later load does not rebuild the subscriptions.
        /// </summary>
        public override void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                Loaded -= OnLoaded;
                Unloaded -= OnUnloaded;
                OnUnloaded(this, new RoutedEventArgs());
            }, System.Windows.Threading.DispatcherPriority.Send);

            base.Dispose();
        }

        /// <summary>
        /// Can run more than once. The old combo box is detached, and the new part is found or an
        /// exception is thrown. Entries move across, and on the first application, or with
        /// _ToolBarOverride set, the cache is flushed and the parked selection replayed. Handlers
        /// are then subscribed, and the command is resolved last.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ComboBox oldItemsContainer = null;
            
            base.OnApplyTemplate();
            
            if (ItemsContainer != null)
            {
                // Hack to not lose the items
                oldItemsContainer = ItemsContainer;
                oldItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                oldItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                oldItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
                ItemsContainer = null;
            }

            ItemsContainer = GetTemplateChild(_COMBO_BOX_TEMPLATE_NAME) as ComboBox;
            if (ItemsContainer == null)
                throw UIExceptions.ThrowUITemplateKeyException(_COMBO_BOX_TEMPLATE_NAME, typeof(ComboBox));

            if (oldItemsContainer != null && oldItemsContainer.HasItems)
            {
                // The entries are copied first so the old collection can be modified during the
                // loop. Each entry is removed before being added, because an element entry can
                // belong to only one items control at a time.
                var items = oldItemsContainer.Items.Cast<IUIDropDownItem>().ToList();
                foreach (IUIDropDownItem item in items)
                {
                    oldItemsContainer.Items.Remove(item);
                    ItemsContainer.Items.Add(item);
                }

                // The new combo box gets SelectedIndex if set, otherwise SelectedItem, otherwise
                // its first entry. SetCurrentValue keeps any binding on the combo box property.
                if (SelectedIndex > -1)
                    ItemsContainer.SetCurrentValue(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, SelectedIndex);
                else
                    ItemsContainer.SetCurrentValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, SelectedItem ?? ItemsContainer.Items[0]);
            }

            if (!_IsTemplateApplied || _ToolBarOverride)
            {
                _IsTemplateApplied = true;

                // The cache is passed to ListHelper as a single Add, then dropped, so that Items
                // now returns the combo box collection.
                if (_CachedItems?.Any() == true)
                {
                    ListHelper.AddItems(ItemsContainer.Items, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, _CachedItems));
                    _CachedItems = null;
                }

                InitializeDeferredValues(ItemsSource ?? (System.Collections.IEnumerable)Items);
            }

            ItemsContainer.SelectionChanged += ItemContainer_SelectionChanged;
            ItemsContainer.DropDownOpened += OnItemsContainerDropDownOpened;
            ItemsContainer.DropDownClosed += OnItemsContainerDropDownClosed;

            if (oldItemsContainer == null)
            {
                // On a fresh template an already-filled source is replayed as one Add,
                // so existing entries appear in the combo box.
                if (ItemsSource?.Any() == true)
                    OnItemsSourceCollectionChanged(ItemsSource, 
                        new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, ItemsSource.ToList()));
            }            

            // Resolves the command for any selection already present once the template and its
            // items are in place.
            if (SelectedIndex > -1 || SelectedItem != null)
                SetSelectedItem();
        }
    }
}
