/*
 * Markup extension supplying one shared converter from double to GridLength and back.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
	/// <summary>Converts Double to GridLength.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DoubleToGridLength : MarkupExtension
	{
		#region DoubleToGridLength

		[EditorBrowsable(EditorBrowsableState.Never)]
		private class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				Double d;

				// Only a boxed double is accepted; an int, string or unset value returns
				// DoNothing.
				if (value is double) { d = (double)value; }
				else { return Binding.DoNothing; }

				// The single-argument constructor makes a pixel length, so 120.0 becomes 120
				// pixels.
				return new GridLength(d);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				GridLength gl;

				if (value is GridLength) { gl = (GridLength)value; }
				else { return Binding.DoNothing; }

				// Value is returned whatever the unit, so a star length 2* comes back as 2.0.
				return gl.Value;
			}
		}

		public DoubleToGridLength()
		{
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _Converter ?? (_Converter = new Converter());
		}

		private static Converter _Converter;

		#endregion
	}
}
