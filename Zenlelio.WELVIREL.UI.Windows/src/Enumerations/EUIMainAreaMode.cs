using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Main area style; CAD switches to a style meant for CAD main areas.
    /// </summary>
    public enum EUIMainAreaMode
    {
        /// <summary>
        /// Uses the default styles for the main area.
        /// </summary>
        [Description("Uses the default styles for the main area.")]
        Default,
        /// <summary>
        /// Uses a style that fits for CAD main area.
        /// </summary>
        [Description("Uses a style that fits for CAD main area.")]
        CAD
    }
}
