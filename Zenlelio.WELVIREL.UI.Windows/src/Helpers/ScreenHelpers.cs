/*
 * Moves a window rectangle so that part or all of it stays inside the virtual screen that spans
 * all monitors, keeping its size.
 */
using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static  class ScreenHelpers
    {
        public static Rect ValidateWindowRectangle(Rect rectangleWindow)
        {
            return ValidateWindowRectangle(rectangleWindow, -1);
        }

        public static Rect ValidateWindowRectangle(Rect rectangleWindow, double minVisible)
        {
            double minWidth;
            double minHeight;
            // A negative minVisible requires the whole window on screen; otherwise at most
            // minVisible pixels per axis must stay visible.
            if (minVisible < 0)
            {
                minWidth = rectangleWindow.Width;
                minHeight = rectangleWindow.Height;
            }
            else
            {
                minWidth = Math.Min(minVisible, rectangleWindow.Width);
                minHeight = Math.Min(minVisible, rectangleWindow.Height);
            }

            var screenWidth = SystemParameters.VirtualScreenWidth;
            var screenHeight = SystemParameters.VirtualScreenHeight;
            var screenLeft = SystemParameters.VirtualScreenLeft;
            var screenTop = SystemParameters.VirtualScreenTop;

            var minLeft = screenLeft + minWidth;
            var minTop = screenTop + minHeight;
            var maxLeft = screenLeft + screenWidth - minWidth;
            var maxTop = screenTop + screenHeight - minHeight;

            var left = rectangleWindow.Left;
            var top = rectangleWindow.Top;

            // Example with a screen from 0 to 1920, width 800 and minVisible 100: left -750 puts
            // the right edge at 50 < 100, so left becomes -700; left 1900 exceeds 1820 and becomes
            // 1820.
            if (rectangleWindow.Bottom < minTop)
            {
                top = minTop - rectangleWindow.Height;
            }
            if (rectangleWindow.Right < minLeft)
            {
                left = minLeft - rectangleWindow.Width;
            }

            // These limits are checked after the near-edge ones, so when the window can't meet
            // both, the far-edge limit wins.
            if (top > maxTop)
            {
                top = maxTop;
            }
            if (left > maxLeft)
            {
                left = maxLeft;
            }

            // When neither coordinate moved beyond a tiny tolerance, the input is returned
            // unchanged.
            if (Math.Abs(top - rectangleWindow.Top) < 2.220446049250313e-16 && Math.Abs(left - rectangleWindow.Left) < 2.220446049250313e-16)
            {
                return rectangleWindow;
            }

            rectangleWindow.Offset(left - rectangleWindow.Left, top - rectangleWindow.Top);
            return rectangleWindow;
        }
    }
}
