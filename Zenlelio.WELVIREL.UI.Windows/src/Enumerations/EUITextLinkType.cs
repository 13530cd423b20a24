using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Describes possible link types for hyperlink and button.
    /// </summary>
    public enum EUITextLinkType
    {
        /// <summary>
        /// The text link type
        /// </summary>
        [Description("The text link type")]
        TextLink
    }
}
