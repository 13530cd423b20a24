using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Describes possible display modes for label 
    /// </summary>
    public enum EUITextLabelMode
    {
        /// <summary>
        /// Default appearance for Label
        /// </summary>
        [Description("Default appearance for Label")]
        Label,
        /// <summary>
        /// Appearance for sub headlines
        /// </summary>
        [Description("Appearance for sub headlines")]
        SubHeadline
    }
}
