using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Selects how a search string is matched against item text; the two IgnoreCase members differ
    /// from their pair only in case handling.
    /// </summary>
    public enum ESearchTextMode
    {
        /// <summary>
        /// Determines whether the beginning of this string instance matches the specified string. Case sensitivity is respected.
        /// </summary>
        [Description("Determines whether the beginning of this string instance matches the specified string. Case sensitivity is respected.")]
        StartsWith,

        /// <summary>
        /// Determines whether the beginning of this string instance matches the specified string. No case sensitivity is respected.
        /// </summary>
        [Description("Determines whether the beginning of this string instance matches the specified string. No case sensitivity is respected.")]
        StartsWithIgnoreCase,

        /// <summary>
        /// Determines whether the specified string occurs within this string. Case sensitivity is respected.
        /// </summary>
        [Description("Determines whether the specified string occurs within this string. Case sensitivity is respected.")]
        Contains,

        /// <summary>
        /// Determines whether the specified string occurs within this string. No case sensitivity is respected.
        /// </summary>
        [Description("Determines whether the specified string occurs within this string. No case sensitivity is respected.")]
        ContainsIgnoreCase
    }
}
