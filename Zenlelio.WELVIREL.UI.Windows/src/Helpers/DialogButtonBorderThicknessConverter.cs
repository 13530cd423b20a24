/*
 * Picks the border thickness of one dialog button in a multi-binding. The base converter resolves
 * the button and parses both thicknesses. ToThickness then returns the target thickness for every
 * visible button, except the first visible one when the sixth binding value is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class DialogButtonBorderThicknessConverter : ItemIndexToThicknessBase<IUIDialogButton>
    {
        protected override bool IsVisible(IUIDialogButton item)
        {
            return item != null;
        }

        protected override object ToThickness(object[] values, IUIDialogButton targetItem, System.Windows.Controls.ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
        {
            // Requires the sixth value read below, because the base class only guarantees five.
            if (values.Length < 6)
            {
                return DependencyProperty.UnsetValue;
            }
            if (values[5] == null || items.Count == 0)
            {
                return defaultThickness;
            }
            bool isDragSourceButton = (bool)values[5];
            int buttonIndex = items.IndexOf(targetItem);
            if (buttonIndex < 0)
            {
                return defaultThickness;
            }
            IList<IUIDialogButton> visibleItems = ItemToThicknessHelper.GetVisibleItems<IUIDialogButton>(items, IsVisible);
            int visibleIndex = visibleItems.IndexOf(targetItem);
            // Example: buttons A, B and C with the flag true give A the default thickness and B
            // and C the target thickness.
            if (visibleIndex < 0 || (isDragSourceButton && visibleIndex == 0))
            {
                return defaultThickness;
            }
            return targetThickness;
        }
    }
}
