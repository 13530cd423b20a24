/*
 * Final wizard step that shows the parent's setup state, chosen launch action and error details.
 * Each value is read from the parent on every get, so it always shows what the model holds at that
 * moment.
 */
using Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers;
using Zenlelio.WELVIREL.UI;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using WixToolset.BootstrapperApplicationApi;


namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    [ExcludeFromCodeCoverage(Justification = "Contains no logic which can be tested by unit tests.")]
    internal class ResultStepViewModel : WizardStepViewModelBase, IResultStepUiContract
    {
        public ResultStepViewModel(IWizardUiContractEx parent) : base(parent)
        {
        }

        public SetupState State => _Parent.State;

        public LaunchAction LaunchAction => _Parent.Model.LaunchAction;

        public string ErrorTitle => _Parent.Model.ErrorTitle;

        public string ErrorMessage
        {
            get
            {
                if (!_Parent.Model.ExitCode.Succeeded())
                {
                    // When the exit code does not count as succeeded, the message is prefixed with
                    // the code in decimal and invariant hex; e.g. a code of 1603 gives "1603
                    // (0x643) - " followed by the message.
                    return $"{_Parent.Model.ExitCode} (0x{_Parent.Model.ExitCode.ToString("X", CultureInfo.InvariantCulture)}) - {_Parent.Model.ErrorMessage}";
                }

                return _Parent.Model.ErrorMessage;
            }
        }
    }
}
