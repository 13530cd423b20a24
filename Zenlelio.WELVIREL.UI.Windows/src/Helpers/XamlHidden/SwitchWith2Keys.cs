/*
 * Picks one value out of a multi-binding by bit flags: the first two bound values are OR-ed into a
 * mask, and the rest come as key/result pairs checked in order. The first pair whose key bits are
 * all set in the mask supplies the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Evaluates multiple binary flag values and selects multiple value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SwitchWith2Keys
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        private static Converter _Converter;

        /// <summary>
        /// Provides the value converter instance.
        /// </summary>
        public static IMultiValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : IMultiValueConverter
        {
            #region IMultiValueConverter implementation

            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Needs the two flag values plus at least one pair, and an even count so every key
                // has a result; any unset value leaves the target unchanged.
                if (values == DependencyProperty.UnsetValue || values == null || values.Length < 4
                    || (values.Length % 2) != 0 || values.Any(i => (i == DependencyProperty.UnsetValue)))
                    return Binding.DoNothing;
                // Collects the two flags and every key: Skip(2) followed by the even positions
                // picks values[2], values[4] and so on.
                var nrs = values
                    .Take(2)
                    .Concat(values
                    .Skip(2)
                    .Where((o, i) => ((i % 2) == 0)))
                    .ToList();
                var nrsInt = new List<int>();
                foreach (var nr in nrs)
                {
                    try
                    {
                        // Null converts to 0 through Convert.ToInt32 and numeric strings are
                        // parsed; a failing conversion is swallowed so the count check below
                        // rejects the whole input.
                        nrsInt.Add(nr as int? ?? System.Convert.ToInt32(nr));
                    }
                    catch (System.InvalidCastException) { }
                    catch (System.OverflowException) { }
                    catch (System.FormatException) { }
                }
                if (nrsInt.Count != nrs.Count)
                    return Binding.DoNothing;
                int indexKey = 2;
                var mask = nrsInt[0] | nrsInt[1];
                for (int i = 3; i < values.Length; i += 2)
                {
                    // Example: values 1, 4, 5, "A", 2, "B" give mask 5; key 5 fits, so "A" is
                    // returned. A key of 0 always matches.
                    if ((mask & nrsInt[indexKey]) == nrsInt[indexKey])
                        return values[i];
                    indexKey++;
                }
                // When no key matches, UnsetValue is returned, which makes the binding use its
                // fallback value.
                return DependencyProperty.UnsetValue;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }

            #endregion
        }

        #endregion
    }
}
