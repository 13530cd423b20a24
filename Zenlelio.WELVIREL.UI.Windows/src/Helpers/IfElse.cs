/*
 * Chooses between two bound values in a MultiBinding. The first value is a bool condition; the
 * second value is returned when it is true and the third when it is false. Input of any other
 * shape leaves the target unchanged. One converter, created lazily, is shared by ProvideValue and
 * Instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class IfElse : MarkupExtension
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

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Exactly three values are required, none unset, with a boxed bool first. A null
                // condition fails the is bool test and yields DoNothing.
                if (values == null ||
                    values == DependencyProperty.UnsetValue ||
                    values.Length != 3 ||
                    values.Any(i => i == DependencyProperty.UnsetValue) ||
                    !(values[0] is bool))
                {
                    return Binding.DoNothing;
                }

                if ((bool)values[0] == false)
                {
                    // The chosen value is returned as is, without conversion to targetType.
                    return values[2];
                }
                else
                {
                    return values[1];
                }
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
