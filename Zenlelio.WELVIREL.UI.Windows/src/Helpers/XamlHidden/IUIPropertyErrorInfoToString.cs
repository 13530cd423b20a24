using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Converts an InfoErrorInfo instance or ValidationError instance to a string value; uses "Error" if no info is available.
    /// </summary>
    /// <remarks>
    /// Parameter "Caption" return the caption in upper case followed by ": ", or if no caption is available nothing.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class IUIPropertyErrorInfoToString
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A single converter instance is shared by every binding that uses this extension.
            return _Converter ?? (_Converter = new Converter());
        }

        private static Converter _Converter;

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter
            : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // This accepts the error info directly or wrapped inside a WPF ValidationError's
                // ErrorContent.
                var errorInfo = value as IUIPropertyErrorInfo ?? (value as System.Windows.Controls.ValidationError)?.ErrorContent as IUIPropertyErrorInfo;
                // With the "Caption" parameter, only the caption prefix is produced; any other
                // parameter yields the message text.
                if (parameter != null && parameter.ToString() == "Caption")
                {
                    // When there is no error info, the resource caption is used instead.
                    var caption = (errorInfo != null) ? errorInfo.Caption : Properties.Resources.IUIPropertyErrorInfoError;
                    // An empty caption gives no prefix at all, rather than a bare ": ".
                    if (string.IsNullOrEmpty(caption))
                        return Binding.DoNothing;
                    // For example, the caption "Name" becomes "NAME: ".
                    return caption.ToUpper(CultureInfo.CurrentCulture) + ": ";
                }
                else
                {
                    // Without error info, a ValidationError shows its ErrorContent (or the resource text),
                    // any other value shows its own ToString, and null stays null.
                    var validationError = value as System.Windows.Controls.ValidationError;
                    if (errorInfo == null && validationError != null)
                        return validationError.ErrorContent?.ToString() ?? Properties.Resources.IUIPropertyErrorInfoError;
                    return (errorInfo != null) ? errorInfo.Text : value?.ToString();
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }
        }

        #endregion
    }
}
