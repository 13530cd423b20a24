/*
 * A WPF tab control that takes its default style from its own type. It exposes one shared value
 * converter that tab content can bind to. The converter passes each EUILayoutAreaType on to
 * LayoutAreaHelpers.SetFlags together with EUILayoutAreaType.TabControl and hands back the result.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Tab control of the control library; base of <see cref="UITabWindowView"/>.
    /// </summary>
    public class UITabControl : TabControl
    {
        static UITabControl()
        {
            // The theme style keyed by UITabControl is used instead of TabControl's. Without this
            // override the control would look like a plain TabControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UITabControl), new FrameworkPropertyMetadata(typeof(UITabControl)));
        }

        /// <summary>
        /// Marks the layout area of tab content with <see cref="EUILayoutAreaType.TabControl"/>.
        /// </summary>
        internal static IValueConverter LayoutAreaConverter { get; } = new LayoutAreaConverterInt();

        private class LayoutAreaConverterInt : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (!(value is EUILayoutAreaType layoutArea))
                {
                    // Binding.DoNothing leaves the target's current value in place rather than
                    // setting null.
                    return Binding.DoNothing;
                }

                return LayoutAreaHelpers.SetFlags(layoutArea, EUILayoutAreaType.TabControl);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The conversion goes one way only, so a binding that writes back throws here.
                throw new NotSupportedException();
            }
        }
    }
}
