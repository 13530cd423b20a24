/*
 * Closes the running suite, runs an installation job built from setup data passed on the command
 * line, and starts the suite again, turning each outcome into an UpdateResult instead of throwing.
 * ExecuteUpdateAsync runs StopSuite, InstallAsync and StartSuiteProcess in that order and returns
 * the first result whose state isn't Successful, so the suite is restarted only after a fully
 * successful install. The splash screen gets a progress message at the start of the stop and
 * install steps and after a successful install. Results built without an explicit Success value
 * carry Failed, because that is the first UpdateState member and so its default.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;

using CommandLine;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Updater.Services;

namespace Zenlelio.WELVIREL.Suite.Updater;

/// <summary>
/// Holds the services for one update run; the command-line options supply the suite process id, the
/// Base64 setup data, the setup base path and the elevation flag.
/// </summary>
internal class SuiteUpdater
{
    // We wait for max 3 minutes to let the quality suite close by itself. If during this period the quality suite
    // did not close, something went wrong and we might report that something went wrong to the user.
    private const int _MAX_PROCESS_WAIT_TIMEOUT = 60 * 1000 * 3;

    // The quality suite has only one process, so when there is more then one process found, we got an issue somewhere.
    private const string _SUITE_PROCESS_NAME = "ZQS";

    private readonly SplashScreen _SplashScreen;

    private readonly IProcessServiceContract _ProcessService;

    private readonly IInstallationJobFactoryServiceContract _InstallJobFactoryService;

    private readonly IWindowRemoteProcedureCallServiceContract _WindowRemoteProcedureCallService;

    private readonly ISuiteUpdaterSettingsServiceContract _SuiteUpdaterSettingsService;

    private readonly CommandLineArguments _Options;

    private readonly ILogger<SuiteUpdater> _Logger;

    public SuiteUpdater(ILoggerFactory loggerFactory,
                        SplashScreen splashScreen,
                        IProcessServiceContract processService,
                        IInstallationJobFactoryServiceContract installJobFactoryService,
                        IWindowRemoteProcedureCallServiceContract windowRemoteProcedureCallService,
                        ISuiteUpdaterSettingsServiceContract suiteUpdaterSettingsService,
                        CommandLineArguments options)
    {
        // The logger factory is only used to build the logger below, so it is checked here rather
        // than stored.
        ArgumentNullException.ThrowIfNull(loggerFactory);

        _SplashScreen = splashScreen ?? throw new ArgumentNullException(nameof(splashScreen));
        _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
        _InstallJobFactoryService = installJobFactoryService
                                    ?? throw new ArgumentNullException(nameof(installJobFactoryService));
        _WindowRemoteProcedureCallService = windowRemoteProcedureCallService
                                            ?? throw new ArgumentNullException(nameof(windowRemoteProcedureCallService));
        _SuiteUpdaterSettingsService = suiteUpdaterSettingsService
                                       ?? throw new ArgumentNullException(nameof(suiteUpdaterSettingsService));
        _Options = options
                   ?? throw new ArgumentNullException(nameof(options));
        _Logger = new Logger<SuiteUpdater>(loggerFactory);
    }

    public async Task<UpdateResult> ExecuteUpdateAsync()
    {
        _Logger.LogDebug("Starting suite update");

        // The suite must be closed before installing; a stop failure ends the run with that
        // result.
        var result = StopSuite();
        if (result.Success != UpdateState.Successful)
        {
            return result;
        }

        // A PartiallySuccessful install (reboot required) also returns here, so the suite is not
        // restarted in that case.
        result = await InstallAsync();
        if (result.Success != UpdateState.Successful)
        {
            return result;
        }

        var restartResult = StartSuiteProcess();

        _Logger.LogDebug("Done updating with result \"{resultValue}\" and message \"{resultMessage}\"", restartResult.Success,
                        restartResult.Message);

        return restartResult;
    }

    public UpdateResult StartSuiteProcess()
    {
        // The path is the Path and Executable registry settings combined; if either is missing, an
        // empty string stands in for it.
        var pathToSuite = _SuiteUpdaterSettingsService.SuitePathToExecutable;

        try
        {
            _Logger.LogInformation("Restarting Suite at location {pathToSuite}", pathToSuite);

            var processInformation = _ProcessService.Create(new ProcessStartInfo()
                                                           {
                                                               FileName = pathToSuite
                                                           });

            // A start that fails validation becomes a Failed result whose message names the path,
            // so the caller can show it.
            if (!processInformation.StartValidated())
            {
                _Logger.LogError("There was an error while starting Suite {pathToSuite}", pathToSuite);

                return new()
                       {
                           Message = string.Format(CultureInfo.InvariantCulture, Texts.SuiteUpdater_ErrorMessage_CouldNotRestartSuite,
                                                   pathToSuite)
                       };
            }

            _Logger.LogDebug("Restart done");

            return UpdateResult.SuccessResult;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "There was an error while starting Suite {pathToSuite}", pathToSuite);

            return new UpdateResult
                   {
                       Message = ex.Message
                   };
        }
    }

    private UpdateResult StopSuite()
    {
        _Logger.LogDebug("Stopping suite process {process}", _Options.ProcessId);

        _SplashScreen.SetMessage(Texts.SuiteUpdater_Message_ClosingApp);

        // Search for additional multiple suite processes running
        var suiteProcesses = _ProcessService.GetProcessesByName(_SUITE_PROCESS_NAME).ToList();
        // More than one process with the suite name is treated as an error, and nothing is closed.
        if (suiteProcesses.Count > 1)
        {
            _Logger.LogError("Found {processCount} Suite processes with \"{ids}\" but there should only be one",
                             suiteProcesses.Count, string.Join(", ", suiteProcesses.Select(p => p.Id)));

            return new()
                   {
                       Message = Texts.SuiteUpdater_ErrorMessage_TooManySuiteInstances
                   };
        }

        try
        {
            // The using block is left on every return and exception path, so the scope is disposed
            // even when the method returns early.
            using (_Logger.LogDebugStopwatch("Stopping suite process {process}", [_Options.ProcessId],
                                             "Done stopping suite process { process}", [_Options.ProcessId]))
            {
                var process = _ProcessService.GetProcessById(_Options.ProcessId);

                // No process with the given id means there is nothing to close, so the stop counts
                // as successful and the install goes ahead.
                if (process == null)
                {
                    _Logger.LogWarning("There is no suite process running!");

                    return UpdateResult.SuccessResult;
                }

                // The close request is addressed by the process's main window title, so the suite
                // gets the chance to close itself rather than being killed.
                _WindowRemoteProcedureCallService.RequestCloseApplication(process.MainWindowTitle);

                // Waits up to 180000 ms (60 * 1000 * 3, three minutes) and returns earlier if the
                // process exits.
                process.WaitForExit(_MAX_PROCESS_WAIT_TIMEOUT);

                if (!process.HasExited)
                {
                    // Dividing the timeout by 1000 gives 180 seconds for the log entry and the
                    // user message.
                    _Logger.LogWarning("Suite process did not exit after waiting {seconds}", _MAX_PROCESS_WAIT_TIMEOUT / 1000);

                    return new()
                           {
                               Message = string.Format(Texts.SuiteUpdater_ErrorMessage_CouldNotCloseSuite,
                                                       _MAX_PROCESS_WAIT_TIMEOUT / 1000),
                               Success = UpdateState.Failed
                           };
                }

                _Logger.LogInformation("Suite process successfully exited");
            }
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to close Suite process");

            return new()
                   {
                       Message = ex.Message
                   };
        }

        return UpdateResult.SuccessResult;
    }

    private async Task<UpdateResult> InstallAsync()
    {
        _Logger.LogDebug("Starting Suite update installer");

        _SplashScreen.SetMessage(Texts.SuiteUpdater_Message_InstallingUpdate);

        try
        {
            // The setup content arrives Base64-encoded; invalid Base64 or malformed JSON below
            // throws and ends up in the catch as a Failed result.
            var setupData = Encoding.UTF8.GetString(Convert.FromBase64String(_Options.InstallationFileContent));

            // If we can parse as json and contains signature we can say that json contains public signed key
            var isSigned = !string.IsNullOrEmpty((System.Text.Json.Nodes.JsonNode.Parse(setupData) as System.Text.Json.Nodes.JsonObject)?["signature"]?.ToString());

            // A null UseElevationService counts as false through the == true comparison, and the
            // surrounding quotes are trimmed from the base path.
            var job = _InstallJobFactoryService.CreateInstallationJob(
                                                                      "Suite updater",
                                                                      _Options.UseElevationService == true,
                                                                      _Options.BasePathToSetup.Trim('"'),
                                                                      setupData,
                                                                      isSigned);

            await job.ExecuteAsync();

            _Logger.LogDebug("Done executing Suite update installer with result {result}", job.JobState);

            // Success maps to nothing here and falls through; PartialSuccess becomes
            // PartiallySuccessful with the reboot-required text, and every other job state becomes
            // Failed with the generic update-failed text.
            if (job.JobState is not JobState.Success)
            {
                return new()
                       {
                           Message = job.JobState switch
                                     {
                                         JobState.PartialSuccess => Texts.Notification_Installation_RebootRequired_Text,
                                         _ => Texts.SuiteUpdater_ErrorMessage_UpdateFailed
                                     },
                           Success = job.JobState == JobState.PartialSuccess
                                         ? UpdateState.PartiallySuccessful
                                         : UpdateState.Failed
                       };
            }
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to execute installation");

            return new()
                   {
                       Message = ex.Message
                   };
        }

        // Reached only when the job state was Success, so the success message is shown only after
        // a complete install.
        _SplashScreen.SetMessage(Texts.SuiteUpdater_Message_UpdateSuccess);

        return UpdateResult.SuccessResult;
    }
}
