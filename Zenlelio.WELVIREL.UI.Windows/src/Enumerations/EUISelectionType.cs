using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the selection-type
    /// </summary>
    public enum EUISelectionType
    {
        /// <summary>
        /// Default appearance
        /// </summary>
        [Description("Default appearance")]
        Default,

        /// <summary>
        /// Mode for action indicator
        /// </summary>
        [Description("Mode for action indicator")]
        Primary
    }
}
