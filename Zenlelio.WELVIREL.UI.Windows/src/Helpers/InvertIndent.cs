/*
 * Negates every side of a bound Thickness, so a margin of 4,0,2,0 becomes -4,0,-2,0. Because
 * negating twice restores the input, ConvertBack reuses Convert. A single converter made on first
 * access backs ProvideValue and Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class InvertIndent : MarkupExtension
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
                // Values that are not a Thickness, null included, leave the target unchanged, and
                // the parameter is ignored.
                if (value == DependencyProperty.UnsetValue ||
                    !(value is Thickness thickness))
                {
                    return Binding.DoNothing;
                }

                return new Thickness(-thickness.Left, -thickness.Top, -thickness.Right, -thickness.Bottom);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Applying the negation again undoes it, so the source gets back the original
                // sides.
                return Convert(value, targetType, parameter, culture);
            }

            #endregion

        }

        #endregion

    }
}
