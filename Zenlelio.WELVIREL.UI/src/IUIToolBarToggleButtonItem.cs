namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A tool bar button that stays checked.
    /// </summary>
    public interface IUIToolBarToggleButtonItem : IUIToolBarButtonItem, IUIToolBarItem, IUIToggleButtonItem, IUIButtonItem, IUICommandItem, IUIContentItem, IUIIconItem, IUIHideableItem, IUIItem
    {
    } // interface IUIToolBarToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
