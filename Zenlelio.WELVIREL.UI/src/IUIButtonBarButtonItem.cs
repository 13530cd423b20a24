namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A button of a button bar.
    /// </summary>
    public interface IUIButtonBarButtonItem : IUIButtonBarBaseItem, IUIHideableItem, IUIItem, IUIButtonItem, IUICommandItem, IUIContentItem, IUIIconItem
    {
    } // interface IUIButtonBarButtonItem

} // namespace Zenlelio.WELVIREL.UI
