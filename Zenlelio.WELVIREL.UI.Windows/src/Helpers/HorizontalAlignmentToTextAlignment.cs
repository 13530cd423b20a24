/*
 * Converts between HorizontalAlignment and TextAlignment in both directions. Left, Right and
 * Center are matched by name, and Stretch is paired with Justify. Each direction accepts only a
 * value whose runtime type is exactly the source enum, and otherwise leaves the binding unchanged.
 * ProvideValue and Instance return one converter made on first access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using TextAlignment = System.Windows.TextAlignment;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Converts a <see cref="HorizontalAlignment"/> value to a <see cref="TextAlignment">TextAlignment value</see>.
    /// </summary>
    public sealed class HorizontalAlignmentToTextAlignment : MarkupExtension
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

            [SuppressMessage("Minor Code Smell", "S2275:Composite format strings should not lead to unexpected behavior at runtime", Justification = "Nothing dangerous within the format.")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The exact type check rejects null, unset and every other type, including an int
                // that holds a valid alignment number.
                if (value == null ||
                    value == DependencyProperty.UnsetValue ||
                    value.GetType() != typeof(HorizontalAlignment))
                {
                    return Binding.DoNothing;
                }

                // Each named case returns the TextAlignment member of the same name; targetType
                // and culture are not consulted.
                switch ((HorizontalAlignment)value)
                {
                    case HorizontalAlignment.Left:
                        return TextAlignment.Left;
                    case HorizontalAlignment.Right:
                        return TextAlignment.Right;
                    case HorizontalAlignment.Center:
                        return TextAlignment.Center;
                    // Stretch and any value outside the named members, such as
                    // (HorizontalAlignment)42, land here and become Justify.
                    default:   // HorizontalAlignment.Stretch:
                        return TextAlignment.Justify;
                }
            }

            [SuppressMessage("Minor Code Smell", "S2275:Composite format strings should not lead to unexpected behavior at runtime", Justification = "Nothing dangerous within the format.")]
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The same guard applies in reverse, so only a boxed TextAlignment is converted.
                if (value == null ||
                    value == DependencyProperty.UnsetValue ||
                    value.GetType() != typeof(TextAlignment))
                {
                    return Binding.DoNothing;
                }
                switch ((TextAlignment)value)
                {
                    case TextAlignment.Left:
                        return HorizontalAlignment.Left;
                    case TextAlignment.Right:
                        return HorizontalAlignment.Right;
                    case TextAlignment.Center:
                        return HorizontalAlignment.Center;
                    // Justify and any unnamed value map to Stretch, so a round trip that starts
                    // from Stretch returns Stretch.
                    default:   // TextAlignment.Justify:
                        return HorizontalAlignment.Stretch;
                }
            }

            #endregion

        }

        #endregion

    }
}
