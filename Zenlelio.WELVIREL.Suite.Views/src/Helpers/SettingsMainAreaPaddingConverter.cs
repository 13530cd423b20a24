/*
 * Computes horizontal padding for an area from its available width. The padding shrinks as the
 * width drops below 968 and is clamped between 32 and 80. The markup extension returns one shared
 * converter, created on first use, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class SettingsMainAreaPaddingConverter : MarkupExtension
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
                double width;
                // Only a boxed double is accepted; an int width leaves the target unchanged.
                if (value != DependencyProperty.UnsetValue && value is not null && value is double)
                {
                    width = (double)value;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // Example: width 968 gives 80, width 904 gives 48, width 800 gives -4 and width
                // 1000 gives 96, before clamping.
                double padding = 80 - ((968 - width) * 0.5);
                // After clamping, the results above become 80, 48, 32 and 80.
                padding = Math.Max(32, Math.Min(80, padding));
                return new Thickness(padding, 0, padding, 0);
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
