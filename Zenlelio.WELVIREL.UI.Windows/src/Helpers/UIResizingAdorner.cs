using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	/// <summary>
	/// Provides a special adorner class which provides a <see cref="Thumb"/> instance to resize the adorned element.
	/// </summary>
	[Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)"), SuppressMessage("ReSharper", "PossiblePropertyMethodCallCollision"), EditorBrowsable(EditorBrowsableState.Never)]
	public class UIResizingAdorner : Adorner
	{
		#region Constants

		private const double _DEFAULT_OPACITY = 0.50;

		#endregion Constants

		#region Fields

		private Thumb _ResizingThumb;

		private readonly VisualCollection _VisualChildren;
		private readonly EUIResizingAdornerPlacement _ResizingAdornerPlacement;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes the <see cref="UIResizingAdorner"/> instance.
		/// </summary>
		/// <param name="adornedElement">The element to attach the adorner to.</param>
		public UIResizingAdorner(UIElement adornedElement) : this(adornedElement, EUIResizingAdornerPlacement.RightBottom) { }

		/// <summary>
		/// Initializes the <see cref="UIResizingAdorner"/> instance.
		/// </summary>
		/// <param name="adornedElement">The element to attach the adorner to.</param>
		/// <param name="resizingAdornerPlacement">The placement mode of the adorner at the <paramref name="adornedElement"/>.</param>
		public UIResizingAdorner(UIElement adornedElement, EUIResizingAdornerPlacement resizingAdornerPlacement) : this(adornedElement, resizingAdornerPlacement, _DEFAULT_OPACITY) { }

		/// <summary>
		/// Initializes the <see cref="UIResizingAdorner"/> instance.
		/// </summary>
		/// <param name="adornedElement">The element to attach the adorner to.</param>
		/// <param name="resizingAdornerPlacement">The placement mode of the adorner at the <paramref name="adornedElement"/>.</param>
		/// <param name="opacity">The resizing thumb opacity.</param>
		public UIResizingAdorner(UIElement adornedElement, EUIResizingAdornerPlacement resizingAdornerPlacement, double opacity) : base(adornedElement)
		{
			// Aspect ratio is kept by default, so corner and edge drags scale both dimensions
			// together.
			this.KeepAspectRatio = true;
			this._VisualChildren = new VisualCollection(this);
			this._ResizingAdornerPlacement = resizingAdornerPlacement;

			// The placement decides only the cursor here; ConfigureAdornerThumb is called once,
			// and an undefined enum value leaves _ResizingThumb null, so the next line would
			// throw.
			switch (this._ResizingAdornerPlacement)
			{
				case EUIResizingAdornerPlacement.LeftTop:
				case EUIResizingAdornerPlacement.RightBottom:
					this.ConfigureAdornerThumb(UICursors.SizeNWSE);
					break;
				case EUIResizingAdornerPlacement.LeftBottom:
				case EUIResizingAdornerPlacement.RightTop:
					this.ConfigureAdornerThumb(UICursors.SizeNESW);
					break;
				case EUIResizingAdornerPlacement.Top:
				case EUIResizingAdornerPlacement.Bottom:
					this.ConfigureAdornerThumb(UICursors.SizeNS);
					break;
				case EUIResizingAdornerPlacement.Left:
				case EUIResizingAdornerPlacement.Right:
					this.ConfigureAdornerThumb(UICursors.SizeWE);
					break;
			}

			this._ResizingThumb.DragStarted += this.ResizingThumb_OnDragStarted;
			this._ResizingThumb.DragDelta += this.ResizingThumb_OnDragDelta;
			this._ResizingThumb.DragCompleted += this.ResizingThumb_OnDragCompleted;

			// Opacity is clamped to 0 to 1. The thumb is created with the default opacity and
			// overwritten here.
			if (opacity < 0.0)
			{
				opacity = 0.0;
			}
			else if (opacity > 1.0)
			{
				opacity = 1.0;
			}

			this._ResizingThumb.Opacity = opacity;
		}

		#endregion Constructors

		#region Events

		#region SizeChanged

		/// <summary>
		/// Occurs when the size of the adorned element changed.
		/// </summary>
		public event EventHandler SizeChanged;

		#endregion SizeChanged

		#region DragStarted

		/// <summary>
		/// Occurs when a thumb adorner's drag operation begins.
		/// </summary>
		public event DragStartedEventHandler DragStarted;

		#endregion DragStarted

		#region DragCompleted

		/// <summary>
		/// Occurs when a thumb control loses mouse capture.
		/// </summary>
		public event DragCompletedEventHandler DragCompleted;

		#endregion DragCompleted

		#endregion Events

		#region Methods

		/// <summary>
		/// Adjusts the size of the resizing thumbs.
		/// </summary>
		public void AdjustThumbSize()
		{
			if (this.AdornedElement is FrameworkElement adornedElement)
			{
				// NaN means auto size. Fixing Width and Height to their actual values lets later
				// resize arithmetic work on real numbers, but it also freezes the element at that
				// size.
				if (adornedElement.Width.Equals(double.NaN))
				{
					adornedElement.Width = adornedElement.ActualWidth;
				}

				if (adornedElement.Height.Equals(double.NaN))
				{
					adornedElement.Height = adornedElement.ActualHeight;
				}

				// The 10 unit margin below needs a width above 10 and a height of at least 10, or
				// the thumb would get a zero or negative length.
				if (!(adornedElement.Width > 10.0 && adornedElement.Height >= 10.0))
				{
					return;
				}

				switch (this._ResizingAdornerPlacement)
				{
					case EUIResizingAdornerPlacement.Top:
					case EUIResizingAdornerPlacement.Bottom:
						// Edge thumbs run along the element minus 10. For a width of 120, the
						// thumb is 110 wide.
						this._ResizingThumb.Width = adornedElement.Width - 10.0;
						break;
					case EUIResizingAdornerPlacement.Left:
					case EUIResizingAdornerPlacement.Right:
						this._ResizingThumb.Height = adornedElement.Height - 10.0;
						break;
				}
			}
		}

		/// <summary>
		/// Positions the resizing thumb at the adorned element according to the placement mode.
		/// </summary>
		/// <param name="finalSize">A <see cref="Size" /> object representing the amount of layout space needed by the adorner.</param>
		/// <returns>
		/// A <see cref="System.Windows.Size" /> object representing the amount of layout space needed by the adorner.
		/// </returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// The adorned element size
			var desiredHeight = this.AdornedElement.DesiredSize.Height;
			// The desired size is used rather than the render size, so the thumb follows the size
			// from the last measure.
			var desiredWidth = this.AdornedElement.DesiredSize.Width;

			// The resizing thumb size
			var desiredThumbWidth = this._ResizingThumb.DesiredSize.Width;
			var desiredThumbHeight = this._ResizingThumb.DesiredSize.Height;

			switch (this._ResizingAdornerPlacement)
			{
				case EUIResizingAdornerPlacement.RightBottom:
					// Every thumb is centered on its anchor point. A 10x20 thumb at the bottom
					// right corner of a 100x50 element starts at (95, 40).
					this._ResizingThumb.Arrange(new Rect(desiredWidth - (desiredThumbWidth / 2), desiredHeight - (desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.RightTop:
					this._ResizingThumb.Arrange(new Rect(desiredWidth - (desiredThumbWidth / 2), -(desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.LeftBottom:
					this._ResizingThumb.Arrange(new Rect(-(desiredThumbWidth / 2), desiredHeight - (desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.LeftTop:
					this._ResizingThumb.Arrange(new Rect(-(desiredThumbWidth / 2), -(desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.Top:
					this._ResizingThumb.Arrange(new Rect((desiredWidth / 2) - (desiredThumbWidth / 2), -(desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.Bottom:
					this._ResizingThumb.Arrange(new Rect((desiredWidth / 2) - (desiredThumbWidth / 2), desiredHeight - (desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.Left:
					this._ResizingThumb.Arrange(new Rect(-(desiredThumbWidth / 2), (desiredHeight / 2) - (desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
				case EUIResizingAdornerPlacement.Right:
					this._ResizingThumb.Arrange(new Rect(desiredWidth - (desiredThumbWidth / 2), (desiredHeight / 2) - (desiredThumbHeight / 2), desiredThumbWidth, desiredThumbHeight));
					break;
			}

			return finalSize;
		}

		private void ConfigureAdornerThumb(Cursor cursor)
		{
			// Guards against creating a second thumb; only the first call builds one.
			if (this._ResizingThumb != null)
			{
				return;
			}

			this._ResizingThumb = new Thumb { Cursor = cursor, Height = 20, Width = 10, Opacity = _DEFAULT_OPACITY };

			// Runs before the thumb is added, while the adorned element may not have had a layout
			// pass yet, so its actual size can still be 0.
			this.AdjustThumbSize();

			this._VisualChildren.Add(this._ResizingThumb);
		}

		/// <summary>
		/// Called while the resizing process is running to resize the <paramref name="adornedElement"/>.
		/// </summary>
		/// <param name="adornedElement">The <see cref="FrameworkElement"/> instance which is resized.</param>
		/// <param name="horizontalChange">The horizontal change of the adorned element as a result of resizing.</param>
		/// <param name="verticalChange">The vertical change of the adorned element as a result of resizing</param>
		/// <param name="thumbWidth">The actual width of the adorner resizing thumb.</param>
		/// <param name="thumbHeight">The actual height of the adorner resizing thumb.</param>
		protected virtual void ResizeAdornedElement(FrameworkElement adornedElement, double horizontalChange, double verticalChange, double thumbWidth, double thumbHeight)
		{
			// Only an element with a parent is resized. Positions are read through Canvas, so the
			// element is expected to sit in a Canvas.
			if (adornedElement == null || adornedElement.Parent == null)
			{
				return;
			}

			// The ratio is taken before any change. A Height of 0 gives infinity or NaN here.
			var aspectRatio = adornedElement.Width / adornedElement.Height;
			// -1 marks a dimension that this placement does not drive; it is resolved later from
			// the aspect ratio or the current size.
			var width = -1.0;
			var height = -1.0;
			var posX = -1.0;
			var posY = -1.0;
			var resizingFrameLeft = 0.0;
			var resizingFrameTop = 0.0;

			if (this.UseResizingFrame)
			{
				resizingFrameLeft = this.ResizingFrame.Left;
				resizingFrameTop = this.ResizingFrame.Top;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Top || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftTop || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightTop)
			{
				// Dragging a top handle down makes the element shorter. The height never goes
				// below the thumb height, and never above the MaxHeight set by EnforceSize.
				height = Math.Max(adornedElement.Height - verticalChange, thumbHeight);
				height = Math.Min(adornedElement.MaxHeight, height);
				// The bottom edge stays put while the top moves. With top 10, height 50 and new
				// height 40, posY is 20.
				posY = Canvas.GetTop(adornedElement) + adornedElement.Height - height;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Bottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightBottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftBottom)
			{
				height = Math.Max(adornedElement.Height + verticalChange, thumbHeight);
				height = Math.Min(adornedElement.MaxHeight, height);
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Left || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftBottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftTop)
			{
				width = Math.Max(adornedElement.Width - horizontalChange, thumbWidth);
				width = Math.Min(adornedElement.MaxWidth, width);
				posX = Canvas.GetLeft(adornedElement) + adornedElement.Width - width;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Right || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightBottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightTop)
			{
				width = Math.Max(adornedElement.Width + horizontalChange, thumbWidth);
				width = Math.Min(adornedElement.MaxWidth, width);
			}

			if (this.KeepAspectRatio)
			{
				// Corner drags keep the ratio by following the larger relative change. For ratio 2
				// and a drag to 100x60, 100/60 is below 2, so width becomes 120.
				if (width.Equals(-1.0))
				{
					width = height * aspectRatio;
				}
				else if (height.Equals(-1.0))
				{
					height = width / aspectRatio;
				}
				else if (width / height > aspectRatio)
				{
					height = width / aspectRatio;
				}
				else
				{
					width = height * aspectRatio;
				}

				if (!posX.Equals(-1.0))
				{
					posX = Canvas.GetLeft(adornedElement) + adornedElement.Width - width;
				}

				if (!posY.Equals(-1.0))
				{
					posY = Canvas.GetTop(adornedElement) + adornedElement.Height - height;
				}
			}

			// This is a tolerance check for the -1 sentinel, so a dimension not driven by this
			// placement keeps its current value.
			if (Math.Abs(width - -1) < 2.220446049250313E-16)
			{
				width = adornedElement.Width;
			}

			if (Math.Abs(height - -1) < 2.220446049250313E-16)
			{
				height = adornedElement.Height;
			}

			// A left or top move is only applied while it stays within the frame's left or top.
			// When posX is -1, only the size changes.
			if (posX >= resizingFrameLeft)
			{
				Canvas.SetLeft(adornedElement, posX);
				adornedElement.Width = width;
			}
			else if (Math.Abs(posX - -1) < 2.220446049250313E-16)
			{
				adornedElement.Width = width;
			}

			if (posY >= resizingFrameTop)
			{
				Canvas.SetTop(adornedElement, posY);
				adornedElement.Height = height;
			}
			else if (Math.Abs(posY - -1) < 2.220446049250313E-16)
			{
				adornedElement.Height = height;
			}
		}

		/// <summary>
		/// Called before the <paramref name="adornedElement"/> is resized to limit its maximum size.
		/// </summary>
		/// <param name="adornedElement">The <see cref="FrameworkElement"/> instance which is resized.</param>
		protected virtual void EnforceSize(FrameworkElement adornedElement)
		{
			if (adornedElement == null)
			{
				// Unlike ResizeAdornedElement, a null element makes this method throw rather than
				// return.
				throw new ArgumentNullException(nameof(adornedElement), @"The adorned element was a null reference");
			}

			double parentHeight, parentWidth, parentLeft, parentTop;
			if (this.UseResizingFrame)
			{
				parentLeft = this.ResizingFrame.Left;
				parentTop = this.ResizingFrame.Top;
				// With a frame, the limits are the frame's right and bottom edges in the parent's
				// coordinates, not its width and height.
				parentHeight = this.ResizingFrame.Height + parentTop;
				parentWidth = this.ResizingFrame.Width + parentLeft;
			}
			else
			{
				// Without a frame, the parent's actual size bounds the element. A parent that is
				// not a FrameworkElement means no limits are set.
				if (!(adornedElement.Parent is FrameworkElement parentElement))
				{
					return;
				}

				parentHeight = parentElement.ActualHeight;
				parentWidth = parentElement.ActualWidth;
				parentLeft = 0.0;
				parentTop = 0.0;
			}

			if (adornedElement.Width.Equals(double.NaN))
			{
				adornedElement.Width = adornedElement.DesiredSize.Width;
			}

			if (adornedElement.Height.Equals(double.NaN))
			{
				adornedElement.Height = adornedElement.DesiredSize.Height;
			}

			// A missing Canvas.Left or Canvas.Top is written as 0, so later moves have a real
			// origin.
			var posX = Canvas.GetLeft(adornedElement);
			if (posX.Equals(double.NaN))
			{
				Canvas.SetLeft(adornedElement, 0);
				posX = 0.0;
			}

			var posY = Canvas.GetTop(adornedElement);
			if (posY.Equals(double.NaN))
			{
				Canvas.SetTop(adornedElement, 0);
				posY = 0.0;
			}

			var right = Canvas.GetRight(adornedElement);
			if (right.Equals(double.NaN))
			{
				right = posX + adornedElement.Width;
			}

			var bottom = Canvas.GetBottom(adornedElement);
			if (bottom.Equals(double.NaN))
			{
				bottom = posY + adornedElement.Height;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Top || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightTop || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftTop)
			{
				// Growing upward is limited by the distance from the element's bottom to the frame
				// or parent top.
				adornedElement.MaxHeight = bottom - parentTop;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Bottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftBottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightBottom)
			{
				// Growing downward is limited by the room left below the element's top.
				adornedElement.MaxHeight = parentHeight - posY;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Right || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightBottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.RightTop)
			{
				adornedElement.MaxWidth = parentWidth - posX;
			}

			if (this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.Left || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftBottom || this._ResizingAdornerPlacement == EUIResizingAdornerPlacement.LeftTop)
			{
				adornedElement.MaxWidth = right - parentLeft;
			}
		}

		/// <summary>
		/// Returns the child at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the child in the collection.</param>
		/// <returns>
		/// Returns the child at the specified index.
		/// </returns>
		protected override Visual GetVisualChild(int index) => this._VisualChildren[index];

		/// <summary>
		/// Gets a value which provides the resizing frame of the adorner.
		/// </summary>
		public Rect ResizingFrame { get; set; }

		/// <summary>
		/// Gets a value which indicates whether the adorner uses a resizing frame for further limitations.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="false"/>.
		/// </remarks>
		public bool UseResizingFrame { get; set; }

		/// <summary>
		/// Gets a value which indicates whether the adorner keeps the aspect ratio of the adorned element unchanged whilst resizing.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="true"/>.
		/// </remarks>
		public bool KeepAspectRatio { get; set; }

		/// <summary>
		/// Raises the <see cref="SizeChanged"/> event if not <see langword="null"/>.
		/// </summary>
		protected void InvokeSizeChangedEvent() => this.SizeChanged?.Invoke(this, new EventArgs());

		private void ResizingThumb_OnDragStarted(object sender, DragStartedEventArgs args) => this.DragStarted?.Invoke(this, args);

		private void ResizingThumb_OnDragDelta(object sender, DragDeltaEventArgs args)
		{
			if ((!(this.AdornedElement is FrameworkElement adornedElement)) || !(sender is Thumb thumb))
			{
				return;
			}
			// Limits are recalculated on every delta, before resizing, so MaxWidth and MaxHeight
			// follow the current position.
			this.EnforceSize(adornedElement);
			// The thumb's desired size acts as the smallest allowed width and height.
			this.ResizeAdornedElement(adornedElement, args.HorizontalChange, args.VerticalChange, thumb.DesiredSize.Width, thumb.DesiredSize.Height);
			this.InvokeSizeChangedEvent();
		}

		private void ResizingThumb_OnDragCompleted(object sender, DragCompletedEventArgs args) => this.DragCompleted?.Invoke(this, args);

		#endregion Methods
	}
}
