using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the appearance for various icon layers
    /// </summary>
    public enum EUIIconAppearances
    {
        /// <summary>
        /// Default mode without any color changes
        /// </summary>
        [Description("Default mode without any color changes")]
        Default,

        /// <summary>
        /// Mode for usage in list item with toggle scenarios
        /// </summary>
        [Description("Mode for usage in list item with toggle scenarios")]
        List,

        /// <summary>
        /// Mode for usage in list item with toggle scenarios and primary selection
        /// </summary>
        [Description("Mode for usage in list item with toggle scenarios and primary selection")]
        ListPrimary,

        /// <summary>
        /// Mode for usage in list item
        /// </summary>
        [Description("Mode for usage in list item")]
        ListIcon,

        /// <summary>
        /// Mode for usage in list items with primary selection
        /// </summary>
        [Description("Mode for usage in list items with primary selection")]
        ListIconPrimary,

        /// <summary>
        /// Mode for usage in toggle scenarios
        /// </summary>
        [Description("Mode for usage in toggle scenarios")]
        ToggleButton,

        /// <summary>
        /// Muted
        /// </summary>
        [Description("Muted")]
        [System.Obsolete("This value is no longer supported. Use Subtle instead. (Support ends with Version 14.00)")]
        Muted,

        /// <summary>
        /// Subtle
        /// </summary>
        [Description("Subtle")]
        Subtle,

        /// <summary>
        /// Highlight
        /// </summary>
        [Description("Highlight")]
        Highlight,

        /// <summary>
        /// Sublte with activated mode Default
        /// </summary>
        [Description("Sublte with activated mode Default")]
        SubtleInteractive,
    }
}
