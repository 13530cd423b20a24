/*
 * Adds an indent to a bound Thickness side by side. The indent comes from the parameter as a
 * Thickness, as a number applied to all four sides, or as a string in Thickness syntax. Inputs
 * that cannot be read leave the target unchanged. The converter is created once on first use, then
 * shared through ProvideValue and Instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class Indent : MarkupExtension
    {
        #region Private Member

        private static Converter _Converter;

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #endregion

        #region Properties

        public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

        #endregion

        #region Type: Converter

        private class Converter : IValueConverter
        {
            #region Methods

            [SuppressMessage("Minor Code Smell", "S2219:Runtime type checking should be simplified", Justification = "Final solution can be very slow or be something unexpected!")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The value must be a boxed Thickness; anything else, null included, gives
                // DoNothing.
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue ||
                    !(value is Thickness thickness))
                {
                    return Binding.DoNothing;
                }

                var indentThickness = default(Thickness);
                if (parameter is Thickness paraThickness)
                {
                    indentThickness = paraThickness;
                }
                else if (parameter is double parameterAsDouble)
                {
                    // A single number becomes a uniform Thickness, so 8 gives 8,8,8,8.
                    indentThickness = new Thickness(parameterAsDouble);
                }
                else if (parameter is int parameterAsInt)
                {
                    indentThickness = new Thickness(parameterAsInt);
                }
                else
                {
                    // Every parameter not handled above ends here. Types other than string, such
                    // as a long, become null and give DoNothing.
                    var text = parameter as string;
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return Binding.DoNothing;
                    }
                    try
                    {
                        // The invariant string form is parsed, so "10,0,0,0" adds 10 on the left
                        // only.
                        object newValue = TypeDescriptor.GetConverter(typeof(Thickness)).ConvertFromInvariantString(text);
                        // If the result is not a Thickness, indentThickness stays all zero and the
                        // value passes through unchanged.
                        if (newValue is Thickness newValueAsThickness)
                        {
                            indentThickness = newValueAsThickness;
                        }
                    }
                    catch (FormatException)
                    {
                        return Binding.DoNothing;
                    }
                }

                // Example: the value 5,2,5,2 with the parameter "10,0,0,0" gives 15,2,5,2.
                // Negative parts shrink the thickness.
                return new Thickness(
                    thickness.Left + indentThickness.Left,
                    thickness.Top + indentThickness.Top,
                    thickness.Right + indentThickness.Right,
                    thickness.Bottom + indentThickness.Bottom);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion

        }

        #endregion

    }
}
