namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a <see cref="UIGradientChooserBrushItem"/> with <see cref="IUIGradientChooserBrushExtendedContentItem"/> :-)
    /// </summary>
    /// <seealso cref="UIGradientChooserBrushItem" />
    /// <seealso cref="IUIGradientChooserBrushExtendedContentItem" />
    public sealed class UIGradientChooserBrushExtendedContentItem : UIGradientChooserBrushItem, IUIGradientChooserBrushExtendedContentItem
    {
        #region Private Fields

        /// <summary>
        /// ExtendedContent is the only member added to the base brush item. Everything else,
        /// including Brush and IsChecked, comes from UIGradientChooserBrushItem.
        /// </summary>
        private object _ExtendedContent;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets extended content for the item.
        /// </summary>
        public object ExtendedContent
        {
            get { return _ExtendedContent; }
            set { SetProperty(ref _ExtendedContent, value); }
        }

        #endregion
    }
}
