using System;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Immutable, lightweight representation of a rectangle.
    /// </summary>
    [Serializable]
    public struct UIRectData : IEquatable<UIRectData>
    {
        /// <summary>
        ///     Empty rectangle located at the origin.
        /// </summary>
        public static readonly UIRectData Zeros = new UIRectData(0.0, 0.0, 0.0, 0.0);

        /// <summary>
        ///     Initializes a new instance of <see cref="UIRectData"/> with the 
        ///     specified location and size.
        /// </summary>
        /// <param name="x">
        ///     The x-coordinate of the upper-left corner of the rectangle.
        /// </param>
        /// <param name="y">
        ///     The y-coordinate of the upper-left corner of the rectangle.
        /// </param>
        /// <param name="width">
        ///     The width of the rectangle.
        /// </param>
        /// <param name="height">
        ///     The height of the rectangle.
        /// </param>
        public UIRectData(double x, double y, double width, double height)
        {
            // Negative width or height is not rejected. Right and Bottom are then less than Left
            // and Top, and Contains is false for every point.
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="UIRectData"/> structure
        ///     with the specified size.
        /// </summary>
        /// <param name="size">
        ///     <see cref="UISizeData"/>, which contains width and height values.
        /// </param>
        public UIRectData(UISizeData size) : this(0.0, 0.0, size.Width, size.Height) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="UIRectData"/> structure
        ///     with the specified location and size.
        /// </summary>
        /// <param name="location">
        ///     <see cref="UIPointData"/>, which contains x and y values, which define the position
        ///     of the upper-left corner of the rectangle.
        /// </param>
        /// <param name="size">
        ///     <see cref="UISizeData"/>, which contains width and height values.
        /// </param>
        public UIRectData(UIPointData location, UISizeData size) :
            this(location.X, location.Y, size.Width, size.Height) { }

        /// <summary>
        ///     Determines whether the specified instances of the UIRectData structure 
        ///     have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first UIRectData to compare, or left operand of the equality operator.
        /// </param>
        /// <param name="c2">
        ///     The second UIRectData to compare, or right operand of the equality operator.
        /// </param>
        /// <returns>
        ///     True if the X, Y etc. property values of <paramref name="c1"/> and 
        ///     <paramref name="c2"/> are equal; otherwise, false.
        /// </returns>
        public static bool operator == (UIRectData c1, UIRectData c2) => c1.Equals(c2); 

        /// <summary>
        ///     Determines whether the specified instances of the UIRectData structure do not
        ///     have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first UIRectData to compare, or left side of the not-equal operator.
        /// </param>
        /// <param name="c2">
        ///     The second UIRectData to compare, or right side of the not-equal operator.
        /// </param>
        /// <returns>
        ///     True if the X, Y etc. property values of c1 and c2 are not equal; otherwise, false.
        /// </returns>
        public static bool operator !=(UIRectData c1, UIRectData c2) => !c1.Equals(c2);

        /// <summary>
        /// X-coordinate of the top left corner 
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Y-coordinate of the top left corner 
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// The width of the rectangle 
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// The height of the rectangle 
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// The x-coordinate of the left edge of this UIRectData structure.
        /// </summary>
        public double Left => X;

        /// <summary>
        /// The y-coordinate of the top edge of this UIRectData structure.
        /// </summary>
        public double Top => Y;

        /// <summary>
        /// The x-coordinate that is the sum of the X and Width property values of this UIRectData 
        /// structure.
        /// </summary>
        public double Right => X+Width;

        /// <summary>
        /// The y-coordinate that is the sum of Y and Height property values of this Rectangle.
        /// </summary>
        public double Bottom => Y+Height;

        /// <summary>
        /// Coordinates of the location of the left top corner of the rectangle 
        /// </summary>
        public UIPointData TopLeft => new UIPointData(Left, Top);

        /// <summary>
        /// Coordinates of the location of the top right corner of the rectangle 
        /// </summary>
        public UIPointData TopRight => new UIPointData(Right, Top);

        /// <summary>
        /// Coordinates of the location of the bottom left corner of the rectangle 
        /// </summary>
        public UIPointData BottomLeft => new UIPointData(Left, Bottom);

        /// <summary>
        /// Coordinates of the location of the bottom right corner of the rectangle 
        /// </summary>
        public UIPointData BottomRight => new UIPointData(Right, Bottom);

        /// <summary>
        /// Determines whether the specified rectangle is the same as this one 
        /// </summary>
        public bool Equals(UIRectData other) =>
            Math.Abs(X - other.X) < 0.00001 && Math.Abs(Y - other.Y) < 0.00001 &&
            Math.Abs(Width - other.Width) < 0.00001 && 
            Math.Abs(Height - other.Height) < 0.00001;

        /// <summary>
        /// Determines whether the specified rectangle is the same as this one 
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only a boxed UIRectData can be equal.
            if (obj == null) return false;
            return obj is UIRectData o && Equals(o);
        }

        /// <summary>
        /// Gets the hash code of the rectangle 
        /// </summary>
        public override int GetHashCode() => ClassHelpers.GetHashCode(X, Y, Width, Height);

        /// <summary>
        /// Determines whether a specified coordinate point is contained within this Rectangle 
        /// structure.
        /// </summary>
        /// <param name="pt">The UIPointData to test.</param>
        /// <returns>
        /// This method returns True when specified point is contained within this rectangle, 
        /// otherwise it will return False.
        /// </returns>
        public bool Contains(UIPointData pt) => 
                        DoubleFloatHelpers.Compare(X, pt.X) <= 0 &&
                        DoubleFloatHelpers.Compare(Y, pt.Y) <= 0 &&
                        DoubleFloatHelpers.Compare(X + Width, pt.X) >= 0 &&
                        DoubleFloatHelpers.Compare(Y + Height, pt.Y) >= 0;

        /// <summary>
        /// Determines whether the specified rectangle and its interior are entirely contained 
        /// within this UIRectData structure.
        /// </summary>
        /// <param name="rect">
        /// The rectangle to test
        /// </param>
        /// <returns>
        /// This method returns True when the specified rectangle and its interior is entirely 
        /// within this rectangle, otherwise it will return False.
        /// </returns>
        public bool Contains([NotNull] UIRectData rect) =>
                Contains(rect.TopLeft) && Contains(rect.BottomRight);
    }
}
