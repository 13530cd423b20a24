/*
 * Formats one of two doubles as text, choosing which one by a flag and using a fixed-point
 * precision wide enough for both. When the third binding value is true the minimum is shown,
 * otherwise the maximum. ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UISlider
    {
        private sealed class TextLabelPrecision : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values == DependencyProperty.UnsetValue || values.Length != 3)
                {
                    return Binding.DoNothing;
                }
                // Exact runtime types are compared, so a boxed int where a double is expected
                // yields DoNothing.
                if (values[0].GetType() != typeof(double) || values[1].GetType() != typeof(double) || values[2].GetType() != typeof(bool))
                {
                    return Binding.DoNothing;
                }
                var maxValue = (double)values[0];
                var minValue = (double)values[1];
                var isOverSelection = (bool)values[2];
                var maxValueLength = DoubleFloatHelpers.GetMantissaLength(maxValue);
                var minValueLength = DoubleFloatHelpers.GetMantissaLength(minValue);
                var theValue = isOverSelection ? minValue : maxValue;
                // The digit count is the larger of the two GetMantissaLength results, so both
                // bounds share one precision. For example, counts 2 and 0 give format F2, and 3.5
                // becomes 3.50, with the decimal separator taken from the current culture.
                return theValue.ToString("F" + Math.Max(maxValueLength, minValueLength).ToString());
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
        }
    }
}
