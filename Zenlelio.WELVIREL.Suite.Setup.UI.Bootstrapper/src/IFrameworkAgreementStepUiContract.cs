using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Commands for the framework agreement step.
    /// </summary>
    public interface IFrameworkAgreementStepUiContract
    {
        /// <summary>
        /// Gets the open data protection link command.
        /// </summary>
        ICommand OpenDataProtectionLinkCommand { get; }
    }
}
