using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    ///     Defines data of a UI visual for filling the interior of another visual object
    ///     with a gradient, which radiates outward from a point.
    /// </summary>
    public class UIRadialGradientBrushData : UIGradientBrushData
    {
        /// <summary>
        ///     Gets the center point (relative to the output area) of the outermost 
        ///     (SpreadMethod == Pad) ellipse of this gradient.
        ///     The output area is (0, 0, 1, 1).
        /// </summary>
        public UIPointData Center { get; } = new UIPointData(0.5, 0.5);

        /// <summary>
        ///     Gets the focal point (relative to the output area) of the gradient this brush creates.
        ///     The output area is (0, 0, 1, 1).
        /// </summary>
        public UIPointData GradientOrigin { get; } = new UIPointData(0.5, 0.5);

        /// <summary>
        ///     Gets the x-radius of the outermost (SpreadMethod == Pad) ellipse 
        ///     of this UIRadialGradientBrushData.
        /// </summary>
        public double RadiusX { get; } = 0.5;

        /// <summary>
        ///     Gets the y-radius of the outermost (SpreadMethod == Pad) ellipse 
        ///     of this UIRadialGradientBrushData.
        /// </summary>
        public double RadiusY { get; } = 0.5;

        /// <summary>
        ///     Creates a new UIRadialGradientBrushData with default 
        ///     <see cref="Center"/>, <see cref="GradientOrigin"/>, <see cref="RadiusX"/> and
        ///     <see cref="RadiusY"/> property values, with the specified opacity and gradient stops.
        /// </summary>
        /// <param name="gradientStops">
        ///     Sequence of UIGradientStopData instances which determine the colors of this gradient.
        /// </param>
        /// <param name="opacity">
        ///     Value indicating how transparent this UIRadialGradientBrushData is.
        /// </param>
        public UIRadialGradientBrushData(IEnumerable<UIGradientStopData> gradientStops, double opacity = 1.0)
            : base(gradientStops, opacity) { }

        /// <summary>
        ///     Creates a new UIRadialGradientBrushData with the specified <paramref name="opacity"/>, 
        ///     <paramref name="center"/>, and <paramref name="radiusX"/> and <paramref name="radiusY"/>, 
        ///     the x and y-radii of the outermost circle, and the specified gradient stops.
        /// </summary>
        /// <param name="gradientStops">
        ///     Sequence of UIGradientStopData instances which determine the colors of this gradient
        /// </param>
        /// <param name="center">
        ///     The center of the outermost circle.
        /// </param>
        /// <param name="gradientOrigin">
        ///     The point where the gradient begins.
        /// </param>
        /// <param name="radiusX">
        ///     The x-radius of the outermost (SpreadMethod == Pad) ellipse 
        ///     of this UIRadialGradientBrushData.
        /// </param>
        /// <param name="radiusY">
        ///     The y-radius of the outermost (SpreadMethod == Pad) ellipse 
        ///     of this UIRadialGradientBrushData.
        /// </param>
        /// <param name="opacity">
        ///     Value indicating how transparent this UIRadialGradientBrushData is.
        /// </param>
        public UIRadialGradientBrushData(
                IEnumerable<UIGradientStopData> gradientStops, 
                UIPointData center, UIPointData gradientOrigin,
                double radiusX, double radiusY, 
                double opacity = 1.0) : this(gradientStops, opacity) {
            // These values replace the defaults that the field initializers set; the chained
            // constructor has already stored the stops and opacity.
            Center = center;
            GradientOrigin = gradientOrigin;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }

        /// <summary>
        ///     Determines whether this data instance describes the same radial gradient brush as 
        ///     another data instance.
        /// </summary>
        /// <param name="other">
        ///     <see cref="UIRadialGradientBrushData"/> instance to compare this instance with.
        /// </param>
        /// <returns>
        ///     true if <paramref name="other"/> instance describes the same 
        ///     radial gradient brush as this data instance; false otherwise.
        /// </returns>
        public override bool Equals(UIBrushData other) {
            // The radii use a 1e-06 tolerance while Center and GradientOrigin compare through
            // UIPointData equality, which allows 0.00001 per coordinate. A brush of another brush
            // type is never equal, even with the same stops.
            return other is UIRadialGradientBrushData iOther && base.Equals(iOther) &&
                   iOther.Center == Center &&
                   iOther.GradientOrigin == GradientOrigin &&
                   Math.Abs(iOther.RadiusX - RadiusX) < 1e-06 &&
                   Math.Abs(iOther.RadiusY - RadiusY) < 1e-06;
        }

        /// <summary>
        ///     Determines whether this UIRadialGradientBrushData instance describes the same 
        ///     radial gradient brush as another object.
        /// </summary>
        /// <param name="obj">
        ///     UIRadialGradientBrushData object to compare this instance with.
        /// </param>
        /// <returns>
        ///     true if the <paramref name="obj"/> object is a UIRadialGradientBrushData 
        ///     instance and its value is the same as this instance; otherwise, false.
        /// </returns>
        public override bool Equals(object obj) => Equals(obj as UIRadialGradientBrushData);

        /// <summary>Get the hash code for this UIRadialGradientBrushData instance.</summary>
        /// <returns>
        ///     Hash code that is equal for any two instances describing the same brush.
        /// </returns>
        public override int GetHashCode() => ClassHelpers.GetHashCode(Opacity, Center, GradientOrigin, RadiusX, RadiusY);
    }
}
