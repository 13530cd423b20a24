namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for the separator item.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    /// <seealso cref="IUIMenuGenericItem" />
    public sealed class UIMenuSeparatorViewModel : UIViewModel, IUIMenuGenericItem, IUIAutomationId
    {
        #region Private Fields

        /// <summary>
        /// A separator still carries IsEnabled, IsHidden and ToolTip, so it can be handled through
        /// the same IUIMenuGenericItem members as a menu item.
        /// </summary>
        private bool _IsEnabled = true;

        private object _ToolTip;

        private bool _IsHidden;

        private string _AutomationId;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a tooltip for the item.
        /// </summary>
        public object ToolTip
        {
            get { return _ToolTip; }
            set { SetProperty(ref _ToolTip, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled,  value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is hidden or not.
        /// </summary>
        public bool IsHidden
        {
            get { return _IsHidden; }
            set { SetProperty(ref _IsHidden, value); }
        }

        /// <summary>
        /// Gets or sets an automation idenitifier.
        /// </summary>
        public string AutomationId
        {
            get { return _AutomationId; }
            set { SetProperty(ref _AutomationId, value); }
        }

        #endregion

        #region IUIHeaderItem Implementation
        
        /// <summary>
        /// This is an explicit implementation, so Header is reachable only through the
        /// IUIHeaderItem interface.
        /// </summary>
        object IUIHeaderItem.Header
        {
            // The separator returns itself as its header. A template bound to Header therefore
            // receives the separator object rather than text.
            get { return this; }
        }
        
        #endregion
    }
}
