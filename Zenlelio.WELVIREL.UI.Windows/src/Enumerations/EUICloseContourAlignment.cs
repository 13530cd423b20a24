using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// How items are spaced along a closed contour panel: packed together or spread around it.
    /// </summary>
    public enum EUICloseContourAlignment
    {
        /// <summary>
        /// Place items densely on the circle.
        /// </summary>
        [Description("Place items densely on the circle.")]
        Densely,

        /// <summary>
        /// Spread items on the circle.
        /// </summary>
        [Description("Spread items on the circle.")]
        Spread
    }
}
