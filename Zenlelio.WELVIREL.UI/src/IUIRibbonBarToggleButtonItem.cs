namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A toggle button of a ribbon bar.
    /// </summary>
    public interface IUIRibbonBarToggleButtonItem : IUIRibbonBarItem, IUIToolBarToggleButtonItem, IUIToolBarButtonItem, IUIToolBarItem, IUIHideableItem, IUIItem
    {
    } // interface IUIRibbonBarToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
