using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a <see cref="UIGradientChooserBrushItem"/> :-)
    /// </summary>
    /// <seealso cref="UIViewModel" />
    /// <seealso cref="IUIGradientChooserBrushItem" />
    public class UIGradientChooserBrushItem : UIViewModel, IUIGradientChooserBrushItem
    {
        #region Private Fields

        /// <summary>
        /// Brush items start enabled, while IsChecked starts false.
        /// </summary>
        private bool _IsEnabled = true;

        private object _ToolTip;

        /// <summary>
        /// Brush starts null until assigned. The preset lists in UIColorChooserHelpers always
        /// assign a UISolidColorBrushData.
        /// </summary>
        private UIBrushData _Brush;

        /// <summary>
        /// IsChecked is kept per item. Checking one item does not uncheck its siblings here.
        /// </summary>
        private bool _IsChecked;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a tooltip for the item.
        /// </summary>
        [Description("Gets or sets a tooltip for the item.")]
        [Category("UI")]
        public object ToolTip
        {
            get { return _ToolTip; }
            set { SetProperty(ref _ToolTip, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is enabled or not.
        /// </summary>
        [Description("Gets or sets a value that indicates whether the item is enabled or not.")]
        [Category("UI")]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }


        /// <summary>
        /// Gets or sets a <see cref="UIBrushData"/> thaat defines a brush.
        /// </summary>
        [Description("Gets or sets a Zenlelio.WELVIREL.UI.UIBrushData object that defines a brush.")]
        [Category("UI")]
        public UIBrushData Brush
        {
            get { return _Brush; }
            // Assigning a different UIBrushData replaces the whole reference. Changes made inside
            // the existing brush object do not pass through this setter.
            set { SetProperty(ref _Brush, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is checked or not.
        /// </summary>
        [Description("Gets or sets a value that indicates whether the item is checked or not.")]
        [Category("UI")]
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }

        #endregion
    }
}
