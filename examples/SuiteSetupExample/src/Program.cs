using System;
using System.Linq;
using WixToolset.BootstrapperApplicationApi;
using Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper;

namespace SuiteSetupExample
{
    /// <summary>
    /// Runs the setup wizard as the installer engine would:
    /// SuiteSetupExample [install|repair|uninstall] [silent|full] [NAME=value ...]
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var action = args.Length > 0 ? Enum.Parse<LaunchAction>(args[0], true) : LaunchAction.Install;
            var display = args.Length > 1 && string.Equals(args[1], "full", StringComparison.OrdinalIgnoreCase) ? Display.Full : Display.None;
            var commandLine = string.Join(" ", args.Skip(2));

            var application = new SuiteSetupBootstrapper();
            var engine = new ExampleEngine(application, action);
            var command = new BootstrapperCommand(action, display, BundleScope.PerMachine, commandLine, 0, ResumeType.None, IntPtr.Zero,
                RelationType.None, false, null, AppContext.BaseDirectory, AppContext.BaseDirectory);

            Console.WriteLine($"engine: run {action}, display {display}, command line '{commandLine}'");
            ManagedBootstrapperApplication.Connect(engine, command);
            ManagedBootstrapperApplication.Run(application);

            Console.WriteLine($"engine: exit code {engine.ExitCode}");
            return engine.ExitCode;
        }
    }
}
