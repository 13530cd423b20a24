/*
 * Toolbar toggle button that reports a read-only radio group name.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIToolBarRadioButtonItem : IUIToolBarToggleButtonItem, IUIToolBarButtonItem, IUIToolBarItem
    {
        string GroupName
        {
            get;
        }

    } // interface IUIToolBarRadioButtonItem

} // namespace Zenlelio.WELVIREL.UI
