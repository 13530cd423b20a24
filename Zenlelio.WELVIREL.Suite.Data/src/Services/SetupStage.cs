/*
 * Runs a software's installer through an installation job and turns the job's outcome into this
 * stage's installation state. The constructor finds the file whose name equals the configured
 * installer name and takes its directory. It creates the job only when both that directory and the
 * raw installation-file content are non-null. ExecuteAsync waits for the environment-variable
 * refresh, runs the job, and maps its result, using the registry to tell a failed run from a
 * pending one. Cancel forwards to the job, if there is one, and moves the state on.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

internal class SetupStage : InstallationStage<SetupStage>, IInstallationStage
{
    private readonly ISoftwareExt _Software;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly IRegistryServiceContract _RegistryService;
    /// <summary>
    /// Null when the constructor could not resolve installer content or directory; ExecuteAsync
    /// then returns Error without running anything.
    /// </summary>
    private readonly IInstallationJob? _InstallationJob;
    private double _Progress;

    public SetupStage(string requestingServiceName, ISoftwareExt software, IInstallationJobFactoryServiceContract installationJobFactoryService, ILoggerFactory loggerFactory, IEnvironmentServiceContract environmentService, IRegistryServiceContract registryService, Func<object?> installedSoftware, Func<string?> installedVersion, StageExecution executionCondition = StageExecution.NewInstallation) : base(InstallationState.NotInstalled, loggerFactory, installedSoftware, installedVersion, executionCondition)
    {
        ArgumentNullException.ThrowIfNull(requestingServiceName);
        ArgumentNullException.ThrowIfNull(installationJobFactoryService);
        _Software = software ?? throw new ArgumentNullException(nameof(software));
        _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        _RegistryService = registryService ?? throw new ArgumentNullException(nameof(registryService));
        var installationFile = software.GetInstallationFilesRawContent();
        // If no file's name matches the installer name exactly, FirstOrDefault yields null and a
        // null local path is passed on; Path.GetDirectoryName returns null for it.
        var directory = PathHelpers.NormalizePathOrUrl(Path.GetDirectoryName(software.InstallationFiles.Files.FirstOrDefault(f => f.Name.Equals(software.InstallationFiles.Installer, StringComparison.InvariantCulture))?.LocalPath));
        if (installationFile != null && directory != null)
        {
            var isSigned = software.IsInstallationFilesSigned();
            this._InstallationJob = installationJobFactoryService.CreateInstallationJob(requestingServiceName, software.InstallationFiles.InstallAsAdmin, directory, installationFile, isSigned);
        }
    }

    public async Task<JobState> ExecuteAsync()
    {
        // A stage already marked not needed or not possible is skipped without touching the job;
        // both cases end as InstallationNotNeeded with Progress at 100.
        if (State is InstallationState.InstallationNotNeeded or InstallationState.InstallationNotPossible)
        {
            State = InstallationState.InstallationNotNeeded;
            Progress = 100;
            return JobState.Skipped;
        }
        Logger.LogInformation("Executing installer for {software} {version}", InstalledSoftware, InstalledVersion);
        Progress = 10;
        State = InstallationState.Installing;
        JobState result;
        try
        {
            if (_InstallationJob != null)
            {
                // The job starts only after this wait completes; an exception from either call
                // lands in the catch below and becomes Error.
                await _EnvironmentService.WaitForEnvironmentVariablesRefreshAsync().ConfigureAwait(continueOnCapturedContext: false);
                Progress = 50;
                result = await _InstallationJob.ExecuteAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            else
            {
                Logger.LogError("Installer not found for installation {software} - {version}", InstalledSoftware, InstalledVersion);
                // Returns before the result mapping below, so the stage is marked not possible here.
                State = InstallationState.InstallationNotPossible;
                return JobState.Error;
            }
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Installation failed for installation {software} - {version}", InstalledSoftware, InstalledVersion);
            result = JobState.Error;
        }
        finally
        {
            // Also runs on the early return for a missing installer.
            Logger.LogInformation("Done executing installer for {software} {version}", InstalledSoftware, InstalledVersion);
        }
        // Finished and RebootRequired count as success; any other result keeps Progress where it
        // was, 50 or 10 if the wait threw.
        if (result is not (JobState.Finished or JobState.RebootRequired))
        {
            // Skipped maps to InstallationNotNeeded. For example, when the job returns Error and
            // the registry has a DisplayName for InstallerDisplayName at the installed version,
            // the state becomes InstallationFailed; with no such entry it becomes
            // InstallationPending.
            State = ((result != JobState.Skipped) ? (CheckSoftwareInstallation(_Software.InstallerDisplayName) ? InstallationState.InstallationFailed : InstallationState.InstallationPending) : InstallationState.InstallationNotNeeded);
            return result;
        }
        Logger.LogInformation("Done finishing setup for {software} {version}", InstalledSoftware, InstalledVersion);
        State = InstallationState.Installed;
        Progress = 100;
        return result;
    }

    public void Cancel()
    {
        Logger.LogDebug("Trying to cancel installation job for {software} {version}", InstalledSoftware, InstalledVersion);
        this._InstallationJob?.Cancel();
        // Only a stage still in its initial NotInstalled state becomes InstallationNotNeeded; from
        // Installing or any other state it becomes InstallationNotPossible.
        State = ((State == InstallationState.NotInstalled) ? InstallationState.InstallationNotNeeded : InstallationState.InstallationNotPossible);
    }

    private bool CheckSoftwareInstallation(string? installerDisplayName)
    {
        // True when the registry lookup returns a non-empty DisplayName value for this display
        // name, using the software's registry version settings and the installed version.
        return !string.IsNullOrEmpty(_RegistryService.FindRegistryValueOfInstalledSoftware(installerDisplayName, "DisplayName", _Software.VersionInformationInRegistry, InstalledVersion));
    }

    public double Progress
    {
        get => _Progress;
        private set
        {
            SetProperty(ref _Progress, value, "Progress");
        }
    }
}
