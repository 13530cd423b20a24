/*
 * A paged cover-flow WPF control that shows IUICoverFlowItem entries in a horizontally scrolling
 * list box, with previous and next buttons and a list box of page indicators. Items is linked to
 * ItemsSource through a collection synchronizer. Every change to the item count or to the main
 * list box width is passed to _PageManager, whose PageInformationUpdated event then updates
 * CurrentPage, ActualPageCount, the scroll offset, the indicators and the button commands.
 * Selection moves between SelectedItem, SelectedIndex, SelectedItems and the list box through a
 * selection synchronizer, and collection events are moved onto the dispatcher thread first.
 * OnApplyTemplate must resolve the template parts before Loaded attaches handlers; Unloaded
 * detaches them and stores the current page for the next load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	///   UICoverFlow implementation.
	/// </summary>
	[TemplatePart(Name = MainListBoxName, Type = typeof(ListBox))]
	[TemplatePart(Name = PreviousPageButtonName, Type = typeof(UIButton))]
	[TemplatePart(Name = NextPageButtonName, Type = typeof(UIButton))]
	[TemplatePart(Name = PageListBoxName, Type = typeof(ListBox))]
	[DefaultProperty(@"Items")]
	[ContentProperty(@"Items")]
	public class UICoverFlow : Control, IDisposable, ISelectionControl<IUICoverFlowItem>
	{
		#region Constants

		public const string AUTOMATIONID_PREVIOUS_BUTTON = "UICoverFlowPreviousButton";
		public const string AUTOMATIONID_NEXT_BUTTON = "UICoverFlowNextButton";
		public const string AUTOMATIONID_PAGE = "UICoverFlowPage";
		public const string AUTOMATIONID_ITEM = "UICoverFlowItem";
		/// <summary>
		/// Passed to the page manager when it is constructed; the number of items per page is later
		/// recomputed from the list box width.
		/// </summary>
		public const int MaxVisibleItems = 7;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string MainListBoxName = "PART_MainListBox";

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string PreviousPageButtonName = "PART_PreviousPageButton";

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string NextPageButtonName = "PART_NextPageButton";

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string PageListBoxName = "PART_PagesListBox";

		/// <summary>
		/// The width of 104 is the horizontal step for both scrolling and capacity: a 750 px list
		/// box holds 7 items (7.2 truncated), and a page starting at item 3 scrolls to 312 px.
		/// </summary>
		public static readonly Size ItemSize = new Size(104, 84);
		/// <summary>
		/// Only the width is read, in UpdatePageIndicatorVisibility, to test whether all indicators
		/// fit beside the visible items.
		/// </summary>
		public static readonly Size IndicatorSize = new Size(11, 6);

		#endregion Constants

		#region Fields

		/// <summary>
		/// Read once in the constructor; when true, OnApplyTemplate returns right after the base
		/// call, so no parts are resolved and nothing that depends on them is wired.
		/// </summary>
		private readonly bool _IsInDesignMode;

		private ListBox _MainListBox;
		private ListBox _PagesListBox;
		private UIButton _PreviousPageButton;
		private UIButton _NextPageButton;
		/// <summary>
		/// Created in OnApplyTemplate, or in OnLoaded when missing, and disposed and set to null on
		/// unload, so every use goes through ?. because it can be null in between.
		/// </summary>
		private ListBoxSelectionSynchronizer<IUICoverFlowItem> _ListBoxSynchronizer;
		/// <summary>
		/// Taken from inside the main list box template; several handlers dereference it without a
		/// null check and so depend on OnApplyTemplate having run first.
		/// </summary>
		private UIAnimatedScrollViewer _MainScrollViewer;
		private DelegateCommand _PreviousPageCommand;
		private DelegateCommand _NextPageCommand;

		#endregion Fields

		#region Fields (Private)

		/// <summary>
		/// Built with identity conversions in both directions because both sides hold
		/// IUICoverFlowItem; its first collection is Items and its second is ItemsSource when that
		/// is an IList.
		/// </summary>
		private readonly UICollectionSynchronizationInt<IUICoverFlowItem, IUICoverFlowItem> _ItemsSynchronizer;

		#endregion Fields (Private)

		#region Fields (DependencyProperty)

		/// <summary>
		/// The change callback passes the raw value on, so a source that is not an
		/// IList&lt;IUICoverFlowItem&gt; is still watched for changes but is given to the items
		/// synchronizer as null.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
			@"ItemsSource",
			typeof(IEnumerable<IUICoverFlowItem>),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.AffectsMeasure,
				(o, args) => (o as UICoverFlow)?.OnItemsSourceChanged((IEnumerable) args.NewValue)));

		public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
			@"SelectionMode",
			typeof(EUICoverFlowSelectionMode),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(
				EUICoverFlowSelectionMode.Single,
				(o, args) =>
				{
					var control = (UICoverFlow) o;
					control.SetSelectionMode((EUICoverFlowSelectionMode) args.NewValue);
				}));

		public static readonly DependencyProperty AutomaticallyBringIntoViewSelectedItemsProperty = DependencyProperty.Register(
			nameof(AutomaticallyBringIntoViewSelectedItems),
			typeof(bool),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsArrange,
				OnAutomaticallyBringIntoViewSelectedItemsChanged));

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
			nameof(SelectedItem),
			typeof(IUICoverFlowItem),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.AffectsRender,
				OnSelectedItemPropertyChanged));

		/// <summary>
		/// The default of -1 means nothing is selected; the coerce callback below limits later
		/// values to the range of Items.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty =
			DependencyProperty.Register(
				nameof(SelectedIndex),
				typeof(int),
				typeof(UICoverFlow),
				new FrameworkPropertyMetadata(
					-1,
					OnSelectedIndexPropertyChanged,
					SelectedIndexPropertyCoerceValue));

		/// <summary>
		/// Before IsInitialized any value passes unchanged. After that, a value outside
		/// -1..Items.Count-1 is replaced by the current index, so with 3 items, setting 5 keeps the
		/// previous index, while -1 still clears the selection.
		/// </summary>
		private static object SelectedIndexPropertyCoerceValue(DependencyObject d, object baseValue)
		{
			var flow = (UICoverFlow) d;
			if (!flow.IsInitialized)
				return baseValue;

			var selectedIndex = (int) baseValue;
			if ((selectedIndex >= flow.Items.Count) || (selectedIndex < -1))
				return flow.SelectedIndex;

			return selectedIndex;
		}

		/// <summary>
		/// Read-only by way of coercion: while _IsActualPageCountPropertyLocked is true, any new
		/// value is coerced back to the current one, and only SetActualPageCount clears the flag
		/// for its own SetValue.
		/// </summary>
		private static readonly DependencyProperty ActualPageCountProperty = DependencyProperty.Register(
			@"ActualPageCount",
			typeof(int),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, null, (o, value) =>
			{
				var uiCoverFlow = (UICoverFlow) o;
				return uiCoverFlow._IsActualPageCountPropertyLocked ? ((UICoverFlow) o).ActualPageCount : value;
			}));

		private bool _IsActualPageCountPropertyLocked = true;

		public int ActualPageCount
		{
			get => (int) GetValue(ActualPageCountProperty);
			// The public setter always throws; internal updates go through SetActualPageCount.
			set => throw new InvalidOperationException("An attempt to modify read-only property " + @"ActualPageCount");
		}

		[Category(@"UI")]
		[Description(@"Gets or sets a value that indicates that selected items " + @"should be automatically brought into view.")]
		public bool AutomaticallyBringIntoViewSelectedItems
		{
			get => (bool) GetValue(AutomaticallyBringIntoViewSelectedItemsProperty);
			set => SetValue(AutomaticallyBringIntoViewSelectedItemsProperty, value);
		}

		/// <summary>
		/// Every change, including the one written back by OnPageInformationUpdated, calls GoToPage
		/// on the page manager.
		/// </summary>
		public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
			@"CurrentPage",
			typeof(int),
			typeof(UICoverFlow),
			new PropertyMetadata(0, (o, args) =>
			{
				var control = (UICoverFlow) o;
				control._PageManager.GoToPage((int) args.NewValue);
			}));

		public int CurrentPage
		{
			get => (int) GetValue(CurrentPageProperty);
			set => SetValue(CurrentPageProperty, value);
		}

		/// <summary>
		/// Pushed to the scroll viewer when one exists; OnApplyTemplate copies the value across
		/// again once the viewer is found.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register(
			@"IsAnimated",
			typeof(bool),
			typeof(UICoverFlow),
			new PropertyMetadata(true, (o, args) =>
			{
				var control = (UICoverFlow) o;
				if (control._MainScrollViewer != null)
					control._MainScrollViewer.IsScrollingAnimated = (bool) args.NewValue;
			}));

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsAnimated
		{
			get => (bool) GetValue(IsAnimatedProperty);
			set => SetValue(IsAnimatedProperty, value);
		}

		/// <summary>
		/// Uses the same lock-by-coercion pattern as ActualPageCount; SetIsImageOverlayActive is
		/// the only code that clears it.
		/// </summary>
		private bool _IsIsImageOverlayActivePropertyLocked = true;

		/// <summary>
		/// Holds one entry per page, each equal to its own position (0, 1, 2, ...), and serves as
		/// ItemsSource of the pages list box, so the selected indicator index is the page index.
		/// </summary>
		private readonly ObservableCollection<int> _PageIndicators = new ObservableCollection<int>();
		private readonly PageManager _PageManager = new PageManager(MaxVisibleItems);
		private readonly WeakCollectionChangedListener _SelectedItemsChangeListener = new WeakCollectionChangedListener();
		private readonly WeakCollectionChangedListener _ItemsSourceChangeListener = new WeakCollectionChangedListener();
		/// <summary>
		/// -1 means no page is pending. OnApplyTemplate and OnUnloaded store CurrentPage here;
		/// OnLoaded applies any value of 0 or more, and OnMainListBoxSizeChanged applies only
		/// values above 0, after which the field is reset to -1.
		/// </summary>
		private int _GoToPageAfterFirstLoad = -1;

		private static readonly DependencyProperty IsImageOverlayActiveProperty = DependencyProperty.Register(
			@"IsImageOverlayActive",
			typeof(bool),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null, (o, value) =>
			{
				var uiCoverFlow = (UICoverFlow) o;
				return uiCoverFlow._IsIsImageOverlayActivePropertyLocked ? ((UICoverFlow) o).IsImageOverlayActive : value;
			}));

		public bool IsImageOverlayActive
		{
			get => (bool) GetValue(IsImageOverlayActiveProperty);
			set => throw new InvalidOperationException("An attempt to modify read-only property " + @"IsImageOverlayActive");
		}

		/// <summary>
		/// The content property; its CollectionChanged handler is attached in the constructor, so
		/// every change re-evaluates the overlay and the paging.
		/// </summary>
		public UIObservableCollection<IUICoverFlowItem> Items { get; } = new UIObservableCollection<IUICoverFlowItem>();

		[Category(@"UI")]
		[Description(@"The source of the displayed items.")]
		public IEnumerable<IUICoverFlowItem> ItemsSource
		{
			get => (IEnumerable<IUICoverFlowItem>) GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public int SelectedIndex
		{
			get => (int) GetValue(SelectedIndexProperty);
			set => SetValue(SelectedIndexProperty, value);
		}

		public IUICoverFlowItem SelectedItem
		{
			get => (IUICoverFlowItem) GetValue(SelectedItemProperty);
			set => SetValue(SelectedItemProperty, value);
		}

		/// <summary>
		/// A non-null value must implement IList&lt;IUICoverFlowItem&gt;, otherwise
		/// OnSelectedItemsPropertyChanged throws.
		/// </summary>
		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
			nameof(SelectedItems),
			typeof(IEnumerable<IUICoverFlowItem>),
			typeof(UICoverFlow),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.AffectsRender,
				(o, args) => (o as UICoverFlow)?.OnSelectedItemsPropertyChanged(args.NewValue)));

		[Category(@"UI")]
		[Description(@"Selected items.")]
		public IEnumerable<IUICoverFlowItem> SelectedItems
		{
			get => (IEnumerable<IUICoverFlowItem>) GetValue(SelectedItemsProperty);
			set => SetValue(SelectedItemsProperty, value);
		}

		public EUICoverFlowSelectionMode SelectionMode
		{
			get => (EUICoverFlowSelectionMode) GetValue(SelectionModeProperty);
			set => SetValue(SelectionModeProperty, value);
		}

		#endregion

		#region DataTemplateSelector

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal sealed class CoverFlowItemDataTemplateSelector : DataTemplateSelector
		{
			/// <summary>
			/// Rejects any item that is not a Uri, an Enum or a UIIconBase with an
			/// ArgumentException; accepted items are passed to the base selector.
			/// </summary>
			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				if (!(item is Uri) && !(item is Enum) && !(item is UIIconBase))
					throw new ArgumentException(@"Only the types 'Uri', Enum and 'UIIconBase' are supported.");

				return base.SelectTemplate(item, container);
			}
		}

		/// <summary>
		/// A single shared selector instance, exposed so that templates can reference it
		/// statically.
		/// </summary>
		public static DataTemplateSelector CoverFlowItemTemplateSelector { get; } = new CoverFlowItemDataTemplateSelector();

		#endregion DataTemplateSelector

		#region Constructor

		static UICoverFlow() =>
			DefaultStyleKeyProperty.OverrideMetadata(typeof (UICoverFlow), new FrameworkPropertyMetadata(typeof(UICoverFlow)));

		/// <summary>
		/// The event wiring here lasts for the lifetime of the control; handlers that touch
		/// template parts are attached later in OnApplyTemplate or OnLoaded.
		/// </summary>
		public UICoverFlow()
		{
			Unloaded += OnUnloaded;
			Loaded += OnLoaded;
			_PageManager.PageInformationUpdated += OnPageInformationUpdated;
			_SelectedItemsChangeListener.CollectionChanged += OnSelectedItemsCollectionChanged;
			_ItemsSourceChangeListener.CollectionChanged += OnItemsSourceCollectionChanged;
			_ItemsSourceChangeListener.BindingListChanged += OnItemsSourceListChanged;
			_IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
			Items.CollectionChanged += ItemsOnCollectionChanged;
			_ItemsSynchronizer = new UICollectionSynchronizationInt<IUICoverFlowItem, IUICoverFlowItem>(f => f, s => s);
		}

		/// <summary>
		/// Reattaches the main and pages list box handlers that OnUnloaded removed, registers the
		/// collection listeners on the current SelectedItems and ItemsSource values, and applies a
		/// stored page.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_MainListBox != null)
			{
				_MainListBox.SizeChanged += OnMainListBoxSizeChanged;
				_MainListBox.PreviewMouseMove += MainListBoxPreviewMouseMove;
				_MainListBox.IsMouseCapturedChanged += MainListBoxOnIsMouseCapturedChanged;
				// Called with null arguments to compute the page capacity right away; the handler
				// reads neither argument.
				OnMainListBoxSizeChanged(null, null);
			}

			if (_PagesListBox != null)
			{
				_PagesListBox.SelectionChanged += OnPageIndicatorsSelectionChanged;
				_PagesListBox.PreviewKeyDown += PagesListBoxPreviewKeyDown;
			}
			_SelectedItemsChangeListener.Register(SelectedItems);
			_ItemsSourceChangeListener.Register(ItemsSource);
			// The synchronizer is recreated only when it is missing, which is the case after an
			// unload has disposed it.
			if ((_MainListBox != null) && (_ListBoxSynchronizer == null))
			{
				_ListBoxSynchronizer = new ListBoxSelectionSynchronizer<IUICoverFlowItem>(_MainListBox, this);
				_ListBoxSynchronizer.InitializeListBoxFromViewModel();
			}

			if (_GoToPageAfterFirstLoad >= 0)
			{
				_PageManager.GoToPage(_GoToPageAfterFirstLoad);
				_GoToPageAfterFirstLoad = -1;
			}
		}

		/// <summary>
		/// Reverses OnLoaded and stores CurrentPage, so that the next load returns to the same
		/// page.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (_MainListBox != null)
			{
				_MainListBox.SizeChanged -= OnMainListBoxSizeChanged;
				_MainListBox.PreviewMouseMove -= MainListBoxPreviewMouseMove;
				_MainListBox.IsMouseCapturedChanged -= MainListBoxOnIsMouseCapturedChanged;
			}

			if (_PagesListBox != null)
			{
				_PagesListBox.SelectionChanged -= OnPageIndicatorsSelectionChanged;
				_PagesListBox.PreviewKeyDown -= PagesListBoxPreviewKeyDown;
			}
			if (_ListBoxSynchronizer != null)
			{
				_ListBoxSynchronizer.Dispose();
				_ListBoxSynchronizer = null;
			}
			_SelectedItemsChangeListener.Unregister();
			_ItemsSourceChangeListener.Unregister();
			_GoToPageAfterFirstLoad = CurrentPage;
		}


		#endregion

		#region Methods (Public)

		/// <summary>
		/// Runs UnloadControls synchronously on the dispatcher thread; the collection listeners are
		/// not unregistered here.
		/// </summary>
		public void Dispose() =>
			Dispatcher?.Invoke(UnloadControls);

		/// <summary>
		/// Throws on a null item, before a template has been applied, or for an item not in Items;
		/// otherwise it moves to the page that contains the item's index.
		/// </summary>
		public void BringIntoView(IUICoverFlowItem item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			if (_MainListBox == null)
				throw new InvalidOperationException("The control has not been initialized yet therefor this operation is not allowed.");

			var itemIndex = Items.IndexOf(item);
			if (itemIndex < 0)
				throw new ArgumentException("The passed item is not part of the currently assigned ItemsSource or Items list.");

			var itemIndexPage = _PageManager.GetPageForIndex(itemIndex);
			_PageManager.GoToPage(itemIndexPage);
		}

		/// <summary>
		/// Uses SelectedItem in Single mode and the first entry of SelectedItems in any other mode,
		/// and does nothing when neither is set.
		/// </summary>
		public void BringIntoViewSelectedItems()
		{
			var firstSelectedItem = SelectionMode == EUICoverFlowSelectionMode.Single ? SelectedItem : SelectedItems?.FirstOrDefault();
			if (firstSelectedItem == null)
				return;
			BringIntoView(firstSelectedItem);
		}

		#endregion Methods (Public)

		#region Methods (Protected)

		/// <summary>
		/// Detaches the previous parts first, so applying a new template does not leave handlers or
		/// commands on old elements; each of the four parts is required and throws when it is
		/// missing or of the wrong type.
		/// </summary>
		public override void OnApplyTemplate()
		{
			UnloadControls();
			base.OnApplyTemplate();
			if (_IsInDesignMode)
				return;
			base.ApplyTemplate();
			_MainListBox = GetTemplateChildOrThrow<ListBox>(MainListBoxName);
			_PagesListBox = GetTemplateChildOrThrow<ListBox>(PageListBoxName);
			_PreviousPageButton = GetTemplateChildOrThrow<UIButton>(PreviousPageButtonName);
			_NextPageButton = GetTemplateChildOrThrow<UIButton>(NextPageButtonName);

			// The commands delegate to the page manager, and UpdatePageChangeCommands re-queries
			// their CanExecute after every page update.
			_PreviousPageButton.Command =
				_PreviousPageCommand = new DelegateCommand(
					() => _PageManager.GoToPreviousPage(),
					() => _PageManager.CanGoToPreviousPage());

			_NextPageButton.Command =
				_NextPageCommand = new DelegateCommand(
					() => _PageManager.GoToNextPage(),
					() => _PageManager.CanGoToNextPage());

			_PagesListBox.ItemsSource = _PageIndicators;
			_PagesListBox.SelectionChanged += OnPageIndicatorsSelectionChanged;
			_PagesListBox.PreviewKeyDown += PagesListBoxPreviewKeyDown;
			_MainListBox.ApplyTemplate();
			_GoToPageAfterFirstLoad = CurrentPage;
			// Both collection assignments happen while the synchronizer is locked; the unlock call
			// then updates Items in a single step.
			_ItemsSynchronizer.LockUpdateOfBoth();
			_ItemsSynchronizer.FirstCollection = Items;
			if (!Equals(_ItemsSynchronizer.SecondCollection, ItemsSource))
				_ItemsSynchronizer.SecondCollection = ItemsSource as IList<IUICoverFlowItem>;
			_ItemsSynchronizer.UnlockUpdateOfBothAndUpdateFirstCollection();
			// Requires that the first visual child of the main list box is a Border whose Child is
			// a UIAnimatedScrollViewer; any other template makes these casts throw.
			var border = (Border) VisualTreeHelper.GetChild(_MainListBox, 0);
			_MainScrollViewer = (UIAnimatedScrollViewer) border.Child;
			_MainScrollViewer.IsScrollingAnimated = IsAnimated;
			SetSelectionMode(SelectionMode);
			if (_ListBoxSynchronizer == null)
			{
				_ListBoxSynchronizer = new ListBoxSelectionSynchronizer<IUICoverFlowItem>(_MainListBox, this);
				_ListBoxSynchronizer.InitializeListBoxFromViewModel();
			}
			// Only an in-range index is applied, because coercion let every value through before
			// initialization.
			if ((SelectedIndex >= 0) && (SelectedIndex < Items.Count))
				UpdateSelectedItemWithIndex(SelectedIndex);
			EvaluateIsImageOverlayActive();
		}

		protected override AutomationPeer OnCreateAutomationPeer() =>
			new UICoverFlowAutomationPeer(this);

		/// <summary>
		/// A negative Delta, which is the wheel turned towards the user, moves to the next page and
		/// a positive Delta to the previous one; a zero Delta is left unhandled.
		/// </summary>
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
			base.OnPreviewMouseWheel(e);
			if (e.Handled)
				return;
			if (e.Delta < 0)
			{
				_PageManager.GoToNextPage();
				e.Handled = true;
			}
			else if (e.Delta > 0)
			{
				_PageManager.GoToPreviousPage();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Moves the change listener to the new source, then clears Items while the synchronizer is
		/// locked so the unlock rebuilds it from the new source, and finally updates the overlay
		/// and the paging.
		/// </summary>
		protected virtual void OnItemsSourceChanged(IEnumerable newValue)
		{
			_ItemsSourceChangeListener.Unregister();
			_ItemsSourceChangeListener.Register(newValue);

			_ItemsSynchronizer.LockUpdateOfBoth();
			_ItemsSynchronizer.SecondCollection = newValue as IList<IUICoverFlowItem>;
			Items.Clear();
			_ItemsSynchronizer.UnlockUpdateOfBothAndUpdateFirstCollection();

			EvaluateIsImageOverlayActive();
			UpdatePageManagerAfterItemCountChange();
		}

		/// <summary>
		/// Turning the property on brings the selection into view at once; turning it off has no
		/// effect.
		/// </summary>
		private static void OnAutomaticallyBringIntoViewSelectedItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			var flow = (UICoverFlow) o;
			if (flow.AutomaticallyBringIntoViewSelectedItems)
				flow.BringIntoViewSelectedItems();
		}

		private static void OnSelectedItemPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (!(o is UICoverFlow flow))
				return;
			var newItem = (IUICoverFlowItem) e.NewValue;
			flow.SynchronizeSelectedItemWithListBox(newItem);
		}

		private static void OnSelectedIndexPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (!(o is UICoverFlow flow))
				return;
			flow.UpdateSelectedItemWithIndex((int) e.NewValue);
		}

		/// <summary>
		/// The listener is moved before the type check; when the value is valid, the list box
		/// selection is reinitialized from this control.
		/// </summary>
		private void OnSelectedItemsPropertyChanged(object newValue)
		{
			_SelectedItemsChangeListener.Unregister();
			_SelectedItemsChangeListener.Register(newValue as IEnumerable);

			if (newValue != null)
			{
				if (!(newValue is IList<IUICoverFlowItem> _))
					throw new ArgumentException(@"The ItemsSource must inherit IList<IUICoverFLowItem>");
				_ListBoxSynchronizer?.InitializeListBoxFromViewModel();
			}
		}

		private void SetActualPageCount(int value)
		{
			_IsActualPageCountPropertyLocked = false;
			SetValue(ActualPageCountProperty, value);
			_IsActualPageCountPropertyLocked = true;
		}

		/// <summary>
		/// Returns early when the value is unchanged, so the lock flag is only toggled when there
		/// is a real change.
		/// </summary>
		private void SetIsImageOverlayActive(bool value)
		{
			if (value == IsImageOverlayActive)
				return;
			_IsIsImageOverlayActivePropertyLocked = false;
			SetValue(IsImageOverlayActiveProperty, value);
			_IsIsImageOverlayActivePropertyLocked = true;
		}

		private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			EvaluateIsImageOverlayActive();
			UpdatePageManagerAfterItemCountChange();
		}

		/// <summary>
		/// Each step checks its own fields for null, so it can run before any template has been
		/// applied as well as from Dispose.
		/// </summary>
		private void UnloadControls()
		{
			UnloadItemsSynchronizer();
			UnloadListBoxSynchronizer();
			UnloadMainListBoxElements();
			UnloadPagesListBoxElements();
			UnloadPageButtons();
		}

		private void UnloadItemsSynchronizer()
		{
			if (_ItemsSynchronizer != null)
			{
				_ItemsSynchronizer.FirstCollection = null;
				_ItemsSynchronizer.SecondCollection = null;
			}
		}

		private void UnloadListBoxSynchronizer()
		{
			if (_ListBoxSynchronizer != null)
			{
				_ListBoxSynchronizer.Dispose();
				_ListBoxSynchronizer = null;
			}
		}

		private void UnloadMainListBoxElements()
		{
			_MainScrollViewer = null;
			if (_MainListBox != null)
			{
				_MainListBox.SizeChanged -= OnMainListBoxSizeChanged;
				_MainListBox.PreviewMouseMove -= MainListBoxPreviewMouseMove;
				_MainListBox.IsMouseCapturedChanged -= MainListBoxOnIsMouseCapturedChanged;
				_MainListBox = null;
			}
		}

		private void UnloadPagesListBoxElements()
		{
			if (_PagesListBox != null)
			{
				_PagesListBox.SelectionChanged -= OnPageIndicatorsSelectionChanged;
				_PagesListBox = null;
			}
		}

		private void UnloadPageButtons()
		{
			if (_PreviousPageButton != null)
			{
				_PreviousPageButton.Command = _PreviousPageCommand = null;
				_PreviousPageButton = null;
			}
			if (_NextPageButton != null)
			{
				_NextPageButton.Command = _NextPageCommand = null;
				_NextPageButton = null;
			}
		}

		/// <summary>
		/// The collection may raise its events on another thread; CheckAccess runs the update
		/// inline on the UI thread and otherwise blocks on Invoke. Nothing happens when there is no
		/// dispatcher.
		/// </summary>
		private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			if (Dispatcher == null)
				return;
			if (Dispatcher.CheckAccess())
				_ListBoxSynchronizer?.SynchronizeSelectedItemsFromViewModel(args);
			else
				Dispatcher.Invoke(() => _ListBoxSynchronizer?.SynchronizeSelectedItemsFromViewModel(args));
		}

		private void SynchronizeSelectedItemWithListBox(IUICoverFlowItem selectedItem)
		{
			if (Dispatcher == null)
				return;
			if (Dispatcher.CheckAccess())
				_ListBoxSynchronizer?.SynchronizeSelectedItemFromViewModel(selectedItem);
			else
				Dispatcher.Invoke(() => _ListBoxSynchronizer?.SynchronizeSelectedItemFromViewModel(selectedItem));
		}

		/// <summary>
		/// GetTemplateChild combined with as T yields null both for a missing part and for a part
		/// of the wrong type, and both cases throw the template exception.
		/// </summary>
		private T GetTemplateChildOrThrow<T>(string controlName)
			where T:DependencyObject
		{
			var child = GetTemplateChild(controlName) as T;
			if (child == null)
				throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T));
			return child;
		}

		/// <summary>
		/// Turns animation off while the capacity is recomputed, so the resulting scroll jumps
		/// straight to its target; the finally block restores the previous setting even if the
		/// update throws.
		/// </summary>
		private void OnMainListBoxSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var isScrollingAnimated = _MainScrollViewer.IsScrollingAnimated;

			try
			{
				_MainScrollViewer.IsScrollingAnimated = false;
				var itemsToDisplay = CalculatePossibleCountOfItemsToDisplay();
				_PageManager.UpdatePageInformation(maxItemsPerPage: itemsToDisplay);
				if (_GoToPageAfterFirstLoad > 0)
				{
					_PageManager.GoToPage(_GoToPageAfterFirstLoad);
					_GoToPageAfterFirstLoad = -1;
				}
			}
			finally
			{
				_MainScrollViewer.IsScrollingAnimated = isScrollingAnimated;
			}
		}

		/// <summary>
		/// Marking every mouse move as handled in the preview phase keeps the list box and its
		/// items from reacting to mouse movement.
		/// </summary>
		private void MainListBoxPreviewMouseMove(object sender, MouseEventArgs e) =>
			e.Handled = true;

		/// <summary>
		/// Any change in the list box mouse capture makes the scroll viewer release its capture.
		/// </summary>
		private void MainListBoxOnIsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e) =>
			_MainScrollViewer.ReleaseMouseCapture();

		/// <summary>
		/// When the selection is cleared while an item was removed, the removed indicator is
		/// selected again, so one page stays marked. Otherwise, a selected index that differs from
		/// CurrentPage navigates to that page.
		/// </summary>
		private void OnPageIndicatorsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if ((_PagesListBox.SelectedIndex < 0) && (e.RemovedItems.Count > 0))
			{
				_PagesListBox.SelectedItem = e.RemovedItems[0];
				e.Handled = true;
			}
			else if ((_PageIndicators.Count > 0) && (CurrentPage != _PagesListBox.SelectedIndex))
				_PageManager.GoToPage(_PagesListBox.SelectedIndex);
		}

		/// <summary>
		/// All keys are swallowed, so the keyboard cannot change the indicator selection.
		/// </summary>
		private void PagesListBoxPreviewKeyDown(object sender, KeyEventArgs e) =>
			e.Handled = true;

		/// <summary>
		/// Adds or removes indicators from the end until their number matches ActualPageCount: with
		/// 3 indicators and 5 pages the values 3 and 4 are appended, and with 5 indicators and 2
		/// pages the last three are removed.
		/// </summary>
		private void UpdatePageIndicatorCountAndVisibility()
		{
			var pageIndicatorCountDelta = ActualPageCount - _PageIndicators.Count;
			if (pageIndicatorCountDelta != 0)
			{
				var addOrRemoveIndicator = pageIndicatorCountDelta < 0
					? (Action) (() => _PageIndicators.RemoveAt(_PageIndicators.Count - 1))
					: (() => _PageIndicators.Add(_PageIndicators.Count));
				pageIndicatorCountDelta = Math.Abs(pageIndicatorCountDelta);
				for (var i = 0; i < pageIndicatorCountDelta; i++)
					addOrRemoveIndicator();
			}
			if (_PageIndicators.Count > 0)
				_PagesListBox.SelectedIndex = CurrentPage;

			UpdatePageIndicatorVisibility();
		}

		/// <summary>
		/// The indicators are collapsed when there are no more pages than one, or when they are
		/// wider than the visible items: with a VisibleItemCount of 7 there are 728 px, so 67
		/// indicators (737 px) are hidden and 66 (726 px) are shown.
		/// </summary>
		private void UpdatePageIndicatorVisibility()
		{
			if (_PagesListBox == null)
				return;
			var isEmptyPageList = ActualPageCount <= 1;
			var maximumPossibleIndicatorWidth = _PageManager.VisibleItemCount * ItemSize.Width;
			var isPageIndicatorWidthBiggerThanAvailableSpace = (IndicatorSize.Width * _PageIndicators.Count) > maximumPossibleIndicatorWidth;
			_PagesListBox.Visibility = (isPageIndicatorWidthBiggerThanAvailableSpace || isEmptyPageList)
				? Visibility.Collapsed
				: Visibility.Visible;
		}

		private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			if (Dispatcher == null)
				return;
			if (Dispatcher.CheckAccess())
				OnItemsSourceCollectionChanged();
			else
				Dispatcher.Invoke(OnItemsSourceCollectionChanged);
		}

		/// <summary>
		/// Binding-list changes that can alter the item count or order are converted to a Reset;
		/// ItemChanged and the property-descriptor changes are ignored.
		/// </summary>
		private void OnItemsSourceListChanged(object sender, ListChangedEventArgs args)
		{
			switch (args.ListChangedType)
			{
				case ListChangedType.Reset:
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemDeleted:
				case ListChangedType.ItemMoved:
					OnItemsSourceCollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					break;
			}
		}


		private void OnItemsSourceCollectionChanged()
		{
			EvaluateIsImageOverlayActive();
			UpdatePageManagerAfterItemCountChange();
		}

		/// <summary>
		/// Mirrors the page manager state into the properties, then scrolls. When moving forward
		/// (LastVisitedPageIndex below CurrentPageIndex), the target is moved back by
		/// VisibleItemCount-1 items: with 7 visible items and a page start of 14 this scrolls to
		/// (14-6)*104 = 832 px, while moving backward scrolls to 14*104 = 1456 px; Math.Max keeps
		/// the offset from going below 0.
		/// </summary>
		private void OnPageInformationUpdated(object sender, PageManager.PageEventArgs e)
		{
			if (CurrentPage != e.CurrentPageIndex)
				SetValue(CurrentPageProperty, e.CurrentPageIndex);
			if (ActualPageCount != e.ActualPageCount)
				SetActualPageCount(e.ActualPageCount);

			var firstItemOfPage = e.PageStartItemIndex;
			if ((_MainListBox != null) && (_MainListBox.Items.Count > 0) && ((firstItemOfPage >= 0)))
			{
				var visiblePageOffset = e.LastVisitedPageIndex >= e.CurrentPageIndex ? 0 : _PageManager.VisibleItemCount - 1;

				var horizontalOffsetToScrollTo = Math.Max(0, firstItemOfPage - visiblePageOffset) * ItemSize.Width;
				_MainScrollViewer.ScrollToHorizontalOffsetWithAnimation(horizontalOffsetToScrollTo);
			}

			UpdatePageIndicatorCountAndVisibility();
			UpdatePageChangeCommands();
		}

		/// <summary>
		/// Sends both the item count and the width-based capacity, unlike the size handler, which
		/// sends only the capacity.
		/// </summary>
		private void UpdatePageManagerAfterItemCountChange()
		{
			var itemCount = CountItems();
			var itemsToDisplay = CalculatePossibleCountOfItemsToDisplay();
			_PageManager.UpdatePageInformation(itemCount, itemsToDisplay);
		}

		/// <summary>
		/// Has no effect before a template is applied; any enum value other than Single or Extended
		/// throws.
		/// </summary>
		private void SetSelectionMode(EUICoverFlowSelectionMode selectionMode)
		{
			if (_MainListBox != null)
			{
				switch (selectionMode)
				{
					case EUICoverFlowSelectionMode.Single:
						_MainListBox.SelectionMode = System.Windows.Controls.SelectionMode.Single;
						break;
					case EUICoverFlowSelectionMode.Extended:
						_MainListBox.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
						break;
					default:
						throw new InvalidOperationException($"The selection mode {selectionMode} is not implemented. Thus not supported so far.");
				}
				if (AutomaticallyBringIntoViewSelectedItems)
					BringIntoViewSelectedItems();
			}
		}

		/// <summary>
		/// Truncates the width divided by the item width, so 500 px gives 4 items; with no list box
		/// the result is 0.
		/// </summary>
		private int CalculatePossibleCountOfItemsToDisplay()
		{
			var flowWidth = _MainListBox?.ActualWidth ?? 0;
			var itemsToDisplay = (int)(flowWidth / ItemSize.Width);
			return itemsToDisplay;
		}

		/// <summary>
		/// The overlay is active only when the first item's Content is a Uri and the
		/// IsTransparentImage check at 84x84 returns false; in every other case, including an empty
		/// list, it is off.
		/// </summary>
		private void EvaluateIsImageOverlayActive()
		{
			if (Items != null)
			{
				var firstMenuItem = Items.FirstOrDefault();
				if (firstMenuItem?.Content is Uri imageUri)
					SetIsImageOverlayActive(!imageUri.IsTransparentImage(new Size(84, 84)));
				else
					SetIsImageOverlayActive(false);
			}
		}

		private void UpdatePageChangeCommands()
		{
			_PreviousPageCommand?.RaiseCanExecuteChanged();
			_NextPageCommand?.RaiseCanExecuteChanged();
		}

		private int CountItems() =>
			Items?.Count ?? 0;

		/// <summary>
		/// -1 clears SelectedItem. An in-range index assigns its item only when the reference
		/// differs, which avoids a redundant property change; all other values are ignored.
		/// </summary>
		private void UpdateSelectedItemWithIndex(int index)
		{
			// Set SelectedItem to null
			if (index == -1)
			{
				SelectedItem = null;
				return;
			}
			if ((index >= 0) && (index < Items.Count))
			{
				var item = Items[index];
				if (!ReferenceEquals(item, SelectedItem))
					SelectedItem = item;
			}
		}

		#endregion Methods (Protected)

		/// <summary>
		/// Adds no overrides to FrameworkElementAutomationPeer; the class gives the control a peer
		/// type of its own.
		/// </summary>
		private class UICoverFlowAutomationPeer : FrameworkElementAutomationPeer
		{
			public UICoverFlowAutomationPeer(FrameworkElement owner) : base(owner)
			{
			}
		}

		#region Enums

		/// <summary>
		/// Consecutive values from 0 to 4, each defined as the previous one plus one.
		/// </summary>
		public enum LayerDefault
		{
			BtnBg = 0,
			BtnStroke = BtnBg + 1,
			PageIndicatorBg = BtnStroke + 1,
			ImageOverlay = PageIndicatorBg + 1,
			Icn = ImageOverlay + 1
		}

		/// <summary>
		/// The same names and values as the first four members of LayerDefault, without Icn.
		/// </summary>
		public enum LayerActive
		{
			BtnBg = 0,
			BtnStroke = BtnBg + 1,
			PageIndicatorBg = BtnStroke + 1,
			ImageOverlay = PageIndicatorBg + 1
		}

		#endregion
	}
}
