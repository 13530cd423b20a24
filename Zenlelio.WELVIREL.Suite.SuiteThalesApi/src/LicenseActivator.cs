/*
 * Activates one licensable item online and records the outcome in a shared job context. Before
 * each operation, the code awaits a factory delegate to get a connector wrapper. ActivateAsync
 * forwards to ActivateProduct. ActivateProduct chooses one of two paths by lock criteria: a
 * fingerprint assignment, or an online activation followed by a local license install. After each
 * wrapper call it checks LastCallErrorMessage, and it passes the license ids and invalid items to
 * HandleActivationResult for the verdict. Remove takes the item out of the context, and the code
 * adds the per-item progress delta on every activation run, including failed and throwing ones.
 */
using System.Text;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using VelvoTro.TelemetryNetCommon;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
    /// <summary>
    /// Each instance handles a single Activatable. Job log entries and progress updates go to the
    /// context passed in, which other items of the same job share.
    /// </summary>
    internal class LicenseActivator
    {
        /// <summary>
        /// Invoked and awaited anew before each connector operation rather than cached. The local
        /// install after an online activation therefore asks for its own wrapper.
        /// </summary>
        private readonly Func<Task<IThreadSafeSwlConnectorWrapper>> _SwlConnectorWrapperFunc;
        private readonly IActivateAndInstallLicenseJobContext _Context;
        /// <summary>
        /// Added to the context's Progress once per ActivateProduct call. The constructor only
        /// accepts positive finite values.
        /// </summary>
        private readonly double _ProgressDeltaPerItem;
        private readonly Activatable _Activatable;
        private readonly ISuiteDialogServiceContract _DialogService;
        /// <summary>
        /// Not null-checked here. Every telemetry message passes it through
        /// TelemetryHelpers.ToTelemetryString together with the product id.
        /// </summary>
        private readonly string _TelemetryEntitlementId;
        private readonly string _TelemetryProductId;

        private readonly ILogger<LicenseActivator> _Logger;
        private readonly TelemetryLogger<LicenseActivator> _TelemetryLogger;

        public LicenseActivator(
            Func<Task<IThreadSafeSwlConnectorWrapper>> swlConnectorWrapperFunc,
            IActivateAndInstallLicenseJobContext context,
            double progressDeltaPerItem,
            Activatable activatable,
            ISuiteDialogServiceContract dialogService,
            ILoggerFactory loggerFactory,
            ITelemetryLoggerFactory telemetryLoggerFactory,
            string telemetryEntitlementId,
            string telemetryProductId)
        {
            _SwlConnectorWrapperFunc = swlConnectorWrapperFunc ?? throw new ArgumentNullException(nameof(swlConnectorWrapperFunc));
            _Context = context ?? throw new ArgumentNullException(nameof(context));
            _Activatable = activatable ?? throw new ArgumentNullException(nameof(activatable));
            _DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _TelemetryEntitlementId = telemetryEntitlementId;
            _TelemetryProductId = telemetryProductId;

            // Rejects NaN, both infinities and anything below double.Epsilon, so zero and negative
            // values throw. For example, 0.25 passes, while 0 and -0.1 raise
            // ArgumentOutOfRangeException.
            if (double.IsNaN(progressDeltaPerItem) ||
                double.IsInfinity(progressDeltaPerItem) ||
                (double.Epsilon > progressDeltaPerItem))
            {
                throw new ArgumentOutOfRangeException(nameof(progressDeltaPerItem));
            }
            _ProgressDeltaPerItem = progressDeltaPerItem;

            _Logger = new Logger<LicenseActivator>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
            _TelemetryLogger = new TelemetryLogger<LicenseActivator>(telemetryLoggerFactory);
        }

        /// <summary>
        /// The activation id, dongle id and license string are only non-null after a successful
        /// custom dongle activation. In every other case the caller gets just the success flag.
        /// </summary>
        public async Task<(bool activationSuccess, string? activationId, string? dongleId, string? licenseString)> ActivateAsync()
        {
            return await ActivateProduct().ConfigureAwait(false);
        }

        public void Remove()
        {
            // Starts as true, so an activatable id without ExtendedInfo is always removed as a
            // whole.
            var removeActivatableId = true;

            if (_Activatable.ActivatableId.ExtendedInfo is not null)
            {
                _Logger.LogDebug("Removing product with id {id}", _Activatable.Id);

                // SingleOrDefault throws InvalidOperationException when two products in the list
                // share the item's id.
                var product = _Activatable.ActivatableId.ExtendedInfo.Products.SingleOrDefault(
                    product => string.Equals(product.Id, _Activatable.Id, StringComparison.InvariantCulture));

                _ = _Activatable.ActivatableId.ExtendedInfo.Products.Remove(product!);

                // The parent id is dropped only when this removal left the product list empty. For
                // example, with two products, removing one leaves one, and the id stays in the
                // context.
                removeActivatableId = _Activatable.ActivatableId.ExtendedInfo.Products.Count == 0;
            }

            if (removeActivatableId)
            {
                _Logger.LogDebug("Removing whole activatable id {id}", _Activatable.ActivatableId.Id);

                _ = _Context.ActivatableIds.Remove(_Activatable.ActivatableId);
            }
        }

        /// <summary>
        /// Every exit path returns a tuple with the success flag first. The finally block advances
        /// progress whichever way the method leaves.
        /// </summary>
        private async Task<(bool activationSuccess, string? activationId, string? dongleId, string? licenseString)> ActivateProduct()
        {
            _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                "{contextId} - {entitlementId} - {productId} - license type of product to be activated: {lockCriteria}",
                _Context.Id,
                TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                TelemetryHelpers.ToTelemetryString(_TelemetryProductId),
                _Activatable.LockCriteria);
            _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                "{contextId} - {entitlementId} - {productId} - product name of product to be activated: {productName}",
                _Context.Id,
                TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                TelemetryHelpers.ToTelemetryString(_TelemetryProductId),
                _Activatable.Name);
            _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                "{contextId} - {entitlementId} - {productId} - product version of product to be activated: {productVersion}",
                _Context.Id,
                TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                TelemetryHelpers.ToTelemetryString(_TelemetryProductId),
                _Activatable.DisplayVersion);


            // The Active entry is written before any connector call, so the job log shows the item
            // as in progress while the activation runs.
            _Context.Log.Add(
                new LicenseJobContextLogEntry(
                    DateTime.Now,
                    _Activatable.Guid,
                    LicenseJobState.Active,
                    new ResourcesLocalizationData(
                        LocalizationKey.ActivateLicenseDialogLogTextActivationInProgress)));

            LicenseLockCriteria criteria = _Activatable.LockCriteria;

            // The dongle target from the context is only sent for CustomDongle. All other criteria
            // pass an empty string.
            string customDongleValue = criteria == LicenseLockCriteria.CustomDongle
                ? _Context.DongleLockCriteriaTargetId
                : string.Empty;

            try
            {
                _Logger.LogInformation("Activating {id} {lockCriteria}", _Activatable.Id, _Activatable.LockCriteria);

                string? activationId = null;
                string? dongleId = null;
                string? licenseString = null;

                IReadOnlyList<string>? licensesIds;
                IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem>? invalidItems;

                // The fingerprint path assigns the item through AssignFingerprintAsync and
                // installs nothing locally, so licenseString stays null.
                if (_Activatable.LockCriteria == LicenseLockCriteria.Fingerprint)
                {
                    var swlConnectorWrapper = await _SwlConnectorWrapperFunc().ConfigureAwait(false);
                    var result = await swlConnectorWrapper.AssignFingerprintAsync(
                        [_Activatable.Id]).ConfigureAwait(false);

                    // The wrapper reports failures through LastCallErrorMessage instead of
                    // exceptions, so this is read on the same instance right after the call.
                    if (swlConnectorWrapper.LastCallErrorMessage is not null)
                    {
                        CreateErrorLogs(swlConnectorWrapper.LastCallErrorMessage, swlConnectorWrapper.LastCallErrorCode!);

                        return (false, null, null, null);
                    }

                    // Collapses the features' product key ids to their distinct values. Keys A, A
                    // give the set {A} and so the id A, while no features give null. Keys A and B
                    // make SingleOrDefault throw, and the catch block below turns that into a
                    // failed result.
                    var activationIdV1 = result.Features
                        .Select(f => f.ProductKeyId)
                        .ToHashSet()
                        .SingleOrDefault();

                    // A null or empty id leaves licensesIds null. HandleActivationResult then
                    // reports an unknown result unless invalid items are present.
                    licensesIds = string.IsNullOrEmpty(activationIdV1)
                        ? null
                        : [activationIdV1];

                    invalidItems = result.InvalidItems!;
                }
                else
                {
                    // Requests a quantity of one for this item, with the lock criteria and the
                    // dongle value worked out above.
                    var swlConnectorWrapper = await _SwlConnectorWrapperFunc().ConfigureAwait(false);
                    (IReadOnlyList<IThreadSafeSwlConnectorWrapper.LicenseFile>? licenses, IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem>? _invalidItems) result = await swlConnectorWrapper.ActivateAsync(
                        new Dictionary<string, int>
                        {
                            { _Activatable.Id, 1 }
                        },
                        criteria,
                        customDongleValue,
                        string.Empty).ConfigureAwait(false);

                    if (swlConnectorWrapper.LastCallErrorMessage is not null)
                    {
                        CreateErrorLogs(swlConnectorWrapper.LastCallErrorMessage, swlConnectorWrapper.LastCallErrorCode!);

                        return (false, null, null, null);
                    }

                    // Only exactly one license file holding exactly one item yields an id. Zero or
                    // several of either leave licensesIds null, which leads to the unknown-result
                    // branch.
                    licensesIds = result.licenses?.Count == 1 && result.licenses.First().Items?.Count == 1
                        ? [result.licenses.First().Items!.First().ActivationId!]
                        : null;

                    invalidItems = result._invalidItems!;

                    // The local install only happens when exactly one license file came back.
                    // Otherwise the outcome rests solely on licensesIds and invalidItems.
                    if (result.licenses?.Count == 1)
                    {
                        // The returned license string is Base64-encoded UTF-8 text. Invalid Base64
                        // throws FormatException, which the catch block handles.
                        licenseString = Encoding.UTF8.GetString(Convert.FromBase64String(result.licenses.First().LicenseString!));
                        _Logger.LogInformation("Successfully activated product {product}, installing license locally", _Activatable.Id);

                        _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                            "{contextId} - {entitlementId} - {productId} - product activated successfully",
                            _Context.Id,
                            TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                            TelemetryHelpers.ToTelemetryString(_TelemetryProductId));

                        // A fresh wrapper is requested for the install instead of reusing the one
                        // that performed the activation.
                        swlConnectorWrapper = await _SwlConnectorWrapperFunc().ConfigureAwait(false);
                        await swlConnectorWrapper.OfflineInstallLicenseStringAsync(false, licenseString).ConfigureAwait(false);

                        // A failed local install shows an error message box, logs the error and
                        // returns false, even though the online activation itself returned a
                        // license.
                        if (swlConnectorWrapper.LastCallErrorMessage is not null)
                        {
                            _ = _DialogService.ShowUIMessageBox(
                                ResourcesLocalization.Localize(LocalizationKey.ActivateLicenseDialogTextActivationFailed),
                                ResourcesLocalization.Localize(LocalizationKey.ActivateLicenseDialogCaptionActivationFailed),
                                EUIMessageBoxButton.OK,
                                EUIMessageBoxIcon.ERROR);

                            CreateErrorLogs(swlConnectorWrapper.LastCallErrorMessage, swlConnectorWrapper.LastCallErrorCode!);

                            return (false, null, null, null);
                        }

                        // Only a custom dongle license with a single item hands its activation id,
                        // dongle target and decoded license string back to the caller. Every other
                        // case clears the license string.
                        if (result.licenses.First().Items?.Count == 1 &&
                            criteria == LicenseLockCriteria.CustomDongle)
                        {
                            activationId = result.licenses.First().Items!.First().ActivationId;
                            dongleId = customDongleValue;
                        }
                        else
                        {
                            licenseString = null;
                        }
                    }
                }

                // The returned ids and flags are passed through unchanged, while the success flag
                // comes solely from HandleActivationResult.
                return (HandleActivationResult(_Context, _Activatable, licensesIds, invalidItems, _Logger), activationId, dongleId, licenseString);
            }
            catch (Exception ex)
            {
                // Any exception ends up here, including one from the wrapper factory, Base64
                // decoding or the fingerprint SingleOrDefault. The exception type name is used as
                // the error code.
                _Logger.LogError(ex, "Activation of id {id} failed unexpectedly", _Activatable.Id);
                CreateErrorLogs(ex.Message, ex.GetType().ToString());

                return (false, null!, null, null);
            }
            finally
            {
                // Runs on the early error returns as well, so progress advances exactly once per
                // call.
                _Context.Progress += _ProgressDeltaPerItem;
            }
        }

        /// <summary>
        /// Writes the same failure to three places: the local log, telemetry (with the error code)
        /// and an Error entry in the job log.
        /// </summary>
        private void CreateErrorLogs(string errorMessage, string errorCode)
        {
            _Logger.LogError("Activation of id {id} failed. {message}", _Activatable.Id, errorMessage);

            // The resolver ignores its argument and always yields the raw error message, so the
            // localized text shows the connector's own wording.
            var localizationData = new ResourcesLocalizationData(LocalizationKey.ActivateLicenseDialogLogTextConnectionFailed, (_) => errorMessage);

            _TelemetryLogger.LogError(TelemetryEventIds.LicenseOnlineActivation,
                "{contextId} - {entitlementId} - {productId} - online activation failed unexpectedly {errorCode}",
                _Context.Id,
                TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                TelemetryHelpers.ToTelemetryString(_TelemetryProductId),
                errorCode);

            _Context.Log.Add(
                new LicenseJobContextLogEntry(
                    DateTime.Now,
                    _Activatable.Guid,
                    LicenseJobState.Error,
                    localizationData));
        }

        /// <summary>
        /// Decides the final outcome and writes matching entries to the job log and telemetry. Only
        /// the first invalid item is reported. The log entry state is Success, Error or Unknown.
        /// </summary>
        private bool HandleActivationResult(
            ILicenseJobContext context,
            Activatable activatable,
            IReadOnlyList<string>? licensesIds,
            IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem>? invalidItems,
            ILogger logger)
        {
            bool result;

            // Invalid items are checked first. Any invalid item makes the result false, even when
            // a single license id was also found.
            if (invalidItems is not null && invalidItems.Count > 0)
            {
                var invalidItem = invalidItems.First();

                // Logs the item id reported by the invalid item, which may differ from the
                // activatable's own id.
                logger.LogError("Activation of id {id} failed with reason: {reason}", invalidItem.ItemId, invalidItem.Reason);

                var localizationData = new ResourcesLocalizationData(LocalizationKey.ActivateLicenseDialogLogTextConnectionFailed, (_) => invalidItem.Reason!);

                result = false;

                _TelemetryLogger.LogError(TelemetryEventIds.LicenseOnlineActivation,
                    "{contextId} - {entitlementId} - {productId} - online activation failed with reason: {reason}",
                    _Context.Id,
                    TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                    TelemetryHelpers.ToTelemetryString(_TelemetryProductId),
                    invalidItem.Reason is null ? null : TelemetryHelpers.ToTelemetryString(invalidItem.Reason));

                context.Log.Add(
                    new LicenseJobContextLogEntry(
                        DateTime.Now,
                        activatable.Guid,
                        LicenseJobState.Error,
                        localizationData));
            }
            else if (licensesIds is not null && licensesIds.Count == 1)
            {
                // Reached only when no invalid items exist and exactly one license id is present.
                logger.LogInformation("Activation of id {id} succeeded", activatable.Id);

                result = true;

                _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                    "{contextId} - {entitlementId} - {productId} - online activation succeeded, activationId : {activationId}",
                    _Context.Id,
                    TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                    TelemetryHelpers.ToTelemetryString(_TelemetryProductId),
                    licensesIds[0] is null ? null : TelemetryHelpers.ToTelemetryString(licensesIds[0]));

                context.Log.Add(
                    new LicenseJobContextLogEntry(
                        DateTime.Now,
                        activatable.Guid,
                        LicenseJobState.Success,
                        new ResourcesLocalizationData(LocalizationKey.ActivateLicenseDialogLogTextActivationSucceeded)));
            }
            else
            {
                // Covers every other case, such as null licensesIds or a list with zero or several
                // ids. This is written to the local log as an error and to telemetry at
                // information level.
                logger.LogError("Activation of id {id} finished with unknown result", activatable.Id);

                var localizationData = new ResourcesLocalizationData(LocalizationKey.ActivateLicenseDialogLogTextActivationFailed);

                result = false;

                _TelemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineActivation,
                    "{contextId} - {entitlementId} - {productId} - online activation finished with unknown result",
                    _Context.Id,
                    TelemetryHelpers.ToTelemetryString(_TelemetryEntitlementId),
                    TelemetryHelpers.ToTelemetryString(_TelemetryProductId));

                // Records the Unknown state rather than Error, although the method still returns
                // false.
                context.Log.Add(
                    new LicenseJobContextLogEntry(
                        DateTime.Now,
                        activatable.Guid,
                        LicenseJobState.Unknown,
                        localizationData));
            }

            return result;
        }
    }
}
