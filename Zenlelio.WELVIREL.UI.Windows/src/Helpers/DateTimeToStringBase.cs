using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	/// <summary>
	/// Provides a base for a converter which maps a <see cref="DateTime"/> value to a <see cref="string"/> value and vice versa.
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	internal abstract class DateTimeToStringBase : IValueConverter
	{
		#region Fields

		/// <summary>
		/// Provides the accessor of the <see cref="DateTimeFormatInfo"/> class providing the actual format pattern.
		/// </summary>
		protected readonly Func<CultureInfo, string> _FormatPatternAccessor;

		/// <summary>
		/// Provides the accessor of the <see cref="CultureInfo"/> class providing the actual format.
		/// </summary>
		protected readonly Func<CultureInfo, IFormatProvider> _FormatProviderAccessor;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeToStringBase"/> class.
		/// </summary>
		/// <param name="formatPatternAccessor">The format pattern accessor.</param>
		/// <param name="formatProviderAccessor">The format provider accessor.</param>
		protected DateTimeToStringBase(Func<CultureInfo, string> formatPatternAccessor, Func<CultureInfo, IFormatProvider> formatProviderAccessor)
		{
			_FormatPatternAccessor = formatPatternAccessor;
			_FormatProviderAccessor = formatProviderAccessor;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Converts a value. Returns a value to indicate that the binding system should use the default value.
		/// </summary>
		/// <param name="value">The data to be converted.</param>
		/// <param name="targetType">The type of the binding target.</param>
		/// <param name="parameter">An optional parameter to be used in the converter logic.</param>
		/// <param name="culture">The culture of the conversion.</param>
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == DependencyProperty.UnsetValue)
			{
				return Binding.DoNothing;
			}
			if (value is DateTime dateTime)
			{
				// Formatting falls back to the current culture when the binding supplies none.
				var c = culture ?? CultureInfo.CurrentCulture;
				// A string parameter overrides the culture's pattern, while the provider still
				// comes from the culture.
				return dateTime.ToString(parameter as string ?? _FormatPatternAccessor(c), _FormatProviderAccessor(c));
			}
			// Null shows as an empty string. Other types that are not DateTime leave the target
			// unchanged.
			return value == null ? string.Empty : Binding.DoNothing;
		}

		/// <summary>
		/// Converts back a given value. Returns a value to indicate that the binding system should use the default value.
		/// </summary>
		/// <param name="value">The data being converted.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">An optional parameter to be used in the converter logic.</param>
		/// <param name="culture">The culture of the conversion.</param>
		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == DependencyProperty.UnsetValue || value == null)
			{
				return Binding.DoNothing;
			}
			if (value is string stringValue)
			{
				// Parsing ignores the pattern used by Convert and only uses the culture's
				// provider. Text that cannot be parsed returns null rather than DoNothing, so the
				// source gets null.
				return DateTime.TryParse(stringValue, _FormatProviderAccessor(culture ?? CultureInfo.CurrentCulture), DateTimeStyles.None, out var dateTime) ? dateTime : (DateTime?)null;
			}
			return Binding.DoNothing;
		}

		#endregion
	}
}
