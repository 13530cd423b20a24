using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System;
using System.Windows;
using System.Collections;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Object = System.Object;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a UIMenu object.
    /// </summary>
    public class UIMenu : Menu, IUIToolBarMenu, IUIToolBarItem, IUIHideableItem, IUIItem, IDisposable
    {
        #region [Type dependencies]

        public const string AUTOMATIONID_ITEM = "UIMenuItem";
        #endregion
        #region Fields
        private Type _ContainerType;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="EUIMenuMode"/> value for this instance.
        /// </summary>
        public EUIMenuMode Mode
        {
            get => (EUIMenuMode) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UIMenu"/> class.
        /// </summary>
        public UIMenu() => Unloaded += OnUnloaded;
        #endregion
        #region Methods

        /// <summary>
        /// Called when the object was unloaded from its visual-tree.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        { }

        /// <summary>
        /// Releases all resources used by this <see cref="UIMenu"/>.
        /// </summary>
        public void Dispose() => Dispatcher?.Invoke(new Action(() =>
            {
                // The handler is detached before the unload logic is run by hand, so a later
                // Unloaded event cannot run it a second time. Invoke runs this synchronously on
                // the control's dispatcher thread.
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }
        ));
        #endregion
        #region Implementations of DevDependencyProperties

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.RegisterAttached(
            nameof(Mode),
            typeof(EUIMenuMode),
            typeof(UIMenu),
            new FrameworkPropertyMetadata(
                EUIMenuMode.Click,
                FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure));
        #endregion
        #region Overrides
        /// <summary>
        /// Prepares the specified element to display the specified item. 
        /// </summary>
        /// <param name="element">The element used to display the specified item.</param>
        /// <param name="item">The Object to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            AddLogicalChild(element);
            PrepareItemContainer(this, element, item);
        }

        /// <summary>
        /// Binds an entry's container to its view model: the root entries here, the sub-entries in
        /// <see cref="UIMenuItem"/>. The owner is the menu or menu item that holds the entry.
        /// </summary>
        internal static void PrepareItemContainer(ItemsControl owner, DependencyObject element, object item)
        {
            // An item that supplies its own automation id wins. Otherwise the container's own id
            // is used, and only when no automation id has been set yet.
            var automationId = item as IUIAutomationId;
            var isItemHasAutomationId = (automationId?.AutomationId != null);
            if (element is UIMenuItem uiMenuItem && 
                string.IsNullOrEmpty(AutomationProperties.GetAutomationId(uiMenuItem)))
            {
                AutomationProperties.SetAutomationId(uiMenuItem,
                    isItemHasAutomationId ? automationId.AutomationId : uiMenuItem.GetAutomationId());
            }

            // Items that are their own container, or that are not IUIMenuGenericItem view models,
            // keep whatever bindings they already have. Only generic view models are bound below.
            if (element == item || !(item is IUIMenuGenericItem) || !(element is FrameworkElement))
            {
                return;
            }

            // The tooltip and header go through the localization multi-binding, so their texts
            // follow the culture value bound from this menu below.
            var toolTipBinding = new UILocalizationMultiBinding();
            toolTipBinding.Bindings.Add(new Binding
            {
                Source = item,
                Path = new PropertyPath("ToolTip")
            });
            BindingOperations.SetBinding(
                element,
                ToolTipProperty,
                toolTipBinding);



            // IsEnabled is two-way, so a change made on the container is written back to the view
            // model.
            BindingOperations.SetBinding(
                element,
                IsEnabledProperty,
                new Binding
                {
                    Source = item,
                    Path = new PropertyPath("IsEnabled"),
                    Mode = BindingMode.TwoWay
                });

            // Visibility is the inverse of IsHidden. The "negate" parameter makes true give a
            // collapsed item.
            BindingOperations.SetBinding(
                element,
                VisibilityProperty,
                new Binding
                {
                    Source = item,
                    Path = new PropertyPath("IsHidden"),
                    Converter = BoolToVisibilityCollapsed.Instance,
                    ConverterParameter = "negate"
                });

            // Color, spacing and culture are bound from the owner to each item container.
            BindingOperations.SetBinding(
                element,
                ApplicationResources.ColorSchemeProperty,
                new Binding
                {
                    Source = owner,
                    Path = new PropertyPath(ApplicationResources.ColorSchemeProperty)
                });

            BindingOperations.SetBinding(
                element,
                ApplicationResources.SpacingSchemeProperty,
                new Binding
                {
                    Source = owner,
                    Path = new PropertyPath(ApplicationResources.SpacingSchemeProperty)
                });

            BindingOperations.SetBinding(
                element,
                ApplicationResources.CultureProperty,
                new Binding
                {
                    Source = owner,
                    Path = new PropertyPath(ApplicationResources.CultureProperty)
                });

            if (element is MenuItem)
            {
                var headerBinding = new UILocalizationMultiBinding();
                headerBinding.Bindings.Add(new Binding
                {
                    Source = item,
                    Path = new PropertyPath("Header")
                });
                BindingOperations.SetBinding(
                    element,
                    HeaderedItemsControl.HeaderProperty,
                    headerBinding);

                // Submenus, check state, gestures, commands and icons are bound only for
                // IUIMenuItem view models. Other generic items get just a header.
                if(item is IUIMenuItem) {
                    BindingOperations.SetBinding(
                        element,
                        ItemsControl.ItemsSourceProperty,
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath("ItemsSource")
                        });
                    BindingOperations.SetBinding(
                        element,
                        MenuItem.IsCheckableProperty,
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath("IsCheckable")
                        });
                
                    // IsChecked is two-way, so toggling a checkable entry updates the view model.
                    BindingOperations.SetBinding(
                        element,
                        MenuItem.IsCheckedProperty,
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath("IsChecked"),
                            Mode = BindingMode.TwoWay
                        });
                
                    BindingOperations.SetBinding(
                        element,
                        MenuItem.InputGestureTextProperty,
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath("InputGestureText")
                        });
                
                    BindingOperations.SetBinding(
                        element,
                        MenuItem.CommandParameterProperty,
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath("CommandParameter")
                        });
                
                    BindingOperations.SetBinding(
                        element,
                        MenuItem.CommandProperty,
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath("Command")
                        });
                
                    // IfElse picks the UIIconBinding result when the NullToBool test on Icon
                    // passes, and otherwise the third binding, whose source is null.
                    BindingOperations.SetBinding(
                        element,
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
                                    Path = new PropertyPath("Icon")
                                },
                                new Binding
                                {
                                    Source = null
                                }
                            }
                        });
                
                    // The active icon is bound only for items that offer one.
                    if (item is IUIMenuToggleIconItem)
                    {
                        BindingOperations.SetBinding(
                            element,
                            UIMenuItem.ActiveIconProperty,
                            new MultiBinding
                            {
                                Converter = IfElse.Instance,
                                Bindings =
                                {
                                    new Binding
                                    {
                                        Source = item,
                                        Path = new PropertyPath("ActiveIcon"),
                                        Converter = NullToBool.Instance
                                    },
                                    new UIIconBinding
                                    {
                                        Source = item,
                                        Path = new PropertyPath("ActiveIcon")
                                    },
                                    new Binding
                                    {
                                        Source = null
                                    }
                                }
                            });
                    }
                }

            }

        } 
        /// <summary>
        /// Undoes the effects of the PrepareContainerForItemOverride(DependencyObject, Object) method.
        /// </summary>
        /// <param name="element">The container element.</param>
        /// <param name="item">The DataContext for this item</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // _ContainerType is reset on every IsItemItsOwnContainerOverride call. Whether the
            // bindings are cleared depends on that last check, not on this element's item.
            ClearItemContainer(_ContainerType, element);
            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Removes the bindings <see cref="PrepareItemContainer"/> made, when the owner's last
        /// container check mapped an item to a container type.
        /// </summary>
        internal static void ClearItemContainer(Type containerType, DependencyObject element)
        {
            if (containerType != null && element is FrameworkElement)
            {
                BindingOperations.ClearBinding(element, ToolTipProperty);
                BindingOperations.ClearBinding(element, IsEnabledProperty);
                BindingOperations.ClearBinding(element, VisibilityProperty);
                if (element is MenuItem)
                {
                    BindingOperations.ClearBinding(element, HeaderedItemsControl.HeaderProperty);
                    BindingOperations.ClearBinding(element, MenuItem.IconProperty);
                    BindingOperations.ClearBinding(element, MenuItem.IsCheckableProperty);
                    BindingOperations.ClearBinding(element, MenuItem.IsCheckedProperty);
                    BindingOperations.ClearBinding(element, MenuItem.InputGestureTextProperty);
                    BindingOperations.ClearBinding(element, MenuItem.CommandProperty);
                    BindingOperations.ClearBinding(element, MenuItem.CommandParameterProperty);
                    BindingOperations.ClearBinding(element, UIMenuItem.ActiveIconProperty);
                    BindingOperations.ClearBinding(element, ItemsControl.ItemsSourceProperty);
                }
            }
        }

        /// <summary>
        /// Creates the element that is used to display a given item.
        /// </summary>
        /// <returns>
        /// The element that is used to display a given item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // This relies on IsItemItsOwnContainerOverride having just run for the same item,
            // since the container kind is read from the shared _ContainerType field.
            return CreateItemContainer(this, _ContainerType) ?? base.GetContainerForItemOverride();
        }

        /// <summary>
        /// The container of the given type that <see cref="GetItemContainerType"/> chose, or null
        /// when the owner's base container is wanted.
        /// </summary>
        internal static DependencyObject CreateItemContainer(FrameworkElement owner, Type containerType)
        {
            if (containerType == typeof(UIMenuItem))
            {
                return new UIMenuItem();
            }
            if (containerType == typeof(Separator))
            {
                if (owner.TryFindResource(MenuItem.SeparatorStyleKey) is Style style)
                {
                    return new Separator {Style = style};
                }

                // This fallback applies when no separator style resource is found: a plain
                // separator with a fixed small margin.
                return new Separator {Margin = new Thickness(5, 0, 5, 1)};
            }

            return null;
        }

        /// <summary>
        /// When overridden in a derived class, defines whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <returns>
        /// true if the specified item is (or is eligible to be) its own container; otherwise, false.
        /// </returns>
        /// <param name="item">The item to check.</param>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // The field is set on every call, so a MenuItem, which the base check takes as its own
            // container, never leaves a stale container kind behind.
            _ContainerType = GetItemContainerType(item);
            return _ContainerType == null && base.IsItemItsOwnContainerOverride(item);
        }

        /// <summary>
        /// IUIMenuItem view models get a UIMenuItem and separator view models get a Separator; a
        /// MenuItem and any other item get null. Any other item then uses the base check, and
        /// mapped items are never their own container.
        /// </summary>
        internal static Type GetItemContainerType(object item)
        {
            if (item is MenuItem)
            {
                return null;
            }

            return item is IUIMenuItem
                ? typeof(UIMenuItem)
                : item is UIMenuSeparatorViewModel
                    ? typeof(Separator)
                    : null;
        }
        #endregion

        #region [Interfaces]
        #region IUIHideableItem

        /// <summary>
        /// Anything other than Visible, including Hidden, counts as hidden. Setting it to true
        /// collapses the menu.
        /// </summary>
        bool IUIHideableItem.IsHidden
        {
            get => Visibility != Visibility.Visible;
            set => Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
        #region IUIToolBarMenu
        IEnumerable IUIToolBarMenu.ItemsSource => ItemsSource;
        #endregion

        #region IUIItem
        object IUIItem.ToolTip => ToolTip;
        bool IUIItem.IsEnabled { get => IsEnabled; set => IsEnabled = value; }
        #endregion
        #endregion

        #region [Enumerations]
        #region Enum Layer
        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            SubBgFill,
            SubBgStroke,
            SeparatorStroke
        }
        #endregion
        #endregion
    }
}
