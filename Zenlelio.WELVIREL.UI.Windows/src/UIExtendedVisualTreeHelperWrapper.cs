/*
 * Forwards ancestor lookup to ExtendedVisualTreeHelper behind IUIExtendedVisualTreeHelper, so
 * callers can be given another implementation.
 */
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIExtendedVisualTreeHelperWrapper : IUIExtendedVisualTreeHelper
    {
        public T FindAncestor<T>(DependencyObject reference) where T : DependencyObject
        {
            return ExtendedVisualTreeHelper.FindAncestor<T>(reference);
        }
    }
}
