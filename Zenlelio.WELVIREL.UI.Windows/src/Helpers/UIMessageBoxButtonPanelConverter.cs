using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Value converter that sets a boolean indicating whether a UIMessageBox should use a grid (<see cref="Grid"/>) or a stack panel (<see cref="StackPanel"/>)
    /// for the display of its buttons.
    /// </summary>
    internal class UIMessageBoxButtonPanelConverter : MarkupExtension
    {
        private static Converter _Converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        /// <summary>
        /// Required since UIMessageBoxButtonPanelConverter inherits from <see cref="MarkupExtension"/>.
        /// If not here this constructor will be made automatically since it's a derived class.
        /// </summary>
        public UIMessageBoxButtonPanelConverter()
        {
        }

        private class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                ICollection buttons;
                // A missing or non-collection value leaves the target unchanged.
                if (value == null || value == DependencyProperty.UnsetValue || ((buttons = value as ICollection) == null))
                {
                    return Binding.DoNothing;
                }

                // Only exactly two buttons can return true. Any other count returns false without
                // checking the texts.
                if (buttons.Count == 2)
                {
                    foreach (var button in buttons)
                    {
                        if (button is IUIMessageBoxButton uiButton)
                        {
                            // A button with text forces false, and the check stops at the first
                            // such button.
                            if (!string.IsNullOrEmpty(uiButton.Text))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // A non-IUIMessageBoxButton entry skips the update, unless a button
                            // with text came earlier and already returned.
                            return Binding.DoNothing;
                        }
                    }
                    return true;
                }
                return false;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
