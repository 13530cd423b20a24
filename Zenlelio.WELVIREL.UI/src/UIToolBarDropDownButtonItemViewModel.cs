namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    #endregion

    /// <summary>
    /// ViewModel of a DropDownButton Item element in a <see cref="IUIToolBar"/>.
    /// </summary>
    public class UIToolBarDropDownButtonItemViewModel : UIToolBarDropDownBaseItemViewModel, IUIToolBarDropDownButtonItem
    {
    }
}
