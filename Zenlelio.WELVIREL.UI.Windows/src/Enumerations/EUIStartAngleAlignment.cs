using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Which part of the first item chord lands on the circular panel start angle, given in terms
    /// of clockwise or counterclockwise side, or center.
    /// </summary>
    public enum EUIStartAngleAlignment
    {
        /// <summary>
        /// Counterclockwise side of the first item chord is aligned to the start angle of a circular panel.
        /// </summary>
        [Description("Counterclockwise side of the first item chord is aligned to the start angle of a circular panel.")]
        CounterclockwiseSide,
        /// <summary>
        /// Clockwise side of the first item chord is aligned to the start angle of a circular panel.
        /// </summary>
        [Description("Clockwise side of the first item chord is aligned to the start angle of a circular panel.")]
        ClockwiseSide,
        /// <summary>
        /// Center of the first item chord is aligned to the start angle of a circular panel.
        /// </summary>
        [Description("Center of the first item chord is aligned to the start angle of a circular panel.")]
        Center
    }
}
