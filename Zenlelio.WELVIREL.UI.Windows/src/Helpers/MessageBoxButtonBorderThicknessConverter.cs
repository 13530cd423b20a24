using System;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Converts the margin of the a button in the UIMessageBox.
    /// Each button in the UIMessageBox have a different margin (outside the border) to this converter changes the margin (outside the border) of the button that requests the margin.
    /// </summary>
    internal class MessageBoxButtonBorderThicknessConverter : ItemIndexToThicknessBase<IUIMessageBoxButton>
    {
        /// <summary>
        /// Only null entries count as hidden, so every button present in the collection is treated
        /// as visible.
        /// </summary>
        protected override bool IsVisible(IUIMessageBoxButton item)
        {
            return item != null;
        }

        protected override object ToThickness(object[] values, IUIMessageBoxButton targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
        {
            // With fewer than six values the flag at index 5 is missing, and UnsetValue makes the
            // binding use its fallback.
            if (values.Length < 6)
            {
                return DependencyProperty.UnsetValue;
            }
            if (values[5] == null || items.Count == 0)
            {
                return defaultThickness;
            }

            // values[5] must be a bool here. Any other non-null type throws on this cast.
            var isBoldIndicator = (bool)values[5];
            var buttonIndex = items.IndexOf(targetItem);

            if (buttonIndex < 0)
            {
                return defaultThickness;
            }

            var itemsVisible = ItemToThicknessHelper.GetVisibleItems<IUIMessageBoxButton>(items, IsVisible);
            var itemIndex = itemsVisible.IndexOf(targetItem);

            // When the bold flag is set, the first visible button keeps the default border and
            // every other button gets the target border.
            if (itemIndex < 0 || (isBoldIndicator && itemIndex == 0))
            {
                return defaultThickness;
            }

            return targetThickness;
        }
    }
}
