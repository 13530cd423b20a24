/*
 * Runs as a helper process that watches a suite process and reports a process exit code to it over
 * a named pipe. Main builds the composition container, resolves logging and services, and calls
 * ValidateArgs, which stores the suite process in _Parent. It then subscribes OnSuiteExited and
 * blocks on the pipe job, which does a hello handshake, reads a PID, waits for that process to
 * exit and writes back the exit code or "ERROR". The static logger, logger factory and parent are
 * set in Main before the exit handler can run, and both shutdown paths dispose them in the same
 * order.
 */
namespace Zenlelio.WELVIREL.Suite.ProcessMonitor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition.Hosting;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO.Pipes;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    using Zenlelio.WELVIREL.Suite.Common.Helpers;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Zenlelio.WELVIREL.Suite.Models.Services;
    using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

    internal static class SuiteProcessMonitor
    {
        private const string _LOG_FILE_NAME = "SuiteProcessMonitor.log";
        private const int _LOGGER_CLEANING_DELAY = 2000;

        private static ILoggerFactory? _LoggerFactory;
        private static ILogger? _Logger;
        private static ISuiteProcess? _Parent;

        [ExcludeFromCodeCoverage]
        [STAThread]
        private static void Main(string[] args)
        {
            SimpleComponentModelHelper.CompositionContainerInitialiser = new SimpleComponentModelContainerFactory()
                .AddModule(SuiteModuleName.SuiteModels)
                .AddModule(SuiteModuleName.SuiteCommon)
                .AddModule(SuiteModuleName.SuiteContracts)
                .AddModule(SuiteModuleName.SuiteBase)
                .Create(CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);

            var loggerFactoryService = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactoryServiceContract>();

            // The first argument selects the log level: "Debug" gives LogLevel.Debug, while a
            // missing or unparsable value falls back to Information.
            var logLevel = args.Length == 0 || !Enum.TryParse(args[0], out LogLevel level) ? LogLevel.Information : level;
            _LoggerFactory = loggerFactoryService?.ExportLoggerFactory(logLevel, _LOG_FILE_NAME)
                ?? throw new System.Exception("No logger factory is exported.");
            _Logger = _LoggerFactory.CreateLogger(nameof(Zenlelio.WELVIREL.Suite.ProcessMonitor.SuiteProcessMonitor));

            var simpleComponentModel = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ISimpleComponentModelServiceContract>()
                ?? throw new InvalidOperationException($"{typeof(ISimpleComponentModelServiceContract)} is not available at this point");

            var processService = simpleComponentModel.GetExportedValue<IProcessServiceContract>();

            // ValidateArgs sets _Parent as a side effect, so the null-forgiving uses below rely on
            // it having returned true.
            if (ValidateArgs(args, processService, _Logger))
            {
                var wmiService = simpleComponentModel.GetExportedValue<IWmiServiceContract>();
                var namedPipeService = simpleComponentModel.GetExportedValue<INamedPipeServiceContract>();

                (_Parent!).EnableRaisingEvents = true;
                _Parent!.Exited += OnSuiteExited;

                // Blocks the main thread until the pipe exchange ends; the job catches its own
                // exceptions, so Wait normally returns and shutdown continues.
                CreatePipeAndPerformJobsAsync(_Logger, _LoggerFactory, logLevel, wmiService, processService, namedPipeService)
                   .Wait();
            }

            _Logger.LogInformation("Work is done");

            // Waits 2000 ms, then disposes the logger factory before the container; OnSuiteExited
            // uses the same sequence.
            Task.Delay(_LOGGER_CLEANING_DELAY).Wait();

            _LoggerFactory.Dispose();
            SimpleComponentModelHelper.Instance.Dispose();
        }

        /// <summary>
        /// May run while CreatePipeAndPerformJobsAsync is still waiting; Environment.Exit(0) ends
        /// the process with code 0 regardless of that work.
        /// </summary>
        private static void OnSuiteExited(object? sender, EventArgs e)
        {
            _Logger!.LogInformation("Suite has exited");
            Task.Delay(_LOGGER_CLEANING_DELAY).Wait();

            _LoggerFactory!.Dispose();
            SimpleComponentModelHelper.Instance.Dispose();

            Environment.Exit(0);
        }

        /// <summary>
        /// Expects exactly three arguments: a log level, the literal
        /// "openInterprocessCommunicationPipe" and the suite PID. For "Debug
        /// openInterprocessCommunicationPipe 4242", it looks up process 4242, stores it in _Parent
        /// and returns true. Any other shape, a missing service or an unknown PID logs an error and
        /// returns false.
        /// </summary>
        private static bool ValidateArgs(IReadOnlyList<string> args, IProcessServiceContract? processService, ILogger logger)
        {
            if (processService is null)
            {
                logger.LogError("Process service not found");
            }
            else if (args.Count == 3 &&
                args[1] == "openInterprocessCommunicationPipe" &&
                int.TryParse(args[2], out int suitePid))
            {
                _Parent = processService.GetProcessById(suitePid);

                if (_Parent is not null)
                {
                    return true;
                }

                logger.LogError("Suite process not found");
            }
            else
            {
                logger.LogError("Process monitor started with wrong arguments");
            }

            return false;
        }

        private static async Task CreatePipeAndPerformJobsAsync(ILogger logger, ILoggerFactory loggerFactory, LogLevel logLevel, IWmiServiceContract? wmiService, IProcessServiceContract? processService, INamedPipeServiceContract namedPipeService)
        {
            try
            {
                // Notes on IPC protocol: PipeDirection.InOut is used
                using var pipeStream = namedPipeService.CreateAndConnectServer(
                    "SuiteProcessMonitorPipe",
                    PipeDirection.InOut,
                    1,
                    PipeOptions.None,
                    WellKnownSidType.AuthenticatedUserSid,
                    PipeAccessRights.ReadWrite,
                    AccessControlType.Allow);

                logger.LogDebug("Started monitor pipe server...");

                // The last three collaborators are passed as null.
                using var monitor = new Models.Services.ProcessMonitor(loggerFactory, logLevel, wmiService, processService, null, null, null);

                // The monitor is started before the handshake, so it is already running when the
                // client is told the server is up.
                await monitor.StartAsync(false).ConfigureAwait(false);

                // Send back a message to signal to the SuiteBase that the monitor pipe is up and running
                var signalHello = pipeStream.Stream.Read();
                logger.LogDebug("Read string {readLine} from pipe!", signalHello);

                // Only the exact string "GPCHELLO" is accepted; anything else gets "ERROR", and
                // the early return disposes the monitor and the pipe.
                if (signalHello == "GPCHELLO")
                {
                    pipeStream.Stream.Write("GPSHELLO");
                }
                else
                {
                    logger.LogDebug("Received unexpected value {readLine} - closing {assemblyName}", signalHello, typeof(SuiteProcessMonitor).Assembly.GetName().Name);
                    pipeStream.Stream.Write("ERROR");
                    return;
                }

                string monitorBuildupRequest = pipeStream.Stream.Read();

                // TrimStart with a char array strips any leading run of the characters P, I, D and
                // =, not the prefix as a whole: "PID=1234" becomes "1234" and parses to 1234, and
                // a bare "1234" parses the same way.
                if (int.TryParse(monitorBuildupRequest.TrimStart("PID=".ToCharArray()), out int suitePid))
                {
                    logger.LogDebug("Read string {readLine} from pipe!", monitorBuildupRequest);

                    try
                    {
                        // This PID comes from the pipe and may differ from the one given on the
                        // command line. The reply is the exit code as an invariant decimal string,
                        // such as "0".
                        uint exitCode = await monitor.WaitForExitAsync(suitePid).ConfigureAwait(false);
                        pipeStream.Stream.Write(exitCode.ToString(CultureInfo.InvariantCulture));
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "An error occurred while monitoring the installation process");
                        pipeStream.Stream.Write("ERROR");
                    }
                }
                else
                {
                    pipeStream.Stream.Write("ERROR");
                    logger.LogDebug("Received unexpected value {readLine} - closing {assemblyName}", monitorBuildupRequest, typeof(SuiteProcessMonitor).Assembly.GetName().Name);
                }
            }
            catch (Exception ex)
            {
                // Failures in pipe creation or the handshake end up here; after logging, Main
                // continues to its normal shutdown.
                logger.LogError(ex, "There was an exception while running progress monitor program");
            }
        }
    }
}
