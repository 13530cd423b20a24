namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// The primary (highlighted) button of a tool bar.
    /// </summary>
    public interface IUIToolBarPrimaryButtonItem : IUIToolBarButtonItem, IUIToolBarItem
    {
    } // interface IUIToolBarPrimaryButtonItem

} // namespace Zenlelio.WELVIREL.UI
