using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Converts between device pixels and device-independent (logical) units.
    /// </summary>
    internal static class DpiHelper
    {
        /// <summary>
        /// DPI scale of the monitor the visual is shown on.
        /// </summary>
        public static DpiScale GetDpi(Visual visual)
        {
            return VisualTreeHelper.GetDpi(visual);
        }

        /// <summary>
        /// Example: 150 device pixels at a scale of 1.5 give 100 logical units.
        /// </summary>
        public static Point DevicePixelsToLogical(Point devicePoint, double dpiScaleX, double dpiScaleY)
        {
            return new Point(devicePoint.X / dpiScaleX, devicePoint.Y / dpiScaleY);
        }

        public static Rect DeviceRectToLogical(Rect deviceRectangle, double dpiScaleX, double dpiScaleY)
        {
            Point topLeft = DevicePixelsToLogical(new Point(deviceRectangle.Left, deviceRectangle.Top), dpiScaleX, dpiScaleY);
            Point bottomRight = DevicePixelsToLogical(new Point(deviceRectangle.Right, deviceRectangle.Bottom), dpiScaleX, dpiScaleY);
            return new Rect(topLeft, bottomRight);
        }
    }
}
