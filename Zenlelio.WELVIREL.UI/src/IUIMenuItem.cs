/*
 * Menu entry with child menu items, a checkable flag, a settable checked state, a shortcut text
 * label, and a command inherited from IUICommandItem.
 */
using System.Collections.Generic;
namespace Zenlelio.WELVIREL.UI
{

    public interface IUIMenuItem : IUIMenuGenericItem, IUICommandItem
    {

        IEnumerable<IUIMenuGenericItem> ItemsSource
        {
            get;
        }

        bool IsChecked
        {
            get;
            set;
        }

        bool IsCheckable
        {
            get;
        }

        string InputGestureText
        {
            get;
        }

    } // interface IUIMenuItem

} // namespace Zenlelio.WELVIREL.UI
