/*
 * Base multi-value converter that turns an item's position in an ItemCollection into a layout
 * value. Convert expects, in order, the element or item, the ItemCollection, the target thickness,
 * the default thickness and an ItemsControl. It resolves the item, parses both thicknesses,
 * records the visible count on the ItemsControl and hands off to the subclass's ToThickness.
 * Subclasses define IsVisible, which decides which items count as positions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal abstract class ItemIndexToThicknessBase<T> : IMultiValueConverter where T : class
    {
        protected abstract bool IsVisible(T item);

        protected abstract object ToThickness(object[] values, T targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness);

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 5)
            {
                return DependencyProperty.UnsetValue;
            }

            FrameworkElement frameworkElement = values[0] as FrameworkElement;

            object rawThickness = values[2];
            // A Thickness is turned into its string form, so both kinds of input go through the
            // same parser.
            string toThickness = ((!(rawThickness is Thickness toThicknessValue)) ? (values[2] as string) : toThicknessValue.ToString());

            rawThickness = values[3];
            string fromThickness = ((!(rawThickness is Thickness fromThicknessValue)) ? (values[3] as string) : fromThicknessValue.ToString());

            T targetItem;
            // The item is looked for in the element's DataContext first, then in the element
            // itself, then in the raw first value.
            if (frameworkElement?.DataContext is T)
            {
                targetItem = frameworkElement.DataContext as T;
            }
            else if (frameworkElement is T)
            {
                targetItem = frameworkElement as T;
            }
            else
            {
                targetItem = values[0] as T;
            }

            if (targetItem == null || !(values[1] is ItemCollection itemCollection) || string.IsNullOrEmpty(toThickness) || string.IsNullOrEmpty(fromThickness))
            {
                return DependencyProperty.UnsetValue;
            }

            int count = ItemToThicknessHelper.GetVisibleItems<T>(itemCollection, IsVisible).Count;
            if (values[4] is ItemsControl itemsControl)
            {
                // Tag is written only when it is empty or holds a different count, so an unchanged
                // count sets nothing.
                if (itemsControl.Tag == null || count != (int)itemsControl.Tag)
                {
                    itemsControl.Tag = count;
                }
            }

            Thickness targetThickness = ItemToThicknessHelper.ToThickness(toThickness);
            Thickness defaultThickness = ItemToThicknessHelper.ToThickness(fromThickness);
            return ToThickness(values, targetItem, itemCollection, targetThickness, defaultThickness);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
