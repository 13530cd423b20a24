using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Converts between <see cref="System.Nullable&lt;bool&gt;"/> and <see cref="bool"/> where null == false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class NullableBoolToBool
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

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter implementation

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // An unset source leaves the target unchanged.
                if (value == DependencyProperty.UnsetValue)
                    return Binding.DoNothing;
                // A boxed bool arrives as bool and unboxes to bool?. Null and any other type give
                // false.
                return (value as bool?).GetValueOrDefault();
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only a real bool is written back, so a null coming from a three-state control is
                // not pushed to the source.
                if (value == null || value == DependencyProperty.UnsetValue || value.GetType() != typeof(bool))
                    return Binding.DoNothing;
                return (bool)value;
            }

            #endregion
        }

        #endregion
    }
}
