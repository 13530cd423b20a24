using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Model class for bootstrapper application
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SuiteSetupModel : ISuiteSetupModel
    {
        /// <inheritdoc />
        public ISuiteSetupBootstrapper Bootstrapper { get; init; }

        /// <inheritdoc />
        public IEngine Engine { get; init; }

        /// <inheritdoc />
        public IBootstrapperApplicationData Data { get; init; }

        /// <inheritdoc />
        public IBootstrapperCommand BootstrapperCommand { get; init; }

        /// <inheritdoc />
        public Dispatcher Dispatcher { get; init; }

        /// <summary>
        /// Handle of the main window (if it exists)
        /// </summary>
        public IntPtr MainWindowHandle { get; set; }

        /// <inheritdoc />
        public LaunchAction LaunchAction { get; set; }

        /// <inheritdoc />
        public int ExitCode { get; set; }

        /// <inheritdoc />
        public string ErrorTitle { get; set; }

        /// <inheritdoc />
        public string ErrorMessage { get; set; }

        /// <inheritdoc />
        public bool CodemeterUpgradeDetected { get; set; }
    }
}
