using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the state color
    /// </summary>
    public enum EUIStateColor
    {
        /// <summary>
        /// Default state
        /// </summary>
        [Description("Default state")]
        Default,
        /// <summary>
        /// Grey color
        /// </summary>
        [Description("Grey color")]
        Grey,
        /// <summary>
        /// Green color
        /// </summary>
        [Description("Green color")]
        Green,
        /// <summary>
        /// Red color
        /// </summary>
        [Description("Red color")]
        Red,
        /// <summary>
        /// Yellow color
        /// </summary>
        [Description("Yellow color")]
        Yellow,
        /// <summary>
        /// Blue color
        /// </summary>
        [Description("Blue color")]
        Blue
    }
}
