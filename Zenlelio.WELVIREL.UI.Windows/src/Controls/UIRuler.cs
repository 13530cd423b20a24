using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// A ruler.
	/// </summary>
	[TemplatePart(Name = IndicatorBorderTemplateName, Type = typeof(Border))]
	[TemplatePart(Name = HorizontalBottomRulerTemplateName, Type = typeof(Border))]
	[TemplatePart(Name = VerticalRightRulerTemplateName, Type = typeof(Border))]
	[TemplatePart(Name = IndicatorTextTemplateName, Type = typeof(UITextBlock))]
	[TemplatePart(Name = MouseIndicatorLeftTemplateName, Type = typeof(Rectangle))]
	[TemplatePart(Name = MouseIndicatorTopTemplateName, Type = typeof(Rectangle))]
	[TemplatePart(Name = MouseIndicatorRightTemplateName, Type = typeof(Rectangle))]
	[TemplatePart(Name = MouseIndicatorBottomTemplateName, Type = typeof(Rectangle))]
	public class UIRuler : Control
	{
        public enum LayerDefault
        {
            Txt,
            BgRuler,
            BgCornerDecorator,
            UnitIndicatorBg,
            UnitIndicatorStroke,
            TickKindBorder,
            TickKindLarge,
            TickKindMedium,
            TickKindSmall,
            MouseIndicator,
            BrRulerOpacity,
            TickKindBorderOpacity,
            TickKindLargeOpacity,
            TickKindMediumOpacity,
            TickKindSmallOpacity,
        }
		#region Dependency Properties

		public static readonly DependencyProperty CustomDirectEventSourceProperty =
		    DependencyProperty.Register("CustomDirectEventSource", typeof (IDirectEventSource), typeof (UIRuler),
		        new PropertyMetadata(null, (o, args) => ((UIRuler) o).OnCustomDirectEventSourceChanged((IDirectEventSource) args.OldValue, (IDirectEventSource) args.NewValue)));

		/// <summary>
		/// Gets or sets a custom event source to get preview mouse and key events from this source.
		/// </summary>
		[Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
		[Category("UI")]
		public IDirectEventSource CustomDirectEventSource
		{
			get { return (IDirectEventSource) GetValue(CustomDirectEventSourceProperty); }
			set { SetValue(CustomDirectEventSourceProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="PixelPerUnit"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PixelPerUnitProperty = DependencyProperty.Register(
			"PixelPerUnit", typeof (double), typeof (UIRuler), new PropertyMetadata(MinIndicatorWidth,
				(d, e) => ((UIRuler) d).UpdateAllIndicators(),
				(d, v) => ((double) v <= double.Epsilon)? 0d :v ));

		/// <summary>
		/// Gets or sets the number of pixels per unit.
		/// </summary>
		public double PixelPerUnit
		{
			get { return (double) GetValue(PixelPerUnitProperty); }
			set { SetValue(PixelPerUnitProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerHorizontalPosition"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerHorizontalPositionProperty =
			DependencyProperty.Register("RulerHorizontalPosition", typeof (EUIRulerHorizontalPosition), typeof (UIRuler),
				new FrameworkPropertyMetadata(EUIRulerHorizontalPosition.None,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					(d, e) => ((UIRuler) d).OnRulerHorizontalPositionChanged()));

		public EUIRulerHorizontalPosition RulerHorizontalPosition
		{
			get { return (EUIRulerHorizontalPosition) GetValue(RulerHorizontalPositionProperty); }
			set { SetValue(RulerHorizontalPositionProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerVerticalPosition"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerVerticalPositionProperty =
			DependencyProperty.Register("RulerVerticalPosition", typeof (EUIRulerVerticalPosition), typeof (UIRuler),
				new FrameworkPropertyMetadata(EUIRulerVerticalPosition.None,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					(d, e) => ((UIRuler) d).OnRulerVerticalPositionChanged()));

		public EUIRulerVerticalPosition RulerVerticalPosition
		{
			get { return (EUIRulerVerticalPosition) GetValue(RulerVerticalPositionProperty); }
			set { SetValue(RulerVerticalPositionProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ShowUnitIndicator"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowUnitIndicatorProperty = DependencyProperty.Register(
			"ShowUnitIndicator", typeof (bool), typeof (UIRuler), new FrameworkPropertyMetadata(true));

		public bool ShowUnitIndicator
		{
			get { return (bool) GetValue(ShowUnitIndicatorProperty); }
			set { SetValue(ShowUnitIndicatorProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Units"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units",
			typeof (IEnumerable<IUIUnitDescription>), typeof (UIRuler),
			new PropertyMetadata(null, (d, e) => ((UIRuler) d).OnItemsSourceChanged((IEnumerable) e.NewValue)));

		/// <summary>
		/// Gets or sets a collection of pixel units.
		/// </summary>
		public IEnumerable<IUIUnitDescription> Units
		{
			get { return (IEnumerable<IUIUnitDescription>) GetValue(UnitsProperty); }
			set { SetValue(UnitsProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Mode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode",
			typeof (EUIRulerMode), typeof (UIRuler), new PropertyMetadata(default(EUIRulerMode)));

		/// <summary>
		/// Gets or sets the UIRuler mode
		/// </summary>
		[Description("Gets or sets the UIRuler mode")]
		[Category("UI")]
		public EUIRulerMode Mode
		{
			get { return (EUIRulerMode) GetValue(ModeProperty); }
			set { SetValue(ModeProperty, value); }
		}

		#endregion Dependency Properties

		#region Members

		/// <summary>
		/// Gets the width of the minimum indicator.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const double MinIndicatorWidth = 60d;

		/// <summary>
		/// Gets the height of the mouse indicator.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const double MouseIndicatorHeight = 20d;

		/// <summary>
		/// The mininmal height or width of a row or a collumn of the ruler.
		/// </summary>
		private const double MinRowOrColumnHeight = 16d;

		/// <summary>
		/// The minimal x-position of the mouse indicator at which the mouse indicator is visible.
		/// </summary>
		private double _MinXForMouseIndicator;

		/// <summary>
		/// The minimal y-position of the mouse indicator at which the mouse indicator is visible.
		/// </summary>
		private double _MinYForMouseIndicator;

		private const string IndicatorBorderTemplateName = "PART_IndicatorBorder";
		private const string HorizontalBottomRulerTemplateName = "PART_HorizontalBottomRuler";
		private const string VerticalRightRulerTemplateName = "PART_VerticalRightRuler";
		private const string IndicatorTextTemplateName = "PART_IndicatorText";
		private const string MouseIndicatorLeftTemplateName = "PART_MouseIndicatorLeft";
		private const string MouseIndicatorTopTemplateName = "PART_MouseIndicatorTop";
		private const string MouseIndicatorRightTemplateName = "PART_MouseIndicatorRight";
		private const string MouseIndicatorBottomTemplateName = "PART_MouseIndicatorBottom";

		private FrameworkElement _IndicatorBorder;
		private Border _HorizontalBottomRuler;
		private Border _VerticalRightRuler;
		private Rectangle _MouseIndicatorLeft;
		private Rectangle _MouseIndicatorTop;
		private Rectangle _MouseIndicatorRight;
		private Rectangle _MouseIndicatorBottom;
		private UITextBlock _IndicatorTextBlock;
		private ItemDistanceSettings _CurrentSettings;
        private readonly WeakCollectionChangedListener _UnitsChangeListener = new WeakCollectionChangedListener();

		#endregion Members

		/// <summary>
		/// Initializes the <see cref="UIRuler"/> class.
		/// </summary>
		static UIRuler()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UIRuler),
				new FrameworkPropertyMetadata(typeof(UIRuler)));
		}

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="UIRuler"/> class.
		/// </summary>
		public UIRuler()
		{
			_UnitsChangeListener.CollectionChanged += OnUnitsCollectionChanged;
		    _UnitsChangeListener.BindingListChanged += OnUnitsListChanged;
		    Loaded += OnLoaded;
		    Unloaded += OnUnloaded;
		}

		#endregion Constructors

		#region Methods

        /// <summary>
        /// Registration to the event source happens on load and is undone on unload, so an unloaded
        /// ruler does not keep receiving events from the shared source.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CoerceValue(ShowUnitIndicatorProperty);
            UpdateAllIndicators();
            RegisterAll(CurrentEventSource);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnregisterAll(CurrentEventSource);
        }

        /// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
            // The event source is unregistered before the template parts are fetched and
            // registered again afterwards. This keeps mouse events from reaching half-initialized
            // parts, and it keeps a reapplied template from registering twice.
            OnCustomDirectEventSourceChanged(CustomDirectEventSource, null);
		    base.OnApplyTemplate();
			_IndicatorBorder = this.GetTemplateChildOrThrow<FrameworkElement>(IndicatorBorderTemplateName);
			_IndicatorTextBlock = this.GetTemplateChildOrThrow<UITextBlock>(IndicatorTextTemplateName);
			_HorizontalBottomRuler = this.GetTemplateChildOrThrow<Border>(HorizontalBottomRulerTemplateName);
			_VerticalRightRuler = this.GetTemplateChildOrThrow<Border>(VerticalRightRulerTemplateName);
			_MouseIndicatorLeft = this.GetTemplateChildOrThrow<Rectangle>(MouseIndicatorLeftTemplateName);
			_MouseIndicatorTop = this.GetTemplateChildOrThrow<Rectangle>(MouseIndicatorTopTemplateName);
			_MouseIndicatorRight = this.GetTemplateChildOrThrow<Rectangle>(MouseIndicatorRightTemplateName);
			_MouseIndicatorBottom = this.GetTemplateChildOrThrow<Rectangle>(MouseIndicatorBottomTemplateName);
            OnCustomDirectEventSourceChanged(null, CustomDirectEventSource);
            UpdateAllIndicators();
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="E:System.Windows.UIElement.SizeChanged"/> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="sizeInfo">Details of the old and new size involved in the change.</param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			UpdateAllIndicators();
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.PreviewMouseMove"/> routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains the event data.</param>
		[SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			// Routed through CustomDirectEventSourceHelper, so this can also be raised for moves
			// outside the control; the position is still taken relative to this control.
			base.OnPreviewMouseMove(e);
			// Template parts are null until OnApplyTemplate has run, and mouse events can arrive
			// before that.
			if (_MouseIndicatorBottom == null || _MouseIndicatorTop == null || _MouseIndicatorLeft == null || _MouseIndicatorRight == null)
			{
				return;
			}
			var mousePosition = e.GetPosition(this);
		    UpdateMouseIndicators(mousePosition);
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.MouseLeave"/> attached event is raised on this element. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			// Template parts are null until OnApplyTemplate has run, and mouse events can arrive
			// before that.
			if (_MouseIndicatorBottom == null || _MouseIndicatorTop == null || _MouseIndicatorLeft == null || _MouseIndicatorRight == null)
			{
				return;
			}
			_MouseIndicatorBottom.Opacity = 0d;
			_MouseIndicatorTop.Opacity = 0d;
			_MouseIndicatorLeft.Opacity = 0d;
			_MouseIndicatorRight.Opacity = 0d;
		}
		#endregion Events

		#region CallBacks

		protected virtual void OnItemsSourceChanged(IEnumerable newValue)
		{
			// The old collection is unsubscribed before the new one is registered. The listener is
			// weak, so the units collection does not keep the ruler alive.
			_UnitsChangeListener.Unregister();
			_UnitsChangeListener.Register(newValue);
			UpdateAllIndicators();
		}

		/// <summary>
		/// Called when the horizontal ruler position changed.
		/// </summary>
		private void OnRulerHorizontalPositionChanged()
		{
			UpdateMouseIndicatorSettings();
		    // Coercion is re-run so that ShowUnitIndicator can react to the new position.
		    CoerceValue(ShowUnitIndicatorProperty);
		}

		/// <summary>
		/// Called when the vertical ruler position changed.
		/// </summary>
		private void OnRulerVerticalPositionChanged()
		{
			UpdateMouseIndicatorSettings();
			// Only the horizontal ruler is redrawn here, because its starting offset depends on
			// whether a right ruler column exists.
			UpdateRulers(_HorizontalBottomRuler, Orientation.Horizontal);
		    CoerceValue(ShowUnitIndicatorProperty);
		}

        /// <summary>
        /// Updates the mouse indicators.
        /// </summary>
        /// <param name="mousePosition">The mouse position.</param>
        private void UpdateMouseIndicators(Point mousePosition)
        {
            // Positions on or outside the control's bounds hide all four indicators. Zero counts
            // as outside.
            if (mousePosition.X <= 0d || mousePosition.X > ActualWidth || mousePosition.Y <= 0d || mousePosition.Y > ActualHeight)
            {
                _MouseIndicatorBottom.Opacity = 0d;
                _MouseIndicatorTop.Opacity = 0d;
                _MouseIndicatorLeft.Opacity = 0d;
                _MouseIndicatorRight.Opacity = 0d;
                return;
            }
            var dpi = DpiHelper.GetDpi(this);
            // The indicator math works in DPI-scaled pixels, so the mouse position and the control
            // size are scaled the same way before they are compared.
            var dpiMousePosition = new Point(mousePosition.X * dpi.DpiScaleX, mousePosition.Y * dpi.DpiScaleY);
            var dpiActualWidth = ActualWidth * dpi.DpiScaleX;
            var dpiActualHeight = ActualHeight * dpi.DpiScaleY;
            // The indicator position is clamped between the minimum offset and the edge of the far
            // ruler, so the lines never enter the ruler band.
            var x = Math.Max(_MinXForMouseIndicator, Math.Min(dpiActualWidth - RulerHeight, dpiMousePosition.X) );
            var y = Math.Max(_MinYForMouseIndicator, Math.Min(dpiActualHeight - RulerHeight, dpiMousePosition.Y) );
            // The range check is symmetric: the same minimum offset is excluded at both the start
            // and the far edge.
            var isMouseInHorizontalMouseIndicatorRange = dpiMousePosition.X >= _MinXForMouseIndicator && dpiMousePosition.X <
                dpiActualWidth - _MinXForMouseIndicator;
            var isMouseInVerticalMouseIndicatorRange = dpiMousePosition.Y >= _MinYForMouseIndicator && dpiMousePosition.Y <
                dpiActualHeight - _MinYForMouseIndicator;

            if (_MouseIndicatorBottom.Visibility == Visibility.Visible)
            {
                if (RulerHorizontalPosition != EUIRulerHorizontalPosition.None && RulerHorizontalPosition !=
                    EUIRulerHorizontalPosition.Bottom && ShowUnitIndicator)
                {
                    // The bottom indicator hides before it reaches the unit indicator box. The box
                    // is pinned near the right edge, past the 16 pixel column, and 6 pixels of
                    // spacing are added.
                    var pixelForChecking = dpiActualWidth - MinRowOrColumnHeight - _IndicatorBorder.ActualWidth - 6d;
                    var isMouseAfterIndicator = x >= pixelForChecking || !isMouseInHorizontalMouseIndicatorRange;

                    // Opacity is only written when it actually flips, so a mouse move that changes
                    // nothing does not set the property again.
                    if (isMouseAfterIndicator && _MouseIndicatorBottom.Opacity > 0)
                    {
                        _MouseIndicatorBottom.Opacity = 0d;
                    }
                    else if (!isMouseAfterIndicator && _MouseIndicatorBottom.Opacity <= double.Epsilon)
                    {
                        _MouseIndicatorBottom.Opacity = 1d;
                    }
                }
                else
                {
                    _MouseIndicatorBottom.Opacity = isMouseInHorizontalMouseIndicatorRange ? 1d : 0d;
                }

                if (_MouseIndicatorBottom.Opacity > 0d)
                {
                    _MouseIndicatorBottom.RenderTransform = new TranslateTransform(x, 0d);
                }
            }

            UpdateIndicatorLayout(_MouseIndicatorTop, isMouseInHorizontalMouseIndicatorRange, x, 0d);
            UpdateIndicatorLayout(_MouseIndicatorLeft, isMouseInVerticalMouseIndicatorRange, 0d, y);
            UpdateIndicatorLayout(_MouseIndicatorRight, isMouseInVerticalMouseIndicatorRange, 0d, y);
        }

        /// <summary>
        /// Updates the indicator layout.
        /// </summary>
        /// <param name="rect">The rect.</param>
        /// <param name="isMouseInVerticalMouseIndicatorRange">if set to <c>true</c> [is mouse in vertical mouse indicator range].</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        private static void UpdateIndicatorLayout(Shape rect, bool isMouseInVerticalMouseIndicatorRange, double x, double y)
        {
            // Collapsed or hidden parts are left untouched, so a template can leave out an edge by
            // hiding it.
            if (rect.Visibility != Visibility.Visible)
            {
                return;
            }
            rect.Opacity = isMouseInVerticalMouseIndicatorRange ? 1d : 0d;
            // The transform is only replaced while the indicator is shown, so a hidden indicator
            // keeps its last position.
            if (rect.Opacity > 0d)
            {
                rect.RenderTransform = new TranslateTransform(x, y);
            }
        }

        /// <summary>
        /// Gets the template child or throws an exception if the child is not found.
        /// </summary>
        /// <typeparam name="T">The type of the child in control template</typeparam>
        /// <param name="controlName">Name of the control.</param>
        /// <returns></returns>
        /// <exception cref="T:Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions.UIExceptions">The control with name {0} in the control template doesn't exist.
        /// or
        /// Could not find the {0} with name {1} in the control template.</exception>
        private T GetTemplateChildOrThrow<T>(string controlName) where T : DependencyObject
        {
            var templateChild = GetTemplateChild(controlName) as T;
            if (templateChild == null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof (T));
            }
            return templateChild;
        }

        /// <summary>
        /// Called when [items source changed].
        /// </summary>
        private void OnUnitsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The listener may raise changes from another thread. Updates are marshalled
            // synchronously to the UI thread, because UpdateAllIndicators touches visual elements.
            if (Dispatcher == null)
            {
                return;
            }
            if (Dispatcher.CheckAccess())
            {
                OnUnitsCollectionChanged();
            }
            else
            {
                Dispatcher.Invoke(new Action(OnUnitsCollectionChanged));
            }
        }

        private void OnUnitsListChanged(object sender, ListChangedEventArgs args)
        {
            switch (args.ListChangedType)
            {
                case ListChangedType.Reset:
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                    // Binding-list changes that alter the membership or order of items are mapped
                    // to a Reset, since every change redraws everything anyway. Item-changed
                    // notifications are ignored.
                    OnUnitsCollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    break;
            }
        }

        private void OnUnitsCollectionChanged()
        {
            UpdateAllIndicators();
        }

		/// <summary>
		/// Updates the mouse indicators.
		/// </summary>
		private void UpdateMouseIndicatorSettings()
		{
			// Reserve a 16 pixel strip where a horizontal ruler sits at the bottom, and a 16 pixel
			// column where a vertical ruler sits at the right. The mouse indicators are not drawn
			// inside these strips.
			_MinYForMouseIndicator = (RulerHorizontalPosition == EUIRulerHorizontalPosition.Bottom || RulerHorizontalPosition == EUIRulerHorizontalPosition.Both) ? MinRowOrColumnHeight : 0d;
			_MinXForMouseIndicator = (RulerVerticalPosition == EUIRulerVerticalPosition.Right || RulerVerticalPosition == EUIRulerVerticalPosition.Both) ? MinRowOrColumnHeight : 0d;
			// The minimum offsets above are stored even before the template exists, so they are
			// ready on the first mouse move.
			if (_MouseIndicatorBottom == null || _MouseIndicatorTop == null || _MouseIndicatorLeft == null || _MouseIndicatorRight == null)
			{
				return;
			}
			var currentMousePosition = Mouse.GetPosition(this);
		    UpdateMouseIndicators(currentMousePosition);
		}

		/// <summary>
		/// Updates this instance.
		/// </summary>
		private void UpdateAllIndicators()
		{
			// The order matters: the unit indicator computes _CurrentSettings, which both rulers
			// read.
			UpdateUnitIndicator();
			UpdateRulers(_HorizontalBottomRuler, Orientation.Horizontal);
			UpdateRulers(_VerticalRightRuler, Orientation.Vertical);
			UpdateMouseIndicatorSettings();
		}

		/// <summary>
		/// Updates the unit indicator.
		/// </summary>
		private void UpdateUnitIndicator()
		{
			if (_IndicatorTextBlock == null || _IndicatorBorder == null)
			{
				return;
			}
			// When no units are provided, the list falls back to a single unit of 1 with an empty
			// name, so the calculator always gets at least one unit.
			var units = Units != null ? new List<IUIUnitDescription>(Units) : new List<IUIUnitDescription>();
			if (units.Count == 0)
			{
				units.Add(new UIUnitDescription(1d, string.Empty));
			}

			// Calculate the needed settings
			_CurrentSettings = ItemDistanceCalculator.CalculateSettings(
				PixelPerUnit * ApplicationResources.Instance.WorkspaceScaling.ReverseZoomFactor,
				MinIndicatorWidth, units);

			_IndicatorTextBlock.Text = _CurrentSettings.ToString();
			// The border width is reduced by the indicator line width and clamped at 0, so a
			// narrow setting cannot produce a negative width.
			_IndicatorBorder.Width = Math.Max(0d, _CurrentSettings.Width - IndicatorBorderWidth);
		}

		/// <summary>
		/// Updates the rulers.
		/// </summary>
		/// <param name="ruler">The ruler.</param>
		/// <param name="orientation">The orientation.</param>
		private void UpdateRulers(Border ruler, Orientation orientation)
		{
			var dpiScaledActualWidth = ScaleHelper.ScaleXValue(this, ActualWidth);
			// ScaleXValue is applied to the height as well as the width, so both lengths use the X
			// scale helper.
			var dpiScaledActualHeight = ScaleHelper.ScaleXValue(this, ActualHeight);
			// The step and width checks guard the division by _CurrentSettings.Width below, and
			// the loops that would never finish with a zero step. Only the width is tested against
			// zero; a zero height still lets the vertical ruler be laid out.
			if (ruler == null || _CurrentSettings == null || Math.Abs(dpiScaledActualWidth) < double.Epsilon
				|| (_CurrentSettings != null && (_CurrentSettings.Step == 0 || Math.Abs(_CurrentSettings.Width) < double.Epsilon)))
			{
				return;
			}
			if (ruler.Child == null)
			{
				ruler.Child = new Canvas { HorizontalAlignment = HorizontalAlignment.Stretch };
			}
			var length = (orientation == Orientation.Horizontal) ?
				dpiScaledActualWidth : dpiScaledActualHeight;
            var minDistToVerticalRuler = orientation == Orientation.Horizontal 
                && 
                (RulerVerticalPosition == EUIRulerVerticalPosition.Right || RulerVerticalPosition == EUIRulerVerticalPosition.Both) 
                ? MinRowOrColumnHeight 
                : 0d;
			var canvas = ruler.Child as Canvas;
			if (canvas == null)
			{
				return;
			}
		    // Horizontal steps are laid out right to left, starting one step width plus the ruler
		    // height, a 2 pixel gap and any right-ruler column in from the right edge. Vertical
		    // steps start at 0 and advance by adding their width, because dir is -1.
		    var xPos = orientation == Orientation.Horizontal ? length - _CurrentSettings.Width - RulerHeight - 2d - minDistToVerticalRuler : 0d;
		    var dir = orientation == Orientation.Horizontal ? 1 : -1;

		    // Existing steps are reused and only repositioned, so a resize or zoom change does not
		    // rebuild the canvas. The cast assumes the canvas holds only UIRulerStep children.
		    foreach (UIRulerStep child in canvas.Children)
		    {
		        child.Step = _CurrentSettings.Step;
		        child.Width = _CurrentSettings.Width;
		        child.SetValue(Canvas.LeftProperty, xPos);
		        xPos -= child.Width * dir;
		    }

		    // Two extra steps cover the partial step at each end. Example: length 500 and step
		    // width 60 give (int)(8.33) + 2 = 10 steps.
		    var childrenCount = (int) (length / _CurrentSettings.Width) + 2;
		    for (var i = canvas.Children.Count; i < childrenCount; i++)
		    {
		        var step = new UIRulerStep(orientation) {Step = _CurrentSettings.Step, Width = _CurrentSettings.Width};
		        canvas.Children.Add(step);
		        step.SetValue(Canvas.LeftProperty, xPos);
		        xPos -= step.Width * dir;
		    }
		    // Surplus steps are removed from the end, which is where the farthest-positioned steps
		    // are.
		    if (canvas.Children.Count > childrenCount)
		    {
		        for (var i = canvas.Children.Count - childrenCount; i > 0; i--)
		        {
		            canvas.Children.RemoveAt(canvas.Children.Count - 1);
		        }
		    }
        }

		#region EventSources

        /// <summary>
		/// Gets the current event source.
		/// </summary>
		/// <value>The current event source.</value>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		private IDirectEventSource CurrentEventSource
		{
			// With no custom source set, the application-wide direct event source is used.
			get { return CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource; }
		}

	    private void OnCustomDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue)
	    {
	        CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, this,
	            "PreviewMouseMove", "MouseLeave");
	    }

        /// <summary>
        /// Unregisters all events for the given source.
        /// </summary>
        /// <param name="source"></param>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private void UnregisterAll(IDirectEventSource source)
		{
            CustomDirectEventSourceHelper.Unregister(source, this, "PreviewMouseMove", "MouseLeave");
		}

		/// <summary>
		/// Registers all events for the given source.
		/// </summary>
		/// <param name="source"></param>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		private void RegisterAll(IDirectEventSource source)
		{
            CustomDirectEventSourceHelper.Register(source, this, "PreviewMouseMove", "MouseLeave");
		}

		#endregion EventSources

        #endregion Methods

	    private static double IndicatorBorderWidth
	    {
	        // Read from application resources on every access; a missing key or a value that is
	        // not a double throws.
	        get { return (double) Application.Current.Resources["IndicatorLineWidth"]; }
	    }

        private static double RulerHeight
        {
            get { return (double)Application.Current.Resources["RulerHeight"]; }
        }
    }
}
