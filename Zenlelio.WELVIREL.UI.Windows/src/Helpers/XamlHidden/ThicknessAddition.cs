/*
 * Adds a fixed Thickness, given as a string parameter, to a bound Thickness side by side, and
 * reverses that in ConvertBack. One lazily created converter is shared through Instance and
 * ProvideValue.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Adds the parameter values (as thickness) to the value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ThicknessAddition
        : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// Provides the converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider (see <see cref="MarkupExtension.ProvideValue"/>)</param>
        /// <returns>The value converter instance</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        private static Converter _Converter;

        /// <summary>
        /// Provides the value converter instance.
        /// </summary>
        public static IValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        #region Converter

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Converter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter implementation

            /// <summary>
            /// Each side of the result is the sum of the matching sides with no clamping, so a
            /// negative parameter can give negative sides.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only a boxed Thickness is accepted; null, unset or any other type leaves the
                // target unchanged.
                if ((value == null) || (value == DependencyProperty.UnsetValue)
                    || (value.GetType() != typeof(Thickness)))
                    return Binding.DoNothing;

                // A missing or blank parameter means a zero offset, so the value passes through
                // unchanged; otherwise the string is read by
                // SerializationHelpers.FromInvariantString.
                var thickness = !string.IsNullOrWhiteSpace(parameter as string) ?
                    SerializationHelpers.FromInvariantString<Thickness>((string)parameter) : new Thickness(0.0);
                var thicknessValue = (Thickness)value;
                // Example: value 10,10,10,10 with parameter "2,0,2,0" gives 12,10,12,10.
                return new Thickness(
                    thicknessValue.Left + thickness.Left,
                    thickness.Top + thicknessValue.Top,
                    thicknessValue.Right + thickness.Right,
                    thickness.Bottom + thicknessValue.Bottom
                );
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // ConvertBack subtracts the parameter, so a round trip gives back the original.
                if ((value == null) || (value == DependencyProperty.UnsetValue)
                    || (value.GetType() != typeof(Thickness)))
                    return Binding.DoNothing;

                // Same parameter handling as Convert, so both directions use the same offset.
                var thickness = !string.IsNullOrWhiteSpace(parameter as string) ?
                    SerializationHelpers.FromInvariantString<Thickness>((string)parameter) : new Thickness(0.0);
                var thicknessValue = (Thickness)value;
                // Continuing the example, 12,10,12,10 comes back as 10,10,10,10.
                return new Thickness(
                    thicknessValue.Left - thickness.Left,
                    thicknessValue.Top - thickness.Top,
                    thicknessValue.Right - thickness.Right,
                    thicknessValue.Bottom - thickness.Bottom
                );
            }

            #endregion
        }

        #endregion
    }
}
