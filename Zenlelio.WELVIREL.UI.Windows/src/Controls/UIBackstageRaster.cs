using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// A standard layout control based on base UIRaster.
    /// </summary>
    public sealed class UIBackstageRaster : UIRaster
    {
        /// <summary>
        /// Registers the type's own default style key so a theme style keyed on UIBackstageRaster
        /// is applied instead of the one for UIRaster.
        /// </summary>
        static UIBackstageRaster()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIBackstageRaster), new FrameworkPropertyMetadata(typeof(UIBackstageRaster)));
        }

        /// <summary>
        /// Spacing modes between rows or columns in UIBackstageRaster.
        /// </summary>
        public enum BackstageSpacing
        {
            /// <summary>
            /// The space between the rows or columns is the sum of the trailing margin
            /// for the elements in a row or column, and the leading margin for the elements in the next row or column.
            /// </summary>
            Margin,
        }
    }
}
