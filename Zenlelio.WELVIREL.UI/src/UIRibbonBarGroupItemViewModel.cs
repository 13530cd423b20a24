namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// ViewModel of a DropDownButton Bar item in a <see cref="IUIRibbonBar"/>.
    /// </summary>
    public class UIRibbonBarGroupItemViewModel : UIToolBarBaseGroupItemViewModel<IUIRibbonBarItem>, IUIRibbonBarGroupItem
    {
        #region IUIToolBarGroupItem Implementation

        #region Properties

        /// <summary>
        /// Gets an enumerable collection containing the child items of this item.
        /// </summary>
        IEnumerable<IUIToolBarItem> IUIToolBarGroupItem.Items => Items;

        #endregion

        #endregion
    }
}
