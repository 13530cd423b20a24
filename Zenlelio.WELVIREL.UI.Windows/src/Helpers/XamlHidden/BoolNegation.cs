/*
 * Markup extension supplying one shared converter that inverts a bool in both directions.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
	/// <summary>Works like invert.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class BoolNegation : MarkupExtension
	{
		#region BoolNegation

		[EditorBrowsable(EditorBrowsableState.Never)]
		private class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// Null, unset or any non-bool value returns DoNothing, so the target keeps its
				// value instead of receiving a wrong type.
				if (value == null || value == System.Windows.DependencyProperty.UnsetValue || value.GetType() != typeof(bool)) { return Binding.DoNothing; }
				return !((bool)value);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value == null || value == System.Windows.DependencyProperty.UnsetValue || value.GetType() != typeof(bool)) { return Binding.DoNothing; }
				// Negation is its own inverse, so ConvertBack repeats Convert's rule.
				return !((bool)value);
			}
		}

		public BoolNegation()
		{
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return Instance;
		}

		private static Converter _Converter;

		/// <summary>
		/// Lazily created and then shared by ProvideValue and any code using Instance directly.
		/// </summary>
		public static IValueConverter Instance { get { return _Converter ?? (_Converter = new Converter()); } }
		#endregion
	}
}
