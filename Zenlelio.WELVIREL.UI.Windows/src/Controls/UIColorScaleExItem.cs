/*
 * Holds one colour scale item with a range, a brush and a secondary tick frequency, each set
 * through SetProperty. Start and end colours are not stored; they are read from the brush's first
 * and last gradient stop, or from a solid brush's single colour. Setting either colour builds a
 * new frozen top-to-bottom linear gradient from it and the current other colour. The interface
 * members convert UIColorData and route through those same colour setters.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIColorScaleExItem : UIViewModel, IUIColorScaleExItem
    {
        private double _Range = double.NaN;

        public double Range
        {
            get => _Range;
            set => SetProperty(ref _Range, value);
        }

        private Brush _Brush = Brushes.Transparent;
        public Brush Brush
        {
            get => _Brush;
            set => SetProperty(ref _Brush, value);
        }

        public Color StartColor
        {
            get
            {
                if (Brush is GradientBrush gb) return gb.GradientStops.First().Color;
                if (Brush is SolidColorBrush sb) return sb.Color;
                return Colors.Transparent;
            }
            set
            {
                // Brush starts as Transparent, so it is null only after being set to null; in that
                // case a single solid brush of the given colour is made.
                if (Brush == null)
                {
                    Brush = new SolidColorBrush(value);
                    Brush.Freeze();
                }
                else
                {
                    // Comparing first keeps a matching brush in place; otherwise even a solid
                    // brush becomes a two-stop gradient. For example, a solid red brush given
                    // StartColor blue gives blue at Point(0,0) fading to red at Point(0,1).
                    if (StartColor != value)
                    {
                        Brush = new LinearGradientBrush(value, EndColor, new Point(0, 0), new Point(0, 1));
                        Brush.Freeze();
                    }
                }
            }
        }

        public Color EndColor
        {
            get
            {
                if (Brush is GradientBrush gb) return gb.GradientStops.Last().Color;
                if (Brush is SolidColorBrush sb) return sb.Color;
                return Colors.Transparent;
            }
            set
            {
                if (Brush == null)
                {
                    Brush = new SolidColorBrush(value);
                    Brush.Freeze();
                }
                else
                {
                    if (EndColor != value)
                    {
                        Brush = new LinearGradientBrush(StartColor, value, new Point(0, 0), new Point(0, 1));
                        Brush.Freeze();
                    }
                }
            }
        }

        private double _SecondaryTicksFrequency = double.NaN;
        public double SecondaryTicksFrequency
        {
            get => _SecondaryTicksFrequency;
            set => SetProperty(ref _SecondaryTicksFrequency, value);
        }

        UIColorData IUIColorScaleExItem.StartColor
        {
            get => StartColor.ToUIColorData();
            set
            {
                var cv = value.ToColor();
                if (StartColor != cv)
                {
                    StartColor = cv;
                    // The colour setter only assigns Brush, so the StartColor change is raised
                    // here explicitly.
                    OnPropertyChanged(nameof(StartColor));
                }
            }
        }

        UIColorData IUIColorScaleExItem.EndColor
        {
            get => EndColor.ToUIColorData();
            set
            {
                var cv = value.ToColor();
                if (EndColor != cv)
                {
                    EndColor = cv;
                    OnPropertyChanged(nameof(EndColor));
                }
            }
        }
    }
}
