/*
 * Holds fixed bounds for one container and content pair, as built by VirtualSpaceCalculator, and
 * converts between a content position and a centre-based offset. Both conversions clamp their
 * result to the matching range, so out-of-range input is pulled to the nearest bound.
 */
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal sealed class VirtualSpace
    {
        public VirtualSpace(Size virtualSize, Size contentSize, Size containerSize, Point minPosition, Point maxPosition, Point minOffset, Point maxOffset)
        {
            this.VirtualSize = virtualSize;
            this.ContentSize = contentSize;
            this.ContainerSize = containerSize;
            this.MinPosition = minPosition;
            this.MaxPosition = maxPosition;
            this.MinOffset = minOffset;
            this.MaxOffset = maxOffset;
        }

        public Point EnsurePointIsInVirtualSpace(Point currentPosition)
        {
            return MakeSurePointIsInVirtualSpace(currentPosition, MinPosition, MaxPosition);
        }
        public Point EnsureOffsetIsInVirtualSpace(Point offset)
        {
            return MakeSurePointIsInVirtualSpace(offset, MinOffset, MaxOffset);
        }

        /// <summary>
        /// Offset is position plus half the content minus half the container. For example, content
        /// width 400, container 200 and position -200 give -200 + 200 - 100 = -100, which is then
        /// clamped to MinOffset..MaxOffset.
        /// </summary>
        public Point ToOffset(Point position)
        {
            var offsetX = position.X + ContentSize.Width / 2 - ContainerSize.Width / 2;
            var offsetY = position.Y + ContentSize.Height / 2 - ContainerSize.Height / 2;
            return EnsureOffsetIsInVirtualSpace(new Point(offsetX, offsetY));
        }
        /// <summary>
        /// Inverse of ToOffset, clamped to the position range; a value clamped in ToOffset does not
        /// round-trip to its original position.
        /// </summary>
        public Point ToPosition(Point offset)
        {
            var positionX = offset.X - ContentSize.Width / 2 + ContainerSize.Width / 2;
            var positionY = offset.Y - ContentSize.Height / 2 + ContainerSize.Height / 2;
            return EnsurePointIsInVirtualSpace(new Point(positionX, positionY));
        }

        /// <summary>
        /// Each axis is clamped independently. NaN fails both comparisons and becomes 0 without a
        /// range check. An infinity meets the min or max branch first, so the infinity branches
        /// apply only when that bound is itself infinite.
        /// </summary>
        private static Point MakeSurePointIsInVirtualSpace(Point point, Point min, Point max)
        {
            double x = point.X;
            double y = point.Y;

            if (x < min.X)
            {
                x = min.X;
            }
            else if (x > max.X)
            {
                x = max.X;
            }
            else if (double.IsNaN(x))
            {
                x = 0;
            }
            else if (double.IsNegativeInfinity(x))
            {
                x = double.MinValue;
            }
            else if (double.IsPositiveInfinity(x))
            {
                x = double.MaxValue;
            }

            if (y < min.Y)
            {
                y = min.Y;
            }
            else if (y > max.Y)
            {
                y = max.Y;
            }
            else if (double.IsNaN(y))
            {
                y = 0;
            }
            else if (double.IsNegativeInfinity(y))
            {
                y = double.MinValue;
            }
            else if (double.IsPositiveInfinity(y))
            {
                y = double.MaxValue;
            }

            return new Point(x, y);
        }

        public Size VirtualSize { get; }
        public Size ContainerSize { get; }
        public Size ContentSize { get; }
        public Point MinPosition { get; }
        public Point MaxPosition { get; }
        public Point MinOffset { get; }
        public Point MaxOffset { get; }
    }
}
