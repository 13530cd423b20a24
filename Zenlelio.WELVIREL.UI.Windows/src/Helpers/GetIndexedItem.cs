/*
 * Picks the item at a given position of a sequence. The position comes from the converter
 * parameter for a single binding, or from the second value of a MultiBinding. The multi-value
 * Convert checks its two values and hands them to the single-value Convert, so both paths follow
 * the same index rules. The one converter, created lazily and returned by ProvideValue and
 * Instance, implements both converter interfaces.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class GetIndexedItem : MarkupExtension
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

        private class Converter : IValueConverter, IMultiValueConverter
        {
            #region Methods

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue ||
                    !(value is IEnumerable enumerable))
                {
                    return Binding.DoNothing;
                }

                // The index starts at 0, so a missing or unrecognized parameter, or a string that
                // int.TryParse rejects (which also sets 0), selects the first item.
                var index = 0;
                if (parameter is string parameterAsString)
                {
                    int.TryParse(parameterAsString, out index);
                }
                else if (parameter is int parameterAsInt)
                {
                    index = parameterAsInt;
                }
                else if (parameter is double parameterAsDouble)
                {
                    // The cast truncates toward zero, so 2.9 gives 2 and -0.5 gives 0.
                    index = (int)parameterAsDouble;
                }

                // A negative position gives null rather than DoNothing, so the target is cleared.
                if (index < 0)
                {
                    return null;
                }

                // The loop walks forward while counting the index down. With items a, b, c and
                // index 1, the first pass decrements to 0 and the second returns b. An index past
                // the end, such as 5, runs the loop out and returns null.
                var enumerator = enumerable.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (index == 0)
                    {
                        return enumerator.Current;
                    }
                    index--;
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Unlike the single-value path, null values here leave the target unchanged
                // instead of reaching the loop.
                if (values == DependencyProperty.UnsetValue ||
                    values == null ||
                    values.Length != 2 ||
                    values[0] == DependencyProperty.UnsetValue ||
                    values[0] == null ||
                    values[1] == DependencyProperty.UnsetValue ||
                    values[1] == null)
                {
                    return Binding.DoNothing;
                }

                // values[1] takes the parameter's place, so it may be an int, a double or a
                // numeric string.
                return Convert(values[0], targetType, values[1], culture);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion

        }

        #endregion

    }
}
