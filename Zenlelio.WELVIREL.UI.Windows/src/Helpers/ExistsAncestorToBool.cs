/*
 * Reports as a bool whether the bound DependencyObject has an ancestor of the Type given as
 * parameter, as found by ExtendedVisualTreeHelper.FindAncestor. A value that is not a
 * DependencyObject, or a parameter that is not a Type, gives false rather than leaving the target
 * unchanged. One lazily created converter is shared through ProvideValue and Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class ExistsAncestorToBool : MarkupExtension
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

        public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IValueConverter
        {
            #region Methods

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                // A parameter that is not a Type, such as a type name given as a string, becomes
                // null here, and the result stays false.
                var ancestorType = parameter as Type;
                var exists = false;

                if (value is DependencyObject element && ancestorType != null)
                {
                    // The trailing 1 is passed through as is, and any non-null result counts as
                    // found.
                    var ancestor = ExtendedVisualTreeHelper.FindAncestor(element, ancestorType, 1);
                    if (ancestor != null)
                    {
                        exists = true;
                    }
                }

                return exists;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion

        }

        #endregion

    }
}
