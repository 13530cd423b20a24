/*
 * Code-behind for the view exported for IActivateLicenseWizardItemUiContract, plus an attached
 * behavior that scrolls a UIAnimatedScrollViewer to the container of a product item. When
 * ScrollToItem changes on the scroll viewer, the callback reads the ItemsControl attached to that
 * same element. It finds the container generated for the new item and measures where that
 * container sits relative to the viewer. It then animates the viewer to that offset. ItemsControl
 * must already be set when ScrollToItem changes, or nothing scrolls.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(IActivateLicenseWizardItemUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class ActivateLicenseWizardItemView
    {
        #region Constructors

        public ActivateLicenseWizardItemView()
        {
            InitializeComponent();
        }

        #endregion
    }

    [ExcludeFromCodeCoverage]
    public static class ActivateProductScrollToItemBehavior
    {

        #region Attached properties

        /// <summary>
        /// Setting this triggers the scroll, but only on a change of value, so assigning the same
        /// item twice in a row does not scroll again.
        /// </summary>
        public static readonly DependencyProperty ScrollToItemProperty = DependencyProperty.RegisterAttached(
            "ScrollToItem", typeof(IActivatedProductUiContract), typeof(ActivateProductScrollToItemBehavior), new PropertyMetadata(null, ScrollToItemPropertyChangedCallback));

        /// <summary>
        /// Names the ItemsControl whose generated containers are searched; it must be attached to
        /// the same element as ScrollToItem.
        /// </summary>
        public static readonly DependencyProperty ItemsControlProperty = DependencyProperty.RegisterAttached(
            "ItemsControl", typeof(ItemsControl), typeof(ActivateProductScrollToItemBehavior), new PropertyMetadata(null));

        public static ItemsControl GetItemsControl(DependencyObject element)
        {
            return (ItemsControl)element?.GetValue(ItemsControlProperty);
        }

        public static void SetItemsControl(DependencyObject element, ItemsControl value)
        {
            element?.SetValue(ItemsControlProperty, value);
        }

        public static IActivatedProductUiContract GetScrollToItem(DependencyObject element)
        {
            return (IActivatedProductUiContract)element?.GetValue(ScrollToItemProperty);
        }

        public static void SetScrollToItem(DependencyObject element, IActivatedProductUiContract value)
        {
            element?.SetValue(ScrollToItemProperty, value);
        }

        /// <summary>
        /// Every early return leaves the scroll position unchanged: a cleared value, a sender that
        /// is not the animated viewer, no attached ItemsControl, or no container for the item.
        /// </summary>
        private static void ScrollToItemPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is null)
                return;

            if (sender is not UIAnimatedScrollViewer scrollViewer)
                return;

            var itemsControl = GetItemsControl(sender);

            if (itemsControl is null)
                return;

            // ContainerFromItem yields null when the item has no generated container, for example
            // when it is virtualized out of view, and the next check then skips the scroll.
            FrameworkElement itemContainer = (FrameworkElement)itemsControl.ItemContainerGenerator.ContainerFromItem(e.NewValue);

            if (itemContainer is null)
                return;

            var position = itemContainer.TransformToAncestor(scrollViewer).Transform(new Point(0, 0));

            // The container's Y is relative to what the viewer currently shows, so adding the
            // current offset gives its absolute position in the content; for example a container
            // 120 below the visible top with the viewer already at 300 scrolls to 420, bringing
            // its top edge to the top of the viewport.
            double verticalOffsetToScroll = (position.Y) + scrollViewer.VerticalOffset;

            scrollViewer.ScrollToVerticalOffsetWithAnimation(verticalOffsetToScroll);
        }

        #endregion
    }
}
