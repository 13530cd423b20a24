using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Shared code for uninstall and install bootstrapper
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class SuiteSetupBootstrapperBase : BootstrapperApplication, ISuiteSetupBootstrapper
    {
        /// <summary>
        /// Bootstrapper command which is also passed to the msiexec command
        /// </summary>
        protected IBootstrapperCommand _BootstrapperCommand;

        /// <summary>
        /// Bootstrapper variables which ar also passed to the msiexec command
        /// </summary>
        protected ISetupVariableServiceContract _SetupVariableService;

        /// <inheritdoc />
        protected override void OnCreate(CreateEventArgs args)
        {
            // Command and variable service are kept here because later callbacks such as
            // OnDetectComplete use them.
            base.OnCreate(args);
            _BootstrapperCommand = args.Command;
            _SetupVariableService = new SetupVariableService(args.Engine);
        }

        /// <summary>
        /// After MSI detection is completed load variables from command line and registry. Registry values have a lower priority.
        /// </summary>
        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            // The command line is applied before the registry, because registry values only fill
            // variables still unset.
            _SetupVariableService.SetOverridableVariables(_BootstrapperCommand, new BootstrapperApplicationData().Bundle.OverridableVariables);
            _SetupVariableService.LoadVariablesFromRegistry();

            // The base call runs after the variables are loaded, so detect complete handlers
            // already see the final values.
            base.OnDetectComplete(args);
        }

        /// <summary>
        /// Factory method to create setup model
        /// </summary>
        protected ISuiteSetupModel CreateSetupModel()
        {
            return new SuiteSetupModel
            {
                Bootstrapper = this,
                Engine = engine!,
                Dispatcher = Dispatcher.CurrentDispatcher,
                Data = new BootstrapperApplicationData(),
                BootstrapperCommand = _BootstrapperCommand,
            };
        }
    }
}
