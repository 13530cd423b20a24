/*
 * Reports whether the bound value is an instance of the Type given as parameter, counting derived
 * types and implemented interfaces through Type.IsInstanceOfType. One converter, created when
 * first requested, backs ProvideValue and Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class IsInstanceOfParameterType : MarkupExtension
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
                // Null on either side gives false before the unset test, so a missing value shows
                // as no match rather than leaving the target unchanged.
                if (value == null || parameter == null)
                {
                    return false;
                }
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue ||
                    !(parameter is Type parameterAsType))
                {
                    return Binding.DoNothing;
                }

                // Example: with typeof(FrameworkElement), a Button gives true and a string gives
                // false.
                return parameterAsType.IsInstanceOfType(value);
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
