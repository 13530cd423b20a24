/*
 * Describes a radial gradient by its center, gradient origin and radii, on top of the
 * UIBrushDefinition base that supplies Color and Opacity. Equals adds an exact geometry comparison
 * to the base check. Brush hands that geometry to Color.GetAsBrush.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UIRadialGradientBrushDefinition : UIBrushDefinition
    {
        #region Constructors

        public UIRadialGradientBrushDefinition()
        {
            // The defaults centre the gradient and its origin in the relative box, and the radii
            // of 0.5 reach each edge.
            Center = new Point(0.5, 0.5);
            GradientOrigin = new Point(0.5, 0.5);
            RadiusX = 0.5;
            RadiusY = 0.5;
        }
        #endregion Constructors

        #region Methods

        public override bool Equals(UIBrushDefinition other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            var rgOther = other as UIRadialGradientBrushDefinition;
            if (rgOther != null)
            {
                // Because double.Epsilon is the smallest positive double, every geometry value
                // must match exactly; a NaN value never matches.
                if (Math.Abs(Center.X - rgOther.Center.X) < double.Epsilon && Math.Abs(Center.Y - rgOther.Center.Y) < double.Epsilon &&
                    Math.Abs(GradientOrigin.X - rgOther.GradientOrigin.X) < double.Epsilon && Math.Abs(GradientOrigin.Y - rgOther.GradientOrigin.Y) < double.Epsilon &&
                    Math.Abs(RadiusX - rgOther.RadiusX) < double.Epsilon && Math.Abs(RadiusY - rgOther.RadiusY) < double.Epsilon)
                {
                    return true;
                }
            }

            // Reached when any value differs or other is not a radial gradient definition.
            return false;
        }
        #endregion Methods

        #region Properties

        public Point Center { get; set; }

        public Point GradientOrigin { get; set; }

        public double RadiusX { get; set; }

        public double RadiusY { get; set; }

        /// <summary>
        /// Unlike the linear definition, there is no inversion branch; only Opacity is passed to
        /// Color along with the geometry.
        /// </summary>
        public override System.Windows.Media.Brush Brush
        {
            get
            {
                if (Color == null)
                {
                    // Without a color, a transparent brush is returned.
                    return Brushes.Transparent;
                }

                // Assume all changes have taken place in the caller.
                return Color.GetAsBrush(Center, GradientOrigin, RadiusX, RadiusY, Opacity);
            }
        }
        #endregion Properties
    }
}
