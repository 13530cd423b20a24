/*
 * Gives data items that implement IUIActionBarItem a UIActionBarItem container and binds that
 * container's ToolTip, IsEnabled, IsSelected, Icon and IsHidden to the same-named properties of
 * the item. Items that are already ListBoxItem objects are shown as they are, and other items get
 * the base container. The ItemContainerGenerator asks IsItemItsOwnContainerOverride about an item
 * before it calls GetContainerForItemOverride, so the _ContainerType field carries that decision
 * from the first call to the second. The prepare and clear overrides read the same field, so they
 * act on whatever it was last set to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls.UIActionBarHelpers
{
    internal sealed class UIActionBarListBox : UIListBox
    {
        /// <summary>
        /// Holds typeof(UIActionBarItem) when the last item checked implements IUIActionBarItem,
        /// and null otherwise.
        /// </summary>
        private Type _ContainerType;

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A ListBoxItem or any subclass becomes its own container, and _ContainerType keeps
            // its previous value.
            if (item is ListBoxItem)
            {
                return true;
            }

            _ContainerType = item is IUIActionBarItem ? typeof(UIActionBarItem) : null;
            return false;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // When the field is null, the base class supplies its default container.
            if (_ContainerType == typeof(UIActionBarItem))
            {
                return new UIActionBarItem();
            }
            return base.GetContainerForItemOverride();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base preparation runs first, and the bindings below are then set on top of it.
            base.PrepareContainerForItemOverride(element, item);

            // Only the exact ListBoxItem type is skipped here, so subclasses still reach the
            // checks below.
            if ((element == null) || (element.GetType() == typeof(ListBoxItem)))
            {
                return;
            }

            if (_ContainerType == typeof(UIActionBarItem))
            {
                if (element is UIActionBarItem actionBarItem && item is IUIActionBarItem menuItemItem)
                {
                    // Each binding uses the data item as Source and a path with the same property
                    // name, so changes on the item reach the container.
                    BindingOperations.SetBinding(actionBarItem, UIActionBarItem.ToolTipProperty, new Binding
                        {
                            Source = menuItemItem,
                            Path = new PropertyPath("ToolTip")
                        });

                    BindingOperations.SetBinding(actionBarItem, UIActionBarItem.IsEnabledProperty, new Binding
                        {
                            Source = menuItemItem,
                            Path = new PropertyPath("IsEnabled")
                        });

                    BindingOperations.SetBinding(actionBarItem, UIActionBarItem.IsSelectedProperty, new Binding
                        {
                            Source = menuItemItem,
                            Path = new PropertyPath("IsSelected")
                        });

                    // Icon is the only property bound through UIIconBinding; the others use a
                    // plain Binding.
                    BindingOperations.SetBinding(actionBarItem, UIActionBarItem.IconProperty, new UIIconBinding
                        {
                            Source = menuItemItem,
                            Path = new PropertyPath("Icon")
                        });

                    BindingOperations.SetBinding(actionBarItem, UIActionBarItem.IsHiddenProperty, new Binding
                        {
                            Source = menuItemItem,
                            Path = new PropertyPath("IsHidden"),
                        });
                }
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // The five bindings are removed before the base cleanup, so the container no longer
            // follows an item it has stopped showing.
            if (_ContainerType == typeof(UIActionBarItem))
            {
                if (element is UIActionBarItem actionBarItem)
                {
                    BindingOperations.ClearBinding(actionBarItem, UIActionBarItem.ToolTipProperty);
                    BindingOperations.ClearBinding(actionBarItem, UIActionBarItem.IsEnabledProperty);
                    BindingOperations.ClearBinding(actionBarItem, UIActionBarItem.IsSelectedProperty);
                    BindingOperations.ClearBinding(actionBarItem, UIActionBarItem.IconProperty);
                    BindingOperations.ClearBinding(actionBarItem, UIActionBarItem.IsHiddenProperty);
                }
            }
            base.ClearContainerForItemOverride(element, item);
        }
    }
}
