using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the state dot size
    /// </summary>
    public enum EUIStateDotSize
    {
        /// <summary>
        /// Small size
        /// </summary>
        [Description("Small size")]
        S,

        /// <summary>
        /// Extra small size
        /// </summary>
        [Description("Extra small size")]
        XS,

        /// <summary>
        /// Medium size
        /// </summary>
        [Description("Medium size")]
        M
    }
}
