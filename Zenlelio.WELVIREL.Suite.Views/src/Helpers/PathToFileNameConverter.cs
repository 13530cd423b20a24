/*
 * Extracts the file name from a rooted file path for display. The markup extension returns one
 * shared converter, created on first use, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class PathToFileNameConverter : MarkupExtension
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
                // A path counts as a file only when it is rooted and has an extension. Example:
                // "C:\Data\report.rtf" gives "report.rtf", while "C:\Data\Logs" leaves the target
                // unchanged.
                if (value != DependencyProperty.UnsetValue &&
                    value is string input &&
                    !string.IsNullOrWhiteSpace(input) &&
                    Path.IsPathRooted(input) &&
                    Path.HasExtension(input))
                {
                    return Path.GetFileName(input);
                }
                else
                {
                    return Binding.DoNothing;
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
