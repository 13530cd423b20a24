using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents a view model for the <see cref="UIGradientChooser"/> toolbar.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    public class UIGradientChooserToolbarViewModel : UIViewModel
    {
        #region Public Properties

        /// <summary>
        /// Returns items of the gradient chooser toolbar.
        /// </summary>
        public IList<UIGradientChooserToolbarItemViewModel> Items { get; } = new ObservableCollection<UIGradientChooserToolbarItemViewModel>();
        #endregion
    }
}
