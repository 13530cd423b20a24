using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	/// <summary>
	/// Provides the base class for adorners adding UI elements that are derived from <see cref="FrameworkElement" /> or adding a simple <see cref="DrawingVisual" />, <see cref="GeometryDrawing" />, <see cref="ImageDrawing" /> or <see cref="VideoDrawing" /> to share with other adorners — all of which can be added to the adorned element's container.
	/// </summary>
	[SuppressMessage("ReSharper", "PossiblePropertyMethodCallCollision"), EditorBrowsable(EditorBrowsableState.Never)]
	public class UIFrameworkElementAdorner : Adorner
	{
		#region Fields

		/// <summary>
		/// Identifies the <see cref="OffsetBottom"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OffsetBottomProperty = DependencyProperty.Register(nameof(OffsetBottom), typeof(double), typeof(UIFrameworkElementAdorner), new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the <see cref="OffsetLeft"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OffsetLeftProperty = DependencyProperty.Register(nameof(OffsetLeft), typeof(double), typeof(UIFrameworkElementAdorner), new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the <see cref="OffsetRight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OffsetRightProperty = DependencyProperty.Register(nameof(OffsetRight), typeof(double), typeof(UIFrameworkElementAdorner), new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the <see cref="OffsetTop"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OffsetTopProperty = DependencyProperty.Register(nameof(OffsetTop), typeof(double), typeof(UIFrameworkElementAdorner));

		/// <summary>
		/// Identifies the <see cref="PositionX"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PositionXProperty = DependencyProperty.Register(nameof(PositionX), typeof(double), typeof(UIFrameworkElementAdorner), new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the <see cref="PositionY"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PositionYProperty = DependencyProperty.Register(nameof(PositionY), typeof(double), typeof(UIFrameworkElementAdorner), new PropertyMetadata(0.0));

		/// <summary>
		/// Set once in the constructor and read on every measure and arrange, so clipping and
		/// placement cannot change for the life of this adorner.
		/// </summary>
		private readonly bool _ClipToAdornedElementBounds;
		private readonly EUIAdornerPlacement _HorizontalAdornerPlacement;
		private readonly EUIAdornerPlacement _VerticalAdornerPlacement;

		/// <summary>
		/// Null when the constructor got a null child; every layout helper checks this first and
		/// then returns zero or the size it was given.
		/// </summary>
		private FrameworkElement _Child;
		/// <summary>
		/// Kept only so the SizeChanged handler can be removed again in DisconnectChild.
		/// </summary>
		private UIElement _Parent;

		#endregion //Fields

		/// <summary>
		/// Returns the child at the specified index.
		/// </summary>
		/// <returns>
		/// Returns the child at the specified index.
		/// </returns>
		/// <param name="index">The zero-based index of the child in the collection.</param>
		protected override Visual GetVisualChild(int index) => _Child;

		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" />. Parent elements call this method from their own <see cref="M:System.Windows.FrameworkElement.ArrangeOverride(System.Windows.Size)" />  implementation to form a recursive layout update. This method constitutes the second pass of a layout update.
		/// </summary>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// With no child there is nothing to place, so the whole final size is taken unchanged.
			if (_Child == null)
			{
				return finalSize;
			}
			var positionX = DetermineX();
			var positionY = DetermineY();
			// PositionX and PositionY are added after alignment, so they shift the child from its
			// aligned spot and do not replace it.
			positionX += PositionX;
			positionY += PositionY;
			// Width and height come from the child's render size, cut down only when clipping is
			// on, so an unclipped child is never stretched to fill the adorner.
			_Child.Arrange(new Rect(positionX, positionY, DetermineWidth(), DetermineHeight()));
			return finalSize;
		}

		private double DetermineX()
		{
			if (_Child == null)
			{
				return 0.0;
			}
			// RenderSize is this adorner's size, not the child's. When clipping is on,
			// MeasureOverride returns the adorned element's size, so the two match.
			var adornerWidth = RenderSize.Width;
			var adornedElementWidth = AdornedElement.ActualWidth;
			switch (_Child.HorizontalAlignment)
			{
				case HorizontalAlignment.Left:
					if (_HorizontalAdornerPlacement == EUIAdornerPlacement.Outside)
					{
						// Outside places the right edge of the child slot at the adorned element's
						// left edge. For an adorner 40 wide with OffsetLeft 0, x is -40.
						return -adornerWidth + OffsetLeft;
					}
					return OffsetLeft;
				case HorizontalAlignment.Right:
					if (_HorizontalAdornerPlacement == EUIAdornerPlacement.Outside)
					{
						// Outside places the child just past the right edge. For an adorned width
						// of 100, x is 100.
						return adornedElementWidth + OffsetLeft;
					}
					return adornedElementWidth - adornerWidth + OffsetLeft;
				case HorizontalAlignment.Center:
					// Floor keeps the child on whole device units. For an adorner 101 wide and a
					// child 40 wide, floor(50.5 - 20) gives 30.
					return Math.Floor((adornerWidth / 2) - (_Child.DesiredSize.Width / 2)) + OffsetLeft;
				default:
					// Stretch and any other alignment fall back to the left inset.
					return OffsetLeft;
			}
		}

		private double DetermineY()
		{
			if (_Child == null)
			{
				return 0.0;
			}
			var adornerHeight = RenderSize.Height;
			var adornedElementHeight = AdornedElement.ActualHeight;
			switch (_Child.VerticalAlignment)
			{
				case VerticalAlignment.Top:
					if (_VerticalAdornerPlacement == EUIAdornerPlacement.Outside)
					{
						// Outside places the child above the top edge by the adorner's height.
						return -adornerHeight + OffsetTop;
					}
					return OffsetTop;
				case VerticalAlignment.Bottom:
					if (_VerticalAdornerPlacement == EUIAdornerPlacement.Outside)
					{
						return adornedElementHeight + OffsetTop;
					}
					return adornedElementHeight - adornerHeight + OffsetTop;
				case VerticalAlignment.Center:
					// For an adorner 101 high and a child 40 high, floor(30.5) gives 30.
					return Math.Floor((adornerHeight - _Child.DesiredSize.Height) / 2) + OffsetTop;
				default:
					return OffsetTop;
			}
		}

		private double DetermineWidth()
		{
			if (_Child == null)
			{
				return 0.0;
			}
			// The space already used by offsets and position, which is subtracted from the
			// available width when clipping.
			var width = OffsetLeft + OffsetRight + PositionX;
			var adornerWidth = _Child.RenderSize.Width;

			if (_ClipToAdornedElementBounds)
			{
				// Rounding to one decimal stops tiny floating point excess from cutting the width
				// by a fraction of a pixel. The height check below has no such rounding.
				if (Math.Round(width + _Child.DesiredSize.Width, 1) > RenderSize.Width)
				{
					adornerWidth = RenderSize.Width - width;
				}
			}

			// Large offsets can push the remaining width below zero, and Arrange is never given a
			// negative size.
			return adornerWidth < 0 ? 0.0 : adornerWidth;
		}

		private double DetermineHeight()
		{
			if (_Child == null)
			{
				return 0.0;
			}
			var height = OffsetTop + OffsetBottom + PositionY;
			var adornerHeight = _Child.RenderSize.Height;

			if (_ClipToAdornedElementBounds)
			{
				if (height + _Child.DesiredSize.Height > RenderSize.Height)
				{
					adornerHeight = RenderSize.Height - height;
				}
			}

			return adornerHeight < 0 ? 0.0 : adornerHeight;
		}

		/// <summary>
		/// Gets the gets or set a value that adds an offset to the bottom Adorner position.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="OffsetBottomProperty" />.
		/// </remarks>
		[Category("UI"), Description("Gets or sets a value that adds an offset to the bottom Adorner position.")]
		public double OffsetBottom
		{
			get => (double)GetValue(OffsetBottomProperty);
			set => SetValue(OffsetBottomProperty, value);
		}

		/// <summary>
		/// Gets the gets or set a value that adds an offset to the left Adorner position.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="OffsetLeftProperty" />.
		/// </remarks>
		[Category("UI"), Description("Gets or sets a value that adds an offset to the left Adorner position.")]
		public double OffsetLeft
		{
			get => (double)GetValue(OffsetLeftProperty);
			set => SetValue(OffsetLeftProperty, value);
		}

		/// <summary>
		/// Gets the gets or set a value that adds an offset to the right Adorner position.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="OffsetRightProperty" />.
		/// </remarks>
		[Category("UI"), Description("Gets or sets a value that adds an offset to the right Adorner position.")]
		public double OffsetRight
		{
			get => (double)GetValue(OffsetRightProperty);
			set => SetValue(OffsetRightProperty, value);
		}

		/// <summary>
		/// Gets the gets or set a value that adds an offset to the top Adorner position.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="OffsetTopProperty" />.
		/// </remarks>
		[Category("UI"), Description("Gets or sets a value that adds an offset to the top Adorner position.")]
		public double OffsetTop
		{
			get => (double)GetValue(OffsetTopProperty);
			set => SetValue(OffsetTopProperty, value);
		}

		/// <summary>
		/// Gets the gets or set a leftmost position for the Adorner relative to adorned area.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="PositionXProperty" />.
		/// </remarks>
		[Category("UI"), Description("Gets or sets a leftmost position for the Adorner relative to adorned area.")]
		public double PositionX
		{
			get => (double)GetValue(PositionXProperty);
			set => SetValue(PositionXProperty, value);
		}

		/// <summary>
		/// Gets the gets or set a topmost position for the Adorner relative to adorned area.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="PositionYProperty" />.
		/// </remarks>
		[Category("UI"), Description("Gets or sets a topmost position for the Adorner relative to adorned area.")]
		public double PositionY
		{
			get => (double)GetValue(PositionYProperty);
			set => SetValue(PositionYProperty, value);
		}

		/// <summary>
		/// Detaches the child adorner from a logical tree.
		/// </summary>
		public void DisconnectChild()
		{
			// Both the logical and the visual link must be removed, or the child stays parented
			// and cannot be put into another tree.
			RemoveLogicalChild(_Child);
			RemoveVisualChild(_Child);
			((FrameworkElement)_Parent).SizeChanged -= OnAdornedElementSizeChanged;
            // Clearing both fields makes VisualChildrenCount and LogicalChildren report no child
            // from now on.
            _Parent = null;
			_Child = null;
		}

		/// <summary>
		/// Gets the element being adorned.
		/// </summary>
		/// <returns>
		/// The element being adorned.
		/// </returns>
		public new FrameworkElement AdornedElement => (FrameworkElement)base.AdornedElement;

		/// <summary>
		/// Gets or sets the number of visual child elements within this element.
		/// </summary>
		/// <returns>
		/// The number of visual child elements for this element.
		/// </returns>
		protected override int VisualChildrenCount => _Child != null ? 1 : 0;

		/// <summary>
		/// Gets an enumerator for logical child elements of this element.
		/// </summary>
		/// <returns>
		/// A new <see cref="T:System.Collections.IEnumerator" /> for logical child elements of this element.
		/// </returns>
		protected override IEnumerator LogicalChildren
		{
			get
			{
				// A new list is built on every call, so callers get a snapshot holding zero or one
				// child.
				var parent = new ArrayList();

				if (_Child != null)
				{
					parent.Add(_Child);
				}

				return parent.GetEnumerator();
			}
		}

		/// <summary>
		/// Implements any custom measuring behavior for the adorner.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Windows.Size" /> object representing the amount of layout space needed by the adorner.
		/// </returns>
		/// <param name="constraint">A size value representing the amount of space available.</param>
		protected override Size MeasureOverride(Size constraint)
		{
			if (_Child == null)
			{
				return constraint;
			}
			if (_ClipToAdornedElementBounds)
			{
				// When clipping, the child is measured against what the adorned element leaves
				// after offsets and position. For a width of 200, OffsetLeft and OffsetRight of 10
				// each and PositionX 30, the child gets 150.
				var x = OffsetLeft + OffsetRight;
				var y = OffsetTop + OffsetBottom;
				var width = AdornedElement.RenderSize.Width - x - PositionX;
				var height = AdornedElement.RenderSize.Height - y - PositionY;
				var size = new Size(width < 0.0 ? 0.0 : width, height < 0.0 ? 0.0 : height);
				_Child.Measure(size);
				// Returning the adorned size makes RenderSize equal to the adorned bounds, which
				// DetermineX and DetermineWidth rely on.
				return AdornedElement.RenderSize;
			}
			_Child.Measure(constraint);
			// Without clipping, the adorner reports the child's new desired size.
			return _Child.DesiredSize;
		}

		/// <summary>
		/// Layout must be redone when the adorned element resizes, because clipped sizes depend on
		/// its RenderSize.
		/// </summary>
		private void OnAdornedElementSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs) { InvalidateMeasure(); }

		/// <summary>
		/// When overridden in a derived class, implements rendering behavior. This method is called when a parent UIElement collects its Visual data and renders it.
		/// </summary>
		/// <param name="drawingContext">The drawing instructions for a specific element.</param>
		/// <remarks>
		/// This method implements the rendering behavior.
		/// </remarks>
		protected override void OnRender(DrawingContext drawingContext)
		{
			// The clip is popped at once, before anything is drawn, so it has no effect on the
			// output.
			drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, AdornedElement.RenderSize.Width, AdornedElement.RenderSize.Height)));
			drawingContext.Pop();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UIFrameworkElementAdorner" /> class.
		/// </summary>
		public UIFrameworkElementAdorner(FrameworkElement adornerChildElement, UIElement adornedElement, bool clipToAdornedElementBounds = false) : this(adornerChildElement, adornedElement, EUIAdornerPlacement.Inside, EUIAdornerPlacement.Inside, clipToAdornedElementBounds)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="UIFrameworkElementAdorner" /> class.
		/// </summary>
		public UIFrameworkElementAdorner(FrameworkElement adornerChildElement, UIElement adornedElement, EUIAdornerPlacement horizontalAdornerPlacement, EUIAdornerPlacement verticalAdornerPlacement, bool clipToAdornedElementBounds = false) : base(adornedElement)
		{
			// A null child leaves the placement fields at their default values, and no SizeChanged
			// handler is attached.
			if (adornerChildElement == null)
			{
				return;
			}
			_Child = adornerChildElement;
			_Parent = adornedElement;
			_HorizontalAdornerPlacement = horizontalAdornerPlacement;
			_VerticalAdornerPlacement = verticalAdornerPlacement;
			_ClipToAdornedElementBounds = clipToAdornedElementBounds;
			((FrameworkElement)_Parent).SizeChanged += OnAdornedElementSizeChanged;
			AddLogicalChild(adornerChildElement);
			AddVisualChild(adornerChildElement);
		}
	}
}
