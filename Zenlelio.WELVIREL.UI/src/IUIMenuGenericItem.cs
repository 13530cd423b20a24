namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An entry of a menu: a menu item or a separator.
    /// </summary>
    public interface IUIMenuGenericItem : IUIHeaderItem, IUIHideableItem, IUIItem
    {
    } // interface IUIMenuGenericItem

} // namespace Zenlelio.WELVIREL.UI
