/*
 * Returns a star-sized grid length when a width reaches a threshold given as the converter
 * parameter, otherwise a zero-pixel length that hides the column or row. The markup extension
 * returns one shared converter, created on first use, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class WidthToGridLengthConverter : MarkupExtension
    {
        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #endregion

        #region Fields

        private static Converter _Converter;

        #endregion

        #region Properties

        public static IValueConverter Instance
        {
            get
            {
                return (_Converter ?? (_Converter = new Converter()));
            }
        }

        #endregion

        #region Nested Types

        private class Converter : IValueConverter
        {
            #region Methods

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                double width;
                double threshold;
                // The parameter must be a boxed finite double. A plain XAML ConverterParameter
                // arrives as a string and so leaves the target unchanged.
                if (value != DependencyProperty.UnsetValue && value is not null && value is double &&
                    parameter is double && !double.IsInfinity((double)parameter) && !double.IsNaN((double)parameter))
                {
                    width = (double)value;
                    threshold = (double)parameter;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // Example with threshold 600: width 600 gives 1*, width 599 gives 0 pixels. A NaN
                // width fails the comparison and also gives 0 pixels.
                if (width >= threshold)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0, GridUnitType.Pixel);
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        #endregion
    }
}
