namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A tool bar button that opens a list of drop down items.
    /// </summary>
    public interface IUIToolBarDropDownButtonItem : IUIToolBarDropDownBaseItem, IUIToolBarItem
    {
    } // interface IUIToolBarDropDownButtonItem

} // namespace Zenlelio.WELVIREL.UI
