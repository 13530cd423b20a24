/*
 * Wraps a licensing connector so every call runs one at a time, only after a connection exists,
 * and reports its outcome through error properties instead of exceptions. ConnectAsync builds the
 * connector on a background task, tries a cloud lease sync against the stored SCP configuration
 * file, and then completes a shared completion source. Every public operation goes through
 * SyncFuncCall. That helper waits for the completion source, then takes a one-slot semaphore, runs
 * the blocking connector call on the thread pool and stores the error message and code in
 * EvaluateException. On failure it returns a fallback value.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.Licensing.Data.Exceptions;
using Zenlelio.Licensing.Data.TransferObjects;
using Zenlelio.Licensing.Data.TransferObjects.V2;
using Zenlelio.Licensing.EnforcementNet;
using Zenlelio.Licensing.EnforcementNet.Exceptions;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi;

[Export(typeof(IThreadSafeSwlConnectorWrapper)), PartCreationPolicy(CreationPolicy.NonShared)]
internal class ThreadSafeSwlConnectorWrapper : IThreadSafeSwlConnectorWrapper, IAsyncDisposable
{
    /// <summary>
    /// Passed as the customer id when ConnectAsync has to create a new SCP configuration for this
    /// machine.
    /// </summary>
    private const string _DEFAULT_SCP_CONFIGURATION_CUSTOMER_ID = "";
    /// <summary>
    /// Looked up in the licensing data directory; ModifySCPConfigurationFile rewrites its
    /// YPSaddress attribute and CreateScpConfiguration is used when that fails.
    /// </summary>
    private const string _SCP_CONFIGURATION_FILENAME = "sntlcloudp_configuration_welviria.xml";
    /// <summary>
    /// These two segments are swapped for each other inside the YPS address, so the file points at
    /// the environment the connector was created for.
    /// </summary>
    private const string _SCP_CONFIGURATION_YPS_ADDRESS_PROD_PART = ".prod.";
    private const string _SCP_CONFIGURATION_YPS_ADDRESS_STAGE_PART = ".stage.";
    /// <summary>
    /// Error code stored by EvaluateException for any exception that is not a
    /// ZenlelioLicensingException.
    /// </summary>
    private const string _UNKNOWN_ERROR_CODE = "unknown";

    /// <summary>
    /// Supplies the stage key and the four license server strings merged by GetServers.
    /// </summary>
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IRegistryServiceContract _RegistryService;
    private readonly string _MachineName;
    private readonly IFileServiceContract _FileService;
    /// <summary>
    /// Nullable; GetSwlEnvironmentFromApplicationEnvironment treats null like any unlisted value
    /// and maps it to Staging.
    /// </summary>
    private readonly ApplicationEnvironment? _Environment;
    private readonly string _ZenlelioLicenseDataDirectory;

    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<ThreadSafeSwlConnectorWrapper> _Logger;
    /// <summary>
    /// One slot, so at most one connector call runs at a time; WaitForSemaphoreAsync takes it and
    /// ReleaseSemaphore gives it back.
    /// </summary>
    private readonly SemaphoreSlim _Semaphore = new(1, 1);
    /// <summary>
    /// Completed once a connector exists, by ConnectAsync or by the internal constructor. Every
    /// locked call awaits it first, so calls made before connecting queue up until then.
    /// </summary>
    private readonly TaskCompletionSource<bool> _ConnectTcs = new();
    /// <summary>
    /// Seeded by ConnectAsync and rewritten after each call made through
    /// SyncCloudServedLeaseDelayCall. It is used to space those calls at least 5500 ms apart.
    /// </summary>
    private DateTimeOffset? _LastSyncCloudServedLeaseTimestamp;
    /// <summary>
    /// Null until ConnectAsync succeeds, and reset to null by DisposeAsync.
    /// </summary>
    private ISwlConnector _SwlConnector;
    /// <summary>
    /// Backing fields are also written directly, by reference, when ModifySCPConfigurationFile
    /// reports a load or save error.
    /// </summary>
    private string? _LastCallErrorMessage;
    private string? _LastCallErrorCode;

    /// <summary>
    /// Raised on a thread pool task from OnRegisterDongle, with the CSV list and count given by the
    /// connector.
    /// </summary>
    public event IThreadSafeSwlConnectorWrapper.DongleChangeDelegate DongleChanged;

    [ImportingConstructor]
    public ThreadSafeSwlConnectorWrapper(
        [Import] ISettingsServiceContract settingsService,
        [Import] ICommandLineOptionsServiceContract commandLineOptionsService,
        [Import] IRegistryServiceContract registryService,
        [Import] IEnvironmentServiceContract environmentService,
        [Import] IFileServiceContract fileService,
        [Import] ILoggerFactory loggerFactory)
    {
        // Only stores dependencies; no connector is created here, so ConnectAsync must run before
        // any locked call can complete.
        _SettingsService = settingsService;
        _RegistryService = registryService;
        _FileService = fileService;
        _Environment = commandLineOptionsService.Environment;
        _MachineName = environmentService.MachineName;
        _ZenlelioLicenseDataDirectory = environmentService.ZenlelioLicenseDataDirectory;
        // The factory is kept as well, because ConnectAsync creates a separate logger for the
        // connector's native log callbacks from it.
        _Logger = new Logger<ThreadSafeSwlConnectorWrapper>(_LoggerFactory = loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Takes an existing connector, registers the dongle callback and completes the connection
    /// source at once, so locked calls run without ConnectAsync.
    /// </summary>
    internal ThreadSafeSwlConnectorWrapper(ISwlConnector swlConnector, ISettingsServiceContract settingsService,
        ICommandLineOptionsServiceContract commandLineOptionsService, IRegistryServiceContract registryService,
        IEnvironmentServiceContract environmentService, IFileServiceContract fileService, ILoggerFactory loggerFactory)
        : this(settingsService, commandLineOptionsService, registryService, environmentService, fileService, loggerFactory)
    {
        _SwlConnector = swlConnector;
        _SwlConnector.RegisterDongleAppCallback(OnRegisterDongle);
        _ConnectTcs.SetResult(true);
    }

    [ExcludeFromCodeCoverage]
    public Task ConnectAsync(DateTimeOffset? lastSyncCloudServedLeaseTimestamp = null)
    {
        // Once the connection has completed, later calls only return the finished task. While it
        // is still pending, each call starts a new connect attempt.
        if(_ConnectTcs.Task.Status != TaskStatus.RanToCompletion)
        {
            _LastSyncCloudServedLeaseTimestamp = lastSyncCloudServedLeaseTimestamp;
            LastCallErrorMessage = null;
            LastCallErrorCode = null;
            TaskFactory factory = new();
            // The work is started without awaiting it; callers observe completion only through the
            // returned completion source task.
            _ = factory.StartNew(() =>
            {
                _Logger.LogTrace("Connection to Zenlelio License Enforcement started...");
                Exception? ex = null;
                try
                {
                    // Staging is used only if the application environment maps to Staging and a
                    // non-blank stage key is configured; otherwise the connector is created for
                    // Production.
                    bool isStaging = GetSwlEnvironmentFromApplicationEnvironment(_Environment) == SwlEnvironment.Staging && !string.IsNullOrWhiteSpace(_SettingsService.LicenseEnforcementStageKey);

                    Logger<SwlConnector> swlLogger = new(_LoggerFactory);
                    // Forward the connector's native info, error and debug messages to a logger of
                    // their own at the matching level.
                    Zenlelio.Licensing.EnforcementNet.NativeLibrary.LogMessageDelegate logDelegate = message => swlLogger.LogInformation("{message}", message);
                    Zenlelio.Licensing.EnforcementNet.NativeLibrary.LogMessageDelegate errorDelegate = message => swlLogger.LogError("{message}", message);
                    Zenlelio.Licensing.EnforcementNet.NativeLibrary.LogMessageDelegate debugDelegate = message => swlLogger.LogDebug("{message}", message);
                    // The server list comes from GetServers, and the stage key is passed only in
                    // staging; production gets null.
                    SwlConnector newInstance = new(logDelegate, errorDelegate, debugDelegate, isStaging ? SwlEnvironment.Staging : SwlEnvironment.Production, GetServers(_SettingsService), isStaging ? _SettingsService.LicenseEnforcementStageKey : null);

                    _Logger.LogTrace("SwlConnector instance is created");

                    // The SCP sync needs the machine name to create a configuration, so with a
                    // blank name the whole sync step is skipped.
                    if(!string.IsNullOrWhiteSpace(_MachineName))
                    {
                        _Logger.LogTrace("Try to sync with the Cloud Server with existing SCP configuration");
                        Exception? syncEx = null;
                        try
                        {
                            string scpFilePath = Path.Combine(_ZenlelioLicenseDataDirectory, _SCP_CONFIGURATION_FILENAME);
                            // Short-circuits: if the file is missing, unreadable, has no YPS
                            // address or cannot be saved, the sync is not tried and the fallback
                            // path runs. The first sync's exception is discarded.
                            if(!ModifySCPConfigurationFile(scpFilePath, isStaging, _FileService, _Logger, ref _LastCallErrorMessage) || !TryToSyncCloudServedLeaseLicenses(newInstance, out _))
                            {
                                _Logger.LogTrace("Sync with the Cloud Server SCP was not successful, create new SCP configuration for {machineName}", _MachineName);
                                // Recovery path: write a fresh configuration for this machine,
                                // point it at the right environment again, then retry the sync
                                // once; only this retry's exception is kept.
                                newInstance.CreateScpConfiguration(_DEFAULT_SCP_CONFIGURATION_CUSTOMER_ID, _MachineName);
                                _ = ModifySCPConfigurationFile(scpFilePath, isStaging, _FileService, _Logger, ref _LastCallErrorMessage);
                                _Logger.LogTrace("Try to sync again with the Cloud Server");
                                _ = TryToSyncCloudServedLeaseLicenses(newInstance, out syncEx);
                            }
                        }
                        catch(AggregateException aggregateEx)
                        {
                            // Unwraps blocking-call wrappers so the logged and evaluated exception
                            // is the underlying one.
                            syncEx = aggregateEx.InnerException ?? aggregateEx;
                        }
                        catch(Exception genericEx)
                        {
                            syncEx = genericEx;
                        }

                        if(syncEx != null)
                        {
                            _Logger.LogWarning(syncEx, "Unable to sync lease licenses");
                        }

                        // A sync failure is recorded in the error properties but does not stop the
                        // connection.
                        EvaluateException(syncEx);
                    }

                    // Assigned only after the sync attempt and before the source completes, so
                    // queued calls released by SetResult see the new connector.
                    _SwlConnector = newInstance;
                    _Logger.LogTrace("Register DongleApp callback");
                    _SwlConnector.RegisterDongleAppCallback(OnRegisterDongle);
                    _Logger.LogTrace("Connection to Zenlelio License Enforcement finished");
                    _ConnectTcs.SetResult(true);
                }
                catch(AggregateException aggregateEx)
                {
                    // If anything above throws, SetResult is never reached and the returned task
                    // stays pending until a later ConnectAsync succeeds.
                    ex = aggregateEx.InnerException ?? aggregateEx;
                }
                catch(Exception genericEx)
                {
                    ex = genericEx;
                }

                if(ex != null)
                {
                    _Logger.LogError(ex, "Error during LE Connect");
                }

                // On success ex is null, so this clears the error properties, including any set by
                // the sync step above.
                EvaluateException(ex);
            });
        }
        return _ConnectTcs.Task;
    }

    /// <summary>
    /// Does nothing unless connected. Taking the semaphore first makes disposal wait for any
    /// running call to finish before the connector is shut down.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if(_ConnectTcs.Task.Status == TaskStatus.RanToCompletion)
        {
            _Logger.LogTrace("Starting disposing");
            await WaitForSemaphoreAsync().ConfigureAwait(false);

            Exception? exception = null;
            if(_SwlConnector != null)
            {
                try
                {
                    // Shutdown runs before Dispose, both on the thread pool; a failure of either
                    // is logged and stored in the error properties rather than thrown.
                    await Task.Factory.StartNew(() =>
                    {
                        _SwlConnector.Shutdown();
                        _SwlConnector.Dispose();
                    }).ConfigureAwait(false);
                }
                catch(AggregateException aggregateEx)
                {
                    exception = aggregateEx.InnerException ?? aggregateEx;
                }
                catch(Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    if(exception != null)
                    {
                        _Logger.LogError(exception, "Failed to Shutdown and Dispose SwlConnector");
                    }
                    EvaluateException(exception);
                    // Cleared even when shutdown failed, so the instance no longer holds the
                    // connector.
                    _SwlConnector = null;
                }
            }
            ReleaseSemaphore();
            _Logger.LogTrace("Finished disposing");
        }
    }

    /// <summary>
    /// Needs no connector or lock: it only reads the registry, under LocalMachine and then
    /// CurrentUser, and returns true if either holds the InitPersistence value.
    /// </summary>
    public bool CheckPersistenceKey()
    {
        LastCallErrorMessage = null;
        LastCallErrorCode = null;
        _Logger.LogTrace("Starting PersistenceKey check");
        bool isInitialized = _RegistryService.LocalMachine.GetValue(@"Software\Zenlelio\SWL", "InitPersistence") != null ||
                                     _RegistryService.CurrentUser.GetValue(@"Software\Zenlelio\SWL", "InitPersistence") != null;
        _Logger.LogTrace("Finished PersistenceKey check");

        return isInitialized;
    }

    public async Task CreatePersistenceAsync()
    {
        _Logger.LogTrace("Starting CreatePersistenceAsync");
        // Failures are not thrown; callers must read LastCallErrorMessage and LastCallErrorCode
        // afterwards.
        await SyncFuncCall(() => Task.Factory.StartNew(() => _SwlConnector.CreatePersistence())).ConfigureAwait(false);
        _Logger.LogTrace("Finished CreatePersistenceAsync");
    }

    public async Task<(IReadOnlyList<IThreadSafeSwlConnectorWrapper.ActivatableItem> ActivatableItems,
        IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem> InvalidItems)>
        GetActivatableItemsAsync(IReadOnlyList<string> itemIds, string deviceName = "",
            bool includeFnpTrustedStorage = false, bool includeLease = false)
    {
        // The connector returns a task, which is blocked on inside the thread pool task. Its
        // AggregateException therefore reaches SyncFuncCall, which unwraps it.
        var ret = await SyncFuncCall(async () =>
        {
            GetActivatableItemsResponse? response = await Task.Factory.StartNew(() =>
                _SwlConnector
                    .GetActivatableItems(itemIds.ToList(), deviceName, includeFnpTrustedStorage, includeLease).Result)
                .ConfigureAwait(false);
            // Null entries in the response are mapped to default and then dropped; a null response
            // or list yields an empty array.
            return (
                response?.ActivatableItems?
                    .Select(item => item is null
                        ? default
                        : new IThreadSafeSwlConnectorWrapper.ActivatableItem(item.ProductKey, item.EntitlementId,
                            item.ProductName, item.ProductVersion, item.IsFloating, item.LicenseMode,
                            ToLockCriteria(item.LicenseBindings))).Where(item => item != default)
                    .ToArray() ?? [],
                response?.InvalidActivatableItems?.Select(item => item is null
                    ? default
                    : new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ItemId, item.Reason))
                    .Where(item => item != default)
                    .ToArray() ?? []);
        }, (null, null)).ConfigureAwait(false);

        return (ret.Result.Item1, ret.Result.Item2);
    }

    public async Task<IReadOnlyList<IThreadSafeSwlConnectorWrapper.IFeature>> GetAllFeatureListAsync()
    {
        var ret = await SyncFuncCall(async () =>
        {
            // Any null feature list from the connector is turned into an empty array.
            var featureList = await Task.Factory.StartNew(() => _SwlConnector.GetAllFeatureList()).ConfigureAwait(false);
            return featureList?
                           .Select(item => item is null ? default : new Feature(item))
                           .Where(item => item != default!)
                           .ToArray() ??
                   [];
        }, []).ConfigureAwait(false);

        var fallback = ret.Result;

        // A failed feature list request may still carry a list; in that case it is returned
        // instead of the empty fallback, while the error properties still show the failure.
        if(ret.Exception is ZenlelioLicensingFeatureListRequestException { FeatureList: not null } ex)
        {
            fallback = ex.FeatureList.Select(item => item is null ? default : new Feature(item))
                .Where(item => item != default!)
                .ToArray();
        }

        return fallback;
    }

    public async Task<(IReadOnlyList<IThreadSafeSwlConnectorWrapper.LicenseFile> Activated,
        IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem> Invalid)> ActivateAsync(
        IReadOnlyDictionary<string, int> itemIdsWithQuantity, LicenseLockCriteria lockCriteria,
        string customDongleValue = "", string fnpTrustedStorageRequest = "")
    {
        var ret = await SyncFuncCall(async () =>
        {
            // The quantities are copied to a new dictionary and the lock criteria converted with
            // ToLockCriterion before the blocking call.
            ActivationResponseV2? response = await Task.Factory
                .StartNew(() => _SwlConnector.Activate(itemIdsWithQuantity.ToDictionary(), ToLockCriterion(lockCriteria),
                    customDongleValue, fnpTrustedStorageRequest).Result).ConfigureAwait(false);

            return (
                response?.Licenses.Select(lf => lf is null
                        ? default
                        : new IThreadSafeSwlConnectorWrapper.LicenseFile(lf.DeviceId, lf.Extension, lf.LicenseString, lf.FileName,
                            lf.Items.Select(item => item is null
                                ? default
                                : new IThreadSafeSwlConnectorWrapper.LicenseFileDetails(item.EntitlementId, item.ProductKeyId, item.ActivationId, item.ProductName, item.ProductVersion)).ToArray()))
                    .Where(lf => lf != default)
                    .ToArray() ?? [],
                response?.InvalidItems?.Select(item => item is null
                        ? default
                        : new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ItemId, item.Reason))
                    .Where(item => item != default)
                    .ToArray() ?? []
            );
        }, ([], [])).ConfigureAwait(false);
        return (ret.Result.Item1, ret.Result.Item2);
    }

    public async Task<string> GetActivationRequestFileContentAsync(IReadOnlyDictionary<string, int> itemIdsWithQuantity,
        LicenseLockCriteria lockCriteria, string customDongleValue = "", string fnpTrustedStorageRequest = "")
    {
        // Returns null when the call fails; the error properties then hold the reason.
        return (await SyncFuncCall(async () => await Task.Factory.StartNew(() => _SwlConnector.GetActivationRequestFileContent(itemIdsWithQuantity.ToDictionary(), ToLockCriterion(lockCriteria), customDongleValue, fnpTrustedStorageRequest)).ConfigureAwait(false), null).ConfigureAwait(false))
            .Result;
    }

    public async Task<(IReadOnlyList<IThreadSafeSwlConnectorWrapper.LicenseFile> ProcessedFiles,
        IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem> InvalidItems)> ProcessActivationFileAsync(string fileName)
    {
        var ret = await SyncFuncCall(async () =>
        {
            // The same response mapping as ActivateAsync, but from a file path; the connector call
            // here returns its response directly.
            ActivationResponseV2? response = await Task.Factory.StartNew(() => _SwlConnector.ProcessActivationFile(fileName)).ConfigureAwait(false);
            return (
                response?.Licenses.Select(lf => lf is null
                            ? default
                            : new IThreadSafeSwlConnectorWrapper.LicenseFile(lf.DeviceId, lf.Extension, lf.LicenseString, lf.FileName,
                                lf.Items.Select(item => item is null
                                    ? default
                                    : new IThreadSafeSwlConnectorWrapper.LicenseFileDetails(item.EntitlementId, item.ProductKeyId, item.ActivationId, item.ProductName, item.ProductVersion)).ToArray()))
                        .Where(lf => lf != default)
                        .ToArray() ?? [],
                response?.InvalidItems?.Select(item => item is null
                        ? default
                        : new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ItemId, item.Reason))
                    .Where(item => item != default)
                    .ToArray() ?? []
            );
        }, ([], [])).ConfigureAwait(false);
        return (ret.Result.Item1, ret.Result.Item2);
    }

    public async Task<(string permissionTicket, string permissionTicketData, IReadOnlyList<string> permissionTicketList)> RequestPermissionTicketAsync(string activationId)
    {
        var ret = await SyncFuncCall(async () =>
        {
            PermissionTicketResponse? response = await Task.Factory
                .StartNew(() => _SwlConnector.RequestPermissionTicket(activationId).Result).ConfigureAwait(false);
            // Any null response gives three null values, the same as the fallback on failure.
            return (response?.Item, response?.Data, response?.DataList);
        }, (null, null, null)).ConfigureAwait(false);
        return (ret.Result.Item1, ret.Result.Item2, ret.Result.Item3);
    }

    public async Task OfflineInstallLicenseStringAsync(bool networkLic, string activatedLicenseString)
    {
        await SyncFuncCall(() => Task.Factory.StartNew(
            () => _SwlConnector.OfflineInstallLicenseString(networkLic, activatedLicenseString))).ConfigureAwait(false);
    }

    public async Task<string> OfflineRevocateOneStepAsync(bool networkLic,
        string activationId)
    {
        // Returns null on failure.
        return (await SyncFuncCall(async () =>
            await Task.Factory.StartNew(() => _SwlConnector
                .OfflineRevocateOneStep(networkLic, activationId)).ConfigureAwait(false), null).ConfigureAwait(false)).Result;
    }

    public async Task<(string version, string productKey, string revokeProof, IReadOnlyList<string> revokeProofs)>
        OfflineRevocateAsync(bool networkLic, string permissionTicket, string activationId)
    {
        var ret = await SyncFuncCall(async () =>
        {
            var revokeProofResponse =
                await Task.Factory.StartNew(() =>
                        _SwlConnector.OfflineRevocate(networkLic, permissionTicket, activationId))
                    .ConfigureAwait(false);

            // A blank response is treated as no proof, and nothing is deserialized.
            if(string.IsNullOrWhiteSpace(revokeProofResponse))
            {
                return (null, null, null, []);
            }

            // The response is JSON parsed with Newtonsoft into a RevocationProofItem; a missing
            // Revocation section gives null proofs.
            RevocationProofItem? response = Newtonsoft.Json.JsonConvert.DeserializeObject<RevocationProofItem>(revokeProofResponse);
            return (response.Version, response.ProductKey, response.Revocation?.RevokeProof, response.Revocation?.RevokeProofs?.RevokeProof);
        }, (null, null, null, [])).ConfigureAwait(false);
        return (ret.Result.Item1, ret.Result.Item2, ret.Result.Item3, ret.Result.Item4);
    }

    public async Task<(string version, string productKey, string revokeProof, IReadOnlyList<string> revokeProofs)>
        OfflineRevocateAsync(bool networkLic, IReadOnlyList<string> permissionTickets, string activationId)
    {
        var ret = await SyncFuncCall(async () =>
        {
            // Same as the single-ticket overload, except that the ticket list is copied and passed
            // to the connector's list overload.
            string? revokeProofResponse =
                await Task.Factory.StartNew(() =>
                        _SwlConnector.OfflineRevocate(networkLic, permissionTickets.ToList(), activationId))
                    .ConfigureAwait(false);

            if(string.IsNullOrWhiteSpace(revokeProofResponse))
            {
                return (null, null, null, []);
            }

            RevocationProofItem? response = Newtonsoft.Json.JsonConvert.DeserializeObject<RevocationProofItem>(revokeProofResponse);
            return (response.Version, response.ProductKey, response.Revocation?.RevokeProof, response.Revocation?.RevokeProofs?.RevokeProof);
        }, (null, null, null, [])).ConfigureAwait(false);

        return (ret.Result.Item1, ret.Result.Item2, ret.Result.Item3, ret.Result.Item4);
    }

    public async Task SubmitRevocationProofAsync(string activationId, string version, string productKey,
        string revokeProof, IReadOnlyList<string> revokeProofs)
    {
        // A null list yields no RevokeProofs section, while the single proof is always set. Wait()
        // blocks on the connector's task inside the pool task.
        await SyncFuncCall(() => Task.Factory.StartNew(() => { _SwlConnector.SubmitRevocationProof(activationId, new RevocationProofItem { Version = version, ProductKey = productKey, Revocation = new RevocationProof { RevokeProof = revokeProof, RevokeProofs = revokeProofs == null ? null : new RevokeProofs { RevokeProof = revokeProofs.ToList() } } }).Wait(); })).ConfigureAwait(false);
    }

    public async Task<(IReadOnlyList<string> FingerprintItemIds,
        IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem> InvalidItems, string CustomerId,
        IReadOnlyList<(string Name, string Version, string ProductKeyId)> Features)> AssignFingerprintAsync(
        IReadOnlyList<string> itemIds)
    {
        var ret = await SyncFuncCall(async () =>
        {
            // Goes through the lease delay while holding the semaphore, so other calls queue for
            // up to 5500 ms behind it.
            AssociateFingerprintResponse_V3_0? response = await SyncCloudServedLeaseDelayCall(() => Task.Factory.StartNew(() => _SwlConnector.AssignFingerprint(itemIds.ToList()).Result)).ConfigureAwait(false);
            // The first tuple element is filled from the response's InvalidItemIds, with null ids
            // removed.
            string[] fingerprintItemIds = response?.InvalidItemIds?.Where(item => item is not null).ToArray();

            // On failure this returns empty lists and a null customer id.
            return (fingerprintItemIds ?? [],
                response?.InvalidItems?.Select(item => item is null
                    ? default
                    : new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ItemId, item.Reason))
                    .Where(item => item != default)
                    .ToArray() ?? [],
                response?.CustomerId,
                response?.Features?.Select(f => (f.Name, f.Version, f.ProductKeyId)).ToArray() ?? []);
        }, ([], [], null, [])).ConfigureAwait(false);

        return (ret.Result.Item1, ret.Result.Item2, ret.Result.Item3, ret.Result.Item4);
    }

    public async Task<(IReadOnlyList<string> FingerprintItemIds,
        IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem> InvalidItems)> DeassignFingerprintAsync(
        IReadOnlyList<string> itemIds)
    {
        var ret = await SyncFuncCall(async () =>
        {
            // Also spaced by SyncCloudServedLeaseDelayCall, which updates the shared lease
            // timestamp after the call.
            DeassignFingerprintResponse? response = await SyncCloudServedLeaseDelayCall(() => Task.Factory.StartNew(() => _SwlConnector.DeassignFingerprint(itemIds.ToList()).Result)).ConfigureAwait(false);
            string[] fingerprintItemIds = response?.InvalidItemIds?.Where(item => item is not null).ToArray();

            return (
                fingerprintItemIds ?? [],
                response?.InvalidItems?.Select(item => item is null
                        ? default
                        : new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ItemId, item.Reason))
                    .Where(item => item != default)
                    .ToArray() ?? []);
        }, ([], [])).ConfigureAwait(false);

        return (ret.Result.Item1, ret.Result.Item2);
    }

    public async Task AddCustomDeviceAsync(string customDeviceId)
    {
        await SyncFuncCall(() => Task.Factory.StartNew(() => _SwlConnector.AddCustomDevice(customDeviceId))).ConfigureAwait(false);
    }

    public async Task RemoveCustomDeviceAsync(string customDeviceId)
    {
        await SyncFuncCall(() => Task.Factory.StartNew(() => _SwlConnector.RemoveCustomDevice(customDeviceId))).ConfigureAwait(false);
    }

    public async Task<IReadOnlyList<string>> GetCustomDeviceListAsync()
    {
        // Returns an empty list on failure.
        return (await SyncFuncCall(async () => await Task.Factory.StartNew(() => _SwlConnector.GetCustomDeviceList()).ConfigureAwait(false), []).ConfigureAwait(false)).Result;
    }

    public async Task<bool> GetIsOnlineAsync()
    {
        // Reads the connector's task-valued IsOnline property by blocking; false on failure.
        return (await SyncFuncCall(async () => await Task.Factory.StartNew(() => _SwlConnector.IsOnline.Result).ConfigureAwait(false), false).ConfigureAwait(false)).Result;
    }

    public string LastCallErrorMessage
    {
        get => _LastCallErrorMessage;
        private set => _LastCallErrorMessage = value;
    }

    public string LastCallErrorCode
    {
        get => _LastCallErrorCode;
        private set => _LastCallErrorCode = value;
    }

    [ExcludeFromCodeCoverage]
    public DateTimeOffset? LastSyncCloudServedLeaseTimestamp => _LastSyncCloudServedLeaseTimestamp;

    /// <summary>
    /// Handlers run on a thread pool task, so the connector's callback returns without waiting for
    /// subscribers. The event is read again there, since subscribers may have left meanwhile.
    /// </summary>
    private void OnRegisterDongle(string csvList, int count)
    {
        if(DongleChanged != null)
        {
            _ = Task.Factory.StartNew(() => { DongleChanged?.Invoke(csvList, count); });
        }
    }

    /// <summary>
    /// Every locked call and each connect attempt ends here. Null clears both properties; a
    /// licensing exception keeps its own error code, and any other gets "unknown". The method name
    /// is logged with the error.
    /// </summary>
    private void EvaluateException(Exception? e,[CallerMemberName]string? methodName =null)
    {
        switch(e)
        {
            case null:
                LastCallErrorMessage = null;
                LastCallErrorCode = null;
                break;
            case ZenlelioLicensingException ex:
                _Logger.LogError(ex, "Unexpected error happened during execution of {methodName}", methodName);
                LastCallErrorMessage = ex.Message;
                LastCallErrorCode = ex.ErrorCode;
                break;
            default:
                _Logger.LogError(e, "Unexpected error happened during execution of {methodName}", methodName);
                LastCallErrorMessage = e.Message;
                LastCallErrorCode = _UNKNOWN_ERROR_CODE;
                break;
        }
    }

    /// <summary>
    /// Never throws: on any failure it returns the fallback together with the exception. For
    /// example, a connector task faulting with a licensing exception arrives as an
    /// AggregateException, is unwrapped to the inner exception, and its ErrorCode becomes
    /// LastCallErrorCode.
    /// </summary>
    private async Task<(T Result, Exception? Exception)> SyncFuncCall<T>(Func<Task<T>> func, T fallbackResult,
        [CallerMemberName] string? methodName = null)
    {
        var ret = (fallbackResult, (Exception?)null);
        try
        {
            await WaitForSemaphoreAsync().ConfigureAwait(false);
            var funcResult = await func.Invoke().ConfigureAwait(false);
            ret = (funcResult, null);
        }
        catch(AggregateException aggregateEx)
        {
            ret = (fallbackResult, aggregateEx.InnerException ?? aggregateEx);
        }
        catch(Exception ex)
        {
            ret = (fallbackResult, ex);
        }
        finally
        {
            // Runs for success too, so each call overwrites the error state left by the previous
            // one.
            EvaluateException(ret.Item2, methodName);
            ReleaseSemaphore();
        }
        return ret;
    }

    /// <summary>
    /// Same flow as the generic overload, for calls that produce no result.
    /// </summary>
    private async Task SyncFuncCall(Func<Task> func, [CallerMemberName] string? methodName = null)
    {
        var ret = (Exception?)null;
        try
        {
            await WaitForSemaphoreAsync().ConfigureAwait(false);
            await func.Invoke().ConfigureAwait(false);
        }
        catch(AggregateException aggregateEx)
        {
            ret = aggregateEx.InnerException ?? aggregateEx;
        }
        catch(Exception ex)
        {
            ret = ex;
        }
        finally
        {
            EvaluateException(ret, methodName);
            ReleaseSemaphore();
        }
    }

    [ExcludeFromCodeCoverage]
    private async Task<T> SyncCloudServedLeaseDelayCall<T>(Func<Task<T>> func)
    {
        // Example: if the last sync was 2000 ms ago, elapsed is 2000 ms and the delay is 3500 ms.
        // With no timestamp yet, elapsed equals the minimum and no delay happens.
        var minDelayToPreventLeaseErrorMilliseconds = TimeSpan.FromMilliseconds(5500);
        var elapsed = _LastSyncCloudServedLeaseTimestamp.HasValue
            ? DateTimeOffset.UtcNow - _LastSyncCloudServedLeaseTimestamp.Value
            : minDelayToPreventLeaseErrorMilliseconds;

        if(elapsed < minDelayToPreventLeaseErrorMilliseconds)
        {
            await Task.Delay((int)(minDelayToPreventLeaseErrorMilliseconds - elapsed).TotalMilliseconds).ConfigureAwait(false);
        }
        var result = await func.Invoke().ConfigureAwait(false);
        // Only reached when the call succeeds; a thrown exception leaves the timestamp unchanged.
        _LastSyncCloudServedLeaseTimestamp = DateTimeOffset.UtcNow;
        return result;
    }

    private async Task WaitForSemaphoreAsync()
    {
        // Order matters: waiting for the connection before the semaphore keeps callers from
        // holding the slot while connecting is still pending.
        await _ConnectTcs.Task.ConfigureAwait(false);
        await _Semaphore.WaitAsync().ConfigureAwait(false);
    }

    private void ReleaseSemaphore()
    {
        // Releases only after connection, since before that WaitForSemaphoreAsync cannot yet have
        // acquired the semaphore.
        if(_ConnectTcs.Task.Status == TaskStatus.RanToCompletion)
        {
            _Semaphore.Release();
        }
    }

    /// <summary>
    /// Only Machine maps to Machine; every other value, including Undefined and None, becomes
    /// Fingerprint.
    /// </summary>
    private static LockingCriterion ToLockCriterion(LicenseLockCriteria value)
        => value == LicenseLockCriteria.Machine ? LockingCriterion.Machine : LockingCriterion.Fingerprint;

    /// <summary>
    /// Only the first binding is parsed, without regard to case. For example, ["hardware",
    /// "fingerprint"] yields Machine. A null, empty or unparsable list gives Undefined, and any
    /// parsed binding other than the three listed gives None.
    /// </summary>
    private static LicenseLockCriteria ToLockCriteria(IReadOnlyList<string> criteriaList)
    {
        if(criteriaList is not null && criteriaList.Count > 0 && Enum.TryParse<ActivatableItem.LicenseBinding>(criteriaList.First(), true, out var licenseBinding))
        {
            return licenseBinding switch
            {
                ActivatableItem.LicenseBinding.Undefined => LicenseLockCriteria.Undefined,
                ActivatableItem.LicenseBinding.Hardware => LicenseLockCriteria.Machine,
                ActivatableItem.LicenseBinding.Fingerprint => LicenseLockCriteria.Fingerprint,
                _ => LicenseLockCriteria.None
            };
        }
        return LicenseLockCriteria.Undefined;
    }

    [ExcludeFromCodeCoverage]
    internal static SwlEnvironment GetSwlEnvironmentFromApplicationEnvironment(ApplicationEnvironment? environment)
    {
        // Only Production maps to Production; Development, Staging, null and any other value map
        // to Staging.
        return environment switch
        {
            ApplicationEnvironment.Development => SwlEnvironment.Staging,
            ApplicationEnvironment.Staging => SwlEnvironment.Staging,
            ApplicationEnvironment.Production => SwlEnvironment.Production,
            _ => SwlEnvironment.Staging
        };
    }

    [ExcludeFromCodeCoverage]
    internal static string GetServers(ISettingsServiceContract settingsService)
    {
        // The four settings are merged in this order, and blank ones are skipped.
        string[] mergedServerDescriptions =
        [
            settingsService.ThalesLicenseServerLocalMachine,
            settingsService.ThalesLicenseServerDistributedLocalMachine,
            settingsService.ThalesLicenseServerCurrentUser,
            settingsService.ThalesLicenseServerDistributedCurrentUser
        ];
        var serverDescriptions = new List<string>();

        foreach(string serverDefinition in mergedServerDescriptions.Where(server => !string.IsNullOrEmpty(server)))
        {
            // Each setting may hold several servers separated by semicolons; every entry is
            // trimmed.
            serverDescriptions.AddRange(serverDefinition.Split(';').Select(s => s.Trim()));
        }

        // Example: "a; b" and "b;c" give a, b, b, c, which becomes a, b, c, and after adding
        // no-net the result is "a;b;c;no-net". Duplicates keep their first position.
        serverDescriptions = serverDescriptions.Distinct().ToList();

        if(!serverDescriptions.Contains("no-net"))
        {
            serverDescriptions.Add("no-net");
        }

        return string.Join(';', serverDescriptions);
    }

    [ExcludeFromCodeCoverage]
    private bool TryToSyncCloudServedLeaseLicenses(ISwlConnector swlConnector, out Exception? exception)
    {
        exception = null;

        try
        {
            // Blocks on the delayed call, so the lease spacing also applies during ConnectAsync
            // and the timestamp is updated after a successful sync.
            _ = SyncCloudServedLeaseDelayCall(() =>
            {
                swlConnector.SyncCloudServedLease();
                return Task.FromResult(true);
            }).Result;
        }
        catch(Exception ex)
        {
            exception = ex;
        }

        return exception == null;
    }

    /// <summary>
    /// Returns true only if the file exists, its YPS address is non-blank, and it either already
    /// matches the environment or was rewritten. Load and save errors are logged, copied to the
    /// referenced message, and give false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static bool ModifySCPConfigurationFile(string filePath, bool isStaging, IFileServiceContract fileService,
        ILogger logger, ref string lastCallErrorMessage)
    {
        bool ret = false;

        if(fileService.Exists(filePath))
        {
            logger.LogTrace("Started modification of SCP configuration");
            XmlDocument doc = new();
            XmlAttribute ypsAddressValue = null;
            using(StreamReader streamReader = fileService.OpenText(filePath))
            {
                try
                {
                    doc.Load(streamReader);
                    // Reads the value attribute of the YPSaddress element; a parse failure leaves
                    // it null, so the method returns false.
                    ypsAddressValue = doc.SelectSingleNode("/Configuration/YPSaddress")?.Attributes?["value"];
                }
                catch(Exception ex)
                {
                    logger.LogError(ex, "Failed to load and modify SCP configuration document");
                    lastCallErrorMessage = ex.Message;
                }
            }

            if(ypsAddressValue != null && !string.IsNullOrWhiteSpace(ypsAddressValue.Value))
            {
                // Example: in staging an address containing ".prod." becomes ".stage."; in
                // production the reverse. The match ignores case.
                var updatedYpsAddressValue = ypsAddressValue.Value.Replace(
                    isStaging ? _SCP_CONFIGURATION_YPS_ADDRESS_PROD_PART : _SCP_CONFIGURATION_YPS_ADDRESS_STAGE_PART,
                    isStaging ? _SCP_CONFIGURATION_YPS_ADDRESS_STAGE_PART : _SCP_CONFIGURATION_YPS_ADDRESS_PROD_PART,
                    StringComparison.InvariantCultureIgnoreCase);

                // The file is only rewritten when the replacement changed something; an address
                // already pointing at the right environment counts as success.
                if(!string.Equals(ypsAddressValue.Value, updatedYpsAddressValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    ypsAddressValue.Value = updatedYpsAddressValue;

                    try
                    {
                        using StreamWriter stream = fileService.CreateText(filePath);
                        using XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings
                        {
                            Async = false,
                            Indent = true,
                            OmitXmlDeclaration = true,
                            IndentChars = "    ",
                            NewLineChars = "\n",
                            NewLineHandling = NewLineHandling.Replace,
                            NewLineOnAttributes = false,
                        });
                        doc.Save(w);
                        stream.Flush();
                        ret = true;
                    }
                    catch(Exception ex)
                    {
                        logger.LogError(ex, "Failed to save modified SCP configuration document");
                        lastCallErrorMessage = ex.Message;
                    }
                }
                else
                {
                    ret = true;
                }
            }

            logger.LogTrace("Finished modification of SCP configuration");
        }

        return ret;
    }

    /// <summary>
    /// Exposes the connector's feature object through the wrapper's interface by forwarding each
    /// property; start and expiry dates map from the source's Startdate and Expirydate.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private record Feature(IFeature Src) : IThreadSafeSwlConnectorWrapper.IFeature
    {
        public string Name => Src.Name;

        public string Version => Src.Version;

        public string StartDate => Src.Startdate;

        public string ExpiryDate => Src.Expirydate;

        public string Source => Src.Source;

        public string LicenseMode => Src.LicenseMode;

        public int Consumed => Src.Consumed;

        public int NumLicenses => Src.NumLicenses;

        public string FeatureDisplayName => Src.FeatureDisplayName;

        public string ProductName => Src.ProductName;

        public string ProductVersion => Src.ProductVersion;

        public string ProductKey => Src.ProductKey;

        public string ActivationId => Src.ActivationId;

        public string LockCriteria => Src.LockCriteria;

        public string EntitlementId => Src.EntitlementId;

        public bool IsActive => Src.IsActive;
    }
}
