/*
 * Context menu that builds its own item containers from view-model items and binds each container
 * to its item. IsItemItsOwnContainerOverride inspects each item and records in _ContainerType
 * which container is needed. GetContainerForItemOverride then reads that field to create a
 * UIMenuItem, a Separator or the base container. PrepareContainerForItemOverride binds the
 * generated container to the item's properties, and ClearContainerForItemOverride removes those
 * bindings again. The menu is closed whenever it is unloaded or disposed.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;

using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIContextMenu : ContextMenu, IDisposable
    {
        static UIContextMenu()
        {
            // Overrides the default style key so the theme style keyed by UIContextMenu's type is
            // applied instead of the plain ContextMenu style; this runs once per type, before any
            // instance exists.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIContextMenu),
                new FrameworkPropertyMetadata(typeof(UIContextMenu)));
        }

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
        }

        public UIContextMenu()
        {
            // Hooked so that a menu removed from the visual tree does not stay open.
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Dispose also calls this with a null event argument, so overrides must not rely on e
        /// being set.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Runs synchronously on the menu's dispatcher thread because the handler touches
            // dependency properties. The handler is detached first so later Unloaded events no
            // longer reach it, then invoked once more so the menu ends up closed.
            Dispatcher?.Invoke(delegate
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }

        #endregion IDisposable Members

        #region Overridden Methods

        public const string AUTOMATIONID_ITEM = "UIContextMenuItem";

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            IUIAutomationId AutomationItem = item as IUIAutomationId;
            // True only when the item implements IUIAutomationId and supplies a non-null id.
            bool hasAutomationId = AutomationItem?.AutomationId != null;

            UIMenuItem menuItem = element as UIMenuItem;
            // An automation id already set on the container, for example by a style, is kept.
            // Otherwise the item's id is used, falling back to the value GetAutomationId returns
            // for the container.
            if ((menuItem != null) &&
                string.IsNullOrEmpty(AutomationProperties.GetAutomationId(menuItem)))
            {
                AutomationProperties.SetAutomationId(menuItem, hasAutomationId ? AutomationItem.AutomationId : menuItem.GetAutomationId());
            }

            // When the item is its own container, such as a MenuItem placed directly in the menu,
            // nothing is bound; only generated containers get bindings.
            if (!ReferenceEquals(element, item))
            {
                // If UIElement in ContextMenu, then bind properties manually
                if (item is IUIMenuGenericItem && element is FrameworkElement)
                {
                    // ToolTip, Header and the other plain bindings flow one way from the item,
                    // while IsEnabled and, below, IsChecked are two-way so changes made in the UI
                    // reach the item.
                    BindingOperations.SetBinding(element,
                                                 FrameworkElement.ToolTipProperty,
                                                 new Binding { Source = item, Path = new PropertyPath("ToolTip") });

                    BindingOperations.SetBinding(element,
                                     UIElement.IsEnabledProperty,
                                     new Binding { Source = item, Path = new PropertyPath("IsEnabled"), Mode = BindingMode.TwoWay });

                    // Visibility follows the item's IsHidden through the converter with the negate
                    // parameter.
                    BindingOperations.SetBinding(element,
                                                 UIElement.VisibilityProperty,
                                                 new Binding { Source = item, Path = new PropertyPath("IsHidden"), Converter = BoolToVisibilityCollapsed.Instance, ConverterParameter = "negate" });

                    // The color and spacing schemes are taken from this menu rather than from the
                    // item, so every generated container follows the menu's own scheme values.
                    BindingOperations.SetBinding(element,
                                                 ApplicationResources.ColorSchemeProperty,
                                                 new Binding { Source = this, Path = new PropertyPath(ApplicationResources.ColorSchemeProperty) });
                    BindingOperations.SetBinding(element,
                                                 ApplicationResources.SpacingSchemeProperty,
                                                 new Binding { Source = this, Path = new PropertyPath(ApplicationResources.SpacingSchemeProperty) });

                    if (element is MenuItem)
                    {
                        BindingOperations.SetBinding(element,
                                                     HeaderedItemsControl.HeaderProperty,
                                                     new Binding { Source = item, Path = new PropertyPath("Header") });

                        // Only IUIMenuItem items get submenu, check, gesture, command and icon
                        // bindings; other IUIMenuGenericItem items in a MenuItem get just the
                        // header.
                        if (item is IUIMenuItem)
                        {
                            BindingOperations.SetBinding(element,
                                                         ItemsControl.ItemsSourceProperty,
                                                         new Binding { Source = item, Path = new PropertyPath("ItemsSource") });

                            BindingOperations.SetBinding(element,
                                                         MenuItem.IsCheckableProperty,
                                                         new Binding { Source = item, Path = new PropertyPath("IsCheckable") });
                            BindingOperations.SetBinding(element,
                                                         MenuItem.IsCheckedProperty,
                                                         new Binding { Source = item, Path = new PropertyPath("IsChecked"), Mode = BindingMode.TwoWay });
                            BindingOperations.SetBinding(element,
                                                         MenuItem.InputGestureTextProperty,
                                                         new Binding { Source = item, Path = new PropertyPath("InputGestureText") });

                            BindingOperations.SetBinding(element,
                                                         MenuItem.CommandParameterProperty,
                                                         new Binding { Source = item, Path = new PropertyPath("CommandParameter") });
                            BindingOperations.SetBinding(element,
                                                         MenuItem.CommandProperty,
                                                         new Binding { Source = item, Path = new PropertyPath("Command") });

                            // The icon comes from an IfElse multi-binding over three inputs: the
                            // item's Icon passed through NullToBool, the Icon through
                            // UIIconBinding, and a binding with no source.
                            BindingOperations.SetBinding(element,
                                                         MenuItem.IconProperty,
                                                         new MultiBinding
                                                         {
                                                             Converter = IfElse.Instance,
                                                             Bindings =
                                                             {
                                                                 new Binding
                                                                 {
                                                                     Source = item,
                                                                     Path = new PropertyPath("Icon"),
                                                                     Converter = NullToBool.Instance
                                                                 },
                                                                 new UIIconBinding
                                                                 {
                                                                     Source = item,
                                                                     Path = new PropertyPath("Icon"),
                                                                 },
                                                                 new Binding
                                                                 {
                                                                     Source = null,
                                                                 }
                                                             }
                                                         });
                        }
                    }
                }
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Bindings are cleared only when _ContainerType is set; that field holds the decision
            // of the most recent IsItemItsOwnContainerOverride call, not a value stored per
            // container.
            if ((_ContainerType != null) &&
                element is FrameworkElement)
            {
                // Removes the bindings PrepareContainerForItemOverride set on generated
                // FrameworkElements and MenuItems before the base cleanup runs.
                BindingOperations.ClearBinding(element, ToolTipProperty);
                BindingOperations.ClearBinding(element, IsEnabledProperty);
                BindingOperations.ClearBinding(element, VisibilityProperty);

                if (element is MenuItem)
                {
                    BindingOperations.ClearBinding(element, HeaderedItemsControl.HeaderProperty);
                    BindingOperations.ClearBinding(element, MenuItem.IconProperty);

                    BindingOperations.ClearBinding(element, ItemsSourceProperty);

                    BindingOperations.ClearBinding(element, MenuItem.IsCheckableProperty);
                    BindingOperations.ClearBinding(element, MenuItem.IsCheckedProperty);
                    BindingOperations.ClearBinding(element, MenuItem.InputGestureTextProperty);

                    BindingOperations.ClearBinding(element, MenuItem.CommandParameterProperty);
                    BindingOperations.ClearBinding(element, MenuItem.CommandProperty);
                }
            }

            base.ClearContainerForItemOverride(element, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Uses the type chosen by the preceding IsItemItsOwnContainerOverride call, because
            // the item container generator asks that question for an item before it requests a
            // container for it.
            var containerType = _ContainerType;
            if (containerType == typeof(UIMenuItem))
            {
                return new UIMenuItem();
            }
            else if (containerType == typeof(Separator))
            {
                // Uses the themed separator style when resource lookup finds one; otherwise falls
                // back to a Separator with a margin of 5 left, 0 top, 5 right and 1 bottom.
                Style separatorStyle = TryFindResource(MenuItem.SeparatorStyleKey) as Style;
                return separatorStyle == null ? new Separator { Margin = new Thickness(5, 0, 5, 1) } :
                                                new Separator { Style = separatorStyle };
            }

            // A null _ContainerType lets the base ContextMenu create its default container.
            return base.GetContainerForItemOverride();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Reset on every call so that a choice made for an earlier item never carries over to
            // this one.
            _ContainerType = null;

            // MenuItem is checked first, so an item that is both a MenuItem and an IUIMenuItem is
            // used directly and gets no generated container.
            if (item is MenuItem)
            {
                return true;
            }
            else if (item is IUIMenuItem)
            {
                _ContainerType = typeof(UIMenuItem);
            }
            else if (item is UIMenuSeparatorViewModel)
            {
                _ContainerType = typeof(Separator);
            }

            // Returns false whenever a container type was chosen, which forces generation. For
            // example, an IUIMenuItem sets UIMenuItem and returns false, and the next
            // GetContainerForItemOverride builds a UIMenuItem. Items that match no case defer to
            // the base check.
            return (_ContainerType == null) && base.IsItemItsOwnContainerOverride(item);
        }

        /// <summary>
        /// Carries the per-item container decision between the override calls above; null means no
        /// custom container.
        /// </summary>
        private Type _ContainerType;

        #endregion Overridden Methods
    }
}
