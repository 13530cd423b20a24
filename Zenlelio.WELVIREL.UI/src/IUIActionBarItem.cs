namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An entry of an action bar.
    /// </summary>
    public interface IUIActionBarItem : IUIIconItem, IUIItem, IUISelectableItem, IUIHideableItem
    {
    } // interface IUIActionBarItem

} // namespace Zenlelio.WELVIREL.UI
