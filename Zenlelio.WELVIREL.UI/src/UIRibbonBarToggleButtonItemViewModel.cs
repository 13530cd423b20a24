namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of a ToggleButton Item in a <see cref="IUIRibbonBar"/>.
    /// </summary>
    public class UIRibbonBarToggleButtonItemViewModel : UIToolBarToggleButtonItemViewModel, IUIRibbonBarToggleButtonItem
    {
    }
}
