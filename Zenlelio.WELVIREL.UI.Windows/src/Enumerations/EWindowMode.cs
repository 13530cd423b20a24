using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Window kind; Dialog is the first member and so the default. MessageBox and ProgressIndicator
    /// are modal with fixed dimensions; Application is for main windows; DialogWithTabs and Wizard
    /// present content in tab or step items.
    /// </summary>
    public enum EWindowMode
    {
        /// <summary>
        /// The default dialog appearance
        /// </summary>
        [Description("The default dialog appearance")]
        Dialog,

        /// <summary>
        /// A modal window with fixed dimensions showing informations and demands user input
        /// </summary>
        [Description("A modal window with fixed dimensions showing informations and demands user input")]
        MessageBox,

        /// <summary>
        /// Usage as an application main window with different appearance and functionality
        /// </summary>
        [Description("Usage as an application main window with different appearance and functionality")]
        Application,

        /// <summary>
        /// A modal window with fixed dimensions showing progress indicator and animation
        /// </summary>
        [Description("A modal window with fixed dimensions showing progress indicator and animation")]
        ProgressIndicator,

        /// <summary>
        /// A dialog presenting content in tab items
        /// </summary>
        [Description("A dialog presenting content in tab items")]
        DialogWithTabs,

        /// <summary>
        /// A dialog presenting content in step items
        /// </summary>
        [Description("A dialog presenting content in step items")]
        Wizard,

        [Description("No mode set; treated like an application window")]
        Undefined
    }
}
