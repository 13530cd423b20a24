/*
 * Converts an enum value to a bool for a check control and back. The parameter names one enum
 * member, or two separated by a comma, and the result is true only when the value equals the first
 * name. ConvertBack sends the parameter string itself to the source when the control turns true,
 * and leaves the source alone otherwise. ProvideValue and Instance share the single lazily created
 * converter held in _Converter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Diese Klasse wird verwendet, um einen Enumerator in ein Bool (z.B. für RadioButtons) zu konvertieren.
    /// </summary>
    public sealed class EnumToBool : MarkupExtension
    {
        #region Private Member

        private static Converter _Converter;

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        #endregion

        #region Properties

        public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IValueConverter
        {
            #region Methods

            [SuppressMessage("Minor Code Smell", "S3358:Ternary operators should not be nested", Justification = "Conversions are really complicated!")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Unset inputs, a value that is not an enum or a parameter that is not a string
                // give Binding.DoNothing, so the target keeps its current state.
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue ||
                    !(value is Enum) ||
                    !(parameter is string))
                {
                    return Binding.DoNothing;
                }
                // Empty entries are dropped, so "Red,,Blue" yields two names and "," yields none.
                var values = ((string)parameter).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length < 1 || values.Length > 2)
                {
                    return Binding.DoNothing;
                }
                try
                {
                    // Names are parsed against the runtime type of the value, and an unknown name
                    // throws ArgumentException, which is caught below. Example: with "Red,Blue",
                    // the value Red gives true and Green gives false.
                    if (value.Equals(Enum.Parse(value.GetType(), values[0])))
                    {
                        return true;
                    }

                    if (values.Length < 2)
                    {
                        return false;
                    }

                    // A match on the second name returns false, the same as no match; the second
                    // name only has to parse.
                    if (value.Equals(Enum.Parse(value.GetType(), values[1])))
                    {
                        return false;
                    }
                }
                catch (ArgumentException)
                {
                    return Binding.DoNothing;
                }

                return false;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only a boxed true passes, and it returns the whole parameter, so "Red,Blue" goes
                // back as "Red,Blue". False returns DoNothing, so the source is not reset.
                return DependencyProperty.UnsetValue == value ||
                    DependencyProperty.UnsetValue == parameter ||
                    !(parameter is string) ||
                    !(value is bool) ||
                    !((bool)value) ? Binding.DoNothing : parameter;
            }

            #endregion

        }

        #endregion

    }
}
