using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Implements a service that returns environment information.
/// </summary>
[ExcludeFromCodeCoverage]
[Export(typeof(IEnvironmentServiceContract))]
[Export(typeof(IEnvironmentServiceContractExt))]
[PartCreationPolicy(CreationPolicy.Shared)]
class EnvironmentService
    : IEnvironmentServiceContractExt
{
    /// <summary>
    /// USERNAME, TMP and TEMP are skipped in both refresh passes, so the process keeps the values
    /// it started with even if the machine or user scope defines them differently.
    /// </summary>
    private const string _ENVIRONMENT_VARIABLE_USER_NAME = "USERNAME";
    private const string _ENVIRONMENT_VARIABLE_TMP = "TMP";
    private const string _ENVIRONMENT_VARIABLE_TEMP = "TEMP";
    /// <summary>
    /// Compared with ==, so the match is case-sensitive; a registry key spelled "PATH" would not
    /// get the machine-plus-user merge and would overwrite the process value with the user part
    /// alone.
    /// </summary>
    private const string _ENVIRONMENT_VARIABLE_PATH = "Path";

    private readonly ILogger<EnvironmentService> _Logger;

    /// <summary>
    /// Keys seen in the previous machine pass; null until the first refresh, so nothing is removed
    /// on the first run.
    /// </summary>
    private List<string>? _CachedSystemVariableKeys;

    /// <summary>
    /// Keys seen in the previous user pass; same null-on-first-run rule as the machine cache.
    /// </summary>
    private List<string>? _CachedUserVariableKeys;


    /// <summary>
    /// Initializes a new instance of the <see cref="EnvironmentService"/> class.
    /// </summary>
    /// <param name="loggerFactory"></param>
    [ImportingConstructor]
    public EnvironmentService([Import] ILoggerFactory loggerFactory)
    {
        _Logger = new Logger<EnvironmentService> (loggerFactory);

        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Retrieves the fully qualified path to a system directory.
    /// </summary>
    /// <param name="folder"></param>
    /// <returns></returns>
    public string GetFolderPath(Environment.SpecialFolder folder)
    {
        return Environment.GetFolderPath(folder);
    }

    /// <summary>
    /// Expands the environment variables in the specified name.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string ExpandEnvironmentVariables(string name)
    {
        return Environment.ExpandEnvironmentVariables(name);
    }

    /// <summary>
    /// Gets a random file name
    /// </summary>
    /// <returns></returns>
    public string GetRandomFileName()
    {
        return Path.GetRandomFileName();
    }

    /// <summary>
    /// Returns the path of the current user's temporary folder.
    /// </summary>
    /// <returns></returns>
    public string GetTempPath()
    {
        return Path.GetTempPath();
    }

    /// <summary>
    /// Get the value of an environment variable.
    /// </summary>
    /// <param name="variable"></param>
    /// <returns></returns>
    public string GetEnvironmentVariable(string variable)
    {
        return Environment.GetEnvironmentVariable(variable);
    }
    
    /// <summary>
    /// Shared by refresh and wait calls. It is replaced only after it has completed, so callers
    /// waiting on an unfinished refresh keep the same task.
    /// </summary>
    private TaskCompletionSource<bool> _RefreshCompletionSource = new();

    /// <summary>
    /// Reads and updates the environment variables of the current process by using the data from the registry.
    /// </summary>
    public Task RefreshEnvironmentVariablesAsync()
    {
        // A completed source cannot be set again, so each refresh after a successful one needs a
        // fresh source before SetResult is called.
        if (_RefreshCompletionSource.Task.IsCompleted)
        {
            _RefreshCompletionSource = new();
        }

        // If either pass throws, the source is still completed, so the returned task and any
        // waiters go on with the variables as far as they were refreshed.
        try
        {
            _Logger.LogInformation("Start refreshing environment variables");

            // Machine values must be applied before user values so that a user variable with the
            // same name overwrites the machine one.
            RefreshMachineEnvironmentVariables();
            RefreshUserEnvironmentVariables();
            // SetResult throws if the source was already completed; the reset above keeps that
            // from happening on repeat calls.
            _RefreshCompletionSource.SetResult(true);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Exception while reading environment variables from registry and set it as environment variable for current process");
            _RefreshCompletionSource.TrySetResult(false);
        }

        return _RefreshCompletionSource.Task;
    }

    /// <summary>
    /// Retrieves the default user interface (UI) language for Windows.
    /// </summary>
    /// <returns></returns>
    public CultureInfo GetDefaultUICulture()
    {
        // The culture is computed once and cached; later changes to the Windows UI language are
        // not picked up in this process.
        if (_DefaultUiCulture != null)
        {
            return _DefaultUiCulture;
        }

        // Returns the Windows UI language identifier; it is turned into a neutral culture by its
        // two-letter language name, so "de-AT" becomes "de".
        ushort lang = GetUserDefaultUILanguage();

        // Get default culture.
        CultureInfo ci = new(lang);

        // Just check, defined culture could be existing, but window derived culture might not be able to set in .Net.
        _DefaultUiCulture = CultureInfo.GetCultureInfo(ci.TwoLetterISOLanguageName);

        return _DefaultUiCulture;
    }

    [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
    internal static extern ushort GetUserDefaultUILanguage();

    private CultureInfo? _DefaultUiCulture;

    /// <summary>
    /// Waits for completion of all environment services in order to run correctly in user scope.
    /// </summary>
    /// <returns></returns>
    public Task WaitForEnvironmentVariablesRefreshAsync()
    {
        return _RefreshCompletionSource.Task;
    }

    private void RefreshUserEnvironmentVariables()
    {
        // Reads only the user scope; entries not named here keep whatever value the machine pass
        // or process start gave them.
        System.Collections.IDictionary environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.User);

        foreach (System.Collections.DictionaryEntry env in environmentVariables)
        {
            string key = (string)env.Key;
            // The dictionary is non-generic; the casts assume the keys and values are strings.
            string value = (string)env.Value;

            if (key == _ENVIRONMENT_VARIABLE_USER_NAME ||
                key == _ENVIRONMENT_VARIABLE_TMP ||
                key == _ENVIRONMENT_VARIABLE_TEMP)
            {
                continue;
            }

            // The user Path is appended to the machine Path, never used alone. Example: machine
            // "C:\A" and user "C:\B" give "C:\A;C:\B"; a machine value already ending in ";" gets
            // no second separator.
            if (key == _ENVIRONMENT_VARIABLE_PATH)
            {
                string? machineEnvVar = Environment.GetEnvironmentVariable(key, EnvironmentVariableTarget.Machine);
                // If there is no machine Path, the user Path is not applied at all and the process
                // value is left unchanged.
                if (machineEnvVar != null)
                {
                    string semicolonIfNeeded = machineEnvVar.EndsWith(";", StringComparison.InvariantCultureIgnoreCase) ? string.Empty : ";";
                    value = machineEnvVar + semicolonIfNeeded + value;
                    Environment.SetEnvironmentVariable(key, value);
                }
            }
            else
            {
                Environment.SetEnvironmentVariable(key, value);
            }

            _Logger.LogDebug("Update environment variable {key} with user value {value} for current ZENLELIO Quality Suite process", key, value);
        }

        // Snapshot of this pass's user keys, including the skipped ones, so that they are never
        // treated as removed later.
        var currentEnvVarKeys = environmentVariables.Keys.Cast<string>().ToList();

        if (_CachedUserVariableKeys is not null)
        {
            foreach (var previousKey in _CachedUserVariableKeys)
            {
                // A variable that was in the user scope last time but is gone now falls back to
                // its machine value, or is deleted from the process if the machine has none.
                if (!currentEnvVarKeys.Contains(previousKey))
                {
                    // Passing null to SetEnvironmentVariable removes the variable from the
                    // process.
                    Environment.SetEnvironmentVariable(previousKey, Environment.GetEnvironmentVariable(previousKey, EnvironmentVariableTarget.Machine));
                    _Logger.LogDebug("Reset environment variable {key}, because user environment variable doesn't exist anymore", previousKey);
                }
            }
        }

        _CachedUserVariableKeys = currentEnvVarKeys;
    }

    private void RefreshMachineEnvironmentVariables()
    {
        // Every machine variable except the skipped ones overwrites the process value, Path
        // included; the user pass then adds the user Path on top.
        System.Collections.IDictionary environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine);

        foreach (System.Collections.DictionaryEntry env in environmentVariables)
        {
            string key = (string)env.Key;
            string value = (string)env.Value;

            if (key == _ENVIRONMENT_VARIABLE_USER_NAME ||
                key == _ENVIRONMENT_VARIABLE_TMP ||
                key == _ENVIRONMENT_VARIABLE_TEMP)
            {
                continue;
            }

            Environment.SetEnvironmentVariable(key, value);
            _Logger.LogDebug("Update environment variable {key} with machine value {value} for current ZENLELIO Quality Suite process", key, value);
        }

        // Snapshot used by the next refresh to find machine variables that have since been
        // deleted.
        var currentEnvVarKeys = environmentVariables.Keys.Cast<string>().ToList();

        if (_CachedSystemVariableKeys is not null)
        {
            foreach (var previousKey in _CachedSystemVariableKeys)
            {
                // Contains is case-sensitive here, so a key that only changed case between
                // refreshes counts as removed and is cleared after being set.
                if (!currentEnvVarKeys.Contains(previousKey))
                {
                    Environment.SetEnvironmentVariable(previousKey, null);
                    _Logger.LogDebug("Reset environment variable {key}, because system environment variable doesn't exist anymore", previousKey);
                }
            }
        }

        // Replaced even when nothing changed, so removals are judged only against the most recent
        // pass.
        _CachedSystemVariableKeys = currentEnvVarKeys;
    }

    /// <summary>
    /// Gets the user name of the person who is currently logged on to Windows.
    /// </summary>
    public string UserName
        => EnvironmentPaths.UserName;

    /// <summary>
    /// Gets the name of this computer machine
    /// </summary>
    public string MachineName
        => EnvironmentPaths.MachineName;

    /// <summary>
    /// Gets the name base directory.
    /// </summary>
    public string AppBaseDirectory
        => EnvironmentPaths.AppBaseDirectory;

    /// <summary>
    /// Gets the name logger directory.
    /// </summary>
    public string AppLogDirectory
        => EnvironmentPaths.AppLogDirectory;

    /// <summary>
    /// Gets the directory where to make temporary directories for dalnetro suite and websuite update process.
    /// </summary>
    public string SuiteTempDirectory
        => EnvironmentPaths.SuiteTempDirectory;

    /// <summary>
    /// Gets the directory where to download caches for dalnetro suite and websuite update process.
    /// </summary>
    public string SuiteDownloadCacheDirectory
        => EnvironmentPaths.SuiteDownloadCacheDirectory;

    /// <summary>
    /// Gets the directory where to make temporary directories for dalnetro suite update process.
    /// </summary>
    public string SuiteUpdateSourceDownloadBaseTempDirectory 
        => EnvironmentPaths.SuiteUpdateSourceDownloadBaseTempDirectory;

    /// <summary>
    /// Gets the directory where to make temporary directories for each dalnetro suite update job.
    /// </summary>
    public string SuiteUpdateSourceDownloadTempDirectory
        => EnvironmentPaths.SuiteUpdateSourceDownloadTempDirectory;

    /// <summary>
    /// Gets the directory for dalnetro suite installed applications.
    /// </summary>
    public string DalnetroSuiteAppDirectory
        => EnvironmentPaths.DalnetroSuiteAppDirectory;

    /// <summary>
    /// Gets the directory for zenlelio quality suite installed applications.
    /// </summary>
    public string SuiteAppDirectory
        => EnvironmentPaths.SuiteAppDirectory;

    /// <summary>
    /// Gets the directory for zenlelio quality suite installed applications of current user.
    /// </summary>
    public string SuiteAppUserDirectory
        => EnvironmentPaths.SuiteAppUserDirectory;

    /// <summary>
    /// Gets the directory for notification and configuration files of current user.
    /// </summary>
    public string SuiteAppUserNotificationsDirectory
        => EnvironmentPaths.SuiteAppUserNotificationsDirectory;

    /// <summary>
    /// Gets the directory for notification and configuration files of current user.
    /// </summary>
    public string SuiteAppUserInstallationsDirectory
        => EnvironmentPaths.SuiteAppUserInstallationsDirectory;

    /// <summary>
    /// Gets the elevation service pipe name.
    /// </summary>
    public string ElevationServicePipeName
        => EnvironmentPaths.ElevationServicePipeName;

    /// <summary>
    /// Gets the directory where all available software for ZENLELIO Quality Suite will be stored.
    /// </summary>
    public string AvailableSoftwareDirectory
        => EnvironmentPaths.AvailableSoftwareDirectory;

    /// <summary>
    /// Gets the directory where all installed software for ZENLELIO Quality Suite will be stored.
    /// </summary>
    public string InstalledSoftwareDirectory
        => EnvironmentPaths.InstalledSoftwareDirectory;

    /// <summary>
    /// Gets the directory where all installed software travellers will be stored.
    /// </summary>
    public string InstalledSoftwareBackupDirectory
        => EnvironmentPaths.InstalledSoftwareBackupDirectory;

    /// <summary>
    /// Gets the directory where all software configurations for ZENLELIO Quality Suite will be stored.
    /// </summary>
    public string ConfigurationsDirectory
        => EnvironmentPaths.ConfigurationsDirectory;

    /// <summary>
    /// Gets the directory where all extension-fileextension set configurations for registry will be stored.
    /// </summary>
    public string ProjectFileAssociationDirectory
        => EnvironmentPaths.ProjectFileAssociationDirectory;

    /// <summary>
    /// Gets the directory of all downloaded software after installation check from zenlelio quality suite.
    /// </summary>
    public string UserDownloadsDirectory
        => EnvironmentPaths.UserDownloadsDirectory;

    /// <summary>
    /// Gets the directory of all revocation files. Based on public software installation configuration file json and downloaded software.
    /// </summary>
    public string RevocationFilesDirectory
        => EnvironmentPaths.RevocationFilesDirectory;

    /// <summary>
    /// Gets the directory of all license files of suite.
    /// </summary>
    public string SuiteLicenseFilesDirectory
        => EnvironmentPaths.SuiteLicensesFilesDirectory;

    /// <summary>
    /// Gets the directory of zenlelio license client.
    /// </summary>
    public string ZenlelioLicenseDataDirectory
        => EnvironmentPaths.ZenlelioLicenseDataDirectory;

    /// <summary>
    /// Gets the number of milliseconds elapsed since the system started.
    /// </summary>
    /// <returns></returns>
    public long TickCount64
        => Environment.TickCount64;

    /// <summary>
    /// Gets a value indicating whether the current process is running in user interactive mode.
    /// </summary>
    public bool UserInteractive
        => Environment.UserInteractive;
}
