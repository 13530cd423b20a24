namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A tool bar drop down that shows the state of its selected item.
    /// </summary>
    public interface IUIToolBarDropDownStatusItem : IUIToolBarDropDownBaseItem, IUIToolBarItem, IUISelectableItem, IUIIconItem, IUIHideableItem, IUIItem
    {
    } // interface IUIToolBarDropDownStatusItem

} // namespace Zenlelio.WELVIREL.UI
