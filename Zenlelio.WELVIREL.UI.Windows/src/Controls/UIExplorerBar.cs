/*
 * Turns each bound item into a matching button and keeps the button's properties bound to the
 * item. For every item, IsItemItsOwnContainerOverride records the item's button type and whether
 * it has a drop-down ItemsSource in _ContainerType. GetContainerForItemOverride reads that record
 * to build a plain, toggle or radio button, or its drop-down variant.
 * PrepareContainerForItemOverride then binds icon, command, check state, tool tip, enabled state
 * and visibility to the item. ClearContainerForItemOverride removes those bindings when WPF
 * releases the container. _ContainerType is shared per-item state and is reset to null after each
 * container is built or prepared.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace Zenlelio.WELVIREL.UI.Windows.Controls 
{
    public class UIExplorerBar : ItemsControl, IDisposable
    {
        #region Constants

        /// <summary>
        /// Prefix for the fallback automation id; PrepareContainerForItemOverride appends the
        /// item's index, so the third item becomes "ExplorerBarItem2".
        /// </summary>
        internal const string AUTOMATIONID_ITEM = "ExplorerBarItem";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Item1 is the button type and Item2 tells whether the item is a drop-down with a non-null
        /// ItemsSource. It is set by IsItemItsOwnContainerOverride and consumed by
        /// GetContainerForItemOverride, which relies on WPF asking whether an item is its own
        /// container before it requests a new one. Null means no pending item.
        /// </summary>
        private Tuple<EButtonBarButtonTypes, bool> _ContainerType;

        #endregion

        #region Constructors

        public UIExplorerBar()
        {
            // Events
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Events

        /// <summary>
        /// Does nothing here. Dispose calls it directly with null event args, so an override must
        /// tolerate a null e.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e) 
        {
        }

        #endregion

        #region Methods

        #region IDisposable Methods

        public void Dispose()
        {
            // Runs synchronously on the control's dispatcher thread, because event handlers and
            // the override may touch UI state.
            Dispatcher.Invoke(() => 
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }
        #endregion IDisposable Methods

        protected override bool IsItemItsOwnContainerOverride(object item) 
        {
            // Button instances supplied directly in Items are used as their own containers and get
            // no bindings from the item interfaces.
            if (item != null && item.GetType().IsSubclassOf(typeof(ButtonBase))) return true;

            IUIExplorerBarButtonBaseItem explorerBarItem = item as IUIExplorerBarButtonBaseItem;

            // Records the type only while no record is pending, so a record not yet consumed by
            // GetContainerForItemOverride is not overwritten.
            if (explorerBarItem != null && _ContainerType == null)
            {
                IUIExplorerBarDropDownItem dropDownItem = explorerBarItem as IUIExplorerBarDropDownItem; // nur als Info-Quelle, ob auch eine ItemsSource konfiguriert ist

                // Example: a Toggle item implementing IUIExplorerBarDropDownItem with a non-null
                // ItemsSource gives (Toggle, true), which later yields a UIDropDownToggleButton.
                // The ItemsSource check reads the value at this moment, so setting it later does
                // not change the container type.
                _ContainerType = new Tuple<EButtonBarButtonTypes, bool>(explorerBarItem.ButtonType, dropDownItem != null && dropDownItem.ItemsSource != null);
            }

            return false;
        }

        protected override DependencyObject GetContainerForItemOverride() 
        {
            // A null record means the item did not implement IUIExplorerBarButtonBaseItem, so the
            // default container is used.
            if (_ContainerType != null)
            {
                DependencyObject returnValue = null;

                switch (_ContainerType.Item1)
                {
                    case EButtonBarButtonTypes.Simple:
                        returnValue = _ContainerType.Item2 == false ? new UIButton() : new UIDropDownButton();
                        break;

                    case EButtonBarButtonTypes.Toggle:
                        returnValue = _ContainerType.Item2 == false ? (DependencyObject)new UIToggleButton() : new UIDropDownToggleButton();
                        break;

                    case EButtonBarButtonTypes.Radio:
                        {
                            UIRadioButton container = _ContainerType.Item2 == false ? new UIRadioButton() : new UIDropDownRadioButton();
                            // Every radio container of this bar gets the same group name, derived
                            // from this instance's hash code. Radios in one bar therefore exclude
                            // each other, and radios in other bars stay independent. An item-level
                            // GroupName binding set during preparation replaces this value.
                            container.GroupName = "Group" + this.GetHashCode().ToString();

                            returnValue = container;
                        }

                        break;

                    default:
                        // An unknown button type returns the default container without clearing
                        // the record. PrepareContainerForItemOverride then resets it.
                        return base.GetContainerForItemOverride();
                }

                _ContainerType = null;
                return returnValue;
            }

            _ContainerType = null;
            return base.GetContainerForItemOverride();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) 
        {
            base.PrepareContainerForItemOverride(element, item);

            ButtonBase buttonBase = element as ButtonBase;
            IUIExplorerBarButtonItem buttonBarButtonItem = item as IUIExplorerBarButtonItem;
            IUIExplorerBarDropDownItem dropDownItem = item as IUIExplorerBarDropDownItem;
            IUIAutomationId autoId = item as IUIAutomationId;

            bool doesAutomationIdExistOnItem = autoId?.AutomationId is not null;
            // An automation id already set on the container is kept. Otherwise the item's own
            // AutomationId is used, or, if it is null, the prefix plus Items.IndexOf(item).
            if (string.IsNullOrEmpty(AutomationProperties.GetAutomationId(element)))
                AutomationProperties.SetAutomationId(element, doesAutomationIdExistOnItem ? autoId.AutomationId : AUTOMATIONID_ITEM + Items.IndexOf(item).ToString());

            if (buttonBarButtonItem != null || dropDownItem != null)
            {
                // Bind Item to Container
                if (buttonBase == null)
                {
                    // An item that implements a button interface but got a non-button container
                    // receives no bindings and no template application.
                    _ContainerType = null;
                    return;
                }

                // Only drop-down containers receive the item's ItemsSource. The path is resolved
                // on the item itself, so changes raised by the item update the drop-down list.
                if (buttonBase is UIDropDownButton)
                    BindingOperations.SetBinding(buttonBase, UIDropDownButtonBase.ItemsSourceProperty, new Binding() { Source = dropDownItem, Path = new PropertyPath(nameof(IUIExplorerBarDropDownItem.ItemsSource)) });
                else if (buttonBase is UIDropDownToggleButton)
                    BindingOperations.SetBinding(buttonBase, UIDropDownToggleButton.ItemsSourceProperty, new Binding() { Source = dropDownItem, Path = new PropertyPath(nameof(IUIExplorerBarDropDownItem.ItemsSource)) });
                else if (buttonBase is UIDropDownRadioButton)
                {
                    BindingOperations.SetBinding(buttonBase, UIDropDownRadioButton.ItemsSourceProperty, new Binding() { Source = dropDownItem, Path = new PropertyPath(nameof(IUIExplorerBarDropDownItem.ItemsSource)) });

                    IUIButtonBarDropDownToggleButtonItem dropDownToggleButtonitem = item as IUIButtonBarDropDownToggleButtonItem;

                    if (!string.IsNullOrEmpty(dropDownToggleButtonitem?.GroupName))
                        BindingOperations.SetBinding(buttonBase, RadioButton.GroupNameProperty, new Binding() { Source = dropDownToggleButtonitem, Path = new PropertyPath(nameof(IUIButtonBarDropDownToggleButtonItem.GroupName)) });
                }

                // The icon is bound only if the item has an icon at preparation time. Only the
                // first matching branch runs, so each container gets at most one icon binding.
                if (buttonBase is UIButtonBase && buttonBarButtonItem?.Icon != null)
                    BindingOperations.SetBinding(buttonBase, UIButtonBase.IconProperty, new UIIconBinding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIIconItem.Icon)) });
                else if (buttonBase is UIToggleButton && buttonBarButtonItem?.Icon != null)
                    BindingOperations.SetBinding(buttonBase, UIToggleButton.IconProperty, new UIIconBinding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIIconItem.Icon)) });
                else if (buttonBase is UIRadioButton && buttonBarButtonItem?.Icon != null)
                {
                    BindingOperations.SetBinding(buttonBase, UIRadioButton.IconProperty, new UIIconBinding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIIconItem.Icon)) });

                    IUIButtonBarToggleButtonItem buttonBarToggleButtonItem = item as IUIButtonBarToggleButtonItem;

                    if (!string.IsNullOrEmpty(buttonBarToggleButtonItem?.GroupName))
                        BindingOperations.SetBinding(buttonBase, RadioButton.GroupNameProperty, new Binding() { Source = buttonBarToggleButtonItem, Path = new PropertyPath(nameof(IUIButtonBarToggleButtonItem.GroupName)) });
                }

                // Every ToggleButton-derived container, including radio buttons, has its check
                // state bound to the item's IsChecked.
                if (buttonBase is ToggleButton)
                    BindingOperations.SetBinding(buttonBase, ToggleButton.IsCheckedProperty, new Binding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIButtonBarToggleButtonItem.IsChecked)) });

                // Replaces the Content that base preparation set from the item with a binding
                // whose Source is null.
                BindingOperations.SetBinding(buttonBase, ContentControl.ContentProperty, new Binding() { Source = null});

                // Drop-down items get no command binding, so clicking them does not run the item's
                // Command.
                if (dropDownItem is null)
                {
                    BindingOperations.SetBinding(buttonBase, ButtonBase.CommandParameterProperty, new Binding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIButtonBarButtonItem.CommandParameter)) });
                    BindingOperations.SetBinding(buttonBase, ButtonBase.CommandProperty, new Binding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIButtonBarButtonItem.Command)) });
                }

                if (buttonBarButtonItem != null && buttonBarButtonItem.ToolTip != null)
                    BindingOperations.SetBinding(buttonBase, FrameworkElement.ToolTipProperty, new Binding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIButtonBarButtonItem.ToolTip)) });

                BindingOperations.SetBinding(buttonBase, IsEnabledProperty, new Binding() { Source = buttonBarButtonItem, Path = new PropertyPath(nameof(IUIButtonBarButtonItem.IsEnabled)) });

                // Visibility is driven by the item's IsHidden, passed through the
                // BoolToVisibilityCollapsed converter with the "negate" parameter.
                BindingOperations.SetBinding(buttonBase, VisibilityProperty, 
                    new Binding() 
                    { 
                        Source = buttonBarButtonItem, 
                        Path = new PropertyPath(nameof(IUIButtonBarButtonItem.IsHidden)), 
                        Converter = Helpers.BoolToVisibilityCollapsed.Instance, 
                        ConverterParameter = "negate"
                    });


            }      

            if (buttonBase != null)
            {
                Type elementType = buttonBase.GetType();

                // IsSubclassOf is false for the exact types named here, so only containers of
                // further derived types are templated at this point.
                if (elementType.IsSubclassOf(typeof(UIButtonBase)) || elementType.IsSubclassOf(typeof(UIRadioButton)) || elementType.IsSubclassOf(typeof(UIToggleButton)) )
                    buttonBase.ApplyTemplate();
            }
                
            // Clears any record left by a default-container path, so the next item starts with no
            // pending type.
            _ContainerType = null;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item) 
        {
            // Mirrors the bindings set in PrepareContainerForItemOverride, so a recycled or
            // removed container no longer tracks its former item.
            ButtonBase buttonBase = element as ButtonBase;

            if (buttonBase != null)
            {
                if (buttonBase is UIDropDownButton)
                    BindingOperations.ClearBinding(buttonBase, UIDropDownButtonBase.ItemsSourceProperty);
                else if (buttonBase is UIDropDownToggleButton)
                    BindingOperations.ClearBinding(buttonBase, UIDropDownToggleButton.ItemsSourceProperty);
                else if (buttonBase is UIDropDownRadioButton)
                    BindingOperations.ClearBinding(buttonBase, UIDropDownRadioButton.ItemsSourceProperty);

                if (buttonBase is UIButtonBase)
                    BindingOperations.ClearBinding(buttonBase, UIButtonBase.IconProperty);
                if (buttonBase is UIToggleButton)                
                    BindingOperations.ClearBinding(buttonBase, UIToggleButton.IconProperty);                
                // The GroupName binding is cleared only in the else branch, that is for
                // RadioButton types that are not UIRadioButton.
                if (buttonBase is UIRadioButton)
                    BindingOperations.ClearBinding(buttonBase, UIRadioButton.IconProperty);
                else if (buttonBase is RadioButton)
                    BindingOperations.ClearBinding(buttonBase, RadioButton.GroupNameProperty);

                if (buttonBase is ToggleButton)
                    BindingOperations.ClearBinding(buttonBase, ToggleButton.IsCheckedProperty);

                BindingOperations.ClearBinding(buttonBase, ButtonBase.CommandProperty);
                BindingOperations.ClearBinding(buttonBase, ButtonBase.CommandParameterProperty);
                BindingOperations.ClearBinding(buttonBase, FrameworkElement.ToolTipProperty);
                BindingOperations.ClearBinding(buttonBase, IsEnabledProperty);
                BindingOperations.ClearBinding(buttonBase, VisibilityProperty);
            }

            base.ClearContainerForItemOverride(element, item);
        }

        #endregion

        #region Enums

        #region LayerDefault

        public enum LayerDefault
        {
            BgStroke = 0
        }

        #endregion LayerDefault

        #region Spacing

        public enum Spacing
        {
            Margin = 0,
            Padding = 1,
            Height = 2,
            ItemHeight = 3
        }

        #endregion Spacing

        #endregion Enums
    }
}
