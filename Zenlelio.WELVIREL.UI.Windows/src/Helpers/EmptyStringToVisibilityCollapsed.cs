/*
 * Maps a bound value to Visibility: a non-empty string is shown and anything else is collapsed,
 * and the parameter "negate" swaps the two results. ProvideValue and the static Instance both hand
 * out one converter, which is created on first access and then shared by every use in markup.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class EmptyStringToVisibilityCollapsed : MarkupExtension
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

        /// <summary>
        /// The first read stores a new converter in _Converter, and later reads return that same
        /// object.
        /// </summary>
        public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IValueConverter
        {
            #region Methods

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only the exact, case-sensitive string "negate" flips the mapping; any other
                // parameter, null included, keeps the default.
                if (parameter as string == "negate")
                {
                    return string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    // A value that is not a string, such as the int 5, casts to null here and
                    // counts as empty, so it collapses.
                    return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion

        }

        #endregion

    }
}
