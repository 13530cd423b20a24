/*
 * Computes a single custom popup placement from the popup and target sizes and a chosen vertical
 * and horizontal alignment. SetPopupPlacement asks the two private offset helpers for an X and a
 * Y, each measured from the target's top-left corner, and wraps the point in a one-element array
 * of the kind a popup's custom placement callback returns. The nested enums select the alignment
 * on each axis, and Relative on either axis gives an offset of zero.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class PopupPlacementHelper
    {
        /// <summary>
        /// Sets the popup placement.
        /// </summary>
        public static CustomPopupPlacement[] SetPopupPlacement(Size popupSize, Size targetSize, VerticalPlacement verticalPlacement, HorizontalPlacement horizontalPlacement)
        {
            double verticalOffset = GetVerticalOffset(popupSize, targetSize, verticalPlacement);
            double horizontalOffset = GetHorizontalOffset(popupSize, targetSize, horizontalPlacement);

            // PopupPrimaryAxis.Horizontal tells the popup to shift along the horizontal axis when
            // the screen edge obstructs it; with only one candidate in the array there is no
            // alternate placement to fall back to.
            var placement = new CustomPopupPlacement(new Point() { X = horizontalOffset, Y = verticalOffset }, PopupPrimaryAxis.Horizontal);
            return new[] { placement };
        }

        /// <summary>
        /// Gets the vertical offset.
        /// </summary>
        /// <param name="popupSize">Size of the popup.</param>
        /// <param name="targetSize">Size of the target.</param>
        /// <param name="verticalPlacement">The vertical placement.</param>
        private static double GetVerticalOffset(Size popupSize, Size targetSize, VerticalPlacement verticalPlacement)
        {
            switch (verticalPlacement)
            {
                case VerticalPlacement.Top:
                    // A negative popup height puts the popup's bottom edge on the target's top
                    // edge.
                    return -popupSize.Height;
                case VerticalPlacement.Bottom:
                    return targetSize.Height;
                case VerticalPlacement.Center:
                    // Centers the popup on the target: a target 100 high and a popup 40 high give
                    // (100 - 40) * 0.5 = 30, and a popup taller than the target gets a negative
                    // offset so it overhangs equally on both sides.
                    return (targetSize.Height - popupSize.Height) * 0.5;
                default:
                    return 0; ////VerticalPlacement.Relative
            }
        }

        /// <summary>
        /// Gets the horizontal offset.
        /// </summary>
        /// <param name="popupSize">Size of the popup.</param>
        /// <param name="targetSize">Size of the target.</param>
        /// <param name="horizontalPlacement">The horizontal placement.</param>
        private static double GetHorizontalOffset(Size popupSize, Size targetSize, HorizontalPlacement horizontalPlacement)
        {
            switch (horizontalPlacement)
            {
                case HorizontalPlacement.Left:
                    // A negative popup width puts the popup entirely to the left of the target,
                    // its right edge touching the target's left edge.
                    return -popupSize.Width;
                case HorizontalPlacement.Right:
                    return targetSize.Width;
                case HorizontalPlacement.Center:
                    return (targetSize.Width - popupSize.Width) * 0.5;
                default:
                    return 0; //// HorizontalPlacement.Relative
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum VerticalPlacement
        {
            Top,
            Bottom,
            Center,
            Relative
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum HorizontalPlacement
        {
            Left,
            Right,
            Center,
            Relative
        }
    }
}
