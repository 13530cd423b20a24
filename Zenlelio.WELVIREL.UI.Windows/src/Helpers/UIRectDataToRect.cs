/*
 * Markup extension exposing one shared two-way converter between UIRectData and WPF Rect, with
 * UIRectData.Zeros and Rect.Empty mapped onto each other.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class UIRectDataToRect : MarkupExtension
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
				UIRectData rectData;
				if (value != null && value != DependencyProperty.UnsetValue && value is UIRectData)
					rectData = (UIRectData)value;
				else
					return Binding.DoNothing;

				// The zero rectangle becomes Rect.Empty; any other value is built from its
				// top-left and bottom-right corners.
				return rectData == UIRectData.Zeros ?
					Rect.Empty :
					new Rect(rectData.TopLeft.ToPoint(), rectData.BottomRight.ToPoint());
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				Rect rect;
				if (value != null && value != DependencyProperty.UnsetValue && value is Rect)
					rect = (Rect)value;
				else
					return Binding.DoNothing;

				// Rect.Empty maps back to Zeros; any other rect is passed on as X, Y, Width and
				// Height to the UIRectData constructor.
				return rect == Rect.Empty ?
					UIRectData.Zeros :
					new UIRectData(rect.X, rect.Y, rect.Width, rect.Height);
			}
		}
	}
}
