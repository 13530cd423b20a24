using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class ImageSourceHelpers
    {
        public static BitmapSource GetAsBitmapSource(this UIElement element, Point startOffset, Point sizeOffset)
        {
            // A null element or one with zero render size, e.g. not yet laid out, yields null
            // instead of an empty bitmap.
            if (element != null && element.RenderSize.Width > 0 && element.RenderSize.Height > 0)
            {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'VisualBrush' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                var vb = new VisualBrush(element);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'VisualBrush' is unsupported on: 'ios', 'maccatalyst', 'tvos'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'DrawingVisual' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                var dv = new DrawingVisual();
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'DrawingVisual' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                var dc = dv.RenderOpen();
                // The rectangle spans from startOffset to the render size plus sizeOffset, so
                // sizeOffset enlarges or shrinks the captured area.
                dc.DrawRectangle(vb, null, new Rect(startOffset,
                    new Point(element.RenderSize.Width + sizeOffset.X, element.RenderSize.Height + sizeOffset.Y)));
                dc.Close();
                // The bitmap size is truncated to whole pixels, e.g. 100.7 wide becomes 100.
                return GetAsBitmapSource(dv, (int)(element.RenderSize.Width + sizeOffset.X),
                    (int)(element.RenderSize.Height + sizeOffset.Y));
            }

            return null;
        }

        public static BitmapSource GetAsBitmapSource(this UIElement element)
        {
            return GetAsBitmapSource(element, new Point(0, 0), new Point(0, 0));
        }

        public static BitmapSource GetAsBitmapSource(this Visual visual, int width, int height)
        {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'RenderTargetBitmap' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            // Rendered at 96 DPI so one device-independent unit maps to one pixel.
            var rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'RenderTargetBitmap' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            rtb.Render(visual);
            // Frozen so the bitmap can be shared across threads and is no longer mutable.
            rtb.Freeze();
            return rtb;
        }

        /// <summary>
        /// This method always measures and arranges the provided UI element so that is ready for drawing<br/>
        /// and does not need the surrounding structure.
        /// </summary>
        /// <param name="element">The UI element to render.</param>
        /// <returns>The forced rendered <see cref="Viewbox"/></returns>
        public static UIElement ForceRender(this UIElement element)
        {
            // The control will be wrapped into another one to correctly resize and draw it
            var viewBox = new Viewbox { Child = element };

            // The wrapper is measured and arranged at the element's current render size (callers
            // set it first), and scales the element, which the Viewbox lays out at its own
            // desired size, to fit it.
            viewBox.Measure(element.RenderSize);
            viewBox.Arrange(new Rect(0, 0, element.RenderSize.Width, element.RenderSize.Height));
            viewBox.UpdateLayout();

            return viewBox;
        }

        public static BitmapSource CutOut(this BitmapSource src, Rect rect)
        {
            int iLeft = (int)Math.Max(rect.Left, 0);
            int iTop = (int)Math.Max(rect.Top, 0);
            int iWidth = (int)Math.Max(rect.Width, 0);
            int iHeight = (int)Math.Max(rect.Height, 0);

            // A rectangle that runs past the right edge falls back to the full width rather than
            // being clipped.
            if (iLeft + iWidth > src.PixelWidth)
            {
                iLeft = 0;
                iWidth = src.PixelWidth;
            }
            // A rectangle that runs past the bottom edge likewise falls back to the full height.
            if (iTop + iHeight > src.PixelHeight)
            {
                iTop = 0;
                iHeight = src.PixelHeight;
            }

            if (iWidth > 0 && iHeight > 0)
            {
                // Only a region that covers the whole source returns the source unchanged.
                if (iLeft != 0 || iTop != 0 || iWidth != src.PixelWidth || iHeight != src.PixelHeight)
                {
                    // Assumes whole-byte pixel formats; e.g. 50 pixels at 32 bits give a stride of
                    // 200.
                    var stride = iWidth * src.Format.BitsPerPixel / 8;
                    var buffer = new byte[stride * iHeight];
                    src.CopyPixels(new Int32Rect(iLeft, iTop, iWidth, iHeight), buffer, stride, 0);
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'WriteableBitmap' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                    var tempBitmap = new WriteableBitmap(iWidth, iHeight, src.DpiX, src.DpiY, src.Format, src.Palette);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'WriteableBitmap' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                    tempBitmap.WritePixels(new Int32Rect(0, 0, iWidth, iHeight), buffer, stride, 0);
                    tempBitmap.Freeze();
                    src = tempBitmap;
                }
            }

            return src;
        }
    }
}
