using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the appearance of Thumbnail
    /// </summary>
    public enum EUIThumbnailMode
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
