using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Provides supported <see cref="EUIThumbnailHeaderAlignment"/>
    /// </summary>
    public enum EUIThumbnailHeaderAlignment
    {
        /// <summary>
        /// Default. Header is aligned to the left.
        /// </summary>
        [Description("Default. Header is aligned to the left.")]
        Left,

        /// <summary>
        /// Header is centered.
        /// </summary>
        [Description("Header is centered.")]
        Center
    }
}
