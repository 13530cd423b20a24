using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Side on which the ticks of the color scale are drawn; None hides them all.
    /// </summary>
    public enum EUIColorScaleExTickPlacement
    {
        /// <summary>
        /// No any ticks are visible.
        /// </summary>
        [Description("No any ticks are visible.")]
        None,

        /// <summary>
        /// Ticks are visible from the left side.
        /// </summary>
        [Description("Ticks are visible from the left side.")]
        Left,

        /// <summary>
        /// Ticks are visible from the right side.
        /// </summary>
        [Description("Ticks are visible from the right side.")]
        Right
    }
}
