/*
 * Markup extension supplying one shared converter from GridLength to double and back, the reverse
 * pairing of DoubleToGridLength.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
	/// <summary>Converts GridLength to Double.</summary>
	/// <note>Double is only valid if GridLength is Absolute.</note>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GridLengthToDouble : MarkupExtension
	{
		#region GridLengthToDouble

		[EditorBrowsable(EditorBrowsableState.Never)]
		private class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				GridLength gl;

				if (value != System.Windows.DependencyProperty.UnsetValue && value is GridLength) { gl = (GridLength)value; }
				else { return Binding.DoNothing; }

				// Auto and star lengths give DoNothing. A 2* length leaves the target unchanged,
				// while 150 pixels gives 150.0.
				if (!gl.IsAbsolute)
				{
					return Binding.DoNothing;
				}

				return gl.Value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				Double d;

				if (value is double) { d = (double)value; }
				else { return Binding.DoNothing; }

				// The reverse direction always produces a pixel length, whatever the unit of the
				// original.
				return new GridLength(d);
			}
		}

		public GridLengthToDouble()
		{
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// One converter is created on first use and reused for every markup use.
			return _Converter ?? (_Converter = new Converter());
		}

		private static Converter _Converter;

		#endregion
	}
}
