namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A list box entry shown as an icon.
    /// </summary>
    public interface IUIListBoxIconItem : IUIIconItem, IUIItem
    {
    } // interface IUIListBoxIconItem

} // namespace Zenlelio.WELVIREL.UI
