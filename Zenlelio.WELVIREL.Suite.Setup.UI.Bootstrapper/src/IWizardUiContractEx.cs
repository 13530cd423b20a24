using System.ComponentModel;

using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// To extend the <see cref="IWizardUiContract"/> to also include properties which are not needed for the WizardBase
    /// </summary>
    public interface IWizardUiContractEx : IWizardUiContract, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether [cancel install].
        /// </summary>
        bool IsCanceling { get; set; }

        /// <summary>
        /// When the setup is cancelled, e.g. by closing the window, checks if its cancelled before (<see cref="IWizardUiContractEx.IsCanceling" />)
        /// if not asks the user to cancel the setup and return true, otherwise return false
        /// </summary>
        bool OnClosing();

        /// <summary>
        /// True if the setup should be canceled, otherwise false.
        /// </summary>
        bool ShouldCancelInstallation { get; }

        /// <summary>
        /// Stage of the setup.
        /// </summary>
        SetupState State { get; set; }

        /// <summary>
        /// Gets the window home button.
        /// </summary>
        IUIWindowHomeButton WindowHomeButton { get; }
    }

    /// <summary>
    /// Stages of the setup run.
    /// </summary>
    public enum SetupState
    {
        NotStarted = 0,
        InProgress = 1,
        Completed = 2,
        Cancelling = 3,
        Canceled = 4,
        Error = 5
    }
}
