namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the orientation of close contour panels.
    /// </summary>
    public enum EUIPanelOrientation
    {
        /// <summary>
        /// Panels are arranged clockwise.
        /// </summary>
        Clockwise,
        /// <summary>
        /// Panels are arranged counterclockwise.
        /// </summary>
        Counterclockwise
    }
}
