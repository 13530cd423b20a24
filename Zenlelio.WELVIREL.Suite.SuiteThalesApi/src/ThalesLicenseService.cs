/*
 * Runs Thales licensing through one shared connector wrapper, which is created on first use and
 * stored in a task completion source so that callers await the same connection. Listing products,
 * resolving ids, activation, import, export and revocation all go through that wrapper, mostly by
 * handing it to helper classes. Features read from the wrapper are cached and grouped into
 * products. A snapshot of them, taken before activation or import, is stored with the resulting
 * customer data so a later preserve call can find the new products. Proxy changes, feature
 * refreshes and explicit ReconnectAsync calls drop the wrapper, so the next request reconnects.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using VelvoTro.TelemetryNetCommon;

using IFileServiceContract = Zenlelio.WELVIREL.Suite.Common.Services.IFileServiceContract;
using ISimpleComponentModelServiceContract = Zenlelio.WELVIREL.Suite.Common.Services.ISimpleComponentModelServiceContract;
using ISuiteDialogServiceContract = Zenlelio.WELVIREL.Suite.Common.Services.ISuiteDialogServiceContract;
using LoggerExtensions = Zenlelio.WELVIREL.Suite.Common.Helpers.LoggerExtensions;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi;

[Export(typeof(IThalesLicenseServiceContract))]
internal partial class ThalesLicenseService : NotifyPropertyChanged, IThalesLicenseServiceContract
{
    /// <summary>
    /// Separators accepted in the comma- or semicolon-delimited dongle list that the connector
    /// passes to OnDonglesChanged.
    /// </summary>
    private static readonly char[] _DongleSeparators = [',', ';'];

    private readonly IFileServiceContract _FileService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly Zenlelio.WELVIREL.Suite.Common.TelemetryLogger<ThalesLicenseService> _TelemetryLogger;
    private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly ISuiteDialogServiceContract _DialogService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<ThalesLicenseService> _Logger;

    /// <summary>
    /// Null means no connection exists yet. GetSwlConnectorWrapperAsync sets it before connecting
    /// and completes it once connected, and ReconnectAsync clears it. Access goes through the
    /// SwlConnectorWrapperTcs property.
    /// </summary>
    private TaskCompletionSource<IThreadSafeSwlConnectorWrapper>? _SwlConnectorWrapperTcs;
    /// <summary>
    /// Carries the disposed wrapper's last cloud lease sync time across a reconnect into the next
    /// ConnectAsync call. It is cleared right after that call, and its absence marks a first
    /// connection.
    /// </summary>
    private DateTimeOffset? _SwlConnectorLastSyncCloudServedLeaseTimestamp;
    /// <summary>
    /// Pairs the feature snapshot taken before an activation or import with the customer data it
    /// produced. PreserveActivatedInformationAsync reads and clears it.
    /// </summary>
    private ActivationInformationCache? _ActivationInformationCache;
    /// <summary>
    /// Last feature list read by GetFeaturesAsync, with each feature's active flag. It stays null
    /// until the first successful read.
    /// </summary>
    private List<(IThreadSafeSwlConnectorWrapper.IFeature Feature, bool IsActive)>? _Features;
    private IReadOnlyList<string> _Dongles = [];
    /// <summary>
    /// Custom devices added through AddCustomDeviceAsync. They are kept even while disconnected so
    /// GetSwlConnectorWrapperAsync can push them to a new connection.
    /// </summary>
    private IReadOnlyList<string> _WibuDongles = [];
    /// <summary>
    /// Dongles reported by the connector's DongleChanged event, stored sorted so OnDonglesChanged
    /// can compare them with a new report.
    /// </summary>
    private IReadOnlyList<string> _ThalesDongles = [];
    /// <summary>
    /// Most recent feature refresh started by GetProductsAsync. It starts as a completed task so
    /// the first call always refreshes.
    /// </summary>
    private Task _GetFeaturesTask = Task.CompletedTask;

    /// <summary>
    /// Constructor used by MEF composition. It leaves the connection unset, so the wrapper is
    /// fetched from the component model on first use.
    /// </summary>
    [ImportingConstructor]
    public ThalesLicenseService([Import] ISettingsServiceContract settingsService,
                                [Import] ICommandLineOptionsServiceContract commandLineOptionsServiceContract,
                                [Import] IFileServiceContract fileService,
                                [Import] ILoggerFactory loggerFactory,
                                [Import] IDirectoryServiceContract directoryService,
                                [Import] IEnvironmentServiceContract environmentService,
                                [Import] IHttpServiceContract httpService,
                                [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
                                [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
                                [Import] ISuiteDialogServiceContract dialogService)
    {
        _FileService = fileService;
        _DirectoryService = directoryService;
        _EnvironmentService = environmentService;
        _LoggerFactory = loggerFactory;
        // A typed logger is created here, while the factory itself is kept for the feature,
        // activator and product objects built later.
        _Logger = loggerFactory.CreateLogger<ThalesLicenseService>();
        _TelemetryLoggerFactory = telemetryLoggerFactory;
        _SimpleComponentModelService = simpleComponentModelService;
        _DialogService = dialogService;
        _TelemetryLogger = new Zenlelio.WELVIREL.Suite.Common.TelemetryLogger<ThalesLicenseService>(telemetryLoggerFactory);

        // Proxy changes force a reconnect. See OnHttpServicePropertyChanged.
        httpService.PropertyChanged += OnHttpServicePropertyChanged;

        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Same wiring as the importing constructor, but it takes a ready task completion source.
    /// GetSwlConnectorWrapperAsync then returns that task's wrapper instead of creating and
    /// connecting one.
    /// </summary>
    internal ThalesLicenseService(ISettingsServiceContract settingsService,
                                  ICommandLineOptionsServiceContract commandLineOptionsServiceContract,
                                  IFileServiceContract fileService,
                                  ILoggerFactory loggerFactory,
                                  IDirectoryServiceContract directoryService,
                                  IEnvironmentServiceContract environmentService,
                                  IHttpServiceContract httpService,
                                  ITelemetryLoggerFactory telemetryLoggerFactory,
                                  ISimpleComponentModelServiceContract simpleComponentModelService,
                                  TaskCompletionSource<IThreadSafeSwlConnectorWrapper> swlConnectorWrapperTcs,
                                  ISuiteDialogServiceContract dialogService)
    {
        _FileService = fileService;
        _DirectoryService = directoryService;
        _EnvironmentService = environmentService;
        _LoggerFactory = loggerFactory;
        _Logger = loggerFactory.CreateLogger<ThalesLicenseService>();
        _TelemetryLoggerFactory = telemetryLoggerFactory;
        _SimpleComponentModelService = simpleComponentModelService;
        _SwlConnectorWrapperTcs = swlConnectorWrapperTcs;
        _DialogService = dialogService;
        _TelemetryLogger = new Zenlelio.WELVIREL.Suite.Common.TelemetryLogger<ThalesLicenseService>(telemetryLoggerFactory);

        httpService.PropertyChanged += OnHttpServicePropertyChanged;

        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Merged, de-duplicated list of Thales and custom dongles, rebuilt only by UpdateDongles.
    /// </summary>
    public IReadOnlyList<string> Dongles
    {
        get => GetObjectPropertyInterlocked(ref _Dongles);
        private set => SetObjectPropertyInterlocked(ref _Dongles, value);
    }

    /// <summary>
    /// Blocks the calling thread until the wrapper is connected, which may open a new connection,
    /// and then until the wrapper reports its online state.
    /// </summary>
    public bool IsOnline => GetSwlConnectorWrapperAsync().Result.GetIsOnlineAsync().Result;

    /// <summary>
    /// Asks a wrapper taken directly from the component model for the persistence key, independent
    /// of the shared connection. It returns false when no wrapper is exported, and starts disposing
    /// the wrapper without waiting for it.
    /// </summary>
    public bool IsPersistent
    {
        get
        {
            var wrapper = _SimpleComponentModelService.GetExportedValue<IThreadSafeSwlConnectorWrapper>();
            if (wrapper == null)
            {
                return false;
            }

            var isPersistent = wrapper.CheckPersistenceKey();
            wrapper.DisposeAsync().AsTask();
            return isPersistent;
        }
    }

    private TaskCompletionSource<IThreadSafeSwlConnectorWrapper>? SwlConnectorWrapperTcs
    {
        get => GetObjectPropertyInterlocked(ref _SwlConnectorWrapperTcs);
        set => SetObjectPropertyInterlocked(ref _SwlConnectorWrapperTcs, value);
    }

    private IReadOnlyList<string> WibuDongles
    {
        get => GetObjectPropertyInterlocked(ref _WibuDongles);
        set => SetObjectPropertyInterlocked(ref _WibuDongles, value);
    }

    private IReadOnlyList<string> ThalesDongles
    {
        get => GetObjectPropertyInterlocked(ref _ThalesDongles);
        set => SetObjectPropertyInterlocked(ref _ThalesDongles, value);
    }

    /// <summary>
    /// Success is judged by the wrapper's LastCallErrorMessage being null after the call, not by an
    /// exception or return value.
    /// </summary>
    public async Task<bool> CreatePersistenceAsync()
    {
        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);
        await wrapper.CreatePersistenceAsync().ConfigureAwait(false);
        return wrapper.LastCallErrorMessage == null;
    }

    /// <summary>
    /// Returns the grouped, sorted products together with a list of error texts. When the refresh
    /// fails but an earlier feature list exists, that older list is still turned into products and
    /// returned alongside the error.
    /// </summary>
    public async Task<(IReadOnlyList<ILicenseProduct>, IReadOnlyList<string>)> GetProductsAsync()
    {
        _Logger.LogTrace("Start getting products...");
        var success = true;
        var errors = new List<string>();

        // A new refresh, which also reconnects, is started and awaited only when the stored task
        // does not report Running. Otherwise the current _Features is used as it is.
        if (_GetFeaturesTask.Status != TaskStatus.Running)
        {
            var getFeaturesTask = GetFeaturesAsync();
            _GetFeaturesTask = getFeaturesTask;
            success = await getFeaturesTask.ConfigureAwait(false);
        }

        if (!success)
        {
            errors.Add("Error while refreshing licenses");
        }

        // Null here means no refresh has ever completed. The caller then gets an empty product
        // list plus any error.
        if (_Features == null)
        {
            return (Array.Empty<ILicenseProduct>(), errors);
        }

        // Each feature is paired with its wrapper object so warnings can be gathered from the
        // created ThalesLicenseFeature objects and products can be built from them.
        var licenseFeatures = _Features.Select(feature => (feature.Feature, new ThalesLicenseFeature(feature.Feature, _LoggerFactory), feature.IsActive)).ToList();

        // Features fall into one product only when product key, name, version, activation id and
        // active flag all match. For example, two active features of product key K, version 1,
        // activation A form one product, and an inactive third feature of the same activation
        // forms a second one.
        var products = licenseFeatures
                       .GroupBy(info => $"{info.Feature.ProductKey}-{info.Feature.ProductName}-{info.Feature.ProductVersion}-{info.Feature.ActivationId}-{info.IsActive}")
                       .Select(group =>
                               {
                                   var list = group.Select(item => item.Item2).ToList();
                                   // Orders each product's features by their version ranges
                                   // through SortFeatures.
                                   list.Sort(SortFeatures);
                                   var key = group.First().Feature;
                                   var isActive = group.First().IsActive;
                                   return new ThalesLicenseProduct(key, list, isActive);
                               })
                       .OrderBy(prod => prod.Name).ToList();

        // Warnings from both the features and the products built from them are only logged. They
        // do not reach the returned error list.
        var warnings = licenseFeatures.Where(f => !string.IsNullOrEmpty(f.Item2.WarningMessage))
                                      .Select(feature => $"Invalid feature: {feature.Feature.Name} {feature.Feature.Version} - {feature.Item2.WarningMessage}").ToList();
        warnings.AddRange(products.Where(p => !string.IsNullOrEmpty(p.WarningMessage))
                                  .Select(product => $"Invalid product: {product.Name} {product.Version} - {product.WarningMessage}"));

        foreach (var warning in warnings)
        {
            _Logger.LogWarning("Corrected values during getting licenses: {warning}", warning);
        }

        return (products, errors);
    }

    /// <summary>
    /// Validates an entered id and sorts it into activatable and invalid entries. Offline requests
    /// skip the server. Online ones query the connector and keep only non-floating Thales items
    /// whose products can still be activated.
    /// </summary>
    public async Task<ActivatableIdResponse> ResolveActivatableIdAsync(string id, bool forceOffline)
    {
        // The regex matches only when every character falls outside its listed set. So an empty or
        // blank id, or one containing a character such as a space, '#' or '/', is rejected before
        // any connection is made.
        if (string.IsNullOrWhiteSpace(id) || !InvalidIdCharactersRegex().IsMatch(id))
        {
            return new ActivatableIdResponse(null, new[]
                                                   {
                                                       new InvalidLicenseActivatableId
                                                       {
                                                           Id = id,
                                                           Technology = LicenseTechnology.Thales,
                                                           Message = new ResourcesLocalizationData(LocalizationKey.IDS_LIC_INVALID_LICENSE_ID)
                                                       }
                                                   });
        }

        var activatableIds = new List<ILicenseActivatableId>();
        var invalidIds = new List<InvalidLicenseActivatableId>();

        // Offline resolution trusts the id as it stands. It returns it without extended info, so
        // the caller cannot tell whether it is an entitlement or product id.
        if (forceOffline)
        {
            ThalesLicenseActivatableId id2 = new()
                                             {
                                                 Id = id,
                                                 ExtendedInfo = null
                                             };

            activatableIds.Add(id2);
            return new ActivatableIdResponse(activatableIds, []);
        }

        // Checking IsOnline blocks and may open the connection. A wrapper that reports itself
        // offline makes the id invalid with a no-connection message.
        if (!IsOnline)
        {
            _Logger.LogError("Forced online but thales is not available");

            invalidIds.Add(new InvalidLicenseActivatableId(id,
                                                           LicenseTechnology.Thales,
                                                           new ResourcesLocalizationData(LocalizationKey.IDS_LIC_ERROR_NO_SERVER_CONNECTION_ACTIVATION, _ => id)));
            return new ActivatableIdResponse([], invalidIds);
        }

        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);

        // The id is sent as a single-element array. The remaining arguments are fixed values for
        // this lookup.
        var (activatablesItems, invalidItems) = await wrapper.GetActivatableItemsAsync(new[]
                                                                                       {
                                                                                           id
                                                                                       },
                                                                                       "",
                                                                                       false,
                                                                                       true)
                                                             .ConfigureAwait(false);

        // Both lists null is passed on as an all-null response rather than treated as an empty
        // result.
        if (activatablesItems == null && invalidItems == null)
        {
            return new ActivatableIdResponse(null, null);
        }

        // A missing invalid list becomes an empty list so items rejected below can be appended.
        // Items can still be null, which is why later steps use null-conditional calls.
        var (items, invalidEntitlementItems) = (activatablesItems?.ToList(), invalidItems?.ToList()
                                                                           ?? new List<IThreadSafeSwlConnectorWrapper.InvalidItem>());
        // Items whose license mode is not Thales are moved to the invalid list with a fixed
        // reason.
        var otherTechnologies = items?.Where(item => !ThalesLicenseProductHelper.GetIsThales(item.LicenseMode)).ToList() ?? [];
        foreach (var item in otherTechnologies)
        {
            items?.Remove(item);
            invalidEntitlementItems.Add(new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ProductKey,
                                                                                       "Wrong type of licensing technology, only Thales licenses are supported."));
        }

        // Floating items are moved to the invalid list the same way, after the technology filter.
        var floatingItems = items?.Where(item => item.IsFloating).ToList() ?? [];
        foreach (var item in floatingItems)
        {
            items?.Remove(item);
            invalidEntitlementItems.Add(new IThreadSafeSwlConnectorWrapper.InvalidItem(item.ProductKey, "Floating licenses are not supported."));
        }

        // This rebuilds invalidIds from all connector-reported and locally rejected items, each
        // wrapped in a plain-string message.
        invalidIds = invalidEntitlementItems.Select(item => new InvalidLicenseActivatableId
                                                            {
                                                                Id = item.ItemId,
                                                                Technology = LicenseTechnology.Thales,
                                                                Message = new StringLocalizationData(item.Reason ?? string.Empty)
                                                            }).ToList();
        if (items?.Count > 0)
        {
            var itemProducts = items.Select(i => new ThalesLicenseActivatableProduct(i)).ToList();

            // The id type comes from the first remaining item: if that item's entitlement id
            // equals the entered id, the entry is an entitlement id, otherwise a product id. Only
            // products without an error message are listed.
            ThalesLicenseActivatableId id2 = new()
                                             {
                                                 Id = id,
                                                 ExtendedInfo = new LicenseActivatableIdExtendedInfo(items[0].EntitlementId == id
                                                                                                         ? LicenseActivatableIdType.EntitlementId
                                                                                                         : LicenseActivatableIdType.ProductId,
                                                                                                     itemProducts.Where(p => string.IsNullOrEmpty(p.ErrorMessage))
                                                                                                                 .Cast<ILicenseActivatableProduct>().ToList())
                                             };

            // When every product carries an error, the id is reported as having all its
            // entitlements already activated instead of being returned as activatable.
            if (id2.ExtendedInfo.Products.Count > 0)
            {
                activatableIds.Add(id2);
            }
            else
            {
                invalidIds.Add(new InvalidLicenseActivatableId(id,
                                                               LicenseTechnology.Thales,
                                                               new ResourcesLocalizationData(LocalizationKey.IDS_LIC_ALL_ENTITLEMENTS_ALREADY_ACTIVATED,
                                                                                             _ => id)));
            }
        }

        // Each invalid entry is logged with its message formatted for the current localization.
        if (invalidIds.Count > 0)
        {
            foreach (var invalid in invalidIds)
            {
                _Logger.LogError("Error on resolving ticket {id}: {message}",
                                 invalid.Id,
                                 invalid.Message.GetLocalizedAndFormatted());
            }
        }

        return new ActivatableIdResponse(activatableIds, invalidIds);
    }

    /// <summary>
    /// Argument checks sit outside the async worker, so bad arguments throw at the call rather than
    /// inside the returned task.
    /// </summary>
    public Task<LicenseProcessingResult> ActivateAndInstallAsync(IActivateAndInstallLicenseJobContext context,
                                                                 double progressDeltaPerItem)
    {
        if (context is null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        // The step must be finite and at least double.Epsilon, the smallest positive double. Zero,
        // negative, NaN and infinite values are all rejected.
        if (double.IsNaN(progressDeltaPerItem) || double.IsInfinity(progressDeltaPerItem) || progressDeltaPerItem < double.Epsilon)
        {
            throw new ArgumentOutOfRangeException(nameof(progressDeltaPerItem));
        }

        return ActivateAndInstallAsyncInt(context, progressDeltaPerItem);
    }

    /// <summary>
    /// Waits for the current connection, including one still being opened, and then clears it so
    /// the next GetSwlConnectorWrapperAsync call builds a new wrapper. The old wrapper's lease sync
    /// time is kept for that call.
    /// </summary>
    public async Task ReconnectAsync()
    {
        var connectedWrapper = SwlConnectorWrapperTcs is null
                                   ? null
                                   : await SwlConnectorWrapperTcs.Task.ConfigureAwait(false);

        // The field is cleared before disposal, so a caller arriving during disposal starts a new
        // connection instead of receiving the disposed wrapper.
        SwlConnectorWrapperTcs = null;

        _SwlConnectorLastSyncCloudServedLeaseTimestamp = connectedWrapper?.LastSyncCloudServedLeaseTimestamp;

        if (connectedWrapper is not null)
        {
            // The event handler is detached before disposal so the old wrapper can no longer
            // change ThalesDongles.
            connectedWrapper.DongleChanged -= OnDonglesChanged;
            await connectedWrapper.DisposeAsync().AsTask().ConfigureAwait(false);
        }

        // Listeners are told the online state may have changed. The next read of IsOnline opens a
        // new connection.
        OnPropertyChanged(nameof(IsOnline));
    }

    /// <summary>
    /// Hands the connected wrapper and the file, directory and environment services to
    /// LicenseExporter to export revocation data and uninstall.
    /// </summary>
    public async Task<LicenseExportResponse> ExportRevocationInformationAndUninstallAsync(IExportRevocationInformationAndUninstallLicenseJobContext context)
    {
        var licenseContext = context;
        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);
        var result = await LicenseExporter.ExportRevokeLicense(licenseContext,
                                                               wrapper,
                                                               _FileService,
                                                               _DirectoryService,
                                                               _EnvironmentService,
                                                               _Logger,
                                                               _TelemetryLogger)
                                          .ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Exports activation request data through LicenseExporter, using the connected wrapper.
    /// </summary>
    public async Task<LicenseExportResponse> ExportActivationInformationAsync(IExportActivationInformationLicenseJobContext context)
    {
        var licenseContext = context;
        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);
        var result = await LicenseExporter.ExportLicense(licenseContext, wrapper, _FileService, _Logger, _TelemetryLogger).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Snapshots the current features before the import and caches them with the customer data the
    /// import returns, for PreserveActivatedInformationAsync. The cache is cleared first, so a
    /// failed import leaves none.
    /// </summary>
    public async Task<LicenseProcessingResult> ImportActivatedInformationAndInstallAsync(IImportActivatedInformationAndInstallLicenseJobContext context,
                                                                                         double progressDeltaPerItem)
    {
        _ActivationInformationCache = null;
        // One entry per activation id, taken from the first feature of each group: its active flag
        // and its lock criteria, adjusted for cloud lease mode. With no feature list yet, the
        // snapshot is empty.
        var initialProducts = _Features?.GroupBy(tuple => tuple.Feature.ActivationId)
                                       .Select(tuples => tuples.Select(tuple => (tuple.Feature.ActivationId,
                                                                                 tuple.IsActive,
                                                                                 ThalesLicenseProductHelper.GetLockCriteria(tuple.Feature.LockCriteria,
                                                                                     ThalesLicenseProductHelper.GetIsCloudLease(tuple.Feature.LicenseMode))))
                                                               .First())
                                       .ToList() ?? [];

        var licenseContext = context;
        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);

        var (result, activations) = await LicenseImporter
                                          .ImportLicenseAndInstallAsync(licenseContext, progressDeltaPerItem, wrapper, _FileService, _Logger, _TelemetryLogger)
                                          .ConfigureAwait(false);

        _ActivationInformationCache = new ActivationInformationCache(initialProducts, activations);

        return result;
    }

    /// <summary>
    /// Revokes and uninstalls through LicenseRevoker, passing the connected wrapper and the
    /// progress step for each item.
    /// </summary>
    public async Task<LicenseProcessingResult> RevokeAndUninstallAsync(IRevokeAndUninstallLicenseJobContext context,
                            double progressDeltaPerItem)
    {
        var licenseContext = context;
        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);
        var result = await LicenseRevoker.RevokeAndUninstallAsync(licenseContext,
                                                                  progressDeltaPerItem,
                                                                  wrapper,
                                                                  _EnvironmentService,
                                                                  _FileService,
                                                                  _DirectoryService,
                                                                  _Logger,
                                                                  _TelemetryLogger).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Needs no connector: the export helper runs as a separate task and its result is returned as
    /// it is.
    /// </summary>
    public async Task<LicenseExportResponse> ExportActivatedInformationAsync(IExportActivatedInformationLicenseJobContext context)
    {
        var result = await Task.Factory
                               .StartNew(() => LicenseActivatedInformationHelper.ExportActivatedInformation(context,
                                                                                                            _FileService,
                                                                                                            _DirectoryService,
                                                                                                            _EnvironmentService,
                                                                                                            _Logger))
                               .ConfigureAwait(false);

        return result;
    }

    public string? GetActivatedInformationFileName(IExportActivatedInformationLicenseJobContext context) =>
        LicenseActivatedInformationHelper.GetActivatedInformationFileName(context, _DirectoryService, _EnvironmentService, _Logger);

    /// <summary>
    /// Consumes the cache left by the last activation or import and clears it, so a second call
    /// finds nothing to compare. The helper compares the pre-activation snapshot with the current
    /// _Features to find new products.
    /// </summary>
    public async Task PreserveActivatedInformationAsync()
    {
        var initialProducts = _ActivationInformationCache?.InitialProducts;
        var activations = _ActivationInformationCache?.Activations;
        _ActivationInformationCache = null;

        var newProducts = LicenseActivatedInformationHelper.ValidateAndGetNewProducts(_Logger, initialProducts, activations, _Features);
        if (newProducts is not null)
        {
            // Data is written once per activation, each with the total activation count, the new
            // products and the current dongle list. A failure for one activation is logged and the
            // loop moves on to the next.
            await Task.Factory.StartNew(() =>
                                        {
                                            foreach (var (customerId, customerName, customerCode) in activations!)
                                            {
                                                try
                                                {
                                                    LicenseActivatedInformationHelper.PreserveActivatedInformation(_EnvironmentService,
                                                                                                                   _DirectoryService,
                                                                                                                   _FileService,
                                                                                                                   _Logger,
                                                                                                                   customerId,
                                                                                                                   customerName,
                                                                                                                   customerCode,
                                                                                                                   activations.Count,
                                                                                                                   newProducts,
                                                                                                                   Dongles);
                                                }
                                                catch (Exception ex)
                                                {
                                                    _Logger.LogError(ex, "Error while preserving activated information for {activationId}", customerId);
                                                }
                                            }
                                        })
                      .ConfigureAwait(false);
        }
    }

    /// <inheritdoc cref="IThalesLicenseServiceContract.AddCustomDeviceAsync(string)" />
    public async Task AddCustomDeviceAsync(string deviceId)
    {
        _Logger.LogTrace("Add custom device {dongle} to LE", deviceId);
        // With a finished connection, the device goes to the connector and the local list is
        // re-read from it. Otherwise the device is only recorded locally, and
        // GetSwlConnectorWrapperAsync adds it once a connection is made.
        if (SwlConnectorWrapperTcs?.Task.IsCompleted == true)
        {
            var wrapper = await SwlConnectorWrapperTcs.Task.ConfigureAwait(false);
            await wrapper.AddCustomDeviceAsync(deviceId).ConfigureAwait(false);
            WibuDongles = await wrapper.GetCustomDeviceListAsync().ConfigureAwait(false);
        }
        else
        {
            // Appending can create duplicates in WibuDongles. UpdateDongles removes them from the
            // public Dongles list.
            WibuDongles = WibuDongles.Concat([deviceId]).ToList();
        }

        UpdateDongles();
    }

    /// <inheritdoc cref="IThalesLicenseServiceContract.RemoveCustomDeviceAsync(string)" />
    public async Task RemoveCustomDeviceAsync(string deviceId)
    {
        _Logger.LogTrace("Remove custom device {dongle} from LE", deviceId);
        // When connected, the device is removed only if the connector lists it, and the local list
        // is then taken from the connector. When offline, Except drops every copy of the id and
        // also any other duplicates.
        if (SwlConnectorWrapperTcs?.Task.IsCompleted == true)
        {
            var wrapper = await SwlConnectorWrapperTcs.Task.ConfigureAwait(false);
            if ((await wrapper.GetCustomDeviceListAsync().ConfigureAwait(false)).Contains(deviceId))
            {
                await wrapper.RemoveCustomDeviceAsync(deviceId).ConfigureAwait(false);
            }

            WibuDongles = await wrapper.GetCustomDeviceListAsync().ConfigureAwait(false);
        }
        else
        {
            WibuDongles = WibuDongles.Except([deviceId]).ToList();
        }

        UpdateDongles();
    }

    /// <summary>
    /// Builds a semicolon-separated server list from the four settings, trimmed and de-duplicated,
    /// that always ends up containing "no-net". For example, settings "a; b" and "b;c" split into
    /// a, b, b, c, reduce to a, b, c and give "a;b;c;no-net".
    /// </summary>
    internal static string GetLicenseServer(ISettingsServiceContract settingsService)
    {
        var allServers = new[]
                         {
                             settingsService.ThalesLicenseServerLocalMachine,
                             settingsService.ThalesLicenseServerDistributedLocalMachine,
                             settingsService.ThalesLicenseServerCurrentUser,
                             settingsService.ThalesLicenseServerDistributedCurrentUser
                         };
        var result = new List<string>();
        foreach (var server in allServers.Where(server => !string.IsNullOrEmpty(server)))
        {
            result.AddRange(server!.Split(";").Select(s => s.Trim()));
        }

        result = result.Distinct().ToList();
        // "no-net" is added only when no setting already lists it, so it appears exactly once.
        if (!result.Contains("no-net"))
        {
            result.Add("no-net");
        }

        return string.Join(";", result);
    }

    /// <summary>
    /// Only ProxySettings changes matter. Any other property change on the HTTP service is ignored.
    /// </summary>
    private async void OnHttpServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IHttpServiceContract.ProxySettings))
        {
            _Logger.LogDebug("Proxy settings changed, reconnecting to thales license server");
            await ReconnectAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Comparison used to order features within a product. Null or invalid version ranges come
    /// first, then ranges by maximum version, with an open-ended maximum treated as the highest. At
    /// an equal maximum, an inclusive bound sorts after an exclusive one.
    /// </summary>
    private static int SortFeatures(ILicenseFeature? x, ILicenseFeature? y)
    {
        // Two null ranges, or the same range instance, compare as equal.
        if (ReferenceEquals(x?.VersionRange, y?.VersionRange))
        {
            return 0;
        }

        if (x?.VersionRange is null || !x.VersionRange.IsValid)
        {
            return -1;
        }

        if (y?.VersionRange is null || !y.VersionRange.IsValid)
        {
            return 1;
        }

        // A missing maximum becomes version int.MaxValue.0, so an unbounded range sorts after any
        // bounded one.
        var maxVersionX = x.VersionRange.MaxVersion ?? new Version(int.MaxValue, 0);
        var maxVersionY = y.VersionRange.MaxVersion ?? new Version(int.MaxValue, 0);
        var result = maxVersionX.CompareTo(maxVersionY);
        if (result != 0)
        {
            return result;
        }

        // Example: both ranges end at 2.0, x includes 2.0 and y excludes it, so x sorts after y
        // and the result is 1.
        if (x.VersionRange.IncludeMaxVersion && !y.VersionRange.IncludeMaxVersion)
        {
            result = 1;
        }
        else if (y.VersionRange.IncludeMaxVersion && !x.VersionRange.IncludeMaxVersion)
        {
            result = -1;
        }

        return result;
    }

    /// <summary>
    /// Activates each activatable item in turn through its own LicenseActivator, then caches the
    /// customer data with the pre-activation feature snapshot. It maps the success count to an
    /// overall result.
    /// </summary>
    private async Task<LicenseProcessingResult> ActivateAndInstallAsyncInt(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem)
    {
        // Telemetry records how many entered ids are entitlement ids and how many are product
        // keys. Ids without extended info count as neither.
        _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation, "{contextId} - using online activation", context.Id);

        _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                                        "{contextId} - count of entered entitlement ids {count}",
                                        context.Id,
                                        context.ActivatableIds?.Count(x => x.ExtendedInfo?.Type == LicenseActivatableIdType.EntitlementId));
        _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                                        "{contextId} - count of entered product keys {keys}",
                                        context.Id,
                                        context.ActivatableIds?.Count(x => x.ExtendedInfo?.Type == LicenseActivatableIdType.ProductId));

        // Same snapshot as in ImportActivatedInformationAndInstallAsync: the cache is cleared,
        // then one entry per activation id is recorded from the current features.
        _ActivationInformationCache = null;
        var initialProducts = _Features?.GroupBy(tuple => tuple.Feature.ActivationId)
                                       .Select(tuples => tuples.Select(tuple => (tuple.Feature.ActivationId,
                                                                                 tuple.IsActive,
                                                                                 ThalesLicenseProductHelper.GetLockCriteria(tuple.Feature.LockCriteria,
                                                                                     ThalesLicenseProductHelper.GetIsCloudLease(tuple.Feature.LicenseMode))))
                                                               .First())
                                       .ToList() ?? [];

        var items = context.GetActivatableItems().Select(activatable =>
                                                         {
                                                             // For an entitlement id, the entered id is the
                                                             // entitlement. For a product id, the entitlement
                                                             // comes from its single product. SingleOrDefault
                                                             // throws InvalidOperationException if more than one
                                                             // product is listed.
                                                             var entitlementId = activatable.ActivatableId.ExtendedInfo?.Type == LicenseActivatableIdType.EntitlementId
                                                                                     ? activatable.ActivatableId.Id
                                                                                     : activatable.ActivatableId.ExtendedInfo?.Products
                                                                                                  .SingleOrDefault()?.EntitlementId;
                                                             // Blank ids are normalised to empty strings before
                                                             // they reach the activator.
                                                             var pkEntitlementId = string.IsNullOrWhiteSpace(entitlementId)
                                                                                       ? string.Empty
                                                                                       : entitlementId;
                                                             var id = string.IsNullOrWhiteSpace(activatable.Id) ? string.Empty : activatable.Id;
                                                             // The activator receives the connection method as a
                                                             // delegate, so it gets the shared wrapper only when
                                                             // it needs it.
                                                             return new LicenseActivator(GetSwlConnectorWrapperAsync,
                                                                                         context,
                                                                                         progressDeltaPerItem,
                                                                                         activatable,
                                                                                         _DialogService,
                                                                                         _LoggerFactory,
                                                                                         _TelemetryLoggerFactory,
                                                                                         pkEntitlementId,
                                                                                         id);
                                                         }).ToList();

        // For each entered entitlement id, telemetry logs how many products it holds and how many
        // are marked for activation. The id is passed through ToTelemetryString.
        if (context.ActivatableIds is not null)
        {
            foreach (var activatableId in context.ActivatableIds)
            {
                if (activatableId.ExtendedInfo?.Type == LicenseActivatableIdType.EntitlementId)
                {
                    var productCount = activatableId.ExtendedInfo.Products.Count;
                    var productsToActivateCount = activatableId.ExtendedInfo.Products.Count(activatableProduct => activatableProduct.Activate);
                    _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                                                    "{contextId} - count of products in entitlement id {id}: {count}",
                                                    context.Id,
                                                    TelemetryHelpers.ToTelemetryString(activatableId.Id, true, false),
                                                    productCount);
                    _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                                                    "{contextId} - count of products which should be activated in entitlement id {id}: {count}",
                                                    context.Id,
                                                    TelemetryHelpers.ToTelemetryString(activatableId.Id, true, false),
                                                    productsToActivateCount);
                }
            }
        }

        // Disposing this scope at the end of the method logs the closing message with the elapsed
        // time.
        using var _ = LoggerExtensions.LogTraceStopwatch(_Logger, "Starting activation of {count} products", [items.Count], "Done activating {count} products.", [items.Count]);

        var results = new List<(bool success, string activationId, string customerName, string customerCode)>();
        // Items run one after another. A successful activation removes its item, and every result
        // is kept.
        foreach (var item in items)
        {
            var result = await item.ActivateAsync().ConfigureAwait(false);
            if (result.activationSuccess)
            {
                item.Remove();
            }

            results.Add(result);
        }

        // Only results with a customer code count as activations to preserve, whether or not that
        // item succeeded.
        var activations = results.Where(tuple => !string.IsNullOrWhiteSpace(tuple.customerCode))
                                 .Select(tuple => (tuple.activationId, tuple.customerName, tuple.customerCode))
                                 .ToList();

        _ActivationInformationCache = new ActivationInformationCache(initialProducts, activations);

        var successCount = results.Count(tuple => tuple.success);

        // No successes, including an empty item list, gives Failed; all successes gives Succeeded;
        // anything else is partial. For example, 2 of 3 successes gives PartiallySucceeded.
        return successCount switch
               {
                   0 => LicenseProcessingResult.Failed, _ when successCount == results.Count => LicenseProcessingResult.Succeeded, _ => LicenseProcessingResult.PartiallySucceeded
               };
    }

    /// <summary>
    /// Always reconnects first, so the feature list comes from a fresh connection. It returns true
    /// only when the wrapper reports no error for the list call.
    /// </summary>
    private async Task<bool> GetFeaturesAsync()
    {
        await ReconnectAsync().ConfigureAwait(false);
        var wrapper = await GetSwlConnectorWrapperAsync().ConfigureAwait(false);

        _Logger.LogInformation("Refreshing licenses list");
        var sw = Stopwatch.StartNew();
        try
        {
            var allFeatures = await wrapper.GetAllFeatureListAsync().ConfigureAwait(false);
            // On success this replaces the whole cached list. If the call throws, the previous
            // _Features stays.
            _Features = allFeatures.Select(f => (Feature: f, f.IsActive)).ToList();
            return wrapper.LastCallErrorMessage == null;
        }
        finally
        {
            // The finally block logs the duration even when reading the list throws. The count is
            // null if no list has ever been read.
            sw.Stop();

            _Logger.LogInformation("Done refreshing licenses. Found {count} licenses. Took {time}", _Features?.Count, sw.Elapsed);
        }
    }

    /// <summary>
    /// Handler for the connector's dongle report. ThalesDongles is replaced and the merged list
    /// rebuilt only when the set actually changed, so repeated identical reports cause no update.
    /// </summary>
    private void OnDonglesChanged(string csvList, int count)
    {
        // A zero count clears the list only if dongles were known before. A zero count with
        // nothing known does nothing.
        if (count == 0 && ThalesDongles.Count > 0)
        {
            ThalesDongles = [];
            UpdateDongles();
        }
        else if (count > 0)
        {
            // Example: "B, A;" splits on commas and semicolons, trims, drops the empty entry and
            // sorts to A, B. The result is then compared with the stored sorted list.
            var thalesDongles = csvList.Split(_DongleSeparators, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                                       .OrderBy(dongle => dongle).ToArray();
            if (thalesDongles.Length != ThalesDongles.Count || !thalesDongles.SequenceEqual(ThalesDongles))
            {
                ThalesDongles = thalesDongles;
                UpdateDongles();
            }
        }
    }

    /// <summary>
    /// Merges both dongle lists into Dongles and removes duplicates. For example, Thales A, B and
    /// custom B, C give A, B and C.
    /// </summary>
    private void UpdateDongles()
    {
        ThalesDongles ??= [];
        WibuDongles ??= [];
        Dongles = ThalesDongles.Concat(WibuDongles).ToHashSet().ToArray();
        _Logger.LogTrace("Dongles changed. List of dongles: {dongles}", Dongles);
    }

    /// <summary>
    /// Returns the shared wrapper and creates it on first call. The completion source is stored
    /// before connecting, so callers who arrive after that await the same connection instead of
    /// opening another.
    /// </summary>
    private async Task<IThreadSafeSwlConnectorWrapper> GetSwlConnectorWrapperAsync()
    {
        var tcs = SwlConnectorWrapperTcs;
        if (tcs == null)
        {
            tcs = new TaskCompletionSource<IThreadSafeSwlConnectorWrapper>();
            SwlConnectorWrapperTcs = tcs;

            var wrapper = _SimpleComponentModelService.GetExportedValue<IThreadSafeSwlConnectorWrapper>();
            wrapper.DongleChanged += OnDonglesChanged;
            // The timestamp saved by ReconnectAsync is passed into the connection and then
            // cleared, so it is used once only.
            await wrapper.ConnectAsync(_SwlConnectorLastSyncCloudServedLeaseTimestamp).ConfigureAwait(false);
            var isFirstConnection = !_SwlConnectorLastSyncCloudServedLeaseTimestamp.HasValue;
            _SwlConnectorLastSyncCloudServedLeaseTimestamp = null;

            // Custom devices recorded while there was no connection are pushed to the new wrapper
            // before it is handed out.
            foreach (var dongle in WibuDongles)
            {
                await wrapper.AddCustomDeviceAsync(dongle).ConfigureAwait(false);
            }

            // IsOnline is raised here only on a first connection. After a reconnect,
            // ReconnectAsync has already raised it.
            if (isFirstConnection)
            {
                OnPropertyChanged(nameof(IsOnline));
            }

            // Completing the source releases every caller waiting on this connection.
            tcs.SetResult(wrapper);
        }

        return await tcs.Task.ConfigureAwait(false);
    }

    /// <summary>
    /// Matches ids that consist only of characters outside the listed set, with at least one
    /// character.
    /// </summary>
    [GeneratedRegex("^[^\"&%^()#@!~/<>`{}=|+ ]+$")]
    private static partial Regex InvalidIdCharactersRegex();

    /// <summary>
    /// Snapshot taken before activation or import: per activation id, its active flag and lock
    /// criteria, together with the customer id, name and code that the operation returned.
    /// </summary>
    private record ActivationInformationCache(
        IReadOnlyList<(string activationId, bool isActive, LicenseLockCriteria lockCriteria)> InitialProducts,
        IReadOnlyList<(string customerId, string customerName, string customerCode)> Activations);
}
