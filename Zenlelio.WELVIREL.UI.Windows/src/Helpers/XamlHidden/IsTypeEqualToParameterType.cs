/*
 * Reports as a bool whether a bound object's runtime type is exactly the Type given as the
 * converter parameter; one shared converter instance serves every use of the markup extension.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Checks if object is same type as given type
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class IsTypeEqualToParameterType
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        private static Converter _Converter;

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter implementation

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Null or unset input leaves the target unchanged rather than reporting false.
                if ((value == null) || (value == DependencyProperty.UnsetValue) || (parameter == DependencyProperty.UnsetValue))
                    return Binding.DoNothing;
                // The comparison is exact, so a derived type does not match its base: a Button
                // value with parameter typeof(Control) gives false. A null parameter gives false,
                // and a parameter that is not a Type makes the cast throw.
                return (value.GetType() == (Type)parameter);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }

            #endregion
        }

        #endregion
    }
}
