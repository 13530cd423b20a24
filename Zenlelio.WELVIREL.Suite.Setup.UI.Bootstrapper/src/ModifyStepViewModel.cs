/*
 * Wizard step for an already-registered bundle. It offers a ModifyStepNavigationAreaViewModel as
 * its custom area, built with the same parent, so that area's repair and uninstall commands set
 * the launch action and run the parent's forward command.
 */
using Zenlelio.WELVIREL.Suite.Resources;
using System.Diagnostics.CodeAnalysis;


namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    [ExcludeFromCodeCoverage(Justification = "Contains no logic which can be tested by unit tests.")]
    internal class ModifyStepViewModel : WizardStepViewModelBase, IModifyStepUiContract
    {
        private readonly ModifyStepNavigationAreaViewModel _CustomArea;

        public ModifyStepViewModel(IWizardUiContractEx parent)
            : base(parent)
        {
            _CustomArea = new ModifyStepNavigationAreaViewModel(parent);
        }

        /// <inheritdoc />
        public override IWizardCustomAreaUiContract CustomArea => _CustomArea;
    }
}
