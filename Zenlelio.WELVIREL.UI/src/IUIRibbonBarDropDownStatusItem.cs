namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A drop down status item of a ribbon bar.
    /// </summary>
    public interface IUIRibbonBarDropDownStatusItem : IUIRibbonBarItem, IUIToolBarDropDownStatusItem, IUIToolBarItem, IUIHideableItem, IUIItem
    {
    } // interface IUIRibbonBarDropDownStatusItem

} // namespace Zenlelio.WELVIREL.UI
