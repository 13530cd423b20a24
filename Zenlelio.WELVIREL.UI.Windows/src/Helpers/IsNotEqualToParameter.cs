/*
 * Gives the opposite of IsEqualToParameter by running that converter and flipping its bool, so
 * every equality rule is kept in one place. ProvideValue and Instance share one converter made on
 * first access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class IsNotEqualToParameter : MarkupExtension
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
                // This reads IsEqualToParameter's lazily created converter, creating it if nothing
                // has done so yet.
                object isEqual = IsEqualToParameter.Instance.Convert(value, targetType, parameter, culture);
                if (!(isEqual is bool b))
                {
                    // Results that are not a bool, such as Binding.DoNothing for unset inputs, are
                    // passed through unchanged, so the target keeps its state.
                    return isEqual;
                }
                return !b;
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
