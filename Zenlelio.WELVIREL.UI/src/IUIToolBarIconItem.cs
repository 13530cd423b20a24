namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An icon shown in a tool bar.
    /// </summary>
    public interface IUIToolBarIconItem : IUIToolBarItem, IUIIconItem, IUIHideableItem, IUIItem
    {
    } // interface IUIToolBarIconItem

} // namespace Zenlelio.WELVIREL.UI
