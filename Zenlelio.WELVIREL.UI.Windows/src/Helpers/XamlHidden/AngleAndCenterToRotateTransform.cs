/*
 * Markup extension that yields one shared converter building a RotateTransform from an angle and
 * an optional center. As a single-value converter it treats the value as the angle alone. As a
 * multi-value converter it takes one to three values: angle, CenterX, CenterY.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
	/// <summary>Converts (Angle[,[CenterX][,CenterY]]) to RotateTransform.</summary>
	public class AngleAndCenterToRotateTransform : MarkupExtension
	{
		#region IValueConverter

		class Converter : IValueConverter, IMultiValueConverter
		{
			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}

			public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
			{
				return Convert(new object[] { value }, targetType, parameter, culture);
			}

			public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
			{
				// A null array, a count outside 1 to 3, or any unset element returns DoNothing.
				if (values == System.Windows.DependencyProperty.UnsetValue || values == null || !(1 <= values.Length && values.Length <= 3) || values.Any(v => v == System.Windows.DependencyProperty.UnsetValue)) { return Binding.DoNothing; }

				Double angle, centerX, centerY;

				// Only a boxed Double counts as an angle; an int or string stops the conversion.
				if (!((values[0]) is Double)) { return Binding.DoNothing; }
				angle = (Double)((values[0]));

				// A missing or non-Double center defaults to 0.5. For example, {30.0, 10.0} gives
				// a 30-degree rotation about (10, 0.5).
				centerX = (values.Length > 1) ? ((values[1]) is Double) ? (Double)(values[1]) : 0.5 : 0.5;
				centerY = (values.Length > 2) ? ((values[2]) is Double) ? (Double)(values[2]) : 0.5 : 0.5;

				return new RotateTransform(angle, centerX, centerY);
			}

			public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		#endregion
		#region AngleAndCenterToRotateTransform

		public AngleAndCenterToRotateTransform()
		{
		}

		#endregion
		#region MarkupExtension

		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			return Instance;
		}

		private static Converter _Converter;

		/// <summary>
		/// Created on first access and then reused by every ProvideValue call.
		/// </summary>
		public static IMultiValueConverter Instance { get { return _Converter ?? (_Converter = new Converter()); } }

		#endregion
	}
}
