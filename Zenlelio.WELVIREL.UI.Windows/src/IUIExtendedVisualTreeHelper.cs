/*
 * Finds the nearest ancestor of type T above a dependency object.
 */
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IUIExtendedVisualTreeHelper
    {
        T FindAncestor<T>(DependencyObject reference) where T : DependencyObject;
    }
}
