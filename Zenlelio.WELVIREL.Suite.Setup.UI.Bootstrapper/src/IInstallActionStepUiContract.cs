using System.ComponentModel;

using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// State the install progress step binds to.
    /// </summary>
    public interface IInstallActionStepUiContract : IWizardStepUiContract, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the progress percentage.
        /// </summary>
        int ProgressPercentage { get; set; }

        /// <summary>
        /// Gets or sets the progress description.
        /// </summary>
        string ProgressDescription { get; set; }

        /// <summary>
        /// Gets the setup state.
        /// </summary>
        SetupState State { get; }

        /// <summary>
        /// Gets the launch action.
        /// </summary>
        LaunchAction LaunchAction { get; }
    }
}
