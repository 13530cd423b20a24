/*
 * Builds the suite bootstrapper for the WiX engine. Before doing so, it logs the command's action,
 * relation and display mode, along with the installed 64-bit .NET desktop runtime versions found
 * in the machine registry. None of this logging affects the result: a new SuiteSetupBootstrapper
 * is returned in every case.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Factory to create bootstrapper application for WIX toolset engine
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SuiteSetupBootstrapperFactory
    {
        /// <summary>
        /// Create bootstrapper
        /// </summary>
        /// <param name="engine">Wix toolset engine</param>
        /// <param name="bootstrapperCommand">Bootstrapper commands</param>
        protected IBootstrapperApplication Create(IEngine engine, IBootstrapperCommand bootstrapperCommand)
        {
            engine.Log(LogLevel.Standard, $"Action: {bootstrapperCommand.Action}, Relation: {bootstrapperCommand.Relation}, Display {bootstrapperCommand.Display}");

            PrintInstalledDotNetVersions(engine);

            // Embedded and None only add a log line here; SuiteSetupBootstrapper makes its own
            // silent-mode decision from the display mode.
            if (bootstrapperCommand.Display is Display.Embedded or Display.None)
            {
                engine.Log(LogLevel.Standard, $"Installer is running in silent or embedded mode.");
            }

            engine.Log(LogLevel.Standard, $"Creating {nameof(SuiteSetupBootstrapper)}");
            SuiteSetupBootstrapper suiteSetupBootstrapper = new SuiteSetupBootstrapper();
            engine.Log(LogLevel.Standard, $"Created {nameof(SuiteSetupBootstrapper)}");

            return suiteSetupBootstrapper;
        }

        private static void PrintInstalledDotNetVersions(IEngine engine)
        {
            // Read from the 64-bit-independent WOW6432Node view, where each value name under the
            // key is logged as one installed runtime version.
            string desktopRuntimePath = "SOFTWARE\\WOW6432Node\\dotnet\\Setup\\InstalledVersions\\x64\\sharedfx\\Microsoft.WindowsDesktop.App";

            var netDesktopVersionsSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(desktopRuntimePath);

            if (netDesktopVersionsSubKey is not null)
            {
                engine.Log(LogLevel.Standard, "Found following .net desktop runtime installations.");

                // Only the value names are logged, not their data. An existing key with no values
                // logs just the heading line.
                string[] valueNames = netDesktopVersionsSubKey.GetValueNames();
                foreach (var value in valueNames)
                {
                    engine.Log(LogLevel.Standard, $"  {value}");
                }
            }
            else
            {
                engine.Log(LogLevel.Standard, ".Net desktop runtime installation was not found.");
            }
        }
    }
}
