namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An item of a tool bar; it can be hidden.
    /// </summary>
    public interface IUIToolBarItem : IUIHideableItem, IUIItem
    {
    } // interface IUIToolBarItem

} // namespace Zenlelio.WELVIREL.UI
