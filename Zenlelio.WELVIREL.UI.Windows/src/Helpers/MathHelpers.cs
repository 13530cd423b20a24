/*
 * Converts points between screen coordinates and a viewport whose origin is its center, and
 * combines hash codes.
 */
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class MathHelpers
    {
        /// <summary>
        /// For width 200 and height 100, screen (150, 50) becomes (50, 0).
        /// </summary>
        internal static Point ScreenToViewportCoordinates(Point pt, double viewportWidth, double viewportHeight)
        {
            return new Point(pt.X - .5 * viewportWidth, pt.Y - .5 * viewportHeight);
        }

        internal static Point ViewportToScreenCoordinates(Point pt, double viewportWidth, double viewportHeight)
        {
            return new Point(.5 * viewportWidth + pt.X, .5 * viewportHeight + pt.Y);
        }

        internal static Point GetViewportCenter(double viewportWidth, double viewportHeight)
        {
            return new Point(.5 * viewportWidth, .5 * viewportHeight);
        }

        /// <summary>
        /// Starts at 17 and folds in each non-null item as hash * 31 plus its hash code. Nulls are
        /// skipped, so (null, a) hashes the same as (a).
        /// </summary>
        internal static int HashValues(params object[] items)
        {
            int hash = 17;
            foreach (var item in items)
            {
                if (item != null)
                {
                    hash = hash * 31 + item.GetHashCode();
                }
            }

            return hash;
        }
    }
}
