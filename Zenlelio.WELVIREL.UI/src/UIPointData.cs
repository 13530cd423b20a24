using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Immutable, lightweight representation of a point.
    /// </summary>
    [Serializable]
    public struct UIPointData : IEquatable<UIPointData>
    {
        /// <summary>
        ///     Point located at the origin.
        /// </summary>
        public static readonly UIPointData Zeros = new UIPointData(0.0, 0.0);

        /// <summary>
        ///     Initializes a new instance of <see cref="UIPointData"/> with the
        ///     specified coordinates.
        /// </summary>
        /// <param name="x">
        ///     The horizontal position of the point.
        /// </param>
        /// <param name="y">
        ///     The vertical position of the point.
        /// </param>
        public UIPointData(double x, double y)
        {
            // Equality uses a tolerance of 0.00001 per coordinate, so equal points can have
            // different hash codes. Do not rely on hashing to match equality.
            X = x;
            Y = y;
        }

        /// <summary>
        ///     Determines whether the specified instances of the UIPointData 
        ///     structures have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first UIPointData to compare, or left operand of the equality 
        ///     operator.
        /// </param>
        /// <param name="c2">
        ///     The second UIPointData to compare, or right operand of the equality 
        ///     operator.
        /// </param>
        /// <returns>
        ///     true if the X and Y property values of c1 and c2 are equal; 
        ///     otherwise, false.
        /// </returns>
        public static bool operator ==(UIPointData c1, UIPointData c2) => c1.Equals(c2);

        /// <summary>
        ///     Determines whether the specified instances of the UIPointData 
        ///     structures do not have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first UIPointData to compare, or left side of the not-equal operator.
        /// </param>
        /// <param name="c2">
        ///     The second UIPointData to compare, or right side of the not-equal operator.
        /// </param>
        /// <returns>
        ///     true if the X or Y property values of c1 and c2 are not equal; otherwise, false.
        /// </returns>
        public static bool operator !=(UIPointData c1, UIPointData c2) => !c1.Equals(c2);

        /// <summary>
        /// X coordinate value
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Y coordinate value
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Determines whether the specified point is the same as this one 
        /// </summary>
        public bool Equals(UIPointData other) => 
            Math.Abs(X - other.X) < 0.00001 && Math.Abs(Y - other.Y) < 0.00001;

        /// <summary>
        /// Determines whether the specified point is the same as this one 
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only a boxed UIPointData can be equal; other point types never are.
            if (obj == null) return false;
            return obj is UIPointData o && Equals(o);
        }

        /// <summary>
        /// Gets the hash code of the point 
        /// </summary>
        public override int GetHashCode() => ClassHelpers.GetHashCode(X, Y);
    }
}
