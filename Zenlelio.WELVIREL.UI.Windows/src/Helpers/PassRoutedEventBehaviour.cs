/*
 * Declares an attached boolean property, false unless set, that XAML can place on any element; the
 * static Get and Set pair read and write it through the element's dependency property store.
 */
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Pass certain routed events to the scrollviewer as itself
    /// </summary>
    internal class PassRoutedEventBehaviour
    {
        /// <summary>
        /// No change callback is registered, so setting the flag only stores the value.
        /// </summary>
        public static readonly DependencyProperty PassMouseWheelEventProperty = 
            DependencyProperty.RegisterAttached("PassMouseWheelEvent", typeof(bool), typeof(PassRoutedEventBehaviour), new PropertyMetadata(false));

        public static bool GetPassMouseWheelEvent(DependencyObject element)
        {
            return (bool)element.GetValue(PassMouseWheelEventProperty);
        }
        public static void SetPassMouseWheelEvent(DependencyObject element, bool value)
        {
            element.SetValue(PassMouseWheelEventProperty, value);
        }
    }
}
