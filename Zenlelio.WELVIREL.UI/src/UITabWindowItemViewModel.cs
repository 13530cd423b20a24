namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of a TabWindow Item in a <see cref="IUITabWindow"/>.
    /// </summary>
    public class UITabWindowItemViewModel : UIViewModel, IUITabWindowItem
    {
        #region Fields

        /// <summary>
        /// Backing field for the Header property.
        /// </summary>
        private object _Header;

        /// <summary>
        /// Backing field for the ToolTip property.
        /// </summary>
        private object _ToolTip;

        /// <summary>
        /// Backing field for the <see cref="IsEnabled"/> property.
        /// </summary>
        private bool _IsEnabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the header of this item.
        /// </summary>
        public object Header
        {
            // Header is an object, so either text or view content can be supplied.
            get => _Header;
            set => SetProperty(ref _Header, value);
        }

        /// <summary>
        /// Gets or sets the tool tip for this item.
        /// </summary>
        public object ToolTip
        {
            get => _ToolTip;
            set => SetProperty(ref _ToolTip, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }
        #endregion
    }
}
