using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Converts a multi-line string to the first line of the string. Also usable for "null" string.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class MultiLineToSingleLineString
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The converter is created lazily and shared across all uses of the extension.
            return _Converter ?? (_Converter = new Converter());
        }

        private static Converter _Converter;

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter implementation

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var str = value as string;
                if (str != null)
                {
                    // Only a CRLF pair is treated as a line break. Text using a bare "\n" or "\r"
                    // is returned whole.
                    var pos = str.IndexOf("\r\n", StringComparison.InvariantCulture);
                    // For example, "ab\r\ncd" gives "ab", and an empty string stays empty.
                    return (pos < 0) ? str : str.Substring(0, pos);
                }
                // A null value clears the target; any other non-string value leaves it unchanged.
                return value == null ? null : Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }

            #endregion
        }

        #endregion
    }
}
