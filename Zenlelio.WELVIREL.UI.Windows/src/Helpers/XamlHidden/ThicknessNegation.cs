/*
 * Multiplies each side of a bound Thickness by the matching side of a parameter Thickness and
 * flips the sign, so a positive margin can be turned into a matching negative one. The converter
 * is created once and shared by Instance and ProvideValue.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Substracts the parameter values (as thickness) from the value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use ThicknessCreator with negative multiplier instead. (Support ends with Version 14.00)")]
    public sealed class ThicknessNegation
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

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only a boxed Thickness is handled; anything else leaves the target unchanged.
                if ((value == null) || (value == DependencyProperty.UnsetValue)
                    || (value.GetType() != typeof(Thickness)))
                    return Binding.DoNothing;

                // A blank or missing parameter means a multiplier of 1 on every side, so the
                // result is simply the negated value.
                var thickness = !string.IsNullOrWhiteSpace(parameter as string) ?
                    SerializationHelpers.FromInvariantString<Thickness>((string)parameter) : new Thickness(1.0);
                var thicknessValue = (Thickness)value;
                // Example: value 4,4,4,4 with parameter "1,0,1,0" gives -4,0,-4,0.
                return new Thickness(
                    -thickness.Left*thicknessValue.Left,
                    -thickness.Top * thicknessValue.Top,
                    -thickness.Right * thicknessValue.Right,
                    -thickness.Bottom * thicknessValue.Bottom
                );
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // ConvertBack runs the same negated multiplication, which restores the original
                // only when each parameter side is 1 or -1: with parameter "2", a Left of 3
                // becomes -6 and then 12.
                return Convert(value, targetType, parameter, culture);
            }

            #endregion
        }

        #endregion
    }
}
