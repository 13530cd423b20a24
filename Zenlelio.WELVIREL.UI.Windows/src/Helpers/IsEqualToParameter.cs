/*
 * Compares a bound value with the parameter and reports a bool. Plain equality is tried first,
 * then a comparison through DoubleFloatHelpers when both are doubles or both are floats, and
 * finally membership when the parameter is a sequence. IsNotEqualToParameter negates this
 * converter's result. ProvideValue and Instance share one lazily created instance.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class IsEqualToParameter : MarkupExtension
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

                // object.Equals treats two nulls as equal and also compares the type of boxed
                // numbers, so the int 1 and the double 1.0 differ.
                var result = Equals(value, parameter);
                if (!result)
                {
                    if (value is double d && parameter is double p)
                    {
                        // This is reached only when both are doubles, and a result of 0 from
                        // DoubleFloatHelpers.Compare counts as equal.
                        result = DoubleFloatHelpers.Compare(d, p) == 0;
                    }
                    else if (value is float f && parameter is float pf)
                    {
                        result = DoubleFloatHelpers.Compare(f, pf) == 0;
                    }
                    else if (parameter is IEnumerable enumerable)
                    {
                        // A string parameter is a sequence of chars, so the value 'b' matches
                        // "abc", while the int 1 does not match "1".
                        result = enumerable.Cast<object>().Any(o => Equals(value, o));
                    }
                }

                return result;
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
