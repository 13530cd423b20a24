using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the appearance of settings area item
    /// </summary>
    public enum EUISettingsAreaItemMode
    {
        /// <summary>
        /// Takes a half or a full width, depends on the available space, and use it to align items.
        /// </summary>
        [Description("Takes a half or a full width, depends on the available space, and use it to align items.")]
        Half,

        /// <summary>
        /// Always takes a full width to align items.
        /// </summary>
        [Description("Always takes a full width to align items.")]
        Full,

        /// <summary>
        /// Always uses full width but can change appearance for various sizes.
        /// </summary>
        [Description("Always uses full width but can change appearance for various sizes.")]
        Dynamic
    }
}
