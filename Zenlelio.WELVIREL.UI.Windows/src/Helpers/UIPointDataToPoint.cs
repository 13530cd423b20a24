/*
 * Markup extension exposing one shared two-way converter between UIPointData and WPF Point,
 * copying X and Y in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	public sealed class UIPointDataToPoint : MarkupExtension
	{
		/// <summary>
		/// Created lazily on first Instance access and reused by all bindings.
		/// </summary>
		private static Converter _Converter;

		public override object ProvideValue(IServiceProvider serviceProvider)
			=> Instance;

		public static IValueConverter Instance
			=> _Converter ?? (_Converter = new Converter());

		private class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// Requires the exact runtime type; anything else returns Binding.DoNothing so the
				// target keeps its current value.
				if (value == null || value == DependencyProperty.UnsetValue ||
					value.GetType() != typeof(UIPointData))
					return Binding.DoNothing;

				var pointData = (UIPointData)value;
				return new Point(pointData.X, pointData.Y);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// The same exact-type rule applies in reverse, so only a boxed Point is converted
				// back.
				if (value == null || value == DependencyProperty.UnsetValue ||
					value.GetType() != typeof(Point))
					return Binding.DoNothing;

				var point = (Point)value;
				return new UIPointData(point.X, point.Y);
			}
		}
	}
}
