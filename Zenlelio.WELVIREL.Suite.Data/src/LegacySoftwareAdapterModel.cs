/*
 * Drives an external maintenance executable, located relative to the parent software's
 * installation folder, to list the software's apps, update its dependencies, read and correct
 * system status, and collect support data. For most operations, a JSON request file or an output
 * path is placed in the app log directory. The tool is then run with arguments naming those files,
 * and the process is awaited under a time limit before the JSON it wrote is parsed. Before any
 * start, the parent software's metadata is validated; if it is unsigned or invalid, a certificate
 * check and possibly a Yes/No dialog on the main thread decide whether the tool may run. App and
 * dependency lookups share in-flight tasks per major version through two concurrent dictionaries,
 * and the tool-running paths raise the shared IsRunning property and clear it on their exit paths.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.DataParser;
using Zenlelio.WELVIREL.Suite.Data.DataSerializer;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Keeps the last parsed app list in _Apps so that a later refresh can update the same app objects
/// instead of replacing them.
/// </summary>
internal sealed class LegacySoftwareAdapterModel : NotifyPropertyChanged, ILegacySoftwareAdapterExt
{
    /// <summary>
    /// Default time limit for one tool run, in seconds. System status and correction runs use three
    /// times this value, 180 seconds, and support data collection has no limit at all.
    /// </summary>
    private const int _TIMEOUT_IN_SECONDS = 60;

    /// <summary>
    /// Maps a major version to the app lookup currently running for it. An entry exists only while
    /// that lookup is awaited, because GetAppsAsync removes it in its finally block.
    /// </summary>
    private readonly ConcurrentDictionary<Version, Task<IReadOnlyList<ISoftwareApp>>> _GetAppsTaskDictionary = new();
    /// <summary>
    /// Plays the same role as the app task map, for dependency updates started by
    /// UpdateDependenciesAsync.
    /// </summary>
    private readonly ConcurrentDictionary<Version, Task<IReadOnlyList<DependenciesDataDependency>>> _UpdateDependenciesTaskDictionary = new();
    /// <summary>
    /// Tool path relative to the parent's InstallationLocation. It is combined with that location
    /// and normalised with Path.GetFullPath before each run.
    /// </summary>
    private readonly string _LegacySoftwareAdapter;
    private readonly ISoftwareExt _ParentSoftware;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly IFileServiceContract _FileService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteMessageBoxDialogServiceContract _MessageBoxDialogService;
    private readonly IProcessServiceContract _ProcessService;
    private readonly IUIWeakEventListenerServiceExt _WeakEventListenerService;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<LegacySoftwareAdapterModel> _Logger;
    /// <summary>
    /// Result of the last successful app lookup. It starts empty and is replaced as a whole array,
    /// so readers see either the old list or the new one.
    /// </summary>
    private IReadOnlyList<ISoftwareApp> _Apps = Array.Empty<ISoftwareApp>();
    /// <summary>
    /// Backing value for IsRunning, kept as a long so the interlocked helpers can read and write it
    /// atomically.
    /// </summary>
    private long _IsRunning;

    public LegacySoftwareAdapterModel(
        string legacySoftwareAdapter,
        ISoftwareExt parentSoftware,
        IEnvironmentServiceContract environmentService,
        IFileServiceContract fileService,
        ISettingsServiceContract settingsService,
        ISuiteMessageBoxDialogServiceContract messageBoxDialogService,
        IProcessServiceContract processService,
        IUIWeakEventListenerServiceExt weakEventListenerService,
        ILicenseServiceContract licenseService,
        IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
        IDirectoryServiceContract directoryService,
        IMainThreadServiceContract mainThreadService,
        ILoggerFactory loggerFactory)
    {
        // Every service is required, and a null throws at once, before the adapter string is
        // checked.
        _ParentSoftware = parentSoftware ?? throw new ArgumentNullException(nameof(parentSoftware));
        _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _MessageBoxDialogService = messageBoxDialogService ?? throw new ArgumentNullException(nameof(messageBoxDialogService));
        _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
        _WeakEventListenerService = weakEventListenerService ?? throw new ArgumentNullException(nameof(weakEventListenerService));
        _LicenseService = licenseService ?? throw new ArgumentNullException(nameof(licenseService));
        _DefaultApplicationLauncherService = defaultApplicationLauncherService ?? throw new ArgumentNullException(nameof(defaultApplicationLauncherService));
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
        // The factory is stored as well as used, because the parsers, serializers and new app
        // models created later each take it.
        _Logger = (_LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory))).CreateLogger<LegacySoftwareAdapterModel>();
        // A null, empty or whitespace-only adapter path is refused, since every tool path is built
        // from it.
        if (string.IsNullOrWhiteSpace(legacySoftwareAdapter))
        {
            throw new ArgumentException("Should be not empty", nameof(parentSoftware));
        }

        _LegacySoftwareAdapter = legacySoftwareAdapter;
        _Logger.LogTrace("Model is created");
    }

    public Task<IMaintenanceSystemStatus?> GetMaintenanceSystemStatusAsync()
    {
        return GetMaintenanceSystemStatusAsyncInt();
    }

    public Task<ICorrectSystemResult?> CorrectMaintenanceSystemAsync(string selectedFixOption)
    {
        // The check is done here, in a non-async method, so an empty option throws straight to the
        // caller instead of being stored in the returned task.
        if (string.IsNullOrEmpty(selectedFixOption))
        {
            throw new ArgumentException("Value can't be null or empty.", nameof(selectedFixOption));
        }

        return CorrectSystemAsyncInt(selectedFixOption);
    }

    public async Task<bool> CollectSupportDataAsync(string outputFilePath)
    {
        // No timeout applies here: the call waits until the tool exits. IsRunning is cleared on
        // every return path below, including the catch.
        IsRunning = true;
        string maintenanceToolPath = Path.GetFullPath(Path.Combine(_ParentSoftware.InstallationLocation, _LegacySoftwareAdapter));
        if (!_FileService.Exists(maintenanceToolPath))
        {
            _Logger.LogError("Maintenance tool not found at '{path}'", maintenanceToolPath);
            IsRunning = false;
            return false;
        }

        // Shell execution is used here, unlike in RunMaintenanceToolAsync. Double quotes are
        // stripped from the output path so it stays one quoted argument: C:\a"b.zip becomes
        // --collectSupportData "C:\ab.zip". A null path gives an empty quoted argument.
        ProcessStartInfo startInfo = new(maintenanceToolPath, "--collectSupportData \"" + outputFilePath?.Replace("\"", string.Empty) + "\"") { UseShellExecute = true };
        try
        {
            ISuiteProcess process = _ProcessService.Create(startInfo);
            // The metadata check only decides whether the extra gate is needed. When the metadata
            // is both signed and valid, CanExecuteFileAsync is not called and the tool starts
            // directly.
            var (isSigned, isValid) = await _ParentSoftware.ValidateMetadataAsync().ConfigureAwait(continueOnCapturedContext: false);
            if ((!isSigned || !isValid) && !await CanExecuteFileAsync("MaintenanceTool", process, isSigned).ConfigureAwait(continueOnCapturedContext: false))
            {
                _Logger.LogInformation("Execution for collect support data canceled");
                IsRunning = false;
                return false;
            }

            // Here the start result is checked, and a false return ends the operation as a failure
            // without waiting.
            if (!process.StartUnsafe())
            {
                _Logger.LogError("Failed to start maintenance tool for collecting support data");
                IsRunning = false;
                return false;
            }

            await process.WaitForExitAsync().ConfigureAwait(continueOnCapturedContext: false);
            _Logger.LogInformation("Maintenance tool closed with ExitCode: {exitCode}", process.ExitCode);
            // Only exit code -1 counts as failure. Any other code, including other nonzero ones,
            // returns true.
            if (process.ExitCode == -1)
            {
                _Logger.LogError("Maintenance tool exited with -1 during support data collection");
                IsRunning = false;
                return false;
            }

            IsRunning = false;
            return true;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Error while collecting support data with maintenance tool");
            IsRunning = false;
            return false;
        }
    }

    public async Task<IReadOnlyList<ISoftwareApp>> GetAppsAsync()
    {
        Version currentVersion = _ParentSoftware.GetMajorVersionAsVersion();
        // Concurrent callers for the same major version share one in-flight task, so the tool runs
        // only once. The entry is removed after completion or failure, so a later call starts a
        // fresh run and does not reuse a cached result or exception.
        if (_GetAppsTaskDictionary.TryGetValue(currentVersion, out Task<IReadOnlyList<ISoftwareApp>>? getAppsTask))
        {
            return await getAppsTask.ConfigureAwait(continueOnCapturedContext: false);
        }

        getAppsTask = GetAppsAsyncInt(currentVersion);
        _GetAppsTaskDictionary[currentVersion] = getAppsTask;
        try
        {
            return await getAppsTask.ConfigureAwait(continueOnCapturedContext: false);
        }
        catch
        {
            // A failed lookup clears IsRunning here because the inner method clears it only on its
            // own return paths, not when an exception escapes. The exception is then rethrown to
            // this caller and surfaces to any caller awaiting the shared task.
            IsRunning = false;
            throw;
        }
        finally
        {
            // Because removal happens in finally, a finished or failed lookup is never served
            // again, and the next call after this point runs the tool anew.
            _GetAppsTaskDictionary.TryRemove(currentVersion, out _);
        }
    }

    /// <summary>
    /// Works like GetAppsAsync, sharing one task per major version. A caller that joins a running
    /// task gets the result computed for the dependency list passed by the first caller, not for
    /// its own list.
    /// </summary>
    public async Task<IReadOnlyList<DependenciesDataDependency>?> UpdateDependenciesAsync(IReadOnlyList<DependenciesDataDependency> dependenciesData)
    {
        Version currentVersion = _ParentSoftware.GetMajorVersionAsVersion();
        if (_UpdateDependenciesTaskDictionary.TryGetValue(currentVersion, out Task<IReadOnlyList<DependenciesDataDependency>>? updateDependenciesTask))
        {
            return await updateDependenciesTask.ConfigureAwait(continueOnCapturedContext: false);
        }

        updateDependenciesTask = UpdateDependenciesAsyncInt(currentVersion, dependenciesData);
        _UpdateDependenciesTaskDictionary[currentVersion] = updateDependenciesTask;
        try
        {
            return await updateDependenciesTask.ConfigureAwait(continueOnCapturedContext: false);
        }
        catch
        {
            // Clears the flag when an exception escapes the update, since the inner code clears it
            // only on its normal returns.
            IsRunning = false;
            throw;
        }
        finally
        {
            _UpdateDependenciesTaskDictionary.TryRemove(currentVersion, out _);
        }
    }

    private async Task<IReadOnlyList<DependenciesDataDependency>?> UpdateDependenciesAsyncInt(Version currentVersion, IReadOnlyList<DependenciesDataDependency> dependenciesData)
    {
        // Version 2027.0 is the boundary for the software whose name matches the fixed name
        // exactly. For that software, a major version of 2026.0 returns null without running the
        // tool, while 2027.0 runs it.
        Version bootstrapperInspectCutoffVersion = new(2027, 0);

        // Software that is not installed also gets null, meaning no update, without the tool being
        // run.
        if (!_ParentSoftware.IsInstalled || (string.Equals(_ParentSoftware.Name, "ZENLELIO-INSPECT", StringComparison.InvariantCulture) && currentVersion < bootstrapperInspectCutoffVersion))
        {
            return null;
        }

        return await UpdateDependenciesByLegacySoftwareAdapterAsync(dependenciesData).ConfigureAwait(continueOnCapturedContext: false);
    }

    private async Task<IReadOnlyList<DependenciesDataDependency>?> UpdateDependenciesByLegacySoftwareAdapterAsync(IReadOnlyList<DependenciesDataDependency> dependenciesData)
    {
        IsRunning = true;

        // Both files live in the app log directory under names built from the software name and
        // major version, so runs for different software do not share files.
        string logFileName = "DependentFrom_" + _ParentSoftware.Name + "_" + _ParentSoftware.MajorVersion;
        string requestFilePath = Path.Combine(_EnvironmentService.AppLogDirectory, logFileName + "_Request.json");
        string responseFilePath = Path.Combine(_EnvironmentService.AppLogDirectory, logFileName + "_Response.json");
        await CreateDependenciesRequestFileAsync(requestFilePath, dependenciesData).ConfigureAwait(continueOnCapturedContext: false);
        // If no request file exists after serialization, the tool is not run and null is returned.
        if (!_FileService.Exists(requestFilePath))
        {
            _Logger.LogError("Request file {requestFilePath} not found", requestFilePath);
            IsRunning = false;
            return null;
        }

        // The tool must exit with code 0 within 60 seconds and must have written the response
        // file; otherwise null is returned.
        if (!await RunMaintenanceToolAsync([
                "--updateDependentFrom",
                requestFilePath,
                responseFilePath
            ],
            _TIMEOUT_IN_SECONDS).ConfigureAwait(continueOnCapturedContext: false) || !_FileService.Exists(responseFilePath))
        {
            IsRunning = false;
            return null;
        }

        // The parser's stream provider ignores both of its arguments and always opens the response
        // file through the file service.
        SoftwareAdapterDependenciesParser parser = new(new CustomStreamProvider((string _, bool _) =>
        {
            return Task.FromResult((Stream)_FileService.OpenRead(responseFilePath));
        }), _LoggerFactory);
        var (loadedData, internalError) = await parser.ParseAsync(responseFilePath).ConfigureAwait(continueOnCapturedContext: false);
        // A parse error and a missing dependency list both give null. On success only the response
        // file is deleted, and the request file remains.
        if (internalError != null || loadedData.DependentFrom is null)
        {
            _Logger.LogError("Error on parsing dependencies. {internalError}", internalError);
            IsRunning = false;
            return null;
        }

        _FileService.Delete(responseFilePath);
        IsRunning = false;
        return loadedData.DependentFrom;
    }

    private async Task<IReadOnlyList<ISoftwareApp>> GetAppsAsyncInt(Version currentVersion)
    {
        Version bootstrapperInspectCutoffVersion = new(2027, 0);

        // For the software matching the fixed name below version 2027.0, apps come from the parent
        // root's legacy add-on lookup and the tool is not run.
        if (string.Equals(_ParentSoftware.Name, "ZENLELIO-INSPECT", StringComparison.InvariantCulture) && currentVersion < bootstrapperInspectCutoffVersion)
        {
            return await _ParentSoftware.ParentRoot.GetLegacyInspectAddOnsAsync(_ParentSoftware).ConfigureAwait(continueOnCapturedContext: false);
        }

        IReadOnlyList<ISoftwareApp>? apps = await GetAppsFromLegacySoftwareAdapterAsync().ConfigureAwait(continueOnCapturedContext: false);
        // Any null from the tool path, whether from a missing file, a failed run or a parse error,
        // falls back to the same legacy add-on lookup.
        apps ??= await _ParentSoftware.ParentRoot.GetLegacyInspectAddOnsAsync(_ParentSoftware).ConfigureAwait(continueOnCapturedContext: false);
        return apps;
    }

    private async Task<IReadOnlyList<ISoftwareApp>?> GetAppsFromLegacySoftwareAdapterAsync()
    {
        IsRunning = true;

        // For software named X whose MajorVersion prints as 5, the files are
        // AppsInformation_X_5_Request.json and AppsInformation_X_5_Response.json.
        string logFileName = "AppsInformation_" + _ParentSoftware.Name + "_" + _ParentSoftware.MajorVersion;
        string requestFilePath = Path.Combine(_EnvironmentService.AppLogDirectory, logFileName + "_Request.json");
        string responseFilePath = Path.Combine(_EnvironmentService.AppLogDirectory, logFileName + "_Response.json");
        await CreateRequestFileAsync(requestFilePath).ConfigureAwait(continueOnCapturedContext: false);
        if (!_FileService.Exists(requestFilePath))
        {
            _Logger.LogError("Request file {requestFilePath} not found", requestFilePath);
            IsRunning = false;
            return null;
        }

        if (!await RunMaintenanceToolAsync([
                "--getAppsInformation",
                requestFilePath,
                responseFilePath
            ],
            _TIMEOUT_IN_SECONDS).ConfigureAwait(continueOnCapturedContext: false) || !_FileService.Exists(responseFilePath))
        {
            IsRunning = false;
            return null;
        }

        SoftwareAdaptorAppsDataParser parser = new(new CustomStreamProvider((string _, bool _) =>
        {
            return Task.FromResult((Stream)_FileService.OpenRead(responseFilePath));
        }), _LoggerFactory);
        var (loadedData, internalError) = await parser.ParseAsync(responseFilePath).ConfigureAwait(continueOnCapturedContext: false);
        // A reported error and a result without apps both count as failure. When no error was
        // given, the log uses a fixed message about missing apps.
        if (internalError != null || loadedData?.Apps is null)
        {
            _Logger.LogError("Error on parsing apps. {internalError}", internalError ?? new StringLocalizationData("The apps are missing in file"));
            IsRunning = false;
            return null;
        }

        // Both files are deleted only after a successful parse; on any earlier failure they stay
        // in the log directory.
        _FileService.Delete(requestFilePath);
        _FileService.Delete(responseFilePath);
        // Duplicate Ids keep their first entry. Each entry is cleaned and then matched by exact Id
        // against the previous _Apps; a match is updated in place through SetData, otherwise a new
        // SoftwareAppModel is created. Apps absent from this response are dropped, so old [A, B]
        // with response [A, C, A] gives [old A updated, new C]. The lambda still sees the old
        // _Apps, because the assignment happens only after ToArray has processed every entry.
        _Apps = loadedData.Apps.DistinctBy(data => data.Id).Select(data =>
        {
            ValidateAndCorrectAppData(data, _ParentSoftware);
            ISoftwareApp app = _Apps.FirstOrDefault(old => old.Id.Equals(data.Id, StringComparison.InvariantCulture)) ?? new SoftwareAppModel(_ParentSoftware.ParentRoot, _WeakEventListenerService, _LicenseService, _DefaultApplicationLauncherService, _FileService, _DirectoryService, _EnvironmentService, _LoggerFactory);
            ((IModel)app).SetData(data, ((IModel)_ParentSoftware).DataComparerFactory);
            return app;
        }).ToArray();
        IsRunning = false;
        return _Apps;
    }

    private async Task CreateRequestFileAsync(string requestFilePath)
    {
        // Builds one request entry per configuration of the parent software. License names and
        // selected app Ids are joined with commas, so licenses L1 and L2 give "L1,L2" and no
        // selected apps give an empty string.
        IEnumerable<SoftwareAdaptorAppsRequestDataConfiguration> configurations = _ParentSoftware.Configurations.Select((ISolutionConfiguration configuration) => new SoftwareAdaptorAppsRequestDataConfiguration
        {
            Name = configuration.DisplayName,
            Id = configuration.Id,
            ProductName = configuration.GetSolution().Name,
            ProductId = configuration.SolutionId,
            CommandlineForLicenses = string.Join(",", configuration.Licenses.Select((ISoftwareLicense license) => license.Name)),
            CommandlineForApps = string.Join(",", configuration.SelectedAppIds)
        });
        // Product configurations arrive as tuples: Item1 serves as both name and product name,
        // Item2 as both Id and product Id, and Item3 as the license names. A null Item3 yields an
        // empty string, and these entries carry no apps.
        IEnumerable<SoftwareAdaptorAppsRequestDataConfiguration> productConfigurations = from solution in _ParentSoftware.GetProductsConfigurations()
                                                                                         select new SoftwareAdaptorAppsRequestDataConfiguration
                                                                                         {
                                                                                             Name = solution.Item1,
                                                                                             Id = solution.Item2,
                                                                                             ProductName = solution.Item1,
                                                                                             ProductId = solution.Item2,
                                                                                             CommandlineForLicenses = ((solution.Item3 != null) ? string.Join(",", solution.Item3) : string.Empty),
                                                                                             CommandlineForApps = string.Empty
                                                                                         };
        // Configuration entries come first, followed by product entries, each in the order its
        // source yields them.
        SoftwareAdaptorAppsRequestData requestData = new() { Configurations = new ListData<SoftwareAdaptorAppsRequestDataConfiguration>(configurations.Concat(productConfigurations)) };
        _Logger.LogTrace("Serializing request for apps of software {software} - {version}: Creating request json file", _ParentSoftware.Name, _ParentSoftware.MajorVersion);
        SoftwareAdaptorAppsRequestDataSerializer serializer = new SoftwareAdaptorAppsRequestDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
        await serializer.SerializeAsync(requestData, requestFilePath).ConfigureAwait(continueOnCapturedContext: false);
        _Logger.LogTrace("Serializing request for apps of software {software} - {version}: Created request json file", _ParentSoftware.Name, _ParentSoftware.MajorVersion);
    }

    private async Task CreateDependenciesRequestFileAsync(string requestFilePath, IReadOnlyList<DependenciesDataDependency> dependenciesData)
    {
        // The dependency request uses the same data shape that is later parsed from the response,
        // with the given list as its DependentFrom entries.
        SoftwareAdapterDependenciesData requestData = new()
        {
            DependentFrom = new ListData<DependenciesDataDependency>(dependenciesData)
        };
        _Logger.LogTrace("Serializing request for dependencies of software {software} - {version}: Creating request json file", _ParentSoftware.Name, _ParentSoftware.MajorVersion);
        SoftwareAdapterDependenciesRequestDataSerializer serializer = new SoftwareAdapterDependenciesRequestDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
        await serializer.SerializeAsync(requestData, requestFilePath).ConfigureAwait(continueOnCapturedContext: false);
        _Logger.LogTrace("Serializing request for dependencies of software {software} - {version}: Created request json file", _ParentSoftware.Name, _ParentSoftware.MajorVersion);
    }

    private static void ValidateAndCorrectAppData(SoftwareAppData data, ISoftwareExt parent)
    {
        // Duplicates are removed using the default equality of the element types, keeping the
        // first occurrence of each.
        data.RequiredAppLicenses = [.. data.RequiredAppLicenses.Distinct()];
        data.Documents = [.. data.Documents.Distinct()];
        // After de-duplication, each Id that matches a parent solution's Id, ignoring case, is
        // replaced by that solution's GenerateUniqueId() result. Ids with no match are kept as
        // they are.
        data.ActiveForProductsAndConfigurations = [.. data.ActiveForProductsAndConfigurations.Distinct().Select((string id) => parent.Solutions.FirstOrDefault((ISolutionExt solution) => string.Equals(solution.Id, id, StringComparison.InvariantCultureIgnoreCase))?.GenerateUniqueId() ?? id)];
    }

    private async Task<ICorrectSystemResult?> CorrectSystemAsyncInt(string selectedFixOption)
    {
        IsRunning = true;

        // The result file has a fixed name that does not include the software name, so every
        // correction run writes to the same path.
        string correctSystemFilePath = Path.Combine(_EnvironmentService.AppLogDirectory, "CorrectSystem_Result.json");
        // Corrections get 180 seconds, three times the default limit, and the tool must exit with
        // code 0 before the result file is read.
        if (!await RunMaintenanceToolWithNoWrapperAndLanguageAsync(["--correctSystem", selectedFixOption], correctSystemFilePath, 3 * _TIMEOUT_IN_SECONDS).ConfigureAwait(continueOnCapturedContext: false))
        {
            IsRunning = false;
            return null;
        }

        var correctSystemResult = ReadCorrectSystemResultFile(correctSystemFilePath);
        if (correctSystemResult is null)
        {
            IsRunning = false;
            return null;
        }

        // A non-OK result is only logged. The result is still returned, so the caller can read its
        // code and message.
        if (!correctSystemResult.ResultStatusOk)
        {
            _Logger.LogError("Maintenance tool run successfully but returned an error code: '{resultStatusCode}' Message: '{errorMessage}'", correctSystemResult.ResultStatusCode, correctSystemResult.ErrorMessage);
        }

        IsRunning = false;
        return correctSystemResult;
    }

    private async Task<IMaintenanceSystemStatus?> GetMaintenanceSystemStatusAsyncInt()
    {
        IsRunning = true;

        // Status files are named per software and major version; for software X with major version
        // 5 the name is SystemStatus_X_5.json.
        string fileName = $"SystemStatus_{_ParentSoftware.Name}_{_ParentSoftware.MajorVersion}.json";
        string systemStatusFilePath = Path.Combine(_EnvironmentService.AppLogDirectory, fileName);
        if (!await RunMaintenanceToolWithNoWrapperAndLanguageAsync(["--getSystemStatus"], systemStatusFilePath, 3 * _TIMEOUT_IN_SECONDS).ConfigureAwait(continueOnCapturedContext: false))
        {
            IsRunning = false;
            return null;
        }

        MaintenanceSystemStatus? maintenanceSystemStatus = ReadMaintenanceSystemStatusFile(systemStatusFilePath);
        if (maintenanceSystemStatus is null)
        {
            IsRunning = false;
            return null;
        }

        // As with corrections, a non-OK status is logged but still returned.
        if (!maintenanceSystemStatus.ResultStatusOk)
        {
            _Logger.LogError("Maintenance tool run successfully but returned an error code: '{resultStatusCode}'", maintenanceSystemStatus.ResultStatusCode);
        }

        // Only checks whose status is not Ok are logged, each with the fix option derived from its
        // Fix text.
        foreach (IMaintenanceStatusResult maintenanceStatusResult in from maintenanceStatusResult in maintenanceSystemStatus.CheckResults
                                                                     where maintenanceStatusResult.Status != MaintenanceStatus.Ok
                                                                     select maintenanceStatusResult)
        {
            _Logger.LogInformation("Check result '{checkResultName}' has status '{status}'. Fix option: '{fixOption}'", maintenanceStatusResult.ResultName, maintenanceStatusResult.Status, maintenanceStatusResult.FixOption);
        }

        IsRunning = false;
        return maintenanceSystemStatus;
    }

    private MaintenanceSystemStatus? ReadMaintenanceSystemStatusFile(string filePath)
    {
        // CheckResults is declared with an interface element type, which Json.NET cannot
        // instantiate by itself, so the converter supplies a MaintenanceStatusResult for each
        // element. JSON members without a matching property are ignored.
        JsonSerializer jsonSerializer = new() { MissingMemberHandling = MissingMemberHandling.Ignore };
        jsonSerializer.Converters.Add(new MaintenanceStatusResultConverter());
        try
        {
            using StreamReader streamReader = _FileService.OpenText(filePath);
            // Any failure while opening or deserializing is logged and reported as null, which the
            // caller handles like a failed run.
            return (MaintenanceSystemStatus)jsonSerializer.Deserialize(streamReader, typeof(MaintenanceSystemStatus));
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Error while reading system status file");
            return null;
        }
    }

    private CorrectSystemResult? ReadCorrectSystemResultFile(string filePath)
    {
        // No converter is needed here, because CorrectSystemResult has no interface-typed
        // properties.
        JsonSerializer jsonSerializer = new JsonSerializer
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
        try
        {
            using StreamReader streamReader = _FileService.OpenText(filePath);
            return (CorrectSystemResult)jsonSerializer.Deserialize(streamReader, typeof(CorrectSystemResult));
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Error while reading correct system result file");
            return null;
        }
    }

    private Task<bool> RunMaintenanceToolWithNoWrapperAndLanguageAsync(string[] arguments, string outputFilePath, int timeout = _TIMEOUT_IN_SECONDS)
    {
        // Fixed options come first, followed by the operation's own arguments. If the culture
        // prints as en-US and the arguments are ["--getSystemStatus"], the tool receives
        // -nowrapper -language en-US -output <path> --getSystemStatus.
        List<string> args = ["-nowrapper", "-language", _SettingsService.Culture.ToString(), "-output", outputFilePath];
        args.AddRange(arguments);
        return RunMaintenanceToolAsync(args.ToArray(), timeout);
    }

    /// <summary>
    /// Deserialization target for the status file. The JSON property Result maps to
    /// ResultStatusCode, and ResultStatusOk is true only for the exact text OK, so "ok" or a
    /// missing value counts as not OK.
    /// </summary>
    private sealed class MaintenanceSystemStatus : IMaintenanceSystemStatus
    {
        [JsonProperty("CheckResults")]
        public IEnumerable<IMaintenanceStatusResult> CheckResults { get; set; }

        public IEnumerable<string> AvailableFixes { get; set; }

        [JsonIgnore]
        public bool ResultStatusOk => string.Equals(ResultStatusCode, "OK", StringComparison.InvariantCulture);

        [JsonProperty("Result")]
        public string ResultStatusCode { get; set; }
    }

    /// <summary>
    /// Represents one entry of CheckResults. The JSON property Check maps to ResultName, while
    /// Status, Fix and Message bind by their own names.
    /// </summary>
    private sealed class MaintenanceStatusResult : IMaintenanceStatusResult
    {
        [JsonProperty("Check")]
        public string ResultName { get; set; }

        public MaintenanceStatus Status { get; set; }

        /// <summary>
        /// Fix text maps case-sensitively: NONE gives None and CHECK_UPDATE gives CheckUpdate.
        /// Every other value, including null or a lowercase none, gives Correct.
        /// </summary>
        [JsonIgnore]
        public MaintenanceFixOption FixOption => Fix switch
        {
            "NONE" => MaintenanceFixOption.None,
            "CHECK_UPDATE" => MaintenanceFixOption.CheckUpdate,
            _ => MaintenanceFixOption.Correct,
        };

        public string Fix { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Deserialization target for the correction result; ResultStatusOk follows the same exact-OK
    /// rule as the status class.
    /// </summary>
    private sealed class CorrectSystemResult : ICorrectSystemResult
    {
        public string ErrorMessage { get; set; }

        [JsonIgnore]
        public bool ResultStatusOk => string.Equals(ResultStatusCode, "OK", StringComparison.InvariantCulture);

        [JsonProperty("Result")]
        public string ResultStatusCode { get; set; }
    }

    /// <summary>
    /// Lets Json.NET build a concrete MaintenanceStatusResult whenever it must create an
    /// IMaintenanceStatusResult.
    /// </summary>
    private sealed class MaintenanceStatusResultConverter : CustomCreationConverter<IMaintenanceStatusResult>
    {
        public override IMaintenanceStatusResult Create(Type objectType)
        {
            return new MaintenanceStatusResult();
        }
    }

    private async Task<bool> RunMaintenanceToolAsync(string[] arguments, int timeout = _TIMEOUT_IN_SECONDS)
    {
        // The tool path is rebuilt and checked on every run, so a tool missing at run time is
        // logged as not found and the run returns false.
        string maintenanceToolPath = Path.GetFullPath(Path.Combine(_ParentSoftware.InstallationLocation, _LegacySoftwareAdapter));
        if (!_FileService.Exists(maintenanceToolPath))
        {
            _Logger.LogError("Maintenance tool not found at '{path}'", maintenanceToolPath);
            return false;
        }

        // The process runs without a window, with the tool's own directory as its working
        // directory.
        ProcessStartInfo startInfo = new(maintenanceToolPath, arguments)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = Path.GetDirectoryName(maintenanceToolPath)
        };
        _Logger.LogInformation("Starting maintenance tool. Path: '{path}' Arguments: '{arguments}'", maintenanceToolPath, arguments);
        try
        {
            // The environment refresh is awaited before the process is created and inside the try,
            // so a failure there is logged and returned as false.
            await _EnvironmentService.WaitForEnvironmentVariablesRefreshAsync().ConfigureAwait(continueOnCapturedContext: false);
            ISuiteProcess process = _ProcessService.Create(startInfo);
            var (isSigned, isValid) = await _ParentSoftware.ValidateMetadataAsync().ConfigureAwait(continueOnCapturedContext: false);
            // This is the same gate as in CollectSupportData: only unsigned or invalid metadata
            // leads to the certificate check or the dialog.
            if ((!isSigned || !isValid) && !await CanExecuteFileAsync("MaintenanceTool", process, isSigned).ConfigureAwait(continueOnCapturedContext: false))
            {
                _Logger.LogInformation("Execution for maintenance canceled");
                return false;
            }

            process.StartUnsafe();
            Task waitTask = process.WaitForExitAsync();
            // Whichever task finishes first decides the outcome. If the delay ends first, the
            // process is killed and the run fails; with the default 60, a tool still running after
            // one minute gives false.
            if (await Task.WhenAny(waitTask, Task.Delay(TimeSpan.FromSeconds(timeout))).ConfigureAwait(continueOnCapturedContext: false) != waitTask)
            {
                process.Kill();
                _Logger.LogError("Maintenance tool timed out after {timeoutSeconds}s. Arguments: '{arguments}'", timeout, arguments);
                return false;
            }

            _Logger.LogInformation("Maintenance tool closed with ExitCode: {exitCode}", process.ExitCode);
            // Success requires exit code 0. Any other code gives false, although that code is
            // still logged first.
            return process.ExitCode == 0;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Error while running maintenance tool");
            return false;
        }
    }

    /// <summary>
    /// Callers pass isSigned as the third argument and call this only when the metadata is unsigned
    /// or invalid. Signed but invalid metadata therefore skips the certificate check and goes
    /// straight to the dialog. Unsigned metadata first tries process.ValidateCertificate() and
    /// needs the dialog only if that check fails.
    /// </summary>
    private async Task<bool> CanExecuteFileAsync(string applicationName, ISuiteProcess process, bool isSignedAndNotValid)
    {
        if (isSignedAndNotValid || !process.ValidateCertificate())
        {
            _Logger.LogWarning("Certificate validation failed for {applicationName}, with executable: {fileName} and {arguments}", applicationName, process.StartInfo.FileName, process.StartInfo.Arguments);
            // The dialog is built and shown through the main thread service at the lowest
            // priority, and this call awaits the user's answer.
            var (invoked, canExecute) = await _MainThreadService.InvokeAsync(() =>
            {
                IUIMessageBox messageBox = _MessageBoxDialogService.CreateUIMessageBox();
                messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES));
                messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO));
                messageBox.QuestionText = UILocalization.Localize(LocalizationKey.CertificateValidationFailedQuestion);
                messageBox.Text = UILocalization.Localize(LocalizationKey.CertificateValidationFailedText);
                messageBox.Instruction = UILocalization.Localize(LocalizationKey.CertificateValidationFailedInstruction);
                messageBox.Icon = EUIMessageBoxIcon.WARNING;
                messageBox.DetailsExpandedTexts.Add(process.StartInfo.FileName);
                if (!string.IsNullOrEmpty(process.StartInfo.Arguments))
                {
                    messageBox.DetailsExpandedTexts.Add(process.StartInfo.Arguments);
                }

                messageBox.DetailsExpandedLabel = UILocalization.Localize(LocalizationKey.HideDetails);
                messageBox.DetailsCollapsedLabel = UILocalization.Localize(LocalizationKey.ShowDetails);
                // Details start expanded and list the executable path and, when present, its
                // arguments, so the user sees what would run.
                messageBox.IsDetailsExpanded = true;
                messageBox.ShowDialog();
                // Only an explicit Yes allows the tool to start. Any other dialog result declines.
                if (messageBox.Result != EUIMessageBoxResult.YES)
                {
                    _Logger.LogInformation("Execution for {applicationName} declined by user", applicationName);
                    return false;
                }

                return true;
            }, MainThreadPriority.Lowest).ConfigureAwait(continueOnCapturedContext: false);
            // If the dialog could not be invoked on the main thread, this counts as a refusal.
            // Execution goes ahead only when the dialog ran and was answered Yes.
            return invoked && canExecute;
        }

        // A valid certificate on a tool whose metadata is unsigned lets the tool run without
        // asking.
        return true;
    }

    /// <summary>
    /// A single flag is shared by all operations of this model. Each operation raises it when it
    /// starts tool work and lowers it on its exit paths, so when operations overlap, the value is
    /// whatever was set last.
    /// </summary>
    public bool IsRunning
    {
        get
        {
            return GetPropertyInterlocked(ref _IsRunning);
        }
        private set
        {
            SetPropertyInterlocked(ref _IsRunning, value, "IsRunning");
        }
    }
}
