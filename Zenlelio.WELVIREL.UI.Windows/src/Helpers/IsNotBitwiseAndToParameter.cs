/*
 * Reports true when at least one bit of the parameter is missing from the value, which is the
 * negation of IsBitwiseAndToParameter for convertible inputs. Both sides become Int32, and input
 * that cannot be converted leaves the target unchanged. One converter, created on first access,
 * serves ProvideValue and Instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class IsNotBitwiseAndToParameter : MarkupExtension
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

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                try
                {
                    // There is no explicit null branch, but Convert.ToInt32(null) returns 0, so
                    // null behaves as 0 here as well.
                    var x = (value as int?) ?? System.Convert.ToInt32(value);
                    var y = (parameter as int?) ?? System.Convert.ToInt32(parameter);
                    // Example: value 6 and parameter 5 give 6 & 5 = 4, which differs from 5, so
                    // the result is true; parameter 4 gives false. A parameter of 0 gives false
                    // for any value.
                    return (x & y) != y;
                }
                catch (FormatException)
                {
                    // Non-numeric strings such as "abc" land here; overflow and types that cannot
                    // be converted are handled the same way below.
                    return Binding.DoNothing;
                }
                catch (OverflowException)
                {
                    return Binding.DoNothing;
                }
                catch (InvalidCastException)
                {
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
