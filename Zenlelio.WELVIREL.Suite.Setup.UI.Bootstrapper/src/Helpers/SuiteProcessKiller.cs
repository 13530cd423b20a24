/*
 * Ends every running process under the current or legacy suite name, waiting up to five seconds
 * for each one. It returns SUCCESS only when a fresh lookup finds none left, and
 * PROCESS_STILL_RUNNING otherwise.
 */
using System.Diagnostics;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers
{
    internal static class SuiteProcessKiller
    {
        public const string PROCESS_NAME = "ZQS";

        public const string PROCESS_NAME_LEGACY = "DALNETROSuite";

        public const int PROCESS_STILL_RUNNING = -111;

        public const int SUCCESS = 0;

        private const int _WAIT_TIMEOUT_MS = 5000;

        public static int KillProcess()
        {
            var processes = GetProcess();

            if (processes.Length == 0)
            {
                // no processes to kill
                return SUCCESS;
            }

            foreach (var process in processes)
            {
                // Kill(true) also ends the process's child processes.
                process.Kill(true);
                process.WaitForExit(_WAIT_TIMEOUT_MS);

                // A process still alive after the wait ends the loop at once, so later processes
                // in the array are not killed.
                if (!process.HasExited)
                {
                    return PROCESS_STILL_RUNNING;
                }
            }

            // Looks again to catch instances that started or survived while the loop ran.
            var numberOfProcesses = GetProcess().Length;

            if (numberOfProcesses != 0)
            {
                return PROCESS_STILL_RUNNING;
            }

            return SUCCESS;
        }

        private static Process[] GetProcess()
        {
            return Process.GetProcessesByName(PROCESS_NAME)
                .Concat(Process.GetProcessesByName(PROCESS_NAME_LEGACY)).ToArray();
        }
    }
}
