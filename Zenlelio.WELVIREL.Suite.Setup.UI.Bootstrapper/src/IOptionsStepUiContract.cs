using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Options the user can set on the options step.
    /// </summary>
    public interface IOptionsStepUiContract
    {
        /// <summary>
        /// Gets or sets a value indicating whether to create desktop shortcut.
        /// </summary>
        bool CreateDesktopShortcut { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [install update service].
        /// </summary>
        bool InstallUpdateService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [Use Legacy File Verification].
        /// </summary>
        bool UseLegacyFileVerification { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [update source is none].
        /// </summary>
        bool UpdateSourceIsNone { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [update source is internet].
        /// </summary>
        bool UpdateSourceIsInternet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [update source is user defined].
        /// </summary>
        bool UpdateSourceIsUserDefined { get; set; }

        /// <summary>
        /// Gets or sets the custom path.
        /// </summary>
        string CustomPath { get; set; }

        /// <summary>
        /// Gets the select path command.
        /// </summary>
        ICommand SelectPathCommand { get; }
    }
}
