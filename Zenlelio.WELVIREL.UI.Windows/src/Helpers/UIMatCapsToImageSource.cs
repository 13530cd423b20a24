/*
 * Markup extension that gives XAML one shared IValueConverter turning an EUIMatCaps value into the
 * result of UIMatCaps.GetAsMatCaps; converting back is not supported.
 */
using System;
using System.Globalization;
using Zenlelio.WELVIREL.UI.Enumerations;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	///<summary>
	/// In Verbindung mit MarkupExtensions zu verwenden:
	/// Konvertiert einen <cref name="EUIMatCaps"/>-Wert in die entsprechende <cref name="ImageSource"/>.
	///</summary>
	public class UIMatCapsToImageSource : MarkupExtension
	{
		/// <summary>
		/// Created on the first Instance access and shared by every use of the extension.
		/// </summary>
		private static Converter _Converter;

		///<inheritdoc/>
		public override object ProvideValue(IServiceProvider serviceProvider)
			=> Instance;

		///<summary>
		/// <cref name="IValueConverter"/>
		///</summary>
		public static IValueConverter Instance
			=> _Converter ?? (_Converter = new Converter());

		#region Converter
		private sealed class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// Unset or non-EUIMatCaps input yields null rather than Binding.DoNothing, so the
				// target is cleared instead of left unchanged.
				if (value == DependencyProperty.UnsetValue || !(value is EUIMatCaps))
					return null;

				return UIMatCaps.GetAsMatCaps((EUIMatCaps)value);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
				=> throw new NotImplementedException();
		}
		#endregion
	}
}
