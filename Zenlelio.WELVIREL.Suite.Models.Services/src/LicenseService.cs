/*
 * Gathers license products from two licensing back ends (the CodeMeter license and ticket services
 * and the Thales license service), merges them into one product list, and runs the license jobs:
 * activation, import, export and revocation. RefreshAsync fetches both product sets in parallel
 * and rebuilds Products and ActiveLicenses. Dongle events from either back end can start or queue
 * another refresh; a flag set during a running refresh makes its loop fetch again. Activation
 * picks one IActivationCommand by the technology of the first activatable item. The other job
 * methods hand their work to the Thales service and then log, refresh and finish the job context
 * through UpdateJobContextBasedOnResult. The nested WibuLicenseGenerator turns CodeMeter licenses
 * into versioned features and groups them into products per container and expiry.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    /// <summary>
    /// Exported through MEF as the ILicenseServiceContract, so the composition container builds it
    /// with the ImportingConstructor below. Property change notifications from
    /// NotifyPropertyChanged tell bound views when Products, ActiveLicenses, TimeOfLastRefresh,
    /// Dongles or IsRefreshing change.
    /// </summary>
    [Export(typeof(ILicenseServiceContract))]
    internal class LicenseService : NotifyPropertyChanged, ILicenseServiceContract
    {
        #region Input Types

        /// <summary>
        /// One activation strategy per license technology; ActivateAndInstallAsync looks it up in
        /// _ActivationCommands and drives its two methods in order: ExecuteAsync first, then
        /// RefreshLicensesAsync only on full or partial success.
        /// </summary>
        internal interface IActivationCommand
        {
            /// <summary>
            /// Implementations add progressDeltaPerItem to context.Progress for each item they
            /// handle, so the caller's 100 percent split adds up.
            /// </summary>
            Task<LicenseProcessingResult> ExecuteAsync(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem);

            Task RefreshLicensesAsync(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem);

            /// <summary>
            /// Number of progress steps RefreshLicensesAsync adds beyond the per-item steps; the
            /// caller includes it in the divisor so that both phases together reach 100.
            /// </summary>
            int AdditionalStepCount { get; }
        }

        /// <summary>
        /// Activates each item through the ticket service one by one, then refreshes this service
        /// and all tickets; it holds the owning LicenseService only to call its RefreshAsync.
        /// </summary>
        private class WibuActivationCommand : IActivationCommand
        {
            private readonly ILicenseServiceContract _LicenseService;
            private readonly ICodeMeterTicketInfoServiceContract _CodeMeterTicketInfoService;
            private readonly ILogger<WibuActivationCommand> _Logger;

            public WibuActivationCommand(ILicenseServiceContract licenseService, ICodeMeterTicketInfoServiceContract codeMeterTicketInfoService, ILoggerFactory loggerFactory)
            {
                _LicenseService = licenseService;
                _CodeMeterTicketInfoService = codeMeterTicketInfoService;
                _Logger = new Logger<WibuActivationCommand>(loggerFactory);
            }

            /// <summary>
            /// Matches the two Progress increments in RefreshLicensesAsync (license refresh, ticket
            /// refresh).
            /// </summary>
            public int AdditionalStepCount => 2;

            public async Task<LicenseProcessingResult> ExecuteAsync(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem)
            {
                _Logger.LogDebug("Running wibu activation");

                // All items are handled here, whatever their own technology; the caller chose this
                // command by looking only at the first item.
                var activatableItems = context.GetActivatableItems();
                var results = new List<bool>();
                foreach (var activatableId in activatableItems)
                {
                    // Calls run one after another, not in parallel, so log entries and progress
                    // stay in item order.
                    var (ticketEntry, activated) = await _CodeMeterTicketInfoService.ActivateAsync(activatableId.Id).ConfigureAwait(false);
                    if (activated)
                    {
                        results.Add(true);
                        context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, activatableId.Guid, LicenseJobState.Success, new ResourcesLocalizationData(LocalizationKey.KeyLogEntryImportActivatedInformationAndInstallSucceeded)));
                    }
                    else
                    {
                        results.Add(false);
                        // The lambda reads ticketEntry.TicketStatus when the message is formatted,
                        // so the status returned by this activation call ends up in the error
                        // text.
                        var message = new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryActivateReturnedStatus, _ => ticketEntry.TicketStatus);
                        context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, activatableId.Guid, LicenseJobState.Error, message));
                    }
                    // Progress rises once per item whether it worked or not, so a failed item
                    // still uses its share of the bar.
                    context.Progress += progressDeltaPerItem;
                }

                // A mix of true and false gives PartiallySucceeded, e.g. results [true, false,
                // true].
                if (results.Any(result => result) && results.Any(result => !result))
                {
                    return LicenseProcessingResult.PartiallySucceeded;
                }

                // Reached only if the list holds all true or all false values. An empty list
                // counts as Succeeded because All is true for no elements, but
                // ActivateAndInstallAsync returns before calling with no items.
                return results.All(result => result)
                    ? LicenseProcessingResult.Succeeded
                    : LicenseProcessingResult.Failed;
            }

            public async Task RefreshLicensesAsync(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem)
            {
                _Logger.LogDebug("Refreshing all licenses");
                // Goes through the owning service's RefreshAsync, so it shares that method's
                // synchronizer and can return early if another refresh already covers it.
                await _LicenseService.RefreshAsync();
                context.Progress += progressDeltaPerItem;

                _Logger.LogDebug("Refreshing wibu tickets");
                await _CodeMeterTicketInfoService.RefreshAllTicketsAsync().ConfigureAwait(false);
                context.Progress += progressDeltaPerItem;
            }
        }

        /// <summary>
        /// Hands the whole activation to the Thales service, which handles its own per-item
        /// progress, and adds one refresh step afterwards.
        /// </summary>
        private class ThalesActivationCommand : IActivationCommand
        {
            private readonly ILicenseServiceContract _LicenseService;
            private readonly IThalesLicenseServiceContract _ThalesLicenseService;
            private readonly ILogger<ThalesActivationCommand> _Logger;

            public ThalesActivationCommand(ILicenseServiceContract licenseService, IThalesLicenseServiceContract thalesLicenseService, ILoggerFactory loggerFactory)
            {
                // Unlike the Wibu command, null dependencies fail here at construction rather than
                // on first use.
                _LicenseService = licenseService ?? throw new ArgumentNullException(nameof(licenseService));
                _ThalesLicenseService = thalesLicenseService ?? throw new ArgumentNullException(nameof(thalesLicenseService));
                _Logger = new Logger<ThalesActivationCommand>(loggerFactory);
            }

            /// <summary>
            /// One step for the single license refresh in RefreshLicensesAsync.
            /// </summary>
            public int AdditionalStepCount => 1;

            public async Task<LicenseProcessingResult> ExecuteAsync(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem)
            {
                _Logger.LogDebug("Running thales activation");
                // The Thales service gets the same progress delta, so the caller expects it to add
                // one delta per activatable item.
                return await _ThalesLicenseService.ActivateAndInstallAsync(context, progressDeltaPerItem).ConfigureAwait(false);
            }

            public async Task RefreshLicensesAsync(IActivateAndInstallLicenseJobContext context, double progressDeltaPerItem)
            {
                _Logger.LogDebug("Refreshing all licenses");
                await _LicenseService.RefreshAsync();
                context.Progress += progressDeltaPerItem;
            }
        }

        #endregion Input Types

        /// <summary>
        /// Progress is measured from 0 to 100; every job divides this by its item count plus its
        /// refresh steps.
        /// </summary>
        private const double _HUNDRED_PERCENT = 100;
        /// <summary>
        /// Refresh step added for jobs that end with UpdateJobContextBasedOnResult; e.g. 4 revoked
        /// products give 100 / (4 + 1) = 20 per step.
        /// </summary>
        private const int _LICENSE_REFRESH_STEP_COUNT = 1;

        private readonly ICodeMeterLicenseInfoServiceContract _CodeMeterLicenseInfoService;
        private readonly ICodeMeterTicketInfoServiceContract _CodeMeterTicketInfoService;
        private readonly IThalesLicenseServiceContract _ThalesLicenseService;
        private readonly INotificationServiceContract _NotificationService;
        private readonly ILoggerFactory _LoggerFactory;
        private readonly ILogger<LicenseService> _Logger;
        private readonly AsyncRefreshSynchronizer _AsyncRefreshSynchronizer;

        private DateTime? _TimeOfLastRefresh;
        /// <summary>
        /// Stored as a long 0 or 1 so the RefreshNecessary property can read and write it through
        /// the interlocked helpers from event threads while a refresh runs.
        /// </summary>
        private long _RefreshNecessary;
        private IReadOnlyList<ILicenseProduct> _Products = Array.Empty<ILicenseProduct>();
        private IReadOnlyList<ILicense> _ActiveLicenses = Array.Empty<ILicense>();
        /// <summary>
        /// Filled once in the constructor with one command per supported technology; an item of any
        /// other technology makes ActivateAndInstallAsync fail with a log entry.
        /// </summary>
        private readonly Dictionary<LicenseTechnology, IActivationCommand> _ActivationCommands = new();

        [ImportingConstructor]
        public LicenseService(
            [Import] ICodeMeterLicenseInfoServiceContract codeMeterLicenseInfoService,
            [Import] ICodeMeterTicketInfoServiceContract codeMeterTicketInfoService,
            [Import] IThalesLicenseServiceContract thalesLicenseService,
            [Import] INotificationServiceContract notificationService,
            [Import] ILoggerFactory loggerFactory)
        {
            _CodeMeterLicenseInfoService = codeMeterLicenseInfoService;
            _CodeMeterTicketInfoService = codeMeterTicketInfoService;
            _ThalesLicenseService = thalesLicenseService;
            _NotificationService = notificationService;

            _LoggerFactory = loggerFactory;
            _Logger = new Logger<LicenseService>(loggerFactory);
            // The synchronizer decides in RefreshAsync whether a caller gets to run a refresh or
            // can return because one already ran; IsRefreshing reads its blocked state.
            _AsyncRefreshSynchronizer = new AsyncRefreshSynchronizer(_Logger);

            // Thales dongle changes trigger or queue a refresh through
            // OnThalesLicenseServicePropertyChanged.
            _ThalesLicenseService.PropertyChanged += OnThalesLicenseServicePropertyChanged;

            // Dongles already present are passed as one Added batch before subscribing, so the
            // Thales service learns about them too. The handler is async void, so the constructor
            // continues at its first await and does not wait for all devices.
            OnCodeMeterLicenseInfoServiceDonglesChanged(new DonglesChangedEventArgs { Added = _CodeMeterLicenseInfoService.Dongles.ToList() });
            _CodeMeterLicenseInfoService.DonglesChanged += OnCodeMeterLicenseInfoServiceDonglesChanged;

            // Both commands get this instance so their refresh step calls back into RefreshAsync.
            _ActivationCommands.Add(LicenseTechnology.Wibu, new WibuActivationCommand(this, codeMeterTicketInfoService, loggerFactory));
            _ActivationCommands.Add(LicenseTechnology.Thales, new ThalesActivationCommand(this, thalesLicenseService, loggerFactory));

            _Logger.LogTrace("Service is started");
        }

        #region Public Interface

        /// <summary>
        /// True while the synchronizer blocks access, i.e. while a refresh is running; RefreshAsync
        /// raises change notifications for it at its start and end.
        /// </summary>
        public bool IsRefreshing => _AsyncRefreshSynchronizer.IsAccessBlocked;

        public bool IsOnline => _ThalesLicenseService.IsOnline;

        public DateTime? TimeOfLastRefresh
        {
            get => _TimeOfLastRefresh;
            private set => SetProperty(ref _TimeOfLastRefresh, value);
        }

        public IReadOnlyList<ILicenseProduct> Products
        {
            get => _Products;
            private set => SetProperty(ref _Products, value);
        }

        public IReadOnlyList<string> Dongles => _ThalesLicenseService.Dongles;

        public IReadOnlyList<ILicense> ActiveLicenses
        {
            get => _ActiveLicenses;
            private set => SetProperty(ref _ActiveLicenses, value);
        }

        /// <summary>
        /// Set by the dongle handler when a refresh is already running, cleared at the top of each
        /// loop pass in RefreshAsync.
        /// </summary>
        private bool RefreshNecessary
        {
            get => GetLongPropertyInterlocked(ref _RefreshNecessary) == 1L;
            set => SetLongPropertyInterlocked(ref _RefreshNecessary, value ? 1L : 0L);
        }

        public async Task RefreshAsync(bool forceRefresh = false)
        {
            // Returns null when a refresh that finished while this caller waited already covers
            // the request; forceRefresh asks for fresh access so the caller runs its own refresh
            // anyway.
            var refreshContext = await _AsyncRefreshSynchronizer.GetRefreshContextAsync(getFreshAccess: forceRefresh).ConfigureAwait(false);
            if (refreshContext is null)
            {
                // Another thread already performed this refresh
                return;
            }
            _Logger.LogDebug("Start refreshing licenses");

            // Disposing the context releases the synchronizer, so the blocked state ends before
            // the final IsRefreshing notification.
            using (refreshContext)
            {
                try
                {
                    do
                    {
                        // Cleared before fetching so a dongle change during this pass sets it
                        // again and the while condition runs one more pass with the new hardware
                        // state.
                        RefreshNecessary = false;
                        OnPropertyChanged(nameof(IsRefreshing));

                        using var logScope = _Logger.LogInformationStopwatch(nameof(RefreshAsync));

                        // Executed in parallel since as of time of implementation Thales/CodeMeter is not written thread-safe
                        // and calling GetProductsAsync() of the concrete service names its own context-specific operation name
                        // => is blocking each other.
                        _Logger.LogDebug("Refreshing all license products");
                        // Both methods catch their own exceptions and return empty lists, so
                        // WhenAll does not throw if one back end fails and the other's products
                        // are kept.
                        var tasks = new[] { GetWibuProductsAsync(), GetThalesProductsAsync(), };
                        var results = await Task.WhenAll(tasks).ConfigureAwait(false);
                        // Products from both back ends are flattened in task order, CodeMeter
                        // first, then Thales; setting the property notifies bound views.
                        Products = new ReadOnlyCollection<ILicenseProduct>(results.SelectMany(list => list).ToList());
                    }
                    while (RefreshNecessary);

                    // Computed once after the loop from the final Products: only active products,
                    // features with nonzero quantity, not expired, any technology.
                    ActiveLicenses = GetLicenses(false, true, null);

                    _Logger.LogInformation("Found {productCount} and {activeCount} licenses", Products.Count, ActiveLicenses.Count);
                }
                catch (Exception ex)
                {
                    _Logger.LogError(ex, "Error while refreshing licenses");
                }

                // Set even when the refresh threw, so the time marks the last attempt, not the
                // last success.
                TimeOfLastRefresh = DateTime.Now;
            }

            // Raised after the using block so listeners see IsRefreshing already false.
            OnPropertyChanged(nameof(IsRefreshing));
            _Logger.LogDebug("Finished refreshing licenses");
        }

        /// <summary>
        /// Filters the current Products snapshot; see the static overload for the filter and
        /// deduplication rules.
        /// </summary>
        public IReadOnlyList<ILicense> GetLicenses(bool ignoreQuantity, bool? getOnlyActive, LicenseTechnology? technology, bool ignoreExpiryDate = false)
            => GetLicenses(Products, ignoreQuantity, getOnlyActive, technology, ignoreExpiryDate);

        public async Task<ActivatableIdResponse> ResolveActivatableIdAsync(string id, bool forceOffline)
        {
            // IDs the ticket service recognizes are handled as Wibu; anything else is left to the
            // Thales service to resolve.
            if (await _CodeMeterTicketInfoService.GetIsWibuTicketIdAsync(id, forceOffline).ConfigureAwait(false))
            {
                // Wibu IDs cannot be checked offline, so with forceOffline the ID comes back in
                // Invalid with a not-supported message; online it is passed as Valid without
                // further checks.
                return forceOffline
                    ? new ActivatableIdResponse
                    {
                        Valid = null,
                        Invalid = new List<InvalidLicenseActivatableId>()
                        {
                            new InvalidLicenseActivatableId(id, LicenseTechnology.Wibu, new ResourcesLocalizationData(LocalizationKey.KeyLICIDWibuForOfflineCheckNotSupported)),
                        },
                    }
                    : new ActivatableIdResponse { Valid = new List<ILicenseActivatableId> { new LicenseActivatableId { Id = id, Technology = LicenseTechnology.Wibu } }, Invalid = null };
            }

            return await _ThalesLicenseService.ResolveActivatableIdAsync(id, forceOffline).ConfigureAwait(false);
        }

        public async Task<bool> ActivateAndInstallAsync(IActivateAndInstallLicenseJobContext context)
        {
            // Progress starts at zero; every later step only adds to it or sets it to 100.
            context.Progress = 0;

            UpdateJobContextStatus(
                context,
                LicenseJobState.Active,
                new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryActivateAndInstallRunning));

            var activatableItems = context.GetActivatableItems();
            // With no items nothing is activated; the job ends at 100 percent with a warning and
            // still counts as successful.
            if (activatableItems.Count == 0)
            {
                // We skip calling an external module
                context.Progress = _HUNDRED_PERCENT;

                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Warning,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryActivateNoLicensesActivated));

                return true;
            }

            // Only the first item decides the technology, so a mixed list is processed entirely by
            // that item's command.
            var firstItem = activatableItems[0];
            // An unsupported technology ends the job with an error entry tied to the first item;
            // progress is left where it is.
            if (!_ActivationCommands.TryGetValue(firstItem.ActivatableId.Technology, out var activationCommand))
            {
                var message = new ResourcesLocalizationData(LocalizationKey.KeyLICExLogEntryActivatableIdNotSupported);
                context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, firstItem.Guid, LicenseJobState.Error, message));

                return false;
            }

            // Example: 3 Wibu items give 100 / (3 + 2) = 20, so execution adds 60 and the two
            // refresh steps add 40, reaching 100.
            var progressDeltaPerItem = _HUNDRED_PERCENT / (activatableItems.Count + activationCommand.AdditionalStepCount);
            var result = await activationCommand.ExecuteAsync(context, progressDeltaPerItem).ConfigureAwait(false);
            // Only a full or partial success is followed by a refresh; after a failure there is
            // nothing new to show.
            if (result is LicenseProcessingResult.Succeeded or LicenseProcessingResult.PartiallySucceeded)
            {
                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Active,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryOperationFinished));

                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Active,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryRefreshAll),
                    LicenseJobContextLogIdentifiers.LicenseRefreshLogID);

                // The refresh log entries use LicenseRefreshLogID as their Guid, so the running
                // and succeeded entries share one ID.
                await activationCommand.RefreshLicensesAsync(context, progressDeltaPerItem).ConfigureAwait(false);

                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Success,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryRefreshAllSucceeded),
                    LicenseJobContextLogIdentifiers.LicenseRefreshLogID);
            }
            else
            {
                // Without the refresh steps, progress would stop short of 100, so it is set
                // directly.
                context.Progress = _HUNDRED_PERCENT;

                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Warning,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryRefreshAllSkipped),
                    LicenseJobContextLogIdentifiers.LicenseRefreshLogID);
            }

            var infoOfActivation = GetResultMessage(result);
            // A partial success is logged with the Error state and also makes the method return
            // false.
            UpdateJobContextStatus(
                context,
                result is LicenseProcessingResult.Failed or LicenseProcessingResult.PartiallySucceeded ? LicenseJobState.Error : LicenseJobState.Success,
                infoOfActivation);

            // After a Thales activation, the service's PreserveActivatedInformationAsync runs
            // whatever the result was.
            if (firstItem.ActivatableId.Technology == LicenseTechnology.Thales)
            {
                await _ThalesLicenseService.PreserveActivatedInformationAsync().ConfigureAwait(false);
            }

            // True only for Succeeded, or any result value other than Failed and
            // PartiallySucceeded.
            return result is not (LicenseProcessingResult.Failed or LicenseProcessingResult.PartiallySucceeded);
        }

        public async Task<bool> ImportActivatedInformationAndInstallAsync(IImportActivatedInformationAndInstallLicenseJobContext context)
        {
            // One step per import file plus one for the refresh; UpdateJobContextBasedOnResult
            // then sets progress to 100 either way.
            var progressDeltaPerItem = _HUNDRED_PERCENT / (context.ImportFileNames.Count + _LICENSE_REFRESH_STEP_COUNT);
            var result = await _ThalesLicenseService.ImportActivatedInformationAndInstallAsync(context, progressDeltaPerItem).ConfigureAwait(false);

            // Logs the outcome and refreshes the licenses only on full or partial success.
            await UpdateJobContextBasedOnResult(context, result).ConfigureAwait(false);
            // Runs after the refresh and whatever the result was.
            await _ThalesLicenseService.PreserveActivatedInformationAsync().ConfigureAwait(false);

            return result is not (LicenseProcessingResult.Failed or LicenseProcessingResult.PartiallySucceeded);
        }

        public async Task<LicenseExportResponse> ExportActivationInformationAsync(IExportActivationInformationLicenseJobContext context)
        {
            // Export is offered only for Thales items; only the first item is checked, as in
            // activation.
            var activatableItems = context.GetActivatableItems();
            if (activatableItems.Count == 0)
            {
                // Failure responses carry empty strings and a localized reason for the message
                // box.
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateExportNoLicenses));
            }

            if (activatableItems[0].ActivatableId.Technology == LicenseTechnology.Wibu)
            {
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateExportNotSupported));
            }

            return await _ThalesLicenseService.ExportActivationInformationAsync(context).ConfigureAwait(false);
        }

        public async Task<bool> RevokeAndUninstallAsync(IRevokeAndUninstallLicenseJobContext context)
        {
            // One step per product to revoke plus one refresh step, as in the import job.
            var progressDeltaPerItem = _HUNDRED_PERCENT / (context.ProductsToRevoke.Count + _LICENSE_REFRESH_STEP_COUNT);
            var result = await _ThalesLicenseService.RevokeAndUninstallAsync(context, progressDeltaPerItem).ConfigureAwait(false);
            await UpdateJobContextBasedOnResult(context, result)
                .ConfigureAwait(false);

            return result is not (LicenseProcessingResult.Failed or LicenseProcessingResult.PartiallySucceeded);
        }

        public async Task<LicenseExportResponse> ExportRevocationInformationAndUninstallAsync(IExportRevocationInformationAndUninstallLicenseJobContext context)
        {
            var productsToRevoke = context.ProductsToRevoke;
            if (productsToRevoke.Count == 0)
            {
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateRevocationNoLicenses));
            }

            // Any Wibu product in the batch rejects the whole export, unlike
            // ExportActivationInformationAsync, which checks only the first item.
            if (productsToRevoke.Any(p => p.Technology is LicenseTechnology.Wibu))
            {
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateRevocationNotSupported));
            }

            var result = await _ThalesLicenseService.ExportRevocationInformationAndUninstallAsync(context).ConfigureAwait(false);
            // The response's IsSuccessful is mapped onto Succeeded or Failed so the common job
            // update path can log and refresh.
            await UpdateJobContextBasedOnResult(
                    context,
                    result.IsSuccessful ? LicenseProcessingResult.Succeeded : LicenseProcessingResult.Failed)
                .ConfigureAwait(false);

            return result;
        }

        public async Task<LicenseExportResponse> ExportActivatedInformationAsync(IExportActivatedInformationLicenseJobContext context)
        {
            // Checked in order: missing product, missing path, wrong technology; the first one
            // that applies gives the message.
            if (context.ProductToExport is null)
            {
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateActivatedNoLicense));
            }

            if (context.ExportFilePath is null)
            {
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateActivatedNoExportFile));
            }

            if (context.ProductToExport.Technology != LicenseTechnology.Thales)
            {
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(LocalizationKey.KeyLICParameterMessageBoxCreateActivatedNotSupported));
            }

            return await _ThalesLicenseService.ExportActivatedInformationAsync(context).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when there is no product or it is not a Thales product; otherwise the
        /// Thales service builds the name.
        /// </summary>
        public string? GetActivatedInformationFileName(IExportActivatedInformationLicenseJobContext context)
        {
            if (context.ProductToExport is null)
            {
                return null;
            }

            if (context.ProductToExport.Technology != LicenseTechnology.Thales)
            {
                return null;
            }

            return _ThalesLicenseService.GetActivatedInformationFileName(context);
        }

        #endregion Public Interface

        #region Private Implementation

        /// <summary>
        /// Any result other than Succeeded or PartiallySucceeded, including Failed, gets the failed
        /// message.
        /// </summary>
        private static ResourcesLocalizationData GetResultMessage(LicenseProcessingResult activationResult)
            => activationResult switch
            {
                LicenseProcessingResult.Succeeded => new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryActivateAndInstallSucceeded),
                LicenseProcessingResult.PartiallySucceeded => new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryActivateAndInstallPartiallySucceeded),
                _ => new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryActivateAndInstallFailed),
            };

        /// <summary>
        /// guid defaults to Guid.Empty for entries not tied to one item; refresh entries pass
        /// LicenseRefreshLogID instead.
        /// </summary>
        private void UpdateJobContextStatus(ILicenseJobContext context, LicenseJobState status, ResourcesLocalizationData message, Guid guid = default)
        {
            context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, guid, status, message));
            // The message is also formatted for the log together with the current progress.
            _Logger.LogInformation("Updated job context status. Message: {message}; Progress: {progress}", ((UILocalizationData)message).GetLocalizedAndFormatted(null), context.Progress);
        }

        /// <summary>
        /// Shared end of the Thales-backed jobs: on full or partial success it logs, runs a full
        /// RefreshAsync between the refresh running and succeeded entries, otherwise it logs that
        /// the refresh was skipped.
        /// </summary>
        private async Task UpdateJobContextBasedOnResult(ILicenseJobContext context, LicenseProcessingResult result)
        {
            if (result is LicenseProcessingResult.Succeeded or LicenseProcessingResult.PartiallySucceeded)
            {
                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Active,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryOperationFinished));

                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Active,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryRefreshAll),
                    LicenseJobContextLogIdentifiers.LicenseRefreshLogID);

                _Logger.LogDebug("Refreshing all licenses");
                // Uses this service's own RefreshAsync, so it may return early through the
                // synchronizer if another caller's refresh covers it.
                await RefreshAsync().ConfigureAwait(false);

                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Success,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryRefreshAllSucceeded),
                    LicenseJobContextLogIdentifiers.LicenseRefreshLogID);
            }
            else
            {
                UpdateJobContextStatus(
                    context,
                    LicenseJobState.Warning,
                    new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLogEntryRefreshAllSkipped),
                    LicenseJobContextLogIdentifiers.LicenseRefreshLogID);
            }

            // Set on both branches so every job using this helper ends at 100 percent.
            context.Progress = _HUNDRED_PERCENT;
        }

        /// <summary>
        /// Fetches Thales products and turns every failure into an empty list, so RefreshAsync
        /// keeps going with the CodeMeter products.
        /// </summary>
        private async Task<IReadOnlyList<ILicenseProduct>> GetThalesProductsAsync()
        {
            try
            {
                var (licenseProducts, errors) = await _ThalesLicenseService.GetProductsAsync().ConfigureAwait(false);

                foreach (var error in errors)
                {
                    _Logger.LogWarning("Error while getting Thales Licenses: {error}", error);
                }

                // Each error is logged separately, but the user gets only one notification per
                // fetch.
                if (errors.Any())
                {
                    _NotificationService.AddNotification(new NotificationData(NotificationType.Error, new ResourcesSerializableLocalizationData(LocalizationKey.KeyLICExNotificationThalesError), null), true);
                }

                // Products returned alongside errors are still used; a null list becomes empty.
                return licenseProducts ?? Array.Empty<ILicenseProduct>();
            }
            catch (Exception ex)
            {
                // We suppress all exceptions not to risk further operation - it is safe to do so because we are not saving the license data so the server does not clear feature on next refresh.
                _Logger.LogError(ex, "Error while getting Thales Licenses");
            }

            // Reached only after an exception was caught.
            return Array.Empty<ILicenseProduct>();
        }

        #endregion Private Implementation

        #region Wibu Licenses

        /// <summary>
        /// Refreshes the CodeMeter license data first so Licenses reflects the current containers,
        /// then turns it into grouped products.
        /// </summary>
        private async Task<IReadOnlyList<ILicenseProduct>> GetWibuProductsAsync()
        {
            try
            {
                await _CodeMeterLicenseInfoService.RefreshAsync().ConfigureAwait(false);
                var validLicenses = _CodeMeterLicenseInfoService.Licenses;
                var features = WibuLicenseGenerator.GetFeatures(validLicenses, _LoggerFactory);
                // GetFeatures is a lazy iterator, so its work, including the NotSupportedException
                // for unknown product codes, runs inside this ToList and is caught below.
                return WibuLicenseGenerator.GroupFeatures(features).ToList();
            }
            catch (Exception ex)
            {
                // We suppress all exceptions not to risk further operation - it is safe to do so because we are not saving the license data so the server does not clear feature on next refresh.
                _Logger.LogError(ex, "Error while getting Wibu Licenses");
            }

            return Array.Empty<ILicenseProduct>();
        }

        #endregion Wibu Licenses

        #region Event Handling

        /// <summary>
        /// Passes CodeMeter dongle additions and removals to the Thales service as custom devices.
        /// As an async void handler it must catch everything itself, since no caller can observe
        /// its exceptions.
        /// </summary>
        private async void OnCodeMeterLicenseInfoServiceDonglesChanged(DonglesChangedEventArgs args)
        {
            try
            {
                // A null list makes the comparison false, so null and empty lists are both
                // skipped.
                if (args.Added?.Count() > 0)
                {
                    foreach (var device in args.Added)
                    {
                        await _ThalesLicenseService.AddCustomDeviceAsync(device).ConfigureAwait(false);
                    }
                }

                // Removals run after all additions, each awaited one by one; the first failing
                // call stops the rest and is only logged.
                if (args.Removed?.Count() > 0)
                {
                    foreach (var device in args.Removed)
                    {
                        await _ThalesLicenseService.RemoveCustomDeviceAsync(device).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Error while handling Wibu dongles changed");
            }
        }

        /// <summary>
        /// Only a change of the Thales Dongles property matters here; other property names are
        /// ignored.
        /// </summary>
        private void OnThalesLicenseServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IThalesLicenseServiceContract.Dongles))
            {
                _Logger.LogInformation("A dongle was plugged in or out");
                OnPropertyChanged(nameof(Dongles));
                // Starts a refresh only when none is running, else sets RefreshNecessary so the
                // running loop fetches once more.
                if (!IsRefreshing)
                {
                    _Logger.LogInformation("Refreshing licenses after dongle change");
                    // The task is not awaited, so the handler returns at once while the refresh
                    // runs on.
                    RefreshAsync().ConfigureAwait(false);
                }
                else
                {
                    _Logger.LogInformation("Refresh is already running, queueing another refresh");
                    RefreshNecessary = true;
                }
            }
        }

        #endregion Event Handling

        /// <summary>
        /// Builds the flat license list from products in five steps: optional technology filter,
        /// optional active-state filter, expiry filter unless ignored, features with nonzero
        /// quantity unless ignored, then one license per feature name and version range.
        /// </summary>
        private static IReadOnlyList<ILicense> GetLicenses(IEnumerable<ILicenseProduct> products, bool ignoreQuantity, bool? getOnlyActive, LicenseTechnology? technology, bool ignoreExpiryDate)
        {
            // Taken once so every product in this call is compared with the same moment.
            var now = DateTime.Now;
            // Within each name-and-version group the product with the lowest LicenseType value
            // wins; e.g. the same feature from two products of type values 0 and 3 keeps the type
            // 0 product. Null getOnlyActive or technology means that filter is off.
            return new ReadOnlyCollection<ILicense>(
                products
                .Where(product => !technology.HasValue || product.Technology == technology.Value)
                .Where(product => !getOnlyActive.HasValue || product.IsActive == getOnlyActive.Value)
                .Where(product => ignoreExpiryDate || product.ExpiryDate > now)
                .SelectMany(product => product.Features.Where(feature => ignoreQuantity || feature.Quantity != 0).Select(feature => (product, feature)))
                .GroupBy(tuple => $"{tuple.feature.Name}_{tuple.feature.VersionRange}")
                .Select(group => group.MinBy(tuple => (int)(tuple.product.Type)))
                .Select(tuple => (ILicense)new License(tuple.product, tuple.feature))
                .ToList());
        }

        #region Nested Types

        /// <summary>
        /// Plain data holder used by ResolveActivatableIdAsync for Wibu IDs; ExtendedInfo is left
        /// null there.
        /// </summary>
        private class LicenseActivatableId : ILicenseActivatableId
        {
            public string Id { get; set; } = default!;

            public LicenseTechnology Technology { get; set; }

            public LicenseActivatableIdExtendedInfo? ExtendedInfo { get; set; }
        }

        /// <summary>
        /// One versioned or unversioned feature of a CodeMeter license; its product code becomes
        /// the feature Name, so features of one product code differ only by version.
        /// </summary>
        private class WibuLicenseFeature : ILicenseFeature
        {
            public WibuLicenseFeature(ILoggerFactory loggerFactory, ICodeMeterLicense license, Version? version = null, string? displayVersion = null)
            {
                if (license == null)
                {
                    throw new ArgumentNullException(nameof(license));
                }

                DisplayVersion = displayVersion ?? string.Empty;
                // An exact version in bracket notation, e.g. version 2022.0 gives "[2022.0]"; with
                // no version the range is null.
                VersionRange = version != null ? new VersionRange("[" + version + "]", loggerFactory) : null;
                // Invariant culture keeps the name the same on every locale, e.g. "1500".
                Name = license.ProductCode.ToString(CultureInfo.InvariantCulture);
                DisplayName = license.Name;
                Quantity = license.LicenseQuantity;
            }

            public string Name { get; }

            public string DisplayName { get; }

            public IVersionRange? VersionRange { get; }

            public string DisplayVersion { get; }

            public uint Quantity { get; }
        }

        /// <summary>
        ///     Generates a license from a given <see cref="ICodeMeterLicense" /> and a <see cref="Version" />.
        /// </summary>
        private static class WibuLicenseGenerator
        {
            #region Nested Types

            /// <summary>
            /// Inclusive product code range with the feature-map mask that marks its version bits.
            /// </summary>
            private record ProductCodeRange
            {
                public uint Min { get; init; }

                public uint Max { get; init; }

                public uint FeatureMap { get; init; }

                /// <summary>
                /// Both bounds are inclusive, so 1279 and 2499 fall inside their ranges.
                /// </summary>
                public bool InRange(uint value) => value >= Min && value <= Max;
            }

            #endregion Nested Types

            // This range does not include features of interest ( bits 13 and more are not set indicating that no features of
            // interest are set)
            private static readonly ProductCodeRange _ProductCodeRangeToIgnore = new() { Min = 0, Max = 1279 };

            /// <summary>
            /// Add-on range; GetFeatures yields one unversioned feature for these and never uses
            /// this mask.
            /// </summary>
            private static readonly ProductCodeRange _ZenlelioInspectAddOnRange = new() { Min = 2500, Max = 2599, FeatureMap = 258048 };

            /// <summary>
            /// Version bits for codes 1280 to 2499; bit 14 (16384) is set in 258048, so it passes
            /// the AND in GetFeatures.
            /// </summary>
            private static readonly ProductCodeRange _ZenlelioInspectRange = new() { Min = 1280, Max = 2499, FeatureMap = 258048 };
            /// <summary>
            /// Mask 7 keeps only bits 0 to 2, which GetProductVersion maps to 2.6, 2.8 and 3.0.
            /// </summary>
            private static readonly ProductCodeRange _ZreRange = new() { Min = 3000, Max = 4000, FeatureMap = 7 };

            private const uint _MIN_PRODUCT_CODE_TO_IGNORE = 0u;
            private const uint _MAX_PRODUCT_CODE_TO_IGNORE = 1279u;

            private const uint _MIN_ADD_ON_PRODUCT_CODE = 2500u;
            private const uint _MAX_ADD_ON_PRODUCT_CODE = 2599u;

            private const uint _MIN_ZI_PRODUCT_CODE = 1280u;
            private const uint _MAX_ZI_PRODUCT_CODE = 2499u;

            private const uint _MIN_ZRE_PRODUCT_CODE = 3000u;
            private const uint _MAX_ZRE_PRODUCT_CODE = 4000u;

            private const uint _MAX_BIT_INDEX_TO_IGNORE = 12u;
            private const uint _MIN_BIT_INDEX_TO_IGNORE = 3u;

            private const uint _ZI_VERSION_BITS = 258048u;
            private const uint _ZRE_VERSION_BITS = 7u;

            /// <summary>
            ///     Returns a list of base features of a <see cref="ICodeMeterLicense" />.
            /// </summary>
            /// <param name="licenses">A list of <see cref="ICodeMeterLicense" />.</param>
            /// <returns>
            ///     A list of <see cref="ILicenseFeature" /> and its corresponding <see cref="ICodeMeterLicense" />.
            /// </returns>
            public static IEnumerable<(ICodeMeterLicense license, ILicenseFeature feature)> GetFeatures(IEnumerable<ICodeMeterLicense> licenses, ILoggerFactory loggerFactory)
            {
                // A null input yields nothing instead of throwing; null entries inside the list
                // are skipped below.
                if (licenses == null)
                {
                    yield break;
                }

                // Range checks run in order: ignored codes, then add-ons, then versioned products;
                // any other code throws in DetermineProductFeatureMap.
                foreach (var license in licenses.Where(l => l != null))
                {
                    var featureMap = license.FeatureMap;

                    // does not include features of interest
                    if (_ProductCodeRangeToIgnore.InRange(license.ProductCode))
                    {
                        // Codes 0 to 1279 produce no features at all.
                        continue;
                    }

                    // Zenlelio Inspect Add Ons, no versions
                    if (_ZenlelioInspectAddOnRange.InRange(license.ProductCode))
                    {
                        // Add-on licenses give exactly one feature without version, whatever bits
                        // their feature map has.
                        yield return (license, new WibuLicenseFeature(loggerFactory, license));
                        continue;
                    }

                    // Determine products ( ZI / ZRE ) version bits
                    var productFeatureMap = DetermineProductFeatureMap(license.ProductCode);

                    // Determine features
                    var licenseBits = featureMap.GetSetBits();
                    // Each set bit outside 3 to 12 gives its own feature, so a license with bits
                    // 14 and 15 set yields two features, versions 2022 and 2023.
                    foreach (var bit in licenseBits)
                    {
                        // Skipping versions that are no features of interest
                        if (IsBitIndexInIgnoredProductRange(bit))
                        {
                            // Bits 3 to 12 are skipped for every product range.
                            continue;
                        }

                        // trim the other bits to get a clean bit value for our product
                        featureMap = 0u.SetBit(bit);
                        // The single bit is ANDed with the product mask; a bit outside the mask
                        // gives 0 and thus an unversioned feature, e.g. bit 13 on a ZRE license
                        // gives 8192 & 7 = 0.
                        var (version, displayVersion) = GetProductVersion(productFeatureMap & featureMap);

                        // Each yielded feature is paired with its source license so GroupFeatures
                        // can group by container.
                        yield return (license, new WibuLicenseFeature(loggerFactory, license, version, displayVersion));
                    }
                }
            }

            /// <summary>
            ///     Groups a collection of licenses and features into a list of <see cref="ILicense" />.
            /// </summary>
            /// <param name="distinctLicenses">
            ///     A list of <see cref="ICodeMeterLicense" /> and <see cref="ILicenseFeature" /> to group.
            /// </param>
            /// <returns>A list of <see cref="ILicense" />.</returns>
            internal static IEnumerable<ILicenseProduct> GroupFeatures(IEnumerable<(ICodeMeterLicense license, ILicenseFeature feature)>? distinctLicenses)
            {
                // Null input gives an empty product list.
                if (distinctLicenses == null)
                {
                    return Array.Empty<ILicenseProduct>();
                }

                // One product per container (mask-serial) and expiry time, so licenses of one
                // container with different expiry dates become separate products.
                return distinctLicenses
                       .GroupBy(info => (id: $"{info.license.Container.Mask}-{info.license.Container.Serial}", exp: info.license.EffectiveExpirationTime?.ToDateTime()))
                       .Select(group =>
                       {
                           var features = group.Select(item => item.feature).ToList();
                           // Features without a version range sort first, versioned ones by
                           // ascending minimum version.
                           features.Sort((x, y) =>
                           {
                               if (x?.VersionRange == y?.VersionRange)
                               {
                                   return 0;
                               }

                               if (x?.VersionRange == null)
                               {
                                   return -1;
                               }

                               if (y?.VersionRange == null)
                               {
                                   return 1;
                               }

                               // Both ranges are non-null here because the earlier checks returned
                               // for every null case.
                               return x.VersionRange.MinVersion.CompareTo(y.VersionRange.MinVersion);
                           });
                           // The first license of the group provides container, expiry and firm
                           // code for the whole product.
                           return new WibuLicenseProduct(group.FirstOrDefault().license, features);
                       })
                       .OrderBy(group => group.Name);
            }

            /// <summary>
            /// Returns the version-bit mask of the product code's range; add-on codes never get
            /// here because GetFeatures handles them first.
            /// </summary>
            private static uint DetermineProductFeatureMap(in uint productCode)
            {
                if (_ZenlelioInspectRange.InRange(productCode))
                {
                    return _ZenlelioInspectRange.FeatureMap;
                }

                if (_ZreRange.InRange(productCode))
                {
                    return _ZreRange.FeatureMap;
                }

                // Add-On is handled separately
                throw new NotSupportedException($"Not supported product code {productCode} was detected");
            }

            /// <summary>
            /// Inclusive on both ends: 3 and 12 are ignored, 2 and 13 are not.
            /// </summary>
            private static bool IsBitIndexInIgnoredProductRange(in uint value) => value <= _MAX_BIT_INDEX_TO_IGNORE && value >= _MIN_BIT_INDEX_TO_IGNORE;

            /// <summary>
            /// Expects a value with at most one set bit; an unlisted value, including 0, gives no
            /// version and an empty display string.
            /// </summary>
            private static (Version? version, string displayVersion) GetProductVersion(in uint featureMap)
            {
                // based on raw bit array (lows right are bits that represent versions
                return featureMap switch
                {
                    1 => (new Version(2, 6), "2.6"),
                    2 => (new Version(2, 8), "2.8"),
                    4 => (new Version(3, 0), "3.0"),
                    8192 => (new Version(2021, 0), "2021"), // ZI2021       BIT13  8192
                    16384 => (new Version(2022, 0), "2022"), // ZI2022       BIT14  16384
                    32768 => (new Version(2023, 0), "2023"), // ZI2023       BIT15  32768
                    65536 => (new Version(2024, 0), "2024"), // ZI2024       BIT16  65536
                    131072 => (new Version(2025, 0), "2025"), // ZI2025       BIT17  131072
                    _ => (null, string.Empty), // unknown version
                };
            }
        }

        /// <summary>
        /// Product built from one CodeMeter container; Technology is Wibu, IsActive is always true,
        /// and Id and ActivationId are empty.
        /// </summary>
        private class WibuLicenseProduct : ILicenseProduct
        {
            /// <summary>
            /// CmActId string that marks a dongle container in GetLockCriteria.
            /// </summary>
            private const string _DONGLE_CM_ACT_ID_STR = "1000";
            private const uint _SUBSCRIPTION_TRIAL_MIN_CM_ACT_ID = 2200u;
            private const uint _PRO_FREE_MIN_CM_ACT_ID = 2100u;
            /// <summary>
            /// Firm code that picks SubscriptionPro over SubscriptionProTest for CmActIds of 2200
            /// and up.
            /// </summary>
            private const uint _SUBSCRIPTION_FIRM_CODE = 600449u;

            /// <summary>
            /// A new Guid is created for every instance, so each refresh gives the same container a
            /// different Guid.
            /// </summary>
            public Guid Guid { get; } = Guid.NewGuid();

            /// <summary>
            /// Throws when the license or its container is null, and when features is null.
            /// </summary>
            public WibuLicenseProduct(ICodeMeterLicense license, IReadOnlyList<ILicenseFeature> features)
            {
                if (license?.Container is null)
                {
                    throw new ArgumentNullException(nameof(license));
                }

                var entitlementName = $"{license.Container.Mask}-{license.Container.Serial}";
                // A missing expiration time becomes DateTime.MaxValue, so the product never
                // expires in GetLicenses or IsExpired.
                ExpiryDate = (license.EffectiveExpirationTime?.ToDateTime() ?? DateTime.MaxValue).ToLocalTime();
                Name = !string.IsNullOrWhiteSpace(license.Container.ContainerName)
                    ? license.Container.ContainerName + " (" + entitlementName + ")"
                    : entitlementName;
                EntitlementId = entitlementName;
                // Type is derived from the container's CmActId and the firm code; see GetType for
                // the ranges.
                Type = GetType(license.Container.CmActId, license.FirmCode);
                IsNetwork = license.Container.Server?.IsRemote ?? false;
                // Computed after IsNetwork, which it needs; a remote server takes precedence over
                // the dongle ID.
                LockCriteria = GetLockCriteria(license.Container.CmActId, IsNetwork);
                Version = null;
                DisplayVersion = string.Empty;
                Features = features ?? throw new ArgumentNullException(nameof(features));
                AdditionalValues = new List<(ILocalizationData key, string value)>
                {
                    (new ResourcesLocalizationData(LocalizationKey.KeyLICParameterNetworkServer), license.Container.Server?.IpAddress!),
                    (new ResourcesLocalizationData(LocalizationKey.KeyLICParameterEntitlementId), entitlementName),
                    (new ResourcesLocalizationData(LocalizationKey.KeyLICParameterCmActId), license.Container.CmActId!),
                    (new ResourcesLocalizationData(LocalizationKey.KeyLICParameterFirmCode), license.FirmCode.ToString(CultureInfo.InvariantCulture)),
                    (new ResourcesLocalizationData(LocalizationKey.KeyLICParameterLicenseTransferType), license.LicenseTransferType.ToString()),
                };
            }

            /// <summary>
            /// Compares with local time, matching the ExpiryDate conversion in the constructor.
            /// </summary>
            public bool IsExpired()
                => ExpiryDate < DateTime.Now;

            /// <summary>
            /// Example: "2050" gives Subscription, "2150" gives SubscriptionTest, "2300" with firm
            /// code 600449 gives SubscriptionPro, with another firm code SubscriptionProTest.
            /// </summary>
            private static LicenseType GetType(string cmActIdStr, uint firmCode)
            {
                // A non-numeric or null ID becomes 0 and is therefore classified as Subscription.
                if (!uint.TryParse(cmActIdStr, out var cmActId))
                {
                    cmActId = 0; // 0 symbolize unknown number
                }

                // if the license is based on a ctwiki license, it's ID is greater or equal to 2200.
                // This helps to distinguish subscription trials from subscriptions, as the firm code is 600449
                // in both cases.
                if (cmActId < _SUBSCRIPTION_TRIAL_MIN_CM_ACT_ID)
                {
                    if (cmActId < _PRO_FREE_MIN_CM_ACT_ID)
                    {
                        return LicenseType.Subscription;
                    }
                    return LicenseType.SubscriptionTest;
                }

                return firmCode == _SUBSCRIPTION_FIRM_CODE
                        ? LicenseType.SubscriptionPro
                        : LicenseType.SubscriptionProTest;
            }

            /// <summary>
            /// Remote containers count as network licenses whatever their CmActId; only a local
            /// "1000" container is a dongle.
            /// </summary>
            private static LicenseLockCriteria GetLockCriteria(string? cmActIdStr, bool isRemote)
            {
                if (isRemote)
                {
                    return LicenseLockCriteria.NetworkCount;
                }

                if (cmActIdStr == _DONGLE_CM_ACT_ID_STR)
                {
                    return LicenseLockCriteria.DonglePass;
                }

                return LicenseLockCriteria.None;
            }

            public IReadOnlyList<(ILocalizationData DisplayName, string Value)> AdditionalValues { get; }

            public string Name { get; }
            public Version? Version { get; }
            public string DisplayVersion { get; }
            public LicenseType Type { get; }
            public LicenseTechnology Technology => LicenseTechnology.Wibu;
            public LicenseLockCriteria LockCriteria { get; }
            public bool IsCloudLease => false;
            public bool IsNetwork { get; }
            public string Id => string.Empty;
            public string EntitlementId { get; }
            public string ActivationId => string.Empty;
            public DateTime ExpiryDate { get; }
            public bool IsActive => true;
            public IReadOnlyList<ILicenseFeature> Features { get; }
        }

        /// <summary>
        /// Pairs one product with one of its features; GetLicenses creates one per surviving
        /// feature.
        /// </summary>
        private sealed class License : ILicense, IEquatable<License>
        {
            private readonly ILicenseProduct _Product;
            private readonly ILicenseFeature _Feature;

            public License(ILicenseProduct product, ILicenseFeature feature)
            {
                _Product = product ?? throw new ArgumentNullException(nameof(product));
                _Feature = feature ?? throw new ArgumentNullException(nameof(feature));
            }

            #region ILicense Implementation

            public string Name => _Feature.Name;

            public string DisplayName => _Feature.DisplayName;

            public IVersionRange? VersionRange => _Feature.VersionRange;

            public LicenseType Type => _Product.Type;

            public DateTime ExpiryDate => _Product.ExpiryDate;

            /// <summary>
            /// Two licenses are equal when name, version range, type and expiry match, even if they
            /// come from different products.
            /// </summary>
            public bool Equals(LicenseService.License? other)
            {
                if (other is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return Equals(Name, other.Name)
                       && Equals(VersionRange, other.VersionRange)
                       && Equals(Type, other.Type)
                       && Equals(ExpiryDate, other.ExpiryDate);
            }

            /// <summary>
            /// Any ILicense that is not this License type compares unequal.
            /// </summary>
            public bool Equals(ILicense? other)
                => Equals(other as LicenseService.License);

            public override bool Equals(object? obj)
                => Equals(obj as LicenseService.License);

            /// <summary>
            /// Uses the same four values as Equals, so equal licenses hash alike.
            /// </summary>
            public override int GetHashCode()
                => HashCode.Combine(Name, VersionRange, Type, ExpiryDate);

            /// <summary>
            /// Goes through object.Equals, which handles nulls and then calls the Equals override
            /// above.
            /// </summary>
            public static bool operator ==(License? left, License? right)
                => Equals(left, right);

            public static bool operator !=(License? left, License? right)
                => !Equals(left, right);

            #endregion ILicense Implementation
        }

        #endregion Nested Types
    }
}
