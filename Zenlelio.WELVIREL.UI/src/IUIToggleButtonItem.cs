/*
 * Button item with content, hide support and a settable checked state.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIToggleButtonItem : IUIButtonItem, IUICommandItem, IUIItem, IUIContentItem, IUIHideableItem
    {

        bool IsChecked
        {
            get;
            set;
        }

    } // interface IUIToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
