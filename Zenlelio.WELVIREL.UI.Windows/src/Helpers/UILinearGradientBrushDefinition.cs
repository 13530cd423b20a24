/*
 * Describes a linear gradient by its start and end points, on top of the UIBrushDefinition base
 * that supplies Color, Opacity and IsInvert. Equals adds an exact point comparison to the base
 * check. Brush either rebuilds the gradient stops with inverted colors or hands the points to
 * Color.GetAsBrush.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UILinearGradientBrushDefinition : UIBrushDefinition
    {
        public UILinearGradientBrushDefinition()
        {
            // The default runs diagonally from the top-left to the bottom-right corner in relative
            // coordinates.
            StartPoint = new Point(0, 0);
            EndPoint = new Point(1, 1);
        }

        public override bool Equals(UIBrushDefinition other)
        {
            if (!base.Equals(other))
            { 
                return false;
            }
            
            var lgOther = other as UILinearGradientBrushDefinition;
            if (lgOther != null)
            {
                // double.Epsilon is the smallest positive double, so each test passes only when
                // the coordinates are exactly equal; a NaN coordinate never matches.
                if (Math.Abs(StartPoint.X - lgOther.StartPoint.X) < double.Epsilon && Math.Abs(StartPoint.Y - lgOther.StartPoint.Y) < double.Epsilon &&
                    Math.Abs(EndPoint.X - lgOther.EndPoint.X) < double.Epsilon && Math.Abs(EndPoint.Y - lgOther.EndPoint.Y) < double.Epsilon)
                {
                    return true;
                }
            }

            // Reached when the points differ or other is not a linear gradient definition.
            return false;
        }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        public override System.Windows.Media.Brush Brush
        {
            get
            {
                // Without a color there is nothing to draw, so a transparent brush is returned.
                if (Color == null)
                {
                    return Brushes.Transparent;
                }

                // Assume all changes have taken place in the caller.
                if (IsInvert)
                {
                    // The inverted path builds the brush here and passes every stop color through
                    // UpdateColor with the current Opacity and IsInvert.
                    var gradientStops = Color.GetAsGradientStops();
                    if (gradientStops == null)
                    {
                        // Thrown when the color resource cannot be read as gradient stops.
                        throw new Exception("Wrong resource type accessed by given key.");
                    }

                    gradientStops = new GradientStopCollection(gradientStops.Select(gs =>
                            {
                                gs.Color = UIBrushDefinition.UpdateColor(gs.Color, Opacity, IsInvert);
                                return gs;
                            }));
                    var linBrush = new LinearGradientBrush(gradientStops, StartPoint, EndPoint);
                    // Freezing makes the brush read-only, which lets WPF share it across threads.
                    linBrush.Freeze();
                    return linBrush;
                }

                // Without inversion, opacity is passed on and Color builds the brush itself.
                return Color.GetAsBrush(StartPoint, EndPoint, Opacity);
            }
        }
    }
}
