/*
 * A list box item that a cover-flow list can drive through IUICoverFlowItem, whose Content and
 * IsSelected pass reads and writes straight to the inherited ListBoxItem members.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UICoverFlowItem : ListBoxItem, IUICoverFlowItem
    {
        static UICoverFlowItem()
        {
            // Without this override the item would keep the ListBoxItem default style instead of
            // one keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UICoverFlowItem), new FrameworkPropertyMetadata(typeof(UICoverFlowItem)));
        }

        #region IUICoverFlowItem Members

        #region Content

        object IUICoverFlowItem.Content
        {
            get { return base.Content; }
            set { base.Content = value; }
        }

        #endregion

        #region IsSelected

        bool IUICoverFlowItem.IsSelected
        {
            get { return base.IsSelected; }
            set { base.IsSelected = value; }
        }

        #endregion

        #endregion

    }
}
