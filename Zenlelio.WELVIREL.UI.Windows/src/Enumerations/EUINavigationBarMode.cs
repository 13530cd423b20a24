using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Navigation bar appearance: default or primary.
    /// </summary>
    public enum EUINavigationBarMode
    {
        /// <summary>
        /// Default appearance
        /// </summary>
        [Description("Default appearance")]
        Default,

        /// <summary>
        /// Primary mode
        /// </summary>
        [Description("Primary mode")]
        Primary
    }
}
