/*
 * Builds and maintains the root model's software catalogue by combining data about installed
 * software with data downloaded from a configurable update source. RefreshAsync decides whether a
 * refresh runs and starts a new one only when the previous one has completed. It limits how often
 * update-source downloads happen with a timestamp and a one-shot timer, and after each refresh it
 * raises security-update notifications and clears IsRefreshing. A refresh runs data processing
 * stages for both sources, turns their parts into RootDataSet objects with PartsToDataAsync,
 * merges them with MergeDataAsync and applies the result through UpdateModelAsync, then chains a
 * serialization onto SerializeTask. Task, timer and flag fields are shared across threads through
 * interlocked helpers, and a null timer marks the service as disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

/// <summary>
/// Exported under ISoftwareDataServiceContract. The importing constructor receives only the
/// component model service and a logger factory; every other dependency is resolved lazily through
/// the cached properties at the end of the class.
/// </summary>
[Export(typeof(ISoftwareDataServiceContract))]
internal class SoftwareDataService : NotifyPropertyChanged, ISoftwareDataServiceContract, IAsyncDisposable
{
    /// <summary>
    /// Source for all lazily resolved services, for the data processing stages and for the event
    /// listener service, so it has to be set before any other member is used.
    /// </summary>
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly ILogger<SoftwareDataService> _Logger;

    /// <summary>
    /// These six service fields stay null until the matching property below first resolves and
    /// caches them.
    /// </summary>
    private ISettingsServiceContract _SettingsService;
    private INetworkStateServiceExContract _NetworkStateService;
    private IEnvironmentServiceContract _EnvironmentService;
    private IDirectoryServiceContract _DirectoryService;
    private IRegistryServiceContract _RegistryService;
    private ISoftwareSerializationServiceContract _SoftwareSerializationService;

    /// <summary>
    /// Starts as a completed task, so the first RefreshAsync call sees IsCompleted and starts a
    /// refresh. It is read and written only through RefreshTask, which uses interlocked helpers.
    /// </summary>
    private Task _RefreshTask = Task.CompletedTask;
    /// <summary>
    /// Each serialization is chained with ContinueWith onto the previous value, so serializations
    /// run one after another, and a faulted earlier one does not stop the next.
    /// </summary>
    private Task _SerializeTask = Task.CompletedTask;
    /// <summary>
    /// Created on the first refresh. It watches the IsRunning property of every software adapter
    /// and is re-registered after each model update.
    /// </summary>
    private IUIWeakPropertyEventListeners _SoftwareAdaptersListener;
    /// <summary>
    /// Holds 0 or 1 rather than a bool so the interlocked long helpers can read and exchange it
    /// atomically.
    /// </summary>
    private long _IsRefreshing;
    private IRootExternal _RootModel;
    /// <summary>
    /// Besides scheduling update-source refreshes, this field doubles as the disposed flag:
    /// DisposeAsync sets it to null, and the public methods and the timer callback check for that.
    /// </summary>
    private Timer _UpdateSourceRefreshTimer;
    /// <summary>
    /// The update source and connection state seen at initialization or at the last change that
    /// triggered a refresh; change events compare against them.
    /// </summary>
    private string _LastUpdateSource;
    /// <summary>
    /// MinValue makes the elapsed time huge, so the next non-forced download refresh always passes
    /// the rate check in RefreshAsync.
    /// </summary>
    private DateTime _LastUpdateSourceRefresh = DateTime.MinValue;
    private NetworkState _LastUpdateInternetConnectionState = NetworkState.Unconnected;

    [ImportingConstructor]
    public SoftwareDataService([Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ILoggerFactory loggerFactory)
    {
        _SimpleComponentModelService = simpleComponentModelService;

        // Infinite due time and infinite period mean the timer never fires on its own.
        // RefreshAsync and the timer callback arm it with Change for a single shot after
        // UpdateSourceRefreshRate minutes.
        _UpdateSourceRefreshTimer = new Timer(OnUpdateSourceRefreshTimerTriggered, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        _Logger = new Logger<SoftwareDataService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Lets a caller seed the refresh and serialize tasks, for example with tasks that have not
    /// finished yet. Both setters throw ArgumentNullException on null, so null tasks are rejected
    /// here.
    /// </summary>
    internal SoftwareDataService(Task refreshTask, Task serializeTask, ISimpleComponentModelServiceContract simpleComponentModelService, ILoggerFactory loggerFactory)
        : this(simpleComponentModelService,
            loggerFactory)
    {
        SerializeTask = serializeTask;
        RefreshTask = refreshTask;
    }

    /// <summary>
    /// Disposal is idempotent: a second call finds the timer already null and returns at once.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "DisposeAsync contains timer disposal and interlocked state changes that are not deterministically unit testable.")]
    public virtual async ValueTask DisposeAsync()
    {
        // The timer is disposed and cleared first, so public calls from then on throw
        // ObjectDisposedException and a late timer callback returns. Only after that do the
        // running refresh and serialization get awaited, and the favorites state is logged last,
        // once both have finished.
        var timer = UpdateSourceRefreshTimer;
        if (timer == null)
            return;

        await timer.DisposeAsync().ConfigureAwait(false);
        UpdateSourceRefreshTimer = null;

        // RefreshTask is the refresh itself, not the continuation that sends notifications and
        // clears IsRefreshing, so that continuation may still be running after this await.
        var refreshTask = RefreshTask;
        if (refreshTask != null)
            await refreshTask.ConfigureAwait(false);

        var serializeTask = SerializeTask;
        if (serializeTask != null)
            await serializeTask.ConfigureAwait(false);

        // This resolves the root model if nothing has resolved it yet, so disposal also works on a
        // service that never refreshed.
        RootModel.LogFavoritesTelemetry(TelemetryEventIds.FavoritesStateAtEndId);
    }

    /// <summary>
    /// Adds one warning notification for each installed software whose minor update is flagged as a
    /// security update, unless the notification center already holds a matching installed-software
    /// security notification. Nothing happens while the notification service is not initialized or
    /// when no software qualifies. It runs after every refresh started by RefreshAsync.
    /// </summary>
    public void CheckForSecurityUpdates()
    {
        if (UpdateSourceRefreshTimer == null)
            throw new ObjectDisposedException(nameof(SoftwareDataService));

        var notificationService = _SimpleComponentModelService.GetExportedValue<INotificationServiceExContract>();

        if (notificationService.IsInitialized)
        {
            var notificationPersistenceRuleFactoryService = _SimpleComponentModelService.GetExportedValue<INotificationPersistenceRuleFactoryServiceContract>();
            var notificationActionFactoryService = _SimpleComponentModelService.GetExportedValue<INotificationActionFactoryServiceContract>();
            // A null MinorUpdate makes the comparison null and therefore not equal to true, so
            // software without a minor update is excluded.
            var securityUpdateList = SoftwareList.Where(s => s.IsInstalled && s.MinorUpdate?.IsSecurityUpdate == true).ToList();

            if (securityUpdateList.Count == 0)
                return;

            // A snapshot of the existing notifications is taken once, before the loop, and limited
            // to the installed-software context and the security-update reason.
            var notificationList = notificationService.NotificationCenterItems.Where(item => item.Context == NotificationContext.InstalledSoftware && item.Reason == NotificationReason.SecurityUpdateAvailable).ToList();

            foreach (var software in securityUpdateList)
            {
                var securityUpdate = software.MinorUpdate;

                // The list pattern matches only persistence data with exactly three elements,
                // typed string, string and Version, which is the triple
                // CreateSecurityUpdatePersistenceRule receives below. Example: data holding name
                // "X", major version "2" and version 1.2.3, against software X, major version 2
                // and an update 1.2.3, counts as already notified and is skipped. Version equality
                // compares values, not references.
                if (!notificationList.Any(n => n.PersistenceRule.Data is [string sn, string v, Version ver]
                    && sn == software.Name
                    && v == software.MajorVersion
                    && ver == securityUpdate.Version))
                {
                    // Every notification gets an action that navigates to the update. The
                    // release-notes action is added only when the release notes for the current
                    // culture exist and report themselves accessible; a null entry counts as not
                    // accessible.
                    var notificationActionList = new List<NotificationAction> { notificationActionFactoryService.CreateSoftwareNavigationNotificationAction(securityUpdate.Name, securityUpdate.Version) };

                    if (securityUpdate.ReleaseNotes[SettingsService.Culture]?.GetIsAccessible() == true)
                        notificationActionList.Add(notificationActionFactoryService.CreateOpenReleaseNotesNotificationAction(securityUpdate.Name, securityUpdate.Version));

                    // The content takes three arguments in order: display name for the current
                    // culture, major version and update version. The persistence rule is built
                    // from name, major version and update version, the same values the check above
                    // compares, so later calls recognise this notification.
                    notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.SecurityUpdatesAvailableNotificationTitle),
                        new ResourcesSerializableLocalizationData(LocalizationKey.SecurityUpdatesAvailableNotificationContent, new ISerializableLocalizationData[]
                        {
                            new StringSerializableLocalizationData(software.DisplayName[SettingsService.Culture]),
                            new StringSerializableLocalizationData(software.MajorVersion),
                            new StringSerializableLocalizationData(securityUpdate.Version.ToString()),
                        }), NotificationContext.InstalledSoftware, NotificationReason.SecurityUpdateAvailable, notificationActionList, notificationPersistenceRuleFactoryService.CreateSecurityUpdatePersistenceRule(software.Name, software.MajorVersion, securityUpdate.Version), true), false);
                }
            }
        }
    }

    /// <summary>
    /// Both project file association members forward straight to the root model, resolving it on
    /// first use.
    /// </summary>
    public Task<IProjectFileAssociation> GetProjectFileAssociationAsync(string projectFilePath)
    {
        return RootModel.GetProjectFileAssociationAsync(projectFilePath);
    }

    public Task SaveProjectFileAssociationsAsync(string filePath, string softwareName, string majorVersion, string id,
        string displayName)
    {
        return RootModel.SaveProjectFileAssociationsAsync(filePath, softwareName, majorVersion, id, displayName);
    }

    /// <summary>
    /// Entry point for refreshes, from callers, setting changes and the timer. A forced refresh
    /// that arrives while another is running is queued behind it. A non-forced download refresh
    /// inside the rate window returns the current task without doing anything. When the previous
    /// refresh has completed, a new one is started and returned; its follow-up work runs as a
    /// separate, unawaited continuation.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "It is almost impossible to test refresh, therefore it is excluded temporarily.")]
    public Task RefreshAsync(bool forceRefresh = false, bool downloadUpdateSource = true)
    {
        if (UpdateSourceRefreshTimer == null)
            throw new ObjectDisposedException(nameof(SoftwareDataService));

        _Logger.LogTrace("Start refreshing");

        // The task is read once so every decision below works on the same task, even if another
        // thread replaces RefreshTask in the meantime.
        var refreshTask = RefreshTask;

        // The returned continuation first clears the timestamp, when downloading, so the rate
        // check passes, then runs a non-forced refresh and blocks its pool thread with Wait until
        // that refresh finishes.
        if (forceRefresh && !refreshTask.IsCompleted)
        {
            _Logger.LogDebug("Force new refresh after currently running refresh");
            return refreshTask.ContinueWith(_ =>
            {
                if (downloadUpdateSource)
                    _LastUpdateSourceRefresh = DateTime.MinValue;
                RefreshAsync(false, downloadUpdateSource).Wait();
            });
        }
        else
        {
            // Rate limit. Example: UpdateSourceRefreshRate 60 and the last download 20 minutes ago
            // gives 20 < 60, so the current task is returned and the log reports 40 minutes left.
            // Forced refreshes and refreshes without download skip this check.
            if (!forceRefresh && downloadUpdateSource)   // Refresh not forced, still update?
            {
                var minutesSinceLastRefresh = (DateTime.Now - _LastUpdateSourceRefresh).TotalMinutes;   // Time since last refresh

                if (minutesSinceLastRefresh < SettingsService.UpdateSourceRefreshRate)   // No need to update
                {
                    _Logger.LogDebug("No update source refresh necessary, still {minutes} minutes left until next update", SettingsService.UpdateSourceRefreshRate - minutesSinceLastRefresh);
                    return refreshTask;
                }
            }

            // Every refresh that downloads stamps the time and re-arms the one-shot timer, which
            // pushes the next automatic refresh a full interval into the future. This also happens
            // when a refresh is already running and no new one starts below; the running task is
            // then returned.
            if (downloadUpdateSource)   // Update!
            {
                _LastUpdateSourceRefresh = DateTime.Now;
                UpdateSourceRefreshTimer.Change(TimeSpan.FromMinutes(SettingsService.UpdateSourceRefreshRate), Timeout.InfiniteTimeSpan);
            }

            // A new refresh starts only when the previous one has completed. The continuation runs
            // whether the refresh succeeded or faulted. Callers awaiting the returned task can
            // resume before the notifications are raised and IsRefreshing is cleared.
            if (refreshTask.IsCompleted)
            {
                refreshTask = RefreshAsyncInt(downloadUpdateSource);
                RefreshTask = refreshTask;
                refreshTask.ContinueWith(_ =>   // Start, but don't wait until complete because we don't want to block in a possible main thread
                {
                    // Do things that are necessary after refresh was complete
                    if (forceRefresh)
                    {
                        // Only a forced refresh resets the cached configurations and project file
                        // associations, and this happens after the new data is in place.
                        _RootModel.ResetConfigurations();
                        _RootModel.ResetProjectFileAssociations();
                    }

                    CheckForSecurityUpdates();

                    // The assignment expression evaluates to false, which makes the lambda return
                    // a bool. It clears the flag that the instance RefreshAsyncInt set to true.
                    return IsRefreshing = false;
                });
            }

            return refreshTask;
        }
    }

    /// <summary>
    /// Returns null when any dependency is null. Otherwise it downloads the update source's "Suite"
    /// folder into the temporary download directory, expands it through the archive stage, and lets
    /// the legacy stage turn the result into parts. The root stage is then disposed and the
    /// temporary base directory is deleted recursively. An exception from a stage propagates before
    /// disposal and deletion run.
    /// </summary>
    internal static async Task<DataProcessingParts> GetUpdateSourceDataPartsAsync(ISettingsServiceContract settingsService, IEnvironmentServiceContract environmentService, IDirectoryServiceContract directoryService, ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        if (settingsService == null || environmentService == null || directoryService == null || simpleComponentModelService == null)
            return null;

        // Example: an update source "C:\Src" gives "C:\Src\Suite".
        var updateSourceDirectory = Path.Combine(settingsService.UpdateSource, @"Suite");
        var settings = new IDataProcessingSetting[]{ new AcquireStageTypeDataProcessingSetting(typeof(IDownloadAcquireDataProcessingStage)),
                                                     new UpdateSourceDataProcessingSetting(updateSourceDirectory),
                                                     new BasePathDataProcessingSetting(environmentService.SuiteUpdateSourceDownloadTempDirectory),
                                                     new RelativePathProviderDataProcessingSetting(new UpdateSourceRelativePathProvider()),
                                                     new StreamProviderStageTypeDataProcessingSetting(typeof(ILocalStreamProviderDataProcessingStage)),
                                                     new ReleaseNotesStageTypeDataProcessingSetting(typeof(INoReleaseNotesDataProcessingStage)),
                                                     new CompactUpdateSourceStageTypeDataProcessingSetting(typeof(IArchiveCompactUpdateSourceDataProcessingStage)) };

        var rootStage = simpleComponentModelService.GetExportedValue<IRootDataProcessingStage>();

        await rootStage.SetupAsync(settings, CancellationToken.None).ConfigureAwait(false);
        await rootStage.TransformAsync(CancellationToken.None).ConfigureAwait(false);

        DataProcessingParts ret;

        // For a FolderLink source the stages still run, but no parts are returned.
        // PartsToDataAsync then yields null, and RefreshAsyncInt replaces that with an empty data
        // set.
        if (settingsService.UpdateSourceType == UpdateSourceType.FolderLink)
            ret = null;
        else
            ret = await ExtendLegacyDataProcessingParts(simpleComponentModelService, rootStage, settings);

        await rootStage.DisposeAsync().ConfigureAwait(false);
        directoryService.Delete(environmentService.SuiteUpdateSourceDownloadBaseTempDirectory, true);

        return ret;
    }

    /// <summary>
    /// Reads installed software from the installed-software directory. No acquisition step runs,
    /// the software index comes from the local folder, and the version index, installation files
    /// and compact stages are all the "No" variants. The legacy stage then builds the parts with an
    /// empty settings array. Returns null when either dependency is null.
    /// </summary>
    internal static async Task<DataProcessingParts> GetInstalledSoftwareDataPartsAsync(IEnvironmentServiceContract environmentService, ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        if (environmentService == null || simpleComponentModelService == null)
            return null;

        var rootStage = simpleComponentModelService.GetExportedValue<IRootDataProcessingStage>();

        await rootStage.SetupAsync(new IDataProcessingSetting[]{ new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)),
                                                                 new BasePathDataProcessingSetting(environmentService.InstalledSoftwareDirectory),
                                                                 new RelativePathProviderDataProcessingSetting(new InstalledSoftwareRelativePathProvider()),
                                                                 new StreamProviderStageTypeDataProcessingSetting(typeof(ILocalStreamProviderDataProcessingStage)),
                                                                 new SoftwareIndexStageTypeDataProcessingSetting(typeof(ILocalFolderSoftwareIndexDataProcessingStage)),
                                                                 new VersionIndexStageTypeDataProcessingSetting(typeof(INoVersionIndexDataProcessingStage)),
                                                                 new InstallationFilesStageTypeDataProcessingSetting(typeof(INoInstallationFilesDataProcessingStage)),
                                                                 new CompactUpdateSourceStageTypeDataProcessingSetting(typeof(INoCompactUpdateSourceDataProcessingStage)) }, CancellationToken.None).ConfigureAwait(false);
        await rootStage.TransformAsync(CancellationToken.None).ConfigureAwait(false);

        var ret = await ExtendLegacyDataProcessingParts(simpleComponentModelService, rootStage, []);

        await rootStage.DisposeAsync().ConfigureAwait(false);

        return ret;
    }

    /// <summary>
    /// ReleaseNotes is the only part that may be null; if any other part is missing, the result is
    /// null. The conversion runs on a task and walks the software index entries. For each entry it
    /// finds the software data by file name, the version index by the software's path parts, and
    /// then builds one SoftwareDataSet per version entry together with its icons and local release
    /// notes.
    /// </summary>
    internal static Task<RootDataSet> PartsToDataAsync(DataProcessingParts parts, bool isInstalledParts, bool isUpdateSourceParts, IReadOnlyList<IReadOnlyDictionary<string, string>> installedSoftwareRegistryInfo, ILogger logger)
    {
        if (parts == null || parts.SoftwareIndex == null || parts.Software == null ||
            parts.Icons == null || parts.VersionIndex == null || parts.Dependencies == null ||
            parts.InstallationFiles == null)
        {
            return Task.FromResult<RootDataSet>(null);
        }

        return Task.Factory.StartNew(() =>
        {
            var softwareList = new List<KeyValuePair<string, SoftwareDataSet>>();
            var allIcons = Array.Empty<IPair<string, IconDataSet>>();
            var allLocalReleaseNotes = Array.Empty<IPair<string, LocalReleaseNotesDataSet>>();

            foreach (var softwareIndexDataIndex in parts.SoftwareIndex.Data.Index)
            {
                // FindIndex returns the first match only; entries whose file has no software data,
                // or whose data is null, are skipped silently.
                var index = parts.Software.RelativePathArray.ToList().FindIndex(fileName => { return Equals(fileName, softwareIndexDataIndex.FileName); });

                if (index >= 0)
                {
                    var softwareData = parts.Software.DataArray[index];

                    if (softwareData != null)
                    {
                        var softwarePathParts = parts.Software.RelativePathPartsArray[index];
                        // The version index is matched to the software by equality of the
                        // path-parts value, not by file name.
                        var indexVersionIndex = parts.VersionIndex.RelativePathPartsArray.ToList().FindIndex(pathParts => { return Equals(softwarePathParts, pathParts); });

                        if (indexVersionIndex >= 0)
                        {
                            var versionIndexData = parts.VersionIndex.DataArray[indexVersionIndex];

                            if (versionIndexData != null)
                            {
                                foreach (var versionIndexDataIndex in versionIndexData.Index)
                                {
                                    if (versionIndexDataIndex != null)
                                    {
                                        // The registry lookup uses the software's major version,
                                        // installer display name and registry version information.
                                        // Its installed version is then normalized through
                                        // VersionStringToVersion, so the comparisons below all
                                        // work on the same string form.
                                        var softwareRegistryInfo = RegistryInfoHelpers.GetRegistryInstallationVersionAndInstallationLocation(installedSoftwareRegistryInfo, softwareData.Software.MajorVersion, softwareData.Software.InstallerDisplayName, softwareData.Software.VersionInformationInRegistry, logger);

                                        logger.LogTrace("Found in registry installed software : {name}, {majorVersion}, {installerDisplayName}, {versionInformationInRegistry}, {installedVersion}", softwareData.Software.Name, softwareData.Software.MajorVersion, softwareData.Software.InstallerDisplayName, softwareData.Software.VersionInformationInRegistry, softwareRegistryInfo.InstalledVersion);

                                        softwareRegistryInfo.InstalledVersion = VersionHelpers.VersionStringToVersion(softwareRegistryInfo.InstalledVersion).ToString();

                                        logger.LogTrace("Normalized version of installed software : {installedVersion}", softwareRegistryInfo.InstalledVersion);

                                        if (isInstalledParts && !softwareRegistryInfo.InstalledVersion.StartsWith(softwareData.Software.MajorVersion, StringComparison.InvariantCulture)) // Installed software must be the same major version
                                        {
                                            logger.LogWarning("Ignore {software} {majorVersion} from InstalledSoftware because there is no installed major version for it", softwareData.Software.Name, softwareData.Software.MajorVersion);
                                            continue;
                                        }

                                        // Installed entries with a blank version take the registry
                                        // version. Every version is then normalized, so the keys
                                        // and the IsInstalled comparison below use one format.
                                        if (isInstalledParts && string.IsNullOrWhiteSpace(versionIndexDataIndex.Version))
                                            versionIndexDataIndex.Version = softwareRegistryInfo.InstalledVersion;

                                        versionIndexDataIndex.Version = VersionHelpers.VersionStringToVersion(versionIndexDataIndex.Version).ToString();

                                        // Dependencies
                                        var versionPathParts = (softwarePathParts.Folder, softwarePathParts.FolderVersion, isInstalledParts ? "" : versionIndexDataIndex.Version);
                                        var indexInstallationFiles = parts.InstallationFiles.RelativePathPartsArray.ToList().FindIndex(pathParts => { return Equals(versionPathParts, pathParts); });
                                        var installationFilesData = indexInstallationFiles >= 0 ? parts.InstallationFiles.DataArray[indexInstallationFiles] : null;

                                        // Update-source versions without installation files are
                                        // skipped entirely. Installed versions are kept even
                                        // without them, with installationFilesData null.
                                        if (installationFilesData != null || isInstalledParts)
                                        {
                                            var indexDependencies = parts.Dependencies.RelativePathPartsArray.ToList().FindIndex(pathParts => { return Equals(versionPathParts, pathParts); });
                                            var dependenciesData = indexDependencies >= 0 ? parts.Dependencies.DataArray[indexDependencies] : null;
                                            var uninstallString = softwareRegistryInfo.UninstallString;

                                            // When the dependencies name an uninstaller, its
                                            // registry entry is looked up, and a non-blank
                                            // uninstall string from it replaces the software's
                                            // own.
                                            if (dependenciesData != null)
                                            {
                                                if (dependenciesData.Dependencies?.UninstallerDisplayName != null)
                                                {
                                                    var dependentSoftwareRegistryInfo = RegistryInfoHelpers.GetRegistryInstallationVersionAndInstallationLocation(installedSoftwareRegistryInfo, softwareData.Software.MajorVersion, dependenciesData.Dependencies.UninstallerDisplayName, softwareData.Software.VersionInformationInRegistry, logger);

                                                    if (!string.IsNullOrWhiteSpace(dependentSoftwareRegistryInfo?.UninstallString))
                                                        uninstallString = dependentSoftwareRegistryInfo.UninstallString;
                                                }
                                            }

                                            // A missing or unparsable creation date becomes
                                            // MinValue, so such an entry loses every newest-first
                                            // choice in MergeDataAsync.
                                            if (!DateTime.TryParse(softwareData.CreationDate, CultureInfo.InvariantCulture, out var creationDate))
                                                creationDate = DateTime.MinValue;

                                            // The key is built from name, major version and
                                            // normalized version. When two entries produce the
                                            // same key, only the first is added and later ones are
                                            // only logged.
                                            var softwareKey = RootDataSet.GenerateKey(softwareData.Software.Name, softwareData.Software.MajorVersion, versionIndexDataIndex.Version, "");

                                            if (!softwareList.Any(s => softwareKey.Equals(s.Key, StringComparison.InvariantCulture)))
                                            {
                                                // IsInstalled is true only when the registry version
                                                // equals this entry's version. Availability in the
                                                // update source needs update-source parts and at
                                                // least one installation file; installationFilesData
                                                // is non-null on that path because of the check
                                                // above.
                                                softwareList.Add(new KeyValuePair<string, SoftwareDataSet>(softwareKey,
                                                    new SoftwareDataSet(softwareIndexDataIndex, softwareData, versionIndexDataIndex, dependenciesData, installationFilesData,
                                                        creationDate, string.Equals(softwareRegistryInfo.InstalledVersion, versionIndexDataIndex.Version, StringComparison.InvariantCulture), softwareRegistryInfo.InstallationLocation,
                                                        isUpdateSourceParts && installationFilesData.InstallationFiles.Files?.Count > 0,
                                                        uninstallString, softwareRegistryInfo.DisplayName)));
                                            }
                                            else
                                            {
                                                logger.LogWarning("Software already exists");
                                            }

                                            // Icons
                                            var allNewIcons = parts.Icons.RelativePathPartsArray
                                                .Select((pathParts, index) => (pathParts, index))
                                                .Where(pair => Equals(softwarePathParts, pair.pathParts))
                                                .Select(pair =>
                                                {
                                                    // Icons belong to the software folder and folder
                                                    // version, not to a single version. Each icon is
                                                    // keyed by folder, folder version, version and its
                                                    // upper-cased path relative to
                                                    // "folder\folderVersion". Example: folder "A",
                                                    // version folder "2" and icon path "A\2\img\i.png"
                                                    // give "IMG\I.PNG" as the last key part.
                                                    var relativePathToIcon = Path.GetRelativePath(Path.Combine(pair.pathParts.Folder, pair.pathParts.FolderVersion),
                                                        parts.Icons.RelativePathArray[pair.index]);

                                                    return Pair.CreateReadOnly(RootDataSet.GenerateKey(pair.pathParts.Folder, pair.pathParts.FolderVersion,
                                                        versionIndexDataIndex.Version, relativePathToIcon.ToUpperInvariant()),
                                                        new IconDataSet(pair.pathParts.Folder,
                                                        pair.pathParts.FolderVersion, versionIndexDataIndex.Version, creationDate,
                                                        relativePathToIcon, parts.Icons.IconsArray[pair.index]));
                                                })
                                                .ToList();

                                            // DistinctBy keeps the first icon for each key.
                                            // Removing those kept icons from the full list leaves
                                            // only the later duplicates, which are then logged.
                                            var distinctNewIcons = allNewIcons.DistinctBy(pair => pair.First).ToList();
                                            distinctNewIcons.ForEach(pair => allNewIcons.Remove(pair));

                                            foreach (var pair in allNewIcons)
                                                logger.LogWarning("Icon duplication for {softwareName} - {majorVersion} - {name}", pair.Second.SoftwareName, pair.Second.MajorVersion, pair.Second.FileName);

                                            // Icons are collected across all version entries. The
                                            // second DistinctBy keeps an icon that an earlier
                                            // entry already contributed under the same key.
                                            allIcons = allIcons.Concat(distinctNewIcons).DistinctBy(pair => pair.First).ToArray();

                                            // Release notes
                                            var allNewLocalReleaseNotes = parts.ReleaseNotes?.RelativePathPartsArray
                                                .Select((pathParts, index) => (pathParts, index))
                                                .Where(pair => Equals(versionPathParts, pair.pathParts))
                                                .Select(pair =>
                                                {
                                                    // Release notes are matched per version using the
                                                    // three-part path and are keyed relative to
                                                    // "folder\folderVersion\folderSubVersion". When the
                                                    // ReleaseNotes part is null, the ?? turns the result
                                                    // into an empty list.
                                                    var relativePathToLocalReleaseNote = Path.GetRelativePath(Path.Combine(pair.pathParts.Folder, pair.pathParts.FolderVersion, pair.pathParts.FolderSubVersion),
                                                        parts.ReleaseNotes.RelativePathArray[pair.index]);

                                                    return Pair.CreateReadOnly(RootDataSet.GenerateKey(pair.pathParts.Folder, pair.pathParts.FolderVersion, versionIndexDataIndex.Version, relativePathToLocalReleaseNote.ToUpperInvariant()),
                                                        new LocalReleaseNotesDataSet(pair.pathParts.Folder, pair.pathParts.FolderVersion, versionIndexDataIndex.Version,
                                                        creationDate, relativePathToLocalReleaseNote, parts.ReleaseNotes.ReleaseNotesArray[pair.index], null));
                                                })
                                                .ToList() ?? [];

                                            var distinctNewLocalReleaseNotes = allNewLocalReleaseNotes.DistinctBy(pair => pair.First).ToList();
                                            distinctNewLocalReleaseNotes.ForEach(pair => allNewLocalReleaseNotes.Remove(pair));

                                            foreach (var pair in allNewLocalReleaseNotes)
                                                logger.LogWarning("LocalReleaseNotes duplication for {softwareName} - {majorVersion} - {name}", pair.Second.SoftwareName, pair.Second.MajorVersion, pair.Second.FileName);

                                            allLocalReleaseNotes = allLocalReleaseNotes.Concat(distinctNewLocalReleaseNotes).DistinctBy(pair => pair.First).ToArray();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Converts the collected pairs into the key-value form RootDataSet expects.
            return new RootDataSet(softwareList, allLocalReleaseNotes.Select(pair => new KeyValuePair<string, LocalReleaseNotesDataSet>(pair.First, pair.Second)).ToArray(), allIcons.Select(pair => new KeyValuePair<string, IconDataSet>(pair.First, pair.Second)).ToArray());
        });
    }

    /// <summary>
    /// When one input is null, the other is returned, or an empty data set when both are null; the
    /// same instance passed twice is returned unchanged. Otherwise software, release notes and
    /// icons are each grouped by key, and every group is reduced to one entry on a separate task.
    /// </summary>
    internal static async Task<RootDataSet> MergeDataAsync(RootDataSet firstData, RootDataSet secondData)
    {
        if (firstData == null || secondData == null)
            return firstData ?? secondData ?? new RootDataSet(new DictionaryData<SoftwareDataSet>(), new DictionaryData<LocalReleaseNotesDataSet>(), new DictionaryData<IconDataSet>());

        if (firstData == secondData)
            return firstData;

        return await Task.Factory.StartNew(() =>
        {
            // Software
            var concatenationDictionary = firstData.SoftwareDictionary.Concat(secondData.SoftwareDictionary);
            // Concat followed by GroupBy keeps the order within each group: entries from the first
            // input come before entries from the second.
            var concatenationGroupLookup = concatenationDictionary.GroupBy(pair => pair.Key);

            var softwareList = concatenationGroupLookup.Select(group =>
            {
                // The winning entry has the latest creation day, with 12 hours added for entries
                // available in the update source; time of day is ignored. Example: an installed
                // entry and an update-source entry created on the same day score 0 and 12 hours,
                // so the update source wins; an installed entry one day newer scores 24 hours and
                // wins. MaxBy returns the first of equal scores.
                var softwareDataSetPair = group.MaxBy(pair => pair.Value.CreationDate.Date + TimeSpan.FromHours(pair.Value.IsAvailableInUpdateSource ? 12 : 0));

                var dependencies = softwareDataSetPair.Value.Dependencies;

                // When the winner has no dependencies, the best-scoring group member that has them
                // supplies them.
                if (dependencies == null)   // Take the first not null
                {
                    var notNullList = group.Where(pair => pair.Value.Dependencies != null).ToList();

                    if (notNullList.Count > 0)
                        dependencies = notNullList.MaxBy(pair => pair.Value.CreationDate.Date + TimeSpan.FromHours(pair.Value.IsAvailableInUpdateSource ? 12 : 0)).Value?.Dependencies;
                }

                // The display version always comes from the newest update-source entry that has
                // dependency data. When it differs, a new DependenciesData built from the chosen
                // one receives it, instead of the chosen object being changed in place.
                if (dependencies?.Dependencies != null) // Parse version number to get display version from UpdateSource
                {
                    var notNullList = group.Where(pair => pair.Value.IsAvailableInUpdateSource && pair.Value.Dependencies?.Dependencies != null).ToList();

                    if (notNullList.Count > 0)
                    {
                        var displayVersion = notNullList.MaxBy(pair => pair.Value.CreationDate.Date + TimeSpan.FromHours(12)).Value.Dependencies.Dependencies.DisplayVersion;

                        if (!string.Equals(dependencies.Dependencies.DisplayVersion, displayVersion, StringComparison.InvariantCulture))
                        {
                            dependencies = new DependenciesData(dependencies);
                            dependencies.Dependencies.DisplayVersion = displayVersion;
                        }
                    }
                }

                // Installation files fall back the same way as dependencies: the best-scoring
                // member with non-null files supplies them.
                var installationFiles = softwareDataSetPair.Value.InstallationFiles;

                if (installationFiles == null)   // Take the first not null
                {
                    var notNullList = group.Where(pair => pair.Value.InstallationFiles != null).ToList();

                    if (notNullList.Count > 0)
                        installationFiles = notNullList.MaxBy(pair => pair.Value.CreationDate.Date + TimeSpan.FromHours(pair.Value.IsAvailableInUpdateSource ? 12 : 0)).Value?.InstallationFiles;
                }

                // Each registry field takes the first non-blank value in group order. Because
                // UpdateModelAsync passes installed data first, installed values take precedence.
                var installationLocation = group.Select(pair => pair.Value.InstallationLocation).FirstOrDefault(installationLocation => !string.IsNullOrWhiteSpace(installationLocation));
                var uninstallString = group.Select(pair => pair.Value.UninstallString).FirstOrDefault(uninstallString => !string.IsNullOrWhiteSpace(uninstallString));
                var displayName = group.Select(pair => pair.Value.RegistryDisplayName).FirstOrDefault(displayName => !string.IsNullOrWhiteSpace(displayName));

                // The other fields come from the winner, except that IsInstalled and
                // IsAvailableInUpdateSource are true when any group member has them.
                return new KeyValuePair<string, SoftwareDataSet>(softwareDataSetPair.Key, new SoftwareDataSet(softwareDataSetPair.Value.SoftwareIndex, softwareDataSetPair.Value.Software,
                    softwareDataSetPair.Value.VersionIndex, dependencies, installationFiles, softwareDataSetPair.Value.CreationDate, group.Any(pair => pair.Value.IsInstalled),
                    installationLocation, group.Any(pair => pair.Value.IsAvailableInUpdateSource), uninstallString, displayName));
            }).ToList();

            // LocalReleaseNotes
            var localReleaseNotesLookup = firstData.LocalReleaseNotesDictionary.Concat(secondData.LocalReleaseNotesDictionary).Where(pair =>
                    softwareList.Any(softwarePair => string.Equals(softwarePair.Value.Software.Software.Name, pair.Value.SoftwareName, StringComparison.InvariantCulture)
                                                     && string.Equals(softwarePair.Value.VersionIndex.Version, pair.Value.Version, StringComparison.InvariantCulture)))
                .GroupBy(pair => pair.Key);

            // Release notes and icons are kept only when some merged software has the same name
            // and version. Within a release-notes group the newest by creation date wins. When the
            // newest has no raw content and is a different object from the oldest, a new data set
            // combines the newest metadata with the oldest's content as its final argument. With
            // equal dates, MaxBy and MinBy both return the first entry, so the newest is kept as
            // it is.
            var localReleaseNotesList = localReleaseNotesLookup.Select(group =>
            {
                var newestPair = group.MaxBy(pair => pair.Value.CreationDate);
                var oldestPair = group.MinBy(pair => pair.Value.CreationDate);

                if (!ReferenceEquals(newestPair.Value, oldestPair.Value) && newestPair.Value.RawContent.Count <= 0)    // If the release notes contain no usable content, merge contents but keep the other meta data
                    return new KeyValuePair<string, LocalReleaseNotesDataSet>(newestPair.Key, new LocalReleaseNotesDataSet(newestPair.Value.SoftwareName,
                        newestPair.Value.MajorVersion, newestPair.Value.Version, newestPair.Value.CreationDate, newestPair.Value.FileName, newestPair.Value.RawContent.ToArray(), oldestPair.Value.RawContent.ToArray()));
                else
                    return newestPair;
            }).ToList();

            // Icons
            var iconsLookup = firstData.IconDictionary.Concat(secondData.IconDictionary).Where(pair =>
                    softwareList.Any(softwarePair => string.Equals(softwarePair.Value.Software.Software.Name, pair.Value.SoftwareName, StringComparison.InvariantCulture)
                                                     && string.Equals(softwarePair.Value.VersionIndex.Version, pair.Value.Version, StringComparison.InvariantCulture))).GroupBy(pair => pair.Key);

            // Icons use only the newest entry per key, by creation date; their content is never
            // combined.
            var iconsList = iconsLookup.Select(group =>
                {
                    return group.MaxBy(pair => pair.Value.CreationDate);
                }).ToList();

            return new RootDataSet(softwareList, localReleaseNotesList, iconsList);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Merges installed and update-source data and applies the result to the root model. It returns
    /// true only when the merged data differs from the model's current data and was set. It returns
    /// false when the model or comparer factory is null, or when both inputs are null. Any pending
    /// SetDataTask is awaited first, so the comparison sees finished model data.
    /// </summary>
    internal static async Task<bool> UpdateModelAsync(IRootExternal rootModel, RootDataSet installedData, RootDataSet updateSourceData, IDataComparerFactory dataComparerFactory)
    {
        if (rootModel == null || dataComparerFactory == null || installedData == null && updateSourceData == null)
            return false;

        if (rootModel.SetDataTask != null)
            await rootModel.SetDataTask.ConfigureAwait(false);

        // When there is no new update-source data, the model's current data takes its place, but
        // the installation state of each installed entry is first rebuilt from installedData.
        var addPropertyChangedEvent = updateSourceData == null && rootModel.Data != null;

        if (updateSourceData == null)
            updateSourceData = rootModel.Data;

        if (addPropertyChangedEvent)
        {
            // Entries not marked installed are kept unchanged. Installed entries keep IsInstalled,
            // location, uninstall string and registry display name only when installedData still
            // marks the same key installed; otherwise IsInstalled becomes false and the three
            // strings become empty. Example: key K installed in the model but missing from
            // installedData ends up uninstalled.
            updateSourceData = new RootDataSet(updateSourceData.SoftwareDictionary.Select(pair =>
            {
                return new KeyValuePair<string, SoftwareDataSet>(pair.Key, !pair.Value.IsInstalled ? pair.Value :
                    new SoftwareDataSet(pair.Value.SoftwareIndex, pair.Value.Software, pair.Value.VersionIndex, pair.Value.Dependencies,
                        pair.Value.InstallationFiles, pair.Value.CreationDate, installedData.SoftwareDictionary.TryGetValue(pair.Key, out var installedDataValue) && installedDataValue.IsInstalled, installedDataValue?.IsInstalled == true ? pair.Value.InstallationLocation : string.Empty,
                        pair.Value.IsAvailableInUpdateSource, installedDataValue?.IsInstalled == true ? pair.Value.UninstallString : string.Empty, installedDataValue?.IsInstalled == true ? pair.Value.RegistryDisplayName : string.Empty));
            }), updateSourceData.LocalReleaseNotesDictionary, updateSourceData.IconDictionary);
        }

        RootDataSet data;

        if (installedData != null && updateSourceData != null)
            data = await MergeDataAsync(installedData, updateSourceData).ConfigureAwait(false);
        else
            data = installedData ?? updateSourceData;

        // The model is set only when the new data is a different instance and the comparer reports
        // at least one difference.
        if (!ReferenceEquals(data, rootModel.Data) && dataComparerFactory.CreateDataComparer(data).Compare(data, rootModel.Data).Count > 0)
        {
            await rootModel.SetDataAsync(data, dataComparerFactory).ConfigureAwait(false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Groups the outputs of one stage run. PartsToDataAsync requires every part except
    /// ReleaseNotes to be non-null.
    /// </summary>
    internal record DataProcessingParts(ISoftwareIndexDataProcessingPart SoftwareIndex, ISoftwareDataProcessingPart Software, IIconDataProcessingPart Icons, IVersionIndexDataProcessingPart VersionIndex, IDependenciesDataProcessingPart Dependencies, IInstallationFilesDataProcessingPart InstallationFiles, IReleaseNotesDataProcessingPart ReleaseNotes);

    /// <summary>
    /// Runs the refresh pipeline through the delegates it receives. Installed parts and, when
    /// downloading, update-source parts start together, and the registry info is awaited before any
    /// conversion. With a download on a later refresh, or when the update-source parts are already
    /// complete, both data sets are merged in one model update. Otherwise the model is updated from
    /// installed data first, and then again once update-source data arrives. Returns true when any
    /// update changed the model.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "It is almost impossible to test refresh, therefore it is excluded temporarily.")]
    private static async Task<bool> RefreshAsyncInt(bool isFirstTimeRefresh, bool downloadUpdateSource, ILogger logger, Func<Task<DataProcessingParts>> getUpdateSourceDataPartsAsync, Func<Task<DataProcessingParts>> getInstalledSoftwareDataPartsAsync, Func<Task<IReadOnlyList<IReadOnlyDictionary<string, string>>>> getInstalledSoftwareRegistryInfoAsync, Func<DataProcessingParts, bool, bool, IReadOnlyList<IReadOnlyDictionary<string, string>>, Task<RootDataSet>> dataPartsToDataAsync, Func<RootDataSet, RootDataSet, Task<bool>> updateModelAsync, Action updateSoftwareAdaptersListener)
    {
        // Set below to name the path taken; it is the argument array for the stopwatch's closing
        // message.
        var stopMsgParams = new object[] { string.Empty };
        bool isModelChanged;

        using (logger.LogInformationStopwatch("Update software list : start", [], "Update software list : {message}", stopMsgParams))
        {
            var installedSoftwarePartsTask = getInstalledSoftwareDataPartsAsync();
            var updateSourcePartsTask = downloadUpdateSource ? getUpdateSourceDataPartsAsync() : Task.FromResult<DataProcessingParts>(null);
            var installedSoftwareRegistryInfo = await getInstalledSoftwareRegistryInfoAsync().ConfigureAwait(false);
            // The continuation blocks on Result, so a failure in the parts task or in the
            // conversion surfaces as an AggregateException when this task is awaited.
            var installedSoftwareTask = installedSoftwarePartsTask.ContinueWith(t => dataPartsToDataAsync(t.Result, true, false, installedSoftwareRegistryInfo).Result);

            // On the first refresh with a download still pending, the else branch runs, so the
            // model gets installed data without waiting for the download.
            if (downloadUpdateSource && (!isFirstTimeRefresh || updateSourcePartsTask.IsCompleted))
            {
                var updateSourceTask = updateSourcePartsTask.ContinueWith(t => dataPartsToDataAsync(t.Result, false, true, installedSoftwareRegistryInfo).Result);

                stopMsgParams[0] = "finish";
                logger.LogInformation("Update software list : use directly UpdateSource data");
                logger.LogDebug("Merge UpdateSource data with InstalledSoftware data");
                await Task.WhenAll(installedSoftwareTask, updateSourceTask).ConfigureAwait(false);
                logger.LogDebug("Update Root model");
                // A null update-source result is replaced with an empty set rather than passed as
                // null. UpdateModelAsync therefore merges installed data with nothing instead of
                // reusing the model's current data.
                isModelChanged = await updateModelAsync(installedSoftwareTask.Result, updateSourceTask.Result ?? new RootDataSet(new DictionaryData<SoftwareDataSet>(), new DictionaryData<LocalReleaseNotesDataSet>(), new DictionaryData<IconDataSet>())).ConfigureAwait(false);
            }
            else
            {
                stopMsgParams[0] = "use first AvailableSoftware data";
                logger.LogDebug("Merge AvailableSoftware data with InstalledSoftware data");

                var installedData = await installedSoftwareTask.ConfigureAwait(false);

                logger.LogDebug("Update Root model");
                // Null update-source data makes UpdateModelAsync reuse the existing model data,
                // rebuilt with the current installation state.
                isModelChanged = await updateModelAsync(installedData, null).ConfigureAwait(false);
                // The adapters listener is refreshed right after this first model update, before
                // the possibly long wait for the download.
                updateSoftwareAdaptersListener();

                if (downloadUpdateSource)
                {
                    // This branch is reached only on a first refresh whose download has not
                    // finished. The model update below can only add to isModelChanged, never reset
                    // it.
                    await updateSourcePartsTask.ConfigureAwait(false);

                    using (logger.LogInformationStopwatch("Update software list : asynchronously update with UpdateSource data", [], "Update software list : finish", []))
                    {
                        logger.LogDebug("Merge UpdateSource data with InstalledSoftware data");

                        var updateSourceData = await dataPartsToDataAsync(updateSourcePartsTask.Result, false, true, installedSoftwareRegistryInfo).ConfigureAwait(false);

                        logger.LogDebug("Update Root model");

                        if (await updateModelAsync(installedData, updateSourceData ?? new RootDataSet(new DictionaryData<SoftwareDataSet>(), new DictionaryData<LocalReleaseNotesDataSet>(), new DictionaryData<IconDataSet>())).ConfigureAwait(false))
                            isModelChanged = true;
                    }
                }
            }
        }

        return isModelChanged;
    }

    /// <summary>
    /// Wraps the static pipeline with this instance's services. A first refresh, detected by the
    /// model having no data yet, creates the adapters listener and the installed-software directory
    /// beforehand, and afterwards starts watching settings and network changes and logs the
    /// favorites state. IsRefreshing is set here and cleared by the continuation in RefreshAsync.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "It is almost impossible to test refresh, therefore it is excluded temporarily.")]
    private async Task RefreshAsyncInt(bool downloadUpdateSource)
    {
        var isFirstTimeRefresh = RootModel?.Data == null;

        if (isFirstTimeRefresh)
        {
            var eventListenerService = _SimpleComponentModelService.GetExportedValue<IUIWeakEventListenerService>();
            _SoftwareAdaptersListener = eventListenerService.CreateWeakPropertyEventListeners();
            _SoftwareAdaptersListener.PropertyChanged += OnSoftwareAdaptersListenerPropertyChanged;
            // The installed-software directory must exist before the installed-software stage
            // reads from it.
            DirectoryService.CreateDirectory(EnvironmentService.InstalledSoftwareDirectory);
        }

        IsRefreshing = true;

        if (await RefreshAsyncInt(isFirstTimeRefresh, downloadUpdateSource, _Logger, () =>
        {
            return GetUpdateSourceDataPartsAsync(SettingsService, EnvironmentService, DirectoryService, _SimpleComponentModelService);
        }, () =>
        {
            return GetInstalledSoftwareDataPartsAsync(EnvironmentService, _SimpleComponentModelService);
        }, () =>
        {
            return RegistryInfoHelpers.GetInstalledSoftwareRegistryInfoAsync(RegistryService, _Logger);
        }, (parts, isInstalledParts, isUpdateSourceParts, installedSoftwareRegistryInfo) =>
        {
            return PartsToDataAsync(parts, isInstalledParts, isUpdateSourceParts, installedSoftwareRegistryInfo, _Logger);
        }, (installedData, updateSourceData) =>
        {
            return UpdateModelAsync(RootModel, installedData, updateSourceData, new CachedDataComparerFactory());
        }, () =>
        {
            UpdateSoftwareAdaptersListener(SoftwareList, _SoftwareAdaptersListener);
        }).ConfigureAwait(false))
        {
            // Serialization runs only when the model changed. It is chained onto the previous
            // serialization and blocks its pool thread with Wait until it finishes.
            SerializeTask = SerializeTask.ContinueWith(_ =>
            {
                _Logger.LogDebug("Serialize Root model");
                SerializeModelToInstalledAndAvailableAsync(RootModel, SoftwareSerializationService, _Logger).Wait();
            });
        }

        // Runs after every refresh, so adapters added by a late update-source merge are also
        // watched.
        UpdateSoftwareAdaptersListener(SoftwareList, _SoftwareAdaptersListener);

        if (isFirstTimeRefresh)
        {
            // A null sender with an empty property name tells the handler to record the current
            // update source and connection state, without refreshing, before the subscriptions
            // below can deliver changes.
            OnUpdateSourceAvailabilityChanged(null, new PropertyChangedEventArgs(string.Empty));

            SettingsService.PropertyChanged += OnUpdateSourceAvailabilityChanged;
            NetworkStateService.PropertyChanged += OnUpdateSourceAvailabilityChanged;

            RootModel.LogFavoritesTelemetry(TelemetryEventIds.FavoritesStateAtStartId);
        }
    }

    /// <summary>
    /// Returns silently when the model or logger is null. Otherwise the installed and available
    /// software are serialized concurrently, and the method completes when both have finished.
    /// </summary>
    internal static async Task SerializeModelToInstalledAndAvailableAsync(IRootExternal rootModel, ISoftwareSerializationServiceContract softwareSerializationService, ILogger logger)
    {
        if (rootModel == null || logger == null)
            return;

        using (logger.LogDebugStopwatch("Serialize installed and available software : start", [], "Serialize installed and available software : finished", []))
        {
            var serializeInstalledTask = softwareSerializationService.SerializeInstalledSoftwareAsync();
            var serializeAvailableTask = softwareSerializationService.SerializeAvailableSoftwareAsync();

            await Task.WhenAll(serializeInstalledTask, serializeAvailableTask).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Every registration is dropped first, so adapters of software that has left the list are no
    /// longer watched. The list is copied with ToArray before filtering, and Register is called
    /// only when at least one adapter exists.
    /// </summary>
    private static void UpdateSoftwareAdaptersListener(IReadOnlyObservableCollection<ISoftware> softwareList, IUIWeakPropertyEventListeners softwareAdaptersListener)
    {
        softwareAdaptersListener.UnregisterAll();

        var eventListeners = softwareList.ToArray().Where(software => software.SoftwareAdapter != null).Select(software => software.SoftwareAdapter).ToList();

        if (eventListeners.Count > 0)
            softwareAdaptersListener.Register(eventListeners, nameof(ISoftwareAdapter.IsRunning));
    }

    /// <summary>
    /// Any IsRunning change on a watched adapter is reported as a change of IsAdapterRunning, which
    /// is recomputed on each read.
    /// </summary>
    private void OnSoftwareAdaptersListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (string.Equals(e.PropertyName, nameof(ISoftwareAdapter.IsRunning), StringComparison.InvariantCulture))
            OnPropertyChanged(nameof(IsAdapterRunning));
    }

    /// <summary>
    /// Feeds the root stage's output through the legacy stage and collects one part of each type
    /// from the legacy output. SingleOrDefault gives null when a type is absent and throws when a
    /// type appears more than once. Release notes fall back to the root stage's output. Only the
    /// legacy stage is disposed here; callers dispose the root stage after this returns.
    /// </summary>
    private static async Task<DataProcessingParts> ExtendLegacyDataProcessingParts(ISimpleComponentModelServiceContract simpleComponentModelService, IDataProcessingStage rootStage, IDataProcessingSetting[] settings)
    {
        var legacyInstalledSoftwareStage = simpleComponentModelService.GetExportedValue<ILegacySoftwareDataProcessingStage>();

        await legacyInstalledSoftwareStage.SetupAsync(settings, CancellationToken.None).ConfigureAwait(false);
        await legacyInstalledSoftwareStage.TransformAsync(rootStage.OutputParts, CancellationToken.None).ConfigureAwait(false);

        var ret = new DataProcessingParts(
            legacyInstalledSoftwareStage.OutputParts.OfType<ISoftwareIndexDataProcessingPart>().SingleOrDefault(),
            legacyInstalledSoftwareStage.OutputParts.OfType<ISoftwareDataProcessingPart>().SingleOrDefault(),
            legacyInstalledSoftwareStage.OutputParts.OfType<IIconDataProcessingPart>().SingleOrDefault(),
            legacyInstalledSoftwareStage.OutputParts.OfType<IVersionIndexDataProcessingPart>().SingleOrDefault(),
            legacyInstalledSoftwareStage.OutputParts.OfType<IDependenciesDataProcessingPart>().SingleOrDefault(),
            legacyInstalledSoftwareStage.OutputParts.OfType<IInstallationFilesDataProcessingPart>().SingleOrDefault(),
            legacyInstalledSoftwareStage.OutputParts.OfType<IReleaseNotesDataProcessingPart>().SingleOrDefault() ??
            rootStage.OutputParts.OfType<IReleaseNotesDataProcessingPart>().SingleOrDefault());

        await legacyInstalledSoftwareStage.DisposeAsync().ConfigureAwait(false);

        return ret;
    }

    /// <summary>
    /// Only the update source, proxy settings and internet connection state are considered; all
    /// other property changes are ignored. A changed update source, compared case-insensitively,
    /// triggers a forced refresh. A connection that has become Connected triggers a normal refresh,
    /// still subject to the rate limit, but only when the update source is an http or https
    /// address. A proxy change alone starts nothing.
    /// </summary>
    private async void OnUpdateSourceAvailabilityChanged(object sender, PropertyChangedEventArgs e)
    {
        var currentUpdateSource = SettingsService.UpdateSource;
        var currentInternetConnectionState = NetworkStateService.InternetConnectionState;

        if (sender == null && string.IsNullOrWhiteSpace(e.PropertyName))    // Initialize
        {
            _Logger.LogTrace("Initializing update source");
            _LastUpdateSource = currentUpdateSource;
            _LastUpdateInternetConnectionState = currentInternetConnectionState;
        }
        else if (sender == SettingsService && e.PropertyName is nameof(ISettingsServiceContract.UpdateSource) or nameof(ISettingsServiceContract.ProxySettings) ||
                 sender == NetworkStateService && e.PropertyName == nameof(INetworkStateServiceContract.InternetConnectionState))
        {
            _Logger.LogTrace("Update source availability changed");

            var isUpdateSourceChanged = !string.Equals(_LastUpdateSource, currentUpdateSource, StringComparison.InvariantCultureIgnoreCase);
            var isConnectionStateChanged = _LastUpdateInternetConnectionState != currentInternetConnectionState && currentInternetConnectionState == NetworkState.Connected && GetIsPathStartsWithHttp(currentUpdateSource);

            // The stored state is updated only when a refresh is started, so later events are
            // compared against the state at that refresh.
            if (isUpdateSourceChanged || isConnectionStateChanged)
            {
                _LastUpdateSource = currentUpdateSource;
                _LastUpdateInternetConnectionState = currentInternetConnectionState;
                await RefreshAsync(isUpdateSourceChanged, true).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// One-shot timer callback. The timer is disarmed while the refresh runs, so it cannot fire
    /// again meanwhile. Failures are logged rather than thrown, since this is async void. The
    /// finally block re-arms the timer with the current refresh rate, even when the rate check
    /// skipped the refresh.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private async void OnUpdateSourceRefreshTimerTriggered(object state)
    {
        if (UpdateSourceRefreshTimer == null)
            return;

        _Logger.LogTrace("Update source refresh timer triggered");

        try
        {
            // The null-conditional call covers disposal between the check above and this line.
            UpdateSourceRefreshTimer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            await RefreshAsync(false, true).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Update source refresh triggered by timer failed");
        }
        finally
        {
            try
            {
                // Disposal during the refresh either cleared the field, which makes this a no-op,
                // or disposed the timer, in which case Change throws and the catch ignores it.
                UpdateSourceRefreshTimer?.Change(TimeSpan.FromMinutes(SettingsService.UpdateSourceRefreshRate), Timeout.InfiniteTimeSpan);
            }
            catch (ObjectDisposedException)
            {
                // The service was disposed while the refresh ran, so there is nothing to re-arm.
            }
        }
    }

    private static bool GetIsPathStartsWithHttp(string path)
    {
        return path.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || path.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
    }

    #region Properties

    /// <summary>
    /// Stored as 1 or 0 through interlocked helpers. Every set raises PropertyChanged, even when
    /// the value stays the same.
    /// </summary>
    public bool IsRefreshing
    {
        get { return InterlockedHelpers.GetLongThreadSafe(ref _IsRefreshing) == 1; }
        set
        {
            InterlockedHelpers.ExchangeLongThreadSafe(ref _IsRefreshing, value ? 1 : 0);
            OnPropertyChanged(nameof(IsRefreshing));
        }
    }

    /// <summary>
    /// Public so callers can await the running refresh. The private setter rejects null, which
    /// keeps IsCompleted checks in RefreshAsync and the awaits in DisposeAsync working on a real
    /// task.
    /// </summary>
    public Task RefreshTask
    {
        get { return InterlockedHelpers.GetObjectThreadSafe(ref _RefreshTask); }
        private set
        {
            ArgumentNullException.ThrowIfNull(value);
            InterlockedHelpers.ExchangeObjectThreadSafe(ref _RefreshTask, value);
        }
    }

    /// <summary>
    /// Recomputed on every read from a copy of the list: true when any adapter reports running.
    /// Changes are announced through the adapters listener relay.
    /// </summary>
    public bool IsAdapterRunning => SoftwareList.ToArray().Any(software => software.SoftwareAdapter?.IsRunning == true);

    /// <summary>
    /// Both collections come from the root model, which is resolved on first access.
    /// </summary>
    public IReadOnlyObservableCollection<ISoftware> SoftwareList => RootModel.PublicSoftwareList;

    public IReadOnlyObservableCollection<IProjectFileAssociation> ProjectFileAssociationList => RootModel.ProjectFileAssociationList;

    /// <summary>
    /// Chained by the instance refresh and awaited by DisposeAsync; null is rejected like for
    /// RefreshTask.
    /// </summary>
    private Task SerializeTask
    {
        get { return InterlockedHelpers.GetObjectThreadSafe(ref _SerializeTask); }
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            InterlockedHelpers.ExchangeObjectThreadSafe(ref _SerializeTask, value);
        }
    }

    /// <summary>
    /// Null after DisposeAsync; all disposed checks read it through this property.
    /// </summary>
    private Timer UpdateSourceRefreshTimer
    {
        get { return InterlockedHelpers.GetObjectThreadSafe(ref _UpdateSourceRefreshTimer); }
        set { InterlockedHelpers.ExchangeObjectThreadSafe(ref _UpdateSourceRefreshTimer, value); }
    }

    /// <summary>
    /// The root model and the services below are resolved from the component model service on first
    /// access and cached in their fields; these properties do no locking.
    /// </summary>
    private IRootExternal RootModel => _RootModel ?? (_RootModel = _SimpleComponentModelService.GetExportedValue<IRootExternal>());

    private ISettingsServiceContract SettingsService => _SettingsService ?? (_SettingsService = _SimpleComponentModelService.GetExportedValue<ISettingsServiceContract>());

    private INetworkStateServiceExContract NetworkStateService => _NetworkStateService ?? (_NetworkStateService = _SimpleComponentModelService.GetExportedValue<INetworkStateServiceExContract>());

    private IEnvironmentServiceContract EnvironmentService => _EnvironmentService ?? (_EnvironmentService = _SimpleComponentModelService.GetExportedValue<IEnvironmentServiceContract>());

    private IDirectoryServiceContract DirectoryService => _DirectoryService ?? (_DirectoryService = _SimpleComponentModelService.GetExportedValue<IDirectoryServiceContract>());

    private IRegistryServiceContract RegistryService => _RegistryService ?? (_RegistryService = _SimpleComponentModelService.GetExportedValue<IRegistryServiceContract>());

    private ISoftwareSerializationServiceContract SoftwareSerializationService => _SoftwareSerializationService ??
                                                                                 (_SoftwareSerializationService = _SimpleComponentModelService.GetExportedValue<ISoftwareSerializationServiceContract>());

    #endregion
}
