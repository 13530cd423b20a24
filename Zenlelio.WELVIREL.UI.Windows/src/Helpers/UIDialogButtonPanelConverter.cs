using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Multi value converter that sets a boolean indicating whether a UIDialog should use a grid (<see cref="Grid"/>) or a stack panel (<see cref="StackPanel"/>)
    /// for the display of its buttons.
    /// </summary>
    internal class UIDialogButtonPanelConverter : MarkupExtension
    {
        private static Converter _Converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        /// <summary>
        /// Required since UIDialogButtonPanelConverter inherits from <see cref="MarkupExtension"/>.
        /// If not here this constructor will be made automatically since it's a derived class.
        /// </summary>
        public UIDialogButtonPanelConverter()
        {
        }

        private class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                ICollection buttons;
                double minWidth;
                // Two bound values are expected: a collection of buttons and a width given as a
                // double. Any other input leaves the target unchanged.
                if (values[0] == null || values[0] == DependencyProperty.UnsetValue
                    || ((buttons = values[0] as ICollection) == null)
                    || (values[1] == null || values[1] == DependencyProperty.UnsetValue)
                    || !((values[1] is double)))
                {
                    return Binding.DoNothing;
                }
                minWidth = (double)values[1];

                // More than two buttons in a width under 560 always switches the layout off,
                // without looking at the button texts.
                if ((buttons.Count > 2) && (minWidth < 560))
                {
                    return false;
                }

                foreach (var button in buttons)
                {
                    if (button is IUIDialogButton uiButton)
                    {
                        // A single button with text is enough to return false.
                        if (!string.IsNullOrEmpty(uiButton.Text))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Any entry that is not an IUIDialogButton skips the update instead of
                        // giving a layout answer.
                        return Binding.DoNothing;
                    }
                }
                // This is reached when no button has text, which includes an empty collection that
                // is wide enough.
                return true;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
