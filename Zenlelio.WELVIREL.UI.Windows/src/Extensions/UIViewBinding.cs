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
    /// view's data context. No view model gives no view. With a <see cref="RegionId"/> the view exported for
    /// that region is taken, else the one exported with no region.
    /// </summary>
    public class UIViewBinding : Binding
    {
        public UIViewBinding()
        {
            Converter = ViewConverter.Instance;
        }

        /// <summary>
        /// The region the view is exported for (<see cref="ViewExportAttribute.RegionId"/>), or null.
        /// </summary>
        public object RegionId
        {
            get => ConverterParameter;
            set => ConverterParameter = value;
        }

        private sealed class ViewConverter : IValueConverter
        {
            public static readonly ViewConverter Instance = new ViewConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value == null ? null : SimpleComponentModelHelper.Instance.GetView(value, parameter, null);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
