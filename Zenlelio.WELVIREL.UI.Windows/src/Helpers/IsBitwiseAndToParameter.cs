/*
 * Tests whether every bit set in the parameter is also set in the value, after turning both into
 * Int32. Null counts as 0 on either side, and values that cannot become an int leave the target
 * unchanged. The one converter is created on first access and returned by ProvideValue and
 * Instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class IsBitwiseAndToParameter : MarkupExtension
    {
        #region Private Member

        private static Converter _Converter;

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #endregion

        #region Properties

        public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IValueConverter
        {
            #region Methods

            [SuppressMessage("Minor Code Smell", "S2219:Runtime type checking should be simplified", Justification = "Final solution can be very slow or be something unexpected!")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                try
                {
                    // A boxed int is used directly; other types, such as an enum or the string
                    // "6", go through Convert.ToInt32.
                    var x = value == null ? 0 : (value as int?) ?? System.Convert.ToInt32(value);
                    var y = parameter == null ? 0 : (parameter as int?) ?? System.Convert.ToInt32(parameter);
                    // Example: value 6 (binary 110) and parameter 4 give 6 & 4 = 4, so the result
                    // is true. Parameter 5 gives 4, not 5, so the result is false. A parameter of
                    // 0 or null is true for any value.
                    return (x & y) == y;
                }
                catch (FormatException)
                {
                    // Convert.ToInt32 raises this for a string that is not a number.
                    return Binding.DoNothing;
                }
                catch (OverflowException)
                {
                    // This is raised for numbers outside the Int32 range, such as a long above
                    // int.MaxValue.
                    return Binding.DoNothing;
                }
                catch (InvalidCastException)
                {
                    // This is raised for types that do not implement IConvertible.
                    return Binding.DoNothing;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion

        }

        #endregion

    }
}
