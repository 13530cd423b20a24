using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    ///     Describes a solid color brush for UI visual contents.
    /// </summary>
    public class UISolidColorBrushData : UIBrushData
    {
        /// <summary>
        ///     Gets the color for this UISolidColorBrushData.
        /// </summary>
        [NotNull]
        public UIColorData Color { get; }

        /// <summary>
        ///     Initializes a new instance of UISolidColorBrushData described to draw
        ///     visual contents filled with a solid color with the specified values.
        /// </summary>
        /// <param name="color">The color this brush should fill content with.</param>
        /// <param name="opacity">
        ///     Value defining the transparency of the brush.
        /// </param>
        public UISolidColorBrushData([NotNull] UIColorData color, double opacity = 1.0) : base(opacity) => Color = color;

        /// <summary>
        ///     Determines whether this UISolidColorBrushData instance describes the same
        ///     color and opacity as an object.
        /// </summary>
        /// <param name="other">
        ///     <see cref="UISolidColorBrushData"/>  to compare this instance with.
        /// </param>
        /// <returns>
        ///     true if the <paramref name="other"/> instance represents the same 
        ///     data specified as this instance; otherwise, false.
        /// </returns>
        public override bool Equals(UIBrushData other) =>
            other is UISolidColorBrushData iother && base.Equals(iother) && iother.Color == Color;

        /// <summary>
        ///     Determines whether this UISolidColorBrushData instance describes the same 
        ///     color as an object.
        /// </summary>
        /// <param name="obj">UISolidColorBrushData object to compare this instance with.</param>
        /// <returns>
        ///     true if the specified value is a UISolidColorBrushData instance and describes 
        ///     the same solid color and opacity as this UISolidColorBrushData instance; otherwise, false.
        /// </returns>
        public override bool Equals(object obj) => Equals(obj as UISolidColorBrushData);

        /// <summary>Get the hash code for this UISolidColorBrushData instance.</summary>
        /// <returns>
        ///     Hash code that is equal for any two instances describing the same brush.
        /// </returns>
        public override int GetHashCode() => ClassHelpers.GetHashCode(Opacity, Color);

        /// <inheritdoc/>
        public override string ToString() => Color.ToString();
    }
}
