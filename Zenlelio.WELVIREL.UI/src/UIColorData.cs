using System;
using System.Linq;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    ///     Lightweight, immutable representation of a visual UI color.
    /// </summary>
    [Serializable]
    public struct UIColorData : IEquatable<UIColorData>
    {
        /// <summary>
        ///     Color with all components set to zero.
        /// </summary>
        public static readonly UIColorData Zeros = new UIColorData(0, 0, 0, 0);

        /// <summary>
        ///     Fully transparent white color.
        /// </summary>
        public static readonly UIColorData Transparent = new UIColorData(0, 255, 255, 255);

        /// <summary>
        ///     Known color loaded from the specified color string - if any.
        /// </summary>
        private readonly EUIColors? ei;

        /// <summary>
        ///     Initializes a new instance of <see cref="UIColorData"/> with the  
        ///     specified color string.
        /// </summary>
        /// <param name="scRGB">
        ///     The color of this <see cref="UIColorData"/> described as a hexadecimal string.
        /// </param>
        public UIColorData(string scRGB)
        {
            // Anything that is not a well-formed hex string of 4, 5, 7 or 9 characters starting
            // with '#' is taken as a EUIColors member name. Enum.Parse throws for a name that is
            // not defined, and throws on a null or empty string.
            if (scRGB.Length != 4 && scRGB.Length != 5 && scRGB.Length != 7 && scRGB.Length != 9 ||
                scRGB[0] != '#' || scRGB.Except("#0123456789ABCDEFabcdef").Any())
            {
                // A named color keeps all four channel bytes at zero, so A, R, G and B do not
                // describe how the color looks; only Color identifies it.
                ei = Enum.Parse(typeof(EUIColors), scRGB) as EUIColors?;
                A = 0;
                R = 0;
                G = 0;
                B = 0;
                if (!Color.HasValue) throw new ArgumentException("Wrong color string format.");
            }
            else
            {
                // Every character has been checked as a hex digit, so the length alone picks the
                // layout. For example "#F80" gives A=255, R=255, G=136, B=0. Short forms are
                // widened, so "F" becomes 255 and not 15.
                switch (scRGB.Length)
                {
                    case 4: // #RGB
                        A = 255;
                        R = (byte)(Convert.ToByte("0x" + scRGB.Substring(1, 1), 16) * 17);
                        G = (byte)(Convert.ToByte("0x" + scRGB.Substring(2, 1), 16) * 17);
                        B = (byte)(Convert.ToByte("0x" + scRGB.Substring(3, 1), 16) * 17);
                        break;
                    case 5: // #ARGB
                        A = (byte)(Convert.ToByte("0x" + scRGB.Substring(1, 1), 16) * 17);
                        R = (byte)(Convert.ToByte("0x" + scRGB.Substring(2, 1), 16) * 17);
                        G = (byte)(Convert.ToByte("0x" + scRGB.Substring(3, 1), 16) * 17);
                        B = (byte)(Convert.ToByte("0x" + scRGB.Substring(4, 1), 16) * 17);
                        break;
                    case 7: // #RRGGBB
                        A = 255;
                        R = Convert.ToByte("0x" + scRGB.Substring(1, 2), 16);
                        G = Convert.ToByte("0x" + scRGB.Substring(3, 2), 16);
                        B = Convert.ToByte("0x" + scRGB.Substring(5, 2), 16);
                        break;
                    // Only length 9 can reach this branch, because the check above admits no other
                    // length.
                    default: // #AARRGGBB
                        A = Convert.ToByte("0x" + scRGB.Substring(1, 2), 16);
                        R = Convert.ToByte("0x" + scRGB.Substring(3, 2), 16);
                        G = Convert.ToByte("0x" + scRGB.Substring(5, 2), 16);
                        B = Convert.ToByte("0x" + scRGB.Substring(7, 2), 16);
                        break;
                }

                // A parsed hex color is never tied to a named color, so it is not equal to a
                // EUIColors value that looks the same.
                ei = null;
            }
        }

        /// <summary>
        ///     Initializes a new instance of <see cref="UIColorData"/> with 
        ///     the specified values.
        /// </summary>
        /// <param name="r">
        ///     The red component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        /// <param name="g">
        ///     The green component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        /// <param name="b">
        ///     The blue component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        public UIColorData(byte r, byte g, byte b) : this(255, r, g, b) { }

        /// <summary>
        ///     Initializes a new instance of <see cref="UIColorData"/> with 
        ///     the specified values.
        /// </summary>
        /// <param name="a">
        ///     The alpha component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        /// <param name="r">
        ///     The red component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        /// <param name="g">
        ///     The green component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        /// <param name="b">
        ///     The blue component value for this <see cref="UIColorData"/>. Valid
        ///     values are 0 through 255.
        /// </param>
        public UIColorData(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
            ei = null;
        }

        /// <summary>
        ///     Creates a new UI color data instance with the specified color.
        /// </summary>
        public UIColorData(EUIColors uiColor)
        {
            // The channels stay zero here as well. This matches the string constructor for names,
            // so new UIColorData("X") and new UIColorData(EUIColors.X) compare equal.
            ei = uiColor;

            A = 0;
            R = 0;
            G = 0;
            B = 0;
        }

        /// <summary>
        ///     Determines whether the specified instances of the 
        ///     <see cref="UIColorData"/> structures have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first <see cref="UIColorData"/> to compare, or left 
        ///     operand of the equality operator.
        /// </param>
        /// <param name="c2">
        ///     The second <see cref="UIColorData"/> to compare, or right 
        ///     operand of the equality operator.
        /// </param>
        /// <returns>
        ///     true if the <see cref="A"/>, <see cref="R"/>, <see cref="G"/>, 
        ///     and <see cref="B"/> property values of 
        ///     <paramref name="c1"/> and <paramref name="c2"/> are equal; 
        ///     otherwise, false.
        /// </returns>
        public static bool operator ==(UIColorData c1, UIColorData c2) => c1.Equals(c2);

        /// <summary>
        ///     Determines whether the specified instances of the
        ///     <see cref="UIColorData"/> structures do not have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first <see cref="UIColorData"/> to compare, or left
        ///     side  of the not-equal operator.
        /// </param>
        /// <param name="c2">
        ///     The second <see cref="UIColorData"/> to compare, or right side 
        ///     of the not-equal operator.
        /// </param>
        /// <returns>
        ///     true if the <see cref="A"/>, <see cref="R"/>, <see cref="G"/>,
        ///     and <see cref="B"/> property values of <paramref name="c1"/> and
        ///     <paramref name="c2"/> are not equal; otherwise, false.
        /// </returns>
        public static bool operator !=(UIColorData c1, UIColorData c2) => !c1.Equals(c2);

        /// <summary>
        ///     Known color enum member this UIColorData is loaded form.
        /// </summary>
        public EUIColors? Color => ei;

        /// <summary>
        /// Alpha value
        /// </summary>
        public byte A { get; }

        /// <summary>
        /// Red value
        /// </summary>
        public byte R { get; }

        /// <summary>
        /// Green value
        /// </summary>
        public byte G { get; }

        /// <summary>
        /// Blue value
        /// </summary>
        public byte B { get; }

        /// <summary>
        /// Determines whether the specified color data is the same color 
        /// </summary>
        public bool Equals(UIColorData other) => Color == other.Color &&
              A == other.A && R == other.R && G == other.G && B == other.B;

        /// <summary>
        /// Determines whether the specified color data is the same color 
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed UIColorData is never null, so this early return only short-cuts a null
            // argument.
            if (obj == null) return false;
            return obj is UIColorData o && Equals(o);
        }

        /// <summary>
        /// Gets the hash code of the color 
        /// </summary>
        public override int GetHashCode() => 
                           ClassHelpers.GetHashCode(Color, A, R, G, B);

        /// <summary>
        /// Returns a string representation of this color 
        /// </summary>
        public override string ToString() =>
                Color?.ToString() ?? $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    /// <summary>
    ///     Defines useful extensions for UI data types.
    /// </summary>
    public static class DataExtensions
    {
        /// <summary>
        ///     Creates and returns a UIColorData instance for the specified EUIColors color.
        /// </summary>
        public static UIColorData ToUIColorData(this EUIColors color)
        {
            // The EUIColors-based constructor is used, so the result has Color set and zero
            // channels.
            return new UIColorData(color);
        }

        /// <summary>
        ///     Creates a proper UIBrushData instance for the specified 
        ///     EUIColors color with the specified transparence value.
        /// </summary>
        public static UIBrushData ToUIBrushData(this EUIColors color, double opacity = 1.0) =>
            color.ToString().StartsWith("g")
                ? new UILinearGradientBrushData(color, opacity)
                : new UISolidColorBrushData(color.ToUIColorData(), opacity);
    }
}
