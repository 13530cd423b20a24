using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the appearance and animation of the progress indicator.
    /// </summary>
    public enum UIProgressBarMode
    {
        /// <summary>
        /// The default appearance
        /// </summary>
        [Description("Default")]
        Default,

        /// <summary>
        /// The appearance to show a inactive state
        /// </summary>
        [Description("Inactive")]
        Inactive,

        /// <summary>
        /// The apperance to show a paused state
        /// </summary>
        [Description("Paused")]
        Paused,

        /// <summary>
        /// The appearance to show a indeterminate state
        /// </summary>
        [Description("Indeterminate")]
        Indeterminate,

        /// <summary>
        /// The appearance to show a temporarily overloaded state
        /// </summary>
        [Description("Temporarily Overloaded")]
        TemporarilyOverloaded
    }
}
