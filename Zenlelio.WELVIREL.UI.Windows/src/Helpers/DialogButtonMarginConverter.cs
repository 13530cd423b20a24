/*
 * Gives a dialog button the default margin unless its visible index reaches the last index of the
 * whole item collection, where it gets the target margin. Unlike the border and corner converters,
 * it needs no sixth binding value.
 */
using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class DialogButtonMarginConverter : ItemIndexToThicknessBase<IUIDialogButton>
    {
        protected override bool IsVisible(IUIDialogButton item)
        {
            return item != null;
        }

        protected override object ToThickness(object[] values, IUIDialogButton targetItem, System.Windows.Controls.ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
        {
            int buttonIndex = items.IndexOf(targetItem);
            if (buttonIndex < 0)
            {
                return defaultThickness;
            }
            var visibleItems = ItemToThicknessHelper.GetVisibleItems<IUIDialogButton>(items, IsVisible);
            int visibleIndex = visibleItems.IndexOf(targetItem);
            // Example: three visible items give indexes 0 and 1 the default margin and index 2 the
            // target margin.
            if (visibleIndex < items.Count - 1)
            {
                return defaultThickness;
            }
            return targetThickness;
        }
    }
}
