/*
 * Compares two values from a MultiBinding and reports whether the first is greater than the
 * second. Both are converted to double with the invariant culture, and to decimal if that fails.
 * When both attempts fail, the target is left unchanged. One converter made on first access serves
 * ProvideValue and Instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class IsGreaterThan : MarkupExtension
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

        public static IMultiValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IMultiValueConverter
        {
            #region Methods

            [SuppressMessage("Minor Code Smell", "S108:Nested blocks of code should not be left empty", Justification = "Exceptions are stupid to throw away.")]
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Exactly two values are required, and none may be unset.
                if (values == DependencyProperty.UnsetValue ||
                    values == null ||
                    values.Any(i => i == DependencyProperty.UnsetValue) ||
                    values.Length != 2)
                {
                    return Binding.DoNothing;
                }

                try
                {
                    var leftValue = System.Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                    var rightValue = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                    return leftValue > rightValue;
                }
                catch (InvalidCastException)
                {
                }
                catch (OverflowException)
                {
                }
                catch (FormatException)
                {
                }

                // A failed double conversion falls through to this second attempt with the same
                // inputs.
                try
                {
                    var leftValue = System.Convert.ToDecimal(values[0], CultureInfo.InvariantCulture);
                    var rightValue = System.Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);
                    return leftValue > rightValue;
                }
                catch (InvalidCastException)
                {
                }
                catch (OverflowException)
                {
                }
                catch (FormatException)
                {
                }

                // This is reached only when neither conversion succeeds, for example with a
                // non-numeric string such as "abc".
                return Binding.DoNothing;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion

        }

        #endregion

    }
}
