/*
 * Multi-value converter for XAML that passes the first bound value through unchanged, so further
 * bindings in the same MultiBinding only cause the conversion to run again when they change;
 * converting back writes the value to the first binding only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Requests updated validations if a value is changed.
    /// </summary>
	public class UpdateRelatedValidations : MarkupExtension
	{
        private static Converter _Converter;

        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
            => Instance;

        /// <summary>
        /// <see cref="IMultiValueConverter"/>
        /// </summary>
        public static IMultiValueConverter Instance
            => _Converter ?? (_Converter = new Converter());

		private class Converter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				// Any unset input suppresses the update, so the target keeps its old value until
				// every binding has resolved.
				if (values == null || values == DependencyProperty.UnsetValue ||
					values.Any(i => i == DependencyProperty.UnsetValue) ||
					values.Length < 1)
					return Binding.DoNothing;

				return values[0];
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				if (targetTypes == null || targetTypes.Length == 0)
					return Array.Empty<object>();

				// The first target receives the value and every other target receives null; for
				// three targets the result is { value, null, null }.
				var result = new object[targetTypes.Length]; ;
				result[0] = value;
				for (int i = 1; i < targetTypes.Length; i++)
					result[i] = null;
				return result;
			}
		}
	}
}
