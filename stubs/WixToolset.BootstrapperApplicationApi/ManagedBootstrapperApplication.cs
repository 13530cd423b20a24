// Stand-in for ManagedBootstrapperApplication of WixToolset.BootstrapperApplicationApi. The real
// one connects to the installer engine that started the process; here the host program that
// plays the engine connects itself first through Connect.
using System;

namespace WixToolset.BootstrapperApplicationApi
{
    public static class ManagedBootstrapperApplication
    {
        private static IEngine _Engine;
        private static IBootstrapperCommand _Command;

        /// <summary>
        /// Called by the host program before <see cref="Run"/>, in place of the engine connection.
        /// </summary>
        public static void Connect(IEngine engine, IBootstrapperCommand command)
        {
            _Engine = engine;
            _Command = command;
        }

        /// <summary>
        /// Creates the application with the engine and its command, runs it and shuts it down.
        /// </summary>
        public static void Run(IBootstrapperApplication application)
        {
            if (_Engine is null)
            {
                throw new InvalidOperationException("No installer engine is connected: the bootstrapper application is started by its bundle.");
            }

            application.OnCreate(new CreateEventArgs(_Engine, _Command));
            application.Run();
            application.OnShutdown(new ShutdownEventArgs(BOOTSTRAPPER_SHUTDOWN_ACTION.None));
        }
    }
}
