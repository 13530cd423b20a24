/*
 * Base for a one-way multi-binding that formats localized text with arguments. The constructor
 * adds a culture binding on the element itself as the first child, so values[0] is the culture.
 * Bindings added later follow it: values[1] is the resource key and any further values are format
 * arguments. The binding instance is the converter parameter, which gives the converter the
 * abstract resource-manager key and upper-case flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	public abstract class UILocalizationMultiBindingBase : MultiBinding
	{
		#region MultiBinding

		protected abstract String ResourceManagerKeyInt { get; set; }
		protected abstract Boolean ForceUpperCaseInt { get; set; }

		#endregion
		#region CTor

		internal static readonly IMultiValueConverter _Converter = new ConverterInt();

		protected UILocalizationMultiBindingBase()
		{
			this.Converter = _Converter;
			this.ConverterParameter = this;
			this.Bindings.Add(new Binding { Path = new PropertyPath(ApplicationResources.CultureProperty), RelativeSource = new RelativeSource(RelativeSourceMode.Self) });
			this.Mode = BindingMode.OneWay;
		}

		#endregion

		class ConverterInt : IMultiValueConverter
		{
			#region IMultiValueConverter

			public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
			{
				var thisInt = parameter as UILocalizationMultiBindingBase;

				if (thisInt == null) { return Binding.DoNothing; }
				if (values == null) { return Binding.DoNothing; }
				// Fewer than two values means no key is bound yet, so the target keeps its value.
				if (values.Length < 2) { return Binding.DoNothing; }

				var language = values[0] as CultureInfo;

				if (language == null) { return Binding.DoNothing; }

				// With values {culture, key, 5, 7} the arguments are {5, 7}. With exactly two
				// values, null is passed instead of an empty array.
				return UILocalization.Localize(values[1], thisInt.ResourceManagerKeyInt, language, values.Length > 2 ? values.Skip(2).ToArray() : null, thisInt.ForceUpperCaseInt);
			}

			public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
			{
				throw new InvalidOperationException("ConvertBack is not supported.");
			}

			#endregion
		}
	}
}
