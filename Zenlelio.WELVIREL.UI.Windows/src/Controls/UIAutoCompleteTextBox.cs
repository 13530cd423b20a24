/*
 * A text box that suggests entries from its Items list in a popup list as the user types. Items
 * can be filled directly or mirrored from ItemsSource through that source's change notifications,
 * and additions to Items are copied into the template's selection list, buffered until the control
 * has loaded. Key presses mark text changes as typing. OnTextChanged then calls SearchEntry, which
 * filters Items by SearchMode or a custom SearchMethod, shows the matches and opens the popup, or
 * closes the popup when nothing matches. Keyboard and mouse handlers move focus between the text
 * box and the list and write a chosen entry back into Text, and each closing of the popup restores
 * the full list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represent a text box containing auto completion functions.
    /// </summary>
    [ContentProperty("Items")]
    [DefaultProperty(nameof(Items))]
    [TemplatePart(Name = _SELECTION_PANEL_NAME, Type = typeof(Popup))]
    [TemplatePart(Name = _SELECTION_LIST_NAME, Type = typeof(ListBox))]
    [TemplatePart(Name = _STYLE_SPECIFIC_POPUP_HEIGHT_OFFSET_NAME, Type = typeof(double))]
    public class UIAutoCompleteTextBox : UITextBox
    {
        #region Section: Variables

        private const string _SELECTION_PANEL_NAME = "PART_SelectionPanel";
        private const string _SELECTION_LIST_NAME = "PART_SelectionList";
        /// <summary>
        /// Key looked up in the application resources in OnApplyTemplate; the value is the extra
        /// height added below the visible entries in SetSelectionListHeight.
        /// </summary>
        private const string _STYLE_SPECIFIC_POPUP_HEIGHT_OFFSET_NAME = "PART_StyleSpecificPopupHeightOffset";
        /// <summary>
        /// Coercion lock for IsSearching: while true, the coerce callback keeps the current value,
        /// so the property changes only through SetIsSearching, which clears the lock around its
        /// own write.
        /// </summary>
        private bool _IsSearchingLocked;
        /// <summary>
        /// Set by a preview key-down for any key except Down and F4 and cleared at preview key-up.
        /// OnTextChanged searches only while it is set, so text that changes outside a key press,
        /// such as a mouse pick from the list, does not start a search.
        /// </summary>
        private bool _IsUserInput;
        private UIListBox _SelectionList;
        /// <summary>
        /// Entries that AddEntry receives before the control has loaded wait here until OnLoaded
        /// moves them into the selection list.
        /// </summary>
        private List<string> _InitialEntryList;
        /// <summary>
        /// Text set before loading; OnLoaded searches it once without opening the popup.
        /// </summary>
        private string _InitialText;
        private double _StyleSpecificPopupHeightOffset;

        #endregion

        #region Section: Public properties

        /// <summary>
        /// Gets or sets a value that indicates whether the selection panel is open or not.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets or sets a value that indicates whether the selection panel is open or not.")]
        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        /// <summary>
        /// Gets a value that indicates whether the selection panel is in search mode or not.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets a value that indicates whether the selection panel is in search mode or not.")]
        public bool IsSearching
        {
            get => (bool)GetValue(IsSearchingProperty);
            // Every write through this setter throws; the value changes only through
            // SetIsSearching.
            set => throw new Exception("An attempt to modify read-only property IsValueChanging");
        }

        /// <summary>
        /// Gets the entry list.
        /// </summary>
        public ObservableCollection<string> Items { get; private set; }

        /// <summary>
        /// Gets or sets the used items source.
        /// </summary>
        public IEnumerable<string> ItemsSource { get => (IEnumerable<string>)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary>
        /// Gets or sets the text search mode.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets or sets the text search mode.")]
        public Func<string, IList<string>> SearchMethod { get => (Func<string, IList<string>>)GetValue(SearchMethodProperty); set => SetValue(SearchMethodProperty, value); }

        /// <summary>
        /// Gets or sets the text search mode.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets or sets the text search mode.")]
        public ESearchTextMode SearchMode { get => (ESearchTextMode)GetValue(SearchModeProperty); set => SetValue(SearchModeProperty, value); }

        /// <summary>
        /// Gets or sets the number of visible entries in the selection area.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets or sets the number of visible entries in the selection area.")]
        public int VisibleItems { get => (int)GetValue(VisibleItemsProperty); set => SetValue(VisibleItemsProperty, value); }

        #endregion

        #region Section: Structures / Enumerations

        public enum LayerDropDownActive
        {
            BgFill
        }
        public enum LayerDropDownDefault
        {
            BgFill,
            BgStroke,
            Txt
        }

        #endregion

        #region Section: Constructors / Destructor

        /// <summary>
        /// Creates a new instance of the text box type.
        /// </summary>
        public UIAutoCompleteTextBox()
        {
            Items = new ObservableCollection<string>();
            // OnLoaded can also be called from OnApplyTemplate when the template arrives after the
            // control has loaded.
            Loaded += OnLoaded;
            TextChanged += OnTextChanged;
            // Setup creates the Items instance that stays in use and subscribes to its changes, so
            // it runs after the assignment above.
            Setup();
        }

        #endregion

        #region Section: Public methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // In design mode the template parts are not looked up, so the designer never reaches
            // the missing-part exception.
            if (DesignerProperties.GetIsInDesignMode(this) == true)
            { return; }
            // The selection list must be a UIListBox; GetTemplateChild<T> throws when it is
            // missing or of another type.
            _SelectionList = this.GetTemplateChild<UIListBox>(_SELECTION_LIST_NAME);
            // The offset comes from the application-wide resources under the same key, and the
            // resource must be a double for the cast to succeed.
            _StyleSpecificPopupHeightOffset = (double)Application.Current.Resources[_STYLE_SPECIFIC_POPUP_HEIGHT_OFFSET_NAME];
            // If the template is applied after loading, the load steps run now against the new
            // list.
            if (IsLoaded)
            { OnLoaded(this, null); }
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            switch (e.Key)
            {
                case Key.Down:
                    // Down enters the list only when the popup is open and nothing is selected
                    // yet, focusing the list and selecting its first entry; otherwise the key is
                    // left to normal handling.
                    if (IsPopupOpen && _SelectionList.SelectedIndex == -1)
                    {
                        Keyboard.Focus(_SelectionList);
                        _SelectionList.SelectedIndex = 0;
                    }
                    break;
                // F4 on a closed popup opens it, filters by the current text and focuses the list.
                // SearchEntry closes the popup again when nothing matches.
                case Key.F4:
                    if (IsPopupOpen)
                        SetSelectionListFocus();
                    else
                    {
                        SetValue(IsPopupOpenProperty, true);
                        SearchEntry(Text);
                        SetSelectionListFocus();
                    }
                    break;
                default:
                    _IsUserInput = true;
                    break;
            }
        }
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Clearing the flag here limits the typing mark to text changes raised between a key's
            // down and up.
            _IsUserInput = false;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.Key)
            {
                case Key.Return:
                    // Return commits the highlighted entry only while the popup is open and an
                    // entry is selected.
                    if (IsPopupOpen && _SelectionList.SelectedItem != null)
                        SelectEntry();
                    break;
                case Key.Escape:
                    // Escape selects the entry equal to the current text, if there is one, then
                    // closes the popup and returns focus with the whole text selected.
                    SetSelectionListEntry();
                    if (IsPopupOpen)
                        IsPopupOpen = false;
                    ResetFocus();
                    break;
            }
        }

        #endregion

        #region Section: Private methods

        private void SetIsSearching(bool value)
        {
            _IsSearchingLocked = false;
            SetValue(IsSearchingProperty, value);
            _IsSearchingLocked = true;
        }

        /// <summary>
        /// Typed lookup of a template part; it throws the template-key exception instead of
        /// returning null.
        /// </summary>
        private T GetTemplateChild<T>(string controlName) where T : FrameworkElement
        {
            if (!(GetTemplateChild(controlName) is T templateChild))
                // Generate exception, if the template part is not from type T
                throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T));
            return templateChild;
        }

        /// <summary>
        /// Moves the change subscription from the old source to the new one, then replays a Reset
        /// so Items is rebuilt from the new source.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable<string> newValue, IEnumerable<string> oldValue)
        {
            if (oldValue is INotifyCollectionChanged itemsSourceOldCollectionSource)
                itemsSourceOldCollectionSource.CollectionChanged -= OnItemsSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged itemsSourceNewCollectionSource)
                itemsSourceNewCollectionSource.CollectionChanged += OnItemsSourceCollectionChanged;
            OnItemsSourceCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Notifications are mirrored only while ItemsSource is an IList; otherwise Items is
            // left as it is.
            if (ItemsSource is IList sourceItems)
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        AddItems(args.NewItems, args.NewStartingIndex);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        RemoveItems(args.OldItems, args.OldStartingIndex);
                        break;
                    case NotifyCollectionChangedAction.Move:
                        MoveItems(args.NewItems, args.OldStartingIndex, args.NewStartingIndex);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        ReplaceItems(args.OldItems, args.NewItems, args.NewStartingIndex);
                        break;
                    default:
                        ResetItems();
                        break;
                }
        }

        private void Setup()
        {
            _InitialEntryList = new List<string>();
            Items = new ObservableCollection<string>();
            Items.CollectionChanged += SelectionEntriesOnCollectionChanged;
        }

        /// <summary>
        /// A negative VisibleItems removes the height limit. Otherwise the height is VisibleItems
        /// times the list's ItemStepSize plus an offset, clamped at 0. With the default of 5
        /// visible items, a step of 20 and a style offset of 4, that gives 104; with useOffset the
        /// offset is Math.Ceiling(20 / 2) = 10, giving 110. Before loading, nothing is changed.
        /// </summary>
        private void SetSelectionListHeight(bool useOffset = false)
        {
            if (!IsLoaded)
                return;
            if (VisibleItems < 0)
                _SelectionList.MaxHeight = double.PositiveInfinity;
            else
            {
                var step = _SelectionList.ItemStepSize;
                var offset = useOffset? Math.Ceiling(step / 2) : _StyleSpecificPopupHeightOffset;
                var height = VisibleItems * step + offset;
                _SelectionList.MaxHeight = height < 0 ? 0 : height;
            }
        }

        /// <summary>
        /// A known index inserts the items at consecutive positions, so ["x","y"] at index 2 land
        /// at 2 and 3. An index of -1 appends them in order, and an empty list does nothing.
        /// </summary>
        private void AddItems(IList newItems, int newStartingIndex)
        {
            if (newItems == null)
                return;
            if (newItems.Count > 0)
            {
                if (newStartingIndex > -1)
                {
                    var insertIndex = newStartingIndex;
                    foreach (string i in newItems)
                        Items.Insert(insertIndex++, i);
                }
                else
                {
                    foreach (string i in newItems)
                        Items.Add(i);
                }
            }
        }
        /// <summary>
        /// With an index, the same position is removed once per old item because later items shift
        /// down: two items at index 1 mean RemoveAt(1) twice, stopping early if the index reaches
        /// the end. Without an index, each value's first equal occurrence is removed.
        /// </summary>
        private void RemoveItems(IList oldItems, int oldStartingIndex)
        {
            if (oldItems == null)
                return;
            if (oldItems.Count > 0)
            {
                if (oldStartingIndex > -1)
                    for (var i = 0; i < oldItems.Count && oldStartingIndex < Items.Count; i++)
                        Items.RemoveAt(oldStartingIndex);
                else
                {
                    foreach (string i in oldItems)
                        Items.Remove(i);
                }
            }
        }
        /// <summary>
        /// A move is a removal at the old index followed by an insert at the new one; for example,
        /// "c" moved from 2 to 0 is removed at 2 and inserted at 0.
        /// </summary>
        private void MoveItems(IList items, int oldStartingIndex, int newStartingIndex)
        {
            if (items == null)
                return;
            if (items.Count > 0)
            {
                RemoveItems(items, oldStartingIndex);
                AddItems(items, newStartingIndex);
            }
        }
        /// <summary>
        /// The same index is used for both the removal and the insert, so replaced items keep their
        /// position. The method does nothing if either list is null.
        /// </summary>
        private void ReplaceItems(IList oldItems, IList newItems, int startingIndex)
        {
            if (oldItems == null || newItems == null)
                return;
            if (oldItems.Count > 0)
                RemoveItems(oldItems, startingIndex);
            if (newItems.Count > 0)
                AddItems(newItems, startingIndex);
        }
        /// <summary>
        /// Rebuilds Items as a full copy of ItemsSource appended in source order.
        /// </summary>
        private void ResetItems()
        {
            if (Items.Count > 0)
                Items.Clear();
            AddItems(ItemsSource.ToList(), -1);
        }

        /// <summary>
        /// Fills the selection list with matches for typedText and opens the popup unless openList
        /// is false. OnLoaded passes false to fill the list without showing it.
        /// </summary>
        private void SearchEntry(string typedText, bool openList = true)
        {
            var formattedText = typedText;
            // Only the Contains modes lowercase the typed text; the StartsWith modes instead pass
            // ignoreCase to a culture-aware StartsWith, whose null culture means the current
            // culture. Example: Items ["Apple","apricot","Banana"] with StartsWithIgnoreCase and
            // "ap" give "Apple" and "apricot"; ContainsIgnoreCase and "AN" become "an" and give
            // "Banana".
            var isStartSearch = SearchMode == ESearchTextMode.StartsWith || SearchMode == ESearchTextMode.StartsWithIgnoreCase;
            var ignoreCase = SearchMode == ESearchTextMode.ContainsIgnoreCase || SearchMode == ESearchTextMode.StartsWithIgnoreCase;
            if (!isStartSearch && ignoreCase)
                formattedText = typedText.ToLower(CultureInfo.CurrentCulture);
            // IsSearching is true only while the filter below runs, since the search is
            // synchronous.
            SetIsSearching(true);
            IList<string> searchedEntries;
            // A custom SearchMethod receives the raw typed text, and SearchMode is then not used.
            if (SearchMethod != null)
                searchedEntries = SearchMethod(typedText);
            else
                searchedEntries = isStartSearch
               ? Items.Where(item => item.StartsWith(formattedText, ignoreCase, null)).ToList()
               : Items.Where(item => ignoreCase ? item.ToLower(CultureInfo.CurrentCulture).Contains(formattedText, StringComparison.CurrentCulture) : item.Contains(formattedText, StringComparison.CurrentCulture)).ToList();
            SetIsSearching(false);
            // No matches restore the full list and close the popup through ResetControl.
            if (searchedEntries.Count == 0)
            { ResetControl(); return; }
            ResetEntries(searchedEntries);
            if (openList && !IsPopupOpen)
                SetValue(IsPopupOpenProperty, true);
        }

        /// <summary>
        /// Appends to the end of the displayed list; before loading, the entry goes into the buffer
        /// instead.
        /// </summary>
        private void AddEntry(string entry)
        {
            if (!IsLoaded)
                _InitialEntryList.Add(entry);
            else
                _SelectionList.Items.Add(entry);
        }
        /// <summary>
        /// Without an argument, the list is refilled from the whole Items collection.
        /// </summary>
        private void ResetEntries(IList<string> entries = null)
        {
            _SelectionList.Items.Clear();
            if (entries == null)
                entries = Items;
            foreach (var entry in entries)
                AddEntry(entry);
        }

        private void ResetControl()
        {
            ResetEntries();
            if (IsPopupOpen)
                IsPopupOpen = false;
        }
        /// <summary>
        /// A missing or non-string selection writes an empty Text. Closing the popup then restores
        /// the full list through OnIsPopupOpenChanged.
        /// </summary>
        private void SelectEntry()
        {
            var entry = _SelectionList.SelectedItem as string;
            SetValue(TextBox.TextProperty, string.IsNullOrEmpty(entry) ? string.Empty : entry);
            SetValue(IsPopupOpenProperty, false);
        }
        private void SetSelectionListEntry()
        {
            // The match is exact and case-sensitive under the current culture; without a match,
            // the list selection is left as it was.
            var entry = Items.FirstOrDefault(item => item.Equals(Text, StringComparison.CurrentCulture));
            if (entry != null)
                _SelectionList.SelectedItem = entry;
        }
        private void SetSelectionListFocus()
        {
            // The container is null when nothing is selected or no container has been generated
            // for the item, and focus then falls back to the list itself.
            var selectedItem = _SelectionList.ItemContainerGenerator.ContainerFromItem(_SelectionList.SelectedItem) as UIElement;
            Keyboard.Focus(selectedItem ?? _SelectionList);
        }
        private void ResetFocus(bool selectAll = true)
        {
            Keyboard.Focus(this);
            if (selectAll)
                SelectAll();
        }

        #endregion

        #region Section: Event handling methods

        private static void OnIsPopupOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Closing restores the full Items list, so the next opening starts unfiltered.
            if ((bool)e.NewValue == false)
                ((UIAutoCompleteTextBox)d).ResetEntries();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoaded)
            { _InitialText = Text; return; }
            // Empty text, or an event reporting no changes, shows all entries and closes the
            // popup.
            if (Text.Length == 0 || e.Changes.Count < 1)
                ResetControl();
            else if (_IsUserInput)
            {
                SearchEntry(Text);
                _SelectionList.InvalidateVisual();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_SelectionList != null)
            {
                SetSelectionListHeight();
                _SelectionList.PreviewKeyDown += SelectionListOnPreviewKeyDown;
                _SelectionList.MouseLeftButtonUp += SelectionListOnMouseLeftButtonUp;
                // Clears the ControlGroup flag from the selection list's layout area setting.
                UISettings.SetLayoutArea(_SelectionList, UISettings.GetLayoutArea(_SelectionList).ResetFlags(Enumerations.EUILayoutAreaType.ControlGroup));
            }
            // Text set before loading is searched now: the caret moves to the end and focus is
            // taken without selecting the text. Buffered entries are dropped because the search
            // has already filled the list.
            if (!string.IsNullOrEmpty(_InitialText))
            {
                CaretIndex = Text.Length;
                ResetFocus(false);
                SearchEntry(_InitialText, false);
                _InitialText = string.Empty;
                _InitialEntryList.Clear();
            }
            // Without initial text, entries buffered before loading are moved into the list.
            if (_SelectionList == null || _InitialEntryList.Count == 0)
                return;
            foreach (var item in _InitialEntryList)
                _SelectionList.Items.Add(item);
            _InitialEntryList.Clear();
        }

        /// <summary>
        /// Only Add and Reset reach the list here; each Add from Add or Insert carries one item. A
        /// Reset carries no NewItems, so ResetEntries refills the list from the whole of Items.
        /// </summary>
        private void SelectionEntriesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddEntry((string)e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetEntries(e.NewItems as IList<string>);
                    break;
            }
        }
        /// <summary>
        /// Tab and Return pick the entry and refocus the text box with its text selected, and the
        /// key is marked handled. Arrow and numpad navigation keys stay with the list. Any other
        /// key returns focus to the text box without selecting its text.
        /// </summary>
        private void SelectionListOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    if (IsPopupOpen)
                    { SelectEntry(); ResetFocus(); }
                    e.Handled = true;
                    break;
                case Key.Up:
                case Key.Down:
                case Key.NumPad2:
                case Key.NumPad8:
                    break;
                default:
                    ResetFocus(false);
                    break;
            }
        }

        /// <summary>
        /// Commits only when the ListBoxItem that FindAncestor returns for the element under the
        /// mouse is the container of the selected entry, so a release elsewhere in the list picks
        /// nothing.
        /// </summary>
        private void SelectionListOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var listItem = ExtendedVisualTreeHelper.FindAncestor<ListBoxItem>(Mouse.DirectlyOver as UIElement);
            var selectedEntry = _SelectionList.SelectedItem;
            DependencyObject selectedEntryContainer = null;
            if (selectedEntry != null)
                selectedEntryContainer = _SelectionList.ItemContainerGenerator.ContainerFromItem(selectedEntry);
            if (selectedEntryContainer != null && listItem == selectedEntryContainer)
            {
                SelectEntry();
                SetValue(IsPopupOpenProperty, false);
                ResetFocus();
            }
        }

        #endregion

        #region Section: Dependency properties

        /// <summary>
        /// Identifies the <see cref="IsPopupOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
        "IsPopupOpen", typeof(bool), typeof(UIAutoCompleteTextBox), new PropertyMetadata(false,
        OnIsPopupOpenChanged));

        /// <summary>
        /// Identifies the <see cref="IsSearching"/> dependency property.
        /// </summary>
        private static readonly DependencyProperty IsSearchingProperty = DependencyProperty.Register(
            nameof(IsSearching),
            typeof(bool),
            typeof(UIAutoCompleteTextBox),
            new FrameworkPropertyMetadata(
                default(bool),
                default(PropertyChangedCallback),
                (d, value) => ((UIAutoCompleteTextBox)d)._IsSearchingLocked ? ((UIAutoCompleteTextBox)d).IsSearching : value
            )
        );

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable<string>), typeof(UIAutoCompleteTextBox), new FrameworkPropertyMetadata(
                default(IEnumerable<string>),
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) => ((UIAutoCompleteTextBox)d).OnItemsSourceChanged((IEnumerable<string>)e.NewValue, (IEnumerable<string>)e.OldValue)
            )
        );

        /// <summary>
        /// Identifies the <see cref="SearchMethod"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchMethodProperty = DependencyProperty.Register(
            nameof(SearchMethod), typeof(Func<string, IList<string>>), typeof(UIAutoCompleteTextBox)
        );

        /// <summary>
        /// Identifies the <see cref="SearchMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchModeProperty = DependencyProperty.Register(
            nameof(SearchMode), typeof(ESearchTextMode), typeof(UIAutoCompleteTextBox), new PropertyMetadata(ESearchTextMode.StartsWith)
        );

        /// <summary>
        /// Identifies the <see cref="VisibleItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleItemsProperty =
            DependencyProperty.Register(
                nameof(VisibleItems),
                typeof(int),
                typeof(UIAutoCompleteTextBox),
                new FrameworkPropertyMetadata(
                    5,
                    (d, e) => ((UIAutoCompleteTextBox)d).SetSelectionListHeight()
                )
            );

        #endregion
    }
}
