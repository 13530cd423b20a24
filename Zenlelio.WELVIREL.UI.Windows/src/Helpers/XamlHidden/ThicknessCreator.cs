/*
 * Two converters for building and reading Thickness values in XAML bindings. ThicknessCreator
 * takes either one bound Thickness, number or string, or four separate side bindings, and
 * multiplies the result side by side by a parameter; both forms run on the same converter object.
 * ThicknessToDouble reads one side, or the sum of two opposite sides, out of a Thickness. Each
 * class lazily creates one converter in a static field and hands it out from both Instance and
 * ProvideValue.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Creates a default thickness that multiplies the left, top, right and bottom parameters with this multiplier / left, top right bottom values in Thickness.
    /// </summary>
    public class ThicknessCreator
        : System.Windows.Markup.MarkupExtension
    {
        private static Converter _Converter;

        /// <summary>
        /// Provides the value converter instance.
        /// </summary>
        public static IValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #region Converter

        /// <summary>
        /// Implements both converter interfaces, so the same Instance can be set on a single
        /// Binding or on a MultiBinding.
        /// </summary>
        private class Converter
            : System.Windows.Data.IValueConverter,
              System.Windows.Data.IMultiValueConverter
        {
            #region IValueConverter members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // An unset source or parameter leaves the target as it is; null ones do not, since
                // they become a zero value or a multiplier of 1 below.
                if (value == DependencyProperty.UnsetValue || parameter == DependencyProperty.UnsetValue)
                    return Binding.DoNothing;
                // A value GetThicknessValue cannot read, such as a boxed int, counts as zero
                // thickness, so the result is zero on all sides.
                var thicknessValue = GetThicknessValue(value) ?? new Thickness(0.0);
                var multiplier = GetThicknessValue(parameter) ?? new Thickness(1.0);
                // Example: value 5 with parameter "1,0,-1,0" gives 5,0,-5,0; value "2,4" with
                // parameter "3" gives 6,12,6,12.
                return new Thickness(
                    thicknessValue.Left* multiplier.Left,
                    thicknessValue.Top* multiplier.Top,
                    thicknessValue.Right* multiplier.Right,
                    thicknessValue.Bottom* multiplier.Bottom
                );
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only source-to-target conversion is supported; writing back throws.
                throw new System.NotImplementedException();
            }

            #endregion

            #region IMultiValueConverter members

            /// <summary>
            /// Converts the multiple value bindings to the thickness.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // [0] left value
                // [1] top value
                // [2] right value
                // [3] bottom value
                // parameter: thickness multiplier for all four values
                if (values == DependencyProperty.UnsetValue || parameter == DependencyProperty.UnsetValue || values.Length != 4)
                    return Binding.DoNothing;
                // Sides are taken in the order left, top, right, bottom; a side that is null,
                // blank or neither double nor string counts as 0.
                var thicknessValue = new Thickness(
                    GetDoubleValue(values[0])??0.0,
                    GetDoubleValue(values[1]) ?? 0.0,
                    GetDoubleValue(values[2]) ?? 0.0,
                    GetDoubleValue(values[3]) ?? 0.0
                );
                // Example: values "2", "4", null and 1.5 with parameter "2" give 4,8,0,3.
                var multiplier = GetThicknessValue(parameter) ?? new Thickness(1.0);
                return new Thickness(
                    thicknessValue.Left * multiplier.Left,
                    thicknessValue.Top * multiplier.Top,
                    thicknessValue.Right * multiplier.Right,
                    thicknessValue.Bottom * multiplier.Bottom
                );
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // The multi-binding form is one-way as well; writing back throws.
                throw new System.NotImplementedException();
            }

            /// <summary>
            /// Gets the double value.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            /// <returns>The double value.</returns>
            private static double? GetDoubleValue(object value)
            {
                // Only a boxed double is taken as is; ints and other numeric types fall through
                // and, not being strings, give null.
                if (value is double)
                    return (double)value;
                var valueStr = value as string;
                if (string.IsNullOrWhiteSpace(valueStr))
                    return null;
                // Strings are parsed with the invariant culture, so "1.5" reads the same in every
                // UI culture.
                object convertedObj = System.ComponentModel.TypeDescriptor.GetConverter(typeof(double)).ConvertFromInvariantString(valueStr);
                if (convertedObj is double)
                    return (double)convertedObj;
                return null;
            }
            #endregion

            /// <summary>
            ///  Converts from various types to the thickness (4-tuple, 2-tuple, or single).
            /// </summary>
            /// <param name="value">The value to convert.</param>
            /// <returns>The thickness value.</returns>
            private static Thickness? GetThicknessValue(object value)
            {
                // Strings go through the invariant-culture ThicknessConverter, which accepts one
                // value for all sides, two for left/right and top/bottom, or four for left, top,
                // right and bottom.
                if (value is Thickness)
                    return (Thickness)value;
                if (value is double)
                    return new Thickness((double)value);
                var valueStr = value as string;
                if (string.IsNullOrWhiteSpace(valueStr))
                    return null;
                object convertedObj = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Windows.Thickness)).ConvertFromInvariantString(valueStr);
                if (convertedObj is Thickness)
                    return (Thickness)convertedObj;
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Double value from thickness
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ThicknessToDouble
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Filled on first use by either ProvideValue or Instance; both return the same object.
        /// </summary>
        private static Converter _Converter;

        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        /// <summary>
        /// Provides the value converter instance.
        /// </summary>
        public static IValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter implementation

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Thickness thickness;
                string paramStr;
                // Needs a boxed Thickness and a string parameter; otherwise the target is left
                // unchanged.
                if ((value != DependencyProperty.UnsetValue) && (value is Thickness) &&
                    ((paramStr = parameter as string) != null))
                    thickness = (Thickness) value;
                else
                    return Binding.DoNothing;

                // Parameter names are trimmed and compared without regard to case, so " left "
                // matches Left.
                paramStr = paramStr.Trim();
                if (paramStr.Equals("Left", StringComparison.InvariantCultureIgnoreCase))
                    return thickness.Left;
                if (paramStr.Equals("Top", StringComparison.InvariantCultureIgnoreCase))
                    return thickness.Top;
                if (paramStr.Equals("Right", StringComparison.InvariantCultureIgnoreCase))
                    return thickness.Right;
                if (paramStr.Equals("Bottom", StringComparison.InvariantCultureIgnoreCase))
                    return thickness.Bottom;
                // Example: for 1,2,3,4, "LeftRight" gives 4 and "TopBottom" gives 6.
                if (paramStr.Equals("LeftRight", StringComparison.InvariantCultureIgnoreCase))
                    return thickness.Left
                            + thickness.Right;
                if (paramStr.Equals("TopBottom", StringComparison.InvariantCultureIgnoreCase))
                    return thickness.Top
                            + thickness.Bottom;
                // An unknown parameter name leaves the target unchanged.
                return Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }

            #endregion
        }

        #endregion
    }
}
