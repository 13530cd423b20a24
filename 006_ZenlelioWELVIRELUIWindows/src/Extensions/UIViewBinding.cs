using System;
using System.Globalization;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Extensions
{
    /// <summary>
    /// A binding to the data context that gives the view exported for that view model
    /// (<see cref="SimpleComponentModelHelperExtensions.GetView"/>), with the view model as the
    /// view's data context. No view model gives no view.
    /// </summary>
    public class UIViewBinding : Binding
    {
        public UIViewBinding()
        {
            Converter = ViewConverter.Instance;
        }

        private sealed class ViewConverter : IValueConverter
        {
            public static readonly ViewConverter Instance = new ViewConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value == null ? null : SimpleComponentModelHelper.Instance.GetView(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
