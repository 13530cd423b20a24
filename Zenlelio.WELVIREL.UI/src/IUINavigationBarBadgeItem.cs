namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A navigation bar item that shows a badge.
    /// </summary>
    public interface IUINavigationBarBadgeItem : IUINavigationBarItem, IUIBadgeItem, IUIToolBarItem, IUIHideableItem, IUIItem
    {
    } // interface IUINavigationBarBadgeItem

} // namespace Zenlelio.WELVIREL.UI
