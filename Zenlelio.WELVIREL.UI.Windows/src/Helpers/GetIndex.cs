/*
 * Finds the position of an item in a collection for a MultiBinding whose first value is the
 * collection and whose second is the item, then adds an offset taken from the parameter. The sum
 * is returned as an int, so a parameter of 1 gives one-based positions. ProvideValue and Instance
 * share one converter created on first access.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class GetIndex : MarkupExtension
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

        public static IMultiValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IMultiValueConverter
        {
            #region Methods

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Exactly two values are needed, none of them unset, and the first must be
                // enumerable; otherwise the target is left unchanged.
                if (values == DependencyProperty.UnsetValue ||
                    values == null ||
                    values.Any(i => i == DependencyProperty.UnsetValue) ||
                    values.Length != 2 ||
                    !(values[0] is System.Collections.IEnumerable enumerable))
                {
                    return Binding.DoNothing;
                }
                // An IList is searched directly; any other sequence is first copied into a
                // List<object> so that IndexOf is available.
                var items = enumerable as System.Collections.IList ?? enumerable.Cast<object>().ToList();
                // IndexOf gives -1 when the item is missing, so with an offset of 1 a missing item
                // yields 0.
                var index = items.IndexOf(values[1]);
                var offset = 0;
                if (parameter is string parameterAsString)
                {
                    // A string that does not parse sets offset to 0, and a double such as 1.7 is
                    // truncated to 1 below.
                    int.TryParse(parameterAsString, out offset);
                }
                else if (parameter is int parameterAsInt)
                {
                    offset = parameterAsInt;
                }
                else if (parameter is double parameterAsDouble)
                {
                    offset = (int)parameterAsDouble;
                }

                return offset + index;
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
