namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of the Top Level Group in a <see cref="IUIRibbonBar"/>.
    /// </summary>
    public class UIRibbonBarTopLevelGroupItemViewModel : UIRibbonBarGroupItemViewModel, IUIRibbonBarTopLevelGroupItem
    {
        #region Fields

        /// <summary>
        /// Backing field of Icon property.
        /// </summary>
        private System.Enum _Icon;
        /// <summary>
        /// Backing field of Header property.
        /// </summary>
        private string _Header;
        /// <summary>
        /// Backing field of IsSelected property.
        /// </summary>
        private bool _IsSelected;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image of this item.
        /// </summary>
        public System.Enum Icon
        {
            // Icon is an enum value, so the view picks the image by key rather than holding image
            // data.
            get => _Icon;
            set => SetProperty(ref _Icon, value);
        }

        /// <summary>
        /// Gets or sets the header of this item.
        /// </summary>
        public string Header
        {
            get => _Header;
            set => SetProperty(ref _Header, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is selected or not.
        /// </summary>
        public bool IsSelected
        {
            // Selection is stored here only. Nothing in this class clears it on sibling items.
            get => _IsSelected;
            set => SetProperty(ref _IsSelected, value);
        }
        #endregion
    }
}
