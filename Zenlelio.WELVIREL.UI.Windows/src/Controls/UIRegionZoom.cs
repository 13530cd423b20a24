using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls {
	/// <summary>
	/// UIRegionZoom control
	/// </summary>
	[TemplatePart(Name = UIRegionZoom._ZOOM_AREA_NAME, Type = typeof(Border))]
	[TemplatePart(Name = UIRegionZoom._SELECTED_AREA_NAME, Type = typeof(FrameworkElement))]
	public class UIRegionZoom : Control {
		/// <summary>
		/// Layer default
		/// </summary>
		public enum LayerDefault {
			/// <summary>
			/// Background fill
			/// </summary>
			BgFill,
			/// <summary>
			/// Background stroke
			/// </summary>
			BgStroke
		}
		/// <summary>
		/// CanReset dependency property
		/// </summary>
		public static readonly DependencyProperty CanResetProperty;
		/// <summary>
		/// CanUseMouseWheel dependency property
		/// </summary>
		public static readonly DependencyProperty CanUseMouseWheelProperty;
		/// <summary>
		/// Command dependency property
		/// </summary>
		public static readonly DependencyProperty CommandProperty;
		/// <summary>
		/// CustomCursorService dependency property
		/// </summary>
		public static readonly DependencyProperty CustomCursorServiceProperty;
		/// <summary>
		/// CustomDirectEventSource dependency property
		/// </summary>
		public static readonly DependencyProperty CustomDirectEventSourceProperty;
		/// <summary>
		/// ZoomState dependency property
		/// </summary>
		public static readonly DependencyProperty ZoomStateProperty;

		/// <summary>
		/// Whether the zoom can be reset with a control click. Default is true.
		/// </summary>
		public bool CanReset {
			get {
				return (bool)GetValue(CanResetProperty);
			}

			set {
				SetValue(CanResetProperty, value);
			}
		}

		/// <summary>
		/// Whether the <see cref="UIRegionZoom"/> can be used to zoom with the mouse wheel. Default is true.
		/// </summary>
		public bool CanUseMouseWheel {
			get {
				return (bool)GetValue(CanUseMouseWheelProperty);
			}

			set {
				SetValue(CanUseMouseWheelProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the command to execute when the user make a zoom selection.
		/// </summary>
		public ICommand<Point, double> Command {
			get {
				return (ICommand<Point, double>)GetValue(CommandProperty);
			}

			set {
				SetValue(CommandProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a custom cursor service instead of the one that is loaded from ApplicationResources.
		/// </summary>
		[Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
		[Category("UI")]
		public IUICursorService CustomCursorService {
			get {
				return (IUICursorService)GetValue(CustomCursorServiceProperty);
			}

			set {
				SetValue(CustomCursorServiceProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the event source that can be used to make
		/// a connection between window and control.
		/// </summary>
		[Description("Gets or sets a custom event source to get preview mouse and key events from this source.")]
		[Category("UI")]
		public IDirectEventSource CustomDirectEventSource {
			get {
				return (IDirectEventSource)GetValue(CustomDirectEventSourceProperty);
			}

			set {
				SetValue(CustomDirectEventSourceProperty, value);
			}
		}

		/// <summary>
		/// Gets a value that determines whether zooming is currently executed or not.
		/// </summary>
		[Category("UI")]
		[Description("Gets a value that determines whether zooming is currently executed or not.")]
		public EUIRegionZoomState ZoomState {
			get {
				return (EUIRegionZoomState)GetValue(ZoomStateProperty);
			}

			set {
				// ZoomState is changed only through SetZoomState; the coerce callback rejects any
				// other write by returning the current value, so this setter always throws.
				throw new Exception("An attempt to modify read-only property IsZooming");
			}
		}

		private bool IsZoomingInt {
			get {
				// Selection is in progress exactly while the selection rectangle is visible; this
				// getter and the setter below share that one source of truth.
				return applyRect.Visibility == Visibility.Visible;
			}
			set {
				if (IsZoomingInt != value) {
					// A custom cursor service or event source takes precedence over the
					// application-wide one; either may end up null.
					var cursorService = CustomCursorService ?? ApplicationResources.Instance.CursorService;
					var eventSource = CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource;

					if (value) {
						applyRect.Visibility = Visibility.Visible;
						SetZoomState(EUIRegionZoomState.SelectionStarted);
						// The cursor seen at selection start is stored so it can be restored when
						// the selection ends; with no cursor service the fallback is the arrow
						// cursor.
						this.oldCursor = cursorService?.ActiveCursor ?? EUICursors.Arrow;
						if (cursorService != null) {
							cursorService.ActiveCursor = EUICursors.ZoomArea;
						}

						if (eventSource != null) {
							eventSource.Register("PreviewKeyDown", this);
						}

						// While a selection is active the control listens for key presses itself
						// so Escape can cancel; the handler is detached again when the selection
						// ends.
						this.PreviewKeyDown += OnVisualTreeRootPreviewKeyDown;
					} else {
						// Clearing the start point forces a new middle-button press before another
						// drag selection can start.
						this.StartPoint = null;
						applyRect.Visibility = Visibility.Collapsed;
						SetZoomState(EUIRegionZoomState.Nothing);
						if (cursorService != null) {
							cursorService.ActiveCursor = this.oldCursor;
						}
						if (eventSource != null) {
							eventSource.Unregister("PreviewKeyDown", this);
						}

						this.PreviewKeyDown -= OnVisualTreeRootPreviewKeyDown;
					}
				}
			}
		}

		private bool IsMouseOver {
			get;
			set;
		}
		private Point? StartPoint {
			get;
			set;
		}
		private IDirectEventSource CurrentEventSource {
			get {
				return (CustomDirectEventSource ?? ApplicationResources.Instance.DirectEventSource);
			}
		}

		private const string _ZOOM_AREA_NAME = "PART_ZoomArea";
		private const string _SELECTED_AREA_NAME = "PART_SelectedArea";
		private const int _ZOOM_ROUNDING_PRECISION = 6;
		private Border zoomArea;
		private FrameworkElement applyRect;
		private bool isResetting;
		private EUICursors? oldCursor;
		private bool _IsZoomingLocked = true;

		static UIRegionZoom() {
			CanResetProperty = DependencyProperty.Register(
				nameof(CanReset),
				typeof(bool),
				typeof(UIRegionZoom),
				new PropertyMetadata(true)
			);
			CanUseMouseWheelProperty = DependencyProperty.Register(
				nameof(CanUseMouseWheel),
				typeof(bool),
				typeof(UIRegionZoom),
				new PropertyMetadata(true)
			);
			CommandProperty = DependencyProperty.Register(
				nameof(Command),
				typeof(ICommand<Point, double>),
				typeof(UIRegionZoom),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender)
			);
			CustomCursorServiceProperty = DependencyProperty.Register(
				nameof(CustomCursorService),
				typeof(IUICursorService),
				typeof(UIRegionZoom),
				new PropertyMetadata(null)
			);
			CustomDirectEventSourceProperty = DependencyProperty.Register(
				nameof(CustomDirectEventSource),
				typeof(IDirectEventSource),
				typeof(UIRegionZoom),
				new PropertyMetadata(
					null,
					(o, args) => (o as UIRegionZoom)?.OnCustomDirectEventSourceChanged(args.OldValue as IDirectEventSource, args.NewValue as IDirectEventSource)
				)
			);
			ZoomStateProperty = DependencyProperty.Register(
				nameof(ZoomState),
				typeof(EUIRegionZoomState),
				typeof(UIRegionZoom), new FrameworkPropertyMetadata(
					EUIRegionZoomState.Nothing,
					FrameworkPropertyMetadataOptions.None,
					null,
					(o, value) => {
						var self = o as UIRegionZoom;
						// The coerce callback accepts a new value only while SetZoomState has
						// lifted the lock; every other write keeps the current value.
						if (!self._IsZoomingLocked) {
							return value;
						}

						return (o as UIRegionZoom).ZoomState;
					})
			);
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UIRegionZoom), new FrameworkPropertyMetadata(typeof(UIRegionZoom)));
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="UIRegionZoom"/> class.
		/// </summary>
		public UIRegionZoom() {
			this.Unloaded += OnUnloaded;
			this.Loaded += OnLoaded;
		}

		/// <summary>
		/// Called when the region zoom control was loaded.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnLoaded(object sender, RoutedEventArgs e) {
			RegisterAll(this.CurrentEventSource);
		}

		/// <summary>
		/// Called when the region zoom control was unloaded.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnUnloaded(object sender, RoutedEventArgs e) {
			UnregisterAll(this.CurrentEventSource);
		}

		/// <summary>
		/// Disposes the current region zoom.
		/// </summary>
		public void Dispose() {
			// Runs on the control's dispatcher because it touches UI state, and detaches Unloaded
			// first so the unregistering in OnUnloaded cannot run twice.
			base.Dispatcher?.Invoke(new Action(() => {
				base.Unloaded -= OnUnloaded;
				OnUnloaded(this, null);
			}));
		}

		/// <summary>
		/// Invoked when the layout logic has finished layout update. It is
		/// the last call that is made before display.
		/// </summary>
		public override void OnApplyTemplate() {
			// A template can be applied more than once, so handlers and event-source registrations
			// on the previous zoom area are removed before the parts are fetched again.
			if (this.zoomArea != null) {
				OnCustomDirectEventSourceChanged(this.CustomDirectEventSource, null);

				this.zoomArea.PreviewMouseUp -= this.OnZoomAreaPreviewMouseUp;
				this.zoomArea.PreviewMouseDown -= this.OnZoomAreaPreviewMouseDown;
				this.zoomArea.PreviewMouseMove -= this.OnZoomAreaPreviewMouseMove;
				this.zoomArea.PreviewMouseWheel -= this.OnZoomAreaPreviewMouseWheel;
				this.zoomArea.MouseEnter -= this.OnZoomAreaMouseEnter;
			}

			base.OnApplyTemplate();
			base.ApplyTemplate();

			this.applyRect = this.GetTemplateChild(_SELECTED_AREA_NAME) as FrameworkElement;
			if (this.applyRect == null) {
				throw new NullReferenceException("Unsuitable template. PART_SelectedArea control is missing.");
			}

			this.applyRect.Visibility = Visibility.Collapsed;

			this.zoomArea = this.GetTemplateChild(_ZOOM_AREA_NAME) as Border;
			if (this.zoomArea == null) {
				throw new NullReferenceException("Unsuitable template. PART_ZoomArea control is missing.");
			}

			// The zoom area is kept out of hit testing, so IsMouseOver is computed explicitly with
			// HitTest rather than from routed mouse state.
			this.zoomArea.IsHitTestVisible = false;
			this.IsMouseOver = this.IsVisible && VisualTreeHelper.HitTest(zoomArea, Mouse.PrimaryDevice.GetPosition(zoomArea)) != null;

			// Registers the current custom event source with the new zoom area; passing null as
			// the old value skips unregistering.
			OnCustomDirectEventSourceChanged(null, this.CustomDirectEventSource);

			this.zoomArea.PreviewMouseUp += this.OnZoomAreaPreviewMouseUp;
			this.zoomArea.PreviewMouseDown += this.OnZoomAreaPreviewMouseDown;
			this.zoomArea.PreviewMouseMove += this.OnZoomAreaPreviewMouseMove;
			this.zoomArea.PreviewMouseWheel += this.OnZoomAreaPreviewMouseWheel;
			this.zoomArea.MouseEnter += this.OnZoomAreaMouseEnter;
		}

		/// <summary>
		/// An opportunity to handle the <see cref="E:System.Windows.UIElement.PreviewMouseDown"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnZoomAreaPreviewMouseDown(object sender, MouseButtonEventArgs args) {
			if (this.Command != null) {
				this.isResetting = false;
				var point = (args.MouseDevice ?? Mouse.PrimaryDevice).GetPosition(this.zoomArea);
				// Only a press with the middle button alone starts a selection; adding other
				// buttons is ignored.
				if (this.IsMouseOver && args.HasOnlyMouseButtonState(MouseButton.Middle, MouseButtonState.Pressed)) {
					this.StartPoint = point;
					// Ctrl plus middle click resets instead of selecting: NaN as the factor marks
					// the reset, and the state goes back to Nothing even if the command throws.
					if (this.CanReset && Keyboard.Modifiers == ModifierKeys.Control) {
						try {
							SetZoomState(EUIRegionZoomState.SelectionStarted);
							// Set before executing so later mouse moves with the button still down
							// do not start a drag selection.
							this.isResetting = true;
							if (this.Command.CanExecute(point, Double.NaN)) {
								this.Command.Execute(point, Double.NaN);
							}
						} finally {
							SetZoomState(EUIRegionZoomState.Nothing);
						}
					}
				}
			}
		}

		/// <summary>
		/// An opportunity to handle the <see cref="E:System.Windows.UIElement.PreviewMouseMove"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnZoomAreaPreviewMouseMove(object sender, MouseEventArgs args) {
			if (this.Command == null) {
				return;
			}

			var point = (args?.MouseDevice ?? Mouse.PrimaryDevice).GetPosition(this.zoomArea);
			this.IsMouseOver = this.IsVisible && VisualTreeHelper.HitTest(this.zoomArea, point) != null;
			if (this.IsMouseOver && args != null && args.MiddleButton == MouseButtonState.Pressed) {
				if (this.StartPoint.HasValue && !this.isResetting) {
					var startPoint = this.StartPoint.Value;

					CaptureMouse();
					// Manhattan distance from the start point; a drag shorter than 6 pixels in
					// total, e.g. 3 across plus 2 down = 5, does not count as a selection yet.
					var delta = Math.Abs(startPoint.X - point.X) + Math.Abs(startPoint.Y - point.Y);
					if (delta < _ZOOM_ROUNDING_PRECISION) {
						return;
					}

					var rect = CalculateZoomPoint(startPoint, point);
					var zoom = CalculateZoomFactor(this.zoomArea.ActualWidth, this.zoomArea.ActualHeight, startPoint, point);
					if(this.Command.CanExecute(rect, zoom)) {
						// The rectangle is centred on the midpoint with half the drag size on each
						// side. For a drag from (10,10) to (50,30) the centre is (30,20), half
						// sizes 20 and 10, so the left margin is 10 and the top margin is 10.
						double marginX = Math.Abs(point.X - startPoint.X) / 2;
						double marginY = Math.Abs(point.Y - startPoint.Y) / 2;
						this.applyRect.Margin = new Thickness(
							rect.X - marginX,
							rect.Y - marginY,
							this.zoomArea.ActualWidth - rect.X - marginX,
							this.zoomArea.ActualHeight - rect.Y - marginY
						);

						IsZoomingInt = true;
						args.Handled = true;
					}
				}
			}
		}

		/// <summary>
		/// An opportunity to handle the <see cref="E:System.Windows.UIElement.PreviewMouseUp"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnZoomAreaPreviewMouseUp(object sender, MouseButtonEventArgs args) {
			try {
				if (this.Command != null && IsZoomingInt) {
					if (args.ChangedButton == MouseButton.Middle) {
						// The corners are rebuilt from the margins of the last accepted rectangle,
						// not from the mouse-up position, so the command gets the same rectangle
						// that was drawn.
						var start = new Point(applyRect.Margin.Left, applyRect.Margin.Top);
						var end = new Point(this.zoomArea.ActualWidth - applyRect.Margin.Right, this.zoomArea.ActualHeight - applyRect.Margin.Bottom);
						var zoomPoint = CalculateZoomPoint(start, end);
						var zoomFactor = CalculateZoomFactor(this.zoomArea.ActualWidth, this.zoomArea.ActualHeight, start, end);

						if (this.Command.CanExecute(zoomPoint, zoomFactor)) {
							this.Command.Execute(zoomPoint, zoomFactor);
						}
					}
				}
			} finally {
				// Ends the selection and releases capture on any button-up, even one not from the
				// middle button or one where the command throws.
				IsZoomingInt = false;
				ReleaseMouseCapture();
			}
		}

		/// <summary>
		/// Called when the mouse enters the zoom area.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnZoomAreaMouseEnter(object sender, MouseEventArgs e) {
			// If the mouse comes back in without the middle button held, the release happened
			// outside the area, so the pending selection is dropped.
			if (e.MiddleButton != MouseButtonState.Pressed && this.IsZoomingInt) {
				IsZoomingInt = false;
			}
		}

		/// <summary>
		/// Calls when the mouse wheel was used inside the zoom area.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseWheelEventArgs"/> instance containing the event data.</param>
		protected virtual void OnZoomAreaPreviewMouseWheel(object sender, MouseWheelEventArgs e) {
			if (e == null || e.IsAnyMouseButtonPressed() || !CanUseMouseWheel || this.Command == null || !IsMouseOver) {
				return;
			}

			try {
				SetZoomState(EUIRegionZoomState.ZoomedByMouseWheel);

				// Exponential mapping, so zooming in and out by the same amount cancel out. One
				// wheel notch (Delta 120) gives e^0.1 ≈ 1.105171; the opposite notch gives e^-0.1
				// ≈ 0.904837.
				double factor = Math.Exp(0.1 * e.Delta / Mouse.MouseWheelDeltaForOneLine);
				factor = Math.Round(factor, _ZOOM_ROUNDING_PRECISION, MidpointRounding.ToEven);
				var p = (e.MouseDevice ?? Mouse.PrimaryDevice).GetPosition(this.zoomArea);

				var point = CalculateZoomPoint(new Point(0.0, 0.0), new Point(this.zoomArea.ActualWidth, this.zoomArea.ActualHeight));
				// Moves the view centre toward the cursor by 1/factor so the point under the
				// cursor stays put. For an area 200 wide with the cursor at x=100, the centre
				// stays at 100; with the cursor at x=0 and factor 2, it becomes 50.
				var cOffset = new Point(p.X + (point.X - p.X) / factor, p.Y + (point.Y - p.Y) / factor);

				this.StartPoint = cOffset;

				if (this.Command.CanExecute(cOffset, factor)) {
					this.Command.Execute(cOffset, factor);
				}
			} finally {
				SetZoomState(EUIRegionZoomState.Nothing);
			}
		}

		internal static double CalculateZoomFactor(double areaWidth, double areaHeight, Point start, Point end) {
			// Rect normalises the corners, so start and end may be given in any order.
			var rect = new Rect(start, end);
			// The smaller ratio keeps the whole selection visible. A 400x300 area with a 100x50
			// selection gives min(4, 6) = 4. A zero-width or zero-height side is clamped to
			// Epsilon, so the factor is very large, not infinite.
			return Math.Min(
				areaWidth / (rect.Width < Double.Epsilon ? Double.Epsilon : rect.Width),
				areaHeight / (rect.Height < Double.Epsilon ? Double.Epsilon : rect.Height)
			);
		}

		internal static Point CalculateZoomPoint(Point start, Point end) {
			return new Point(
				(start.X + end.X) / 2,
				(start.Y + end.Y) / 2
			);
		}

		private void SetZoomState(EUIRegionZoomState value) {
			// The lock is lifted only around this SetValue, so the coerce callback accepts the
			// value; everything else writing ZoomState is rejected.
			this._IsZoomingLocked = false;
			this.SetValue(ZoomStateProperty, value);
			this._IsZoomingLocked = true;
		}

		private void OnVisualTreeRootPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs args) {
			if (args.Key == Key.Escape && IsZoomingInt) {
				args.Handled = true;
				IsZoomingInt = false;
				// Escape cancels without running the command; it also releases the capture taken
				// while dragging, because no mouse-up will follow.
				ReleaseMouseCapture();
			}
		}

		private void OnCustomDirectEventSourceChanged(IDirectEventSource oldValue, IDirectEventSource newValue) {
			// Keeps the same five zoom-area events in step with RegisterAll and UnregisterAll; the
			// lists must stay matched.
			CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(zoomArea.PreviewMouseUp), zoomArea);
			CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(zoomArea.PreviewMouseDown), zoomArea);
			CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(zoomArea.PreviewMouseMove), zoomArea);
			CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(zoomArea.PreviewMouseWheel), zoomArea);
			CustomDirectEventSourceHelper.ChangeRegister(oldValue, newValue, nameof(zoomArea.MouseEnter), zoomArea);
		}

		private void UnregisterAll(IDirectEventSource source) {
			CustomDirectEventSourceHelper.Unregister(source, zoomArea,
				nameof(zoomArea.PreviewMouseUp),
				nameof(zoomArea.PreviewMouseDown),
				nameof(zoomArea.PreviewMouseMove),
				nameof(zoomArea.PreviewMouseWheel),
				nameof(zoomArea.MouseEnter)
			);
		}

		private void RegisterAll(IDirectEventSource source) {
			CustomDirectEventSourceHelper.Register(source, zoomArea,
				nameof(zoomArea.PreviewMouseUp),
				nameof(zoomArea.PreviewMouseDown),
				nameof(zoomArea.PreviewMouseMove),
				nameof(zoomArea.PreviewMouseWheel),
				nameof(zoomArea.MouseEnter)
			);
		}
	}
}
