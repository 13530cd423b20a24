/*
 * Checks whether a bound number is at least the parameter. The value may be an int or a double,
 * and the parameter an int, a double or an invariant-culture numeric string; both are widened to
 * double before comparing. Types outside these, such as long or decimal, leave the target
 * unchanged, while a blank string parameter yields false. The converter is created once and shared
 * through ProvideValue and Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Mit dieser Klasse kann Auf ein größergleich von Parametern geprüft werden.
    /// </summary>
    public class IsGreaterEqualThanParameter : MarkupExtension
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
                // Exact runtime types are checked, so a float or short value gives DoNothing.
                if (value == null ||
                    value == DependencyProperty.UnsetValue ||
                    (value.GetType() != typeof(double) &&
                        value.GetType() != typeof(int)) ||
                    parameter == null ||
                    parameter == DependencyProperty.UnsetValue ||
                    (parameter.GetType() != typeof(double) &&
                        parameter.GetType() != typeof(int) &&
                        parameter.GetType() != typeof(string)))
                {
                    return Binding.DoNothing;
                }

                if (parameter is string parameterText &&
                    string.IsNullOrWhiteSpace(parameterText))
                {
                    return false;
                }

                // Both branches produce a double, so an int value is widened: 3 becomes 3.0.
                var compareValue = value is int ? (int)value : (double)value;
                // Strings are parsed with the invariant culture, so "2.5" is two and a half
                // whatever the UI culture. Example: value 3 with "2.5" gives true, and value 2.5
                // with 2.5 also gives true.
                var parameterValue = parameter is string parameterAsString ? double.Parse(parameterAsString, CultureInfo.InvariantCulture) : parameter is int ? (int)parameter : (double)parameter;
                return compareValue >= parameterValue;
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
