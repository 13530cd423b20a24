/*
 * Starts an installed application from a shortcut string of the form "id" or "id,majorVersion".
 * The software list is refreshed first. The id is then matched against the configurations of every
 * installed software, and when none matches and a version part is present, against the solutions
 * of installed software with that major version. The first match is handed to the application
 * launcher, and true is returned once that launch call completes. Bad input or no match is logged
 * as an error and gives false.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IShortcutServiceContract))]
internal class ShortcutService : IShortcutServiceContract
{
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly IApplicationLauncherServiceContract _ApplicationLauncherService;
    private readonly ITelemetryLogger _TelemetryLogger;
    private readonly ILogger<ShortcutService> _Logger;

    [ImportingConstructor]
    public ShortcutService([Import] ISoftwareDataServiceContract softwareDataService,
                           [Import] IApplicationLauncherServiceContract applicationLauncherService,
                           [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
                           [Import] ILoggerFactory loggerFactory)
    {
        this._SoftwareDataService = softwareDataService;
        this._ApplicationLauncherService = applicationLauncherService;
        this._TelemetryLogger = new TelemetryLogger<ShortcutService>(telemetryLoggerFactory);
        this._Logger = new Logger<ShortcutService>(loggerFactory);
        this._Logger.LogTrace("Service is started");
    }

    public async Task<bool> ExecuteAsync(string executionString)
    {
        // Null, empty and whitespace-only strings stop here, so the split below yields a non-empty
        // first element.
        if (string.IsNullOrWhiteSpace(executionString))
        {
            this._Logger.LogError("Execution string is null or has no relevant information");
            return false;
        }

        // Example: " abc , 21 " becomes "abc , 21" and splits into "abc " and " 21". Each part is
        // trimmed on use, giving id "abc" and version "21". Parts after the second are ignored.
        var executionInfo = executionString.Trim().Split(",");

        var id = executionInfo[0].Trim();

        this._Logger.LogDebug("Refresh software list");
        // Refreshing before both lookups makes them see the current installation state.
        await this._SoftwareDataService.RefreshAsync(false, false).ConfigureAwait(false);

        // The configuration lookup ignores any version part. The first configuration whose id
        // matches exactly (ordinal, case-sensitive) wins, in list order across all installed
        // software.
        var solutionConfiguration = this._SoftwareDataService.SoftwareList
                                        .ToArray()
                                        .Where(software => software.IsInstalled)
                                        .SelectMany(software => software.Configurations)
                                        .FirstOrDefault(configuration => configuration.Id == id);
        if (solutionConfiguration is not null)
        {
            this._Logger.LogDebug("Start application '{solution}' from configuration '{configurationId}'", solutionConfiguration.GetSolution().Name, solutionConfiguration.Id);
            this._TelemetryLogger.LogInformation(TelemetryEventIds.StartingSoftware, "Starting configuration for '{solution} {version}' by shortcut", solutionConfiguration.GetSolution().Name, solutionConfiguration.Software.MajorVersion);
            await this._ApplicationLauncherService.StartConfigurationAsync(solutionConfiguration).ConfigureAwait(false);
            return true;
        }

        // This point is reached only when no configuration matched. A solution lookup needs the
        // version part, so a bare id ends here.
        if (executionInfo.Length < 2)
        {
            this._Logger.LogError("Execution string misses crucial information or is of wrong format: '{executionString}'", executionString);
            return false;
        }

        // The version is compared as a string, so "21" and "021" do not match each other.
        var majorVersion = executionInfo[1].Trim();

        var solution = this._SoftwareDataService.SoftwareList
                           .ToArray()
                           .Where(software => software.MajorVersion == majorVersion && software.IsInstalled)
                           .SelectMany(software => software.Solutions)
                           .FirstOrDefault(solution => solution.Id == id);
        if (solution is not null)
        {
            this._Logger.LogDebug("Start application '{solution}'", solution.Name);
            this._TelemetryLogger.LogInformation(TelemetryEventIds.StartingSoftware, "Starting '{solution} {version}' by shortcut", solution.Name, solution.Software.MajorVersion);
            await this._ApplicationLauncherService.StartSolutionAsync(solution).ConfigureAwait(false);
            return true;
        }

        this._Logger.LogError("No application found to execute with the provided information: '{executionInfo}'", executionString);
        return false;
    }
}
