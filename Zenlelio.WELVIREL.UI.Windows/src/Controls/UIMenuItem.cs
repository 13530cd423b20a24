using System;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Menu item of <see cref="UIMenu"/> and <see cref="UIContextMenu"/>; a checked toggle item shows its <see cref="ActiveIcon"/>.
    /// </summary>
    public class UIMenuItem : MenuItem
    {
        /// <summary>
        /// Identifies the <see cref="ActiveIcon" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActiveIconProperty = DependencyProperty.Register(
            nameof(ActiveIcon), typeof(object), typeof(UIMenuItem), new FrameworkPropertyMetadata(null));

        static UIMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIMenuItem), new FrameworkPropertyMetadata(typeof(UIMenuItem)));
        }

        /// <summary>
        /// Gets or sets the icon shown while the item is checked.
        /// </summary>
        public object ActiveIcon
        {
            get => GetValue(ActiveIconProperty);
            set => SetValue(ActiveIconProperty, value);
        }

        /// <summary>
        /// Container kind chosen by the last <see cref="IsItemItsOwnContainerOverride"/> call.
        /// </summary>
        private Type _ContainerType;

        /// <summary>
        /// Sub-entries are prepared as <see cref="UIMenu"/> prepares its root entries.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            AddLogicalChild(element);
            UIMenu.PrepareItemContainer(this, element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            UIMenu.ClearItemContainer(_ContainerType, element);
            base.ClearContainerForItemOverride(element, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return UIMenu.CreateItemContainer(this, _ContainerType) ?? base.GetContainerForItemOverride();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            _ContainerType = UIMenu.GetItemContainerType(item);
            return _ContainerType == null && base.IsItemItsOwnContainerOverride(item);
        }

        /// <summary>
        /// Automation id for an item whose view model gives none: the item constant and the header text.
        /// </summary>
        public string GetAutomationId()
        {
            return Header is string header ? $"{UIMenu.AUTOMATIONID_ITEM}_{header}" : UIMenu.AUTOMATIONID_ITEM;
        }
    }
}
