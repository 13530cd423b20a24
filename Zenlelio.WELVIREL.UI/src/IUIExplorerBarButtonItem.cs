namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A button of an explorer bar.
    /// </summary>
    public interface IUIExplorerBarButtonItem : IUIExplorerBarButtonBaseItem, IUIHideableItem, IUIItem, IUIButtonItem, IUICommandItem, IUIContentItem, IUIIconItem
    {
    } // interface IUIExplorerBarButtonItem

} // namespace Zenlelio.WELVIREL.UI
