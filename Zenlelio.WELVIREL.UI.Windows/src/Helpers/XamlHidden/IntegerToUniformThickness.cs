/*
 * Turns one bound number into a Thickness with the same width on all four sides, for use as a XAML
 * value converter. ProvideValue and the static Instance property hand out the same lazily created
 * converter, so markup and code share one object.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Converts an integer to an uniform thinckness
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class IntegerToUniformThickness
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        private static Converter _Converter;

        /// <summary>
        /// Provides the value converter instance.
        /// </summary>
        public static System.Windows.Data.IValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter implementation

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // An unset or null source leaves the target as it is instead of producing a zero
                // thickness.
                if (value == System.Windows.DependencyProperty.UnsetValue || value == null)
                    return System.Windows.Data.Binding.DoNothing;
                return new System.Windows.Thickness(System.Convert.ToDouble(value));
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only source-to-target conversion is supported; writing back throws.
                throw new System.NotImplementedException();
            }

            #endregion
        }

        #endregion
    }
}
