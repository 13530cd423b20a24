namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A tab of a tab window; the tab shows its header.
    /// </summary>
    public interface IUITabWindowItem : IUIHeaderItem, IUIItem
    {
    } // interface IUITabWindowItem

} // namespace Zenlelio.WELVIREL.UI
