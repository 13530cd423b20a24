using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class UriExtensions
    {
        /// <summary>
        /// Size comparisons use this tolerance because the expected size is given as doubles while
        /// the pixel dimensions are integers.
        /// </summary>
        private const double MachineEpsilon = 2.220446049250313e-16;

        /// <summary>
        /// Indicates if an image contains an transparent pixel.
        /// </summary>
        /// <param name="value">The Uri of the image location.</param>
        /// <param name="expectedSize">An optional expected size of the image. If the size is not matching an ArgumentException will be thrown.</param>
        /// <returns>True if at least on pixel is transparent. Otherwise false.</returns>
        public static bool IsTransparentImage(this Uri value, Size? expectedSize = null)
        {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'BitmapSource' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            BitmapSource source = new BitmapImage(value);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'BitmapSource' is unsupported on: 'ios', 'maccatalyst', 'tvos'

            // Check if the pixel format has the alpha channel.
            if (source.Format != PixelFormats.Bgra32)
            {
                source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            }

            // Check if the size is identical with the expected one.
            if (expectedSize.HasValue)
            {
                // Compares against the pixel size, not the DPI-dependent size in
                // device-independent units.
                if (Math.Abs(expectedSize.Value.Width - source.PixelWidth) > MachineEpsilon ||
                    Math.Abs(expectedSize.Value.Height - source.PixelHeight) > MachineEpsilon)
                {
                    throw new ArgumentException($"The image has an invalid size of {source.PixelWidth} x {source.PixelHeight}." +
                                                $" But {expectedSize.Value.Width} x {expectedSize.Value.Height} was expected.");
                }
            }

            var resultColors = GetPixelColors(source);

            // Only fully transparent pixels count; a partly transparent pixel with alpha between 1
            // and 254 does not make this true.
            return resultColors.Any(p => p.Alpha == 0);
        }

        /// <summary>
        /// This utility method converts a BitmapSource into an array of colors (with care to the pixel format).
        /// </summary>
        /// <param name="source">The BitmapSource.</param>
        /// <returns>The array of colors.</returns>
        private static PixelColor[] GetPixelColors(BitmapSource source)
        {
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            // Bytes per row rounded up to whole bytes, e.g. 10 pixels at 32 bits give 40; no row
            // padding is added.
            int stride = source.PixelWidth * (source.Format.BitsPerPixel + 7) / 8;
            var bits = new byte[stride * source.PixelHeight];
            var colors = new PixelColor[width * height];
            source.CopyPixels(bits, stride, 0);
            int i = 0;
            for (int row = 0; row < height; row++)
            {
                int sourceIndex = row * stride;
                for (int col = 0; col < width; col++)
                {
                    // Assumes four bytes per pixel, which holds only because the caller converted
                    // the source to Bgra32.
                    int pixelIndex = sourceIndex + col * 4;
                    // In Bgra32 memory order the first byte is blue, so Red and Blue here hold
                    // swapped channels; only Alpha at offset 3 is read by the caller.
                    colors[i].Red = bits[pixelIndex];
                    colors[i].Green = bits[pixelIndex + 1];
                    colors[i].Blue = bits[pixelIndex + 2];
                    colors[i].Alpha = bits[pixelIndex + 3];
                    i++;
                }
            }
            return colors;
        }

        private struct PixelColor
        {
            // BGRA
            public byte Blue;

            public byte Green;

            public byte Red;

            public byte Alpha;
        }
    }
}
