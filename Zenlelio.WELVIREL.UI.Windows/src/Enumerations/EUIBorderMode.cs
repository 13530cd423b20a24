using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Border appearance mode; Default is the first member, so it is the value an unset field
    /// holds.
    /// </summary>
    public enum EUIBorderMode
    {
        /// <summary>
        /// Default appearance
        /// </summary>
        [Description("Default appearance")]
        Default,

        /// <summary>
        /// Default appearance
        /// </summary>
        [Description("Default appearance")]
        Integrated,

        /// <summary>
        /// Default appearance
        /// </summary>
        [Description("Default appearance")]
        Standalone,

        [Description("Standalone or integrated, depending on the headers and the layout area")]
        Auto
    }
}
