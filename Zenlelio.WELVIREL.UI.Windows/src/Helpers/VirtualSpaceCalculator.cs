/*
 * Builds a VirtualSpace from container and content sizes by working out the range a content
 * position may take and the matching range of centre-based offsets. The base ranges let content
 * larger than the container shift until its far edge reaches the container's edge, and let smaller
 * content move only within the container. ExtendedViewPort widens both ranges by up to half the
 * container on each side. ViewPort keeps them as they are, and any other mode makes them nearly
 * unbounded.
 */
using System;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class VirtualSpaceCalculator
    {
        public static VirtualSpace CalculateVirtualSpace(Size containerSize, Size contentSize, EUIVirtualSpace virtualSpace)
        {
            // Positive when the content is larger than the container on that axis, negative when
            // it is smaller.
            var availableWidth = contentSize.Width - containerSize.Width;
            var availableHeight = contentSize.Height - containerSize.Height;
            var availableHalfWidth = availableWidth / 2;
            var availableHalfHeight = availableHeight / 2;

            // For container width 200 and content 400, available is 200 and positions run from
            // -200 to 0. Content 100 instead gives available -100 and positions from 0 to 100.
            Point minPosition = CalculateViewPortStartPoint(availableWidth, availableHeight);
            Point maxPosition = CalculateViewPortEndPoint(availableWidth, availableHeight);
            double additionalWidth = contentSize.Width;
            double additionalHeight = contentSize.Height;
            // For the same 400-in-200 case, offsets run from -100 to 100, which ToPosition maps
            // back to positions -200 and 0.
            Point minOffset = CalculateOffsetStartPoint(containerSize, contentSize, availableHalfWidth, availableHalfHeight);
            Point maxOffset = CalculateOffsetEndPoint(containerSize, contentSize, availableHalfWidth, availableHalfHeight);

            switch (virtualSpace)
            {
                case EUIVirtualSpace.ExtendedViewPort:
                    ExtendViewPortStartPoint(ref minPosition, containerSize, contentSize);
                    ExtendViewPortEndPoint(ref maxPosition, containerSize, contentSize);
                    ExtendOffsetStartPoint(ref minOffset, containerSize, contentSize);
                    ExtendOffsetEndPoint(ref maxOffset, containerSize, contentSize);
                    break;
                case EUIVirtualSpace.ViewPort:
                    break;
                default:
                    // Half the double range keeps maxPosition minus minPosition at Double.MaxValue
                    // instead of overflowing to infinity. The additional size is zeroed so the
                    // virtual size stays finite too.
                    minPosition.X = Double.MinValue / 2;
                    minPosition.Y = Double.MinValue / 2;
                    maxPosition.X = Double.MaxValue / 2;
                    maxPosition.Y = Double.MaxValue / 2;
                    additionalWidth = 0;
                    additionalHeight = 0;
                    minOffset.X = minPosition.X;
                    minOffset.Y = minPosition.Y;
                    maxOffset.X = maxPosition.X;
                    maxOffset.Y = maxPosition.Y;
                    break;
            }
            // Virtual size is the position span plus the content size; 400-in-200 under ViewPort
            // gives 0 - (-200) + 400 = 600.
            return new VirtualSpace(new Size(maxPosition.X - minPosition.X + additionalWidth, maxPosition.Y - minPosition.Y + additionalHeight), contentSize, containerSize, minPosition, maxPosition, minOffset, maxOffset);
        }

        /// <summary>
        /// The lower bound is the negated available size when the content is larger, otherwise 0.
        /// </summary>
        private static Point CalculateViewPortStartPoint(double availableWidth, double availableHeight)
        {
            var startX = Math.Min(0, -availableWidth);
            var startY = Math.Min(0, -availableHeight);
            return new Point(startX, startY);
        }
        /// <summary>
        /// Moves the start back by half the container, capped at content minus half the container.
        /// For 400-in-200 this is min(100, 300) = 100, moving the start from -200 to -300. Nothing
        /// changes when the content is at most half the container.
        /// </summary>
        private static void ExtendViewPortStartPoint(ref Point startPoint, Size containerSize, Size contentSize)
        {
            var availableSize = new Size(containerSize.Width / 2, containerSize.Height / 2);
            startPoint.X -= availableSize.Width < contentSize.Width ? Math.Min(availableSize.Width, contentSize.Width - availableSize.Width) : 0;
            startPoint.Y -= availableSize.Height < contentSize.Height ? Math.Min(availableSize.Height, contentSize.Height - availableSize.Height) : 0;
        }
        /// <summary>
        /// The upper bound is 0 when the content is larger, otherwise the free space, e.g. 100 for
        /// content 100 in a container of 200.
        /// </summary>
        private static Point CalculateViewPortEndPoint(double availableWidth, double availableHeight)
        {
            var endX = Math.Max(-availableWidth, 0);
            var endY = Math.Max(-availableHeight, 0);
            return new Point(endX, endY);
        }
        /// <summary>
        /// Mirror of ExtendViewPortStartPoint, moving the end forward by the same capped amount.
        /// </summary>
        private static void ExtendViewPortEndPoint(ref Point endPoint, Size containerSize, Size contentSize)
        {
            var availableSize = new Size(containerSize.Width / 2, containerSize.Height / 2);
            endPoint.X += availableSize.Width < contentSize.Width ? Math.Min(availableSize.Width, contentSize.Width - availableSize.Width) : 0;
            endPoint.Y += availableSize.Height < contentSize.Height ? Math.Min(availableSize.Height, contentSize.Height - availableSize.Height) : 0;
        }
        /// <summary>
        /// When half the container is smaller than the whole content, the start is the smaller of
        /// minus half the available size and the half-size difference; content 150 in 200 gives
        /// min(25, -25) = -25. Otherwise it is minus half the free space, so content 80 in 200
        /// gives -(100 - 40) = -60.
        /// </summary>
        private static Point CalculateOffsetStartPoint(Size containerSize, Size contentSize, double availableHalfWidth, double availableHalfHeight)
        {
            var containerHalfSize = new Size(containerSize.Width / 2, containerSize.Height / 2);
            var contentHalfSize = new Size(contentSize.Width / 2, contentSize.Height / 2);
            var startX = containerHalfSize.Width < contentSize.Width ? Math.Min(-availableHalfWidth, contentHalfSize.Width - containerHalfSize.Width) : -(containerHalfSize.Width - contentHalfSize.Width);
            var startY = containerHalfSize.Height < contentSize.Height ? Math.Min(-availableHalfHeight, contentHalfSize.Height - containerHalfSize.Height) : -(containerHalfSize.Height - contentHalfSize.Height);
            return new Point(startX, startY);
        }
        /// <summary>
        /// Unlike the position extension, the offset start moves by a full half container with no
        /// cap, e.g. from -100 to -200 for 400 in 200.
        /// </summary>
        private static void ExtendOffsetStartPoint(ref Point offsetStartPoint, Size containerSize, Size contentSize)
        {
            var availableSize = new Size(containerSize.Width / 2, containerSize.Height / 2);
            offsetStartPoint.X -= availableSize.Width < contentSize.Width ? availableSize.Width : 0;
            offsetStartPoint.Y -= availableSize.Height < contentSize.Height ? availableSize.Height : 0;
        }
        /// <summary>
        /// Same case split as the start but taking the larger value; content 150 in 200 gives
        /// max(25, -25) = 25, and content 80 in 200 gives 100 - 40 = 60.
        /// </summary>
        private static Point CalculateOffsetEndPoint(Size containerSize, Size contentSize, double availableHalfWidth, double availableHalfHeight)
        {
            var containerHalfSize = new Size(containerSize.Width / 2, containerSize.Height / 2);
            var contentHalfSize = new Size(contentSize.Width / 2, contentSize.Height / 2);
            var endX = containerHalfSize.Width < contentSize.Width ? Math.Max(-availableHalfWidth, contentHalfSize.Width - containerHalfSize.Width) : containerHalfSize.Width - contentHalfSize.Width;
            var endY = containerHalfSize.Height < contentSize.Height ? Math.Max(-availableHalfHeight, contentHalfSize.Height - containerHalfSize.Height) : containerHalfSize.Height - contentHalfSize.Height;
            return new Point(endX, endY);
        }
        /// <summary>
        /// Moves the end forward by half the container whenever that half is smaller than the
        /// content.
        /// </summary>
        private static void ExtendOffsetEndPoint(ref Point offsetEndPoint, Size containerSize, Size contentSize)
        {
            var availableSize = new Size(containerSize.Width / 2, containerSize.Height / 2);
            offsetEndPoint.X += availableSize.Width < contentSize.Width ? availableSize.Width : 0;
            offsetEndPoint.Y += availableSize.Height < contentSize.Height ? availableSize.Height : 0;
        }
    }
}
