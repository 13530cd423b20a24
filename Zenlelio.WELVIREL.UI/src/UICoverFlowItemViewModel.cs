namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents a view model for a <see cref="UICoverFlow"/> item.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    public class UICoverFlowItemViewModel : UIViewModel, IUICoverFlowItem
    {
        #region Private Fields

        /// <summary>
        /// Content is untyped so the cover flow can show any object. How it is rendered is left to
        /// the view.
        /// </summary>
        private object _Content;

        /// <summary>
        /// Selection is stored per item. Nothing here clears IsSelected on other items when this
        /// one is selected.
        /// </summary>
        private bool _IsSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a content which the item displays.
        /// </summary>
        public object Content
        {
            get { return _Content; }
            // The setter goes through SetProperty rather than assigning the field, so
            // UIViewModel's change handling applies.
            set { SetProperty(ref _Content, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is currently selected or not.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }

        #endregion

    }
}
