/*
 * Turns a rooted path into a directory path for display. The file extension decides whether the
 * path names a file or a directory. The markup extension returns one shared converter, created on
 * first use, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class PathToDirectoryConverter : MarkupExtension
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
                // Unset, non-string, blank and relative input, such as "folder\file.txt", all
                // leave the target unchanged.
                if (value != DependencyProperty.UnsetValue &&
                    value is string input &&
                    !string.IsNullOrWhiteSpace(input) &&
                    Path.IsPathRooted(input))
                {
                    // Example: "C:\Data\report.rtf" gives "C:\Data", while "C:\Data\Logs" is
                    // returned as is. A directory whose name contains a dot, such as "C:\v1.2",
                    // counts as a file and gives "C:\".
                    if (Path.HasExtension(input))
                    {
                        return Path.GetDirectoryName(input);
                    }
                    else
                    {
                        return input;
                    }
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
