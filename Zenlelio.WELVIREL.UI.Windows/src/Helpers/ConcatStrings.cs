using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    ///     A multi value converter joining the bound values, in the order they are bound, into one string;
    ///     null and unset values are left out.
    /// </summary>
    public sealed class ConcatStrings : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides the joining converter. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null)
                {
                    return string.Empty;
                }

                return string.Concat(values.Where(value => value != null && value != DependencyProperty.UnsetValue)
                                           .Select(value => System.Convert.ToString(value, culture)));
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
