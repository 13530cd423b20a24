/*
 * Removes what is left of a software after it has been uninstalled, but only when the registry no
 * longer reports it as installed. On a thread-pool task it deletes the versioned install
 * directory, the primary parameter file, and downloaded installation files kept after install. It
 * also removes the settings of each favorite, raising Progress in steps up to 100.
 * DeleteFileAndEmptyFolders is shared by these steps: it deletes one file and then prunes parent
 * directories that have become empty. Any exception that escapes stops the remaining steps and
 * yields Error with InstallationFailed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

[Serializable]
internal class UninstallCleanupStage : InstallationStage<UninstallCleanupStage>, IInstallationStage
{
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IFileServiceContract _FileService;
    private readonly IRegistryServiceContract _RegistryService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ISoftwareExt _Software;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly SoftwareDataSet _SoftwareData;
    private double _Progress;

    public UninstallCleanupStage(ISoftwareExt software, SoftwareDataSet softwareData, IDirectoryServiceContract directoryService, IFileServiceContract fileService, IRegistryServiceContract registryService, IEnvironmentServiceContract environmentService, ISettingsServiceContract settingsService, ILoggerFactory loggerFactory, Func<object?> installedSoftware, Func<string?> installedVersion, StageExecution executionCondition = StageExecution.NewInstallation) : base(InstallationState.Uninstalled, loggerFactory, installedSoftware, installedVersion, executionCondition)
    {
        _Software = software ?? throw new ArgumentNullException(nameof(software));
        _SoftwareData = softwareData ?? throw new ArgumentNullException(nameof(softwareData));
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _RegistryService = registryService ?? throw new ArgumentNullException(nameof(registryService));
        _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
    }

    public async Task<JobState> ExecuteAsync()
    {
        // The installed check uses the display name from the software data set, while the paths
        // below come from the software object; if the software is still installed, the stage is
        // skipped as not needed.
        if (_RegistryService.GetIsSoftwareInstalled(_SoftwareData.Software.Software.InstallerDisplayName))
        {
            Logger.LogDebug("Cleanup cancelled, '{software} {version}' is still installed", InstalledSoftware, InstalledVersion);
            State = InstallationState.InstallationNotNeeded;
            return JobState.Skipped;
        }
        Logger.LogInformation("Executing cleanup after uninstall for '{software} {version}'", InstalledSoftware, InstalledVersion);
        State = InstallationState.CleaningUp;
        Progress = 10;
        return await Task.Run(delegate
        {
            try
            {
                Progress = 20;
                // For example, an installed-software directory "D:\Apps", name "Tool" and major
                // version "3" give "D:\Apps\Tool\3".
                string installDirectory = Path.Combine(_EnvironmentService.InstalledSoftwareDirectory, _Software.Name, _Software.MajorVersion);
                Logger.LogDebug("Deleting install directory {directory} for {software} {version}", installDirectory, InstalledSoftware, InstalledVersion);
                if (_DirectoryService.Exists(installDirectory))
                {
                    _DirectoryService.Delete(installDirectory, recursive: true);
                    // After the recursive delete the helper starts its parent walk from the
                    // removed directory, deleting "D:\Apps\Tool" and further ancestors while each
                    // is empty.
                    DeleteFileAndEmptyFolders(installDirectory);
                }
                Progress = 30;
                InstalledSoftwareRelativePathProvider installedSoftwareRelativePathProvider = new InstalledSoftwareRelativePathProvider();
                // The provider returns a path relative to the installed-software directory, so it
                // is combined with that directory before deletion.
                string path = installedSoftwareRelativePathProvider.GetPrimarySoftwareParameterFilePath(_SoftwareData.SoftwareIndex.FileName);
                string fullPath = Path.Combine(_EnvironmentService.InstalledSoftwareDirectory, path);
                DeleteFileAndEmptyFolders(fullPath);
                Progress = 50;
                CleanupInstallationFolder();
                Progress = 70;
                Logger.LogDebug("Deleting favorites for {software} {version}", InstalledSoftware, InstalledVersion);
                // Only the favorite ids are used; each id's settings are removed through the
                // settings service.
                foreach (IFavorite favorite in _Software.Favorites)
                {
                    Logger.LogDebug("Deleting favorite type '{favoriteType}' with favorite id '{favoriteId}'", favorite.FavoriteType, favorite.FavoriteId);
                    _SettingsService.RemoveFavoriteSettings(favorite.FavoriteId);
                }
                Progress = 90;
                State = InstallationState.Installed;
                return JobState.Finished;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Cleanup failed for uninstall {software} - {version}", InstalledSoftware, InstalledVersion);
                State = InstallationState.InstallationFailed;
                return JobState.Error;
            }
            finally
            {
                Logger.LogInformation("Finished cleanup for uninstall {software} - {version}", InstalledSoftware, InstalledVersion);
                Progress = 100;
            }
        }).ConfigureAwait(continueOnCapturedContext: false);
    }

    public void Cancel()
    {
        Logger.LogDebug("Trying to cancel uninstall in cleanup step for {software} {version}", InstalledSoftware, InstalledVersion);
        // Always throws after logging; the uninstall cleanup cannot be cancelled.
        throw new InvalidOperationException($"You cannot cancel the uninstall in the state {State}");
    }

    /// <summary>
    /// Deletes the file if it exists, then walks upward: each existing parent with no entries is
    /// deleted and becomes the next starting point. The walk stops at the first parent that is
    /// missing, non-empty or null. Errors during the walk are logged as warnings and swallowed, but
    /// an error from deleting the file itself reaches the caller.
    /// </summary>
    private void DeleteFileAndEmptyFolders(string? filePath)
    {
        if (_FileService.Exists(filePath))
        {
            _FileService.Delete(filePath);
        }
        try
        {
            string? currentPath = filePath;
            while (currentPath != null)
            {
                string? parentPath = _DirectoryService.GetParent(currentPath)?.FullName;
                // For "D:\A\B\f.txt", an empty "D:\A\B" is deleted, and then "D:\A" is checked the
                // same way.
                if (parentPath != null && _DirectoryService.Exists(parentPath) && _DirectoryService.GetFileSystemEntries(parentPath).Length == 0)
                {
                    _DirectoryService.Delete(parentPath);
                    currentPath = parentPath;
                }
                else
                {
                    currentPath = null;
                }
            }
        }
        catch (Exception exception)
        {
            Logger.LogWarning(exception, "Error while deleting empty folders");
        }
    }

    private void CleanupInstallationFolder()
    {
        // Null installation files only log a warning; nothing is deleted.
        if (_Software.InstallationFiles == null)
        {
            Logger.LogWarning("Installation files are null. Uninstall is not refreshed properly");
        }
        else if (_Software.InstallationFiles.Files.Any() && !_Software.InstallationFiles.DeleteFilesAfterInstallation)
        {
            Logger.LogDebug("Deleting installation files from {directory}", _Software.InstallationFiles.DownloadLocation);
            foreach (IInstallationFileExt file in _Software.InstallationFiles.Files)
            {
                DeleteFileAndEmptyFolders(file.LocalPath);
            }
        }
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
