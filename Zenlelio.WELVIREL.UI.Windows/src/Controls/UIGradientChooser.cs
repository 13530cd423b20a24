/*
 * Provides a drop-down brush picker built on Menu, whose items are brush, header and
 * extended-content data objects or ready-made UIBrushChooserItem containers. Each data item gets a
 * container bound to its properties, and BrushItems keeps a flat list of the selectable brush
 * items, rebuilt on every collection change. SelectedIndex, SelectedItem and SelectedBrush are
 * kept in step by their change callbacks, which use the _CanSet flags so that one update does not
 * echo back. Until the control is loaded and its template applied, coercion stores requested
 * values in the deferred fields and returns empty ones; OnLoaded and OnApplyTemplate replay them.
 * The template's popup opens from a mouse-down on the highlight frame and is placed from the
 * cursor and screen bounds each time it opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// OnApplyTemplate throws if the popup or the highlight frame is missing from the template; the
    /// arrow grid is optional.
    /// </summary>
    [TemplatePart(Name = _POPUP_NAME, Type = typeof(Popup))]
    [TemplatePart(Name = _POPUP_ARROW_NAME, Type = typeof(Grid))]
    [TemplatePart(Name = _HIGHLIGHT_FRAME_NAME, Type = typeof(Border))]
    public class UIGradientChooser : Menu, IDisposable
    {
        #region constants

        public const string ITEM_AUTOMATION_ID = "BrushChooserItem";
        public const string TOOLBAR_ITEM_AUTOMATION_ID = "ChooserToolBarItem";

        /// <summary>
        /// These names must match the element names in the control template, because
        /// OnApplyTemplate looks the parts up by them.
        /// </summary>
        private const string _POPUP_NAME = "PART_Popup";
        private const string _POPUP_ARROW_NAME = "PART_Arrow";
        private const string _HIGHLIGHT_FRAME_NAME = "PART_HighlightFrame";

        public enum Spacing
        {
            ExpanderMargin,
            ExpanderPadding,
            MinWidth
        }

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            ItemStroke,
            Arrow,
            BgArrow,
            PopUpStroke
        }
        #endregion

        #region fields

        /// <summary>
        /// Registered without metadata, so the default width is 0.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty =
           DependencyProperty.Register(nameof(DropDownWidth), typeof(double), typeof(UIGradientChooser));

        /// <summary>
        /// Read-only property: only this class can set it, through the key, as the ExpanderHeight
        /// setter does; the default is NaN.
        /// </summary>
        private static readonly DependencyPropertyKey ExpanderHeightPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ExpanderHeight), typeof(double), typeof(UIGradientChooser),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty ExpanderHeightProperty =
            ExpanderHeightPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ExtendedContentTemplateProperty =
            DependencyProperty.Register(nameof(ExtendedContentTemplate), typeof(DataTemplate), typeof(UIGradientChooser),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The change callback does nothing; CoerceIsOpen alone decides the effective value, so a
        /// request to open can resolve to false.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(UIGradientChooser),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => { },
                    (d, value) => ((UIGradientChooser)d).CoerceIsOpen((bool)value)));

        public static readonly DependencyProperty MaxDropDownHeightProperty =
            DependencyProperty.Register(nameof(MaxDropDownHeight), typeof(double), typeof(UIGradientChooser),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// Setting the brush selects the first brush item with a matching brush; before load and
        /// template, the value is kept in _SelectedBrushDefferedInitialize.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register(nameof(SelectedBrush), typeof(Brush), typeof(UIGradientChooser),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((UIGradientChooser)d).OnSelectedBrushChanged((Brush)e.NewValue),
                    (d, value) => ((UIGradientChooser)d).CoerceSelectedBrush((Brush)value)));

        /// <summary>
        /// The index refers to BrushItems, not to Items, and -1 means no selection.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(UIGradientChooser),
                new FrameworkPropertyMetadata(-1,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender,
                    (d, e) => ((UIGradientChooser)d).OnSelectedIndexChanged((int)e.NewValue),
                    (d, value) => ((UIGradientChooser)d).CoerceSelectedIndex((int)value)));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                nameof(SelectedItem),
                typeof(IUIGradientChooserBrushItem),
                typeof(UIGradientChooser),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender,
                    (d, e) => ((UIGradientChooser)d).OnSelectedItemChanged(e.NewValue as IUIGradientChooserBrushItem),
                    (d, value) => ((UIGradientChooser)d).CoerceSelectedItem(value as IUIGradientChooserBrushItem)));

        /// <summary>
        /// Re-entrancy guards for the three selection callbacks: before a callback writes another
        /// selection property, it clears the flag of its own property, so the other callback skips
        /// writing back and resets that flag to true in its else branch.
        /// </summary>
        internal bool _CanSetSelectedIndex = true;
        internal bool _CanSetSelectedItem = true;
        internal bool _CanSetSelectedBrush = true;

        /// <summary>
        /// Static, so it is shared by every chooser; it is true while a container is being
        /// prepared, and all three selection callbacks return at once while it is set.
        /// </summary>
        internal static bool _UpdateInternally;
        /// <summary>
        /// These three fields hold selection values requested before the control was loaded and
        /// templated; -1 or null means nothing is pending.
        /// </summary>
        private int _SelectedIndexDefferedInitialize = -1;
        /// <summary>
        /// Follows the popup's Opened and Closed events, so OnMouseDown toggles from the popup's
        /// real state rather than from IsOpen.
        /// </summary>
        private bool _PopupIsOpen;
        private bool _TemplateApplied;
        private object _SelectedItemDefferedInitialize;
        private Brush _SelectedBrushDefferedInitialize;
        /// <summary>
        /// Set by IsItemItsOwnContainerOverride for each item and read right after by
        /// GetContainerForItemOverride, which WPF calls next for that same item.
        /// </summary>
        private Type _ContainerType;
        private Popup _Popup;
        private Grid _PopupArrow;
        private Border _HighlightFrame;
        /// <summary>
        /// Filled once, on the first mouse enter.
        /// </summary>
        private AdornerLayer _AdornerLayer;
        #endregion

        #region public properties

        [Category("UI")]
        [Description("Gets or sets a value for the drop down menu width.")]
        public double DropDownWidth
        {
            get => (double)GetValue(DropDownWidthProperty);
            set => SetValue(DropDownWidthProperty, value);
        }

        [Category("UI")]
        [Description("Gets the content height of the expander area.")]
        internal double ExpanderHeight
        {
            get => (double)GetValue(ExpanderHeightProperty);
            // Writes through the read-only key, since the public property has no writable
            // identifier.
            set => SetValue(ExpanderHeightPropertyKey, value);
        }

        public DataTemplate ExtendedContentTemplate
        {
            get => (DataTemplate)GetValue(ExtendedContentTemplateProperty);
            set => SetValue(ExtendedContentTemplateProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the System.Windows.Controls.Primitives.Popup is open or not.")]
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the max height for the drop down menu")]
        public double MaxDropDownHeight
        {
            get => (double)GetValue(MaxDropDownHeightProperty);
            set => SetValue(MaxDropDownHeightProperty, value);
        }

        [Category("UI")]
        [Description("Gets the selected Brush object from 'SelectedItem'")]
        public Brush SelectedBrush
        {
            get => (Brush)GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the index of the first item in the current selection or returns negative one (-1) if the selection is empty.")]
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the selected item. ")]
        public IUIGradientChooserBrushItem SelectedItem
        {
            get => (IUIGradientChooserBrushItem)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        [Category("UI")]
        [Description("Gets a flat list representation of System.Windows.Controls.ItemsControl.Items")]
        public IList<IUIGradientChooserBrushItem> BrushItems { get; private set; }

        /// <summary>
        /// While true and the popup is open, CoerceIsOpen turns any close request into an open one.
        /// </summary>
        internal bool LockPopupClose { get; set; }

        /// <summary>
        /// One shared converter instance that reports whether two bound brushes are equal by
        /// UIColorsHelpers.Equals.
        /// </summary>
        public static IMultiValueConverter AreBrushesEqualConverter { get; } = new AreBrushesEqual();
        #endregion

        #region events

        /// <summary>
        /// Raised at the end of OnSelectedItemChanged, after the index and the brush have been
        /// updated; Opened and Closed are raised from the popup's own events.
        /// </summary>
        public event EventHandler SelectionChanged;
        public event EventHandler Opened;
        public event EventHandler Closed;

        #endregion

        #region construction

        public UIGradientChooser()
        {
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            BrushItems = new List<IUIGradientChooserBrushItem>();
            // Checked bubbles from every item container, so one handler on the control catches
            // checks in nested items too.
            AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(OnItemChecked));
        }

        #endregion

        #region event handling

        /// <summary>
        /// Coercion accepts a selection only when both IsLoaded and _TemplateApplied hold, so the
        /// pending value is replayed both here and in OnApplyTemplate, and whichever runs last
        /// succeeds; a pending item wins over a pending index, which wins over a pending brush.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (BrushItems == null)
            {
                BrushItems = new List<IUIGradientChooserBrushItem>();
                UpdateFlatListItems();
            }
            if (_SelectedItemDefferedInitialize != null)
            {
                SetValue(SelectedItemProperty, _SelectedItemDefferedInitialize);
            }
            else if (_SelectedIndexDefferedInitialize > -1)
            {
                SetValue(SelectedIndexProperty, _SelectedIndexDefferedInitialize);
            }
            else if (_SelectedBrushDefferedInitialize != null)
            {
                SetValue(SelectedBrushProperty, _SelectedBrushDefferedInitialize);
            }
            if (_HighlightFrame != null && SelectedItem != null && SelectedItem.ToolTip == null)
            {
                _HighlightFrame.ToolTip = SelectedItem.ToolTip;
            }
        }

        /// <summary>
        /// Closing goes through CoerceIsOpen, so with LockPopupClose set and the popup open it
        /// stays open.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
        }
        /// <summary>
        /// Runs on the control's dispatcher so that handlers are removed on the UI thread; a fresh
        /// delegate still removes the handler, because delegates compare equal by target and
        /// method.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                RemoveHandler(MenuItem.CheckedEvent, new RoutedEventHandler(OnItemChecked));
                Loaded -= OnLoaded;
                Unloaded -= OnUnloaded;

                OnUnloaded(this, null);
            });
        }
        #endregion

        #region methods

        #region member - overrides

        /// <summary>
        /// Unhooks the old popup and frame first, so that applying a new template does not leave
        /// handlers on elements that are no longer used.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_Popup != null)
            {
                _Popup.Opened -= OnPopupOpened;
                _Popup.Closed -= OnPopupClosed;
                _Popup = null;
            }

            if (_HighlightFrame != null)
            {
                _HighlightFrame.MouseDown -= OnMouseDown;
                _HighlightFrame = null;
            }
            _PopupArrow = null;

            base.OnApplyTemplate();

            // In the designer no parts are resolved and no pending selection is replayed.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            ApplyTemplate();

            _Popup = GetTemplateChild(_POPUP_NAME) as Popup;
            if (_Popup == null)
            {
                throw Helpers.Exceptions.UIExceptions.ThrowUITemplateKeyException(_POPUP_NAME, typeof(Popup));
            }

            // May be null; SetPopupPosition then leaves the arrow alone and keeps the placement
            // centred.
            _PopupArrow = LogicalTreeHelper.FindLogicalNode(_Popup.Child, _POPUP_ARROW_NAME) as Grid;

            _Popup.Opened += OnPopupOpened;
            _Popup.Closed += OnPopupClosed;
            // Default placement: below and centred; SetPopupPosition replaces this callback each
            // time the popup opens.
            _Popup.CustomPopupPlacementCallback = (ps, pt, p) => PopupPlacementHelper.SetPopupPlacement(
                ps,
                pt,
                PopupPlacementHelper.VerticalPlacement.Bottom,
                PopupPlacementHelper.HorizontalPlacement.Center);

            _HighlightFrame = GetTemplateChild(_HIGHLIGHT_FRAME_NAME) as Border;
            if (_HighlightFrame == null)
            {
                throw Helpers.Exceptions.UIExceptions.ThrowUITemplateKeyException(_HIGHLIGHT_FRAME_NAME, typeof(Border));
            }
            _HighlightFrame.MouseDown += OnMouseDown;
            // With StaysOpen false, a popup closes on a mouse-down outside itself; keeping it open
            // while the pointer is over the frame leaves that click to OnMouseDown, which toggles
            // from _PopupIsOpen.
            _HighlightFrame.MouseEnter += (sender, args) => { _Popup.StaysOpen = true; };
            _HighlightFrame.MouseLeave += (sender, args) => { _Popup.StaysOpen = false; };

            // Set before the replay below, since coercion rejects values until this flag is true.
            _TemplateApplied = true;

            if (_SelectedItemDefferedInitialize != null)
            {
                SetValue(SelectedItemProperty, _SelectedItemDefferedInitialize);
            }
            else if (_SelectedIndexDefferedInitialize > -1)
            {
                SetValue(SelectedIndexProperty, _SelectedIndexDefferedInitialize);
            }
            else if (_SelectedBrushDefferedInitialize != null)
            {
                SetValue(SelectedBrushProperty, _SelectedBrushDefferedInitialize);
            }

            if (SelectedItem != null && SelectedItem.ToolTip == null)
            {
                _HighlightFrame.ToolTip = SelectedItem.ToolTip;
            }
        }
        /// <summary>
        /// Caches the adorner layer of the nearest Expander ancestor, or of this control when there
        /// is none.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            var visual = ExtendedVisualTreeHelper.FindVisualParent(this, typeof(Expander), true) as Visual ?? this;
            if (_AdornerLayer == null) _AdornerLayer = AdornerLayer.GetAdornerLayer(visual);
        }
        /// <summary>
        /// Binds each data item's container to the item: headers supply ItemsSource, Header and
        /// expand state, brush items supply Brush, IsEnabled, extended content and a mouse-up hook,
        /// and every data item binds its tooltip two-way. Every container gets a separator unless
        /// it holds the first item, and item-bearing containers get a computed foreground.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // A plain MenuItem from the base container factory, or an item that is not a chooser
            // item, gets no extra setup.
            if (!(element is UIBrushChooserItem brushChooserItem) || !(item is IUIGradientChooserItem chooserItem))
            {
                return;
            }

            var header = chooserItem as IUIGradientChooserHeaderItem;
            var brushItem = chooserItem as IUIGradientChooserBrushItem;

            // Binding the properties below can raise property changes; while this flag is set the
            // selection callbacks ignore them.
            _UpdateInternally = true;

            // A UIBrushChooserItem placed in Items directly is its own container and already
            // carries its values, so only the separator and foreground steps below apply to it.
            if (!(item is UIBrushChooserItem))
            {
                if (header != null)
                {
                    #region update header item

                    _ = BindingOperations.SetBinding(brushChooserItem, ItemsControl.ItemsSourceProperty, new Binding
                    {
                        Source = header,
                        Path = new PropertyPath(nameof(IUIGradientChooserHeaderItem.ItemsSource))
                    });

                    _ = BindingOperations.SetBinding(brushChooserItem, HeaderedContentControl.HeaderProperty, new Binding
                    {
                        Source = header,
                        Path = new PropertyPath(nameof(IUIGradientChooserHeaderItem.Header))
                    });

                    _ = BindingOperations.SetBinding(brushChooserItem, UIBrushChooserItem.IsExpandableProperty, new Binding
                    {
                        Source = header,
                        Path = new PropertyPath(nameof(IUIGradientChooserHeaderItem.IsExpandable))
                    });

                    _ = BindingOperations.SetBinding(brushChooserItem, UIBrushChooserItem.IsExpandedProperty, new Binding
                    {
                        Source = header,
                        Path = new PropertyPath(nameof(IUIGradientChooserHeaderItem.IsExpanded))
                    });

                    // Headers are not checkable, so clicking one raises no Checked event and
                    // cannot change the selection.
                    brushChooserItem.IsCheckable = false;

                    #endregion
                }

                if (brushItem != null)
                {
                    #region update no header item

                    _ = BindingOperations.SetBinding(brushChooserItem, UIBrushChooserItem.BrushProperty, new Binding
                    {
                        Source = brushItem,
                        Path = new PropertyPath(nameof(IUIGradientChooserBrushItem.Brush)),
                        Converter = UIBrushDataToBrush.Instance
                    });

                    _ = BindingOperations.SetBinding(brushChooserItem, IsEnabledProperty, new Binding
                    {
                        Source = chooserItem,
                        Path = new PropertyPath(nameof(IUIGradientChooserItem.IsEnabled))
                    });

                    // The extended-content binding targets UIGradientChooserItem's property, the
                    // container type IsItemItsOwnContainerOverride picks for such items.
                    if (brushItem is IUIGradientChooserBrushExtendedContentItem)
                    {
                        _ = BindingOperations.SetBinding(brushChooserItem, UIGradientChooserItem.ExtendedContentProperty,
                            new Binding
                            {
                                Source = brushItem,
                                Path = new PropertyPath(nameof(IUIGradientChooserBrushExtendedContentItem.ExtendedContent))
                            });
                    }

                    // Lets a click on an already checked item be marked handled, see
                    // OnItemPreviewMouseLeftButtonUp; ClearContainerForItemOverride removes the
                    // hook.
                    brushChooserItem.PreviewMouseUp += OnItemPreviewMouseLeftButtonUp;

                    #endregion
                }

                _ = BindingOperations.SetBinding(brushChooserItem, ToolTipProperty, new Binding
                {
                    Source = chooserItem,
                    Path = new PropertyPath(nameof(IUIGradientChooserItem.ToolTip)),
                    Mode = BindingMode.TwoWay
                });
            }

            // Items.IndexOf gives 0 for the first item and -1 for one not found, so neither gets a
            // separator.
            if (Items.IndexOf(chooserItem) > 0)
            {
                brushChooserItem.IsSeparatorVisible = true;
            }
            // Containers that are submenu items or already have a brush get a foreground computed
            // from their own brush and the current color scheme.
            if (brushChooserItem.Role == MenuItemRole.SubmenuItem || brushChooserItem.Brush != null)
            {
                var foregroundBinding = new MultiBinding
                {
                    Converter = UIBrushChooserItem.CheckMarkBrushCalculator
                };
                foregroundBinding.Bindings.Add(new Binding
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                    Path = new PropertyPath(UIBrushChooserItem.BrushProperty)
                });
                foregroundBinding.Bindings.Add(new Binding
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                    Path = new PropertyPath(ApplicationResources.ColorSchemeProperty)
                });
                BindingOperations.SetBinding(brushChooserItem, ForegroundProperty, foregroundBinding);
            }

            _UpdateInternally = false;
        }

        /// <summary>
        /// Removes the bindings and the mouse-up hook added in PrepareContainerForItemOverride
        /// before the base releases the container.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is UIBrushChooserItem brushChooserItem)
            {
                var header = item as IUIGradientChooserHeaderItem;
                var brushItem = item as IUIGradientChooserBrushItem;

                if (header != null)
                {
                    #region update header item

                    BindingOperations.ClearBinding(brushChooserItem, ItemsControl.ItemsSourceProperty);
                    BindingOperations.ClearBinding(brushChooserItem, HeaderedContentControl.HeaderProperty);
                    BindingOperations.ClearBinding(brushChooserItem, UIBrushChooserItem.IsExpandableProperty);
                    BindingOperations.ClearBinding(brushChooserItem, UIBrushChooserItem.IsExpandedProperty);

                    #endregion
                }
                else if (brushItem != null)
                {
                    #region update no header item

                    BindingOperations.ClearBinding(brushChooserItem, UIBrushChooserItem.BrushProperty);
                    BindingOperations.ClearBinding(brushChooserItem, IsEnabledProperty);
                    brushChooserItem.PreviewMouseUp -= OnItemPreviewMouseLeftButtonUp;
                    if (brushItem is UIGradientChooserBrushExtendedContentItem)
                    {
                        BindingOperations.ClearBinding(brushChooserItem, UIGradientChooserItem.ExtendedContentProperty);
                    }

                    #endregion
                }

                BindingOperations.ClearBinding(brushChooserItem, ToolTipProperty);
            }

            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Uses the type picked for this item in IsItemItsOwnContainerOverride; when it is null,
        /// the base MenuItem is returned and PrepareContainerForItemOverride skips it.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            if (_ContainerType == typeof(UIBrushChooserItem))
            {
                return new UIBrushChooserItem();
            }
            if (_ContainerType == typeof(UIGradientChooserItem))
            {
                return new UIGradientChooserItem();
            }
            return base.GetContainerForItemOverride();
        }

        /// <summary>
        /// Items must be UIBrushChooserItem containers or IUIGradientChooserItem data; anything
        /// else throws, and returning false makes WPF create a container for the item.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            if (item is UIBrushChooserItem)
            {
                return true;
            }

            if (!(item is IUIGradientChooserItem))
            {
                throw new ArgumentException("Wrong item type. Item must be type of 'IUIGradientChooserItem'");
            }

            // The extended-content test comes first, so it takes precedence over the header and
            // brush tests.
            _ContainerType = item is IUIGradientChooserBrushExtendedContentItem
                ? typeof(UIGradientChooserItem)
                : item is IUIGradientChooserHeaderItem || item is IUIGradientChooserBrushItem
                    ? typeof(UIBrushChooserItem)
                    : null;

            return false;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // When the collection empties, BrushItems is emptied and the selection index is
            // coerced, which clears the item and the brush through the change handlers.
            if (Items.Count == 0)
            {
                UpdateFlatListItems();
                CoerceValue(SelectedIndexProperty);
                return;
            }

            // BrushItems is rebuilt before any coercion, because CoerceSelectedIndex clamps to its
            // count.
            UpdateFlatListItems();
            // Only changes that can remove or move items re-coerce, and only the first property
            // with a current or pending value; an Add leaves the selection alone. For example,
            // with index 4 of 5 and one item removed, the count drops to 4 and the index is
            // clamped to 3.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    if (SelectedIndex > -1 || _SelectedIndexDefferedInitialize > -1)
                    {
                        CoerceValue(SelectedIndexProperty);
                    }
                    else if (SelectedItem != null || _SelectedItemDefferedInitialize != null)
                    {
                        CoerceValue(SelectedItemProperty);
                    }
                    else if (SelectedBrush != null || _SelectedBrushDefferedInitialize != null)
                    {
                        CoerceValue(SelectedBrushProperty);
                    }
                    break;
            }
        }
        /// <summary>
        /// Chooses vertical and horizontal popup placement from the cursor position and the bounds
        /// of the screen under it, points the arrow toward the control, and installs a placement
        /// callback that captures the results; the popup's child must be a Grid or nothing changes.
        /// </summary>
        internal void SetPopupPosition(Popup popup)
        {
            if (!(popup.Child is Grid popupContent))
                return;

            // Falls back to a height of 300 when the application has no main window.
            var windowHeight = Application.Current.MainWindow?.ActualHeight ?? 300;
            var windowMousePosition = Mouse.GetPosition(Application.Current.MainWindow);
            var currentScreenPosition = PointToScreen(Mouse.GetPosition(this));
            var currentScreenWidthLeft = 0D;
            var currentScreenWidthRight = SystemParameters.PrimaryScreenWidth;
            var currentScreenHeight = SystemParameters.FullPrimaryScreenHeight;

            // The primary screen is the default; only when the cursor's screen X lies outside it
            // are the working areas of the other screens searched for the one containing that X.
            var screens = System.Windows.Forms.Screen.AllScreens;
            if (currentScreenPosition.X < 0 || currentScreenPosition.X > SystemParameters.PrimaryScreenWidth)
            {
                if (screens.Length > 1)
                {
                    foreach (var screen in screens)
                    {
                        if (!screen.Primary)
                        {
                            var left = screen.WorkingArea.Left;
                            var right = screen.WorkingArea.Right;
                            currentScreenHeight = screen.WorkingArea.Bottom - 20;
                            if (currentScreenPosition.X >= left && currentScreenPosition.X <= right)
                            {
                                currentScreenWidthLeft = left;
                                currentScreenWidthRight = right;
                                break;
                            }
                        }
                    }
                }
            }

            var popupHeight = popupContent.ActualHeight;
            var popupWidth = popupContent.ActualWidth;

            var hPlacement = PopupPlacementHelper.HorizontalPlacement.Center;
            if (_PopupArrow != null)
            {
                // If half the popup would pass the right edge, the popup is placed to the left
                // with the arrow on its right. For example, with a right edge at 1920, cursor X at
                // 1800 and width 400, 1800 + 200 = 2000 exceeds 1920.
                if (currentScreenPosition.X + popupWidth * .5 > currentScreenWidthRight)
                {
                    _PopupArrow.HorizontalAlignment = HorizontalAlignment.Right;
                    hPlacement = PopupPlacementHelper.HorizontalPlacement.Left;
                }
                else if (currentScreenPosition.X - popupWidth * .5 < currentScreenWidthLeft)
                {
                    _PopupArrow.HorizontalAlignment = HorizontalAlignment.Left;
                    hPlacement = PopupPlacementHelper.HorizontalPlacement.Right;
                }
                else
                {
                    _PopupArrow.HorizontalAlignment = HorizontalAlignment.Center;
                }
            }

            // The first guess compares the cursor's Y in the main window plus the popup height
            // with the window height, and casts the result straight to the placement enum.
            var vPlacement = (PopupPlacementHelper.VerticalPlacement)(windowMousePosition.Y + popupHeight < windowHeight ? 1 : 0);

            // Screen checks override that guess: place on top when the popup would pass the screen
            // bottom, otherwise below when it would reach the top.
            if (currentScreenPosition.Y + popupHeight > currentScreenHeight)
            {
                vPlacement = PopupPlacementHelper.VerticalPlacement.Top;
            }
            else if (currentScreenPosition.Y - popupHeight - 20 < 1)
            {
                vPlacement = PopupPlacementHelper.VerticalPlacement.Bottom;
            }

            // The lambda captures the two computed placements, so later placement passes reuse
            // them until the popup opens again.
            popup.CustomPopupPlacementCallback = (ps, pt, p) =>
                PopupPlacementHelper.SetPopupPlacement(
                    ps,
                    pt,
                    vPlacement,
                    hPlacement);
        }

        #endregion

        #region coercion

        /// <summary>
        /// Flattens Items into the selectable brush items. Each top-level entry becomes its child
        /// items, its header ItemsSource, or itself; direct entries come first, then the children
        /// of nested groups. For example, [A, H{B, G{D}, C}] gives [A, B, C, D].
        /// </summary>
        internal void UpdateFlatListItems()
        {
            // This first pass opens one level only: a container with children yields those
            // children, a header yields its ItemsSource, and anything else yields itself.
            var flatItems = Items.Cast<object>()
               .OfType<IUIGradientChooserItem>()
               .Aggregate(Enumerable.Empty<IUIGradientChooserItem>(), (acc, item) => acc.Concat(
                   item is UIBrushChooserItem brushChooserItem && brushChooserItem.HasItems
                   ? brushChooserItem.Items.Cast<IUIGradientChooserItem>()
                   : (item as IUIGradientChooserHeaderItem)?.ItemsSource ?? new IUIGradientChooserItem[] { item }))
               .ToList();

            // Direct entries: containers without children and items that are neither containers
            // nor headers.
            var singleItems = flatItems.OfType<UIBrushChooserItem>().Where(item => !item.HasItems)
               .Concat(flatItems.Where(item => !(item is UIBrushChooserItem) && !(item is IUIGradientChooserHeaderItem)));

            // Second level: children of containers that have no ItemsSource, plus the ItemsSource
            // of headers found by the first pass; deeper levels are not opened.
            var headerItems = flatItems.OfType<UIBrushChooserItem>()
                .Where(item => item.ItemsSource == null && item.HasItems)
                .SelectMany(item => item.Items.Cast<IUIGradientChooserItem>())
               .Concat(flatItems.OfType<IUIGradientChooserHeaderItem>()
                    .Where(item => item.ItemsSource != null)
                    .SelectMany(item => item.ItemsSource))
               .ToList();

            var brushItems = singleItems
               .Concat(headerItems)
               .OfType<IUIGradientChooserBrushItem>()
               .ToList();

            // Refilling the existing list instead of replacing it keeps outside references to
            // BrushItems current.
            BrushItems.Clear();
            foreach (var item in brushItems)
            {
                BrushItems.Add(item);
            }
        }

        /// <summary>
        /// Before load and template, a non-null request is stored and null is returned, so the
        /// effective value stays null; a null request does not clear an earlier pending item. After
        /// that, the pending value is cleared and the item passes through.
        /// </summary>
        private object CoerceSelectedItem(object item)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                if (item != null)
                {
                    _SelectedItemDefferedInitialize = item;
                }
                return null;
            }

            _SelectedItemDefferedInitialize = null;
            return item;
        }

        /// <summary>
        /// Derives the index in BrushItems and a frozen brush from the new item, rebinds the
        /// highlight frame's tooltip to it, updates the index and brush unless the change came from
        /// them, then closes the popup and raises SelectionChanged.
        /// </summary>
        private void OnSelectedItemChanged(object newSelectedItem)
        {
            if (_UpdateInternally)
                return;

            var newItem = newSelectedItem as IUIGradientChooserBrushItem;
            Brush newBrush = null;
            int newIndex = -1;
            // An item that is not in BrushItems gets index -1, and null gives index -1 and a null
            // brush.
            if (newItem != null)
            {
                newIndex = BrushItems.IndexOf(newItem);
                newBrush = newItem.Brush.ToBrush();
                newBrush.Freeze();
            }

            if (IsLoaded && _HighlightFrame != null)
            {
                if (BindingOperations.GetBindingExpressionBase(_HighlightFrame, ToolTipProperty) != null)
                {
                    BindingOperations.ClearBinding(_HighlightFrame, ToolTipProperty);
                }

                _ = BindingOperations.SetBinding(_HighlightFrame, ToolTipProperty, new Binding
                {
                    Source = newItem,
                    Path = new PropertyPath(nameof(IUIItem.ToolTip))
                });
            }

            // Clearing _CanSetSelectedItem makes OnSelectedIndexChanged reset it and skip writing
            // the item back; when this change came from the index callback, only the index flag is
            // reset.
            if (_CanSetSelectedIndex)
            {
                _CanSetSelectedItem = false;
                SetValue(SelectedIndexProperty, newIndex);
                _CanSetSelectedItem = true;
            }
            else
            {
                _CanSetSelectedIndex = true;
            }

            // The brush is written only when it differs by UIColorsHelpers.Equals, and with
            // _CanSetSelectedItem cleared so OnSelectedBrushChanged does not search for an item
            // again.
            if (_CanSetSelectedBrush && !UIColorsHelpers.Equals(SelectedBrush, newBrush))
            {
                _CanSetSelectedItem = false;
                if (SelectedBrush != null && !SelectedBrush.IsFrozen && SelectedBrush.CanFreeze)
                {
                    _CanSetSelectedBrush = false;
                    SelectedBrush.Freeze();
                    _CanSetSelectedBrush = true;
                }

                SetValue(SelectedBrushProperty, newBrush);
                _CanSetSelectedItem = true;
            }
            else
            {
                _CanSetSelectedBrush = true;
            }

            if (IsOpen)
            {
                IsOpen = false;
            }

            SelectionChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Maps any value below -1 to -1, defers a non-negative request before load and template,
        /// and clamps to the last index otherwise. With 3 brush items, 7 becomes 2; with none, any
        /// index becomes -1.
        /// </summary>
        private int CoerceSelectedIndex(int index)
        {
            if (index < -1 || BrushItems == null)
            {
                return -1;
            }

            var count = BrushItems.Count;

            if (!IsLoaded || !_TemplateApplied)
            {
                if (index > -1)
                {
                    _SelectedIndexDefferedInitialize = index;
                }
                return -1;
            }

            _SelectedIndexDefferedInitialize = -1;

            if (index >= count)
            {
                index = count - 1;
            }

            return index;
        }

        /// <summary>
        /// Selects BrushItems[newIndex], or null for -1, with _CanSetSelectedIndex cleared so the
        /// item callback does not write the index back.
        /// </summary>
        private void OnSelectedIndexChanged(int newIndex)
        {
            if (_UpdateInternally)
            {
                return;
            }

            if (_CanSetSelectedItem)
            {
                _CanSetSelectedIndex = false;
                SetValue(SelectedItemProperty, newIndex == -1 ? null : BrushItems[newIndex]);
                _CanSetSelectedIndex = true;
            }
            else
            {
                _CanSetSelectedItem = true;
            }
        }

        /// <summary>
        /// Same deferral as CoerceSelectedItem: a non-null brush given early is stored and null
        /// returned until the control is loaded and templated.
        /// </summary>
        private Brush CoerceSelectedBrush(Brush brush)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                if (brush != null)
                {
                    _SelectedBrushDefferedInitialize = brush;
                }

                return null;
            }

            _SelectedBrushDefferedInitialize = null;
            return brush;
        }

        /// <summary>
        /// Picks the first brush item whose brush matches the new one and selects it; when the
        /// change came from the item callback, it only resets the flag.
        /// </summary>
        private void OnSelectedBrushChanged(Brush newBrush)
        {
            if (_UpdateInternally)
            {
                return;
            }
            if (!_CanSetSelectedBrush)
            {
                return;
            }
            if (_CanSetSelectedItem)
            {
                var scNewBrush = newBrush as SolidColorBrush;
                var gNewBrush = newBrush as GradientBrush;

                IUIGradientChooserItem newSelItem = null;
                if (scNewBrush != null)
                {
                    // Solid brushes match by color alone; gradients use UIColorsHelpers.Equals,
                    // and other brush types or null match nothing, which clears the selection. If
                    // two items are both the same red, the first is chosen.
                    newSelItem = BrushItems.FirstOrDefault(item => item.Brush.ToBrush() is SolidColorBrush brush && brush.Color.Equals(scNewBrush.Color));
                }
                else if (gNewBrush != null)
                {
                    newSelItem = BrushItems.FirstOrDefault(item => item.Brush.ToBrush() is GradientBrush brush && UIColorsHelpers.Equals(brush, gNewBrush));
                }

                // Clearing _CanSetSelectedBrush makes OnSelectedItemChanged skip writing the brush
                // back.
                if (SelectedItem != newSelItem)
                {
                    _CanSetSelectedBrush = false;
                    SetValue(SelectedItemProperty, newSelItem);
                    _CanSetSelectedBrush = true;
                }
            }
            else
            {
                _CanSetSelectedItem = true;
            }
        }
        /// <summary>
        /// Decides whether the popup may be open, also honouring LockPopupClose.
        /// </summary>
        private bool CoerceIsOpen(bool value)
        {
            if (IsOpen && LockPopupClose)
            {
                value = true;
            }

            var count = BrushItems.Count;
            // Opening is allowed with two or more brush items, or with one that is not selected.
            // For example, a single item that is already selected leaves nothing to pick, so the
            // result is false; with zero items it is always false.
            return value && (count > 1 || count == 1 && SelectedIndex == -1);
        }

        #endregion

        #region private

        /// <summary>
        /// Toggles from the popup's tracked state; the result still goes through CoerceIsOpen.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetValue(IsOpenProperty, !_PopupIsOpen);
        }

        /// <summary>
        /// Marks the mouse-up handled when the item is already checked, so clicking the current
        /// selection stops there, unless the click landed inside the extended-content host.
        /// </summary>
        private void OnItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sendingBrushChooserItem = sender as UIBrushChooserItem;
            var isExtendedContentClicked = false;
            if (e.OriginalSource is DependencyObject origSource)
            {
                var parent = ExtendedVisualTreeHelper.GetParent(origSource);
                // Walks up the visual parents from the clicked element until it reaches an element
                // whose exact type is UIBrushChooserItem, looking for the ContentPresenter named
                // ExtendedContentHost.
                while (parent != null && parent.GetType() != typeof(UIBrushChooserItem))
                {
                    if (parent is ContentPresenter cp && cp.Name == "ExtendedContentHost")
                    {
                        isExtendedContentClicked = true;
                        break;
                    }
                    parent = ExtendedVisualTreeHelper.GetParent(parent);
                }
            }
            if (sendingBrushChooserItem != null && sendingBrushChooserItem.IsChecked)
            {
                e.Handled = sendingBrushChooserItem.IsChecked && !isExtendedContentClicked;
            }
        }

        /// <summary>
        /// A click selects through the brush: setting SelectedBrush runs OnSelectedBrushChanged,
        /// which finds the item, and that in turn sets the index.
        /// </summary>
        private void OnItemChecked(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as UIBrushChooserItem ?? ItemContainerGenerator.ContainerFromItem(sender) as UIBrushChooserItem;

            // When the checked item's brush already equals the selection by
            // UIColorsHelpers.Equals, nothing is set.
            if (item != null && !UIColorsHelpers.Equals(SelectedBrush, item.Brush))
            {
                SetValue(SelectedBrushProperty, item.Brush);
            }
        }

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the arrow cursor stays until
        /// OnPopupClosed resets it.
        /// </summary>
        private void OnPopupOpened(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = UICursors.Arrow;
            _PopupIsOpen = true;

            var popup = sender as Popup;

            SetPopupPosition(popup);

            Opened?.Invoke(this, e);
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = null;
            _PopupIsOpen = false;

            Closed?.Invoke(this, e);
        }

        #endregion

        #region private properties

        /// <summary>
        /// Multi-value converter: returns Binding.DoNothing unless exactly two values are given,
        /// false when either is not a Brush, and otherwise the result of UIColorsHelpers.Equals.
        /// </summary>
        private sealed class AreBrushesEqual : IMultiValueConverter
        {
            #region implementation of IMultiValueConverter

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == DependencyProperty.UnsetValue || values == null || values.Length != 2)
                {
                    return Binding.DoNothing;
                }

                if (!(values[0] is Brush) || !(values[1] is Brush))
                {
                    return false;
                }

                var brush1 = (Brush)values[0];
                var brush2 = (Brush)values[1];

                return UIColorsHelpers.Equals(brush1, brush2);
            }

            /// <summary>
            /// Returns Binding.DoNothing for both sources, so a two-way binding never writes back.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                return new object[] { Binding.DoNothing, Binding.DoNothing };
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
