using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Provides an abstract base class for converting a <see cref="bool"/> into a value of a given type and vice versa.
    /// </summary>
    /// <typeparam name="TValueType">The type of value to convert.</typeparam>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal abstract class BoolToValueBase<TValueType> : IValueConverter
    {
        private readonly TValueType _TrueValue;
        private readonly TValueType _FalseValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolToValueBase{TValueType}" /> class.
        /// </summary>
        /// <param name="trueValue">The "true" value.</param>
        /// <param name="falseValue">The "false" value.</param>
        protected BoolToValueBase(TValueType trueValue, TValueType falseValue)
        {
            this._TrueValue = trueValue;
            this._FalseValue = falseValue;
        }

        /// <summary>
        /// Converts a value. Returns a value to indicate that the binding system should use the default value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An <see cref="object"/> based on the <see cref="bool"/> input value given, mapping its state to <see cref="_TrueValue"/> or <see cref="_FalseValue"/> or a binding not transferring value but leaving to the default value.
        /// </returns>
        /// <remarks>
        /// Negation of converted value is true is <paramref name="parameter"/> is set to "negate".
        /// </remarks>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            // Null or anything that is not a bool counts as false.
            var state = value as bool? ?? false;

            // Only the exact, case-sensitive string "negate" flips the result.
            if (parameter is string param && param == "negate")
            {
                state = !state;
            }

            return state ? _TrueValue : _FalseValue;
        }

        /// <summary>
        /// Converts back a given value. Returns a value to indicate that the binding system should use the default value.
        /// </summary>
        /// <param name="value">The value produced by the binding target.</param>
        /// <param name="targetType">The type that is to be converted to by this method.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>
        /// An <see cref="bool"/> based on the <see cref="object"/> input value given, mapping its state to <see langword="true"/> or <see langword="false"/> or a binding not transferring value but leaving to the default value.
        /// </returns>
        /// <remarks>
        /// Negation of converted value is true is <paramref name="parameter"/> is set to "negate".
        /// </remarks>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value's type must match TValueType exactly, so subclasses and nullable forms are
            // rejected and the source is left unchanged.
            if (value == null || value == DependencyProperty.UnsetValue || value.GetType() != typeof(TValueType))
                return Binding.DoNothing;

            var other = (TValueType)value;

            // Any value other than the true value, including an unrelated one, maps back to false.
            var state = other.Equals(_TrueValue);

            if (parameter is string param && param == "negate")
            {
                state = !state;
            }

            return state;
        }
    }
}
