using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Outcome shown on the result step.
    /// </summary>
    public interface IResultStepUiContract
    {
        /// <summary>
        /// Gets the error title.
        /// </summary>
        string ErrorTitle { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        SetupState State { get; }

        /// <summary>
        /// Gets the launch action.
        /// </summary>
        LaunchAction LaunchAction { get; }
    }
}
