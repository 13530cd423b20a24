/*
 * Shows a vertical color scale built from IUIColorScaleExItem values ordered from Maximum down to
 * Minimum, each item carrying a range and a start and end color, and lets the user move, add and
 * delete the boundaries between them. The control finds PART_ListBox in its template and gives it
 * a private ListBoxViewModel, which turns the items into alternating Tick and Block view models,
 * gives each a grid row, and builds an ItemsPanelTemplate whose star row heights follow the block
 * ranges. Ticks and blocks share boundary values: moving a tick writes into the limits of the
 * blocks on either side, and those limits write back into the items' Range. Minimum and Maximum
 * flow both ways between the dependency properties and the view model. Dragging down from a
 * block's add button shows an adorner that previews the split and, on release, inserts new items
 * into the source list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>Represents a control that can contain values together with their colors and can visually depict the color spectrum of a user-definable color range.</summary>
    [TemplatePart(Name = ListBoxName, Type = typeof(ListBox))]
    [ContentProperty(nameof(Items))]
    public class UIColorScaleEx : Control, IDisposable
    {
        /// <summary>Name of the list box part.<br /><b>PART_ListBox</b></summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string ListBoxName = "PART_ListBox";

        /// <summary>Name of the items grid part.<br /><b>PART_ItemsGrid</b></summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string ItemsGridName = "PART_ItemsGrid";

        /// <summary>Key of the numeric resource that appears in the adorner while ticks are dragged.<br /><b>UIColorScaleExAdornerNumericStyle</b></summary>
        private const string _ADORNER_NUMERIC_STYLE_KEY = "UIColorScaleExAdornerNumericStyle";

        /// <summary>Key of the tick resource that appears in the adorner while ticks are dragged.<br /><b>UIColorScaleExAdornerTickStyle</b></summary>
        private const string _ADORNER_TICK_STYLE_KEY = "UIColorScaleExAdornerTickStyle";

        /// <summary>Key of the panel resource that appears in the adorner while ticks are dragged.<br /><b>UIColorScaleExAdornerPanelStyle</b></summary>
        private const string _ADORNER_PANEL_STYLE_KEY = "UIColorScaleExAdornerPanelStyle";

        /// <summary>Key of the button resource that appears in the adorner while ticks are dragged.<br /><b>UIColorScaleExAdornerButtonStyle</b></summary>
        private const string _ADORNER_BUTTON_STYLE_KEY = "UIColorScaleExAdornerButtonStyle";

        /// <summary>Minimum height that the adorner can have so that the user still can sense the adorner.<br /><b>32</b></summary>
        private const double _ZUI_ITEM_MIN_HEIGHT = 32;

        /// <summary>Tolerance used for comparing values.</summary>
        private const double DOUBLE_PRECISION = 2.220446049250313e-16;

        /// <summary>Multiplier used for calculating star heights of rows.</summary>
        private const double _MULTIPLIER = 1000;

        /// <summary>Maximum number of secondary ticks in a block.</summary>
        private const int _MAX_SECONDARY_TICKS = 100;

        /// <summary>Name prefix of the grid of secondary ticks.</summary>
        private const string _SECONDARY_TICK_GRID_NAME = "PART_ItemsGrid_SecondaryTicks_";

        /// <summary>Base ZIndex of secondary ticks.</summary>
        private const int SecondaryTickZIndex = 5000;

        /// <summary>Base ZIndex of ticks.</summary>
        private const int TickZIndex = 10000;

        /// <summary>Base ZIndex of blocks.</summary>
        private const int BlockZIndex = 20000;

        /// <summary>Height of a block with infinite range.</summary>
        private const double INFINITY_BLOCK_HEIGHT = 20;

        /// <summary>Number of blocks created when a tick is added by the command.</summary>
        private const int _DEFAULT_NUM_OF_ADITIONAL_TICKS = 2;

        /// <summary>Name of the arrow of the add button.</summary>
        private const string _ADD_ARROW_NAME = "_AddArrow";

        /// <summary>Opacity of elements while dragging.</summary>
        private const double DISABLED_OPACITY = 0.5;

        /// <summary>
        /// The PART_ListBox found by LoadListBoxVM and cleared by UnloadListBoxVM; the
        /// property-changed handlers below treat a non-null value as the sign that _ListBoxVM
        /// exists.
        /// </summary>
        private ListBox _ListBox;
        /// <summary>
        /// Read once in the constructor; when true, loading, unloading and template application
        /// skip all view-model and list box work.
        /// </summary>
        private readonly bool _IsInDesignMode;
        /// <summary>
        /// Lazily created backing list for Items; LoadListBoxVM passes it to the view model only
        /// when ItemsSource is null.
        /// </summary>
        private ObservableCollection<UIColorScaleExItem> _Items;
        /// <summary>
        /// Created by LoadListBoxVM and disposed and cleared by UnloadListBoxVM, so it lives only
        /// while a template with a list box is applied and loaded.
        /// </summary>
        private ListBoxViewModel _ListBoxVM;
        /// <summary>
        /// Holds ItemsSource across an unload, which clears the property, so that the next load can
        /// restore it if the collection still exists.
        /// </summary>
        private WeakReference<IEnumerable<IUIColorScaleExItem>> _ItemsSourceWeakReference;
        /// <summary>
        /// Window-relative mouse position at the press on an add button; the vertical distance from
        /// it sets how many parts the block is split into.
        /// </summary>
        private Point _StartPoint;
        /// <summary>
        /// Adorner layer of the first item the preview is shown on; it is looked up once and kept
        /// for later previews.
        /// </summary>
        private AdornerLayer _AdornerLayer;
        private UIFrameworkElementAdorner _Adorner;
        private Path _Arrow;
        private Button _AddButton;
        /// <summary>
        /// Content the add button had before the preview, restored when dragging ends because the
        /// button shows a count while dragging.
        /// </summary>
        private object _AddButtonContent;
        /// <summary>
        /// List box item that holds the hovered or pressed add button; its DataContext is the Block
        /// that will be split.
        /// </summary>
        private ListBoxItem _CurrentItem;
        private bool _IsDragging;
        /// <summary>
        /// Set when Escape cancels a drag so that the following button release is swallowed instead
        /// of adding ticks.
        /// </summary>
        private bool _IsDraggingCanceled;
        /// <summary>
        /// Number of parts the current preview shows; PrepareAdorner rebuilds the adorner only when
        /// this changes, and ClearDragging resets it to 0.
        /// </summary>
        private int _NumOfItems;
        /// <summary>
        /// The four adorner styles are looked up in OnApplyTemplate and used each time
        /// AttachAdorner builds a preview.
        /// </summary>
        private Style _AdornerNumericStyle;
        private Style _AdornerTickStyle;
        private Style _AdornerPanelStyle;
        private Style _AdornerButtonStyle;

        public static readonly DependencyProperty AddTicksModeProperty;
        public static readonly DependencyProperty CanUserDeleteTicksProperty;
        public static readonly DependencyProperty CanUserEditMinMaxProperty;
        public static readonly DependencyProperty CanUserEditTicksProperty;
        public static readonly DependencyProperty InternalIsInEditModeProperty;
        public static readonly DependencyProperty InternalTickPrecisionProperty;
        public static readonly DependencyProperty IsInEditModeProperty;
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty SelectedItemsProperty;
        public static readonly DependencyProperty TickPlacementProperty;
        public static readonly DependencyProperty TickPrecisionProperty;
        public static readonly DependencyProperty TicksAdditionalLabelProperty;
        public static readonly DependencyProperty TicksCollisionFilterProperty;
        public static readonly DependencyProperty TicksEditFilterProperty;
        public static readonly DependencyProperty TickToolBarItemsSourceProperty;

        [Category("UI")]
        [Description("Possibilities to add ticks.")]
        public EUIColorScaleExAddTicksMode AddTicksMode
        {
            get
            {
                return (EUIColorScaleExAddTicksMode)GetValue(AddTicksModeProperty);
            }
            set
            {
                SetValue(AddTicksModeProperty, value);
            }
        }

        [Category("UI")]
        [Description("Defines is user can delete a tick or not.")]
        public bool CanUserDeleteTicks
        {
            get
            {
                return (bool)GetValue(CanUserDeleteTicksProperty);
            }
            set
            {
                SetValue(CanUserDeleteTicksProperty, value);
            }
        }

        [Category("UI")]
        [Description("Defines if user can edit min/max or not.")]
        public bool CanUserEditMinMax
        {
            get
            {
                return (bool)GetValue(CanUserEditMinMaxProperty);
            }
            set
            {
                SetValue(CanUserEditMinMaxProperty, value);
            }
        }

        [Category("UI")]
        [Description("Defines if user can edit a tick or not.")]
        public bool CanUserEditTicks
        {
            get
            {
                return (bool)GetValue(CanUserEditTicksProperty);
            }
            set
            {
                SetValue(CanUserEditTicksProperty, value);
            }
        }

        /// <summary>
        /// Wrapper for a property registered as attached and inheriting, so a value set on the
        /// control is seen by elements below it in the visual tree.
        /// </summary>
        public bool InternalIsInEditMode
        {
            get
            {
                return (bool)GetValue(InternalIsInEditModeProperty);
            }
            set
            {
                SetValue(InternalIsInEditModeProperty, value);
            }
        }

        /// <summary>
        /// Wrapper for an inheriting attached property whose default is 4, the same default as
        /// TickPrecision.
        /// </summary>
        public byte InternalTickPrecision
        {
            get
            {
                return (byte)GetValue(InternalTickPrecisionProperty);
            }
            set
            {
                SetValue(InternalTickPrecisionProperty, value);
            }
        }

        [Category("UI")]
        [Description("Defines is control in edit mode.")]
        public bool IsInEditMode
        {
            get
            {
                return (bool)GetValue(IsInEditModeProperty);
            }
            set
            {
                SetValue(IsInEditModeProperty, value);
            }
        }

        [Category("UI")]
        [Description("An array of IUIColorScaleExItem as following - an array contains items from Maximum to Minimum, each item's StartColor defines color at local Maximum and EndColor defines color at local Minimum.")]
        public IEnumerable<IUIColorScaleExItem> ItemsSource
        {
            get
            {
                return (IEnumerable<IUIColorScaleExItem>)GetValue(ItemsSourceProperty);
            }
            // Setting a new collection runs OnItemsSourceChanged, which passes it to the view
            // model only while the list box is loaded; otherwise LoadListBoxVM reads it later.
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Binds two-way by default; when the item ranges don't add up to Maximum minus Minimum the
        /// view model may rewrite one bound, and that value comes back through
        /// ListBoxVMOnPropertyChanged.
        /// </summary>
        [Category("UI")]
        [Description("Maximum value of the scale.")]
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// NaN by default, meaning unset; the view model then derives it from Maximum and the sum
        /// of the finite item ranges.
        /// </summary>
        [Category("UI")]
        [Description("Minimum value of the scale.")]
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Kept in step with the list box selection; changes from the list box are written into
        /// this collection only when it implements IList.
        /// </summary>
        [Category("UI")]
        [Description("Selected items.")]
        public IEnumerable<IUIColorScaleExItem> SelectedItems
        {
            get
            {
                return (IEnumerable<IUIColorScaleExItem>)GetValue(SelectedItemsProperty);
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

        [Category("UI")]
        [Description("Determines where to show the Ticks.")]
        public EUIColorScaleExTickPlacement TickPlacement
        {
            get
            {
                return (EUIColorScaleExTickPlacement)GetValue(TickPlacementProperty);
            }
            set
            {
                SetValue(TickPlacementProperty, value);
            }
        }

        /// <summary>
        /// Copied into the view model when it is created, where it sets the collision tolerance to
        /// 10 to the minus this value; the preview's numeric boxes read it each time they are
        /// built.
        /// </summary>
        [Category("UI")]
        [Description("Precision of the values shown on ticks.")]
        public byte TickPrecision
        {
            get
            {
                return (byte)GetValue(TickPrecisionProperty);
            }
            set
            {
                SetValue(TickPrecisionProperty, value);
            }
        }

        [Category("UI")]
        [Description("Defines suffix of tick label, f.e. 'mm'.")]
        public object TicksAdditionalLabel
        {
            get
            {
                return GetValue(TicksAdditionalLabelProperty);
            }
            set
            {
                SetValue(TicksAdditionalLabelProperty, value);
            }
        }

        /// <summary>
        /// Copied into the view model when it is created; when null, the view model's default
        /// collision filter decides which of two crowded labels stays.
        /// </summary>
        [Category("UI")]
        [Description("Defines ticks collision filter.")]
        public UIColorScaleExTicksCollisionFilter TicksCollisionFilter
        {
            get
            {
                return (UIColorScaleExTicksCollisionFilter)GetValue(TicksCollisionFilterProperty);
            }
            set
            {
                SetValue(TicksCollisionFilterProperty, value);
            }
        }

        /// <summary>
        /// Forwarded to the view model when it changes; its result decides whether a requested tick
        /// value is applied.
        /// </summary>
        [Category("UI")]
        [Description("Defines ticks edit filter.")]
        public UIColorScaleExTicksEditFilter TicksEditFilter
        {
            get
            {
                return (UIColorScaleExTicksEditFilter)GetValue(TicksEditFilterProperty);
            }
            set
            {
                SetValue(TicksEditFilterProperty, value);
            }
        }

        [Category("UI")]
        [Description("Gets or sets a collection used to generate the content of the MinMax Tick.")]
        public IEnumerable<IUIToolBarItem> TickToolBarItemsSource
        {
            get
            {
                return (IEnumerable<IUIToolBarItem>)GetValue(TickToolBarItemsSourceProperty);
            }
            set
            {
                SetValue(TickToolBarItemsSourceProperty, value);
            }
        }

        /// <summary>Items of the scale when no items source is set.</summary>
        public ObservableCollection<UIColorScaleExItem> Items => _Items ?? (_Items = new ObservableCollection<UIColorScaleExItem>());

        /// <summary>
        /// Shared converter instance exposed statically so the control template can reference it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter EditTicksConverter { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter MinMaxContentToVisibilityConverter { get; }

        /// <summary>Represents one element from the collection of visible elements with attendant ticks.</summary>
        private class Block : UIViewModel, IItem, IDisposable
        {
            /// <summary>Represents panel of a block's secondary ticks.</summary>
            private ItemsPanelTemplate _SecondaryTicksPanel;

            /// <summary>Row of the item in the stackpanel.</summary>
            private int _Row;

            /// <summary>ZIndex of the item.</summary>
            private int _ZIndex;

            /// <summary>Range of the item.</summary>
            private double _Range = double.NaN;

            /// <summary>Brush of the item.</summary>
            private Brush _Brush = Brushes.Transparent;

            /// <summary>Maximum value for the block.</summary>
            private double _RangeMaximum = double.NaN;

            /// <summary>Minimum value for the block.</summary>
            private double _RangeMinimum = double.NaN;

            /// <summary>Represents height of the item in the stackpanel.</summary>
            private GridLength _Height = GridLength.Auto;

            /// <summary>Represents the collection of block's secondary ticks.</summary>
            public ObservableCollection<ITick> SecondaryTicks { get; } = new ObservableCollection<ITick>();

            /// <summary>Creates new instance of block. Actualizes secondary ticks of the block.</summary>
            /// <param name="item">Representative item in source that will be mapped to the block.</param>
            public Block(IUIColorScaleExItem item)
            {
                // A null item throws; the block subscribes to the item's changes and computes its
                // brush, range and secondary ticks at once.
                Item = item ?? throw new ArgumentNullException(nameof(item));
                Item.PropertyChanged += OnItemPropertyChanged;
                // RangeMaximum and RangeMinimum are still NaN here, so no secondary ticks come out
                // until ListBoxViewModel.Update assigns the limits.
                Update();
            }

            /// <summary>Removes event handlers, cleaned collections and links to objects that can obstruct the garbage collector's work.</summary>
            public void Dispose()
            {
                // The item holds a reference to this block through its PropertyChanged list, so
                // unsubscribing is what lets the item stop keeping the block alive.
                Item.PropertyChanged -= OnItemPropertyChanged;
                Item = null;
                Brush = null;
                SecondaryTicks.Clear();
                _SecondaryTicksPanel = null;
            }

            /// <summary>
            /// Recomputes the brush and Range from the item, then the secondary ticks from the
            /// current RangeMaximum and RangeMinimum, which this call does not change.
            /// </summary>
            public void Update()
            {
                UpdateBrush();
                UpdateRangeMaxMin();
                UpdateSecondaryTicks();
            }

            /// <summary>Processes changes of the underlying item properties.</summary>
            /// <param name="sender">Underlying item.</param>
            /// <param name="args">Arguments of the property changed event.</param>
            private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                // Only range, colors and secondary tick frequency are watched; any other item
                // property change is ignored.
                switch (args.PropertyName)
                {
                    case nameof(IUIColorScaleExItem.Range):
                        // Only Range is copied here; RangeMaximum and RangeMinimum keep their
                        // values until the view model lays the blocks out again.
                        UpdateRangeMaxMin();
                        break;
                    case nameof(IUIColorScaleExItem.StartColor):
                    case nameof(IUIColorScaleExItem.EndColor):
                        UpdateBrush();
                        break;
                    case nameof(IUIColorScaleExItem.SecondaryTicksFrequency):
                        UpdateSecondaryTicks();
                        break;
                }
            }

            /// <summary>Sets new value for field Range.</summary>
            private void UpdateRangeMaxMin()
            {
                // A null item yields NaN, which ListBoxViewModel.Update rejects with an exception
                // for any block that is not open-ended.
                Range = Item?.Range ?? double.NaN;
            }

            /// <summary>Generates a gradient brush based on the underlying item's start and end colors.</summary>
            private void UpdateBrush()
            {
                // Equal colors give a solid brush; otherwise a vertical gradient runs from
                // StartColor at the top, the block's maximum, to EndColor at the bottom.
                Brush = Item == null ? null : Item.StartColor != Item.EndColor ? new LinearGradientBrush(Item.StartColor.ToColor(), Item.EndColor.ToColor(), new Point(0, 0), new Point(0, 1)) : new SolidColorBrush(Item.StartColor.ToColor());
            }

            /// <summary>Represents container for secondary ticks of the block in a ListBox.</summary>
            private class SecondaryTick : UIViewModel, ITick
            {
                /// <summary>Gets value that indicates whether this instance is currently tick or not.</summary>
                public bool IsTick => true;

                /// <summary>Gets or sets part of the container for secondary ticks of the block.</summary>
                public GridLength Height { get; set; }

                /// <summary>Gets or sets index of the secondary tick in the row.</summary>
                public int Row { get; set; }

                /// <summary>Gets or sets the stacking order of the secondary tick.</summary>
                public int ZIndex { get; set; }

                /// <summary>Gets or sets value of the previous tick.</summary>
                public double RangePrevValue { get; set; }

                /// <summary>Gets or sets value that the current secondary tick represents.</summary>
                public double RangeValue { get; set; }

                /// <summary>Shows whether the current secondary tick is visible or not.</summary>
                public bool IsValueVisible
                {
                    get
                    {
                        return _IsValueVisible;
                    }
                    set
                    {
                        // Raises change notification so the template can hide the label when the
                        // collision pass in UpdateTicksValuesVisibility turns it off.
                        SetProperty(ref _IsValueVisible, value);
                    }
                }

                /// <summary>Visibility of the secondary tick.<br /><b>True</b></summary>
                private bool _IsValueVisible = true;
            }

            /// <summary>
            /// Grid panel whose rows space out this block's secondary ticks; UpdateSecondaryTicks
            /// replaces it when enough ticks are generated.
            /// </summary>
            public ItemsPanelTemplate SecondaryTicksPanel
            {
                get
                {
                    return _SecondaryTicksPanel;
                }
                private set
                {
                    SetProperty(ref _SecondaryTicksPanel, value);
                }
            }

            /// <summary>
            /// True for an open-ended first or last block, whose Range is infinite and whose height
            /// is a fixed pixel value instead of a star share.
            /// </summary>
            public bool IsInfinityRange => double.IsInfinity(Range);

            public bool IsInfinityRangeMaximum => double.IsInfinity(RangeMaximum);

            public bool IsInfinityRangeMinimum => double.IsInfinity(RangeMinimum);

            /// <summary>
            /// Set in the constructor and cleared by Dispose; ListBoxViewModel uses it to map
            /// blocks back to source items for selection, splitting and deleting.
            /// </summary>
            internal IUIColorScaleExItem Item { get; private set; }

            public double Range
            {
                get
                {
                    return _Range;
                }
                private set
                {
                    // IsInfinityRange is announced only when the stored range actually changed.
                    if (SetProperty(ref _Range, value))
                    {
                        OnPropertyChanged(() => IsInfinityRange);
                    }
                }
            }

            public Brush Brush
            {
                get
                {
                    return _Brush;
                }
                private set
                {
                    SetProperty(ref _Brush, value);
                }
            }

            /// <summary>
            /// Blocks always report false so code can tell them apart from ticks in the mixed Items
            /// list.
            /// </summary>
            public bool IsTick => false;

            public GridLength Height
            {
                get
                {
                    return _Height;
                }
                set
                {
                    SetProperty(ref _Height, value);
                }
            }

            public int Row
            {
                get
                {
                    return _Row;
                }
                set
                {
                    SetProperty(ref _Row, value);
                }
            }

            public int ZIndex
            {
                get
                {
                    return _ZIndex;
                }
                set
                {
                    SetProperty(ref _ZIndex, value);
                }
            }

            public double RangeMaximum
            {
                get
                {
                    return _RangeMaximum;
                }
                set
                {
                    // Tracks whether either branch accepted the value, so secondary ticks are
                    // rebuilt once at the end.
                    bool _HasChanged = false;

                    // NaN on either side skips clamping and the write-back to Item.Range; Update
                    // uses this to reset the limits to NaN and set them fresh without touching the
                    // items.
                    if (double.IsNaN(_RangeMaximum) || double.IsNaN(value))
                    {
                        _RangeMaximum = value;

                        OnPropertyChanged(nameof(RangeMaximum));
                        OnPropertyChanged(() => IsInfinityRangeMaximum);

                        _HasChanged = true;
                    }
                    else if (Math.Abs(_RangeMaximum - value) > DOUBLE_PRECISION)
                    {
                        // A new maximum below a finite minimum is raised to that minimum so the
                        // block never gets a negative span; e.g. minimum 10 and value 8 store 10.
                        _RangeMaximum = double.IsInfinity(_RangeMinimum) || value >= _RangeMinimum ? value : _RangeMinimum;

                        OnPropertyChanged(nameof(RangeMaximum));
                        OnPropertyChanged(() => IsInfinityRangeMaximum);

                        // With a finite minimum the item's Range is rewritten as the new span,
                        // e.g. 30 minus 10 gives 20; if the item then raises PropertyChanged for
                        // Range, OnItemPropertyChanged copies it to this block's Range.
                        if (!double.IsInfinity(_RangeMinimum))
                        {
                            Item.Range = _RangeMaximum - _RangeMinimum;
                        }
                        _HasChanged = true;
                    }
                    // Secondary ticks follow every accepted change, including resets to NaN, after
                    // which the block has none.
                    if (_HasChanged)
                    {
                        UpdateSecondaryTicks();
                    }
                }
            }

            public double RangeMinimum
            {
                get
                {
                    return _RangeMinimum;
                }
                set
                {
                    // Mirror of RangeMaximum: a NaN on either side is stored without clamping, and
                    // a finite value above a finite maximum is lowered to that maximum.
                    bool _HasChanged = false;

                    if (double.IsNaN(_RangeMinimum) || double.IsNaN(value))
                    {
                        _RangeMinimum = value;

                        OnPropertyChanged(nameof(RangeMinimum));
                        OnPropertyChanged(() => IsInfinityRangeMinimum);

                        _HasChanged = true;
                    }
                    else if (Math.Abs(_RangeMinimum - value) > DOUBLE_PRECISION)
                    {
                        // E.g. maximum 30 and value 35 store 30, giving the block a zero span
                        // instead of a negative one.
                        _RangeMinimum = double.IsInfinity(_RangeMaximum) || value <= _RangeMaximum ? value : _RangeMaximum;

                        OnPropertyChanged(nameof(RangeMinimum));
                        OnPropertyChanged(() => IsInfinityRangeMinimum);

                        // The item's Range is rewritten only while the upper limit is finite; for
                        // the open-ended top block only the limit moves.
                        if (!double.IsInfinity(_RangeMaximum))
                        {
                            Item.Range = _RangeMaximum - _RangeMinimum;
                        }
                        _HasChanged = true;
                    }
                    if (_HasChanged)
                    {
                        UpdateSecondaryTicks();
                    }
                }
            }

            /// <summary>Actualizes representative items for secondary ticks in the block.</summary>
            private void UpdateSecondaryTicks()
            {
                // Always starts empty; if any check below fails the block keeps no secondary ticks
                // and keeps its previous panel.
                SecondaryTicks.Clear();

                if (Item != null)
                {
                    double _Frequency = Item.SecondaryTicksFrequency;

                    // Needs a finite positive frequency, finite limits and a span wider than one
                    // step; e.g. a span of 10 with frequency 10 produces nothing.
                    if (!double.IsNaN(_Frequency) && !double.IsInfinity(_Frequency) && _Frequency > DOUBLE_PRECISION &&
                        !double.IsNaN(RangeMaximum) && !double.IsInfinity(RangeMaximum) &&
                        !double.IsNaN(RangeMinimum) && !double.IsInfinity(RangeMinimum) &&
                        Math.Abs(RangeMaximum - RangeMinimum) > _Frequency)
                    {
                        // Generation stops half a step above the minimum so no secondary tick
                        // lands almost on the lower boundary, where the block's own tick already
                        // stands.
                        double _Boundary = RangeMinimum + _Frequency / 2;
                        List<SecondaryTick> _Ticks = new List<SecondaryTick>();

                        // Ticks step down from the maximum; e.g. maximum 10, minimum 0, frequency
                        // 3 gives a boundary of 1.5 and ticks at 7 and 4, since 1 is below 1.5.
                        for (double _Value = RangeMaximum - _Frequency; _Value > _Boundary; _Value -= _Frequency)
                        {
                            _Ticks.Add(new SecondaryTick()
                            {
                                Row = _Ticks.Count,
                                ZIndex = SecondaryTickZIndex - _Ticks.Count,
                                RangePrevValue = _Ticks.Count == 0 ? RangeMaximum : _Ticks[_Ticks.Count - 1].RangeValue,
                                RangeValue = _Value
                            });
                        }
                        if (_Ticks.Count > 0)
                        {
                            // The closing entry spans from the last tick down to RangeMinimum; it
                            // exists only to size the last grid row and is removed before the
                            // ticks are published.
                            _Ticks.Add(new SecondaryTick()
                            {
                                Row = _Ticks.Count,
                                RangePrevValue = _Ticks[_Ticks.Count - 1].RangeValue,
                                RangeValue = RangeMinimum
                            });

                            // Gap of each entry to the one above it; in the example above the gaps
                            // are 3, 3 and 4.
                            List<double> _ListRangeValue = _Ticks.Select(i =>
                            {
                                return Math.Abs(i.RangePrevValue - i.RangeValue);
                            }).ToList();

                            double _Sum = _ListRangeValue.Aggregate(0.0, (acc, i) => Math.Abs(acc + i));
                            // Scaling by 1000 over the sum, times the largest-to-smallest gap
                            // ratio, keeps rounded star values distinct for small or similar gaps
                            // while heights stay proportional to the gaps; in the example the
                            // multiplier is 1000 / 10 × 4 / 3, about 133.3.
                            double _Multiplier = _ListRangeValue.Count > 0 ? _MULTIPLIER * (1 / _Sum) * (_ListRangeValue.Max() / _ListRangeValue.Min()) : 1;

                            _Ticks.ForEach(tick =>
                            {
                                // Rounded star heights for the example are 400, 400 and 533, so
                                // the rows keep the 3 : 3 : 4 proportion of the gaps.
                                tick.Height = new GridLength(Math.Round(((tick.RangePrevValue - tick.RangeValue) * _Multiplier)), GridUnitType.Star);
                            });
                        }
                        // More than 100 entries are dropped entirely, so the panel built next has
                        // no rows and the block shows no secondary ticks.
                        if (_Ticks.Count > _MAX_SECONDARY_TICKS)
                        {
                            _Ticks.Clear();
                        }
                        // The grid name includes the block's row, which the view model has set by
                        // the time limits are assigned, so each block's panel gets its own name;
                        // rows are ordered by Row to match the entries.
                        SecondaryTicksPanel = GetItemsGrid(_Ticks.OrderBy(i => i.Row).Select(i => i.Height).ToList(), _SECONDARY_TICK_GRID_NAME + _Row, isSharedSizeScope: false);

                        if (_Ticks.Count > 0)
                        {
                            // The closing entry is removed from the published ticks, but its row
                            // stays in the panel so the last gap keeps its height.
                            _Ticks.RemoveAt(_Ticks.Count - 1);
                            _Ticks.ForEach(tick => SecondaryTicks.Add(tick));
                        }
                    }
                }
            }
        }

        /// <summary>Represents one element from the collection of elements with separator ticks.</summary>
        private class Tick : UIViewModel, ITick, IDisposable
        {
            /// <summary>Filter for ticks for editing values.</summary>
            private readonly Func<Tick, double, double, bool> _EditFilter;

            /// <summary>Row of the item in the stackpanel.</summary>
            private int _Row;

            /// <summary>ZIndex of the item.</summary>
            private int _ZIndex;

            /// <summary>Represents visibility of the tick value.</summary>
            private bool _IsValueVisible = true;

            /// <summary>Height of the item in the stackpanel.</summary>
            public GridLength Height { get; } = new GridLength(1, GridUnitType.Pixel);

            /// <summary>
            /// maxBlock is the block above the tick (higher values) and minBlock the block below;
            /// the top tick gets a null maxBlock and the bottom tick a null minBlock.
            /// </summary>
            public Tick(Block maxBlock, Block minBlock, Func<Tick, double, double, bool> editFilter)
            {
                MaxBlock = maxBlock;
                MinBlock = minBlock;

                _EditFilter = editFilter;

                // Listening to both neighbors keeps the tick's value and flags in step with the
                // boundary they share.
                if (MaxBlock != null)
                {
                    MaxBlock.PropertyChanged += OnBlocksPropertyChanged;
                }
                if (MinBlock != null)
                {
                    MinBlock.PropertyChanged += OnBlocksPropertyChanged;
                }
            }

            /// <summary>Removes event handlers, cleaned collections and links to objects that can obstruct the garbage collector's work.</summary>
            public void Dispose()
            {
                // Unsubscribes from both blocks and drops them, so a tick from an earlier rebuild
                // no longer reacts to block changes.
                if (MaxBlock != null)
                {
                    MaxBlock.PropertyChanged -= OnBlocksPropertyChanged;
                    MaxBlock = null;
                }
                if (MinBlock != null)
                {
                    MinBlock.PropertyChanged -= OnBlocksPropertyChanged;
                    MinBlock = null;
                }
            }

            /// <summary>Actualizes properties of tick class when properties of blocks are changed.</summary>
            /// <param name="sender">Block object.</param>
            /// <param name="args">Property changed event arguments.</param>
            private void OnBlocksPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (sender != null)
                {
                    // nameof resolves to this class's private RangeMinimum and RangeMaximum, whose
                    // names match the block properties being watched: the upper block's minimum
                    // and the lower block's maximum are this tick's value.
                    if (sender == MaxBlock && args.PropertyName == nameof(RangeMinimum))
                    {
                        OnPropertyChanged(() => RangeMaximum);
                        OnPropertyChanged(() => IsMaxBlockEmpty);

                        // RangeValue is announced only when the side that changed is finite, which
                        // is the side RangeValue reads from.
                        if (!double.IsInfinity(RangeMaximum) && !double.IsNaN(RangeMaximum))
                        {
                            OnPropertyChanged(() => RangeValue);
                        }
                    }
                    else if (sender == MinBlock && args.PropertyName == nameof(RangeMaximum))
                    {
                        OnPropertyChanged(() => RangeMinimum);
                        OnPropertyChanged(() => IsMinBlockEmpty);

                        if (!double.IsInfinity(RangeMinimum) && !double.IsNaN(RangeMinimum))
                        {
                            OnPropertyChanged(() => RangeValue);
                        }
                    }
                }
            }

            /// <summary>Gets value that indicates whether this instance is currently tick or not.</summary>
            public bool IsTick => true;

            public int Row
            {
                get
                {
                    return _Row;
                }
                set
                {
                    SetProperty(ref _Row, value);
                }
            }

            public int ZIndex
            {
                get
                {
                    return _ZIndex;
                }
                set
                {
                    SetProperty(ref _ZIndex, value);
                }
            }

            public double RangeValue
            {
                get
                {
                    // Prefers the upper block's minimum; at the top tick, where there is no upper
                    // block (NaN) or that limit is infinite, the lower block's maximum is used
                    // instead.
                    return !double.IsInfinity(RangeMaximum) && !double.IsNaN(RangeMaximum) ? RangeMaximum : RangeMinimum;
                }
                set
                {
                    // The request is clamped between the top of the block above and the bottom of
                    // the block below, so a tick cannot pass its neighbors; e.g. neighbors at 50
                    // and 20 turn a request of 60 into 50.
                    double _NewValue = value > TickMaximum ? TickMaximum : value < TickMinimum ? TickMinimum : value;

                    // NaN and changes within DOUBLE_PRECISION of the current value are ignored.
                    if (!double.IsNaN(value) && Math.Abs(RangeValue - value) > DOUBLE_PRECISION)
                    {
                        // The edit filter sees both the raw and the clamped value and may refuse
                        // the change; with no filter the clamped value is applied.
                        if (_EditFilter == null || _EditFilter(this, value, _NewValue))
                        {
                            value = _NewValue;

                            // Both adjacent block limits move together so the blocks stay
                            // contiguous; a side whose limit is infinite is left alone, and a
                            // missing block is skipped inside the private setters.
                            if (!double.IsInfinity(RangeMaximum))
                            {
                                RangeMaximum = value;
                            }
                            if (!double.IsInfinity(RangeMinimum))
                            {
                                RangeMinimum = value;
                            }

                            OnPropertyChanged(nameof(RangeValue));
                        }
                    }
                }
            }

            /// <summary>
            /// Upper bound for dragging: the top of the block above, or double.MaxValue at the top
            /// end of the scale.
            /// </summary>
            public double TickMaximum => MaxBlock?.RangeMaximum ?? double.MaxValue;

            /// <summary>
            /// Lower bound for dragging: the bottom of the block below, or double.MinValue at the
            /// bottom end.
            /// </summary>
            public double TickMinimum => MinBlock?.RangeMinimum ?? double.MinValue;

            /// <summary>
            /// True when the upper block is finite and its span is below DOUBLE_PRECISION, meaning
            /// this tick coincides with the one above.
            /// </summary>
            public bool IsMaxBlockEmpty => MaxBlock != null ? !double.IsInfinity(MaxBlock.Range) && MaxBlock.Range < DOUBLE_PRECISION : false;

            public bool IsMinBlockEmpty => MinBlock != null ? !double.IsInfinity(MinBlock.Range) && MinBlock.Range < DOUBLE_PRECISION : false;

            /// <summary>
            /// Top end of the scale: no block above, or the block above is the open-ended one;
            /// OnDeleteTick uses this to remove the block below instead of merging.
            /// </summary>
            public bool IsMaximumTick => MaxBlock == null || double.IsInfinity(MaxBlock.RangeMaximum);

            /// <summary>
            /// Bottom end of the scale, by the same rule on the block below; OnDeleteTick then
            /// removes the block above.
            /// </summary>
            public bool IsMinimumTick => MinBlock == null || double.IsInfinity(MinBlock.RangeMinimum);

            /// <summary>Gets or sets whether the value of the tick is visible.</summary>
            public bool IsValueVisible
            {
                get
                {
                    return _IsValueVisible;
                }
                set
                {
                    SetProperty(ref _IsValueVisible, value);
                }
            }

            internal Block MaxBlock { get; private set; }

            internal Block MinBlock { get; private set; }

            /// <summary>
            /// The tick's value as seen from the block above, which is that block's lower limit;
            /// NaN when there is no block above.
            /// </summary>
            private double RangeMaximum
            {
                get
                {
                    return MaxBlock != null ? MaxBlock.RangeMinimum : double.NaN;
                }
                set
                {
                    // Writing goes through Block.RangeMinimum, which clamps the value and updates
                    // the item's Range, and is skipped for changes within DOUBLE_PRECISION.
                    if (MaxBlock != null && Math.Abs(MaxBlock.RangeMinimum - value) > DOUBLE_PRECISION)
                    {
                        MaxBlock.RangeMinimum = value;

                        OnPropertyChanged(nameof(RangeMaximum));
                        OnPropertyChanged(() => TickMaximum);
                    }
                }
            }

            /// <summary>
            /// The tick's value as seen from the block below, which is that block's upper limit;
            /// NaN when there is no block below.
            /// </summary>
            private double RangeMinimum
            {
                get
                {
                    return MinBlock != null ? MinBlock.RangeMaximum : double.NaN;
                }
                set
                {
                    if (MinBlock != null && Math.Abs(MinBlock.RangeMaximum - value) > DOUBLE_PRECISION)
                    {
                        // Writing goes through Block.RangeMaximum, which clamps against that
                        // block's minimum and updates its item's Range.
                        MinBlock.RangeMaximum = value;

                        OnPropertyChanged(nameof(RangeMinimum));
                        OnPropertyChanged(() => TickMinimum);
                    }
                }
            }
        }

        /// <summary>Represents average element for blocks and ticks in the editor.</summary>
        private class ListBoxViewModel : UIViewModel, IDisposable
        {
            /// <summary>Represents list of selected items.</summary>
            private IList _SelectedItemsInt;

            /// <summary>Field that actually stores items in the list.</summary>
            private IEnumerable<IUIColorScaleExItem> _ItemsSource;

            /// <summary>Represents collection of selected items.</summary>
            private IEnumerable<IUIColorScaleExItem> _SelectedItems;

            /// <summary>Lock for _SelectedItems when it changes collection.</summary>
            private bool _IsSelectedItemsChangedLocked;

            /// <summary>Lock for _SelectedItemsInt when it changes collection.</summary>
            private bool _IsSelectedItemsIntChangedLocked;

            /// <summary>Lock for updates.</summary>
            private bool _IsUpdateLocked;

            /// <summary>Represents row height and other items in stackpanel.</summary>
            private ItemsPanelTemplate _ItemsPanel;

            /// <summary>Command for adding a tick.</summary>
            private readonly ICommand<Block> _AddTickCommand;

            /// <summary>Command for deleting a tick.</summary>
            private readonly ICommand<Tick> _DeleteTickCommand;

            /// <summary>Collection that generates when ItemsSource from UIControl class is not null.</summary>
            private readonly ObservableCollection<IItem> _Items = new ObservableCollection<IItem>();

            /// <summary>Maximum possible value in editor.</summary>
            private double _Maximum = double.NaN;

            /// <summary>Minimum possible value in editor.</summary>
            private double _Minimum = double.NaN;

            /// <summary>
            /// List box height in pixels pushed by the control, and the height seen at the last
            /// visibility pass; comparing them tells growing from shrinking.
            /// </summary>
            private double _ActualHeight = double.NaN;
            private double _PrevActualHeight = double.NaN;

            /// <summary>Precision of the tick values.</summary>
            public byte TickPrecision { get; set; } = 4;

            /// <summary>Collection of all items including both tick values and ColorScaleItems.</summary>
            public IReadOnlyList<IItem> Items
            {
                get
                {
                    return _Items;
                }
            }

            /// <summary>Property that does not have bi-directional connection with SelectedItems property in UI control, but correctly works on DataBinding in XAML.</summary>
            public IList SelectedItemsInt
            {
                get
                {
                    return _SelectedItemsInt;
                }
                // Swapping the list moves the collection-changed subscription and runs a Reset
                // pass, which copies the list box's selected blocks into SelectedItems.
                set
                {
                    if (!Equals(_SelectedItemsInt, value))
                    {
                        if (_SelectedItemsInt is INotifyCollectionChanged _ChangedCollectionOld)
                        {
                            _ChangedCollectionOld.CollectionChanged -= OnSelectedItemsIntCollectionChanged;
                        }

                        _SelectedItemsInt = value;

                        if (_SelectedItemsInt is INotifyCollectionChanged _ChangedCollection)
                        {
                            _ChangedCollection.CollectionChanged += OnSelectedItemsIntCollectionChanged;
                        }
                        OnSelectedItemsIntCollectionChanged(_SelectedItemsInt, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }
            }

            /// <summary>Maximum possible value that this scale can show.</summary>
            public double Maximum
            {
                get
                {
                    return _Maximum;
                }
                set
                {
                    // Update runs only on a real change; Update may set Maximum or Minimum itself,
                    // which re-enters here but returns at once because _IsUpdateLocked is set.
                    if (SetProperty(ref _Maximum, value))
                    {
                        Update();
                    }
                }
            }

            /// <summary>Minimum possible value that this scale can show.</summary>
            public double Minimum
            {
                get
                {
                    return _Minimum;
                }
                set
                {
                    // Same re-entry rule as Maximum: a change from outside relays out all blocks,
                    // a change from Update does not.
                    if (SetProperty(ref _Minimum, value))
                    {
                        Update();
                    }
                }
            }

            /// <summary>Checks whether the Minimum value was assigned a value in XAML code.</summary>
            public bool HasMinBinding { get; set; }

            /// <summary>Checks whether the Maximum value was assigned a value in XAML code</summary>
            public bool HasMaxBinding { get; set; }

            /// <summary>Row height and other items in stackpanel.</summary>
            public ItemsPanelTemplate ItemsPanel => _ItemsPanel ?? (_ItemsPanel = GetItemsGrid(Items.OrderBy(i => i.Row).Select(i => i.Height).ToList(), ItemsGridName, true));

            /// <summary>Adding ticks.</summary>
            public ICommand AddTickCommand => _AddTickCommand;

            /// <summary>Deleting ticks.</summary>
            public ICommand DeleteTickCommand => _DeleteTickCommand;

            /// <summary>Actual height of the list box. When the value is updated, hides or shows the minimum and maximum values for ticks.</summary>
            public double ActualHeight
            {
                // Only the control writes this, on resize; each change reruns the label collision
                // pass.
                private get
                {
                    return _ActualHeight;
                }
                set
                {
                    if (SetProperty(ref _ActualHeight, value))
                    {
                        UpdateTicksValuesVisibility();
                    }
                }
            }

            /// <summary>Checks tick values during editing. If the check shows a false value, the editing is not performed.</summary>
            public UIColorScaleExTicksEditFilter TicksEditFilter { get; set; }

            /// <summary>Gets or sets a check for the location of the tick values on the scale. If the check shows a false value, the first value is not generated.</summary>
            public UIColorScaleExTicksCollisionFilter TicksCollisionFilter { get; set; }

            /// <summary>Collection of items for coloring that belongs to UIControl and is directly rendered in it.</summary>
            internal IEnumerable<IUIColorScaleExItem> ItemsSource
            {
                private get
                {
                    return _ItemsSource;
                }
                set
                {
                    // A different collection moves the subscription and rebuilds all ticks and
                    // blocks through a Reset; assigning the same instance does nothing, so
                    // in-place changes arrive only through CollectionChanged.
                    if (!Equals(_ItemsSource, value))
                    {
                        if (_ItemsSource is INotifyCollectionChanged _ChangedCollectionOld)
                        {
                            _ChangedCollectionOld.CollectionChanged -= OnItemsSourceCollectionChanged;
                        }

                        _ItemsSource = value;

                        if (_ItemsSource is INotifyCollectionChanged _ChangedCollection)
                        {
                            _ChangedCollection.CollectionChanged += OnItemsSourceCollectionChanged;
                        }
                        OnItemsSourceCollectionChanged(_ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }
            }

            /// <summary>Determines what item will be selecting with its index.</summary>
            internal IEnumerable<IUIColorScaleExItem> SelectedItems
            {
                get
                {
                    return _SelectedItems;
                }
                set
                {
                    // A new selection collection is subscribed to and immediately copied into the
                    // list box selection through a Reset pass.
                    if (!Equals(_SelectedItems, value))
                    {
                        if (_SelectedItems is INotifyCollectionChanged _ChangedCollectionOld)
                        {
                            _ChangedCollectionOld.CollectionChanged -= OnSelectedItemsCollectionChanged;
                        }

                        _SelectedItems = value;

                        if (_SelectedItems is INotifyCollectionChanged _ChangedCollection)
                        {
                            _ChangedCollection.CollectionChanged += OnSelectedItemsCollectionChanged;
                        }
                        OnSelectedItemsCollectionChanged(_SelectedItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }
            }

            public ListBoxViewModel()
            {
                // Only finite blocks with a span above DOUBLE_PRECISION can be split.
                _AddTickCommand = new RelayCommand<Block>(OnAddTick, block => !double.IsInfinity(block.Range) && block.Range > DOUBLE_PRECISION);
                // Deleting needs a source that implements IList and more than two ticks, so the
                // last two ticks can't be deleted.
                _DeleteTickCommand = new RelayCommand<Tick>(OnDeleteTick, (tick) => ItemsSource is IList && _Items.Count(i => i.IsTick) > 2);
            }

            /// <summary>Removes event handlers, cleaned collections and links to objects that can obstruct the garbage collector's work.</summary>
            public void Dispose()
            {
                _SelectedItemsInt.Clear();
                _SelectedItemsInt = null;
                _SelectedItems = null;

                // Disposing blocks and ticks drops their subscriptions on the source items and on
                // each other before the list is cleared.
                _Items.OfType<IDisposable>().ToList().ForEach(i => { i.Dispose(); });
                _Items.Clear();
                _ItemsSource = null;
                _ItemsPanel = null;
                TicksEditFilter = null;
                TicksCollisionFilter = null;
            }

            /// <summary>Adds new ticks between two editor items depending on how many blocks the user specifies.</summary>
            /// <param name="block">Block that creates new ticks.</param>
            /// <param name="numOfBlocks">How many new blocks will be created.</param>
            internal void AddTicks(Block block, int numOfBlocks)
            {
                // Needs a block, a source list that can be inserted into and at least two parts;
                // otherwise nothing happens.
                if (block != null && ItemsSource is IList _ItemsSourceAsList && numOfBlocks >= 2)
                {
                    IUIColorScaleExItem _Item = block.Item;
                    // Update returns early while this flag is set, so rebuilds triggered by the
                    // inserts below skip the layout; the Reset at the end lays everything out
                    // once.
                    _IsUpdateLocked = true;

                    // The split block keeps its item but shrinks to an equal share, and each new
                    // item gets the same share; e.g. Range 30 in 3 parts gives 10 each.
                    double _Range = _Item.Range = _Item.Range / numOfBlocks;
                    Color _StartColor = _Item.StartColor.ToColor();
                    Color _EndColor = _Item.EndColor.ToColor();

                    for (int i = 1; i < numOfBlocks; i++)
                    {
                        // _Comp is how far down the original block the i-th new boundary lies;
                        // e.g. i = 1 of 3 gives one third.
                        double _Comp = i / ((double)numOfBlocks);
                        // Each channel is interpolated between the two colors and rounded; e.g.
                        // red 0 to 255 at one third gives 85.
                        UIColorData _NewColor = _StartColor == _EndColor ? _StartColor.ToUIColorData() : new UIColorData((byte)Math.Round((_EndColor.A - _StartColor.A) * _Comp + _StartColor.A),
                                                                                                                         (byte)Math.Round((_EndColor.R - _StartColor.R) * _Comp + _StartColor.R),
                                                                                                                         (byte)Math.Round((_EndColor.G - _StartColor.G) * _Comp + _StartColor.G),
                                                                                                                         (byte)Math.Round((_EndColor.B - _StartColor.B) * _Comp + _StartColor.B));

                        var _Type = _Item.GetType();
                        // New items are created by reflection from the split item's runtime type,
                        // which must have a public parameterless constructor or this throws.
                        if (_Type.GetConstructor(Array.Empty<Type>()) == null)
                        {
                            throw new ArgumentException("Items / ItemsSource items should has default constructor.");
                        }

                        var _NewItem = (IUIColorScaleExItem)Activator.CreateInstance(_Type);
                        // _ItemNext is the item that currently holds the bottom part: the original
                        // item for i = 1, then the item inserted in the previous pass.
                        var _ItemNext = _ItemsSourceAsList[_ItemsSourceAsList.IndexOf(_Item) + i - 1] as IUIColorScaleExItem;

                        if (_ItemNext != null && _NewItem != null)
                        {
                            // The new item takes over the previous bottom color, and the boundary
                            // color becomes both the previous part's end and the new part's start,
                            // so the gradient runs on across the split.
                            _NewItem.EndColor = _ItemNext.EndColor;
                            _ItemNext.EndColor = _NewItem.StartColor = _NewColor;
                            _NewItem.Range = _Range;

                            // The new item goes directly below the original item plus the parts
                            // inserted so far, keeping the source ordered from top to bottom.
                            _ItemsSourceAsList.Insert(_ItemsSourceAsList.IndexOf(_Item) + i, _NewItem);
                        }
                    }
                    _IsUpdateLocked = false;
                    OnItemsSourceCollectionChanged(_ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }

            /// <summary>Processes events when the ItemsSource collection changes.</summary>
            private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                // Every change, whatever its kind, rebuilds the whole list from scratch, disposing
                // the old ticks and blocks first.
                _Items.OfType<IDisposable>().ToList().ForEach(i => { i.Dispose(); });
                _Items.Clear();

                if (ItemsSource != null)
                {
                    // The source is copied with ToList before the blocks are built.
                    List<Block> _Blocks = ItemsSource.ToList().Select(item => new Block(item)).ToList();

                    for (int i = 0; i < _Blocks.Count; i++)
                    {
                        Block _Block = _Blocks[i];

                        // Each block is preceded by a tick, except an open-ended first block,
                        // which has no upper bound to mark; the result reads tick, block, tick,
                        // block and so on.
                        if (_Items.Count > 0 || !double.IsInfinity(_Block.Range))
                        {
                            // The tick takes the previous block as its upper neighbor, or null for
                            // the first block, which makes it the top tick.
                            Block _BlockPrev = i > 0 ? _Blocks[i - 1] : _Items.Count > 0 ? _Items[_Items.Count - 1] as Block : null;
                            _Items.Add(new Tick(_BlockPrev, _Block, TickEditFilterInt) { Row = _Items.Count, ZIndex = TickZIndex - _Items.Count });
                        }

                        // Row is the position in _Items and ZIndex falls as rows go down; blocks
                        // use a higher base than ticks, and ticks a higher base than secondary
                        // ticks.
                        _Block.Row = _Items.Count;
                        _Block.ZIndex = BlockZIndex - _Items.Count;
                        _Items.Add(_Block);
                    }

                    Block _BlockLast = _Blocks.LastOrDefault();

                    // A closing tick goes under the last block unless that block is open-ended
                    // downward.
                    if (_BlockLast != null && !double.IsInfinity(_BlockLast.Range))
                    {
                        _Items.Add(new Tick(_BlockLast, null, TickEditFilterInt) { Row = _Items.Count, ZIndex = TickZIndex - _Items.Count });
                    }
                    // After the layout, the selection is re-applied because the blocks it referred
                    // to were replaced.
                    Update();

                    OnSelectedItemsCollectionChanged(_SelectedItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }

            /// <summary>Updates properties and creates additional structures in the component, binding to which gives full functionality and visual rendering of the color spectrum palette.</summary>
            private void Update()
            {
                // Skipped while locked or empty; at least one of Maximum and Minimum must be
                // finite, because the other is derived from it and the ranges.
                if (!_IsUpdateLocked && _Items.Count > 0)
                {
                    if ((!double.IsNaN(Maximum) && !double.IsInfinity(Maximum)) || (!double.IsNaN(Minimum) && !double.IsInfinity(Minimum)))
                    {
                        _IsUpdateLocked = true;

                        List<Block> _Blocks = _Items.OfType<Block>().ToList();
                        List<Block> _BlocksInf = _Blocks.Where(i => double.IsInfinity(i.Range)).ToList();

                        // An open-ended block anywhere but first or last throws.
                        if (_BlocksInf.Any(i => i != _Blocks.First() && i != _Blocks.Last()))
                        {
                            throw new Exception("UIColorScale item with infinity Range can only be on start or on end of the list.");
                        }
                        // Open-ended blocks get a fixed height of 20 pixels instead of a star
                        // share.
                        _BlocksInf.ForEach(i => { i.Height = new GridLength(INFINITY_BLOCK_HEIGHT); });

                        List<Block> _BlocksFin = _Blocks.Except(_BlocksInf).ToList();
                        // Sum of the finite ranges, with Math.Abs applied to the running total at
                        // each step; a NaN range throws.
                        double _RngSum = _BlocksFin.Aggregate(0.0, (acc, i) =>
                        {
                            return double.IsNaN(i.Range) ? throw new Exception("Range of item can not be NaN.") : Math.Abs(acc + i.Range);
                        });

                        // Maximum is derived from Minimum when it is missing or when only Minimum
                        // is bound; e.g. Minimum 0 and ranges 10 and 20 give Maximum 30. Otherwise
                        // Minimum is recomputed when it is missing or the span disagrees with the
                        // sum, e.g. Maximum 100 and a sum of 30 give Minimum 70.
                        if (double.IsNaN(Maximum) || double.IsInfinity(Maximum) || (HasMinBinding && !HasMaxBinding))
                        {
                            Maximum = Minimum + _RngSum;
                        }
                        else if (double.IsNaN(Minimum) || double.IsInfinity(Minimum) || Math.Abs(Math.Abs(Maximum - Minimum) - _RngSum) > DOUBLE_PRECISION)
                        {
                            Minimum = Maximum - _RngSum;
                        }

                        for (int i = 0; i < _Blocks.Count; i++)
                        {
                            var _Block = _Blocks[i];
                            // Limits are reset to NaN first so the setters skip clamping and range
                            // write-back against stale values from the previous layout.
                            _Block.RangeMaximum = double.NaN;
                            _Block.RangeMinimum = double.NaN;

                            if (double.IsInfinity(_Block.Range))
                            {
                                // An open-ended first block runs from positive infinity down to
                                // Maximum; an open-ended last block runs from Minimum down to
                                // negative infinity.
                                if (i == 0)
                                {
                                    _Block.RangeMaximum = double.PositiveInfinity;
                                    _Block.RangeMinimum = Maximum;
                                }
                                else
                                {
                                    _Block.RangeMaximum = Minimum;
                                    _Block.RangeMinimum = double.NegativeInfinity;
                                }
                            }
                            else
                            {
                                // Finite blocks are stacked from the top: each starts at the
                                // previous block's minimum, e.g. Maximum 30 with ranges 10 and 20
                                // gives 30 to 20, then 20 to 0.
                                _Block.RangeMaximum = i == 0 ? Maximum : _Blocks[i - 1].RangeMinimum;
                                _Block.RangeMinimum = _Block.RangeMaximum - _Block.Range;
                            }
                            // Subscribing each block lets later range changes, such as those from
                            // moving a tick, reach UpdatePanel.
                            _Block.PropertyChanged += UpdatePanel;
                        }
                        // Called directly with a null sender so rows are laid out without
                        // adjusting Maximum or Minimum.
                        UpdatePanel(null, new PropertyChangedEventArgs(nameof(IUIColorScaleExItem.Range)));
                        _IsUpdateLocked = false;
                    }
                }
            }

            /// <summary>Refreshes grid in UIControls template when certain blocks is changed.</summary>
            /// <param name="sender">Block instance.</param>
            /// <param name="args">Property changed event arguments.</param>
            private void UpdatePanel(object sender, PropertyChangedEventArgs args)
            {
                // Only Range changes matter; other block notifications are ignored here.
                if (args.PropertyName == nameof(IUIColorScaleExItem.Range))
                {
                    List<Block> _BlocksFin = _Items.OfType<Block>().Where(block => !double.IsInfinity(block.Range)).ToList();
                    // Zero-span blocks are left out of the scale factor but still get a rounded
                    // star height, which is 0 for them.
                    List<Block> _BlocksGreaterThanZero = _BlocksFin.Where(block => block.Range > DOUBLE_PRECISION).ToList();
                    double _RangeSum = _BlocksGreaterThanZero.Aggregate(0.0, (acc, i) => Math.Abs(acc + i.Range));
                    // Same scaling as for secondary ticks; e.g. ranges 10 and 20 give 1000 / 30 ×
                    // 2, about 66.7, so heights of 667 and 1333 stars.
                    double _Multiplier = _BlocksGreaterThanZero.Count > 0 ? _MULTIPLIER * (1 / _RangeSum) * (_BlocksGreaterThanZero.Max(i => i.Range) / _BlocksGreaterThanZero.Min(i => i.Range)) : 1;

                    _BlocksFin.ForEach(i => { i.Height = new GridLength(Math.Round(i.Range * _Multiplier), GridUnitType.Star); });

                    if (sender != null)
                    {
                        // When the first finite block's top drifts from Maximum, for instance
                        // after the top tick moved, Maximum is recomputed as Minimum plus all
                        // finite ranges; likewise the last block's bottom drives Minimum.
                        if (sender == _BlocksFin[0] && Math.Abs(Maximum - ((Block)sender).RangeMaximum) > DOUBLE_PRECISION)
                        {
                            Maximum = Minimum + _BlocksFin.Aggregate(0.0, (acc, b) => Math.Abs(acc + b.Range));
                        }
                        else if (sender == _BlocksFin[_BlocksFin.Count - 1] && Math.Abs(Minimum - ((Block)sender).RangeMinimum) > DOUBLE_PRECISION)
                        {
                            Minimum = Maximum - _BlocksFin.Aggregate(0.0, (acc, b) => Math.Abs(acc + b.Range));
                        }
                    }

                    // Row heights changed, so label spacing is checked again before the panel is
                    // rebuilt.
                    UpdateTicksValuesVisibility();

                    // Clearing the cache makes the ItemsPanel getter build a new template from the
                    // current row heights when the binding reads it after this notification.
                    _ItemsPanel = null;
                    OnPropertyChanged(() => ItemsPanel);
                }
            }

            /// <summary>Performs actions for resize of the block.</summary>
            /// <param name="block">Item that will be resized.</param>
            private void OnAddTick(Block block)
            {
                // The command always splits a block in two.
                AddTicks(block, _DEFAULT_NUM_OF_ADITIONAL_TICKS);
            }

            /// <summary>Performs procedures to remove a tick from the collection.</summary>
            /// <param name="tick">Tick to remove.</param>
            private void OnDeleteTick(Tick tick)
            {
                // Update stays locked while the source list is edited below; the Reset at the end
                // rebuilds and lays out once.
                _IsUpdateLocked = true;

                if (!(ItemsSource is IList _ItemsSource))
                {
                    return;
                }

                // The top tick removes the block below it and Maximum drops to that block's
                // bottom; the bottom tick removes the block above it and Minimum rises to that
                // block's top.
                if (tick.IsMaximumTick)
                {
                    Maximum = tick.MinBlock.RangeMinimum;
                    _ItemsSource.Remove(tick.MinBlock.Item);
                }
                else if (tick.IsMinimumTick)
                {
                    Minimum = tick.MaxBlock.RangeMaximum;
                    _ItemsSource.Remove(tick.MaxBlock.Item);
                }
                else
                {
                    // An inner tick merges the block below into the one above: the lower block's
                    // end color moves up only when some item in the source has a gradient, so a
                    // scale of solid colors keeps the upper color.
                    if (ItemsSource.Any(item => item.StartColor != item.EndColor))
                    {
                        tick.MaxBlock.Item.EndColor = tick.MinBlock.Item.EndColor;
                    }
                    // The upper item takes the combined range, so the total span and both bounds
                    // stay the same.
                    tick.MaxBlock.Item.Range += tick.MinBlock.Item.Range;
                    tick.MinBlock.Item.Range = 0;

                    _ItemsSource.Remove(tick.MinBlock.Item);
                }
                _IsUpdateLocked = false;
                OnItemsSourceCollectionChanged(_ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            /// <summary>Legerdemain for bi-directional connection with XAML.</summary>
            private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                // Selects every block whose item is in SelectedItems; the lock flag stops the list
                // box's resulting change events from being copied back.
                if (_SelectedItemsInt != null && !_IsSelectedItemsChangedLocked)
                {
                    _IsSelectedItemsIntChangedLocked = true;
                    _SelectedItemsInt.Clear();

                    if (_SelectedItems != null)
                    {
                        _Items.OfType<Block>().Where(block => block.Item != null && _SelectedItems.Contains(block.Item)).ToList().ForEach(block => { _SelectedItemsInt.Add(block); });
                    }
                    _IsSelectedItemsIntChangedLocked = false;
                }
            }

            /// <summary>Legerdemain for bi-directional connection with XAML.</summary>
            private void OnSelectedItemsIntCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                // The reverse direction: the outer collection is cleared and refilled with the
                // items of the selected blocks, which works only when it implements IList.
                if (_SelectedItems != null && !_IsSelectedItemsIntChangedLocked)
                {
                    _IsSelectedItemsChangedLocked = true;
                    (_SelectedItems as IList)?.Clear();
                    _SelectedItemsInt.OfType<Block>().Where(block => block.Item != null).ToList().ForEach(block => { (_SelectedItems as IList)?.Add(block.Item); });
                    _IsSelectedItemsChangedLocked = false;
                }
            }

            /// <summary>Standard filter for the editing ticks.</summary>
            /// <param name="tick">Edit tick.</param>
            /// <param name="value">Current value for edit.</param>
            /// <param name="correctedValue">Limited value for edit.</param>
            private bool TickEditFilterInt(Tick tick, double value, double correctedValue)
            {
                // Adapts the public filter, which receives the items above and below the tick
                // (null at an end) instead of the private tick type.
                if (TicksEditFilter != null)
                {
                    return TicksEditFilter(tick.MaxBlock?.Item, tick.MinBlock?.Item, value, correctedValue);
                }
                return true;
            }

            /// <summary>Validates ticks for on-screen display when chaging the actual size of the component.</summary>
            private void UpdateTicksValuesVisibility()
            {
                // Nothing happens until the list box height has been reported.
                if (!double.IsNaN(ActualHeight))
                {
                    // With no filter set, DefaultTicksCollisionFilter decides which crowded label
                    // stays.
                    UIColorScaleExTicksCollisionFilter _TicksCollisionFilterInt = TicksCollisionFilter ?? new UIColorScaleExTicksCollisionFilter(DefaultTicksCollisionFilter);
                    IFontDefinition _FontDefinition = ApplicationResources.Instance.ActiveTheme.Settings[EFontSetting.ColorScaleEditor];

                    // The sample number is measured in the theme's color scale font; its extent is
                    // the vertical space one label needs.
                    FormattedText _FormattedText = new FormattedText("-0.123456789",
                                                                     CultureInfo.CurrentCulture,
                                                                     FlowDirection.LeftToRight,
                                                                     new Typeface(_FontDefinition.FontFamily, _FontDefinition.FontStyle, _FontDefinition.FontWeight, FontStretches.Normal),
                                                                     _FontDefinition.FontSize,
                                                                     Brushes.Transparent,
                                                                     null,
                                                                     TextFormattingMode.Ideal);
                    double _HeightFormattedText = _FormattedText.Extent;
                    List<Block> _Blocks = _Items.OfType<Block>().ToList();

                    List<Block> _BlocksInf = _Blocks.Where(i => double.IsInfinity(i.Range)).ToList();
                    // Pixels left for finite blocks after 20 per open-ended block; _Coef turns a
                    // value difference into pixels, e.g. 400 pixels over a span of 100 gives 4
                    // pixels per unit.
                    double _StarActualHeight = ActualHeight - _BlocksInf.Count * INFINITY_BLOCK_HEIGHT;
                    double _Range = Maximum - Minimum;
                    double _Coef = _StarActualHeight / _Range;

                    // Each tick is paired with a flag telling whether it is a secondary tick, and
                    // all ticks are sorted by value from top to bottom.
                    List<Pair<ITick, bool>> _Ticks = _Items.OfType<ITick>().Select(tick => new Pair<ITick, bool>(tick, false)).ToList(); // tick, isSecondary
                    List<Pair<ITick, bool>> _SecondaryTicks = _Blocks.SelectMany(block => block.SecondaryTicks).Select(tick => new Pair<ITick, bool>(tick, true)).ToList();
                    List<Pair<ITick, bool>> _OrderedTicks = _Ticks.Concat(_SecondaryTicks).OrderByDescending(pair => pair.First.RangeValue).ToList();

                    // When the list box has grown, every label is made visible again and thinned
                    // anew; when it shrinks, labels already hidden stay hidden.
                    if (!double.IsNaN(_PrevActualHeight) && _PrevActualHeight < _ActualHeight)
                    {
                        _OrderedTicks.ForEach(pair => { pair.First.IsValueVisible = true; });
                    }
                    _PrevActualHeight = ActualHeight;

                    // Each pass drops hidden labels and checks each neighboring pair once more; it
                    // repeats while a pass hid something, so e.g. three crowded labels lose the
                    // middle one first and then the outer two are compared.
                    do
                    {
                        _OrderedTicks = _OrderedTicks.Where(pair => pair.First.IsValueVisible).ToList();

                        for (int i = 0; i < _OrderedTicks.Count - 1; i++)
                        {
                            if (_OrderedTicks[i].First.IsValueVisible && _OrderedTicks[i + 1].First.IsValueVisible)
                            {
                                double _ValueRange = Math.Abs(_OrderedTicks[i].First.RangeValue - _OrderedTicks[i + 1].First.RangeValue);

                                // E.g. values 50 and 48 at 4 pixels per unit are 8 pixels apart,
                                // too close for a 12 pixel label.
                                if (_ValueRange * _Coef < _HeightFormattedText)
                                {
                                    UIColorScaleExTicksCollisionFilterResult _DeleteResult = _TicksCollisionFilterInt(_OrderedTicks[i].First.RangeValue, _OrderedTicks[i].Second, _OrderedTicks[i + 1].First.RangeValue, _OrderedTicks[i + 1].Second);

                                    // FirstValue keeps the upper label and hides the lower one;
                                    // any other result hides the upper one.
                                    if (_DeleteResult == UIColorScaleExTicksCollisionFilterResult.FirstValue)
                                    {
                                        _OrderedTicks[i + 1].First.IsValueVisible = false;
                                    }
                                    else
                                    {
                                        _OrderedTicks[i].First.IsValueVisible = false;
                                    }
                                }
                            }
                        }
                    }
                    while (_OrderedTicks.Any(pair => !pair.First.IsValueVisible));
                }
            }

            /// <summary>Default filter for checking the collision of block values.</summary>
            /// <param name="firstValue">Value for the first block.</param>
            /// <param name="isFirstValueGenerated">Flag that shows whether the value for the first block was generated or not.</param>
            /// <param name="secondValue">Value for the second block.</param>
            /// <param name="isSecondValueGenerated">Flag that shows whether the value of the second block was generated or not.</param>
            private UIColorScaleExTicksCollisionFilterResult DefaultTicksCollisionFilter(double firstValue, bool isFirstValueGenerated, double secondValue, bool isSecondValueGenerated)
            {
                // Tolerance matches the displayed precision: TickPrecision 4 gives 0.0001.
                double _Tolerance = Math.Pow(10, -TickPrecision);

                // Labels at Maximum win first, then labels at Minimum; the order of the checks
                // sets this priority.
                if (Math.Abs(firstValue - Maximum) <= _Tolerance)
                {
                    return UIColorScaleExTicksCollisionFilterResult.FirstValue;
                }
                if (Math.Abs(secondValue - Maximum) <= _Tolerance)
                {
                    return UIColorScaleExTicksCollisionFilterResult.SecondValue;
                }

                if (Math.Abs(firstValue - Minimum) <= _Tolerance)
                {
                    return UIColorScaleExTicksCollisionFilterResult.FirstValue;
                }
                if (Math.Abs(secondValue - Minimum) <= _Tolerance)
                {
                    return UIColorScaleExTicksCollisionFilterResult.SecondValue;
                }

                // Between two ticks of the same kind, the one at zero (when the scale spans zero)
                // or at the midpoint wins; between kinds, the real tick beats the secondary one.
                if (isFirstValueGenerated == isSecondValueGenerated)
                {
                    // E.g. Maximum 10 and Minimum −10 give 0; Maximum 100 and Minimum 20 give 60.
                    double _MaxMinAvgValueOrNull = Maximum >= 0 && Minimum <= 0 ? 0 : (Maximum + Minimum) / 2;

                    if (Math.Abs(firstValue - _MaxMinAvgValueOrNull) <= _Tolerance)
                    {
                        return UIColorScaleExTicksCollisionFilterResult.FirstValue;
                    }
                    if (Math.Abs(secondValue - _MaxMinAvgValueOrNull) <= _Tolerance)
                    {
                        return UIColorScaleExTicksCollisionFilterResult.SecondValue;
                    }
                }
                else
                {
                    if (isFirstValueGenerated)
                    {
                        return UIColorScaleExTicksCollisionFilterResult.SecondValue;
                    }
                    return UIColorScaleExTicksCollisionFilterResult.FirstValue;
                }
                // With no rule matching, the upper label is kept.
                return UIColorScaleExTicksCollisionFilterResult.FirstValue;
            }
        }

        static UIColorScaleEx()
        {
            AddTicksModeProperty = DependencyProperty.Register(nameof(AddTicksMode), typeof(EUIColorScaleExAddTicksMode), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(default(EUIColorScaleExAddTicksMode)));
            CanUserDeleteTicksProperty = DependencyProperty.Register(nameof(CanUserDeleteTicks), typeof(bool), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));
            CanUserEditMinMaxProperty = DependencyProperty.Register(nameof(CanUserEditMinMax), typeof(bool), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));
            CanUserEditTicksProperty = DependencyProperty.Register(nameof(CanUserEditTicks), typeof(bool), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // Both internal properties are registered as attached and inheriting, so a value set
            // on the control is visible to elements in its template.
            InternalIsInEditModeProperty = DependencyProperty.RegisterAttached(nameof(InternalIsInEditMode), typeof(bool), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
            InternalTickPrecisionProperty = DependencyProperty.RegisterAttached(nameof(InternalTickPrecision), typeof(byte), typeof(UIColorScaleEx), new FrameworkPropertyMetadata((byte)4, FrameworkPropertyMetadataOptions.Inherits));

            IsInEditModeProperty = DependencyProperty.Register(nameof(IsInEditMode), typeof(bool), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // A new ItemsSource goes to the view model through OnItemsSourceChanged.
            ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<IUIColorScaleExItem>), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => { ((UIColorScaleEx)o).OnItemsSourceChanged(args.NewValue as IEnumerable<IUIColorScaleExItem>); }));
            // Maximum and Minimum default to NaN, meaning unset, and bind two-way so values the
            // view model derives reach bound sources; their coerce callbacks return the value
            // unchanged.
            MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsArrange, (o, args) => { ((UIColorScaleEx)o).OnMaximumChanged((double)args.NewValue); }, (o, value) => { return ((UIColorScaleEx)o).CoerceMaximum((double)value); }));
            MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsArrange, (o, args) => { ((UIColorScaleEx)o).OnMinimumChanged((double)args.NewValue); }, (o, value) => { return ((UIColorScaleEx)o).CoerceMinimum((double)value); }));
            SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IEnumerable<IUIColorScaleExItem>), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) => { ((UIColorScaleEx)o).OnSelectedItemsChanged(args.NewValue as IEnumerable<IUIColorScaleExItem>); }));
            TickPlacementProperty = DependencyProperty.Register(nameof(TickPlacement), typeof(EUIColorScaleExTickPlacement), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(EUIColorScaleExTickPlacement.Right, FrameworkPropertyMetadataOptions.AffectsMeasure));
            TickPrecisionProperty = DependencyProperty.Register(nameof(TickPrecision), typeof(byte), typeof(UIColorScaleEx), new FrameworkPropertyMetadata((byte)4, FrameworkPropertyMetadataOptions.AffectsMeasure));
            TicksAdditionalLabelProperty = DependencyProperty.Register(nameof(TicksAdditionalLabel), typeof(object), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // This property has no change callback, so a filter set after loading reaches the view
            // model only when it is created again.
            TicksCollisionFilterProperty = DependencyProperty.Register(nameof(TicksCollisionFilter), typeof(UIColorScaleExTicksCollisionFilter), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(null));
            TicksEditFilterProperty = DependencyProperty.Register(nameof(TicksEditFilter), typeof(UIColorScaleExTicksEditFilter), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(null, (o, args) => { ((UIColorScaleEx)o).OnTicksEditFilterChanged(args.NewValue as UIColorScaleExTicksEditFilter); }));
            TickToolBarItemsSourceProperty = DependencyProperty.Register(nameof(TickToolBarItemsSource), typeof(IEnumerable<IUIToolBarItem>), typeof(UIColorScaleEx), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

            EditTicksConverter = new EditTicksConverterInt();
            MinMaxContentToVisibilityConverter = new MinMaxContentToVisibility();

            // Makes the control look up the default style keyed by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIColorScaleEx), new FrameworkPropertyMetadata(typeof(UIColorScaleEx)));
        }

        public UIColorScaleEx()
        {
            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);

            // Load and unload create and tear down the view model, so a control that is removed
            // and re-added gets a fresh one.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>Initializes the component when it is loaded.</summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs args)
        {
            if (_IsInDesignMode)
            {
                return;
            }
            // Builds the view model if a template with a list box is already applied and none
            // exists yet.
            LoadListBoxVM();
        }

        /// <summary>Component unloading procedure.</summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_IsInDesignMode)
            {
                return;
            }
            UnloadListBoxVM();
        }

        /// <summary>Removes event handlers, cleaned collections and links to objects that can obstruct the garbage collector's work.</summary>
        public void Dispose()
        {
            // Runs on the control's dispatcher; detaching Unloaded first means the teardown done
            // here is not run again when the control later leaves the tree.
            Dispatcher?.Invoke(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }

        /// <summary>Called when overriding resources.</summary>
        public override void OnApplyTemplate()
        {
            // Tears down the view model built for any previous template before the template parts
            // change.
            UnloadListBoxVM();
            base.OnApplyTemplate();

            if (_IsInDesignMode)
            {
                return;
            }
            // LoadListBoxVM looks up PART_ListBox; a template without it throws just below.
            ApplyTemplate();
            LoadListBoxVM();

            if (_ListBox == null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(ListBoxName, typeof(ListBox), null);
            }
            // Escape during a drag cancels it and marks the cancel so the next button release does
            // not add ticks.
            KeyUp += (o, e) =>
            {
                if (_IsDragging && e.Key == Key.Escape)
                {
                    ClearDragging();
                    _IsDraggingCanceled = true;
                }
            };

            // When containers are generated, each block's container hooks the first UIButton in
            // its visual tree to the drag handlers when it loads and unhooks them when it unloads;
            // ticks are skipped.
            _ListBox.ItemContainerGenerator.StatusChanged += (o, e) =>
            {
                foreach (object _Item in _ListBox.Items)
                {
                    if (!(_Item is Tick))
                    {
                        DependencyObject d = _ListBox.ItemContainerGenerator.ContainerFromItem(_Item);

                        if (d is ListBoxItem _Elem)
                        {
                            _Elem.Loaded += (o1, e1) =>
                            {
                                if (ExtendedVisualTreeHelper.FindVisualChild(_Elem, typeof(UIButton), true) is UIButton _BtnElem)
                                {
                                    _BtnElem.PreviewMouseLeftButtonDown += OnPreviewMouseDown;
                                    _BtnElem.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                                    _BtnElem.MouseEnter += OnMouseEnter;
                                    _BtnElem.MouseLeave += OnMouseLeave;
                                }
                            };

                            _Elem.Unloaded += (o1, e1) =>
                            {
                                if (ExtendedVisualTreeHelper.FindVisualChild(_Elem, typeof(UIButton), true) is UIButton _BtnElem)
                                {
                                    _BtnElem.PreviewMouseLeftButtonDown -= OnPreviewMouseDown;
                                    _BtnElem.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
                                    _BtnElem.MouseEnter -= OnMouseEnter;
                                    _BtnElem.MouseLeave -= OnMouseLeave;
                                }
                            };
                        }
                    }
                }
            };

            // FindResource throws when a key is missing, so these four styles must be reachable
            // from the control.
            _AdornerTickStyle = FindResource(_ADORNER_TICK_STYLE_KEY) as Style;
            _AdornerNumericStyle = FindResource(_ADORNER_NUMERIC_STYLE_KEY) as Style;
            _AdornerPanelStyle = FindResource(_ADORNER_PANEL_STYLE_KEY) as Style;
            _AdornerButtonStyle = FindResource(_ADORNER_BUTTON_STYLE_KEY) as Style;
        }

        /// <summary>Called when the component size is changed.</summary>
        /// <param name="sizeInfo">Info about size. Current and new information about the size of the component.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // The collision pass works in list box pixels, so it gets the list box's height rather
            // than the control's.
            if (_ListBoxVM != null && _ListBox != null)
            {
                _ListBoxVM.ActualHeight = _ListBox.ActualHeight;
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIColorScaleExAutomationPeer(this);
        }

        /// <summary>Automation peer of the color scale.</summary>
        private class UIColorScaleExAutomationPeer : FrameworkElementAutomationPeer
        {
            public UIColorScaleExAutomationPeer(FrameworkElement owner) : base(owner)
            {
            }
        }

        /// <summary>Called when the mouse leaves the element.</summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_IsDragging)
            {
                ClearDragging();
            }
        }

        /// <summary>Called when the mouse enters the element.</summary>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering records the item and button and shows a two-part preview; the button's
            // content is saved for restoring later.
            _CurrentItem = ExtendedVisualTreeHelper.FindAncestor<ListBoxItem>((DependencyObject)e.OriginalSource as UIElement);
            _AddButton = sender as Button;
            _AddButtonContent = _AddButton?.Content;

            PrepareAdorner(2);
        }

        /// <summary>Called when the left mouse button is pressed on the add tick button;
        /// records the mouse position and the current item and registers the PreviewMouseMove event of the button.</summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging only splits blocks in TwoBlocks mode.
            if (AddTicksMode == EUIColorScaleExAddTicksMode.TwoBlocks)
            {
                _StartPoint = e.GetPosition(null);

                if (!(sender is Button _Element))
                {
                    return;
                }
                _CurrentItem = ExtendedVisualTreeHelper.FindAncestor<ListBoxItem>((DependencyObject)e.OriginalSource as UIElement);

                // No drag starts unless the item is at least twice as tall as the button.
                if (_CurrentItem == null || _CurrentItem.RenderSize.Height * 0.5 < _Element.RenderSize.Height)
                {
                    return;
                }
                // Move tracking is attached to the pressed button and removed again in
                // ClearDragging.
                _Element.PreviewMouseMove += OnPreviewMouseMove;
            }
        }

        /// <summary>Called when the left mouse button is released completes the process of adding ticks.</summary>
        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release after Escape only clears the cancel flag.
            if (_IsDraggingCanceled)
            {
                _IsDraggingCanceled = false;
                return;
            }

            if (!(sender is Button) || AddTicksMode != EUIColorScaleExAddTicksMode.TwoBlocks || _IsDragging == false)
            {
                return;
            }

            if (_CurrentItem != null)
            {
                var _ListBoxItemPos = e.GetPosition(null);
                // The part count is computed from the same vertical distance the preview used.
                double _Diff = _ListBoxItemPos.Y - _StartPoint.Y;

                // GetNumOfItems can return 0 or 1, which AddTicks ignores because it needs at
                // least two parts.
                _ListBoxVM.AddTicks(_CurrentItem.DataContext as Block, GetNumOfItems(_Diff));
            }
            ClearDragging();
        }

        /// <summary>Called when the mouse moves, starts adding ticks to work. Adds the adorner to the current element, new block, and new ticks.</summary>
        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point _ListBoxItemPos = e.GetPosition(null);
            double _Diff = _ListBoxItemPos.Y - _StartPoint.Y;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Dragging starts once the pointer moves down past the system threshold; after
                // that any movement updates the preview.
                if (_Diff > SystemParameters.MinimumVerticalDragDistance || _IsDragging)
                {
                    _Arrow = ExtendedVisualTreeHelper.FindVisualChild(_CurrentItem, _ADD_ARROW_NAME) as Path;
                    if (_Arrow != null) { _Arrow.Opacity = DISABLED_OPACITY; }

                    _AddButton = sender as Button;
                    if (_AddButton != null) { _AddButton.Opacity = DISABLED_OPACITY; }

                    _IsDragging = true;
                    Cursor = UICursors.DragDown;

                    PrepareAdorner(GetNumOfItems(_Diff));
                }
            }
        }

        /// <summary>Detach adaptable element to operate.</summary>
        private void DetachAdorner()
        {
            // Removes the preview from the layer and disconnects its child so the grid can be
            // built again on the next count.
            if (_AdornerLayer != null && _Adorner != null)
            {
                _AdornerLayer.Remove(_Adorner);
                _Adorner.DisconnectChild();
                _Adorner = null;
            }
        }

        /// <summary>Attach adaptable element to operate.</summary>
        /// <param name="adornedElement">Element that will be adapted.</param>
        private void AttachAdorner(FrameworkElement adornedElement)
        {
            // Needs no existing adorner, an adorner layer and a current add button; otherwise
            // nothing is shown.
            if (_Adorner != null || adornedElement == null || _AdornerLayer == null || _AddButton == null)
            {
                return;
            }

            Grid _GridAdorner = new Grid() { Width = adornedElement.RenderSize.Width, Height = adornedElement.RenderSize.Height, VerticalAlignment = VerticalAlignment.Stretch, IsHitTestVisible = false };
            Grid _GridPanelAdorner = _GridAdorner;
            StackPanel _StackPanelAdorner = new StackPanel();

            _GridPanelAdorner.Children.Add(_StackPanelAdorner);

            // For more than two parts the button shows the number of new ticks, e.g. 4 parts show
            // 3.
            if (_NumOfItems > 2)
            {
                _AddButton.Content = new UITextBlock() { Style = _AdornerButtonStyle, Text = (_NumOfItems - 1).ToString(CultureInfo.CurrentCulture) };
            }
            else
            {
                _AddButton.Content = _AddButtonContent;
            }

            // Each preview part gets an equal share of the item's rendered height.
            double _ItemH = adornedElement.RenderSize.Height / _NumOfItems;

            var _Block = (_CurrentItem.DataContext as Block);

            if (_Block == null)
            {
                return;
            }

            // Value step per part, e.g. a block from 30 to 0 in 3 parts gives preview boundaries
            // at 20 and 10.
            double _Diff = (_Block.RangeMaximum - _Block.RangeMinimum) / _NumOfItems;

            for (int i = 0; i < _NumOfItems - 1; i++)
            {
                Border _Border = new Border() { Style = _AdornerTickStyle };
                // Labels show only when the item is taller than 64 pixels, twice the minimum item
                // height.
                UINumericBox _UINumericBox = new UINumericBox() { Style = _AdornerNumericStyle, Tag = TickPlacement, Precision = TickPrecision, Value = _Block.RangeMaximum - _Diff * (i + 1), Visibility = adornedElement.RenderSize.Height / 2 > _ZUI_ITEM_MIN_HEIGHT ? Visibility.Visible : Visibility.Collapsed };

                Border _BorderPanel = new Border() { Height = _ItemH };
                StackPanel _StackPanel = new StackPanel() { Style = _AdornerPanelStyle, Tag = TickPlacement };

                _StackPanel.Children.Add(_Border);
                // The number goes before the tick mark for Left placement and after it otherwise.
                _StackPanel.Children.Insert(TickPlacement == EUIColorScaleExTickPlacement.Left ? 0 : 1, _UINumericBox);
                _BorderPanel.Child = _StackPanel;

                _StackPanelAdorner.Children.Add(_BorderPanel);
            }

            _Adorner = new UIFrameworkElementAdorner(_GridAdorner, adornedElement, false);
            _AdornerLayer.Add(_Adorner);
        }

        /// <summary>Clears any data instances after adding ticks.</summary>
        private void ClearDragging()
        {
            // Move tracking and button appearance are restored only if a drag began; after a hover
            // alone the saved state is just dropped.
            if (_AddButton != null)
            {
                if (_IsDragging)
                {
                    _AddButton.PreviewMouseMove -= OnPreviewMouseMove;
                    _AddButton.Opacity = 1;
                    _AddButton.Content = _AddButtonContent;
                }
                _AddButtonContent = null;
                _AddButton = null;
            }

            if (_Arrow != null) { _Arrow.Opacity = 1; _Arrow = null; }

            Cursor = null;
            _IsDragging = false;
            _CurrentItem = null;
            _NumOfItems = 0;

            DetachAdorner();
        }

        /// <summary>Calculates the number of blocks from the drag distance.</summary>
        /// <param name="diff">Height update difference.</param>
        private int GetNumOfItems(double diff)
        {
            // The height left after pulling down by diff, never below 32 pixels, divides the item
            // height: a 200 pixel item gives 2 parts at diff 0, 4 at diff 50 and 6 at diff 90; a
            // negative diff gives 0.
            int _Result = 0;

            if (diff >= 0 && _CurrentItem != null && _AddButton != null)
            {
                double _H = _CurrentItem.ActualHeight * 0.5 - diff;

                if (_H < _ZUI_ITEM_MIN_HEIGHT)
                {
                    _H = _ZUI_ITEM_MIN_HEIGHT;
                }
                _Result = (int)Math.Floor(_CurrentItem.ActualHeight / _H);
            }
            return _Result;
        }

        /// <summary>Prepares the adorner when the number of blocks changes.</summary>
        /// <param name="numOfItems">Number of blocks shown in the adorner.</param>
        private void PrepareAdorner(int numOfItems)
        {
            // Rebuilds only when the count changes and an item is known.
            if (_NumOfItems != numOfItems && _CurrentItem != null)
            {
                _NumOfItems = numOfItems;

                if (_AdornerLayer == null)
                {
                    _AdornerLayer = AdornerLayer.GetAdornerLayer(_CurrentItem);
                }

                if (_Adorner != null)
                {
                    DetachAdorner();
                }

                AttachAdorner(_CurrentItem);
            }
        }

        /// <summary>Creates a grid of specified elements that have different sizes, but with spacing between rows / columns.</summary>
        /// <param name="items">List of grid rows sizes.</param>
        /// <param name="gridName">Grid name.</param>
        /// <param name="isSharedSizeScope">isSharedSizeScope variable is not set. isSharedSizeScope there is a property used for column and row definitions. This shared model allows you to synchronize the size individually or in columns throughout the grid. Set to True to activate this function.</param>
        private static ItemsPanelTemplate GetItemsGrid(IList<GridLength> items, string gridName, bool isSharedSizeScope = false)
        {
            // Builds the panel as XAML text and parses it, one row definition per height in the
            // given order; a GridLength's string form, such as 667* or 20, is valid for the Height
            // attribute.
            string _ItemsGrid = "<ItemsPanelTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
                                "<Grid x:Name='" + gridName + "' HorizontalAlignment='Stretch' VerticalAlignment='Stretch' " + (isSharedSizeScope ? "IsSharedSizeScope ='True'>" : ">") +
                                "<Grid.RowDefinitions>";

            foreach (GridLength _Item in items)
            {
                _ItemsGrid += "<RowDefinition Height = '" + _Item + "'/>";
            }

            _ItemsGrid += "</Grid.RowDefinitions>" +
                          "</Grid>" +
                          "</ItemsPanelTemplate>";

            // The grid name goes into x:Name, so it must be a valid XAML name.
            return XamlReader.Parse(_ItemsGrid) as ItemsPanelTemplate;
        }

        private void LoadListBoxVM()
        {
            // Runs only when no view model and no list box exist, so repeated Loaded events do not
            // build a second one.
            if (_ListBoxVM == null && _ListBox == null)
            {
                _ListBox = GetTemplateChild(ListBoxName) as ListBox;
                if (_ListBox == null)
                {
                    return;
                }
                _ListBox.SelectionMode = SelectionMode.Extended;

                // Input bindings set on the control are moved onto the list box while it is
                // active; UnloadListBoxVM moves them back.
                InputBindings.Cast<InputBinding>().ToList().ForEach((InputBinding ib) => { _ListBox.InputBindings.Add(ib); });
                InputBindings.Clear();

                // HasMaxBinding and HasMinBinding record whether Maximum or Minimum is data-bound,
                // which Update uses to decide which bound to derive.
                _ListBoxVM = new ListBoxViewModel()
                {
                    Minimum = Minimum,
                    Maximum = Maximum,
                    TicksEditFilter = TicksEditFilter,
                    TickPrecision = TickPrecision,
                    TicksCollisionFilter = TicksCollisionFilter,
                    HasMaxBinding = GetBindingExpression(MaximumProperty) != null,
                    HasMinBinding = GetBindingExpression(MinimumProperty) != null
                };

                // Restores a source cleared by an earlier unload if the collection still exists;
                // the weak reference is dropped either way.
                if (_ItemsSourceWeakReference != null)
                {
                    if (_ItemsSourceWeakReference.TryGetTarget(out IEnumerable<IUIColorScaleExItem> _ItemsSourceWeak))
                    {
                        ItemsSource = _ItemsSourceWeak;
                    }
                    _ItemsSourceWeakReference = null;
                }

                // Items declared as XAML content fill the field through the Items getter, so they
                // are used whenever no ItemsSource is set.
                _ListBoxVM.ItemsSource = ItemsSource ?? _Items;
                // The list box selection is linked before SelectedItems, so the first sync copies
                // the outer selection into the list box.
                _ListBoxVM.SelectedItemsInt = _ListBox.SelectedItems;
                _ListBoxVM.SelectedItems = SelectedItems;

                _ListBoxVM.PropertyChanged += ListBoxVMOnPropertyChanged;
                _ListBox.DataContext = _ListBoxVM;
                // The list box reads the ticks and blocks from the view model through this one-way
                // binding.
                BindingOperations.SetBinding(_ListBox, ItemsControl.ItemsSourceProperty, new Binding(nameof(ListBoxViewModel.Items)) { Mode = BindingMode.OneWay });
            }
        }

        private void UnloadListBoxVM()
        {
            if (_ListBoxVM != null && _ListBox != null)
            {
                BindingOperations.ClearBinding(_ListBox, ItemsControl.ItemsSourceProperty);
                _ListBox.DataContext = null;

                _ListBox.InputBindings.Cast<InputBinding>().ToList().ForEach((InputBinding ib) => { InputBindings.Add(ib); });
                _ListBox.InputBindings.Clear();
                _ListBox = null;

                _ListBoxVM.PropertyChanged -= ListBoxVMOnPropertyChanged;
                _ListBoxVM.Dispose();
                _ListBoxVM = null;

                // ItemsSource is cleared while unloaded and kept only weakly; clearing it calls
                // OnItemsSourceChanged, which does nothing now that _ListBox is null.
                if (ItemsSource != null)
                {
                    _ItemsSourceWeakReference = new WeakReference<IEnumerable<IUIColorScaleExItem>>(ItemsSource);
                    ItemsSource = null;
                }
            }
        }

        /// <summary>
        /// Values the view model derives are copied into the dependency properties; their change
        /// callbacks then pass the same value back to the view model.
        /// </summary>
        private void ListBoxVMOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ListBoxViewModel.Minimum))
            {
                Minimum = _ListBoxVM.Minimum;
            }
            else if (args.PropertyName == nameof(ListBoxViewModel.Maximum))
            {
                Maximum = _ListBoxVM.Maximum;
            }
        }

        private void OnItemsSourceChanged(IEnumerable<IUIColorScaleExItem> newValue)
        {
            // Forwarded only while the list box is loaded; otherwise LoadListBoxVM reads the
            // property when it builds the view model.
            if (_ListBox != null)
            {
                _ListBoxVM.ItemsSource = newValue;
            }
        }

        private void OnSelectedItemsChanged(IEnumerable<IUIColorScaleExItem> newValue)
        {
            if (_ListBox != null)
            {
                _ListBoxVM.SelectedItems = newValue;
            }
        }

        private void OnMaximumChanged(double newValue)
        {
            if (_ListBox != null)
            {
                _ListBoxVM.Maximum = newValue;
            }
        }

        private object CoerceMaximum(double value)
        {
            // Returns the value unchanged; NaN and infinite values pass through and are handled in
            // the view model's Update.
            return value;
        }

        private void OnMinimumChanged(double newValue)
        {
            if (_ListBox != null)
            {
                _ListBoxVM.Minimum = newValue;
            }
        }

        private object CoerceMinimum(double value)
        {
            return value;
        }

        private void OnTicksEditFilterChanged(UIColorScaleExTicksEditFilter newValue)
        {
            // The tick edit filter adapter reads this property at each edit, so the new filter
            // applies to ticks that already exist.
            if (_ListBox != null)
            {
                _ListBoxVM.TicksEditFilter = newValue;
            }
        }

        private class EditTicksConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Any other number of inputs leaves the target unchanged.
                if (values == null || values.Length != 4)
                {
                    return Binding.DoNothing;
                }
                bool _IsCanUserEdit = (bool)values[0] || (bool)values[1];
                bool _IsCanUserDelete = (bool)values[2];
                bool _IsEnabled = (bool)values[3];

                // True when either edit flag is set and the fourth input is false, or when neither
                // edit nor delete is allowed; e.g. editing on and the fourth input false gives
                // true.
                return _IsCanUserEdit && !_IsEnabled || !_IsCanUserEdit && !_IsCanUserDelete;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class MinMaxContentToVisibility : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length != 4)
                {
                    return Binding.DoNothing;
                }

                // The toolbar source is counted by copying it to a list; a null or non-toolbar
                // value counts as empty.
                bool _IsAnything = values[0] is IEnumerable<IUIToolBarItem> _TickToolBarEnum ? _TickToolBarEnum.ToList().Count > 0 : false;
                bool _CanUserEditValue = (bool)values[1] || (bool)values[2];
                bool _IsInEditMode = (bool)values[3];

                // Visible only with at least one toolbar item, either edit flag set and edit mode
                // on.
                return _IsAnything && _CanUserEditValue && _IsInEditMode ? Visibility.Visible : Visibility.Collapsed;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>Item of the list box: a block or a tick.</summary>
        private interface IItem
        {
            /// <summary>
            /// Lets code and templates tell ticks from blocks in the mixed Items list.
            /// </summary>
            bool IsTick { get; }

            /// <summary>
            /// Used as the row height when the items grid is generated.
            /// </summary>
            GridLength Height { get; }

            /// <summary>
            /// Grid row of the item; items are sorted by it when the grid is generated.
            /// </summary>
            int Row { get; }

            /// <summary>
            /// Stacking order; lower rows get lower values within each kind.
            /// </summary>
            int ZIndex { get; }
        }

        /// <summary>Tick item of the list box.</summary>
        private interface ITick : IItem
        {
            /// <summary>
            /// Value the tick marks; ticks are sorted by it, highest first, in the label collision
            /// pass.
            /// </summary>
            double RangeValue { get; set; }

            /// <summary>
            /// Cleared by the collision pass when the label would overlap a neighbor.
            /// </summary>
            bool IsValueVisible { get; set; }
        }

        public enum LayerActive
        {
            Txt = 0,
            Icn = 1,
            TickFill = 2,
            TickStroke = 3,
            Arrow = 4,
            BtnTxt = 5,
        }

        public enum LayerDefault
        {
            Dim = 0,
            Txt = 1,
            SecondaryTxt = 2,
            TickFill = 3,
        }
    }
}
