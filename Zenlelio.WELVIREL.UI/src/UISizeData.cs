using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Immutable, lightweight representation of a size.
    /// </summary>
    [Serializable]
    public struct UISizeData : IEquatable<UISizeData>
    {
        /// <summary>
        ///     Size with zero width and height.
        /// </summary>
        public static readonly UISizeData Zeros = new UISizeData(0.0, 0.0);

        /// <summary>
        ///     Initializes a new instance of the <see cref="UISizeData"/> structure
        ///     with the specified dimensions.
        /// </summary>
        /// <param name="width">
        ///     The width of this UISizeData structure.
        /// </param>
        /// <param name="height">
        ///     The height of this UISizeData structure.
        /// </param>
        public UISizeData(double width, double height)
        {
            // Equality uses a tolerance of 0.00001 per dimension, which the hash code ignores.
            // Values that differ slightly can be equal yet hash differently.
            Width = width;
            Height = height;
        }

        /// <summary>
        ///     Determines whether the specified instances of the UISizeData 
        ///     structure have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first UISizeData to compare, or left operand of the equality operator.
        /// </param>
        /// <param name="c2">
        ///     The second UISizeData to compare, or right operand of the equality operator.
        /// </param>
        /// <returns>
        ///     true if the Width and Height property values of c1 and c2 are equal; 
        ///     otherwise, false.
        /// </returns>
        public static bool operator ==(UISizeData c1, UISizeData c2) => c1.Equals(c2);

        /// <summary>
        ///     Determines whether the specified instances of the UISizeData structures 
        ///     do not have the same value.
        /// </summary>
        /// <param name="c1">
        ///     The first UISizeData to compare, or left side of the not-equal operator.
        /// </param>
        /// <param name="c2">
        ///     The second UISizeData to compare, or right side of the not-equal operator.
        /// </param>
        /// <returns>
        ///     True if the Width or Height property values of c1 and c2 are not equal; 
        ///     otherwise, false.
        /// </returns>
        public static bool operator !=(UISizeData c1, UISizeData c2) => !c1.Equals(c2);

        /// <summary>
        /// Width dimension value 
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Height dimension value 
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Determines whether the specified size is the same as this one 
        /// </summary>
        public bool Equals(UISizeData other) =>
            Math.Abs(Width - other.Width) < 0.00001 && Math.Abs(Height - other.Height) < 0.00001;

        /// <summary>
        /// Determines whether the specified size is the same as this one 
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only a boxed UISizeData can be equal.
            if (obj == null) return false;
            return obj is UISizeData o && Equals(o);
        }

        /// <summary>
        /// Gets the hash code of the size 
        /// </summary>
        public override int GetHashCode() => ClassHelpers.GetHashCode(Width, Height);
    }
}
