using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Converts the margin of the a button in the UIMessageBox.
    /// Each button in the UIMessageBox have a different margin to the one set in the converter, except for the last element in the ItemsControl.
    /// Particularly, it has a margin at the Left of the button control.
    /// </summary>
    internal class MessageBoxButtonMarginConverter : ItemIndexToThicknessBase<IUIMessageBoxButton>
    {
        protected override bool IsVisible(IUIMessageBoxButton item)
        {
            return item != null;
        }

        protected override object ToThickness(object[] values, IUIMessageBoxButton targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
        {
            // A button missing from the collection keeps the default margin.
            int buttonIndex = items.IndexOf(targetItem);

            if (buttonIndex < 0)
            {
                return defaultThickness;
            }

            var itemsVisible = ItemToThicknessHelper.GetVisibleItems<IUIMessageBoxButton>(items, IsVisible);
            int itemIndex = itemsVisible.IndexOf(targetItem);

            // The visible index is compared with the full item count. Only an index of items.Count
            // - 1 or higher gets the target margin.
            if (itemIndex < items.Count - 1)
            {
                return defaultThickness;
            }

            return targetThickness;
        }
    }
}
