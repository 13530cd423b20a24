/*
 * Supplies matcap image sources: four fixed images loaded lazily from embedded resources, plus
 * generic matcaps built from a grayscale basis image. The first GetGenericMatCap call loads the
 * basis image, caches its pixels and stores it under Colors.Gray. Each new base color is then
 * toned pixel by pixel with ChangeColorTone and cached by color, so later calls with that color
 * reuse the same frozen bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    public static class UIMatCaps
    {
        /// <summary>
        /// Keyed by exact Color, alpha included; an entry is only ever added and never removed.
        /// </summary>
        private static readonly IDictionary<Color, BitmapSource> _GenericBasisMatCaps = new Dictionary<Color, BitmapSource>();

        private static readonly Vector4 _Black = new Vector4(0, 0, 0, 1);
        private static readonly Vector4 _White = new Vector4(1, 1, 1, 1);
        /// <summary>
        /// ChangeColorTone blends toward this gray where the basis pixel is transparent.
        /// </summary>
        private static readonly Vector4 _Gs105 = new Vector4(UIColors.GS_105.ScR, UIColors.GS_105.ScG, UIColors.GS_105.ScB, UIColors.GS_105.ScA);

        /// <summary>Creates a generic MatCap image source. Create a basis MatCaps image source (mostly gray tones) and overlays given base color to the image.</summary>
        public static ImageSource GetGenericMatCap(Color baseColor)
        {
            BitmapSource? basisMatCap = null;
            // Pixels are loaded only once; later calls take the basis bitmap from the Gray entry
            // instead.
            if (_BasisMatCapPixels == null)
            {
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Zenlelio.WELVIREL.UI.Windows.Internal.Resources.MatCaps.BasisMatCap.png");
                if (stream == null)
                    throw new Exception("Can not find BasisMatCap.png resource.");
                basisMatCap = BitmapFrame.Create(stream);
                basisMatCap.Freeze();

                _GenericBasisMatCaps[Colors.Gray] = basisMatCap;
                // One int per pixel with a stride of width × 4, which assumes 4 bytes per pixel in
                // the basis image.
                _BasisMatCapPixels = new int[basisMatCap.PixelWidth * basisMatCap.PixelHeight];
                basisMatCap.CopyPixels(_BasisMatCapPixels, basisMatCap.PixelWidth * 4, 0);
            }
            BitmapSource genericMatCap;
            // Colors.Gray hits the entry stored at load time, so Gray returns the untoned basis
            // image.
            if (_GenericBasisMatCaps.ContainsKey(baseColor))
                genericMatCap = _GenericBasisMatCaps[baseColor];
            else
            {
                // On calls after the first, the local variable is still null and the bitmap comes
                // from the cache.
                if (basisMatCap == null)
                    basisMatCap = _GenericBasisMatCaps[Colors.Gray];
                // Bytes are scaled into 0..1; for example, R = 128 gives about 0.502.
                var fBaseColor = new Vector4(baseColor.R / 255f, baseColor.G / 255f, baseColor.B / 255f, baseColor.A / 255f);

                var width = basisMatCap.PixelWidth;
                var height = basisMatCap.PixelHeight;
                // The new bitmap copies the basis image's DPI, pixel format and palette, so the
                // packed ints written below use the same layout.
                var wbmp = new WriteableBitmap(width, height, basisMatCap.DpiX, basisMatCap.DpiY, basisMatCap.Format, basisMatCap.Palette);
                var pix = new int[basisMatCap.PixelWidth * basisMatCap.PixelHeight];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var ixy = y * width + x;
                        // Each pixel is unpacked, retoned against the base color and the GS_105
                        // background, and then packed again.
                        pix[ixy] = Vector2Int(ChangeColorTone(Int2Vector(_BasisMatCapPixels![ixy]), fBaseColor, _Gs105));
                    }
                }
                // Written with the same stride as the CopyPixels call above.
                wbmp.WritePixels(new Int32Rect(0, 0, width, height), pix, basisMatCap.PixelWidth * 4, 0);
                wbmp.Freeze();
                // Frozen before it is cached, so the shared bitmap cannot change afterwards.
                genericMatCap = _GenericBasisMatCaps[baseColor] = wbmp;
            }
            return genericMatCap;
        }

        /// <summary>Change color tone on base color with a constant background color. Works with greyscaled images.</summary>
        private static Vector4 ChangeColorTone(Vector4 original, Vector4 baseColor, Vector4 background)
        {
            // The red channel serves as brightness, mapped from 0..1 onto 0..2.
            original.X *= 2f;
            // Example: red 0.25 doubles to 0.5, which is halfway from black to the base color. Red
            // 0.75 doubles to 1.5, which is halfway from the base color to white. The result is
            // then blended from the background by the pixel alpha, so alpha 0 gives the GS_105
            // gray.
            return Vector4.Lerp(background, original.X > 1f ? Vector4.Lerp(baseColor, _White, original.X - 1f) : Vector4.Lerp(_Black, baseColor, original.X), original.W);
        }

        /// <summary>
        /// Packs blue into the low byte, green into bits 8 to 15, red into bits 16 to 23 and alpha
        /// into the top byte. Example: (1, 0.5, 0, 1) gives 0xFFFF7F00, since 0.5 × 255 truncates
        /// to 127.
        /// </summary>
        private static int Vector2Int(Vector4 c) => (int)(c.Z * 255) | ((int)(c.Y * 255) << 8) | ((int)(c.X * 255) << 16) | ((int)(c.W * 255) << 24);

        /// <summary>
        /// Red comes from bits 16 to 23, blue from the low byte and alpha from the top byte, each
        /// divided by 255; ChangeColorTone reads only the X and W results.
        /// </summary>
        private static Vector4 Int2Vector(int ip) => new Vector4((ip >> 0x10 & 0xff) / 255f, (ip >> 0x09 & 0xff) / 255f, (ip >> 0x00 & 0xff) / 255f, (ip >> 0x18 & 0xff) / 255f);

        private static int[]? _BasisMatCapPixels = null;

        /// <summary>
        /// Lazy caches for the fixed matcaps; a null lookup result is not stored, so the resource
        /// is looked up again on the next access.
        /// </summary>
        private static ImageSource? _M01 = null;
        private static ImageSource? _M02 = null;
        private static ImageSource? _M03 = null;
        private static ImageSource? _M04 = null;

        /// <summary>Captures views from a Metropolitan system (White/Black/Vibrant Blue/Silver Grey)</summary>
        public static ImageSource m01 => _M01 ?? (_M01 = FindMatCaps(EUIMatCaps.m01));

        /// <summary>Can be used to simulate a plastic object (White/Black/Silver Grey/Venetian Blue/etc)</summary>
        public static ImageSource m02 => _M02 ?? (_M02 = FindMatCaps(EUIMatCaps.m02));

        /// <summary>Capture with reflecting surface in front of light source (White/Black/Silver Grey/Light Grey/etc)</summary>
        public static ImageSource m03 => _M03 ?? (_M03 = FindMatCaps(EUIMatCaps.m03));

        /// <summary>Generic soft glow in dark, and purple tinted in lit area (Lavanda/Black/Light Grey/White)</summary>
        public static ImageSource m04 => _M04 ?? (_M04 = FindMatCaps(EUIMatCaps.m04));

        /// <summary>
        /// Extension on the enum; any value other than m01 to m04 gives null.
        /// </summary>
        public static ImageSource? GetAsMatCaps(this EUIMatCaps matCap) => matCap switch
        {
            EUIMatCaps.m01 => m01,
            EUIMatCaps.m02 => m02,
            EUIMatCaps.m03 => m03,
            EUIMatCaps.m04 => m04,
            _ => null,
        };

        private static ImageSource? FindMatCaps(EUIMatCaps matCap)
        {
            // The resource name is built from the enum name, for example m02 gives
            // …Zui.MatCaps.m02.png. A missing resource gives a null source rather than an
            // exception.
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.MatCaps." + matCap.ToString() + ".png");
            var source = stream != null ? BitmapFrame.Create(stream) : null;
            source?.Freeze();
            return source;
        }
    }
}
