using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Converts an object reference to Boolean. Returns only "false" if the object reference is "null" or an empty string.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ObjectNullOrEmptyStringToBool
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The shared instance is also reachable through Instance for use from code.
            return Instance;
        }

        private static Converter _Converter;

        /// <summary>
        /// Provides the value converter instance.
        /// </summary>
        public static IValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        #region Converter

        private class Converter : IValueConverter
        {
            #region IValueConverter implementation

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue)
                    return Binding.DoNothing;
                // The flag is true when the value is "empty": null or a zero-length string.
                // Whitespace counts as non-empty.
                var stringValid = value == null;
                if (!stringValid && value is string)
                    stringValid = string.IsNullOrEmpty((string)value);
                // By default the result is true for non-empty values, and the "negate" parameter
                // inverts it. The parameter match is exact and case-sensitive.
                return ((parameter as string) == "negate") ? stringValid : !stringValid;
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
