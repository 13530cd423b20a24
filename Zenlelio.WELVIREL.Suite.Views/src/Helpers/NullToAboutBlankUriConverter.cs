/*
 * Turns a bound string into an absolute Uri and falls back to about:blank when it cannot, so the
 * target always gets a usable address. Converting back turns a Uri into its absolute text. The
 * markup extension returns one shared converter, created on first use.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class NullToAboutBlankUriConverter : MarkupExtension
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
                // An unset source value leaves the target unchanged instead of forcing
                // about:blank.
                if (value == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }
                // Null, non-string and relative input all fail here. For example, "docs/readme" is
                // not absolute and becomes about:blank.
                if (!Uri.TryCreate(value as string, UriKind.Absolute, out Uri uriResult))
                {
                    return new Uri("about:blank");
                }
                return uriResult;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }
                // Null or a non-Uri value becomes the string "about:blank", otherwise the Uri's
                // absolute form.
                return (value as Uri)?.AbsoluteUri ?? "about:blank";
            }

            #endregion
        }

        #endregion
    }
}
