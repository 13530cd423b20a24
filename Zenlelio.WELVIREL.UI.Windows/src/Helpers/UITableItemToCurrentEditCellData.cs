/*
 * Markup extension whose shared converter wraps a bound table item and a row number, taken from
 * the converter parameter, into a CurrentEditCellData; it does not convert back.
 */
using System;
using System.Globalization;
using static Zenlelio.WELVIREL.UI.Windows.Controls.UITable;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class UITableItemToCurrentEditCellData : MarkupExtension
    {
        private static Converter _Converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
            => Instance;

        public static IValueConverter Instance
            => _Converter ?? (_Converter = new Converter());

		private class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value != null && value != DependencyProperty.UnsetValue)
				{
					// Row defaults to 0; a uint parameter is used directly, a string is parsed, so
					// "3" gives 3 while "abc" leaves 0 because TryParse outputs 0 on failure.
					uint row = 0;
					if (parameter is uint)
					{
						var pRow = (uint)parameter;
						row = pRow;
					}
					else if (parameter is string pStr && !string.IsNullOrWhiteSpace(pStr))
						uint.TryParse(pStr, out row);

					// Any non-null, set value is accepted; its type is not checked.
					return new CurrentEditCellData(value, row);
				}
				else
					return Binding.DoNothing;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
				=> throw new NotImplementedException();
		}
	}
}
