using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Text link appearance; Default is the first member, and the others step up from Subtle to
    /// PrimaryHighlight.
    /// </summary>
    public enum EUITextLinkMode
    {
        /// <summary>
        /// The default mode
        /// </summary>
        [Description("The default mode")]
        Default,

        /// <summary>
        /// Subtle mode
        /// </summary>
        [Description("Subtle mode")]
        Subtle,

        /// <summary>
        /// Highlight mode
        /// </summary>
        [Description("Highlight mode")]
        Highlight,

        /// <summary>
        /// Primary highlight mode
        /// </summary>
        [Description("Primary highlight mode")]
        PrimaryHighlight
    }
}
