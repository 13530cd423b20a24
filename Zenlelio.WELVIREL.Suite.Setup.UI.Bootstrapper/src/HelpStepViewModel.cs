/*
 * Wizard step for the help page that adds nothing to the base step behaviour beyond implementing
 * the help step contract.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    [ExcludeFromCodeCoverage(Justification = "Contains no logic which can be tested by unit tests.")]
    internal class HelpStepViewModel : WizardStepViewModelBase, IHelpStepUiContract
    {
        public HelpStepViewModel(IWizardUiContractEx parent) : base(parent)
        {
        }
    }
}
