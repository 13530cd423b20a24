// Stand-in for SVGImage.SVG.SVG of the outside SVGImage library (the parsed SVG document), which no
// registry serves. It reads only the size (width, height) and the viewBox of the root element.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace SVGImage.SVG
{
    public class SVG
    {
        public SVG(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            var viewBox = ParseNumbers(root?.Attribute("viewBox")?.Value);
            if (viewBox != null && viewBox.Length == 4)
            {
                ViewBox = new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]);
            }

            var width = ParseLength(root?.Attribute("width")?.Value) ?? ViewBox?.Width ?? 0;
            var height = ParseLength(root?.Attribute("height")?.Value) ?? ViewBox?.Height ?? 0;
            Size = new Size(width, height);
        }

        /// <summary>Width and height of the root element (the viewBox size where they are missing).</summary>
        public Size Size { get; }

        /// <summary>The root's viewBox, or null.</summary>
        public Rect? ViewBox { get; }

        private static double? ParseLength(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var number = new string(value.Trim().TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : null;
        }

        private static double[] ParseNumbers(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var parts = value.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            var numbers = parts.Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? (double?)n : null).ToArray();
            return numbers.All(n => n.HasValue) ? numbers.Select(n => n.Value).ToArray() : null;
        }
    }
}
