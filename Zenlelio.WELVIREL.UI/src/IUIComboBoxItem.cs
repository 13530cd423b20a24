namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An item of a combo box.
    /// </summary>
    public interface IUIComboBoxItem : IUIContentItem, IUIIconItem, IUIHideableItem, IUIItem
    {
    } // interface IUIComboBoxItem

} // namespace Zenlelio.WELVIREL.UI
