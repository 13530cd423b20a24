using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Program entry point of the bootstrapper
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        public static int Main()
        {
            // Enters the message loop and runs the specified bootstrapper application.
            ManagedBootstrapperApplication.Run(new SuiteSetupBootstrapper());

            // The engine's exit code is set through Quit in Run, so this return value does not
            // carry the setup result.
            return 0;
        }
    }
}
