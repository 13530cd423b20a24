namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of a DropDown Status Bar item in a <see cref="IUIRibbonBar"/>.
    /// </summary>
    public class UIRibbonBarDropDownStatusItemViewModel : UIToolBarDropDownStatusItemViewModel, IUIRibbonBarDropDownStatusItem
    {
    }
}
