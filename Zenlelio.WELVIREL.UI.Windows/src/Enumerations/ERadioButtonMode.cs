using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Describes possible modes for the radio button.
    /// </summary>
    public enum ERadioButtonMode
    {
        /// <summary>
        /// The default mode
        /// </summary>
        [Description("The default mode")]
        Default,

        /// <summary>
        /// Mode for primary appearance
        /// </summary>
        [Description("Mode for primary appearance")]
        Primary
    }
}
