namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A button that shows only an icon.
    /// </summary>
    public interface IUIIconButtonItem : IUICommandItem, IUIItem, IUIIconItem
    {
    } // interface IUIIconButtonItem

} // namespace Zenlelio.WELVIREL.UI
