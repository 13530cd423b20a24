/*
 * Converts a device-independent length to physical pixels using the DPI scale where the visual is
 * shown, e.g. 100 at 1.5 scale gives 150.
 */
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class ScaleHelper
    {
        public static double ScaleXValue(Visual targetSource, double value)
        {
            var dpiInfo = VisualTreeHelper.GetDpi(targetSource);
            return value * dpiInfo.DpiScaleX;
        } 
        
        public static double ScaleYValue(Visual targetSource, double value)
        {
            var dpiInfo = VisualTreeHelper.GetDpi(targetSource);
            return value * dpiInfo.DpiScaleY;
        }
    }
}
