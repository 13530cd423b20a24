/*
 * Describes a brush as an enum colour plus an opacity and an invert flag, and turns it on demand
 * into a frozen SolidColorBrush. That brush is cached per final ARGB colour in a static dictionary
 * shared by every instance. The nested type converter reads and writes a compact text form: a
 * colour name with an optional "!" prefix, an optional angle such as "45°" and an optional
 * percentage such as "50%". It builds a linear gradient definition when the colour name starts
 * with "g" or "ig". Equality and the == and != operators compare colour and opacity, and Reset
 * empties the shared cache.
 */
#region using

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Represents a brush.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.TypeConverter(typeof(UIBrushDefinition.UIBrushDefinitionConverter))]
    public class UIBrushDefinition : IEquatable<UIBrushDefinition>
    {
        /// <summary>
        /// The brush definition.
        /// </summary>
        public UIBrushDefinition()
        {
            // A new definition starts with no colour and full opacity, the same Color and Opacity
            // as Empty. It therefore compares equal to Empty, and its Brush getter yields null.
            Color = default;
            Opacity = 1.0;
        }

        /// <summary>
        /// Determines whether the other definition is equal.
        /// </summary>
        /// <param name="other">The other definition.</param>
        /// <returns>Equality.</returns>
        public virtual bool Equals(UIBrushDefinition other)
        {
            // Colours are compared with object.Equals on the boxed enum values, so two null
            // colours match and values of different enum types never do. The opacity test uses
            // double.Epsilon, the smallest positive double, so in practice only identical
            // opacities count as equal. IsInvert takes no part in the comparison.
            return !ReferenceEquals(other, default) &&
                   Equals(Color, other.Color) &&
                   Math.Abs(Opacity - other.Opacity) < double.Epsilon;
        }

        /// <summary>
        /// The == operator.
        /// </summary>
        /// <param name="a">Object a.</param>
        /// <param name="b">Object b.</param>
        /// <returns>Equality.</returns>
        public static bool operator ==(UIBrushDefinition a, UIBrushDefinition b)
        {
            // object.Equals(a, b) returns true for the same reference or two nulls, and false when
            // only one side is null. Otherwise it calls the virtual Equals(object), which forwards
            // to the typed Equals, so the operator never throws on null operands.
            return Equals(a, b);
        }

        /// <summary>
        /// The != operator.
        /// </summary>
        /// <param name="a">Object a.</param>
        /// <param name="b">Object b.</param>
        /// <returns>Equality.</returns>
        public static bool operator !=(UIBrushDefinition a, UIBrushDefinition b)
        {
            return !Equals(a, b);
        }

        /// <summary>
        /// The object.
        /// </summary>
        /// <param name="obj">The other object.</param>
        /// <returns>Boolean.</returns>
        public override bool Equals(object obj)
        {
            // An object that isn't a UIBrushDefinition becomes null through the as cast, which the
            // typed Equals then rejects.
            return Equals(obj as UIBrushDefinition);
        }

        /// <summary>
        /// Gets Hash code.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode() => ClassHelpers.GetHashCode(Color, Opacity);

        /// <summary>
        /// The reset.
        /// </summary>
        public static void Reset()
        {
            // Clearing only drops the cache: brushes already handed out stay usable because they
            // are frozen. The next Brush read builds and caches an equivalent brush again.
            _Brushes.Clear();
        }

        /// <summary>
        /// Gets the transparent brush.
        /// </summary>
        public static readonly UIBrushDefinition Transparent =
            new UIBrushDefinition
            {
                Color = EUIColors.Transparent,
                Opacity = 0.0
            };

        /// <summary>
        /// Gets the empty brush.
        /// </summary>
        public static readonly UIBrushDefinition Empty =
            new UIBrushDefinition
            {
                Color = null,
                Opacity = 1.0
            };

        /// <summary>
        /// The cached brushes.
        /// </summary>
        private static readonly ConcurrentDictionary<Color, Brush> _Brushes = new ConcurrentDictionary<Color, Brush>();

        /// <summary>
        /// Gets a value indicating whether is invert.
        /// </summary>
        public bool IsInvert { get; set; }

        /// <summary>
        /// Gets or sets the solid color.
        /// </summary>
        public Enum Color { get; set; }

        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// Gets the brush.
        /// </summary>
        public virtual Brush Brush
        {
            get
            {
                // Zero or negative opacity short-circuits to the library's transparent brush
                // before the colour is examined, so even a null Color yields a brush on this path.
                if (Opacity <= double.Epsilon)
                {
                    return Brushes.Transparent;
                }

                // A null Color leaves c without a value, and the getter then returns a null brush.
                var c = Color?.GetAsColor();
                if (!c.HasValue)
                {
                    return default;
                }

                // The cache key is the colour after opacity and inversion are applied. Definitions
                // with different enum values or settings that end in the same ARGB therefore share
                // one brush.
                var color = UpdateColor(c.Value, Opacity, IsInvert);
                if (_Brushes.TryGetValue(color, out var brush))
                {
                    return brush;
                }

                brush = new SolidColorBrush(color);
                // Freezing makes the brush immutable, which WPF requires before a brush can be
                // used from threads other than its creator. That is what lets one cached instance
                // be handed to every caller.
                brush.Freeze();

                // Two threads can miss the lookup together and each build a brush; the indexer
                // keeps whichever is written last, and both carry the same colour.
                _Brushes[color] = brush;
                return brush;
            }
        }

        /// <summary>
        /// The update color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="opacity">The opacity.</param>
        /// <param name="isInvert">The is invert.</param>
        /// <returns>Color.</returns>
        protected static Color UpdateColor(Color color, double opacity, bool isInvert)
        {
            // At full opacity without inversion the input colour is returned untouched, keeping
            // its own alpha channel. Every other case replaces that alpha with one derived from
            // opacity.
            if ((DoubleFloatHelpers.Compare(opacity, 1.0) == 0) && !isInvert)
            {
                return color;
            }

            // Opacity maps onto 0 to 255 with halves rounded away from zero: 0.5 gives 127.5,
            // which becomes 128.
            var a = (byte)Math.Round(255.0 * opacity, MidpointRounding.AwayFromZero);
            // Inversion subtracts each channel from 255, so R = 200 becomes 55. With inversion at
            // opacity 1, the alpha above still comes out as 255.
            var r = isInvert ? 255 - color.R : color.R;
            var g = isInvert ? 255 - color.G : color.G;
            var b = isInvert ? 255 - color.B : color.B;
            return System.Windows.Media.Color.FromArgb(a, (byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// The ui brush definition converter.
        /// </summary>
        private sealed class UIBrushDefinitionConverter : System.ComponentModel.TypeConverter
        {
            /// <summary>
            /// The can convert from.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="sourceType">The source type.</param>
            /// <returns>Boolean.</returns>
            public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
            {
                // Strings are how XAML attribute values arrive, so string is added to the sources
                // the base converter already accepts.
                return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// The can convert to.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="destinationType">The destination type.</param>
            /// <returns>Boolean.</returns>
            public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
            {
                // Conversion out is allowed for any destination type whenever there is no context
                // or the context carries no instance.
                return (context == null) || (context.Instance == null);
            }

            /// <summary>
            /// The convert from.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="culture">The culture.</param>
            /// <param name="value">The value.</param>
            /// <returns>Object.</returns>
            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string s)
                {
                    // Blank or whitespace-only text converts to null, not to Empty; only the exact
                    // text "Empty" yields the Empty instance.
                    return string.IsNullOrWhiteSpace(s) ? null : FromString(s);
                }

                // Non-string input produces null and is not passed on to the base converter.
                return null;
            }

            /// <summary>
            /// The convert to.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="culture">The culture.</param>
            /// <param name="value">The value.</param>
            /// <param name="destinationType">The destination type.</param>
            /// <returns>Object.</returns>
            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // The helper returns null for a null value, a non-UIBrushDefinition value or a
                // radial gradient definition; in those cases the base converter handles the value
                // instead.
                return ToString(value as UIBrushDefinition) ??
                       base.ConvertTo(context, culture, value, destinationType);
            }

            /// <summary>
            /// The to string.
            /// </summary>
            /// <param name="bd">The bd.</param>
            /// <returns>String.</returns>
            private static string ToString(UIBrushDefinition bd)
            {
                string s = null;
                if (bd != default)
                {
                    // The two named instances are checked first so they round-trip by name. They
                    // are matched through Equals on colour and opacity, not by reference.
                    if (bd.Equals(Transparent))
                    {
                        return nameof(Transparent);
                    }

                    if (bd.Equals(Empty))
                    {
                        return nameof(Empty);
                    }

                    // Only EUIColors values have a text form here; any other enum type leaves the
                    // colour part empty.
                    if (bd.Color is EUIColors c)
                    {
                        s = c.ToInvariantString();
                    }
                    else
                    {
                        s = string.Empty;
                    }

                    if (bd.IsInvert)
                    {
                        s = "!" + s;
                    }

                    var lgb = bd as UILinearGradientBrushDefinition;
                    if (lgb != default)
                    {
                        int e = 0;
                        // The angle is recognised by the same point pairs FromString assigns for
                        // each angle. The default pair (0,0.5) to (1,0.5) matches none of them, so
                        // e stays 0 and no angle is written. FromString restores that pair when no
                        // angle is given.
                        if ((lgb.StartPoint == p0_1) && (lgb.EndPoint == p1_0))
                        {
                            e = 45;
                        }
                        else if ((lgb.StartPoint == p05_1) && (lgb.EndPoint == p05_0))
                        {
                            e = 90;
                        }
                        else if ((lgb.StartPoint == p1_1) && (lgb.EndPoint == p0_0))
                        {
                            e = 135;
                        }
                        else if ((lgb.StartPoint == p1_05) && (lgb.EndPoint == p0_05))
                        {
                            e = 180;
                        }
                        else if ((lgb.StartPoint == p1_0) && (lgb.EndPoint == p0_1))
                        {
                            e = 225;
                        }
                        else if ((lgb.StartPoint == p05_0) && (lgb.EndPoint == p05_1))
                        {
                            e = 270;
                        }
                        else if ((lgb.StartPoint == p0_0) && (lgb.EndPoint == p1_1))
                        {
                            e = 315;
                        }

                        if (e > 0)
                        {
                            // For example, an inverted gradient whose points match 90 degrees is
                            // written as its "!"-prefixed name followed by " 90°".
                            s = $"{s} {e.ToInvariantString()}°";
                        }
                    }
                    else if ((bd as UIRadialGradientBrushDefinition) != default)
                    {
                        // Radial gradients get no text form, so null goes back to ConvertTo, which
                        // falls back to the base converter.
                        return default;
                    }

                    // Opacity 1 is omitted because FromString defaults to 1. Lower values are
                    // written as whole percentages using Math.Round's default half-to-even rule,
                    // so 0.125 gives 12.5, which is written as "12%".
                    if ((bd.Opacity >= 0.0) && (bd.Opacity < 1.0))
                    {
                        s = $"{s} {((int)Math.Round(bd.Opacity * 100.0)).ToInvariantString()}%";
                    }
                }

                return s;
            }

            /// <summary>
            /// The from string.
            /// </summary>
            /// <param name="str">The str.</param>
            /// <returns>Ui brush definition.</returns>
            private static UIBrushDefinition FromString(string str)
            {
                // Both names are compared ordinally and case-sensitively. They return the shared
                // static instances, not copies.
                if (str == nameof(Transparent))
                {
                    return Transparent;
                }

                if (str == nameof(Empty))
                {
                    return Empty;
                }

                // Starting values are no colour, full opacity and the left-to-right points (0,0.5)
                // to (1,0.5), which stay in place when no angle token is given.
                Enum color = default;
                double opacity = 1;
                var startPoint = p0_05;
                var endPoint = p1_05;
                bool isRotate = default, isInvert = default;
                // Tokens come from splitting on single spaces, so they may appear in any order,
                // and a later token of the same kind overrides an earlier one. Doubled spaces
                // produce empty tokens, which every branch skips.
                foreach (var s in str.Split(' ').Select(s => s.Trim()))
                {
                    if (s.EndsWith("%", StringComparison.Ordinal))
                    {
                        // int.Parse accepts only whole numbers in the current culture, so "50.5%"
                        // throws a FormatException; "40%" gives opacity 0.4.
                        var o = int.Parse(s.Substring(0, s.Length - 1));
                        if ((o < 0) || (o > 100))
                        {
                            throw new Exception(
                                "Wrong opacity definition, only values in range (0% - 100%) are allowed.");
                        }

                        opacity = o / 100.0;
                    }
                    else if (s.EndsWith("°", StringComparison.Ordinal))
                    {
                        // The flag is raised before the angle is checked, so even 0° or 360° on a
                        // solid colour leads to the exception after the loop.
                        isRotate = true;

                        var d = int.Parse(s.Substring(0, s.Length - 1));
                        switch (d)
                        {
                            case 0:
                            case 360:
                            {
                                // continue moves to the next token. The current points stay as
                                // they are: the left-to-right default, unless an earlier angle
                                // token set others.
                                continue;
                            }

                            case 45:
                            {
                                // Points lie in the brush's unit square with y growing downward,
                                // so 45° runs from bottom-left (0,1) to top-right (1,0).
                                startPoint = p0_1;
                                endPoint = p1_0;
                                break;
                            }

                            case 90:
                            {
                                startPoint = p05_1;
                                endPoint = p05_0;
                                break;
                            }

                            case 135:
                            {
                                startPoint = p1_1;
                                endPoint = p0_0;
                                break;
                            }

                            case 180:
                            {
                                startPoint = p1_05;
                                endPoint = p0_05;
                                break;
                            }

                            case 225:
                            {
                                startPoint = p1_0;
                                endPoint = p0_1;
                                break;
                            }

                            case 270:
                            {
                                startPoint = p05_0;
                                endPoint = p05_1;
                                break;
                            }

                            case 315:
                            {
                                startPoint = p0_0;
                                endPoint = p1_1;
                                break;
                            }

                            default:
                            {
                                // Any other value, such as 30 or -45, is rejected.
                                throw new Exception(
                                    "Wrong gradient direction angle, only 45° step angles in range (0° - 360°) are allowed.");
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(s))
                    {
                        var t = s;
                        if (t.StartsWith("!", StringComparison.Ordinal))
                        {
                            // A leading "!" marks inversion and is stripped before the remaining
                            // text is parsed as the colour name.
                            isInvert = true;
                            t = t.Substring(1);
                        }

                        // This Enum.Parse overload is case-sensitive and throws ArgumentException
                        // for text that is neither an EUIColors member name nor a number. A later
                        // colour token replaces an earlier one.
                        color = Enum.Parse(typeof(EUIColors), t) as EUIColors?;
                    }
                }

                // With no colour token, as in "50%", control skips to the solid case and returns a
                // definition whose Color is null.
                if (color != default)
                {
                    // Gradient colours are recognised only by the member name starting with "g" or
                    // "ig"; the match is ordinal, so it is case-sensitive.
                    if (color.ToString().StartsWith("g", StringComparison.Ordinal) ||
                        color.ToString().StartsWith("ig", StringComparison.Ordinal))
                    {
                        // The points come from the last angle token or the default, and the invert
                        // flag is carried over as well.
                        return new UILinearGradientBrushDefinition
                               {
                                   Color = color,
                                   Opacity = opacity,
                                   StartPoint = startPoint,
                                   EndPoint = endPoint,
                                   IsInvert = isInvert
                               };
                    }
                }

                if (isRotate)
                {
                    // This is reached when an angle token was present but the colour is missing or
                    // its name doesn't mark a gradient.
                    throw new Exception("Gradient direction angle can not be defined for solid color.");
                }

                // The solid result keeps the parsed opacity and invert flag, and its colour may be
                // null.
                return new UIBrushDefinition
                       {
                           Color = color,
                           Opacity = opacity,
                           IsInvert = isInvert,
                       };
            }

            /// <summary>
            /// Gets a point at 0,0.
            /// </summary>
            private static readonly Point p0_0 = new Point(0, 0);

            /// <summary>
            /// Gets a point at 1,0.
            /// </summary>
            private static readonly Point p1_0 = new Point(1, 0);

            /// <summary>
            /// Gets a point at 1,1.
            /// </summary>
            private static readonly Point p1_1 = new Point(1, 1);

            /// <summary>
            /// Gets a point at 0,1.
            /// </summary>
            private static readonly Point p0_1 = new Point(0, 1);

            /// <summary>
            /// Gets a point at 0.5,0.
            /// </summary>
            private static readonly Point p05_0 = new Point(0.5, 0);

            /// <summary>
            /// Gets a point at 1,0.5.
            /// </summary>
            private static readonly Point p1_05 = new Point(1, 0.5);

            /// <summary>
            /// Gets a point at 0.5,1.
            /// </summary>
            private static readonly Point p05_1 = new Point(0.5, 1);

            /// <summary>
            /// Gets a point at 0,0.5.
            /// </summary>
            private static readonly Point p0_05 = new Point(0, 0.5);
        }
    }
}
