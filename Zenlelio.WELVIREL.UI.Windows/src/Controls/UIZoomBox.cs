/*
 * Hosts content in a zoomable, pannable WPF control: the content sits in a template Viewbox whose
 * Width is set to ZoomLevel times the content's unzoomed width, and whose Canvas.Left/Top place it
 * inside the control. A ZoomLevel change passes through coercion and the change callback into Zoom
 * or Scale. These compute a new Viewbox position and clamp it against a virtual space recomputed
 * for the zoomed size, then either animate Width and position with one storyboard or apply them at
 * once through UpdatePosition. UpdatePosition keeps the public Offset, stored divided by the zoom
 * level, in step with the canvas position. Values set before both Loaded and OnApplyTemplate have
 * run are held in deferred fields and replayed once both have happened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [TemplatePart(Type = typeof(Viewbox), Name = VIEWBOX_NAME)]
    [TemplatePart(Type = typeof(ContentPresenter), Name = _CONTENT_PRESENTER_NAME)]
    [TemplatePart(Type = typeof(UIRegionZoom), Name = _REGION_ZOOM_NAME)]
    public class UIZoomBox : ContentControl, IPanTargetContainer, IDisposable
    {
        #region UI ResourceDictionary specific Key strings

        /// <summary>
        /// Template part names looked up in OnApplyTemplate; a template that lacks any of them
        /// makes GetTemplateChildOrThrow throw.
        /// </summary>
        internal const string VIEWBOX_NAME = "PART_Viewbox";
        private const string _CONTENT_PRESENTER_NAME = "PART_ContentPresenter";
        private const string _REGION_ZOOM_NAME = "PART_RegionZoom";
        private const string _OVERLAY_ITEMS_PRESENTER_NAME = "PART_OverlayItemsPresenter";

        #endregion

        /// <summary>
        /// Passed to TimeSpan.FromSeconds for all three storyboard animations, so each zoom
        /// animation lasts 0.7 seconds.
        /// </summary>
        private const double _ANIMATION_DURATION = .7; //within WPF Units
        /// <summary>
        /// Number of decimal places kept when a zoom level is multiplied by a wheel or resize
        /// factor, so repeated multiplication does not pile up tiny fractional noise.
        /// </summary>
        private const int _ZOOM_ROUNDING_PRECISION = 6;
        /// <summary>
        /// Near-zero threshold for zoom levels and size changes; a difference smaller than this is
        /// treated as no change.
        /// </summary>
        private const double _MACHINE_EPSILON = 2.220446049250313e-16;

        /// <summary>
        /// Set once the Loaded event has run; together with _IsTemplateApplied it decides whether
        /// the coerce callbacks act or only store deferred values.
        /// </summary>
        private bool _IsLoaded;
        private bool _IsTemplateApplied;
        /// <summary>
        /// Set when content is replaced after load; OnRender then recenters and resizes the Viewbox
        /// for the new content, and GetDistanceToCenterPoint also clears it.
        /// </summary>
        private bool _ContentChanged;
        /// <summary>
        /// Set by the non-animated Zoom path and by Scale just before they assign the Viewbox
        /// Width, so the SizeChanged that follows does not refit a position they have already
        /// placed.
        /// </summary>
        private bool _LockRefit;
        /// <summary>
        /// Forces the non-animated path in Zoom while window-resize scaling changes ZoomLevel.
        /// </summary>
        private bool _LockIsAnimated;
        /// <summary>
        /// True only during OnRenderSizeChanged; with AdjustZoom it routes zoom changes to Scale
        /// instead of Zoom.
        /// </summary>
        private bool _IsRenderSizeChanging;
        /// <summary>
        /// Values set before the control is loaded and templated; NaN or null means nothing is
        /// pending. SetDeferredInitValues applies and clears them.
        /// </summary>
        private double _DeferredInitZoomLevel;
        private double _DeferredInitMinZoomLevel;
        private double _DeferredInitMaxZoomLevel;
        private Point? _DeferredInitZoomCenterPoint;
        private Point? _DeferredInitOffset;
        private Point _DefaultCenterPoint;
        private Point _LastPosition;
        private Viewbox _Viewbox;
        private ContentPresenter _ContentPresenter;
        private UIRegionZoom _RegionZoom;
        private ItemsControl _OverlayItemsPresenter;
        /// <summary>
        /// Set while ZoomToRegion runs so OnZoomLevelChanged skips its own zoom; ZoomToRegion calls
        /// Zoom itself with region-specific arguments.
        /// </summary>
        private bool _ZoomingToRegion;
        private Storyboard _ZoomStoryboard;
        private DoubleAnimation _ZoomAnimation;
        private DoubleAnimation _OffsetXAnimation;
        private DoubleAnimation _OffsetYAnimation;
        /// <summary>
        /// Final Viewbox width, canvas position and zoom level of the current zoom.
        /// FinishStoryboard applies these when the animation ends or is cut short.
        /// </summary>
        private double _ZoomAnimationTo;
        private Point _OffsetAnimationTo;
        private double _ZoomLevelAfterAnimation;
        private PanHelper _PanHelper;
        private Helpers.VirtualSpace _CurrentVirtualSpace;
        /// <summary>
        /// Set by UpdatePosition while it writes Offset, so CoerceOffset and OnOffsetChanged let
        /// the value through without clamping again or moving the Viewbox back.
        /// </summary>
        private bool _IsInternalOffsetUpdate;
        /// <summary>
        /// Keeps OverlayItems, the collection shown by the overlay presenter, in step with
        /// OverlayItemsSource while both are attached.
        /// </summary>
        private readonly UICollectionSynchronization<IUIZoomBoxOverlayItem, IUIZoomBoxOverlayItem> _OverlayItemsSynchronizer;

        #region Dependency Properties

        /// <summary>
        /// Changing the cursor service rebuilds the PanHelper, keeping its current event source (or
        /// the default one) and the current IsPanAllowed flag.
        /// </summary>
        public static readonly DependencyProperty CustomCursorServiceProperty = DependencyProperty.Register("CustomCursorService", typeof(IUICursorService), typeof(UIZoomBox), new PropertyMetadata(null, new PropertyChangedCallback((o, e) =>
        {
            if (o is UIZoomBox c)
            {
                c._PanHelper = new PanHelper(c, c._PanHelper?.DirectEventSource ?? c.CurrentEventSource, c.CurrentCursorService) { IsPanAllowed = c.IsPanAllowed };
            }
        })));
        public static readonly DependencyProperty CustomDirectEventSourceProperty = DependencyProperty.Register("CustomDirectEventSource", typeof(IDirectEventSource), typeof(UIZoomBox), new PropertyMetadata(null, new PropertyChangedCallback((o, args) =>
        {
            ((UIZoomBox)o).OnCustomDirectEventSourceChanged((IDirectEventSource)args.OldValue, (IDirectEventSource)args.NewValue);
        })));
        public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register("IsAnimated", typeof(bool), typeof(UIZoomBox), new PropertyMetadata(true, null));
        /// <summary>
        /// Overlays are hidden while the zoom storyboard runs and shown again when FinishStoryboard
        /// clears the flag.
        /// </summary>
        public static readonly DependencyProperty IsAnimatingProperty = DependencyProperty.Register("IsAnimating", typeof(bool), typeof(UIZoomBox), new PropertyMetadata(false, new PropertyChangedCallback((o, e) =>
        {
            UIZoomBox control = (UIZoomBox)o;
            control._OverlayItemsPresenter.Visibility = (bool)e.NewValue ? Visibility.Hidden : Visibility.Visible; //NOTE: This is required to deal with overlays of outside of UIZoomBox's bounds after having zoomed to a region out of the controls viewable area
        })));
        public static readonly DependencyProperty IsPanAllowedProperty = DependencyProperty.Register("IsPanAllowed", typeof(bool), typeof(UIZoomBox), new PropertyMetadata(true, new PropertyChangedCallback((d, e) =>
        {
            UIZoomBox z = d as UIZoomBox;
            if (z?._PanHelper != null)
            {
                z._PanHelper.IsPanAllowed = (bool)e.NewValue;
            }
        })));
        public static readonly DependencyProperty IsRegionZoomAllowedProperty = DependencyProperty.Register("IsRegionZoomAllowed", typeof(bool), typeof(UIZoomBox), new PropertyMetadata(true, null));

        /// <summary>
        /// While locked, changes in OverlayItemsSource are not copied into OverlayItems; unlocking
        /// lets the synchronizer resume updating that first collection.
        /// </summary>
        public static readonly DependencyProperty IsUpdateOverlaysLockedProperty = DependencyProperty.Register("IsUpdateOverlaysLocked", typeof(bool), typeof(UIZoomBox), new PropertyMetadata(false, new PropertyChangedCallback((o, e) =>
        {
            UIZoomBox c = o as UIZoomBox;
            if (c != null)
            {
                if ((bool)e.NewValue)
                {
                    c._OverlayItemsSynchronizer.LockUpdateOfFirstCollection();
                }
                else
                {
                    c._OverlayItemsSynchronizer.UnlockUpdateOfFirstCollection();
                }
            }
        })));
        /// <summary>
        /// Max, min, zoom level, offset and center point all have coerce callbacks that, before
        /// load and template, store the requested value in a deferred field and return the default
        /// instead.
        /// </summary>
        public static readonly DependencyProperty MaxZoomLevelProperty = DependencyProperty.Register("MaxZoomLevel", typeof(double), typeof(UIZoomBox), new FrameworkPropertyMetadata(double.MaxValue, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
           new PropertyChangedCallback((d, e) => ((UIZoomBox)d).OnMaxZoomLevelChanged((double)e.NewValue)),
           new CoerceValueCallback((d, value) => ((UIZoomBox)d).CoerceMaxZoomLevel((double)value))));
        public static readonly DependencyProperty MinZoomLevelProperty = DependencyProperty.Register("MinZoomLevel", typeof(double), typeof(UIZoomBox), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          new PropertyChangedCallback((d, e) => ((UIZoomBox)d).OnMinZoomLevelChanged((double)e.NewValue)),
          new CoerceValueCallback((d, value) => ((UIZoomBox)d).CoerceMinZoomLevel((double)value))));
        /// <summary>
        /// Offset is stored unzoomed: the Viewbox's virtual-space offset divided by ZoomLevel, so
        /// it stays the same content coordinate across zoom changes.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(Point), typeof(UIZoomBox), new PropertyMetadata(new Point(), new PropertyChangedCallback((d, e) => ((UIZoomBox)d).OnOffsetChanged((Point)e.NewValue)), new CoerceValueCallback((d, e) => ((UIZoomBox)d).CoerceOffset((Point)e))));
        public static readonly DependencyProperty OverlayItemsSourceProperty = DependencyProperty.Register("OverlayItemsSource", typeof(IEnumerable<IUIZoomBoxOverlayItem>), typeof(UIZoomBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback((o, e) => ((UIZoomBox)o).OnItemsSourceChanged((IEnumerable<IUIZoomBoxOverlayItem>)e.NewValue))));
        /// <summary>
        /// Changing the virtual space kind refits the Viewbox using the current Offset.
        /// </summary>
        public static readonly DependencyProperty VirtualSpaceProperty = DependencyProperty.Register("VirtualSpace", typeof(EUIVirtualSpace), typeof(UIZoomBox), new PropertyMetadata(EUIVirtualSpace.ViewPort, new PropertyChangedCallback((d, e) => { ((UIZoomBox)d).RefitToVirtualSpace(true); }), null));
        public static readonly DependencyProperty ZoomCenterPointProperty = DependencyProperty.Register("ZoomCenterPoint", typeof(Point), typeof(UIZoomBox), new FrameworkPropertyMetadata(new Point(double.NaN, double.NaN), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            new PropertyChangedCallback((d, e) => ((UIZoomBox)d).OnZoomCenterPointChanged((Point)e.NewValue)),
            new CoerceValueCallback((d, value) => ((UIZoomBox)d).CoerceZoomCenterPoint((Point)value))));
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(UIZoomBox), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            new PropertyChangedCallback((d, e) => ((UIZoomBox)d).OnZoomLevelChanged((double)e.OldValue, (double)e.NewValue)),
            new CoerceValueCallback((d, value) => ((UIZoomBox)d).CoerceZoomLevel((double)value))));
        public static readonly DependencyProperty ZoomTypeProperty = DependencyProperty.Register("ZoomType", typeof(EUIZoomType), typeof(UIZoomBox), new PropertyMetadata(EUIZoomType.ToCenterPoint, null));
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(EUIResizeMode), typeof(UIZoomBox), new PropertyMetadata(EUIResizeMode.AdjustOffset));

        [Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
        [Category("UI")]
        public IUICursorService CustomCursorService
        {
            get => (IUICursorService)GetValue(CustomCursorServiceProperty);
            set => SetValue(CustomCursorServiceProperty, value);
        }

        [Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
        [Category("UI")]
        public IDirectEventSource CustomDirectEventSource
        {
            get => (IDirectEventSource)GetValue(CustomDirectEventSourceProperty);
            set => SetValue(CustomDirectEventSourceProperty, value);
        }

        [Description("Gets or sets a value that indicates whether animations are activated or not")]
        [Category("UI")]
        public bool IsAnimated
        {
            get => (bool)GetValue(IsAnimatedProperty);
            set => SetValue(IsAnimatedProperty, value);
        }

        /// <summary>
        /// IsAnimating is only changed internally through UpdateBoundValue; the CLR setter always
        /// throws.
        /// </summary>
        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => throw new NotSupportedException("An attempt to modify read-only property " + nameof(IsAnimating));
        }

        public bool IsPanAllowed
        {
            get => (bool)GetValue(IsPanAllowedProperty);
            set => SetValue(IsPanAllowedProperty, value);
        }

        public bool IsRegionZoomAllowed
        {
            get => (bool)GetValue(IsRegionZoomAllowedProperty);
            set => SetValue(IsRegionZoomAllowedProperty, value);
        }

        public bool IsUpdateOverlaysLocked
        {
            get => (bool)GetValue(IsUpdateOverlaysLockedProperty);
            set => SetValue(IsUpdateOverlaysLockedProperty, value);
        }

        [Description("Gets or sets the maximum factor to zoom relative to the content size")]
        [Category("UI")]
        public double MaxZoomLevel
        {
            get => (double)GetValue(MaxZoomLevelProperty);
            set => SetValue(MaxZoomLevelProperty, value);
        }

        [Description("Gets or sets the minimum factor to zoom relative to the content size")]
        [Category("UI")]
        public double MinZoomLevel
        {
            get => (double)GetValue(MinZoomLevelProperty);
            set => SetValue(MinZoomLevelProperty, value);
        }

        public Point Offset
        {
            get => (Point)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public IEnumerable<IUIZoomBoxOverlayItem> OverlayItemsSource
        {
            get => (IEnumerable<IUIZoomBoxOverlayItem>)GetValue(OverlayItemsSourceProperty);
            set => SetValue(OverlayItemsSourceProperty, value);
        }

        public EUIVirtualSpace VirtualSpace
        {
            get => (EUIVirtualSpace)GetValue(VirtualSpaceProperty);
            set => SetValue(VirtualSpaceProperty, value);
        }

        [Description("Gets or sets the point to zoom at")]
        [Category("UI")]
        public Point ZoomCenterPoint
        {
            get => (Point)GetValue(ZoomCenterPointProperty);
            set => SetValue(ZoomCenterPointProperty, value);
        }

        [Description("Gets or sets the factor to zoom relative to the content size")]
        [Category("UI")]
        public double ZoomLevel
        {
            get => (double)GetValue(ZoomLevelProperty);
            set => SetValue(ZoomLevelProperty, value);
        }

        [Description("Gets or sets a value that determines how to zoom")]
        [Category("UI")]
        public EUIZoomType ZoomType
        {
            get => (EUIZoomType)GetValue(ZoomTypeProperty);
            set => SetValue(ZoomTypeProperty, value);
        }

        public EUIResizeMode ResizeMode
        {
            get => (EUIResizeMode)GetValue(ResizeModeProperty);
            set => SetValue(ResizeModeProperty, value);
        }

        /// <summary>
        /// True only while a resize is being handled in AdjustZoom mode, which makes
        /// OnZoomLevelChanged scale in place rather than zoom about a center point.
        /// </summary>
        private bool ScaleContent => ResizeMode == EUIResizeMode.AdjustZoom && _IsRenderSizeChanging;

        #endregion

        /// <summary>
        /// Multi-value converter exposed for bindings; it multiplies its first two values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter OverlayItemPositionCalculator { get; } = new PositionCalculator();
        private readonly WeakCollectionChangedListener _OverlayItemsSourceChangeListener = new WeakCollectionChangedListener();

        internal UIObservableCollection<IUIZoomBoxOverlayItem> OverlayItems { get; } = new UIObservableCollection<IUIZoomBoxOverlayItem>();

        /// <summary>
        /// Deferred fields start as NaN or null meaning nothing pending. The three animations are
        /// built once and reused; each zoom adds them to the storyboard and FinishStoryboard
        /// removes them again.
        /// </summary>
        public UIZoomBox()
        {
            _DeferredInitZoomLevel = double.NaN;
            _DeferredInitMinZoomLevel = double.NaN;
            _DeferredInitMaxZoomLevel = double.NaN;
            _DeferredInitOffset = null;
            _LastPosition = new Point(double.NaN, double.NaN);

            _ZoomAnimation = new DoubleAnimation
            {
                FillBehavior = FillBehavior.HoldEnd,
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            _OffsetXAnimation = new DoubleAnimation
            {
                FillBehavior = FillBehavior.HoldEnd,
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            _OffsetYAnimation = new DoubleAnimation
            {
                FillBehavior = FillBehavior.HoldEnd,
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            _ZoomStoryboard = new Storyboard();
            _ZoomStoryboard.Completed += OnStoryboardCompleted;

            IsAnimated = true;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            _OverlayItemsSourceChangeListener.Register(OverlayItemsSource);
            // The two selectors pass items through unchanged, so OverlayItems holds the same
            // objects as OverlayItemsSource.
            _OverlayItemsSynchronizer = new UICollectionSynchronizationInt<IUIZoomBoxOverlayItem, IUIZoomBoxOverlayItem>(f => f, s => s, null, null);
        }

        #region Event Methods

        /// <summary>
        /// Loaded can run before or after OnApplyTemplate; deferred values are only replayed here
        /// when the template is already in place, otherwise OnApplyTemplate does it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_CurrentVirtualSpace == null && _Viewbox != null)
            {
                CalculateVirtualSpace(new Size(_Viewbox.ActualWidth, _Viewbox.ActualHeight));
            }

            // Centering happens only on the first load, so a later reload keeps the user's pan
            // position.
            if (!_IsLoaded)
            {
                CenterInt();
            }

            _IsLoaded = true;
            if (_IsTemplateApplied)
            {
                SetDeferredInitValues();
            }

            // The synchronizer is wired on the first load and again after each unload, since
            // OnUnloaded sets FirstCollection back to null.
            if (_OverlayItemsSynchronizer != null && _OverlayItemsSynchronizer.FirstCollection == null)
            {
                _OverlayItemsSynchronizer.LockUpdateOfBoth();
                _OverlayItemsSynchronizer.FirstCollection = OverlayItems;
                _OverlayItemsSynchronizer.SecondCollection = OverlayItemsSource;
                _OverlayItemsSynchronizer.UnlockUpdateOfBothAndUpdateFirstCollection();
            }
            _OverlayItemsSourceChangeListener.Register(OverlayItemsSource);

            if (_Viewbox != null)
            {
                //set the offset again to ensure that it is within the bounds of the current virtual space
                Point offset = EnsureUnZoomedOffsetIsInRange(Offset);
                offset.X *= ZoomLevel;
                offset.Y *= ZoomLevel;
                UpdatePosition(_CurrentVirtualSpace.ToPosition(offset), ZoomLevel);
            }

            RegisterAll(CurrentEventSource);
        }

        /// <summary>
        /// Detaching both collections stops overlay synchronisation while the control is out of the
        /// tree; OnLoaded re-attaches them.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_OverlayItemsSynchronizer.FirstCollection != null)
            {
                _OverlayItemsSynchronizer.FirstCollection = null;
                _OverlayItemsSynchronizer.SecondCollection = null;
            }
            _OverlayItemsSourceChangeListener.Unregister();
            UnregisterAll(CurrentEventSource);
        }

        /// <summary>
        /// Runs on the control's dispatcher so the storyboard and Viewbox handlers are detached on
        /// the UI thread, then performs the same teardown as an unload.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(delegate
            {
                if (_ZoomStoryboard != null)
                    _ZoomStoryboard.Completed -= OnStoryboardCompleted;
                _ZoomStoryboard = null;
                _ZoomAnimation = null;
                _OffsetXAnimation = null;
                _OffsetYAnimation = null;
                if (_Viewbox != null)
                    _Viewbox.SizeChanged -= OnViewboxSizeChanged;
                _Viewbox = null;
                Loaded -= OnLoaded;
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }

        /// <summary>
        /// Each new template drops the previous parts and their SizeChanged handler before fetching
        /// the new ones, so no handler stays on a discarded Viewbox. The PanHelper is created only
        /// once and survives template changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (_Viewbox != null)
            {
                _Viewbox.SizeChanged -= OnViewboxSizeChanged;
                _Viewbox = null;
            }
            _ContentPresenter = null;
            _RegionZoom = null;
            _OverlayItemsPresenter = null;
            base.OnApplyTemplate();
            _Viewbox = GetTemplateChildOrThrow<Viewbox>(VIEWBOX_NAME);
            _ContentPresenter = GetTemplateChildOrThrow<ContentPresenter>(_CONTENT_PRESENTER_NAME);
            _RegionZoom = GetTemplateChildOrThrow<UIRegionZoom>(_REGION_ZOOM_NAME);
            _OverlayItemsPresenter = GetTemplateChildOrThrow<ItemsControl>(_OVERLAY_ITEMS_PRESENTER_NAME);

            _Viewbox.SizeChanged += OnViewboxSizeChanged;
            _OverlayItemsPresenter.ItemsSource = OverlayItems;

            _RegionZoom.CanReset = true;
            _RegionZoom.CanUseMouseWheel = false;
            // The region zoom part reports its result through this command: a point and factor, or
            // NaN for fit-to-view. CanZoomToRegion gates it on IsRegionZoomAllowed.
            _RegionZoom.Command = new DelegateCommand<Point, double>(ZoomToRegion, CanZoomToRegion);

            if (_PanHelper == null)
                _PanHelper = new PanHelper(this, CurrentEventSource, CurrentCursorService) { IsPanAllowed = IsPanAllowed };

            _IsTemplateApplied = true;
            if (_IsLoaded)
            {
                SetDeferredInitValues();
            }

            // Passing null as the old value registers the current custom event source without
            // unregistering anything.
            OnCustomDirectEventSourceChanged(null, CustomDirectEventSource);
        }

        #endregion Event Methods

        #region Overridden Methods

        /// <summary>
        /// Before load the content is sized by the initial centering path; after load the resize is
        /// deferred to OnRender, once the new content has a size.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (_IsLoaded)
            {
                _ContentChanged = true;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// RenderSize width is zero before the content has been arranged, so DesiredSize is used
        /// instead. The flag is cleared only when ZoomLevel is positive, so at zoom 0 the fit is
        /// retried on every render.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (IsLoaded && _ContentChanged)
            {
                if (ZoomLevel > 0)
                    CenterInt();

                var width = _ContentPresenter.RenderSize.Width < double.Epsilon ? _ContentPresenter.DesiredSize.Width : _ContentPresenter.RenderSize.Width;
                _Viewbox.Width = Math.Abs(ZoomLevel) < double.Epsilon ? 0 : ZoomLevel * width;

                if (ZoomLevel > 0)
                {
                    _ContentChanged = false;
                }
            }
        }

        /// <summary>
        /// AdjustOffset keeps the zoom and refits the position. AdjustZoom scales the zoom level by
        /// the size ratio. Both only act when the region zoom part is inactive and the control is
        /// loaded.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            _IsRenderSizeChanging = true;
            base.OnRenderSizeChanged(sizeInfo);

            if (IsLoaded && _RegionZoom != null && _RegionZoom.ZoomState == Zenlelio.WELVIREL.UI.Enumerations.EUIRegionZoomState.Inactive)
            {
                if (ResizeMode == EUIResizeMode.AdjustOffset)
                {
                    RefitToVirtualSpace(false);
                    _IsRenderSizeChanging = false;
                    return;
                }
                else
                {
                    SetZoomLevelForScaling(sizeInfo.PreviousSize, sizeInfo.NewSize);
                }
            }
            _IsRenderSizeChanging = false;
        }

        /// <summary>
        /// Each wheel notch (Delta 120) multiplies the zoom by e^0.1, about 1.105, and a notch back
        /// by about 0.905. For example, 2 becomes 2.210342 after rounding to 6 places. A zero zoom
        /// starts from 1/6, giving 0.184195 after one notch up.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            if (e.IsAnyMouseButtonPressed() || !IsMouseOver)
            {
                return;
            }

            // A NaN height lets the Viewbox derive its height from the width it is given.
            if (ResizeMode == EUIResizeMode.AdjustZoom)
                _Viewbox.Height = double.NaN;

            double zoomLevel = ZoomLevel;
            if (Math.Abs(ZoomLevel) < _MACHINE_EPSILON)
            {
                zoomLevel = 1d / 6d;
            }

            zoomLevel *= Math.Exp(.1 * e.Delta / 120);
            zoomLevel = Math.Round(zoomLevel, _ZOOM_ROUNDING_PRECISION, MidpointRounding.ToEven);

            ZoomLevel = CoerceZoomLevel(zoomLevel);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Centers at the current zoom and then asks for zoom 1, which is clamped to
        /// Min/MaxZoomLevel and zooms about the control center.
        /// </summary>
        public void Reset()
        {
            ZoomCenterPoint = GetDefaultCenter();
            CenterInt();
            ZoomLevel = CoerceZoomLevel(1d);
        }

        /// <summary>
        /// SetOffset here moves the Viewbox's canvas position by a delta; it does not write the
        /// Offset property.
        /// </summary>
        public void Center()
        {
            if (_Viewbox == null)
            {
                return;
            }
            switch (ZoomType)
            {
                default:
                {
                    CenterInt();
                    return;
                }
                // Shifts the Viewbox by the control center minus ZoomCenterPoint. For example, a
                // control 800 wide has center x 400; with ZoomCenterPoint.X at 300 the Viewbox
                // moves 100 right. A NaN or infinite coordinate uses the default center, giving no
                // shift on that axis.
                case EUIZoomType.ToContentCenter:
                {
                    double x = _DefaultCenterPoint.X;
                    double y = _DefaultCenterPoint.Y;

                    if (!IsInvalidValue(ZoomCenterPoint.X))
                    {
                        x = ZoomCenterPoint.X;
                    }
                    if (!IsInvalidValue(ZoomCenterPoint.Y))
                    {
                        y = ZoomCenterPoint.Y;
                    }

                    SetOffset(_DefaultCenterPoint.X - x, _DefaultCenterPoint.Y - y);
                    return;
                }
            }
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// OverlayItems is cleared at once. The synchronizer is refilled only when updates are not
        /// locked; otherwise it stays locked until IsUpdateOverlaysLocked is set to false.
        /// </summary>
        protected virtual void OnItemsSourceChanged(IEnumerable<IUIZoomBoxOverlayItem> newValue)
        {
            _OverlayItemsSourceChangeListener.Unregister();
            _OverlayItemsSourceChangeListener.Register(newValue);
            _OverlayItemsSynchronizer.LockUpdateOfBoth();
            _OverlayItemsSynchronizer.SecondCollection = newValue;
            OverlayItems.Clear();
            if (!IsUpdateOverlaysLocked)
            {
                _OverlayItemsSynchronizer.UnlockUpdateOfBothAndUpdateFirstCollection();
            }
        }

        /// <summary>
        /// The virtual space is computed from the control's own size, the given content size
        /// (usually the zoomed Viewbox size) and the VirtualSpace kind. It bounds where the Viewbox
        /// may be placed.
        /// </summary>
        private void CalculateVirtualSpace(Size contentSize)
        {
            _CurrentVirtualSpace = VirtualSpaceCalculator.CalculateVirtualSpace(new Size(ActualWidth, ActualHeight), contentSize, VirtualSpace);
        }

        #endregion Protected Functions

        #region ZoomBoxProperties

        /// <summary>
        /// A width change sets the multiplier: 800 to 1000 gives 1.25, so zoom 2 becomes 2.5.
        /// Height is used only when the width did not change, for example 600 to 300 gives 0.5, so
        /// a diagonal resize does not scale twice. A size with a zero or negative dimension changes
        /// nothing.
        /// </summary>
        private void SetZoomLevelForScaling(Size previousSize, Size newSize)
        {
            double oldWidth = previousSize.Width;
            double oldHeight = previousSize.Height;
            double newWidth = newSize.Width;
            double newHeight = newSize.Height;

            if (oldWidth > 0 && oldHeight > 0 && newWidth > 0 && newHeight > 0)
            {
                double cahngeWidth = newSize.Width - previousSize.Width;
                double cahngeHeight = newSize.Height - previousSize.Height;

                double zoomLevelMultipliorByWidth = double.NaN;
                double zoomLevelMultipliorByHeight = double.NaN;

                if (Math.Abs(cahngeWidth) > _MACHINE_EPSILON)
                {
                    zoomLevelMultipliorByWidth = newSize.Width / previousSize.Width;
                }
                else if (ZoomLevel > MinZoomLevel && ZoomLevel < MaxZoomLevel)
                {
                    // With the width unchanged and the zoom not at a bound, a NaN width lets the
                    // Viewbox size itself to fit.
                    _Viewbox.Width = double.NaN; // precise scale of Viewbox to "fit" in UZoomBox
                }

                if (Math.Abs(cahngeHeight) > _MACHINE_EPSILON && Math.Abs(cahngeWidth) < _MACHINE_EPSILON)
                {//apply changeHeight only if changeWidth == 0; hence that leads to double scaling
                    zoomLevelMultipliorByHeight = newSize.Height / previousSize.Height;
                }
                else
                {
                    _Viewbox.Height = double.NaN; // precise scale of Viewbox to "fit" in UZoomBox
                }

                // Because _IsRenderSizeChanging is true here, this assignment reaches Scale
                // through OnZoomLevelChanged. The lock also keeps any Zoom call unanimated.
                _LockIsAnimated = true;
                ZoomLevel *= Math.Round((double.IsNaN(zoomLevelMultipliorByWidth) ? zoomLevelMultipliorByHeight : zoomLevelMultipliorByWidth), _ZOOM_ROUNDING_PRECISION, MidpointRounding.ToEven);
                _LockIsAnimated = false;
                RefitToVirtualSpace(true);
            }
        }

        /// <summary>
        /// Before load and template the value is only stored and the default 1 is returned. After
        /// that, NaN or infinity becomes 1 and negatives become 0, then the result is clamped to
        /// [MinZoomLevel, MaxZoomLevel]. For example, -3 with MinZoomLevel 0.5 becomes 0 and then
        /// 0.5.
        /// </summary>
        private double CoerceZoomLevel(double value)
        {
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                _DeferredInitZoomLevel = value;
                return (double)ZoomLevelProperty.DefaultMetadata.DefaultValue;
            }
            double coercedValue = value;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                coercedValue = 1;
            }
            else if (value < 0)
            {
                coercedValue = 0;
            }

            if (coercedValue < MinZoomLevel)
            {
                coercedValue = MinZoomLevel;
            }
            else if (coercedValue > MaxZoomLevel)
            {
                coercedValue = MaxZoomLevel;
            }

            return coercedValue;
        }

        /// <summary>
        /// A running animation is finished first so the new zoom starts from the settled width and
        /// position. Equal old and new values do nothing.
        /// </summary>
        private void OnZoomLevelChanged(double oldValue, double newValue)
        {
            if (IsAnimating)
            {
                FinishStoryboard();
            }
            if (_ZoomingToRegion)
            {
                return;
            }
            if (ScaleContent)
            {
                Scale(oldValue, newValue);
            }
            else if (newValue > oldValue)
            {
                ZoomIn(oldValue, newValue);
            }
            else if (oldValue > newValue)
            {
                ZoomOut(oldValue, newValue);
            }
        }

        /// <summary>
        /// NaN, infinity and negatives fall back to 0. Because the upper check reads the raw value,
        /// anything above MaxZoomLevel, including positive infinity, ends as MaxZoomLevel.
        /// </summary>
        private double CoerceMinZoomLevel(double value)
        {
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                _DeferredInitMinZoomLevel = value;
                return (double)MinZoomLevelProperty.DefaultMetadata.DefaultValue;
            }

            double coercedValue = value;
            if (double.IsNaN(coercedValue) || double.IsInfinity(coercedValue) || coercedValue < 0)
            {
                coercedValue = (double)MinZoomLevelProperty.DefaultMetadata.DefaultValue;
            }
            if (value > MaxZoomLevel)
            {
                coercedValue = MaxZoomLevel;
            }
            return coercedValue;
        }

        /// <summary>
        /// Raising the minimum above the current zoom pulls ZoomLevel up to it, which triggers a
        /// normal zoom in.
        /// </summary>
        private void OnMinZoomLevelChanged(double newValue)
        {
            if (IsAnimating)
            {
                FinishStoryboard();
            }
            if ((newValue) > ZoomLevel)
            {
                ZoomLevel = newValue;
            }
        }

        /// <summary>
        /// NaN and infinity fall back to double.MaxValue and negatives to 0. A raw value below
        /// MinZoomLevel, including negative infinity, ends as MinZoomLevel.
        /// </summary>
        private double CoerceMaxZoomLevel(double value)
        {
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                _DeferredInitMaxZoomLevel = value;
                return (double)MaxZoomLevelProperty.DefaultMetadata.DefaultValue;
            }

            double coercedValue = value;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                coercedValue = (double)MaxZoomLevelProperty.DefaultMetadata.DefaultValue;
            }
            if (coercedValue < 0)
            {
                coercedValue = 0;
            }
            if (value < MinZoomLevel)
            {
                coercedValue = MinZoomLevel;
            }

            return coercedValue;
        }

        private void OnMaxZoomLevelChanged(double newValue)
        {
            if (IsAnimating)
            {
                FinishStoryboard();
            }
            if ((newValue) < ZoomLevel)
            {
                ZoomLevel = newValue;
            }
        }

        /// <summary>
        /// After load, a NaN or infinite coordinate is replaced by half the control's actual width
        /// or height. That center is also stored in _DefaultCenterPoint, which the zoom math uses
        /// as its fallback.
        /// </summary>
        private Point CoerceZoomCenterPoint(Point value)
        {
            Point coercedValue = value;
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                _DeferredInitZoomCenterPoint = value;
                coercedValue = (Point)ZoomCenterPointProperty.DefaultMetadata.DefaultValue;
            }
            else if (IsInvalidValue(value.X) || IsInvalidValue(value.Y))
            {
                if (IsInvalidValue(value.X))
                {
                    _DefaultCenterPoint.X = GetDefaultCenterX();
                    coercedValue.X = _DefaultCenterPoint.X;
                }

                if (IsInvalidValue(value.Y))
                {
                    _DefaultCenterPoint.Y = GetDefaultCenterY();
                    coercedValue.Y = _DefaultCenterPoint.Y;
                }
            }
            return coercedValue;
        }

        /// <summary>
        /// At zoom 0 the Viewbox has no width, so its top-left is placed directly on the new center
        /// point.
        /// </summary>
        private void OnZoomCenterPointChanged(Point value)
        {
            if (Math.Abs(ZoomLevel) < double.Epsilon)
            {
                Canvas.SetLeft(_Viewbox, value.X);
                Canvas.SetTop(_Viewbox, value.Y);
            }
        }

        /// <summary>
        /// Writes from outside are clamped into the virtual space. Writes made by UpdatePosition,
        /// or made before any virtual space exists, pass through unchanged.
        /// </summary>
        private object CoerceOffset(Point offset)
        {
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                _DeferredInitOffset = offset;
                return (Point)OffsetProperty.DefaultMetadata.DefaultValue;
            }
            if (!_IsInternalOffsetUpdate && _CurrentVirtualSpace != null)
            {
                return EnsureUnZoomedOffsetIsInRange(offset);
            }
            return offset;
        }

        /// <summary>
        /// Offsets set from outside move the Viewbox: the unzoomed offset is scaled by ZoomLevel
        /// and converted to a canvas position.
        /// </summary>
        private void OnOffsetChanged(Point newOffset)
        {
            if (!_IsInternalOffsetUpdate && _CurrentVirtualSpace != null)
            {
                newOffset.X *= ZoomLevel;
                newOffset.Y *= ZoomLevel;
                Point position = _CurrentVirtualSpace.ToPosition(newOffset);
                UpdatePosition(position, ZoomLevel);
            }
        }

        /// <summary>
        /// Refits only when the size change did not come from an animation or a direct Width
        /// assignment by Zoom or Scale. The lock is always cleared so only one change is skipped.
        /// </summary>
        private void OnViewboxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_IsLoaded && _IsTemplateApplied && !IsAnimating && ZoomLevel > 0 && !_LockRefit)
            {
                RefitToVirtualSpace(true);
            }
            _LockRefit = false;
        }

        #endregion

        #region helpers

        private T GetTemplateChildOrThrow<T>(string controlName) where T : DependencyObject
        {
            if (GetTemplateChild(controlName) is T templateChild)
                return templateChild;
            throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T), null);
        }

        /// <summary>
        /// Runs once both Loaded and OnApplyTemplate have happened. ZoomLevel is set before Max and
        /// Min, while those still hold their defaults 0 and double.MaxValue. The pending zoom is
        /// therefore first clamped to the pending bounds: a pending 5 with a pending max of 3 is
        /// applied as 3.
        /// </summary>
        private void SetDeferredInitValues()
        {
            CenterInt();

            if (_DeferredInitOffset != null)
            {
                SetValue(OffsetProperty, _DeferredInitOffset.Value);
                _DeferredInitOffset = null;
            }

            if (!double.IsNaN(_DeferredInitMaxZoomLevel) && (_DeferredInitZoomLevel > _DeferredInitMaxZoomLevel))
            {
                _DeferredInitZoomLevel = _DeferredInitMaxZoomLevel;
            }
            else if (!double.IsNaN(_DeferredInitMinZoomLevel) && (_DeferredInitZoomLevel < _DeferredInitMinZoomLevel))
            {
                _DeferredInitZoomLevel = _DeferredInitMinZoomLevel;
            }

            if (!double.IsNaN(_DeferredInitZoomLevel))
            {
                SetValue(ZoomLevelProperty, _DeferredInitZoomLevel);
                _DeferredInitZoomLevel = double.NaN;
            }
            if (!double.IsNaN(_DeferredInitMaxZoomLevel))
            {
                SetValue(MaxZoomLevelProperty, _DeferredInitMaxZoomLevel);
                _DeferredInitMaxZoomLevel = double.NaN;
            }
            if (!double.IsNaN(_DeferredInitMinZoomLevel))
            {
                SetValue(MinZoomLevelProperty, _DeferredInitMinZoomLevel);
                _DeferredInitMinZoomLevel = double.NaN;
            }
            if (_DeferredInitZoomCenterPoint != null)
            {
                SetValue(ZoomCenterPointProperty, _DeferredInitZoomCenterPoint.Value);
                _DeferredInitZoomCenterPoint = null;
            }
        }

        /// <summary>
        /// Puts the Viewbox's top-left at the control center, then shifts it back by half the
        /// zoomed content size. For example, a control of 800x600 with content of 200x100 at zoom 2
        /// gives left 400 - 200 = 200 and top 300 - 100 = 200.
        /// </summary>
        private void CenterInt()
        {
            if (_Viewbox == null)
            {
                return;
            }
            _DefaultCenterPoint = GetDefaultCenter();
            Canvas.SetLeft(_Viewbox, _DefaultCenterPoint.X);
            Canvas.SetTop(_Viewbox, _DefaultCenterPoint.Y);
            double contentWidth = _ContentPresenter.RenderSize.Width;
            double contentHeight = _ContentPresenter.RenderSize.Height;
            SetOffset(-.5 * ZoomLevel * contentWidth, -.5 * ZoomLevel * contentHeight);
        }

        /// <summary>
        /// Returns the current canvas position moved by the given deltas without applying it.
        /// </summary>
        private Point GetUpdatedCanvasPosition(double left, double top) => new Point(Canvas.GetLeft(_Viewbox) + left, Canvas.GetTop(_Viewbox) + top);

        private void SetOffset(double left, double top)
        {
            Canvas.SetLeft(_Viewbox, Canvas.GetLeft(_Viewbox) + left);
            Canvas.SetTop(_Viewbox, Canvas.GetTop(_Viewbox) + top);
        }

        private Point GetDefaultCenter() => new Point(GetDefaultCenterX(), GetDefaultCenterY());

        private double GetDefaultCenterX() => .5 * ActualWidth;

        private double GetDefaultCenterY() => .5 * ActualHeight;

        /// <summary>
        /// Returns the Viewbox's top-left relative to the zoom center, which Zoom scales to keep
        /// the point under the center fixed. When zooming from 0, the Viewbox has no size, so the
        /// distance is taken from where unit-zoom content centered in the control would sit.
        /// </summary>
        private Point GetDistanceToCenterPoint(double oldZoomLevel, double newZoomLevel)
        {
            double zoomCenterX = double.IsNaN(ZoomCenterPoint.X) ? _DefaultCenterPoint.X : ZoomCenterPoint.X;
            double zoomCenterY = double.IsNaN(ZoomCenterPoint.Y) ? _DefaultCenterPoint.Y : ZoomCenterPoint.Y;
            double x = Canvas.GetLeft(_Viewbox);
            double y = Canvas.GetTop(_Viewbox);
            double zoomBoxRatioX = x - zoomCenterX;
            double zoomBoxRatioY = y - zoomCenterY;
            if (Math.Abs(oldZoomLevel) < double.Epsilon && newZoomLevel > 0d)
            {
                zoomBoxRatioX = _DefaultCenterPoint.X - .5 * _ContentPresenter.RenderSize.Width - zoomCenterX;
                zoomBoxRatioY = _DefaultCenterPoint.Y - .5 * _ContentPresenter.RenderSize.Height - zoomCenterY;
            }
            _LastPosition.X = x;
            _LastPosition.Y = y;
            if (_ContentChanged)
            {
                _ContentChanged = false;
            }
            return new Point(zoomBoxRatioX, zoomBoxRatioY);
        }

        private void ZoomIn(double oldZoomLevel, double newZoomLevel) => Zoom(ZoomType, oldZoomLevel, newZoomLevel);

        private void ZoomOut(double oldZoomLevel, double newZoomLevel) => Zoom(ZoomType, oldZoomLevel, newZoomLevel, true);

        /// <summary>
        /// The Viewbox moves by zoomFactor times its distance to the zoom center, with zoomFactor =
        /// |new - old| / old, negated for zoom out. For example, zoom 2 to 3 gives 0.5; a left of
        /// 100 with center x 400 gives -300 * 0.5 = -150, so left becomes -50. Content x 150, which
        /// was at 100 + 2*150 = 400, is then at -50 + 3*150 = 400.
        /// </summary>
        private void Zoom(EUIZoomType zoomType, double oldZoomLevel, double newZoomLevel, bool zoomOut = false, Point? nextOffset = null)
        {
            _ZoomLevelAfterAnimation = newZoomLevel;
            _ZoomAnimationTo = newZoomLevel * _ContentPresenter.RenderSize.Width;

            double deltaX = 0;
            double deltaY = 0;

            // ToContentCenter also moves the zoom center toward the control center by their
            // difference.
            if (zoomType == EUIZoomType.ToContentCenter)
            {
                deltaX = IsInvalidValue(ZoomCenterPoint.X) ? 0 : GetDefaultCenterX() - ZoomCenterPoint.X;
                deltaY = IsInvalidValue(ZoomCenterPoint.Y) ? 0 : GetDefaultCenterY() - ZoomCenterPoint.Y;
            }

            double zoomFactor = Math.Abs(oldZoomLevel) < double.Epsilon ? Math.Abs(newZoomLevel - oldZoomLevel) : (1 / oldZoomLevel) * Math.Abs(newZoomLevel - oldZoomLevel);
            Point ratios = GetDistanceToCenterPoint(oldZoomLevel, newZoomLevel);
            if (zoomOut)
            {
                zoomFactor = -zoomFactor;
            }

            Point newPosition = GetUpdatedCanvasPosition(zoomFactor * ratios.X + deltaX, zoomFactor * ratios.Y + deltaY);
            // The virtual space is recomputed for the zoomed size before clamping, since the
            // allowed range depends on how large the content will be.
            CalculateVirtualSpace(new Size(_ZoomAnimationTo, newZoomLevel * _ContentPresenter.RenderSize.Height));

            // Without a target offset the computed position is clamped. With one, as from a
            // fit-to-view region zoom, the position is derived from that zoomed offset.
            if (!nextOffset.HasValue)
            {
                newPosition = _CurrentVirtualSpace.EnsurePointIsInVirtualSpace(newPosition);
            }
            else
            {
                newPosition = _CurrentVirtualSpace.ToPosition(nextOffset.Value);
            }

            // The animated path runs only when no animation is active, animation is enabled and
            // resize scaling has not locked it. Otherwise Width and position are applied at once.
            if (!IsAnimating && IsAnimated && !_LockIsAnimated)
            {
                _ZoomAnimation.From = double.IsNaN(_Viewbox.Width) ? _Viewbox.ActualWidth : _Viewbox.Width;
                _ZoomAnimation.To = _ZoomAnimationTo;
                _ZoomAnimation.Duration = new Duration(TimeSpan.FromSeconds(_ANIMATION_DURATION));
                Storyboard.SetTarget(_ZoomAnimation, _Viewbox);
                Storyboard.SetTargetProperty(_ZoomAnimation, new PropertyPath(WidthProperty));
                _ZoomStoryboard.Children.Add(_ZoomAnimation);

                _OffsetAnimationTo = newPosition;
                double oldPositionX = Canvas.GetLeft(_Viewbox);
                double oldPositionY = Canvas.GetTop(_Viewbox);
                _OffsetXAnimation.From = double.IsNaN(oldPositionX) ? 0 : oldPositionX;
                _OffsetXAnimation.To = _OffsetAnimationTo.X;
                _OffsetXAnimation.Duration = new Duration(TimeSpan.FromSeconds(_ANIMATION_DURATION));
                Storyboard.SetTarget(_OffsetXAnimation, _Viewbox);
                Storyboard.SetTargetProperty(_OffsetXAnimation, new PropertyPath(Canvas.LeftProperty));
                _OffsetYAnimation.From = double.IsNaN(oldPositionY) ? 0 : oldPositionY;
                _OffsetYAnimation.To = _OffsetAnimationTo.Y;
                _OffsetYAnimation.Duration = new Duration(TimeSpan.FromSeconds(_ANIMATION_DURATION));
                Storyboard.SetTarget(_OffsetYAnimation, _Viewbox);
                Storyboard.SetTargetProperty(_OffsetYAnimation, new PropertyPath(Canvas.TopProperty));
                _ZoomStoryboard.Children.Add(_OffsetXAnimation);
                _ZoomStoryboard.Children.Add(_OffsetYAnimation);
                // The CLR setter of IsAnimating throws, so the flag is raised through
                // UpdateBoundValue; its callback hides the overlays.
                this.UpdateBoundValue(IsAnimatingProperty, true);
                _ZoomStoryboard.Begin();
            }
            else
            {
                _LockRefit = true;
                _Viewbox.Width = _ZoomAnimationTo;
                UpdatePosition(newPosition, _ZoomLevelAfterAnimation);
            }
        }

        /// <summary>
        /// Scales width and canvas position by the ratio of new to old zoom, without animation or
        /// zoom-center math. For example, zoom 2 to 2.5 with left 40 gives left 50.
        /// </summary>
        private void Scale(double oldZoomLevel, double newZoomLevel)
        {
            double ContentPresenterWidthAfterZoom = _ContentPresenter.RenderSize.Width * newZoomLevel;
            double ContentPresenterWidth = _ContentPresenter.RenderSize.Width * oldZoomLevel;
            double ContentPresenterHeightAfterZoom = _ContentPresenter.RenderSize.Height * newZoomLevel;
            double ContentPresenterHeight = _ContentPresenter.RenderSize.Height * oldZoomLevel;
            _LockRefit = true;
            _Viewbox.Width = ContentPresenterWidthAfterZoom;
            Canvas.SetLeft(_Viewbox, Canvas.GetLeft(_Viewbox) * (ContentPresenterWidthAfterZoom / ContentPresenterWidth));
            Canvas.SetTop(_Viewbox, Canvas.GetTop(_Viewbox) * (ContentPresenterHeightAfterZoom / ContentPresenterHeight));

            CalculateVirtualSpace(new Size(ContentPresenterWidthAfterZoom, ContentPresenterHeightAfterZoom));
        }

        private static bool IsInvalidValue(double value) => double.IsNaN(value) || double.IsInfinity(value);

        /// <summary>
        /// Clearing the animations removes their held end values, so the final width and position
        /// are then set directly. Clearing the children lets the next Zoom add the three animations
        /// again without duplicates.
        /// </summary>
        private void FinishStoryboard()
        {
            _Viewbox.BeginAnimation(WidthProperty, null);
            _Viewbox.BeginAnimation(Canvas.LeftProperty, null);
            _Viewbox.BeginAnimation(Canvas.TopProperty, null);
            _ZoomStoryboard.Stop();
            _ZoomStoryboard.Children.Clear();
            _Viewbox.Width = _ZoomAnimationTo;

            UpdatePosition(_OffsetAnimationTo, _ZoomLevelAfterAnimation);

            this.UpdateBoundValue(IsAnimatingProperty, false);
        }

        /// <summary>
        /// A NaN factor means fit-to-view: the smaller of width and height ratio is used so all
        /// content fits. For example, a control of 800x600 with content 400x400 gives 2 and 1.5, so
        /// 1.5. Otherwise the zoom is multiplied by the factor and centered on the given point.
        /// ZoomLevel is read back after assignment, so the coerced value is used.
        /// </summary>
        private void ZoomToRegion(Point point, double factor)
        {
            _ZoomingToRegion = true;
            try
            {
                double zoomValueBeforeRegionZoom = ZoomLevel;
                if (double.IsNaN(factor))
                {
                    if ((ActualWidth / _ContentPresenter.RenderSize.Width) < (ActualHeight / _ContentPresenter.RenderSize.Height))
                    {
                        ZoomLevel = ActualWidth / _ContentPresenter.RenderSize.Width;
                    }
                    else
                    {
                        ZoomLevel = ActualHeight / _ContentPresenter.RenderSize.Height;
                    }
                    ZoomCenterPoint = new Point(ActualWidth / 2, ActualHeight / 2);
                    Zoom(EUIZoomType.ToContentCenter, zoomValueBeforeRegionZoom, ZoomLevel, false, new Point { X = 0, Y = 0 });
                }
                else
                {
                    ZoomLevel *= factor;
                    ZoomCenterPoint = point;
                    Zoom(EUIZoomType.ToContentCenter, zoomValueBeforeRegionZoom, ZoomLevel);
                }
            }
            finally
            {
                _ZoomingToRegion = false;
            }
        }

        private bool CanZoomToRegion(Point point, double factor) => IsRegionZoomAllowed;

        /// <summary>
        /// AdjustOffset rebuilds the virtual space from the Viewbox's current size. AdjustZoom
        /// reuses the previous content size (or the Viewbox size if there is none) against the new
        /// control size. The position then comes from the stored Offset, or from a zero pan that
        /// clamps the current position.
        /// </summary>
        private void RefitToVirtualSpace(bool useCurrentOffset)
        {
            if (_Viewbox == null)
            {
                return;
            }

            if (ResizeMode == EUIResizeMode.AdjustOffset)
                CalculateVirtualSpace(new Size(_Viewbox.ActualWidth, _Viewbox.ActualHeight));

            if (ResizeMode == EUIResizeMode.AdjustZoom)
            {
                double width = _CurrentVirtualSpace?.ContentSize.Width ?? _Viewbox.ActualWidth;
                double height = _CurrentVirtualSpace?.ContentSize.Height ?? _Viewbox.ActualHeight;
                CalculateVirtualSpace(new Size(width, height));
            }

            if (useCurrentOffset)
            {
                Point offset = new Point(Offset.X * ZoomLevel, Offset.Y * ZoomLevel);
                UpdatePosition(_CurrentVirtualSpace.ToPosition(offset), ZoomLevel);
            }
            else
            {
                ((IPanTargetContainer)this).Move(new Vector(0, 0)); //will adjust offset and position to stay within virtual space
            }
        }

        /// <summary>
        /// The position is clamped, converted to a zoomed offset, and divided by the zoom; at zoom
        /// 0 the offset stays zoomed. The flag is reset in finally, so a failing set cannot leave
        /// outside Offset writes ignored.
        /// </summary>
        private void UpdatePosition(Point newPosition, double zoomLevel)
        {
            newPosition = _CurrentVirtualSpace.EnsurePointIsInVirtualSpace(newPosition);

            Point offset = _CurrentVirtualSpace.ToOffset(newPosition);
            if (zoomLevel > 0)
            {
                offset.X /= zoomLevel;
                offset.Y /= zoomLevel;
            }

            _IsInternalOffsetUpdate = true;
            try
            {
                Offset = offset;
                Canvas.SetLeft(_Viewbox, newPosition.X);
                Canvas.SetTop(_Viewbox, newPosition.Y);
            }
            finally
            {
                _IsInternalOffsetUpdate = false;
            }
        }

        /// <summary>
        /// Clamping is done on the zoomed offset, because the virtual space works in zoomed units.
        /// For example, at zoom 2, if the zoomed X could go no lower than -400, an offset X of -300
        /// (zoomed -600) comes back as -200.
        /// </summary>
        private Point EnsureUnZoomedOffsetIsInRange(Point offset)
        {
            Point zoomedOffset = new Point(offset.X, offset.Y);
            zoomedOffset.X *= ZoomLevel;
            zoomedOffset.Y *= ZoomLevel;
            zoomedOffset = _CurrentVirtualSpace.EnsureOffsetIsInVirtualSpace(zoomedOffset);

            if (ZoomLevel > 0)
            {
                zoomedOffset.X /= ZoomLevel;
                zoomedOffset.Y /= ZoomLevel;
            }
            return zoomedOffset;
        }

        #endregion

        #region Events

        /// <summary>
        /// Whether the storyboard completes or is cut short, both end in FinishStoryboard, which
        /// sets the final values.
        /// </summary>
        private void OnStoryboardCompleted(object sender, EventArgs e) => FinishStoryboard();

        /// <summary>
        /// Moves the mouse wheel subscription from the old custom event source to the new one and
        /// hands the new one to the PanHelper.
        /// </summary>
        private void OnCustomDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue)
        {
            CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, "MouseWheel", this);
            if (_PanHelper != null)
            {
                _PanHelper.DirectEventSource = newValue;
            }
        }

        /// <summary>
        /// Paired with RegisterAll in OnLoaded; the PanHelper's source is cleared so it stops
        /// receiving events while the control is unloaded.
        /// </summary>
        private void UnregisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Unregister(source, this,
                "MouseWheel");
            if (_PanHelper != null)
            {
                _PanHelper.DirectEventSource = null;
            }
        }

        private void RegisterAll(IDirectEventSource source)
        {
            CustomDirectEventSourceHelper.Register(source, this,
                "MouseWheel");
            if (_PanHelper != null)
            {
                _PanHelper.DirectEventSource = source;
            }
        }

        #endregion

        #region IPanTargetContainer Interface

        /// <summary>
        /// Called by panning with a pixel delta; the moved canvas position is clamped and written
        /// back through UpdatePosition, which also updates Offset.
        /// </summary>
        void IPanTargetContainer.Move(Vector distance)
        {
            // During animation every change of offset will destroy animation behaviour
            if (_Viewbox == null || IsAnimating)
            {
                return;
            }

            Point newPosition = new Point(Canvas.GetLeft(_Viewbox) + distance.X, Canvas.GetTop(_Viewbox) + distance.Y);
            UpdatePosition(newPosition, ZoomLevel);
        }

        /// <summary>
        /// Pan positions are measured relative to this control.
        /// </summary>
        Point IPanTargetContainer.GetPosition(MouseEventArgs e) => e.GetPosition(this);

        #endregion

        /// <summary>
        /// Falls back to the application-wide event source and cursor service when no custom one is
        /// set.
        /// </summary>
        private IDirectEventSource CurrentEventSource => CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource;
        private IUICursorService CurrentCursorService => CustomCursorService ?? ApplicationResources.Instance.CursorService;

        /// <summary>
        /// Panning starts only when the control is enabled and under the mouse.
        /// </summary>
        bool IPanTargetContainer.IsPanningPossible => IsEnabled && IsMouseOver;

        /// <summary>
        /// Returns the product of the first two bound values, for example 50 and 2 give 100. If any
        /// binding is still unset, it returns Binding.DoNothing so the target keeps its value.
        /// </summary>
        private sealed class PositionCalculator : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (values == null || values.Any(i => i == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }
                return (double)values[0] * (double)values[1];
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
