using System;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for a MenuItem item that displays icon.
    /// </summary>
    /// <seealso cref="IUIMenuToggleIconItem" />
    /// <seealso cref="UIMenuItemViewModel" />
    public sealed class UIMenuToggleIconItemViewModel : UIMenuItemViewModel, IUIMenuToggleIconItem
    {
        #region Private Fields

        /// <summary>
        /// ActiveIcon is separate from the inherited Icon. Both start null, and nothing here swaps
        /// them when IsChecked changes.
        /// </summary>
        private Enum _ActiveIcon;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a custom active icon.
        /// </summary>
        public Enum ActiveIcon
        {
            get { return _ActiveIcon; }
            set { SetProperty(ref _ActiveIcon, value); }
        }

        #endregion
    }
}
