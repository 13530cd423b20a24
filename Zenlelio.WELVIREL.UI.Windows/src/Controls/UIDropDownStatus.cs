/*
 * A WPF drop-down status control whose command and command parameter are always coerced to null,
 * and which opens its item list on mouse press when it holds more than one item. Its items,
 * visibility, icon, tooltip and enabled state are exposed through the ribbon-bar and toolbar item
 * interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Items is the default and XAML content property, so child elements declared inside the
    /// control become its entries.
    /// </summary>
    [System.ComponentModel.DefaultProperty("Items")]
    [System.Windows.Markup.ContentPropertyAttribute("Items")]
    public class UIDropDownStatus : UIDropDownButtonBase, IUIRibbonBarDropDownStatusItem, IUIToolBarDropDownStatusItem
    {
        #region IsSelected
        public static readonly DependencyProperty IsSelectedProperty;

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion IsSelected

        #region Ctor
        static UIDropDownStatus()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(UIDropDownStatus), new PropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIDropDownStatus), new FrameworkPropertyMetadata(typeof(UIDropDownStatus)));
            // Coercing every value to null discards any set or bound command, so pressing the
            // control never executes one.
            CommandProperty.OverrideMetadata(typeof(UIDropDownStatus), new FrameworkPropertyMetadata(null, null, new CoerceValueCallback((o, value) => null)));
            CommandParameterProperty.OverrideMetadata(typeof(UIDropDownStatus), new FrameworkPropertyMetadata(null, null, new CoerceValueCallback((o, value) => null)));
        }
        #endregion Ctor
        #region private

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            OriginalOnPreviewMouseDown(e);

            if (ItemsContainer != null &&
                Items.Count > 1 &&
                !ItemsContainer.IsDropDownOpen)
            {
                // Opening is queued on the dispatcher rather than set inline, so it runs after the
                // current mouse-down handling; with one item or none the list stays closed.
                _ = ItemsContainer.Dispatcher.InvokeAsync(() => { return ItemsContainer.IsDropDownOpen = true; });
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            OriginalOnPreviewMouseUp(e);
        }
        #endregion private
        #region IUIRibbonBarDropDownItem

        public override System.Collections.IList Items => base.Items;

        #endregion IUIRibbonBarDropDownItem
        #region IUIHideableItem

        /// <summary>
        /// Setting hidden collapses the control so it takes no layout space; any state other than
        /// Visible, including Hidden, reads back as hidden.
        /// </summary>
        bool IUIHideableItem.IsHidden { get => Visibility != Visibility.Visible; set => Visibility = value ? Visibility.Collapsed : Visibility.Visible; }

        #endregion IUIHideableItem
        #region IUIToolBarDropDownItem

        /// <summary>
        /// The cast is lazy: enumeration throws InvalidCastException on reaching an entry that is
        /// not an IUIDropDownItem.
        /// </summary>
        IEnumerable<IUIDropDownItem> IUIToolBarDropDownBaseItem.Items => System.Linq.Enumerable.Cast<IUIDropDownItem>(base.Items);

        #endregion IUIToolBarDropDownItem
        #region IUIIconItem

        /// <summary>
        /// Yields null when Icon is null or its Reference is not an Enum.
        /// </summary>
        Enum IUIIconItem.Icon => Icon?.Reference as Enum;

        #endregion IUIIconItem
        #region IUISelectableItem

        object IUIItem.ToolTip => ToolTip;

        bool IUIItem.IsEnabled
        {
            get => IsEnabled;
            set { IsEnabled = value; }
        }

        #endregion IUISelectableItem
    }
}
