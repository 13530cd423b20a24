namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An item of a drop down list; choosing it runs its command.
    /// </summary>
    public interface IUIDropDownItem : IUIComboBoxItem, IUIIconItem, IUIContentItem, IUIHideableItem, IUICommandItem, IUISelectableItem, IUIItem
    {
    } // interface IUIDropDownItem

} // namespace Zenlelio.WELVIREL.UI
