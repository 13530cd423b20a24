namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using Helpers;
    using Helpers.Exceptions;

    #endregion

    /// <summary>
    ///     Diese Klasse repräsentiert einen Drop-Down Radio-Button für ein UI.
    /// </summary>
    [ContentProperty("Items")]
    [DefaultProperty("Items")]
    [TemplatePart(Name = _COMBO_BOX_TEMPLATE_NAME, Type = typeof(ComboBox))]
    public class UIDropDownRadioButton : UIRadioButton,
                                         IUIToolBarDropDownRadioButtonItem,
                                         IUICheckSelectedDropDownItem
    {
        #region Classproperties

        /// <summary>
        ///     Der <see cref="DependencyProperty" /> <see cref="ItemsSourceProperty" />.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<IUIDropDownItem>), typeof(UIDropDownRadioButton),
                                        new FrameworkPropertyMetadata(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                                        {
                                            if (((UIDropDownRadioButton)d)._ItemsSourceEventsHandler is { } handler)
                                            {
                                                handler.Target = e.NewValue as IEnumerable<IUIDropDownItem>;
                                            }
                                        }));

        /// <summary>
        ///     Der <see cref="DependencyProperty" /> <see cref="ModeProperty" />.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.RegisterAttached(nameof(Mode), typeof(Enumerations.EDropDownButtonMode), typeof(UIDropDownRadioButton),
                                                new FrameworkPropertyMetadata(Enumerations.EDropDownButtonMode.DefaultSmall,
                                                                              FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                              delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                                                                              {
                                                                                  (d as UIDropDownRadioButton)?.RaiseEvent(new RoutedEventArgs(ModeChangedEvent));
                                                                              }));

        /// <summary>
        ///     Der <see cref="DependencyProperty" /> <see cref="SelectedIndexProperty" />.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(UIDropDownRadioButton),
                                        new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, null, OnCoerceSelectedIndex));

        /// <summary>
        ///     Der <see cref="DependencyProperty" /> <see cref="SelectedItemProperty" />.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(IUIDropDownItem), typeof(UIDropDownRadioButton),
                                        new FrameworkPropertyMetadata(default(IUIDropDownItem), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged,
                                                                      OnCoerceSelectedItem));

        /// <summary>
        ///     Der <see cref="DependencyProperty" /> <see cref="ShowContentInHeaderProperty" />.
        /// </summary>
        public static readonly DependencyProperty ShowContentInHeaderProperty =
            DependencyProperty.Register(nameof(ShowContentInHeader), typeof(bool), typeof(UIDropDownRadioButton), new PropertyMetadata(false));

        #region ModeChanged routed event

        /// <summary>
        ///     Der <see cref="RoutedEvent" /> <see cref="ModeChanged" />.
        /// </summary>
        public static readonly RoutedEvent ModeChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(ModeChanged), RoutingStrategy.Bubble, typeof(RoutedEventArgs), typeof(UIDropDownRadioButton));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="UIDropDownRadioButton" /> class.
        /// </summary>
        static UIDropDownRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIDropDownRadioButton), new FrameworkPropertyMetadata(typeof(UIDropDownRadioButton)));

            CommandProperty.OverrideMetadata(typeof(UIDropDownRadioButton),
                                             new FrameworkPropertyMetadata(null, null, Helpers.DropDownHelper.CoerceCommand));
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="UIDropDownRadioButton" /> class.
        /// </summary>
        public UIDropDownRadioButton()
        {
            ListenerService = new UIWeakEventListenerService();

            // The items-source handler is weak, so the source collection does not keep this
            // control alive. OnUnloaded disposes it, and OnLoaded creates it again if the control
            // is loaded a second time.
            _ItemsSourceEventsHandler = ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIDropDownItem>, IUIDropDownItem>(OnItemsSourceChanged, OnItemsSourceCollectionChanged);

            DropDownHelper.DropDownButtonCommandWrapper command = new();

            Command = command;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Private event handling methods

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A null handler here means an earlier OnUnloaded disposed it. The new handler's
            // Target is set again here from the current ItemsSource.
            if (_ItemsSourceEventsHandler is null)
            {
                _ItemsSourceEventsHandler = ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIDropDownItem>, IUIDropDownItem>(OnItemsSourceChanged, OnItemsSourceCollectionChanged);
                _ItemsSourceEventsHandler.Target = ItemsSource;
            }

            if (_ItemsContainer is not null)
            {
                _ItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                _ItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                _ItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
                _ItemsContainer.SelectionChanged += ItemContainer_SelectionChanged;
                _ItemsContainer.DropDownOpened += OnItemsContainerDropDownOpened;
                _ItemsContainer.DropDownClosed += OnItemsContainerDropDownClosed;
            }

            IEnumerable? deferredItems = ItemsSource as IEnumerable ?? Items;

            InitializeDeferredValues(deferredItems);

            if (SelectedIndex > -1 || SelectedItem is not null)
            {
                SetSelectedItem();
            }

            if (UISettings.GetInternalVariable(this) is null)
            {
                // Count of Items is bound to an internal variable, so the style can react to the
                // number of entries. OnUnloaded clears the binding.
                BindingOperations.SetBinding(this, UISettings.InternalVariableProperty, new Binding
                {
                    Path = new PropertyPath("Count"),
                    Source = Items
                });
            }
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_ItemsSourceEventsHandler is not null)
            {
                _ItemsSourceEventsHandler.Target = null;
                _ItemsSourceEventsHandler.Dispose();
                _ItemsSourceEventsHandler = null;
            }

            if (_CachedItems is not null)
            {
                _CachedItems.Clear();
                _CachedItems = null;
            }

            if (_ItemsContainer is not null)
            {
                _ItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                _ItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                _ItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
            }

            if (UISettings.GetInternalVariable(this) is not null)
            {
                BindingOperations.ClearBinding(this, UISettings.InternalVariableProperty);
            }
        }

        #endregion

        #region Overrides of UIRadioButton

        public override void Dispose()
        {
            // Detaching runs synchronously on the UI thread at Send priority, so it finishes
            // before base.Dispose runs.
            Dispatcher?.Invoke(() =>
            {
                Loaded -= OnLoaded;
                Unloaded -= OnUnloaded;

                OnUnloaded(this, new RoutedEventArgs());
            }, DispatcherPriority.Send);

            base.Dispose();
        }

        #endregion

        #region Overrides of UIButton

        /// <summary>
        ///     Beim Aufruf dieser Methode wird eine Benachrichtigung generiert, aus der hervorgeht,
        ///     dass die Vorlage für einen <see cref="RadioButton" /> neu angewendet wird.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ComboBox? earlierItemsContainer = null;

            base.OnApplyTemplate();

            if (_ItemsContainer is not null)
            {
                earlierItemsContainer = _ItemsContainer;
                earlierItemsContainer.SelectionChanged -= ItemContainer_SelectionChanged;
                earlierItemsContainer.DropDownOpened -= OnItemsContainerDropDownOpened;
                earlierItemsContainer.DropDownClosed -= OnItemsContainerDropDownClosed;
                _ItemsContainer = null;
            }

            _ItemsContainer = (ComboBox)GetTemplateChild(_COMBO_BOX_TEMPLATE_NAME);

            if (_ItemsContainer is null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(_COMBO_BOX_TEMPLATE_NAME, typeof(ComboBox));
            }

            // When the template is applied again, items move from the old ComboBox to the new one
            // one at a time. The list is copied first, so the removals do not change the
            // collection being looped over. If no index is set, the first item is chosen when
            // there is no SelectedItem.
            if (earlierItemsContainer?.HasItems is true)
            {
                List<IUIDropDownItem> itemsCol = earlierItemsContainer.Items.Cast<IUIDropDownItem>().ToList();

                foreach (IUIDropDownItem item in itemsCol)
                {
                    earlierItemsContainer.Items.Remove(item);
                    _ItemsContainer!.Items.Add(item);
                }

                if (SelectedIndex > -1)
                {
                    _ItemsContainer.SetCurrentValue(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, SelectedIndex);
                }
                else
                {
                    _ItemsContainer.SetCurrentValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, SelectedItem ?? _ItemsContainer.Items[0]);
                }
            }

            // Cached items are flushed on the first template application, and again whenever the
            // control is placed inline in a toolbar. After the flush, Items reads from the
            // ComboBox instead of the cache.
            if (!_IsTemplateApplied || _ToolBarOverride)
            {
                _IsTemplateApplied = true;

                if (_CachedItems?.Any() == true)
                {
                    _ItemsContainer!.Items.AddItems(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _CachedItems));
                    _CachedItems = null;
                }

                InitializeDeferredValues(ItemsSource as IEnumerable ?? Items);
            }

            // The handlers are added on every template application. OnUnloaded removes them only
            // from the current container.
            _ItemsContainer!.SelectionChanged += ItemContainer_SelectionChanged;
            _ItemsContainer.DropDownOpened += OnItemsContainerDropDownOpened;
            _ItemsContainer.DropDownClosed += OnItemsContainerDropDownClosed;

            // On the first application only, an ItemsSource is replayed as a single
            // Add, so that items added before the ComboBox existed reach it.
            if (earlierItemsContainer is null && ItemsSource?.Any() == true)
            {
                OnItemsSourceCollectionChanged(ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ItemsSource.ToList()));
            }

            if (SelectedIndex > -1 || SelectedItem is not null)
            {
                SetSelectedItem();
            }
        }

        #endregion

        #region Overrides of UIRadioButton

        /// <summary>
        ///     Diese Methode wird nach einem Fokus-Event aufgerufen.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            _WasFocusedBeforeDropDownOpened = true;
        }

        /// <summary>
        ///     Diese Methode wird nach Verlust des Fokus aufgerufen.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // While the drop-down is open, focus moves into the list. The flag is kept so that
            // closing the list can return focus to the button.
            if (!_ItemsContainer!.IsDropDownOpen)
            {
                // Only if drop down is not opened - the drop down opens when the main item is focused
                _WasFocusedBeforeDropDownOpened = false;
            }
        }

        /// <summary>
        ///     Diese Methode wird nach einem Maus-Taste nach unten Ereignis nach dem Datenstrom aufgerufen.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // The drop-down opens by mouse only when there is more than one item; a single item
            // acts as a plain button.
            if (Items.Count > 1)
            {
                DropDownHelper.MouseDown(_ItemsContainer);
            }
        }

        /// <summary>
        ///     Diese Methode wird nach einem Mausklick aufgerufen
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            if (Items.Count > 1)
            {
                DropDownHelper.MouseUp();
            }
        }

        /// <summary>
        ///     Diese Methode wird nach dem Key Down Ereignis dem Datenstrom aufgerufen.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Space while the list is open picks the item that has focus. The key is marked
            // handled so the base button does not also toggle.
            if (e.Key == Key.Space && _ItemsContainer!.IsDropDownOpen)
            {
                SelectedItem = FocusedItem;
                _ItemsContainer.SelectedItem = SelectedItem;
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        ///     Diese Methode wird nach einem KeyUp-Ereignis aufgerufen.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (_IgnoreKeyUp)
            {
                _IgnoreKeyUp = false;
            }
            else if (e.Key == Key.Space && IsFocused)
            {
                _WasFocusedBeforeDropDownOpened = true;
                DropDownHelper.KeyUp(_ItemsContainer);
                e.Handled = true;

                return;
            }

            base.OnKeyUp(e);
        }

        #endregion

        #region Private methods

        /// <summary>
        ///     Diese Methode initialisiert die verzögerten Werte.
        /// </summary>
        private void InitializeDeferredValues(IEnumerable items)
        {
            List<object> itemsList = items.Cast<object>().ToList();

            // Deferred values are applied only once the control is loaded, the template is applied
            // and there is at least one item. OnLoaded and OnApplyTemplate both call this method,
            // so whichever of the two runs last does the work.
            if (!IsLoaded || !_IsTemplateApplied || !itemsList.Any())
            {
                return;
            }

            if (_DeferredSelectedItem is not null)
            {
                // SetValue coerces again, but _IsTemplateApplied is already true at this point, so
                // the value passes through unchanged. If the parked item is not in the list,
                // IndexOf gives -1 and the index is set to -1.
                SetValue(SelectedItemProperty, _DeferredSelectedItem);
                SetValue(SelectedIndexProperty, itemsList.IndexOf(SelectedItem));
                _DeferredSelectedItem = null;
            }
            else if (_DeferredSelectedIndex.HasValue)
            {
                SetValue(SelectedIndexProperty, _DeferredSelectedIndex.Value);
                // A parked index equal to or greater than the item count selects the last item,
                // as in SetSelectedItem; SelectedIndex itself keeps the parked value.
                SetValue(SelectedItemProperty, itemsList[Math.Min(SelectedIndex, itemsList.Count - 1)]);
                _DeferredSelectedIndex = null;
            }
        }

        /// <summary>
        ///     Wird aufgerufen, wenn eine Eigenschaft von UIDropDownRadioButton bestätigt wird.
        /// </summary>
        private static object? OnCoerceSelectedIndex(DependencyObject sender, object newValue)
        {
            UIDropDownRadioButton? b = sender as UIDropDownRadioButton;

            if (b is null)
            {
                return newValue;
            }

            if (!b._IsTemplateApplied)
            {
                if ((int)newValue > -1)
                {
                    b._DeferredSelectedIndex = (int)newValue;
                }

                // Before the template is applied the index is parked in _DeferredSelectedIndex and
                // the property stays at -1. Only values above -1 are parked, so a -1 set early
                // never wipes an index that is already deferred. InitializeDeferredValues later
                // writes the parked value back.
                return SelectedIndexProperty.DefaultMetadata.DefaultValue;
            }

            return newValue;
        }

        /// <summary>
        ///     Wird aufgerufen, wenn der ausgewählte Artikel bestätigt wird.
        /// </summary>
        private static object? OnCoerceSelectedItem(DependencyObject sender, object newValue)
        {
            UIDropDownRadioButton? b = sender as UIDropDownRadioButton;

            if (b is null)
            {
                return newValue;
            }

            if (!b._IsTemplateApplied)
            {
                // Before the template is applied the item is parked and the property stays at its
                // default. Unlike the index, a null set here clears any item that was parked
                // earlier. The parked item takes precedence over a parked index in
                // InitializeDeferredValues.
                b._DeferredSelectedItem = newValue as IUIDropDownItem;

                return SelectedItemProperty.DefaultMetadata.DefaultValue;
            }

            return newValue;
        }

        /// <summary>
        ///     Diese Methode wird aufgerufen, wenn sich die Eigenschaft <see cref="UIDropDownRadioButton.SelectedItem" /> ändert.
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is UIDropDownRadioButton c))
            {
                return;
            }

            // The handler is moved from the old item to the new one. This way only the current
            // item's command changes refresh the button, and the old item keeps no reference to
            // this control.
            if (e.OldValue is UIDropDownItem oldItem)
            {
                oldItem.CommandChanged -= c.CommandChanged;
            }

            c.SetSelectedItem();

            if (e.NewValue is UIDropDownItem newItem)
            {
                newItem.CommandChanged += c.CommandChanged;
            }

            c.SelectionChanged?.Invoke(c, EventArgs.Empty);
        }

        /// <summary>
        ///     Selects the item if the selection control items just contains one item
        /// </summary>
        private void SelectIfSoleItem(IList list)
        {
            // An item collection with exactly one item selects that item automatically. With zero
            // or several items, the selection is left as it is.
            if (list.Count == 1)
            {
                SelectedItem = list[0] as IUIDropDownItem;
            }
        }

        /// <summary>
        ///     Legt den gewählten Wert auf den zuletzt angeklickten Artikel fest.
        /// </summary>
        private void SetSelectedItem()
        {
            ComboBox? localContainer = _ItemsContainer;

            if (localContainer?.HasItems is not true)
            {
                return;
            }

            IUIDropDownItem? changedItem;

            if (SelectedIndex > -1)
            {
                int count = localContainer.Items.Count;
                int index = SelectedIndex;

                // An index past the end is clamped to the last item. For example, index 5 with 3
                // items selects the item at index 2. This clamps only what is shown; SelectedIndex
                // itself keeps the value 5.
                if (SelectedIndex >= count)
                {
                    index = count - 1;
                }

                changedItem = localContainer.Items[index] as IUIDropDownItem;
            }
            else
            {
                changedItem = localContainer.SelectedItem as IUIDropDownItem;
            }

            // The command wrapper set in the constructor is cast back here. If Command has been
            // replaced with any other ICommand, this cast throws.
            DropDownHelper.DropDownButtonCommandWrapper wrapper = (DropDownHelper.DropDownButtonCommandWrapper)Command;
            // The inner command is cleared first, so an item without a command leaves the button
            // with no command. The previous item's command does not stay active.
            wrapper.Command = null;

            if (changedItem is not null)
            {
                Icon = changedItem is UIDropDownItem ddItem
                           ? ddItem.Icon
                           : UIIconBase.Create(changedItem.Icon);

                CommandParameter = changedItem.CommandParameter;

                wrapper.Command = changedItem.Command;
            }
            else
            {
                // When nothing is selected, the last item flagged IsSelected becomes the
                // selection. _UpdateInternally stops ItemContainer_SelectionChanged from reacting
                // while both properties are written.
                IEnumerable<IUIDropDownItem> t = localContainer.Items.Cast<IUIDropDownItem>();
                IList<IUIDropDownItem> items = (t as IList<IUIDropDownItem>) ?? t.ToList();

                if (items.Any())
                {
                    var item = items.LastOrDefault(uiDropDownItem => uiDropDownItem.IsSelected);

                    if (item is not null)
                    {
                        _UpdateInternally = true;
                        SetValue(SelectedItemProperty, item);
                        SetValue(SelectedIndexProperty, Items.IndexOf(item));
                        _UpdateInternally = false;
                    }
                }
                else
                {
                    // With no items at all, the button falls back to the expand icon and has no
                    // parameter.
                    Icon = UIIcon.Create(Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.expand_more_24_px);
                    CommandParameter = null;
                }
            }
        }

        /// <summary>
        ///     Wird aufgerufen, wenn sich die Auswahl im Element-Container ändert.
        /// </summary>
        private void ItemContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_UpdateInternally)
            {
                return;
            }

            if (sender is ComboBox b)
            {
                bool isDropDownOpen = b.IsDropDownOpen;

                // Choosing another entry from the open list unchecks the button. CheckItem then
                // checks it again and runs the entry's command.
                if (IsChecked != false && isDropDownOpen && e.RemovedItems.Count > 0)
                {
                    IsChecked = false;
                }

                if (IsLoaded)
                {
                    SetCurrentValue(SelectedIndexProperty, b.SelectedIndex);
                    SetCurrentValue(SelectedItemProperty, b.SelectedItem);
                    SetSelectedItem();
                }

                ((IUICheckSelectedDropDownItem)this).CheckItem(b.SelectedItem);
            }
        }

        /// <summary>
        ///     Diese Methode wird aufgerufen, wenn zwischen den Elementen der Infoquelle eine Änderung vorgenommen wird.
        /// </summary>
        /// <param name="eventArgs">The <see cref="NotifyCollectionChangedEventArgs" /> event data.</param>
        /// <param name="sender">The sender.</param>
        private void OnItemsSourceCollectionChanged(IEnumerable<IUIDropDownItem> sender, object eventArgs)
        {
            // Changes arriving before the template is applied are ignored. The replay in
            // OnApplyTemplate later picks up the items that already exist.
            if (ItemsSource is null || !(eventArgs is NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs))
            {
                return;
            }

            if (_ItemsContainer == null)
            {
                return;
            }

            ItemCollection itemsCollection = _ItemsContainer.Items;

            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    itemsCollection.AddItems(notifyCollectionChangedEventArgs);
                    SelectIfSoleItem(itemsCollection);

                    break;

                case NotifyCollectionChangedAction.Remove:
                    itemsCollection.RemoveItems(notifyCollectionChangedEventArgs);
                    SelectIfSoleItem(itemsCollection);

                    break;

                case NotifyCollectionChangedAction.Move:
                    itemsCollection.MoveItems(notifyCollectionChangedEventArgs);

                    break;

                case NotifyCollectionChangedAction.Replace:
                    itemsCollection.ReplaceItems(notifyCollectionChangedEventArgs);

                    break;

                case NotifyCollectionChangedAction.Reset:
                    itemsCollection.ResetItems(notifyCollectionChangedEventArgs);
                    SelectIfSoleItem(itemsCollection);

                    break;
            }

            SetSelectedItem();
        }

        /// <summary>
        ///     Diese Methode wird aufgerufen, wenn die Info-Elementquelle geändert wird.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnItemsSourceChanged(IEnumerable<IUIDropDownItem>? oldValue, IEnumerable<IUIDropDownItem>? newValue)
        {
            // A null source leaves the current items in place; it does not clear them.
            if (_ItemsContainer == null || newValue == null)
            {
                return;
            }

            _ItemsContainer.Items.ResetItems(newValue.ToList());
            SelectIfSoleItem(_ItemsContainer.Items);
        }

        /// <summary>
        ///     Diese Methode wird beim Öffnen der Dropdown-Elemente aufgerufen
        /// </summary>
        private void OnItemsContainerDropDownOpened(object? sender, EventArgs e)
        {
            Windows.Helpers.DropDownHelper.UpdateItemsCanExecute(Items, _ItemsContainer);
        }

        /// <summary>
        ///     Diese Methode wird aufgerufen, wenn die Dropdown-Elemente geschlossen werden.
        /// </summary>
        private void OnItemsContainerDropDownClosed(object? sender, EventArgs e)
        {
            if (_WasFocusedBeforeDropDownOpened)
            {
                // Refocusing the button would otherwise let the pending Space key-up reopen the
                // drop-down. The next OnKeyUp consumes this flag once.
                _IgnoreKeyUp = true;
                Focus();
            }
        }

        /// <summary>
        ///     Diese Methode wird aufgerufen, wenn der <see cref="ICommand"/> geändert wird.
        /// </summary>
        private void CommandChanged(object? sender, EventArgs e)
        {
            SetSelectedItem();
        }

        #endregion

        #endregion

        #region IUIToolBarRadioButton

        /// <summary>
        ///     Ruft die Elementquelle des <see cref="Items" /> ab oder legt sie fest.
        /// </summary>
        public IEnumerable<IUIDropDownItem> ItemsSource
        {
            get => (IEnumerable<IUIDropDownItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        ///     Ruft die Elemente ab.
        /// </summary>
        /// <value>
        ///     The items.
        /// </value>
        public virtual IList Items => (IList)_ItemsContainer?.Items ?? (_CachedItems ?? (_CachedItems = new List<IUIDropDownItem>()));

        /// <summary>
        ///     Ruft den ausgewählten Artikel ab oder legt ihn fest.
        /// </summary>
        /// <value>
        ///     The selected item.
        /// </value>
        public IUIDropDownItem? SelectedItem
        {
            get => (IUIDropDownItem?)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        #region Interface implementations

        /// <summary>
        ///     Ruft ein Flag ab oder legt es fest, das darüber entscheidet, ob der Inhalt in der Kopfzeile angezeigt wird.
        /// </summary>
        public bool ShowContentInHeader
        {
            get => (bool)GetValue(ShowContentInHeaderProperty);
            set => SetValue(ShowContentInHeaderProperty, value);
        }

        /// <summary>
        ///     Tritt ein, wenn die Auswahl ändert.
        /// </summary>
        /// <value>
        ///     The selection changed.
        /// </value>
        public event EventHandler? SelectionChanged;

        /// <summary>
        ///     Tritt ein, wenn sich der Schaltermodus ändert.
        /// </summary>
        /// <value>
        ///     The mode changed.
        /// </value>
        public event RoutedEventHandler ModeChanged
        {
            add => AddHandler(ModeChangedEvent, value);
            remove => RemoveHandler(ModeChangedEvent, value);
        }

        /// <summary>
        ///     Schaltet den Artikel frei.
        /// </summary>
        void IUICheckSelectedDropDownItem.CheckItem(object? item)
        {
            // The entry's command runs only for a choice made from the open list, or with Enter
            // pressed while focus is inside. Selections made in code do not run it.
            if (_ItemsContainer.IsDropDownOpen || (_ItemsContainer.IsKeyboardFocusWithin && Keyboard.IsKeyDown(Key.Enter)))
            {
                IsChecked = true;
                DropDownHelper.ThrowItemCommand(item as IUIDropDownItem);
                _ItemsContainer.IsDropDownOpen = false;
            }
        }

        /// <summary>
        ///     Bool-Wert ob ein <see cref="IUIToolBarRadioGroup"/> aktuell inline verwendet wird.
        /// </summary>
        internal bool _ToolBarOverride;

        private const string _COMBO_BOX_TEMPLATE_NAME = "PART_ItemContainer";

        /// <summary>
        ///  Das <see cref="ComboBox"/> für die Template
        /// </summary>
        private ComboBox? _ItemsContainer;

        private bool _IsTemplateApplied;
        private bool _UpdateInternally;
        private bool _WasFocusedBeforeDropDownOpened;
        private bool _IgnoreKeyUp;

        private IUIDropDownItem? _DeferredSelectedItem;
        private int? _DeferredSelectedIndex;

        private List<IUIDropDownItem>? _CachedItems;
        #region Properties

        /// <summary>
        ///     Ruft die ausgewählte Indexposition der Optionsschaltfläche ab oder legt sie fest.
        /// </summary>
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        ///     Ruft den Modus ab oder legt ihn fest.
        /// </summary>
        public Enumerations.EDropDownButtonMode Mode
        {
            get => (Enumerations.EDropDownButtonMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        #endregion

        /// <summary>
        ///     Legt den für <see cref="ModeProperty" /> angegebenen Wert fest, der auf <see cref="DependencyObject" />
        ///     angewendet werden soll, auf den der verwendete <see cref="DependencyProperty" />-Bezeichner verweist.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetMode(UIElement element, Enumerations.EDropDownButtonMode value)
        {
            if (element is null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            element.SetValue(ModeProperty, value);
        }
        /// <summary>
        ///     Gibt den Wert zurück, der durch den aktuellen Wert <see cref="ModeProperty" /> festgelegt ist, welche der Wert von
        ///     <see cref="DependencyObject" /> sein kann, der durch den verwendeten eindeutigen
        ///     <see cref="DependencyProperty" />-Bezeichner verwiesen wird.
        /// </summary>
        /// <returns>
        ///     Der angegebene Wert der zugehörigen Eigenschaft.
        /// </returns>
        /// <param name="element">The element.</param>
        public static Enumerations.EDropDownButtonMode GetMode(UIElement element)
        {
            if (element is null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            return (Enumerations.EDropDownButtonMode)element.GetValue(ModeProperty);
        }
        #endregion

        #endregion

        #region Additional Interface implementations

        /// <summary>
        ///     Ruft ab oder legt fest, ob die Checkbox spezifischen Eigenschaften auf true gesetzt sind.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        bool IUIToolBarDropDownToggleButtonItem.IsChecked
        {
            get => IsChecked ?? false;
            set => IsChecked = value;
        }

        /// <summary>
        ///  Ruft die Gruppe der Artikel ab.
        /// </summary>
        /// <value>
        ///     The group.
        /// </value>
        string IUIToolBarDropDownRadioButtonItem.GroupName => GroupName;

        /// <summary>
        ///  Die Items
        /// </summary>
        IEnumerable<IUIDropDownItem> IUIToolBarDropDownBaseItem.Items => Items.Cast<IUIDropDownItem>();
        private IUIDropDownItem? FocusedItem
        {
            get
            {
                if (_ItemsContainer is not null)
                {
                    foreach (IUIDropDownItem item in _ItemsContainer.Items)
                    {
                        DependencyObject container = _ItemsContainer.ItemContainerGenerator.ContainerFromItem(item);

                        if (container is UIDropDownItem childDropDownButton && childDropDownButton.IsFocused == true)
                        {
                            return item;
                        }
                    }
                }

                return null;
            }
        }

        #region IUIItem

        /// <summary>
        ///     <see cref="IUIItem.ToolTip" />
        /// </summary>
        object? IUIItem.ToolTip => ToolTip;

        /// <summary>
        ///     <see cref="IUIItem.IsEnabled" />
        /// </summary>
        bool IUIItem.IsEnabled
        {
            get => IsEnabled;
            set => IsEnabled = value;
        }

        #endregion

        #region IUIHideableItem

        /// <summary>
        ///     <see cref="IUIHideableItem.IsHidden" />
        /// </summary>
        bool IUIHideableItem.IsHidden
        {
            get => Visibility != Visibility.Visible;
            set => Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        ///     Der Dienst für schwache Ereignis-Listener.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private IUIWeakEventListenerServiceExt ListenerService { get; }

        #endregion

        /// <summary>
        ///  Der Handler für die Ereignisse der Elementquelle.
        /// </summary>
        private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIDropDownItem>>? _ItemsSourceEventsHandler;
        #endregion
    }
}
