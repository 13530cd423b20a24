/*
 * Provides a WPF menu that lays its items along a shape given by Geometry and fades itself in and
 * out with the pointer's distance. When Geometry changes, the shape is widened into an outer and
 * an inner band, and its offsets and contour points are cached. CheckAndUpdateItems then asks the
 * items panel whether any item fits inside the control on the outer band, then on the inner one,
 * and otherwise falls back to the default item panel placed on either band or on a rectangle
 * filling the control. The chosen placement sets ActualGeometry, InternalPadding, the panel's
 * arrange filter and the _isInner flag, which the padding and filter helpers read. Template parts
 * come from OnApplyTemplate, but the generated items panel is found lazily in OnRender, and
 * CheckAndUpdateItems does nothing until then. Mouse moves over the control or its background
 * element turn the nearest distance to the contour and item points into MenuOpacity unless
 * IsMenuAlwaysVisible is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;


namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    ///   A menu with geometry arranging ability.
    /// </summary>
    [TemplatePart(Name = _ITEMS_PRESENTER_NAME, Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = _ITEMS_PANEL_NAME, Type = typeof(UIGeometryPanel))]
    [TemplatePart(Name = BackgroundElementName, Type = typeof(FrameworkElement))]
    public class UIGeometryBubbleMenu : UIMenu
    {
        #region Constants

        /// <summary>
        /// Defines name for <see cref="BackgroundElement"/> template part.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string BackgroundElementName = "PART_BackgroundElement";
        private const string _ITEMS_PRESENTER_NAME = "PART_ItemsPresenter";
        private const string _ITEMS_PANEL_NAME = "PART_ItemsPanel";
        private const string _GEOMETRY_PATH_NAME = "GeometryPath";
        private const string _DEFAULT_ITEM_PANEL_NAME = "DefaultItemPanel";
        /// <summary>
        /// Width of the band on each side of the contour: the widening pen is twice this thick, the
        /// arrange filters and paddings shift by it, and CheckVisibleItems moves item points by it.
        /// </summary>
        private const double _EDGE_INDENT = 26;
        /// <summary>
        /// Tiny tolerance for deciding that MenuOpacity has reached 0 or 1 and that a distance is
        /// at most 15.
        /// </summary>
        private const double _EPSILON = 2.220446049250313e-16;

        #endregion
        #region Dependency Properties

        /// <summary>
        ///   Identifies the <see cref="ActualGeometry"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualGeometryProperty =
            DependencyProperty.Register(
            "ActualGeometry",
            typeof(Geometry),
            typeof(UIGeometryBubbleMenu),                
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.None,
                null,
                (o, value) =>
                {
                    // This is a coercion callback: while _actualGeometryLocked is true, any
                    // SetValue, binding or style value is replaced by the current value. Only
                    // SetActualGeometry, which clears the lock around its own SetValue, can change
                    // the property.
                    var @this = (UIGeometryBubbleMenu)o;
                    return @this._actualGeometryLocked ? @this.ActualGeometry : value;
                }));

        /// <summary>
        /// Geometry for the default item panel. CheckAndUpdateItems sets it to the outer band, to
        /// the inner band, or to a rectangle covering the control less the edge indent.
        /// </summary>
        internal static readonly DependencyProperty DefaultItemGeometryProperty =
            DependencyProperty.Register(
            "DefaultItemGeometry",
            typeof(Geometry),
            typeof(UIGeometryBubbleMenu),
            new FrameworkPropertyMetadata(
                (PropertyChangedCallback)null));

        /// <summary>
        /// Written by CheckAndUpdateItems from the angle of the single default item: 180 minus that
        /// angle for the outer band and 360 minus it for the inner band.
        /// </summary>
        internal static readonly DependencyProperty DefaultItemIconRotationAngleProperty =
            DependencyProperty.Register(
            "DefaultItemIconRotationAngle", 
            typeof(double), 
            typeof(UIGeometryBubbleMenu), 
            new PropertyMetadata(0d));

        /// <summary>
        ///   Identifies the <see cref="Geometry"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register(
                "Geometry",
                typeof(Geometry),
                typeof(UIGeometryBubbleMenu),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    (o, args) => ((UIGeometryBubbleMenu)o).OnGeometryChanged(args.NewValue as Geometry)));

        /// <summary>
        ///   Identifies the <see cref="GeometryHorizontalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryHorizontalOffsetProperty =
            DependencyProperty.Register(
                "GeometryHorizontalOffset",
                typeof(double),
                typeof(UIGeometryBubbleMenu),
                new FrameworkPropertyMetadata(
                    0.0d,
                    (o, a) =>
                    {
                        // Moving the geometry changes the paddings and the path margin, so both
                        // offsets refresh them. CoerceOffset first turns NaN into 0 and infinities
                        // into the largest finite values.
                        if (o is UIGeometryBubbleMenu menu)
                        {
                            menu.UpdatePadding();
                        }
                    },
                    CoerceOffset));

        /// <summary>
        ///   Identifies the <see cref="GeometryVerticalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryVerticalOffsetProperty =
            DependencyProperty.Register(
                "GeometryVerticalOffset",
                typeof(double),
                typeof(UIGeometryBubbleMenu),
                new FrameworkPropertyMetadata(
                    0.0d,
                    (o, a) =>
                    {
                        if (o is UIGeometryBubbleMenu menu)
                        {
                            menu.UpdatePadding();
                        }
                    },
                    CoerceOffset));

        /// <summary>
        /// Padding for the current placement. UpdatePadding and CheckAndUpdateItems keep it in step
        /// with _isInner, or set a uniform edge indent when the default item falls back to the
        /// rectangle.
        /// </summary>
        internal static readonly DependencyProperty InternalPaddingProperty =
            DependencyProperty.Register(
                "InternalPadding",
                typeof(Thickness),
                typeof(UIGeometryBubbleMenu),
                new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Start angle for the default item, set from GetDefaultItemAngle and turned by a further
        /// -180 degrees when the rectangle fallback is used.
        /// </summary>
        internal static readonly DependencyProperty DefaultItemStartAngleProperty =
            DependencyProperty.Register(
                "DefaultItemStartAngle", 
                typeof(double), 
                typeof(UIGeometryBubbleMenu),
                new PropertyMetadata(0d));

        /// <summary>
        ///   Identifies the <see cref="IsMenuAlwaysVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMenuAlwaysVisibleProperty =
            DependencyProperty.Register(
                "IsMenuAlwaysVisible", 
                typeof(bool), 
                typeof(UIGeometryBubbleMenu), 
                new PropertyMetadata(true, 
                (o, a) =>
                {
                    // Switching the flag shows the menu fully or hides it at once. The fading in
                    // OnMouseMove and OnMouseLeave only runs while the flag is false.
                    if(o is UIGeometryBubbleMenu menu)
                    {
                        menu.MenuOpacity = (bool)a.NewValue ? 1 : 0;
                    }
                }));

        /// <summary>
        ///   Identifies the <see cref="ItemCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemCommandProperty =
            DependencyProperty.Register(
                "DefaultItemCommand",
                typeof(ICommand),
                typeof(UIGeometryBubbleMenu),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        ///   Identifies the <see cref="ItemCommandParameter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemCommandParameterProperty =
            DependencyProperty.Register(
                "DefaultItemCommandParameter",
                typeof(object),
                typeof(UIGeometryBubbleMenu),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Fading opacity, set by UpdateOpacity and the mouse handlers; its change callback
        /// maintains _isMenuVisible.
        /// </summary>
        internal static readonly DependencyProperty MenuOpacityProperty =
            DependencyProperty.Register(
                "MenuOpacity",
                typeof(double),
                typeof(UIGeometryBubbleMenu),
                new PropertyMetadata(
                    1.0,
                    (o, a) =>
                    {
                        if (o is UIGeometryBubbleMenu menu)
                        {
                            // Values in between leave the flag unchanged, so it turns true only
                            // once the menu is fully shown and false only once it is fully hidden;
                            // UpdateOpacity uses this to pick between its two fade curves.
                            // Negative values from UpdateOpacity also count as hidden.
                            if((double)a.NewValue < _EPSILON)
                            {
                                menu._isMenuVisible = false;
                            }
                            else if(1 - (double)a.NewValue < _EPSILON)
                            {
                                menu._isMenuVisible = true;
                            }
                        }
                    }));

        /// <summary>
        ///   Identifies the <see cref="ShowGeometry"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowGeometryProperty =
            DependencyProperty.Register("ShowGeometry", typeof(bool), typeof(UIGeometryBubbleMenu), new FrameworkPropertyMetadata(false));


        /// <summary>
        ///   Identifies the <see cref="CustomDirectEventSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomDirectEventSourceProperty =
            DependencyProperty.Register(
                "CustomDirectEventSource",
                typeof(IDirectEventSource),
                typeof(UIGeometryBubbleMenu),
                new PropertyMetadata(null, (o, args) => ((UIGeometryBubbleMenu)o).OnCustomDirectEventSourceChanged((IDirectEventSource)args.OldValue, (IDirectEventSource)args.NewValue)));

        #endregion

        /// <summary>
        /// Items panel generated inside the items presenter. OnRender finds it, and template
        /// changes and unloading clear it.
        /// </summary>
        private UIGeometryPanel _itemsPanel;
        /// <summary>
        /// Optional template panel that is shown instead of the items panel when no band fits the
        /// items.
        /// </summary>
        private UIGeometryPanel _defaultItemPanel;
        private ItemsPresenter _itemsPresenter;
        private Path _geometryPath;
        /// <summary>
        /// Looked up on each template application; its mouse moves feed the fade logic.
        /// </summary>
        private FrameworkElement _backgroundElement;
        /// <summary>
        /// Top-left of Geometry's bounds rounded to three decimals, used by the outer filter, the
        /// outer padding and the default item angle.
        /// </summary>
        private Point _geometryOffset;
        /// <summary>
        /// Geometry's top-left plus the inner band's own top-left, rounded the same way, used by
        /// the inner filter and padding.
        /// </summary>
        private Point _innerGeometryOffset;
        /// <summary>
        /// Stays true except inside SetActualGeometry; the ActualGeometry coercion reads it.
        /// </summary>
        private bool _actualGeometryLocked = true;
        /// <summary>
        /// Watches the items panel's VisibleItemsCount and reruns CheckAndUpdateItems on each
        /// change. It is created once the items panel is known and dropped on unload.
        /// </summary>
        private DependencyPropertyChangedNotifier<UIGeometryPanel, int> _visibleItemsCountNotifier;
        /// <summary>
        /// True when the inner band was last chosen. It selects the filter and padding, and the
        /// direction in which item points are shifted.
        /// </summary>
        private bool _isInner;
        /// <summary>
        /// Outer and inner widened outlines from GetWidenedGeometry, recomputed on each non-null
        /// Geometry change.
        /// </summary>
        private Geometry _outerGeometry;
        private Geometry _innerGeometry;
        /// <summary>
        /// Hysteresis flag kept by the MenuOpacity change callback: true once opacity reached 1,
        /// false once it reached 0.
        /// </summary>
        private bool _isMenuVisible;
        /// <summary>
        /// Points of the first contour of Geometry in its own coordinates, used for the fade
        /// distance; null until a non-null Geometry is set.
        /// </summary>
        private IList<Vector4> _geometryPoints;
        /// <summary>
        /// Positions of the items found by the last successful CheckVisibleItems, shifted by the
        /// edge indent; a check that finds nothing leaves them unchanged.
        /// </summary>
        private IList<Vector4> _menuPoints;

        #region Properties

        /// <summary>
        /// Defines geometry after making arranging correctives. Should not be bounded.
        /// <para> RO </para>
        /// </summary>
        public Geometry ActualGeometry
        {
            get { return (Geometry)GetValue(ActualGeometryProperty); }
            // The setter always throws. Values change only through SetActualGeometry, and the
            // coercion rejects direct SetValue calls as well.
            set { throw new Exception($"An attempt to modify read-only property {nameof(ActualGeometry)}."); }
        }

        /// <summary>
        ///   Gets the arrange filter matching the current geometry placement.
        /// </summary>
        public UIGeometryPanelArrangeFilter ArrangeFilter
        {
            get
            {
                // Follows _isInner, so it matches the filter that CheckAndUpdateItems last put on
                // the items panel for a band.
                if (_isInner)
                {
                    return ArrangeFilterInnerMethod;
                }

                return ArrangeFilterMethod;
            }
        }

        /// <summary>
        /// Falls back to the application-wide source when no custom source is set. Registration on
        /// load and unregistration on unload both go through this.
        /// </summary>
        private IDirectEventSource CurrentEventSource => CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource;

        /// <summary>
        ///   Gets or sets a custom event source to get preview mouse and key events from this source.
        /// </summary>
        [Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
        [Category("UI")]
        public IDirectEventSource CustomDirectEventSource
        {
            get { return (IDirectEventSource)GetValue(CustomDirectEventSourceProperty); }
            set { SetValue(CustomDirectEventSourceProperty, value); }
        }

        /// <summary>
        /// Defines arrangement geometry.
        /// </summary>
        [Description("Defines arrangement geometry.")]
        [Category("UI")]
        internal Geometry DefaultItemGeometry
        {
            get => (Geometry)GetValue(DefaultItemGeometryProperty);
            set => SetValue(DefaultItemGeometryProperty, value);
        }

        internal double DefaultItemIconRotationAngle
        {
            get => (double)GetValue(DefaultItemIconRotationAngleProperty);
            set => SetValue(DefaultItemIconRotationAngleProperty, value);
        }

        /// <summary>
        /// Defines arrangement geometry.
        /// </summary>
        [Description("Defines arrangement geometry.")]
        [Category("UI")]
        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        /// <summary>
        /// Defines horizontal offset of geometry.
        /// </summary>
        [Description("Defines horizontal offset of geometry.")]
        [Category("UI")]
        public double GeometryHorizontalOffset
        {
            get { return (double)GetValue(GeometryHorizontalOffsetProperty); }
            set { SetValue(GeometryHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Defines vertical offset of geometry.
        /// </summary>
        [Description("Defines vertical offset of geometry.")]
        [Category("UI")]
        public double GeometryVerticalOffset
        {
            get { return (double)GetValue(GeometryVerticalOffsetProperty); }
            set { SetValue(GeometryVerticalOffsetProperty, value); }
        }

        internal Thickness InternalPadding
        {
            get => (Thickness)GetValue(InternalPaddingProperty);
            set => SetValue(InternalPaddingProperty, value);
        }

        internal double DefaultItemStartAngle
        {
            get => (double)GetValue(DefaultItemStartAngleProperty);
            set => SetValue(DefaultItemStartAngleProperty, value);
        }

        /// <summary>
        ///   Defines if the menu is always visible or if it fades out.
        /// </summary>
        [Description("Defines if the menu is always visible or if it fades out.")]
        [Category("UI")]
        public bool IsMenuAlwaysVisible
        {
            get { return (bool)GetValue(IsMenuAlwaysVisibleProperty); }
            set { SetValue(IsMenuAlwaysVisibleProperty, value); }
        }

        /// <summary>
        ///   Defines command for default item.
        /// </summary>
        [Description("Defines command for default item.")]
        [Category("UI")]
        public ICommand DefaultItemCommand
        {
            get { return (ICommand)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }

        /// <summary>
        ///   Defines command parameter for default item command.
        /// </summary>
        [Description("Defines command parameter for default item command.")]
        [Category("UI")]
        public object DefaultItemCommandParameter
        {
            get { return GetValue(ItemCommandParameterProperty); }
            set { SetValue(ItemCommandParameterProperty, value); }
        }

        internal double MenuOpacity
        {
            get => (double)GetValue(MenuOpacityProperty);
            set => SetValue(MenuOpacityProperty, value);
        }

        [Description("Defines vertical offset of geometry.")]
        [Category("UI")]
        public bool ShowGeometry
        {
            get { return (bool)GetValue(ShowGeometryProperty); }
            set { SetValue(ShowGeometryProperty, value); }
        }

        #endregion

        /// <summary>
        ///   Initializes new instance of <see cref="UIGeometryBubbleMenu" />.
        /// </summary>
        public UIGeometryBubbleMenu()
        {
            // Loaded is hooked here, while Unloaded is handled by overriding the base OnUnloaded.
            Loaded += OnLoaded;            
        }

        #region Event Handlers

        /// <inheritdoc />
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // After an unload _itemsPanel is null, so on a reload the notifier is rebuilt in
            // OnRender instead, once the panel is found again.
            if(_visibleItemsCountNotifier == null && _itemsPanel != null)
            {
                _visibleItemsCountNotifier =
                    new DependencyPropertyChangedNotifier<UIGeometryPanel, int>(_itemsPanel, UIContourPanel.VisibleItemsCountProperty);
                _visibleItemsCountNotifier.ValueChanged += CheckAndUpdateItems;
            }

            // Positions the geometry path and refreshes the padding, then re-evaluates the
            // placement now that the control has its real size.
            UpdatePadding();
            CheckAndUpdateItems(sender, e);            

            // Subscribes PreviewMouseMove on the background element and MouseLeave on the control
            // to the event source, so the fading follows the pointer.
            RegisterAll(CurrentEventSource);
        }

        /// <inheritdoc />
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            base.OnUnloaded(sender, e);

            // Dropping _itemsPanel together with the notifier makes OnRender look the panel up and
            // rebuild the notifier on the next render.
            if(_visibleItemsCountNotifier != null)
            {
                _visibleItemsCountNotifier.ValueChanged -= CheckAndUpdateItems;
                _visibleItemsCountNotifier = null;
                _itemsPanel = null;
            }

            UnregisterAll(CurrentEventSource);
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            // A new template creates a new items panel, so the cached one is cleared for OnRender
            // to find again.
            _itemsPanel = null;

            // Detaches the previous background element from the custom event source and from its
            // own PreviewMouseMove before a new one is looked up.
            if(_backgroundElement != null)
            {
                OnCustomDirectEventSourceChanged(CustomDirectEventSource, null);
                _backgroundElement.PreviewMouseMove -= OnBackgroundElementPreviewMouseMove;
            }

            base.OnApplyTemplate();

            // Makes sure the template is applied so GetTemplateChild below can find the parts.
            ApplyTemplate();

            // In the designer no parts are required and no handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (_itemsPresenter == null)
            {
                _itemsPresenter = GetTemplateChild(_ITEMS_PRESENTER_NAME) as ItemsPresenter;
            }

            // The items presenter is required; a template without it throws.
            if (_itemsPresenter == null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(_ITEMS_PRESENTER_NAME, typeof(ItemsPresenter));
            }

            // The geometry path and the default item panel are optional and are only looked up
            // while their fields are null, so the first ones found stay cached.
            if(_geometryPath == null)
            {
                _geometryPath = GetTemplateChild(_GEOMETRY_PATH_NAME) as Path;
            }

            if(_defaultItemPanel == null)
            {
                _defaultItemPanel = GetTemplateChild(_DEFAULT_ITEM_PANEL_NAME) as UIGeometryPanel;
                if(_defaultItemPanel != null)
                {
                    // The default item panel starts with the outer default filter;
                    // CheckAndUpdateItems replaces it according to the band that fits.
                    _defaultItemPanel.ArrangeFilter = DefaultItemArrangeFilterMethod;
                }
            }

            // Unlike the parts above, the background element is looked up on every template
            // application, then attached to the custom event source and to its own mouse moves.
            _backgroundElement = GetTemplateChild(BackgroundElementName) as FrameworkElement;

            if (_backgroundElement != null)
            {
                OnCustomDirectEventSourceChanged(null, CustomDirectEventSource);
                _backgroundElement.PreviewMouseMove += OnBackgroundElementPreviewMouseMove;
            }
        }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // The items presenter creates the items panel, and the template does not name it, so
            // it can only be found in the visual tree once rendering has begun. Until then
            // CheckAndUpdateItems returns without doing anything.
            if (_itemsPanel == null)
            {
                _itemsPanel = ExtendedVisualTreeHelper.FindVisualChild(_itemsPresenter, typeof(UIGeometryPanel)) as UIGeometryPanel;
                if (_itemsPanel == null)
                {
                    throw UIExceptions.ThrowUITemplateKeyException(_ITEMS_PANEL_NAME, typeof(UIGeometryPanel));
                }

                // Built here when OnLoaded ran before the panel existed, or after an unload
                // cleared it.
                if(_visibleItemsCountNotifier == null)
                {
                    _visibleItemsCountNotifier =
                        new DependencyPropertyChangedNotifier<UIGeometryPanel, int>(_itemsPanel, UIContourPanel.VisibleItemsCountProperty);
                    _visibleItemsCountNotifier.ValueChanged += CheckAndUpdateItems;
                }

                UpdatePadding();
                CheckAndUpdateItems(this, null);  // Update the _IsInner flag
            }
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IsMenuAlwaysVisible)
            {
                // No need to fade out
                return;
            }

            Point mousePoint = e.GetPosition(this);
            // True if any contour point, moved by the offsets, lies strictly inside the control.
            // With no contour points the result is false and the menu is hidden.
            var isWithinHerePoints = (_geometryPoints ?? Enumerable.Empty<Vector4>()).Any(p => (p.X + GeometryHorizontalOffset) < ActualWidth
            && (p.X + GeometryHorizontalOffset) > 0
            && (p.Y + GeometryVerticalOffset) < ActualHeight
            && (p.Y + GeometryVerticalOffset) > 0);

            if (mousePoint.X < 0 || mousePoint.Y < 0 || !isWithinHerePoints)
            {
                MenuOpacity = 0;
                return;
            }

            // Shortest straight-line distance from the pointer, moved back into geometry
            // coordinates by the offsets, to any contour or item point. Example: pointer (110,
            // 60), offsets (10, 10) and nearest point (100, 30) give sqrt(0² + 20²) = 20. The
            // appended double.MaxValue keeps Min defined and, if it wins, hides the menu through
            // UpdateOpacity.
            var minimumDistance = _geometryPoints.Concat(_menuPoints ?? Enumerable.Empty<Vector4>())
                .Select(vector4 => Math.Sqrt(Math.Pow(mousePoint.X - GeometryHorizontalOffset - vector4.X, 2) + Math.Pow(mousePoint.Y - GeometryVerticalOffset - vector4.Y, 2)))
                .Concat(new[] { double.MaxValue })
                .Min();
            UpdateOpacity(minimumDistance);
        }

        /// <inheritdoc />
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control hides the menu at once unless it is always visible.
            if (IsMenuAlwaysVisible)
            {
                return;
            }
            MenuOpacity = 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the lock only for its own SetValue, so the ActualGeometry coercion accepts the
        /// new value. Every internal change to ActualGeometry goes through here.
        /// </summary>
        private void SetActualGeometry(Geometry value)
        {
            _actualGeometryLocked = false;
            SetValue(ActualGeometryProperty, value);
            _actualGeometryLocked = true;
        }

        /// <summary>
        /// Accepts an item centered at (x, y) only if its circle, moved back by the edge indent and
        /// forward by the offsets and the geometry's top-left, fits inside the control less its
        /// margins. Example: x = 100, y = 40, radius 20, offsets 0, top-left (10, 10) and zero
        /// margins give a left edge of 100 - 26 - 20 + 10 = 64 and a top edge of 40 - 26 - 20 + 10
        /// = 4, both inside.
        /// </summary>
        private bool ArrangeFilterMethod(double x, double y, double radius)
        {
            x -= _EDGE_INDENT;
            y -= _EDGE_INDENT;
            double left = (GeometryHorizontalOffset + _geometryOffset.X);
            double top = (GeometryVerticalOffset + _geometryOffset.Y);
            return (x - radius + left) >= Margin.Left &&
                (x + radius + left) <= ActualWidth - Margin.Right &&
                (y - radius + top) >= Margin.Top &&
                (y + radius + top) <= ActualHeight - Margin.Bottom;
        }

        /// <summary>
        /// Same test for the inner band, except that points move forward by the edge indent and the
        /// inner band's top-left replaces the geometry's.
        /// </summary>
        private bool ArrangeFilterInnerMethod(double x, double y, double radius)
        {
            x += _EDGE_INDENT;
            y += _EDGE_INDENT;
            double left = (GeometryHorizontalOffset + _innerGeometryOffset.X);
            double top = (GeometryVerticalOffset + _innerGeometryOffset.Y);
            return (x - radius + left) >= Margin.Left &&
                (x + radius + left) <= ActualWidth - Margin.Right &&
                (y - radius + top) >= Margin.Top &&
                (y + radius + top) <= ActualHeight - Margin.Bottom;
        }

        /// <summary>
        /// Default item version: the radius is ignored and the item is treated as a box of
        /// half-size _EDGE_INDENT. Only the offsets are added, not the geometry's top-left. With x
        /// = 100 and offset 0 the left edge is 100 - 26 - 26 = 48.
        /// </summary>
        private bool DefaultItemArrangeFilterMethod(double x, double y, double radius)
        {
            x -= _EDGE_INDENT;
            y -= _EDGE_INDENT;
            return (x - _EDGE_INDENT + GeometryHorizontalOffset) >= Margin.Left &&
                (x + _EDGE_INDENT + GeometryHorizontalOffset) <= ActualWidth - Margin.Right &&
                (y - _EDGE_INDENT + GeometryVerticalOffset) >= Margin.Top &&
                (y + _EDGE_INDENT + GeometryVerticalOffset) <= ActualHeight - Margin.Bottom;
        }

        /// <summary>
        /// Inner default item version: points move forward by the edge indent before the same box
        /// test, so the left edge for x = 100 is 100 + 26 - 26 = 100.
        /// </summary>
        private bool DefaultItemArrangeFilterInnerMethod(double x, double y, double radius)
        {
            x += _EDGE_INDENT;
            y += _EDGE_INDENT;
            return (x - _EDGE_INDENT + GeometryHorizontalOffset) >= Margin.Left &&
                (x + _EDGE_INDENT + GeometryHorizontalOffset) <= ActualWidth - Margin.Right &&
                (y - _EDGE_INDENT + GeometryVerticalOffset) >= Margin.Top &&
                (y + _EDGE_INDENT + GeometryVerticalOffset) <= ActualHeight - Margin.Bottom;
        }

        /// <summary>
        /// Moves both subscriptions from the old source to the new one. OnApplyTemplate calls it
        /// with null on one side to detach or attach the background element.
        /// </summary>
        private void OnCustomDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue)
        {
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, "PreviewMouseMove", _backgroundElement);
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, "MouseLeave", this);
        }

        private void UnregisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Unregister(source, _backgroundElement, "PreviewMouseMove");
            CustomDirectEventSourceHelper.Unregister(source, this, "MouseLeave");
        }

        private void RegisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Register(source, _backgroundElement, "PreviewMouseMove");
            CustomDirectEventSourceHelper.Register(source, this, "MouseLeave");
        }

        /// <summary>
        /// Routes background moves into the same fade logic as moves over the control itself.
        /// </summary>
        private void OnBackgroundElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        /// <summary>
        /// Keeps offsets finite: NaN becomes 0, and infinities become double.MaxValue or
        /// double.MinValue. Values that are not doubles pass through.
        /// </summary>
        private static object CoerceOffset(DependencyObject d, object baseValue)
        {
            if (baseValue is double)
            {
                double x = (double)baseValue;
                if (double.IsNaN(x))
                {
                    x = 0.0;
                }
                else if (double.IsPositiveInfinity(x))
                {
                    x = double.MaxValue;
                }
                else if (double.IsNegativeInfinity(x))
                {
                    x = double.MinValue;
                }

                return x;
            }

            return baseValue;
        }

        private void OnGeometryChanged(Geometry geometry)
        {
            // A null Geometry clears ActualGeometry but leaves the cached bands, offsets and
            // points from the previous geometry.
            if (geometry == null)
            {
                SetActualGeometry(null);
                return;
            }

            _geometryOffset = new Point(
                Math.Round(geometry.Bounds.Location.X, 3), 
                Math.Round(geometry.Bounds.Location.Y, 3));

            // Both bands are built from the same Geometry; the inner band's own top-left feeds
            // _innerGeometryOffset below.
            _outerGeometry = GetWidenedGeometry(this.Geometry);
            _innerGeometry = GetWidenedGeometry(this.Geometry, true);

            _innerGeometryOffset = new Point(
                Math.Round(geometry.Bounds.Location.X + _innerGeometry.Bounds.Location.X, 3), 
                Math.Round(geometry.Bounds.Location.Y + _innerGeometry.Bounds.Location.Y, 3));

            // Takes First of the first element from the clockwise point conversion of the whole
            // geometry. FirstOrDefault leaves null when the conversion yields nothing, which
            // OnMouseMove treats as having no points.
            _geometryPoints = UIGeometryPanel
                .GeometryToPointsClockwise(geometry, geometry.Bounds.Size, 0.5f, 0.0001f)
                .Select(a => a.First)
                .FirstOrDefault();

            SetActualGeometry(_outerGeometry);

            // Passing null refreshes the padding without touching the geometry path's margin.
            UpdatePadding(null);
            CheckAndUpdateItems(this, null);  // Update the _IsInner flag

            return;
        }

        /// <summary>
        /// Builds a band around the geometry. A copy is translated by plus or minus the edge
        /// indent, then widened with a pen twice the edge indent thick, with round joins and square
        /// caps. The widened shape is then outlined at a relative tolerance of 0.0001. Null input
        /// returns null.
        /// </summary>
        private static Geometry GetWidenedGeometry(Geometry geometry, bool inner = false)
        {
            if (geometry == null)
            {
                return null;
            }

            PathGeometry newGeometry = PathGeometry.CreateFromGeometry(geometry);
            newGeometry.Transform = inner ?
                new TranslateTransform(-_EDGE_INDENT, -_EDGE_INDENT) :
                new TranslateTransform(_EDGE_INDENT, _EDGE_INDENT);
            var widendGeometry = newGeometry.GetWidenedPathGeometry(
                new Pen()
                {
                    LineJoin = PenLineJoin.Round,
                    Thickness = _EDGE_INDENT * 2,
                    EndLineCap = PenLineCap.Square,
                    StartLineCap = PenLineCap.Square,
                    Brush = Brushes.Black,
                });
            var outlineGeometry = widendGeometry.GetOutlinedPathGeometry(0.0001, ToleranceType.Relative);
            // The clone is the copy that gets cleared and returned. The sorting below still reads
            // the figures of the uncloned outline, so clearing the copy first does not empty the
            // sort source.
            var copy = outlineGeometry.Clone();
            // A closed shape widens into several contours: the outer band keeps the one with the
            // largest bounding-box area and the inner band keeps the smallest. With a single
            // figure, both calls return it unchanged.
            if (outlineGeometry.Figures.Count > 1)
            {
                var sorted = outlineGeometry.Figures.OrderByDescending(fig =>
                {
                    var s = new PathGeometry()
                    {
                        Figures = new PathFigureCollection() { fig }
                    }.Bounds.Size;

                    // Area here is the bounding-box width times height, not the figure's filled
                    // area.
                    return s.Width * s.Height;
                });

                copy.Figures.Clear();
                copy.Figures.Add(inner ? sorted.Last() : sorted.First());
            }

            return copy;
        }

        /// <summary>
        /// Outer padding starts at the offsets plus the geometry's top-left minus the edge indent
        /// and has negative right and bottom edges; inner padding adds the indent instead. Example:
        /// offsets 0 and top-left (40, 30) give the outer padding (14, 4, -26, -26).
        /// </summary>
        private Thickness GetInternalPadding(bool inner = false)
        {
            return inner == false ?
                new Thickness(
                    GeometryHorizontalOffset + _geometryOffset.X - _EDGE_INDENT,
                    GeometryVerticalOffset + _geometryOffset.Y - _EDGE_INDENT,
                    -_EDGE_INDENT,
                    -_EDGE_INDENT) :
                new Thickness(
                    GeometryHorizontalOffset + _innerGeometryOffset.X + _EDGE_INDENT,
                    GeometryVerticalOffset + _innerGeometryOffset.Y + _EDGE_INDENT,
                    _EDGE_INDENT,
                    _EDGE_INDENT);
        }

        /// <summary>
        /// Uses the cached geometry path so its margin follows the offsets.
        /// </summary>
        private void UpdatePadding() => UpdatePadding(_geometryPath);

        private void UpdatePadding(Path geometryPath)
        {           
            InternalPadding = GetInternalPadding(_isInner);
            if (geometryPath != null)
            {
                geometryPath.Margin = new Thickness(GeometryHorizontalOffset, GeometryVerticalOffset, 0, 0);
            }

            // The default item's position depends on the offsets, so while it is shown its
            // placement is re-evaluated. CheckAndUpdateItems does not call back into
            // UpdatePadding, so this does not loop.
            if (_defaultItemPanel?.Visibility == Visibility.Visible)
            {
                CheckAndUpdateItems(this, null);
            }
        }

        /// <summary>
        /// Picks a placement in order: items on the outer band, items on the inner band, then the
        /// default item on the outer band, on the inner band, or on a rectangle. The band branches
        /// set _isInner, ActualGeometry, InternalPadding and the filter together. The rectangle
        /// fallback keeps _isInner and the outer ActualGeometry set at the start, and sets a
        /// uniform padding.
        /// </summary>
        private void CheckAndUpdateItems(object sender, EventArgs e)
        {
            // Does nothing until both panels are known and a Geometry is set.
            if (_defaultItemPanel == null || 
                _itemsPanel == null || 
                Geometry == null)
            {
                return;
            }

            // Starts each check from the outer band; branches that choose the inner band overwrite
            // it.
            SetActualGeometry(_outerGeometry);

            if (Items.Count < 1)
            {
                // With no Items, an ItemsSource that is null or yields nothing hides both panels.
                // A fresh enumerator is taken on each check.
                if(!(ItemsSource?.GetEnumerator().MoveNext() ?? false))
                {
                    _itemsPanel.Visibility = Visibility.Hidden;
                    _defaultItemPanel.Visibility = Visibility.Hidden;
                    return;
                }  
            }

            // The outer band wins whenever the items panel reports at least one visible item
            // there.
            if(CheckVisibleItems(_itemsPanel, _outerGeometry, GetInternalPadding(false), ArrangeFilterMethod))
            {
                _isInner = false;
                SetActualGeometry(_outerGeometry);
                InternalPadding = GetInternalPadding(false);
                _itemsPanel.ArrangeFilter = ArrangeFilterMethod;
                _itemsPanel.Visibility = Visibility.Visible;
                _defaultItemPanel.Visibility = Visibility.Hidden;

                return;
            }

            if(CheckVisibleItems(_itemsPanel, _innerGeometry, GetInternalPadding(true), ArrangeFilterInnerMethod))
            {
                _isInner = true;
                SetActualGeometry(_innerGeometry);
                InternalPadding = GetInternalPadding(true);
                _itemsPanel.ArrangeFilter = ArrangeFilterInnerMethod;
                _itemsPanel.Visibility = Visibility.Visible;
                _defaultItemPanel.Visibility = Visibility.Hidden;

                return;
            }
            
            // No items are passed, so this is the angle of the vector from the geometry's center
            // toward the control's center.
            DefaultItemStartAngle = GetDefaultItemAngle();

            // First use filter for outer geometry
            var hasItems = CheckVisibleItems(_defaultItemPanel, _outerGeometry, GetInternalPadding(false), DefaultItemArrangeFilterMethod, out var items);
            // Set from the outer attempt even when that attempt finds nothing. In that case items
            // is not a single point, so the center-based angle is used.
            DefaultItemIconRotationAngle = 180 - GetDefaultItemAngle(items);
            if (hasItems == false)
            {
                // Try also to use filter for inner geometry
                hasItems = CheckVisibleItems(_defaultItemPanel, _innerGeometry, GetInternalPadding(true), DefaultItemArrangeFilterInnerMethod, out items);
                if (hasItems == false)
                {
                    // If there is no space for filter, set default item geometry to whole menu
                    var tempWidth = ActualWidth - 2 * _EDGE_INDENT;
                    var tempHeight = ActualHeight - 2 * _EDGE_INDENT;
                    // The size is the control less twice the edge indent in each dimension,
                    // floored at 0; for example a 100 × 40 control gives 48 × 0.
                    DefaultItemGeometry = new RectangleGeometry()
                    {
                        Rect = new Rect(new Size(tempWidth < 0 ? 0 : tempWidth, tempHeight < 0 ? 0 : tempHeight))
                    };
                    InternalPadding = new Thickness(_EDGE_INDENT);
                    // Without a filter, every position in the rectangle is accepted.
                    _defaultItemPanel.ArrangeFilter = null;

                    // Turns the start angle to the opposite direction for the rectangle.
                    DefaultItemStartAngle -= 180;
                }
                else
                {
                    // Inner geometry
                    _isInner = true;
                    _defaultItemPanel.ArrangeFilter = DefaultItemArrangeFilterInnerMethod;
                    // The inner placement recomputes the icon rotation from the items found on the
                    // inner band.
                    DefaultItemIconRotationAngle = 360 - GetDefaultItemAngle(items);
                    // The default item geometry and ActualGeometry both become the inner band.
                    SetActualGeometry(DefaultItemGeometry = _innerGeometry);
                    InternalPadding = GetInternalPadding(true);
                }
            }
            else
            {
                // Outer geometry
                _isInner = false;
                _defaultItemPanel.ArrangeFilter = DefaultItemArrangeFilterMethod;
                SetActualGeometry(DefaultItemGeometry = _outerGeometry);
                InternalPadding = GetInternalPadding(false);
            }

            // Reached only when the default item is shown, so the items panel is hidden.
            _itemsPanel.Visibility = Visibility.Hidden;
            _defaultItemPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns the angle from MathHelpers.VectorToAngle for a vector that depends on the items.
        /// For exactly one item it is the item's position minus half the geometry's size; otherwise
        /// it runs from the geometry's center in control coordinates to the control's center.
        /// Requires a non-null Geometry.
        /// </summary>
        private double GetDefaultItemAngle(IList<Vector4> items = null)
        {
            double x = GeometryHorizontalOffset + _geometryOffset.X + Geometry.Bounds.Width * 0.5;
            double y = GeometryVerticalOffset + _geometryOffset.Y + Geometry.Bounds.Height * 0.5;
            // Example: a 200 × 100 control, offsets 0 and bounds at (0, 0) of size 100 × 50 give
            // the center (50, 25) and the vector (50, 25).
            float a = (float)(items != null && items.Count == 1 ? items[0].X - Geometry.Bounds.Width * 0.5 : ActualWidth * 0.5 - x);
            float b = (float)(items != null && items.Count == 1 ? items[0].Y - Geometry.Bounds.Height * 0.5 : ActualHeight * 0.5 - y);
            // Infinite components are clamped to the finite float limits before the angle is
            // taken.
            var vector = new Vector2(
                float.IsNegativeInfinity(a) ? float.MinValue : (float.IsPositiveInfinity(a) ? float.MaxValue : a),
                float.IsNegativeInfinity(b) ? float.MinValue : (float.IsPositiveInfinity(b) ? float.MaxValue : b));
            var angle = MathHelpers.VectorToAngle(vector, 360f);

            return angle;
        }

        /// <summary>
        /// Maps distance to opacity with hysteresis from _isMenuVisible. Past 120 the menu is
        /// hidden, at 15 or less it is fully shown, and a fully shown menu stays at 1 until 50. In
        /// between, a shown menu fades as (120 - d) / 70, so d = 85 gives 0.5. A hidden menu
        /// appears as (35 - d) / 20, so d = 25 gives 0.5; beyond 35 that value drops below zero and
        /// the menu stays hidden.
        /// </summary>
        private void UpdateOpacity(double actualDistance)
        {
            actualDistance = Math.Abs(actualDistance);

            if (actualDistance > 120)
            {
                MenuOpacity = 0;
                return;
            }

            if (actualDistance - 15 < _EPSILON || 
                (_isMenuVisible && actualDistance < 50))
            {
                MenuOpacity = 1;
                return;
            }

            this.MenuOpacity = _isMenuVisible ? (120 - actualDistance) / 70.0 : (35 - actualDistance) / 20.0;
        }

        /// <summary>
        /// Overload for callers that only need the yes-or-no answer.
        /// </summary>
        private bool CheckVisibleItems(UIGeometryPanel panel, Geometry geometry, Thickness padding, UIGeometryPanelArrangeFilter filter)
        {
            return CheckVisibleItems(panel, geometry, padding, filter, out _);
        }

        /// <summary>
        /// Asks the panel which item points fit in the geometry under the padding and filter; a
        /// null result counts as none.
        /// </summary>
        private bool CheckVisibleItems(UIGeometryPanel panel, Geometry geometry, Thickness padding, UIGeometryPanelArrangeFilter filter, out IList<Vector4> items)
        {
            items = panel.GetVisibleItems(geometry, padding, filter);
            var hasItems = items?.Count > 0;
            if (hasItems)
            {
                // Item points move by the edge indent: forward if _isInner is set and back
                // otherwise, using the flag as it stands before the caller updates it. Vector4 is
                // a struct, so the lambda edits and returns a copy.
                _menuPoints = items.Select(p => 
                {
                    p.X += (float)(_isInner ? _EDGE_INDENT : -_EDGE_INDENT);
                    p.Y += (float)(_isInner ? _EDGE_INDENT : -_EDGE_INDENT);
                    return p;
                }).ToList();
            }

            return hasItems;
        }

        #endregion
    }
}
