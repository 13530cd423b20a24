/*
 * Markup extension returning a pass-through converter that hands values on unchanged in both
 * directions. Convert and ConvertBack are places to inspect what flows through a binding.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
	/// <summary>Data binding helper.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class BindingDebugger : MarkupExtension
	{
		#region IValueConvereter

		[EditorBrowsable(EditorBrowsableState.Never)]
		class Converter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value;
			}
		}

		#endregion
		#region BindingDebugger

		public BindingDebugger()
		{
		}

		#endregion
		#region BindingHelper

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// One converter is created on first use and shared by every markup use.
			return _Converter ?? (_Converter = new Converter());
		}

		private static Converter _Converter;

		#endregion
	}
}
