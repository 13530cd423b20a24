/*
 * Maps an enum value to a three-state bool? and back. The parameter must hold exactly three
 * comma-separated member names: the one for null, the one for true and the one for false. Convert
 * compares the value with the second and third names and yields null for anything else.
 * ConvertBack picks a name by the bool? state and parses it as the binding's target type.
 * ProvideValue and Instance return one lazily created converter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class EnumToNullableBool : MarkupExtension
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

            [SuppressMessage("Minor Code Smell", "S3358:Ternary operators should not be nested", Justification = "Selection of the values is here really complicated!")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue ||
                    !(value is Enum) ||
                    !(parameter is string))
                {
                    return Binding.DoNothing;
                }
                // With "None,Yes,No", values[0] is "None", values[1] is "Yes" and values[2] is
                // "No". Empty entries are dropped before counting, so "None,,Yes,No" still has
                // three.
                var values = ((string)parameter).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length != 3)
                {
                    return Binding.DoNothing;
                }

                try
                {
                    // values[0] is not compared here, so every value other than the true and false
                    // members gives null, the null member included.
                    if (value.Equals(Enum.Parse(value.GetType(), values[1])))
                    {
                        return true;
                    }

                    if (value.Equals(Enum.Parse(value.GetType(), values[2])))
                    {
                        return false;
                    }

                    // Example: with "None,Yes,No", a value Maybe also yields null.
                    return null;
                }
                catch (ArgumentException)
                {
                    // Enum.Parse throws ArgumentException for names the enum lacks, and the
                    // binding is then left unchanged.
                    return Binding.DoNothing;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue ||
                    parameter == DependencyProperty.UnsetValue ||
                    !(parameter is string))
                {
                    return Binding.DoNothing;
                }
                var values = ((string)parameter).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length != 3)
                {
                    return Binding.DoNothing;
                }
                // A value that is not a bool, such as a string, casts to null and so selects the
                // first name.
                var nbool = value as bool?;
                try
                {
                    // Index 0 is used for null, 1 for true and 2 for false, so ConvertBack(true)
                    // with "None,Yes,No" parses "Yes". A targetType that is not an enum makes
                    // Enum.Parse throw ArgumentException, which is caught below.
                    return Enum.Parse(targetType, values[nbool.HasValue ? (nbool.Value ? 1 : 2) : 0]);
                }
                catch (ArgumentException)
                {
                    return Binding.DoNothing;
                }
            }

            #endregion

        }

        #endregion

    }
}
