/*
 * Counts the items of a bound IEnumerable by walking it once. Null gives 0, while unset or
 * non-enumerable values leave the target unchanged. One shared converter, created on first use,
 * backs ProvideValue and Instance.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class GetIEnumerableCount : MarkupExtension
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
                // Null is checked before the unset test, so a missing collection shows 0 instead
                // of keeping the old count.
                if (value == null)
                {
                    return 0;
                }

                if (value == DependencyProperty.UnsetValue ||
                    !(value is System.Collections.IEnumerable enumerable))
                {
                    return Binding.DoNothing;
                }

                var count = 0;

                // Every item is visited even when the source has a Count, so lazy sequences are
                // fully enumerated. A string counts its characters, so "abc" gives 3.
                var enumerator = enumerable.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    count++;
                }

                return count;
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
