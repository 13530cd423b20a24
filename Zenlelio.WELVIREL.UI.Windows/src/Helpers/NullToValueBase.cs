using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Provides an abstract base class for converting a null or non-null value into a value of a given type.
    /// </summary>
    /// <typeparam name="TValueType">The type of value to convert to.</typeparam>
    internal abstract class NullToValueBase<TValueType> : IValueConverter
    {
        private readonly TValueType _NotNullValue;
        private readonly TValueType _NullValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="NullToValueBase{TValueType}" /> class.
        /// </summary>
        /// <param name="notNullValue">The value for a non-null input.</param>
        /// <param name="nullValue">The value for a null input.</param>
        protected NullToValueBase(TValueType notNullValue, TValueType nullValue)
        {
            _NotNullValue = notNullValue;
            _NullValue = nullValue;
        }

        /// <remarks>
        /// The result is swapped if <paramref name="parameter"/> is set to "negate".
        /// </remarks>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            var state = value != null;

            if (parameter is string param && param == "negate")
            {
                state = !state;
            }

            return state ? _NotNullValue : _NullValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
