/*
 * Turns a message box button's position among its siblings into a CornerRadius, so that only the
 * outer buttons get the target rounding on their lower corners. The four Thickness fields are
 * reused as corner sizes in CornerRadius constructor order: Left is top-left, Top is top-right,
 * Right is bottom-right and Bottom is bottom-left.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Converts the radius of the a button in the UIMessageBox.
    /// If a button is the first or the last in the ItemsControl, its changes the radius of the border corners.
    /// </summary>
    internal class MessageBoxButtonCornerRadiusConverter : ItemIndexToThicknessBase<IUIMessageBoxButton>
    {
        /// <summary>
        /// An item counts as visible when it is a non-null IUIMessageBoxButton; GetVisibleItems
        /// casts with as, so entries of other types become null and drop out.
        /// </summary>
        protected override bool IsVisible(IUIMessageBoxButton item)
        {
            return item != null;
        }

        protected override object ToThickness(object[] values, IUIMessageBoxButton targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
        {
            // Without a sixth bound value there is no flag at index 5, so the binding gets
            // UnsetValue.
            if (values.Length < 6)
            {
                return DependencyProperty.UnsetValue;
            }
            if (values[5] == null || items.Count == 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            }

            // values[5] is read as the bold flag; first and last are judged among visible buttons
            // only.
            var isBoldIndicator = (bool)values[5];
            var buttonIndex = items.IndexOf(targetItem);

            if (buttonIndex < 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            }

            var itemsVisible = ItemToThicknessHelper.GetVisibleItems<IUIMessageBoxButton>(items, IsVisible);
            var itemIndex = itemsVisible.IndexOf(targetItem);

            if (itemIndex < 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
            }

            // Example with the flag set and three visible buttons: index 0 gets only a target
            // bottom-left, index 2 a target bottom-right and index 1 all defaults; a single
            // visible button takes both lower corners from the target.
            if (isBoldIndicator && itemsVisible.Count == 1)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, targetThickness.Right, targetThickness.Bottom);
            }
            else if (isBoldIndicator && itemIndex == 0)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, targetThickness.Bottom);
            }
            else if (itemIndex == itemsVisible.Count - 1)
            {
                return new CornerRadius(defaultThickness.Left, defaultThickness.Top, targetThickness.Right, defaultThickness.Bottom);
            }

            return new CornerRadius(defaultThickness.Left, defaultThickness.Top, defaultThickness.Right, defaultThickness.Bottom);
        }
    }
}
