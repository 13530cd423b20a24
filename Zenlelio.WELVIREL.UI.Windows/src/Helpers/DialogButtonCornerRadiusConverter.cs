/*
 * Builds one dialog button's corner radius. Each parsed thickness maps Left, Top, Right and Bottom
 * to top-left, top-right, bottom-right and bottom-left. Top corners therefore always take default
 * values, and only bottom corners can take target values. Which bottom corners do is chosen from
 * the button's position among visible buttons and the sixth binding value.
 */
using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class DialogButtonCornerRadiusConverter : ItemIndexToThicknessBase<IUIDialogButton>
    {
        protected override bool IsVisible(IUIDialogButton item)
        {
            return item != null;
        }

        protected override object ToThickness(object[] values, IUIDialogButton targetItem, System.Windows.Controls.ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
        {
            if (values.Length < 6)
            {
                return DependencyProperty.UnsetValue;
            }
            if (values[5] == null || items.Count == 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            }
            bool isDragSourceButton = (bool)values[5];
            int buttonIndex = items.IndexOf(targetItem);
            if (buttonIndex < 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            }
            var visibleItems = ItemToThicknessHelper.GetVisibleItems<IUIDialogButton>(items, IsVisible);
            int visibleIndex = visibleItems.IndexOf(targetItem);
            if (visibleIndex < 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            }
            // A lone visible button with the flag set is both first and last, so it takes both
            // target bottom corners. This test must come before the first-index test below.
            if (isDragSourceButton && visibleItems.Count == 1)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, targetThickness.Right, targetThickness.Bottom);
            }
            if (isDragSourceButton && visibleIndex == 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, targetThickness.Bottom);
            }
            // Example: visible A, B and C with the flag false round only C's bottom-right corner;
            // with the flag true, A's bottom-left corner is rounded too.
            if (visibleIndex == visibleItems.Count - 1)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, targetThickness.Right, defaultThickness.Bottom);
            }
            return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
        }
    }
}
