/*
 * Multi-value converter for XAML that returns true when all bound values are equal, or the inverse
 * when the parameter is the string "negate"; converting back is not supported.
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
	/// Vergleicht mehrere Werte mit einander und gibt <c>true</c> zurück, falls diese gleich sind.
	/// Der Parameter kehrt das Ergebnis per XOR um.
	/// </summary>
	public class ValuesToEquality : MarkupExtension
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
				// Any unset value leaves the target unchanged until every binding has resolved.
				if (values == DependencyProperty.UnsetValue ||
					(values != null && values.Any(i => i == DependencyProperty.UnsetValue)))
					return Binding.DoNothing;

				// A null array or fewer than two values gives null, not a boolean.
				if (values != null && values.Length > 1)
				{
					var negate = parameter is string s && s == "negate";
					var count = values.Length;
					// Compares every pair and stops at the first mismatch; for {1, 1, 2} the pair
					// (0, 2) differs, giving false, or true with "negate".
					for (int i = 0; i < count - 1; i++)
					{
						for (int j = i + 1; j < count; j++)
						{
							// Two nulls count as equal; otherwise the runtime type's Equals
							// decides, so a boxed int 1 and a boxed long 1 are not equal.
							if (((values[i] == null) && (values[j] != null)) ||
								((values[i] != null) && (values[j] == null)) ||
								((values[i] != null) && (values[j] != null) && !values[i].Equals(values[j])))
								return negate;
						}
					}

					return !negate;
				}

				return null;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
				=> throw new NotImplementedException();
		}
	}
}
