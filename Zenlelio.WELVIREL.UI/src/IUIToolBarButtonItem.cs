namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A tool bar button with an icon.
    /// </summary>
    public interface IUIToolBarButtonItem : IUIToolBarItem, IUIHideableItem, IUIItem, IUIButtonItem, IUICommandItem, IUIContentItem, IUIIconItem
    {
    } // interface IUIToolBarButtonItem

} // namespace Zenlelio.WELVIREL.UI
