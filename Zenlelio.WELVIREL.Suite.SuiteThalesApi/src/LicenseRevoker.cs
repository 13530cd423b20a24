/*
 * Revokes a job's licenses product by product through the connector wrapper and folds the outcomes
 * into one overall result. RevokeAndUninstallAsync logs telemetry for each product and sends Lease
 * products to RevokeLeaseAsync and all others to RevokePcDongleAsync. On success it records the
 * outcome, advances progress and removes the product's local activation information. The helpers
 * and the caller share the results list and the context's log and progress. A helper that detects
 * a failure records it itself and returns false, while the caller's catch block records
 * exceptions.
 */
namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using VelvoTro.TelemetryNetCommon;

internal static class LicenseRevoker
{
	/// <summary>
	/// Progress grows by progressDeltaPerItem in each outcome path: after a success, inside a
	/// helper that reports failure, and in the catch block for an exception.
	/// </summary>
	public static async Task<LicenseProcessingResult> RevokeAndUninstallAsync(
		IRevokeAndUninstallLicenseJobContext context,
		double progressDeltaPerItem,
		IThreadSafeSwlConnectorWrapper swlConnectorWrapper,
		IEnvironmentServiceContract environmentService,
		IFileServiceContract fileService,
		IDirectoryServiceContract directoryService,
		ILogger logger,
		ITelemetryLogger telemetryLogger)
	{
		// Holds true for each revoked product and false for each failed one; only this list
		// decides the returned LicenseProcessingResult.
		var results = new List<bool>();
		telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - online revocation is used", context.Id);
		telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {productsToRevoke} products will be revoked", context.Id, context.ProductsToRevoke.Count);

		foreach (var product in context.ProductsToRevoke)
		{
			logger.LogInformation("Started revocation of product {product}", product.Name);

			// Log Id of product if available, otherwise name
			var id = string.IsNullOrEmpty(product.Id) ? product.Name : product.Id;
			// Id falls back to Name when Id is empty, and a whitespace-only result is stored as
			// empty; only RevokeLeaseAsync puts this value into its failure telemetry.
			var telemetryId = string.IsNullOrWhiteSpace(id) ? string.Empty : id;

			// Log activationId of product if available, otherwise empty string
			var telemetryActivationId = string.IsNullOrWhiteSpace(product.ActivationId) ? string.Empty : product.ActivationId;

			// Each product detail goes out as a separate telemetry event tagged with the context
			// id and activation id.
			telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - product name of product to be revoked: {productName}", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId), product.Name);
			telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - product version of product to be revoked: {productVersion}", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId), product.DisplayVersion);
			telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - license type of product to be revoked: {lockCriteria}", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId), product.LockCriteria);
			telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - product id of product to be revoked: {productId}", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId), TelemetryHelpers.ToTelemetryString(telemetryId));

			// The Active entry is written before the attempt, so every product gets one even if
			// revocation throws.
			context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Active, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryRevocationStarted)));

			try
			{
				// && binds tighter than ||, so only one helper runs: RevokeLeaseAsync for Lease
				// products and RevokePcDongleAsync otherwise. A false return means the helper
				// already logged the failure, added false and advanced progress, so the block is
				// skipped with nothing more to do.
				if (product.LockCriteria == Suite.Common.Services.LicenseLockCriteria.Lease &&
					await RevokeLeaseAsync(context, progressDeltaPerItem, swlConnectorWrapper, telemetryLogger, product, telemetryId, results).ConfigureAwait(false) ||
					product.LockCriteria != Suite.Common.Services.LicenseLockCriteria.Lease && await RevokePcDongleAsync(context, progressDeltaPerItem, swlConnectorWrapper, telemetryLogger, product, telemetryActivationId, results).ConfigureAwait(false))
				{
					results.Add(true);
					context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Success, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryProductRevocationSuccess)));
					telemetryLogger.LogInformation(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - revocation succeeded", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId));
					context.Progress += progressDeltaPerItem;
					// Local activation information is cleared only after the helper has confirmed
					// the revocation.
					LicenseActivatedInformationHelper.RemoveActivatedInformation(environmentService, directoryService, fileService, logger, product);
				}
			}
			catch (Exception exception)
			{
				// Exceptions from either helper or from the cleanup end here; telemetry receives
				// only the exception type name, while the local logger receives the message.
				context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryProductRevocationFailed)));
				logger.LogError("Revocation failed for product {product} with message {message}", product.Name, exception.Message);
				telemetryLogger.LogError(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - revocation failed with reason {reason}", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId), exception.GetType().ToString());
				results.Add(false);
				context.Progress += progressDeltaPerItem;
			}

		}

		// A mix of true and false gives PartiallySucceeded, and only true entries give Succeeded.
		if (results.Any(result => result))
		{
			if (results.Any(result => !result))
			{
				return LicenseProcessingResult.PartiallySucceeded;
			}

			return LicenseProcessingResult.Succeeded;
		}

		// With no true entries, All is true only for an empty list, so zero products gives
		// Succeeded, while, for example, two failures give Failed.
		return results.All(result => result) ? LicenseProcessingResult.Succeeded : LicenseProcessingResult.Failed;
	}

	/// <summary>
	/// Makes three connector calls in order: request a permission ticket, revoke offline, then
	/// submit the revocation proof. The wrapper reports failure through LastCallErrorMessage, which
	/// is checked after each call; any failure logs an error entry, adds false, advances progress
	/// and returns false.
	/// </summary>
	private static async Task<bool> RevokePcDongleAsync(IRevokeAndUninstallLicenseJobContext context, double progressDeltaPerItem, IThreadSafeSwlConnectorWrapper swlConnectorWrapper, ITelemetryLogger telemetryLogger, ILicenseProduct product, string telemetryActivationId, List<bool> results)
	{
		// The first tuple element is discarded. The returned ticket is used for the offline
		// revocation below, and the activation data file path only when no ticket came back.
		var (_, activationDataFilePath, revocationTicket) = await swlConnectorWrapper.RequestPermissionTicketAsync(product.ActivationId!).ConfigureAwait(false);
		if (swlConnectorWrapper.LastCallErrorMessage is not null)
		{
			context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryCouldNotFindActivatedProducts)));
			results.Add(false);
			telemetryLogger.LogError(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - revocation failed", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId));
			context.Progress += progressDeltaPerItem;
			return false;
		}

		(var revocationStatus, var revocationFile, var revocationCertificate, var invalidItems) = revocationTicket is not null
			? await swlConnectorWrapper.OfflineRevocateAsync(false, revocationTicket, product.ActivationId!).ConfigureAwait(false)
			: await swlConnectorWrapper.OfflineRevocateAsync(false, activationDataFilePath!, product.ActivationId!).ConfigureAwait(false);
		// A call without an error still fails when it returned neither a certificate nor any
		// invalid item; a null certificate with two invalid items, for example, still goes on to
		// submission.
		if (swlConnectorWrapper.LastCallErrorMessage is not null || (revocationCertificate is null && !(invalidItems?.Count > 0)))
		{
			context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryCouldNotFindActivatedProducts)));
			results.Add(false);
			telemetryLogger.LogError(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - revocation failed", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId));
			context.Progress += progressDeltaPerItem;
			return false;
		}

		await swlConnectorWrapper.SubmitRevocationProofAsync(product.ActivationId!, revocationStatus, revocationFile, revocationCertificate, invalidItems).ConfigureAwait(false);
		if (swlConnectorWrapper.LastCallErrorMessage is not null)
		{
			context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryCouldNotFindActivatedProducts)));
			results.Add(false);
			telemetryLogger.LogError(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {activationId} - revocation failed", context.Id, TelemetryHelpers.ToTelemetryString(telemetryActivationId));
			context.Progress += progressDeltaPerItem;
			return false;
		}

		return true;
	}

	/// <summary>
	/// Deassigns the fingerprint for product.Id. The call is skipped when Id is blank, which leaves
	/// both lists null. Failure is a wrapper error message or a non-empty invalid-item or
	/// removed-item list.
	/// </summary>
	private static async Task<bool> RevokeLeaseAsync(IRevokeAndUninstallLicenseJobContext context, double progressDeltaPerItem, IThreadSafeSwlConnectorWrapper swlConnectorWrapper, ITelemetryLogger telemetryLogger, ILicenseProduct product, string telemetryProductId, List<bool> results)
	{
		(var removedItems, var invalidItems) = (default(IReadOnlyList<string>?), default(IReadOnlyList<IThreadSafeSwlConnectorWrapper.InvalidItem>?));
		if (!string.IsNullOrWhiteSpace(product.Id))
		{
			(removedItems, invalidItems) = await swlConnectorWrapper.DeassignFingerprintAsync([product.Id]).ConfigureAwait(false);
		}

		if (swlConnectorWrapper.LastCallErrorMessage is not null || invalidItems?.Count > 0 || removedItems?.Count > 0)
		{
			// This telemetry carries the product id passed in as telemetryProductId, not the
			// activation id.
			telemetryLogger.LogError(TelemetryEventIds.LicenseOnlineRevocation, "{contextId} - {id} - revocation failed", context.Id, TelemetryHelpers.ToTelemetryString(telemetryProductId));
			context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, product.Guid, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.LicenseDialogUninstallLogEntryProductRevocationFailedNetwork)));
			results.Add(false);
			context.Progress += progressDeltaPerItem;
			return false;
		}

		return true;
	}
}
