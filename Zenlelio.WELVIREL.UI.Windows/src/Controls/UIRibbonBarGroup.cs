using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIRibbonBarGroup
        : UIToolBarBaseGroup<IUIRibbonBarItem>,
        IUIRibbonBarItem
    {
        #region constructor

        /// <summary>
        /// Initializes the <see cref="UIRibbonBarGroup"/> type.
        /// </summary>
        static UIRibbonBarGroup()
        {
            // The default style key points at this type, so groups use their own style rather than
            // the toolbar group style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIRibbonBarGroup),
                new FrameworkPropertyMetadata(typeof(UIRibbonBarGroup)));
        }
        #endregion constructor

        #region UIHeaderedItemsControl
        /// <summary>
        /// Called to check type of item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(
            Action<DependencyObject, object> baseHandler,
            DependencyObject element,
            object item)
        {
            // Top level groups may only sit directly in the ribbon bar; nesting one inside a group
            // throws, whether it arrives as a container, a data item or a control.
            if (element is UIRibbonBarTopLevelGroup
                || item is IUIRibbonBarTopLevelGroupItem
                || item is UIRibbonBarTopLevelGroup)
                throw new NotSupportedException("Top level group item can not be child of " + GetType().Name + ".");
            base.PrepareContainerForItemOverride(baseHandler, element, item);
        }

        /// <summary>
        /// Indicate to use directly <see cref="UIRibbonBarGroup"/> items.
        /// </summary>
        /// <param name="baseHandler">Handler of the base implementation.</param>
        /// <param name="item">Item to check.</param>
        /// <returns><b>true</b> if the item is its own container; otherwise <b>false</b>.</returns>
        protected override bool IsItemItsOwnContainerOverride(Func<object, bool> baseHandler, object item)
        {
            // A group placed directly in the items is used as its own container, so nested groups
            // are not wrapped in a second group.
            if (item is UIRibbonBarGroup)
                return true;

            return base.IsItemItsOwnContainerOverride(baseHandler, item);
        }
        #endregion UIHeaderedItemsControl
    }
}
