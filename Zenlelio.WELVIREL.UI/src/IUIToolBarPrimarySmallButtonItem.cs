namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A small primary button of a tool bar.
    /// </summary>
    public interface IUIToolBarPrimarySmallButtonItem : IUIToolBarPrimaryButtonItem, IUIToolBarButtonItem, IUIToolBarItem
    {
    } // interface IUIToolBarPrimarySmallButtonItem

} // namespace Zenlelio.WELVIREL.UI
