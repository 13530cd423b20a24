using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Toolbar style; SubToolBar applies the style used for nested toolbars.
    /// </summary>
    public enum EUIToolBarMode
    {
        /// <summary>
        /// Uses the default styles for the toolbar.
        /// </summary>
        [Description("Uses the default styles for the toolbar.")]
        Default,
        /// <summary>
        /// Uses a style that fits for sub toolbars.
        /// </summary>
        [Description("Uses a style that fits for sub toolbars.")]
        SubToolBar,
    }
}
