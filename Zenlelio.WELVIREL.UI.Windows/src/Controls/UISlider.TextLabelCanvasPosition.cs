/*
 * Computes a non-negative canvas offset for a slider text label from two or three bound doubles,
 * picking the formula by the string converter parameter. Convert first screens the inputs as a
 * whole; then each parameter case unboxes its values, checks them with IsNumber and derives an
 * offset, and the result is floored at zero. ConvertBack is unsupported, so the binding runs one
 * way only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UISlider
    {
        private sealed class TextLabelCanvasPosition : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Bindings pass two or three values. Any other count, or a null or unset array,
                // yields Binding.DoNothing, which leaves the target as it is instead of writing a
                // value.
                if (values == null || values == DependencyProperty.UnsetValue || values.Length < 2 || values.Length > 3)
                {
                    return Binding.DoNothing;
                }
                // The formula is chosen by a string ConverterParameter. Any other parameter type
                // is skipped the same way.
                if (parameter == null || parameter.GetType() != typeof(string))
                {
                    return Binding.DoNothing;
                }
                // Unset entries appear while a source binding has not resolved yet, so the update
                // waits until every input exists.
                if (values.Any(value => value == null || value == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }
                var format = parameter as string;
                double value1;
                double value2;
                double value3;
                switch (format)
                {
                    // Centres one extent on another as half of the first value minus half of the
                    // second. For example, 100 and 30 give 35.
                    case "hMinH":
                        value1 = (double)values[0];
                        value2 = (double)values[1];
                        if (!value1.IsNumber() || !value2.IsNumber())
                        {
                            return Binding.DoNothing;
                        }
                        value3 = 0.5 * value1 - 0.5 * value2;
                        break;
                    case "hMaxH":
                        value1 = (double)values[0];
                        value2 = (double)values[1];
                        if (!value1.IsNumber() || !value2.IsNumber())
                        {
                            return Binding.DoNothing;
                        }
                        value3 = 0.5 * value1 - 0.5 * value2;
                        break;
                    // Both cases add the third value as an offset: first minus second plus third.
                    // For example, 50, 20 and 5 give 35. A two-value binding yields DoNothing.
                    case "hMinV":
                    case "hMaxV":
                        if (values.Length != 3)
                        {
                            return Binding.DoNothing;
                        }
                        value1 = (double)values[0];
                        value2 = (double)values[1];
                        var value4 = (double)values[2];
                        if (!value1.IsNumber() || !value2.IsNumber() || !value4.IsNumber())
                        {
                            return Binding.DoNothing;
                        }
                        value3 = value1 - value2 + value4;
                        break;
                    case "vMinV":
                        if (values.Length != 3)
                        {
                            return Binding.DoNothing;
                        }
                        value1 = (double)values[0];
                        value2 = (double)values[1];
                        value4 = (double)values[2];
                        if (!value1.IsNumber() || !value2.IsNumber() || !value4.IsNumber())
                        {
                            return Binding.DoNothing;
                        }
                        // Each half is rounded away from zero before the subtraction. For example,
                        // 100, 21 and 15 give 100 - (11 + 8) = 81 rather than 82.
                        value3 = value1 - (Math.Round(0.5 * value2, MidpointRounding.AwayFromZero) + Math.Round(0.5 * value4, MidpointRounding.AwayFromZero));
                        break;
                    // Takes only two values and reuses value3 as an input. The result is half of
                    // the first value minus half of the second.
                    case "vMaxV":
                        value2 = (double)values[0];
                        value3 = (double)values[1];
                        if (!value2.IsNumber() || !value3.IsNumber())
                        {
                            return Binding.DoNothing;
                        }
                        value3 = 0.5 * value2 - 0.5 * value3;
                        break;
                    // An unknown parameter string is treated as a usage error and throws, while
                    // bad values are only skipped.
                    default:
                        throw new ArgumentException("Invalid text format", "parameter");
                }
                // Negative results are clamped, so a label wider than its space sits at 0. For
                // example, 20 and 40 give -10, which becomes 0.
                if (value3 < 0.0) value3 = 0.0;
                return value3;
            }

            /// <summary>
            /// Positions are only computed from the slider's values; converting back throws.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
        }
    }
}
