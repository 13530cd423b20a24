/*
 * Builds an automation id for a list entry from a multi-binding: the entry's own automation id if
 * it has one, otherwise a prefix followed by the entry's position in the list. The prefix is the
 * converter parameter plus any extra bound values, and the position falls back to the selected
 * item's position when the entry itself is not found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Gets automation id from index inside list, or automaion id from IUIAutomation
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ListItemAutomationId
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
                // At least three values are needed (the list, the item and the selected item), and
                // any unset value among them leaves the target unchanged.
                if (values == DependencyProperty.UnsetValue || values == null || values.Length < 3 || values.Any(i => (i == DependencyProperty.UnsetValue)))
                    return Binding.DoNothing;
                if (values[0] == null)
                    return Binding.DoNothing;
                // An IList is used directly; any other enumerable is copied into a new list on
                // each call so IndexOf can be used.
                var list = values[0] as IList ?? (values[0] as IEnumerable)?.Cast<object>().ToList();
                if (list == null)
                    return Binding.DoNothing;

                var item = values[1];
                var selectedItem = values[2];
                // An item's own non-null AutomationId wins over the index-based id, but only once
                // the list checks above have passed.
                if (item is IUIAutomationId autoId && autoId.AutomationId != null)
                    return autoId.AutomationId;

                string result = parameter?.ToString() ?? string.Empty;
                // Values from index 3 on are appended in order, null ones skipped and localization
                // data formatted with the invariant culture.
                for (int i = 3; i < values.Length; i++)
                {
                    var obj = values[i];
                    if (obj != null)
                    {
                        string str = (obj is UILocalizationData locData) ? locData.GetLocalizedAndFormatted(System.Globalization.CultureInfo.InvariantCulture) : System.Convert.ToString(obj, System.Globalization.CultureInfo.InvariantCulture);
                        result += str;
                    }
                }
                var index = list.IndexOf(item);
                if (index < 0)
                    index = list.IndexOf(selectedItem);
                // Example: parameter "Row", values[3] "_" and the item at index 2 give "Row_2"; an
                // item found in neither position gives an empty string.
                return (index < 0) ? "" : result + index;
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
