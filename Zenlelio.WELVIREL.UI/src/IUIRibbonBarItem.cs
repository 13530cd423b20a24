namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An item of a ribbon bar.
    /// </summary>
    public interface IUIRibbonBarItem : IUIToolBarItem, IUIHideableItem, IUIItem
    {
    } // interface IUIRibbonBarItem

} // namespace Zenlelio.WELVIREL.UI
