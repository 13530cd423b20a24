using JetBrains.Annotations;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	/// <summary>
	/// A multi value converter which adds all values together.
	/// </summary>
	public class AddValues : MarkupExtension
	{
		/// <summary>
		/// One shared converter is created lazily, without locking. It holds no state, so a
		/// duplicate created by a race changes nothing.
		/// </summary>
		private static Converter _Converter;

		/// <summary>
		/// When overridden in a derived class, returns an extended <paramref name="serviceProvider" /> object that is provided to the <see cref="M:System.Windows.Markup.MarkupExtension.ProvideValue(System.IServiceProvider)" />  implementation of the derived class.
		/// </summary>
		/// <param name="serviceProvider">A service provider helper that can provide services for the <see cref="M:System.Windows.Markup.MarkupExtension.ProvideValue(System.IServiceProvider)" />  implementation.</param>
		/// <returns>
		/// The object value to set on the property where the extension is applied.
		/// </returns>
		public override object ProvideValue(IServiceProvider serviceProvider) => Instance;

		/// <summary>
		/// Gets the instance of this value converter.
		/// </summary>
		/// <value>
		/// A <see cref="IMultiValueConverter"/> instance.
		/// </value>
		public static IMultiValueConverter Instance => _Converter ?? (_Converter = new Converter());

        /// <summary>
		/// Provides a converter for adding multiple values together.
		/// </summary>
		/// <seealso cref="System.Windows.Data.IMultiValueConverter" />
		private class Converter : IMultiValueConverter
		{
            #region Methods

            /// <summary>
            /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
            /// </summary>
            /// <param name="values">
            /// The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces.
            /// The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" />  indicates that the source binding has no value to provide for conversion.
            /// </param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>
            /// A converted value.If the method returns <see langword="null" />, the valid <see langword="null" />  value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />/<see cref="F:System.Windows.DependencyProperty.UnsetValue" />  indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.
            /// A return value of <see cref="T:System.Windows.Data.Binding" />/<see cref="F:System.Windows.Data.Binding.DoNothing" />  indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
            /// </returns>
            public object Convert([CanBeNull]object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				// Any unset input skips the update, so a binding that is only partly resolved
				// never produces a partial sum.
				if (values == DependencyProperty.UnsetValue || values == null || values.Any(i => i == DependencyProperty.UnsetValue))
				{
					return Binding.DoNothing;
				}
				var startValue = 0.0;
				if (parameter != null)
				{
					try
					{
						// The parameter is the starting value, read with invariant culture. For a
						// parameter of "5" and values 1.5 and 2, the result is 8.5. A parameter
						// that cannot be read leaves the start at 0.
						startValue = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
					}
					catch (InvalidCastException) { }
					catch (FormatException) { }
					catch (OverflowException) { }
				}
				// Only boxed doubles are summed. Other types, such as int or null, are ignored
				// without any error.
				return values.OfType<double>().Aggregate(startValue, (current, t) => current + t);
			}

            /// <summary>
            /// Converts a binding target value to the source binding values. Converting back is not supported.
            /// </summary>
            /// <param name="value">The value that the binding target produces.</param>
            /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
            /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>
            /// An array of values that have been converted from the target value back to the source values.
            /// </returns>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
            #endregion Methods
        }
	}
}
