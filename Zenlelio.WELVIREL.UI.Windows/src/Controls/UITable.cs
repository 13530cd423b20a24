using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Point = System.Windows.Point;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	[TemplatePart(Name = "PART_DataGrid", Type = typeof(DataGrid))]
	[TemplatePart(Name = "PART_ExpanderControl", Type = typeof(ToggleButton))]
	public partial class UITable : Control, IDisposable
	{
		#region Fields

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_DATAGRID = "UITableDataGrid";

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_ITEM = "UITableItem";

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_CELLITEM = "Control";

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_HEADER = "UITableColumnHeader";

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_EXPANDER = "UITableExpander";

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_HEADER_LEFT_THUMB = "HeaderLeftThumb";

		/// <summary>
		/// For Testing Only
		/// </summary>
		public const string AUTOMATIONID_HEADER_RIGHT_THUMB = "HeaderRightThumb";

		/// <summary>
		/// Separates the item part from the column part in cell automation ids. Changing it changes
		/// every id that UI tests look up.
		/// </summary>
		internal const string AUTOMATIONID_SEP = ";";

		// The name of the DataGrid TemplatePart
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string DataGridName = "PART_DataGrid";

		// The name of the expander TemplatePart
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string ExpanderControlName = "PART_ExpanderControl";

		/// <summary>
		/// Assigned in the static constructor. Hidden from the editor because it is meant for
		/// control templates only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly ComponentResourceKey DefaultEUIColorsLeftLabelTemplateKey;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly ComponentResourceKey DefaultEUITableRowColorsLeftLabelTemplateKey;

		// Internal used
		internal static TimeSpan _DefaultReleaseResourcesDelay = new TimeSpan(0, 0, 0, 0, 10);

		/// <summary>
		/// Indicates whether control is in DesignMode or not.
		/// </summary>
		private readonly bool _IsInDesignMode;

		/// <summary>
		/// Indicates whether this control is current drag source or not.
		/// </summary>
		private bool _IsDragSource;

		/// <summary>
		/// Weak listeners on the grid's items, so the grid's collections do not keep this control
		/// alive.
		/// </summary>
		private readonly IUIWeakPropertyEventListeners _LastDataGridItems;

		/// <summary>
		/// Each listener below watches one bound collection. They are created once, since the
		/// fields are readonly, and are re-pointed when the matching property changes.
		/// </summary>
		private readonly IUIWeakEnumerableEventListener _ItemsSourceListener;
		private readonly IUIWeakEnumerableEventListener _SelectedItemsListener;
		private readonly IUIWeakEnumerableEventListener _HighlightedItemsListener;
		private readonly IUIWeakEnumerableEventListener _SeparatedItemsListener;
		private readonly IUIWeakEnumerableEventListener _AdditionalHoveredItemsListener;

		/// <summary>
		/// Listens to the column collection so the column menu and width tracking stay in step with
		/// it.
		/// </summary>
		private readonly IUIWeakEnumerableEventListener _DataColumnItemsListener;

		/// <summary>
		/// Last mouse position used for auto-scrolling while dragging. Null means no auto-scroll is
		/// pending.
		/// </summary>
		private Point? _AutoScrollMousePosition;

		/// <summary>
		/// Time of the last auto-scroll step, used to pace repeated scrolling.
		/// </summary>
		private DateTime _LastScrollTime;

		/// <summary>
		/// The DataGrid template instance
		/// </summary>
		private DataGrid _DataGrid;

		/// <summary>
		/// Scroll viewer inside the grid template. It is null until the template is applied.
		/// </summary>
		private ScrollViewer _ScrollViewer;

		/// <summary>
		/// Defines Contect Menu for columns Header Area.
		/// </summary>
		private ContextMenu _ColumnHeaderAreaContextMenu;

		/// <summary>
		/// Used to display item relations and expand/collpse items according the children 
		/// </summary>
		private IBindingInfo _HierarchicalPropertyPath;

		/// <summary>
		/// Calculates IsExpanded property. Need beginning of item name path
		/// </summary>
		private IBindingInfo _IsExpandedPropertyPath;

		/// <summary>
		/// Calculates ExpandMode property.  Only one way binding
		/// </summary>
		private IBindingInfo _ExpandModePropertyPath;

		/// <summary>
		/// Calculates ExpanderVisibility. Only one way binding.
		/// </summary>
		private IBindingInfo _ExpanderVisibilityPropertyPath;
		/// <summary>
		/// Map column with context menuItem. It helps to manupulate by column Visibility.
		/// </summary>
		private Dictionary<DataGridColumn, MenuItem> _ColumnContextMenuItemMap;

		/// <summary>
		/// Map menu item with column. For fast check IsChecked property.
		/// </summary>
		private Dictionary<MenuItem, DataGridColumn> _ContextMenuItemColumnMap;

		/// <summary>
		/// Runtime columns width as absolute values for save settings or compare with preliminary values.
		/// </summary>
		private Dictionary<DataGridColumn, DataGridLength> _ColumnAbsoluteWidths;

		/// <summary>
		/// used to setup columns' visibility.
		/// </summary>
		private List<UITableColumn> _AutoGeneratedColumnsInitialization;

		/// <summary>
		/// The old SelectedItems collection is held weakly so that unsubscribing from it does not
		/// keep it alive.
		/// </summary>
		private WeakReference<INotifyCollectionChanged> _OldSelectedItemsReference;

		/// <summary>
		/// The flags below are re-entrancy guards. Each one is set while the control itself pushes
		/// a change, so the matching change handler ignores the echo instead of looping.
		/// </summary>
		private bool _IsDataGridSelectionLocked;

		private bool _IsItemSelectionLocked;

		// used to lock dependency property while SelectionChanged
		private bool _IsItemsSelectionLocked;

		private bool _IsItemsHighlightLocked;

		private bool _IsItemsAdditionalHovered;

		private bool _IsItemsSeparatorsLocked;

		/// <summary>
		/// Set while settings are being applied or saved, so that width, visibility and sort
		/// notifications do not rewrite Settings in the middle of the operation.
		/// </summary>
		private bool _IsSettingsLocked;

		/// <summary>
		/// Previous selected item, kept so a selection change can be compared against it.
		/// </summary>
		private object _PrevSelectedItem;

		/// <summary>
		/// Set when the control itself changes IsInEditMode, so the property callback can tell
		/// internal changes from external ones.
		/// </summary>
		private bool _InternalSetIsInEditMode;

		/// <summary>
		/// Button of the last mouse-up on the grid. Null when none is pending.
		/// </summary>
		private MouseButton? _DataGridMouseUp;

		private DataGridColumnHeader _CurrentColumnHeader;

		private DataGridCellInfo _CurrentCell;

		/// <summary>
		/// Per-column property watchers. Each one must be detached when its column goes away or
		/// when the control is disposed.
		/// </summary>
		private readonly IList<DependencyPropertyChangedNotifier<DataGridColumn, double>> _WidthNotifiers;

		private readonly IList<DependencyPropertyChangedNotifier<DataGridColumn, Visibility>> _VisibilityNotifiers;

		private readonly IList<DependencyPropertyChangedNotifier<UITableColumn, ListSortDirection?>> _SortNotifiers;

		/// <summary>
		/// Parsed form of the Settings string.
		/// </summary>
		private XmlDocument _SettingsDocument;

		/// <summary>
		/// These hold a value assigned before the template exists. It is applied once the grid is
		/// available.
		/// </summary>
		private UITableHeadersVisibility? _HeadersVisibilityDeferredInitialize;

		private EUITableGridLinesVisibility? _GridLinesVisibilityDeferredInitialize;

		/// <summary>
		/// The load-state flags are kept apart: a control can be loaded, unloaded and loaded again,
		/// while the first-time path runs once.
		/// </summary>
		private bool _IsLoaded;

		private bool _IsFirstTimeLoaded;

		private bool _IsTemplateApplied;

		/// <summary>
		/// The timer delays cleanup after unload. The weak references keep the previous selection
		/// without holding it alive, so it can be restored if the control is loaded again before
		/// cleanup.
		/// </summary>
		private Timer _UnloadTimer;
		private WeakReference _UnloadedSelectedItem;
		private List<WeakReference> _UnloadedSelectedItems;

		/// <summary>
		/// Suppresses item visibility updates while a batch change is in progress.
		/// </summary>
		private bool _LockUpdateItemVisibility;

		/// <summary>
		/// True while selection comes from the keyboard rather than the mouse.
		/// </summary>
		private bool _IsKeyboardNavigation;

		// For sorting
		private ListCollectionView _SortedDataGridItems;

		/// <summary>
		/// Column currently sorted by. Null when the table is unsorted.
		/// </summary>
		private UITableColumn _SortColumn;
		/// <summary>
		/// Command and selector objects are created once per instance.
		/// </summary>
		private readonly ICommand<UITableColumn> _SortCommand;
		private readonly IUITableSelector _TableSelector;

		// !!! Do not forget add statements to InitializeDependencyProperties() and Dispose(bool) !!!
		public static readonly DependencyProperty AdditionalHoveredItemsProperty;
		/// <summary>
		/// Each field is registered in InitializeDependencyProperties and released in
		/// Dispose(bool), as the note above requires.
		/// </summary>
		public static readonly DependencyProperty AlternationCountProperty;
		public static readonly DependencyProperty AreRowDetailsFrozenProperty;
		public static readonly DependencyProperty AutoGeneratedColumnsCustomizerProperty;
		public static readonly DependencyProperty AutomaticallyBringIntoViewSelectedItemsProperty;
		public static readonly DependencyProperty BorderModeProperty;
		public static readonly DependencyProperty CanUserReorderColumnsProperty;
		public static readonly DependencyProperty CanUserResizeColumnsProperty;
		public static readonly DependencyProperty CanUserResizeRowsProperty;
		public static readonly DependencyProperty ColumnHeaderStyleProperty;
		public static readonly DependencyProperty CurrentEditCellProperty;
		public static readonly DependencyProperty EmptyLabelProperty;
		public static readonly DependencyProperty FrozenColumnCountProperty;
		public static readonly DependencyProperty GridLinesVisibilityProperty;
		public static readonly DependencyProperty HeadersVisibilityProperty;
		public static readonly DependencyProperty HighlightedItemsProperty;
		public static readonly DependencyProperty HoveredItemProperty;
		public static readonly DependencyProperty IsAutoGenerateColumnsProperty;
		public static readonly DependencyProperty IsCellSelectionEnabledProperty;
		public static readonly DependencyProperty IsDragAndDropAllowedProperty;
		public static readonly DependencyProperty IsDraggingProperty;
		public static readonly DependencyProperty IsInEditModeProperty;
		public static readonly DependencyProperty IsItemHighlightedProperty;
		public static readonly DependencyProperty IsItemHoveredProperty;
		public static readonly DependencyProperty IsItemSelectedProperty;
		public static readonly DependencyProperty IsNextSelectedOnReturnProperty;
		public static readonly DependencyProperty IsSelectedItemsChangingProperty;
		/// <summary>
		/// Internal read-only flag. Its change handler clears the drag target's adorner layer.
		/// </summary>
		internal static readonly DependencyProperty IsStandaloneProperty;
		public static readonly DependencyProperty ItemsSourceProperty;
		public static readonly DependencyProperty ModeProperty;
		public static readonly DependencyProperty RowDetailsVisibilityModeProperty;
		public static readonly DependencyProperty SelectedItemProperty;
		public static readonly DependencyProperty SelectedItemsProperty;
		public static readonly DependencyProperty SelectionFilterProperty;
		public static readonly DependencyProperty SelectionModeProperty;
		public static readonly DependencyProperty SeparatedItemsProperty;
		public static readonly DependencyProperty SettingsProperty;
		public static readonly DependencyProperty RowHeightModeProperty;

		#endregion

		/// <summary>
		/// Occurs when the selection changes.
		/// </summary>
		public event EventHandler SelectionChanged;

		#region testing service

		/// <summary>
		/// Returns the automation id of the item at a position in ItemsSource, or an empty string
		/// when there are no item records or no ItemsSource. The index is clamped rather than
		/// rejected: -3 becomes 0, and 7 with 5 recorded items becomes 4.
		/// </summary>
		internal string GetAutomationIdForItemByIndex(int index)
		{
			var retVal = "";
			// The clamp bound is the number of recorded item entries, not the length of
			// ItemsSource, so the two counts are assumed to match.
			var totalItems = _ItemToItemDataDictionary.Count;
			if (totalItems == 0 || ItemsSource == null)
				return retVal;
			if (index < 0)
				index = 0;
			if (index >= totalItems)
				index = totalItems - 1;
			// ItemsSource is walked with a fresh enumerator because IEnumerable has no indexer;
			// reaching position n costs n+1 MoveNext calls.
			var enumerator = ItemsSource.GetEnumerator();
			for (var i = 0; i <= index; i++)
			{
				// The result of MoveNext is not checked. If ItemsSource is shorter than the record
				// count, Current is read past the end.
				enumerator.MoveNext();
			}
			var item = enumerator.Current;
			// An item with no recorded entry, or a null item, yields an empty id instead of
			// throwing.
			if (item != null && _ItemToItemDataDictionary.ContainsKey(item))
				retVal = _ItemToItemDataDictionary[item].AutomationId;
			return retVal;
		}

		/// <summary>
		/// Same lookup as the index version but keyed by the item itself. Null or unknown items
		/// give an empty string.
		/// </summary>
		internal string GetAutomationIdForItem(object item)
		{
			var retVal = "";
			if (item != null && _ItemToItemDataDictionary.ContainsKey(item))
				retVal = _ItemToItemDataDictionary[item].AutomationId;
			return retVal;
		}

		/// <summary>
		/// Builds a cell id as item id, separator, column number, then the cell suffix. For item id
		/// "X" and column 2 the result is "X;2Control".
		/// </summary>
		internal string GetAutomationIdForControlByIndex(int index, int column)
		{
			var baseId = GetAutomationIdForItemByIndex(index);
			// When the item id is empty the result still carries the separator and suffix, for
			// example ";2Control", so callers cannot tell a missing row from the string alone.
			return baseId + AUTOMATIONID_SEP + column + AUTOMATIONID_CELLITEM;
		}

		/// <summary>
		/// Item-based counterpart of the index overload, with the same id format and the same
		/// empty-id behaviour.
		/// </summary>
		internal string GetAutomationIdForControl(object item, int column)
		{
			var baseId = GetAutomationIdForItem(item);
			return baseId + AUTOMATIONID_SEP + column + AUTOMATIONID_CELLITEM;
		}

		#endregion

		/// <summary>
		/// Gets or sets the additional hovered items.
		/// </summary>
		/// <value>The additional hovered items.</value>
		[Category("UI")]
		[Description("additional hovered items collection.")]
		public IEnumerable AdditionalHoveredItems
		{
			get { return (IEnumerable)GetValue(AdditionalHoveredItemsProperty); }
			set { SetValue(AdditionalHoveredItemsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the alternation count.
		/// </summary>
		/// <value>The alternation count.</value>
		[Category("UI")]
		[Description("Gets or sets the number of alternating item containers, which enables alternating containers to have a unique appearance.")]
		public int AlternationCount
		{
			get { return (int)GetValue(AlternationCountProperty); }
			set { SetValue(AlternationCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [are row details frozen].
		/// </summary>
		/// <value><c>true</c> if [are row details frozen]; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates whether the row details can scroll horizontally.")]
		public bool AreRowDetailsFrozen
		{
			get { return (bool)GetValue(AreRowDetailsFrozenProperty); }
			set { SetValue(AreRowDetailsFrozenProperty, value); }
		}

		/// <summary>
		/// Gets or sets the automatic generated UITableColumn customizer.
		/// </summary>
		/// <value>The automatic generated UITableColumn customizer.</value>
		[Category("UI")]
		[Description("Auto-generated UITableColumn customization delegate")]
		public UITableAutoGeneratedColumnsCustomizer AutoGeneratedColumnsCustomizer
		{
			get { return (UITableAutoGeneratedColumnsCustomizer)GetValue(AutoGeneratedColumnsCustomizerProperty); }
			set { SetValue(AutoGeneratedColumnsCustomizerProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [automatically bring into view selected items].
		/// </summary>
		/// <value><c>true</c> if [automatically bring into view]; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates that selected items should be automatically brought into view.")]
		public bool AutomaticallyBringIntoViewSelectedItems
		{
			get { return (bool)GetValue(AutomaticallyBringIntoViewSelectedItemsProperty); }
			set { SetValue(AutomaticallyBringIntoViewSelectedItemsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the border mode.
		/// </summary>
		/// <value>The border mode.</value>
		[Category("UI")]
		[Description("Gets or sets the appropriate layout mode for the outer border")]
		public EUIBorderMode BorderMode
		{
			get { return (EUIBorderMode)GetValue(BorderModeProperty); }
			set { SetValue(BorderModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this table has 'Reorder Columns' functionality.
		/// </summary>
		/// <value><c>true</c> if this table has 'Reorder Columns' functionality; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates whether the user can change the column display order by dragging column headers with the mouse.")]
		public bool CanUserReorderColumns
		{
			get { return (bool)GetValue(CanUserReorderColumnsProperty); }
			set { SetValue(CanUserReorderColumnsProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this table has 'Resize Columns'  functionality;
		/// </summary>
		/// <value>
		///   <c>true</c> if this table has 'Resize Columns'; otherwise, <c>false</c>.
		/// </value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates whether the user can adjust the width of columns by using the mouse.")]
		public bool CanUserResizeColumns
		{
			get { return (bool)GetValue(CanUserResizeColumnsProperty); }
			set { SetValue(CanUserResizeColumnsProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this table has 'Resize Rows' functionality.
		/// </summary>
		/// <value><c>true</c> if this table has 'Resize Rows' functionality; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates whether the user can adjust the height of rows by using the mouse.")]
		public bool CanUserResizeRows
		{
			get { return (bool)GetValue(CanUserResizeRowsProperty); }
			set { SetValue(CanUserResizeRowsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style of the column headers.
		/// </summary>
		/// <value>The style of the column headers.</value>
		[Category("UI")]
		[Description("Gets or sets the style applied to all column headers.")]
		public Style ColumnHeaderStyle
		{
			get { return (Style)GetValue(ColumnHeaderStyleProperty); }
			set { SetValue(ColumnHeaderStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the current edit cell.
		/// </summary>
		/// <value>The current edit cell.</value>
		[Category("UI")]
		[Description("Current cell for editing.")]
		public CurrentEditCellData CurrentEditCell
		{
			get { return (CurrentEditCellData)GetValue(CurrentEditCellProperty); }
			set { SetValue(CurrentEditCellProperty, value); }
		}

		/// <summary>
		/// Gets or sets the empty label.
		/// </summary>
		/// <value>The empty label.</value>
		[Category("UI")]
		[Description("Defines generic label to be shown if Items are empty.")]
		public object EmptyLabel
		{
			get { return GetValue(EmptyLabelProperty); }
			set { SetValue(EmptyLabelProperty, value); }
		}

		/// <summary>
		/// Gets or sets the frozen column count.
		/// </summary>
		/// <value>The frozen column count.</value>
		[Category("UI")]
		[Description("Gets or sets the number of non-scrolling columns.")]
		public int FrozenColumnCount
		{
			get { return (int)GetValue(FrozenColumnCountProperty); }
			set { SetValue(FrozenColumnCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets the grid lines visibility.
		/// </summary>
		/// <value>The grid lines visibility.</value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates which grid lines are shown.")]
		public EUITableGridLinesVisibility GridLinesVisibility
		{
			get { return (EUITableGridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
			set { SetValue(GridLinesVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the headers visibility.
		/// </summary>
		/// <value>The headers visibility.</value>
		[Category("UI")]
		[Description("Defines generic forward label.")]
		public UITableHeadersVisibility HeadersVisibility
		{
			get { return (UITableHeadersVisibility)GetValue(HeadersVisibilityProperty); }
			set { SetValue(HeadersVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the highlighted items.
		/// </summary>
		/// <value>The highlighted items.</value>
		[Category("UI")]
		[Description("Highlighted items collection.")]
		public IEnumerable HighlightedItems
		{
			get { return (IEnumerable)GetValue(HighlightedItemsProperty); }
			set { SetValue(HighlightedItemsProperty, value); }
		}

		/// <summary>
		/// Gets the currently hovered item.
		/// </summary>
		/// <value>The hovered item.</value>
		[Category("UI")]
		[Description("Gets a value that determines whether selection is currently changing or not.")]
		public object HoveredItem
		{
			get { return GetValue(HoveredItemProperty); }
			// Read-only to callers, so any assignment throws. The control writes the value through
			// the dependency property directly.
			set { throw new Exception("An attempt to modify read-only property HoveredItem"); }
		}
		
		/// <summary>
		/// Gets the auto generate columns.
		/// </summary>
		/// <value>The auto generate columns.</value>
		[Category("UI")]
		[Description("Defines are columns created automatically or not.")]
		public bool IsAutoGenerateColumns
		{
			get { return (bool)GetValue(IsAutoGenerateColumnsProperty); }
			set { SetValue(IsAutoGenerateColumnsProperty, value); }
		}

		public bool IsCellSelectionEnabled
		{
			get { return (bool)GetValue(IsCellSelectionEnabledProperty); }
			set { SetValue(IsCellSelectionEnabledProperty, value); }
		}

		public bool IsDragAndDropAllowed
		{
			get { return (bool)GetValue(IsDragAndDropAllowedProperty); }
			set { SetValue(IsDragAndDropAllowedProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is dragging.
		/// </summary>
		/// <value><c>true</c> if this instance is dragging; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Gets a value that determines whether one or more items are currently dragged or not.")]
		public bool IsDragging
		{
			get { return (bool)GetValue(IsDraggingProperty); }
			// Assignment always throws. The value is set internally through the dependency
			// property.
			set { throw new NotSupportedException("An attempt to modify read-only property IsDragging"); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is item editing.
		/// </summary>
		/// <value><c>true</c> if this instance is item editing; otherwise, <c>false</c>.</value>
		public bool? IsInEditMode
		{
			// The value is nullable, so null is a third state besides on and off.
			get { return (bool?)GetValue(IsInEditModeProperty); }
			set { SetValue(IsInEditModeProperty, value); }
		}

		/// <summary>
		/// Gets the is item highlighted.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public static bool GetIsItemHighlighted(DependencyObject element)
		{
			// Attached property read from an element. The cast fails if the property is missing,
			// so it relies on the registered default value.
			return (bool)element.GetValue(IsItemHighlightedProperty);
		}

		/// <summary>
		/// Sets the is item highlighted.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void SetIsItemHighlighted(DependencyObject element, bool value)
		{
			element.SetValue(IsItemHighlightedProperty, value);
		}

		/// <summary>
		/// Gets the is item hovered.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public static bool GetIsItemHovered(DependencyObject element)
		{
			return (bool)element.GetValue(IsItemHoveredProperty);
		}

		/// <summary>
		/// Sets the is item hovered.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void SetIsItemHovered(DependencyObject element, bool value)
		{
			element.SetValue(IsItemHoveredProperty, value);
		}

		/// <summary>
		/// Gets the is item selected.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public static bool GetIsItemSelected(DependencyObject element)
		{
			return (bool)element.GetValue(IsItemSelectedProperty);
		}

		/// <summary>
		/// Sets the is item selected.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void SetIsItemSelected(DependencyObject element, bool value)
		{
			element.SetValue(IsItemSelectedProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether [is next selected on return].
		/// </summary>
		/// <value><c>true</c> if [is next selected on return]; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Defines a value that determines whether next row will be selected on press 'Enter' in EditMode.")]
		public bool IsNextSelectedOnReturn
		{
			get { return (bool)GetValue(IsNextSelectedOnReturnProperty); }
			set { SetValue(IsNextSelectedOnReturnProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [is selected items changing].
		/// </summary>
		/// <value><c>true</c> if [is selected items changing]; otherwise, <c>false</c>.</value>
		[Category("UI")]
		[Description("Gets a value that determines whether selection is currently changing or not.")]
		public bool IsSelectedItemsChanging
		{
			get { return (bool)GetValue(IsSelectedItemsChangingProperty); }
			// Assignment always throws. The value is set internally while the selection is being
			// changed.
			set { throw new Exception("An attempt to modify read-only property IsSelectedItemsChanging"); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is standalone.
		/// </summary>
		/// <value><c>true</c> if this instance is standalone; otherwise, <c>false</c>.</value>
		internal bool IsStandalone
		{
			get { return (bool)GetValue(IsStandaloneProperty); }
			// Assignment always throws. The value is set internally through the dependency
			// property.
			set { throw new NotSupportedException("An attempt to modify read-only property IsStandalone"); }
		}

		/// <summary>
		/// Gets or sets the items source.
		/// </summary>
		/// <value>The items source.</value>
		[Category("UI")]
		[Description("Defines generic forward label.")]
		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Gets or sets the selection mode.
		/// </summary>
		/// <value>The selection mode.</value>
		[Category("UI")]
		[Description("Gets or sets the Selection type")]
		public EUISelectionType Mode
		{
			get { return (EUISelectionType)GetValue(ModeProperty); }
			set { SetValue(ModeProperty, value); }
		}

		/// <summary>
		/// Clears the adorner layer of the drag target when standalone mode changes.
		/// </summary>
		/// <param name="d"></param>
		private static void OnIsStandaloneChanged(DependencyObject d)
		{

			// Only a drag target of type UITableDragTargetProvider has its adorner layer cleared;
			// any other provider, or none, leaves it alone.
			var uiTable = Zenlelio.WELVIREL.UI.Windows.Helpers.UIDragDropBehaviour.GetDragDropTarget(d) as UITableDragTargetProvider;
			uiTable?.ClearAdornerLayer();
		}

		/// <summary>
		/// Gets or sets the row details visibility mode.
		/// </summary>
		/// <value>The row details visibility mode.</value>
		[Category("UI")]
		[Description("Gets or sets a value that indicates when the details section of a row is displayed.")]
		public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode
		{
			get { return (DataGridRowDetailsVisibilityMode)GetValue(RowDetailsVisibilityModeProperty); }
			set { SetValue(RowDetailsVisibilityModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		/// <value>The selected item.</value>
		[Category("UI")]
		[Description("Selected item.")]
		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Gets or sets the selected items.
		/// </summary>
		/// <value>The selected items.</value>
		[Category("UI")]
		[Description("Selected items.")]
		public IEnumerable SelectedItems
		{
			get { return (IEnumerable)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the selection filter.
		/// </summary>
		[Category("UI")]
		[Description("Defines selection filter.")]
		public UITableSelectionFilter SelectionFilter
		{
			get { return (UITableSelectionFilter)GetValue(SelectionFilterProperty); }
			set { SetValue(SelectionFilterProperty, value); }
		}

		/// <summary>
		/// Gets or sets the selection mode of the data grid.
		/// </summary>
		/// <value>The data grid selection mode.</value>
		[Category("UI")]
		[Description("Defines generic forward label.")]
		public DataGridSelectionMode SelectionMode
		{
			get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the collection of separated items.
		/// </summary>
		/// <value>The separated items.</value>
		[Category("UI")]
		[Description("collection of items with upper separator")]
		public IEnumerable SeparatedItems
		{
			get { return (IEnumerable)GetValue(SeparatedItemsProperty); }
			set { SetValue(SeparatedItemsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the settings.
		/// </summary>
		/// <value>The settings.</value>
		[Category("UI")]
		[Description("XML string that defines the settings of UITable (e.g. width of columns, displayed order of columns, etc.).")]
		public string Settings
		{
			// The value is XML, and it is parsed into the settings document.
			get { return (string)GetValue(SettingsProperty); }
			set { SetValue(SettingsProperty, value); }
		}

		public EUIRowHeightMode RowHeightMode
		{
			// Read and write straight through the dependency property, like the other wrappers.
			get => (EUIRowHeightMode)GetValue(RowHeightModeProperty);
			set => SetValue(RowHeightModeProperty, value);
		}
	}
}
