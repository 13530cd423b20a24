/*
 * Makes a concrete drop-down button whose own icon follows the selected entry, leaving selection,
 * item storage and command routing to the base class. After the base has resolved the selection,
 * the selected entry's icon is copied onto the button. The remaining members map this control's
 * visibility, enabled state, tooltip and item list onto the toolbar item interfaces.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [DefaultProperty("Items")]
    [ContentProperty("Items")]
    public class UIDropDownButton : UIDropDownButtonBase, IUIToolBarDropDownButtonItem
    {
        /// <summary>
        /// Points the default style key at this type, so WPF looks up a theme style keyed by
        /// UIDropDownButton rather than the base class's style.
        /// </summary>
        static UIDropDownButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIDropDownButton), new FrameworkPropertyMetadata(typeof(UIDropDownButton)));
        }

        /// <summary>
        /// The base call runs first because it resolves SelectedItem and re-points the command
        /// wrapper. With no selection, the icon the base left in place stays.
        /// </summary>
        protected override void SetSelectedItem()
        {
            base.SetSelectedItem();

            if (SelectedItem != null)
            {
                if (SelectedItem is UIDropDownItem item)
                {
                    Icon = item.Icon;
                }
                else
                {
                    // Entries that are not UIDropDownItem are cast to IUIIconItem, and their icon
                    // value is turned into a new icon object.
                    Icon = UIIconBase.Create(((IUIIconItem)SelectedItem).Icon);
                }
            }
        }

        #region public members

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            Arrow,
            PopUpStroke,
        }

        public enum Spacing
        {
            Height,
        }

        /// <summary>
        /// Returns the base list unchanged: the cached list before the template exists, and the
        /// combo box items afterwards.
        /// </summary>
        public override System.Collections.IList Items
        {
            get
            {
                return base.Items;
            }
        }

        #endregion

        #region _IUIHideableItem

        /// <summary>
        /// Hidden as well as Collapsed reads as hidden. Setting true collapses the button, so it
        /// also gives up its layout space, and false makes it Visible.
        /// </summary>
        bool IUIHideableItem.IsHidden
        {
            get => Visibility != Visibility.Visible;
            set => Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion

        #region _IUIToolBarDropDownButtonItem

        /// <summary>
        /// Cast returns the cached List as it is and wraps a WPF ItemCollection, which does not
        /// implement the generic interface.
        /// </summary>
        System.Collections.Generic.IEnumerable<IUIDropDownItem> IUIToolBarDropDownBaseItem.Items => System.Linq.Enumerable.Cast<IUIDropDownItem>(Items);

        #endregion

        #region _IUIItem

        object IUIItem.ToolTip => ToolTip;

        bool IUIItem.IsEnabled { get => IsEnabled; set => IsEnabled = value; }

        #endregion
    }
}
