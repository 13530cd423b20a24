using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    /// <summary>
    /// Binds the SelectedItem of one of several lists that share one selection: values are [selected item, the list's
    /// items]. The list shows the selected item only when it holds it, and a list that drops its selection (because
    /// the item was chosen in another list) leaves the shared selection alone.
    /// </summary>
    public class SharedSelectionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Length == 2 && values[1] is IEnumerable items && items.Cast<object>().Contains(values[0]) ? values[0] : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return [value ?? Binding.DoNothing, Binding.DoNothing];
        }
    }
}
