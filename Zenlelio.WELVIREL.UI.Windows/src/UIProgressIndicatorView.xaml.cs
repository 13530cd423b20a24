using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interaction logic for UIProgressIndicatorView.xaml
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public partial class UIProgressIndicatorView : UIUserControl, IPanTargetContainer
    {
        #region fields

        /// <summary>
        /// Stays null until the first size change finds a hosting UIWindow, so panning is never
        /// wired up when the view sits in any other window type.
        /// </summary>
        private PanHelper _PanHelper;

        #endregion fields

        #region constructor

        public UIProgressIndicatorView()
        {
            this.InitializeComponent();

            // Centering needs real ActualWidth and ActualHeight values, which are zero until the
            // first layout pass, so positioning waits for the first size change.
            this.SizeChanged += this.OnInitialSizeChanged;
        }

        #endregion constructor

        #region overriden

        /// <summary>
        /// On initial size changed.
        /// </summary>
        /// <param name="sender">The object which invoked this event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnInitialSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // remove event again, so we don't fire this event again by accident
            this.SizeChanged -= this.OnInitialSizeChanged;

            // try to find window
            if (Window.GetWindow(this) is UIWindow window)
            {
                // Centers the content, e.g. a 400-wide container and a 100-wide indicator give
                // Left = 200 - 50 = 150; the same rule applies to Top.
                this.PannedContent.SetValue(Canvas.LeftProperty, (this.Container.ActualWidth / 2.0d) - (this.PannedContent.ActualWidth / 2.0d));
                this.PannedContent.SetValue(Canvas.TopProperty, (this.Container.ActualHeight / 2.0d) - (this.PannedContent.ActualHeight / 2.0d));

                // register on the size changed after the initial call to make sure the pan map will be always visible
                this.SizeChanged += this.OnSizeChanged;

                // Create a pan helper for moving the window around
                _PanHelper = new PanHelper(this, window, window) { IsPanAllowed = true };
            }
        }

        /// <summary>
        /// This method is called when the size of this view is changed.
        /// </summary>
        /// <param name="sender">The object which invoked this event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-clamps the current position on every resize so that shrinking the view cannot
            // leave the indicator outside the visible area.
            this.UpdatePosition(new Point((double)this.PannedContent.GetValue(Canvas.LeftProperty), (double)this.PannedContent.GetValue(Canvas.TopProperty)));
        }

        /// <summary>
        /// This method updates the position of the panned content.
        /// </summary>
        /// <param name="position">The new position to set.</param>
        private void UpdatePosition(Point position)
        {
            // The allowed area is computed from the current container and content sizes on each
            // call, so it follows both resizes and changes to the indicator's own size.
            VirtualSpace virtualSpace = VirtualSpaceCalculator.CalculateVirtualSpace(new Size(this.Container.ActualWidth, this.Container.ActualHeight), new Size(this.PannedContent.ActualWidth, this.PannedContent.ActualHeight), EUIVirtualSpace.ViewPort);

            // Dragging and resizing both pass through this clamp, so Canvas.Left and Canvas.Top
            // only ever receive positions that lie inside the view port.
            Point newPosition = virtualSpace.EnsurePointIsInVirtualSpace(position);
            this.PannedContent.SetValue(Canvas.LeftProperty, newPosition.X);
            this.PannedContent.SetValue(Canvas.TopProperty, newPosition.Y);
        }

        #endregion overriden

        #region IPanTargetContainer implementation

        /// <summary>
        /// Gets a value if a panning can be done or not.
        /// </summary>
        bool IPanTargetContainer.IsPanningPossible
        {
            // Panning is allowed only while the view is enabled and the mouse is over it, so drags
            // that start elsewhere in the window do not move the indicator.
            get { return this.IsEnabled && this.IsMouseOver; }
        }

        /// <summary>
        /// Moves the panned content by the specified distance.
        /// </summary>
        /// <param name="distance">The distance to move the panned content.</param>
        void IPanTargetContainer.Move(Vector distance)
        {
            // The distance is added to the current Canvas offsets and the result is then clamped,
            // so a large drag stops at the edge and does not carry over.
            this.UpdatePosition(new Point((double)this.PannedContent.GetValue(Canvas.LeftProperty) + distance.X, (double)this.PannedContent.GetValue(Canvas.TopProperty) + distance.Y));
        }

        /// <summary>
        /// Gets the current position of the mouse cursor.
        /// </summary>
        /// <param name="e">The mouse event arguments.</param>
        /// <returns>The position of the mouse cursor.</returns>
        Point IPanTargetContainer.GetPosition(MouseEventArgs e)
        {
            // Positions are taken relative to this view, the same space as the Canvas offsets that
            // Move changes.
            return e.GetPosition(this);
        }

        #endregion IPanTargetContainer implementation
    }
}
