using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Selects where the ellipsis goes when text is trimmed, so the kept part is the end, the start
    /// or both ends of the text.
    /// </summary>
    public enum ETextTrimmingEllipsisPlacement
    {
        /// <summary>
        /// Ellipsis will be shown after the trimmed text
        /// </summary>
        [Description("Ellipsis will be shown after the trimmed text")]
        AfterTrimmedText,
        /// <summary>
        /// Ellipsis will be shown before the trimmed text
        /// </summary>
        [Description("Ellipsis will be shown before the trimmed text")]
        BeforeTrimmedText,
        /// <summary>
        /// Ellipsis will be shown in the middle of the trimmed text
        /// </summary>
        [Description("Ellipsis will be shown in the middle of the trimmed text")]
        CenterOfTrimmedText
    }
}
