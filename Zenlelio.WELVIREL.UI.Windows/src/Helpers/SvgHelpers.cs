/*
 * Builds SVG markup text from WPF geometry, brushes and transforms, as string extension methods. A
 * caller writes path elements with StreamGeometryToSvgPathStr and gradient definitions with
 * LayersToSvgDefsStr, whose keys become fill or stroke values through DefsIdToSvgUrlStr.
 * TransformGroupToSvgTransformStr wraps that content in nested group tags, and CreateSvgStr wraps
 * everything in the root element. Numbers are written with invariant culture and two decimals, so
 * the output is the same in every locale. Attributes are built with single quotes, and
 * CreateSvgStr turns them all into double quotes at the end.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class SvgHelpers
    {
        /// <summary>
        /// Size gives whole-pixel width and height, and bounds give the viewBox. For example,
        /// Size(10.6, 20) and Rect(0, 0, 10.5, 20) give width 11, height 20 and viewBox '0.00 0.00
        /// 10.50 20.00'.
        /// </summary>
        public static string CreateSvgStr(this string content, Size size, Rect bounds)
        {
            var result =
                $"<svg xmlns='http://www.w3.org/2000/svg' width='{(int) Math.Round(size.Width)}' height='{(int) Math.Round(size.Height)}' viewBox='{string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", bounds.X)} {string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", bounds.Y)} {string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", bounds.Width)} {string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", bounds.Height)}'>" + Environment.NewLine +
                content +
                "</svg>";
            // Every single quote in the result becomes a double quote, including those inside
            // content, so attribute values in content must not hold a literal single quote.
            return result.Replace("'", "\"", StringComparison.InvariantCulture);
        }

        public static string StreamGeometryToSvgPathStr(this string indent, StreamGeometry geometry, string fill = null, string stroke = null, double strokeWidth = Double.NaN)
        {
            if (geometry == null)
                return string.Empty;

            var data = geometry.ToString(CultureInfo.InvariantCulture).Trim();
            // WPF path markup begins with an F1 token for the nonzero fill rule, and SVG path data
            // has no such token, so it is cut off. The comparison ignores case.
            if (data.StartsWith("F1", true, CultureInfo.InvariantCulture))
                data = data.Substring(2).Trim();

            // A geometry with no figures yields no element at all rather than an empty path.
            if (string.IsNullOrWhiteSpace(data))
                return string.Empty;

            var fillStr = string.IsNullOrWhiteSpace(fill) ? string.Empty : $"fill='{fill}' ";
            var strokeStr = string.IsNullOrWhiteSpace(stroke) ? string.Empty : $"stroke='{stroke}' ";
            // A stroke width is written only together with a stroke, and never for the default
            // NaN.
            var strokeWidthStr = string.IsNullOrWhiteSpace(stroke) || double.IsNaN(strokeWidth) ? string.Empty : $"stroke-width='{string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", strokeWidth)}' ";
            return $"{indent}<path {fillStr}{strokeStr}{strokeWidthStr}d='{data}'/>" + Environment.NewLine;
        }

        // URL reference to an SVG `def` element
        public static string DefsIdToSvgUrlStr(this string id)
        {
            // A blank id gives null, which the optional fill and stroke parameters treat as
            // omitted.
            return !string.IsNullOrWhiteSpace(id) ? $"url(#{id})" : null;
        }

        public static string LayersToSvgDefsStr(this string indent, System.Collections.Generic.IReadOnlyDictionary<string, Brush> brushes)
        {
            // Each non-null brush becomes one gradient definition whose id is its dictionary key.
            // The dynamic cast picks the BrushToSvgBrushStr overload by runtime type, and
            // overloads exist only for solid, linear-gradient and radial-gradient brushes.
            return brushes.Aggregate(indent + "<defs>" + Environment.NewLine,
                       (str, pair) => pair.Value != null ? str + BrushToSvgBrushStr(indent + "  ", pair.Key, (dynamic) pair.Value) : str)
                   + indent + "</defs>" + Environment.NewLine;
        }

        /// <summary>
        /// A TransformGroup emits its children last first, so the last child is the outermost
        /// group. Inner SVG groups apply first, which matches WPF applying children in order. For
        /// example, [Scale(2), Translate(10,0)] puts translate outside scale, and x=1 becomes 12 in
        /// both. Each nesting depth repeats indent once more. An empty group writes no tags, only
        /// content.
        /// </summary>
        public static string TransformGroupToSvgTransformStr(this string indent, Transform transform, string content)
        {
            var str = string.Empty;
            if (transform is TransformGroup group)
            {
                var transforms = group.Children.ToList();

                var i = group.Children.Count - 1;
                var depth = 0;
                while (i > -1)
                {
                    var current = transforms[i];
                    str += TransformToSvgTransformStr(string.Concat(Enumerable.Repeat(indent, depth)), current);
                    i--;
                    depth++;
                }

                // Closing tags run from the deepest level outward, so each one gets the same
                // indent as its opening tag.
                str += content;

                // `Group Definition` closing tags
                for (var l = group.Children.Count - 1; l > -1; l--)
                    str += string.Concat(Enumerable.Repeat(indent, l)) + "</g>" + Environment.NewLine;
            }
            else
            {
                // A single transform, or null, always yields exactly one group around content.
                str += TransformToSvgTransformStr(indent, transform);
                str += content;
                // `Group Definition` closing tag
                str += indent + "</g>" + Environment.NewLine;
            }

            return str;
        }

        #region Helpers

        /// <summary>
        /// A solid colour is written as a two-stop linear gradient of one colour, so it can be
        /// referenced through url() like the real gradients.
        /// </summary>
        private static string BrushToSvgBrushStr(string indent, string key, SolidColorBrush brush)
        {
            return indent + "<linearGradient id='" + key + "'>" + Environment.NewLine
                + StopDefinitionToSvgStopStr(indent + "  ", 0.0D, brush.Color)
                + StopDefinitionToSvgStopStr(indent + "  ", 1.0D, brush.Color)
                + indent + "</linearGradient>" + Environment.NewLine;
        }

        /// <summary>
        /// Start and end points are copied as given. The spread method name is lowercased, so Pad,
        /// Reflect and Repeat become the SVG keywords pad, reflect and repeat.
        /// </summary>
        private static string BrushToSvgBrushStr(string indent, string key, LinearGradientBrush brush)
        {
            return indent + "<linearGradient id='" + key
                   + "' x1='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.StartPoint.X)
                   + "' y1='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.StartPoint.Y)
                   + "' x2='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.EndPoint.X)
                   + "' y2='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.EndPoint.Y)
                   + "' spreadMethod='" + brush.SpreadMethod.ToString().ToLowerInvariant() + "'>" + Environment.NewLine
                   // `Stop` Definitions
                   + brush.GradientStops.Aggregate(string.Empty, (str, stop) => str + StopDefinitionToSvgStopStr(indent + "  ", stop.Offset, stop.Color))
                   // `Gradient Definition` End Tag
                   + indent + "</linearGradient>" + Environment.NewLine;
        }

        /// <summary>
        /// SVG radial gradients have a single radius, so the larger of RadiusX and RadiusY is used:
        /// 0.5 and 0.3 give r='0.50'. GradientOrigin becomes the focal point.
        /// </summary>
        private static string BrushToSvgBrushStr(string indent, string key, RadialGradientBrush brush)
        {
            return indent + "<radialGradient id='" + key
                   + "' cx='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.Center.X)
                   + "' cy='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.Center.Y)
                   + "' r='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", Math.Max(brush.RadiusX, brush.RadiusY))
                   + "' fx='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.GradientOrigin.X)
                   + "' fy='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", brush.GradientOrigin.Y)
                   + "' spreadMethod='" + brush.SpreadMethod.ToString().ToLowerInvariant() + "'>" + Environment.NewLine
                   // `Stop` Definitions
                   + brush.GradientStops.Aggregate(string.Empty, (str, stop) => str + StopDefinitionToSvgStopStr(indent + "  ", stop.Offset, stop.Color))
                   // `Gradient Definition` End Tag
                   + indent + "</radialGradient>" + Environment.NewLine;
        }

        private static string StopDefinitionToSvgStopStr(string indent, double offset, Color color)
        {
            // Clamping to 0..1 keeps the percentage within 0..100, so the byte cast below cannot
            // wrap. The fraction is truncated, not rounded: 0.555 gives 55%. Colour is written as
            // RGB hex, and alpha becomes stop-opacity, so A=128 gives 0.50.
            if (offset < 0)
                offset = 0;
            if (offset > 1)
                offset = 1;

            return indent + "<stop offset='" + (byte) (offset * 100) + "%" + "'"
                   + " stop-color='" + string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B) + "'"
                   + " stop-opacity='" + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", color.A / 255.0D) + "'"
                   + "/>" + Environment.NewLine;
        }

        /// <summary>
        /// TranslateTransform and ScaleTransform get their own form. Any other type is written as a
        /// matrix, so every call yields one opening tag.
        /// </summary>
        private static string TransformToSvgTransformStr(string indent, Transform transform)
        {
            var str = string.Empty;
            if (transform is TranslateTransform t)
                str += indent + "<g transform='translate("
                       + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", t.X)
                       + ","
                       + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", t.Y)
                       + ")'>" + Environment.NewLine;
            else if (transform is ScaleTransform s)
                str += indent + "<g transform='scale("
                       + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", s.ScaleX)
                       + " "
                       + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2}", s.ScaleY)
                       + ")'>" + Environment.NewLine;
            else
            {
                // A null transform is written as the identity matrix. M11, M12, M21, M22, OffsetX
                // and OffsetY map in order to SVG's a, b, c, d, e, f.
                var m = transform?.Value ?? Matrix.Identity;
                str += indent + "<g transform='matrix("
                       + string.Format(NumberFormatInfo.InvariantInfo, "{0:F2} {1:F2} {2:F2} {3:F2} {4:F2} {5:F2}", m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY)
                       + ")'>" + Environment.NewLine;
            }
            return str;
        }
        #endregion Helpers
    }
}
