namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A button: a command with a content.
    /// </summary>
    public interface IUIButtonItem : IUICommandItem, IUIItem, IUIContentItem, IUIHideableItem
    {
    } // interface IUIButtonItem

} // namespace Zenlelio.WELVIREL.UI
