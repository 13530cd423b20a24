/*
 * Describes the shared setup state: the bootstrapper, the WiX engine, bundle data and command, and
 * the UI dispatcher. It also holds settable values such as the window handle, launch action, exit
 * code, error texts and an upgrade flag.
 */
using System.Windows.Threading;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    public interface ISuiteSetupModel
    {
        ISuiteSetupBootstrapper Bootstrapper { get; }

        IEngine Engine { get; }

        IBootstrapperApplicationData Data { get; }

        IBootstrapperCommand BootstrapperCommand { get; }

        Dispatcher Dispatcher { get; }

        nint MainWindowHandle { get; set; }

        LaunchAction LaunchAction { get; set; }

        int ExitCode { get; set; }

        string? ErrorTitle { get; set; }

        string? ErrorMessage { get; set; }

        bool CodemeterUpgradeDetected { get; set; }
    }
}
