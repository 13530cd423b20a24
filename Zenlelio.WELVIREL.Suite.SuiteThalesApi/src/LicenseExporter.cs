/*
 * Turns a job context into an offline license request file. For activation, it gathers the
 * requested license ids, asks the connector wrapper for request content and writes that content to
 * the export directory. For revocation, it accepts exactly one product and gets revocation
 * content. It writes that content to the export directory and a second copy to the environment's
 * revocation-files directory, then removes the product's stored activation information. Both paths
 * share WriteToFile, which catches file-system exceptions and returns failure responses with
 * localization keys instead of throwing. Empty content from the wrapper ends either path with a
 * failure response before anything is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using VelvoTro.TelemetryNetCommon;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
    /// <summary>
    /// Provides functionality to export license activation and revocation information to files, including logging and
    /// telemetry integration.
    /// </summary>
    /// <remarks>The LicenseExporter class encapsulates the workflow for generating license activation and
    /// revocation requests for supported license types, and writing the resulting content to disk. It integrates with
    /// logging and telemetry services to provide detailed operational insights and error reporting.</remarks>
    internal static class LicenseExporter
    {
        /// <summary>
        /// Crates offline activation request file according request context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="swlConnectorWrapper">The swl connector wrapper.</param>
        /// <param name="fileService">The file service.</param>
        /// <param name="logger">The logger.</param>
        public static async Task<LicenseExportResponse> ExportLicense(IExportActivationInformationLicenseJobContext context,
            IThreadSafeSwlConnectorWrapper swlConnectorWrapper, IFileServiceContract fileService, ILogger logger, ITelemetryLogger telemetryLogger)
        {
            // Three telemetry entries record the start, the item count and the lock criteria, each
            // tagged with the context id so entries from one job can be matched.
            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineActivation, "{contextId} - export of offline activation information is started",
                context.Id);
            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineActivation, "{contextId} - {countEntries} items requested for activation",
                context.Id, context.ActivatableIds.Count);
            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineActivation, "{contextId} - activation type used: {lockCriteria}", context.Id,
                context.LockCriteria);

            logger.LogInformation("Started export of licenses {licenses}", context.ActivatableIds.Select(id => id.Id));

            // The wrapper takes a dictionary keyed by id, and each id gets the value 1. A repeated
            // id overwrites its own key, so two entries for the same id yield a single key with
            // value 1.
            Dictionary<string, int> activationIds = [];
            foreach (ILicenseActivatableId id in context.ActivatableIds)
            {
                activationIds[id.Id] = 1;
            }

            LicenseLockCriteria lockCriteria = context.LockCriteria;

            // Only dongle activation passes a target id from the context; for any other lock
            // criteria the empty string is passed.
            string lockCriteriaTargetId =
            lockCriteria == LicenseLockCriteria.Dongle
            ? context.DongleLockCriteriaTargetId
            : string.Empty;

            // ConfigureAwait(false) lets the rest of the method continue without returning to the
            // captured synchronization context.
            string activationRequest = await
                swlConnectorWrapper.GetActivationRequestFileContentAsync(activationIds,
                lockCriteria,
                lockCriteriaTargetId, "").ConfigureAwait(false);

            logger.LogInformation("Finished activation file content generation for licenses {licenses}", context.ActivatableIds.Select(id => id.Id));
            // Null or empty content counts as failure: no file is written, and the response
            // carries an empty file name, empty content and the key for empty activation content.
            if (string.IsNullOrEmpty(activationRequest))
            {
                logger.LogError("Generated export file content was empty");
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorEmptyActivationFileContent));
            }

            // Success telemetry is logged before the write, so it covers content generation only;
            // a failed write shows up only in the returned response and the logger.
            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineActivation,
                "{contextId} - export of offline activation information is successfully completed", context.Id);

            // The write result is returned unchanged, so write errors reach the caller as a
            // failure response rather than an exception.
            return WriteToFile(context.ExportDirectory, fileService, logger, activationRequest,
                context.ActivatableIds.Select(id => id.Id), "ActivationRequest_{0:yyyyMMdd_HHmmss}.json");
        }

        /// <summary>
        /// Crates offline revocation request file according request context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="swlConnectorWrapper">The swl connector wrapper.</param>
        /// <param name="fileService">The file service.</param>
        /// <param name="logger">The logger.</param>
        public static async Task<LicenseExportResponse> ExportRevokeLicense(IExportRevocationInformationAndUninstallLicenseJobContext context,
            IThreadSafeSwlConnectorWrapper swlConnectorWrapper, IFileServiceContract fileService, IDirectoryServiceContract directoryService, IEnvironmentServiceContract environmentService, ILogger logger, ITelemetryLogger telemetryLogger)
        {
            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - export of offline revocation information is started",
                context.Id);
            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {countEntries} products will be revoked",
                context.Id, context.ProductsToRevoke.Count);

            // Null or whitespace ids become empty strings before they go to telemetry.
            // telemetryActivationId is used only for telemetry, while the connector call below
            // reads ActivationId directly from the product.
            string activationId = string.IsNullOrWhiteSpace(context.ProductsToRevoke[0].Id) ? string.Empty : context.ProductsToRevoke[0].Id;
            string telemetryActivationId = string.IsNullOrWhiteSpace(context.ProductsToRevoke[0].ActivationId) ? string.Empty : context.ProductsToRevoke[0].ActivationId;

            string revocationRequest;
            try
            {
                // Revocation handles exactly one product; a context with two products gets a
                // failure response with the multiple-revocation key, and the connector is never
                // called.
                if (context.ProductsToRevoke.Count != 1)
                {
                    telemetryLogger.LogError(TelemetryEventIds.LicenseOfflineRevocation,
                        "{contextId} - export of offline revocation information is failed - can only revoke one item", context.Id);
                    return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(
                        LocalizationKey.LicenseErrorToRevokeAndUninstallMultiple));
                }
                // Name, version, product id and lock criteria of the single product are each
                // logged as their own telemetry entry under the same context and activation id.
                telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {activationId} - product name of product to be revoked: {productName}",
                    context.Id, telemetryActivationId.ToTelemetryString(), context.ProductsToRevoke[0].Name);
                telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {activationId} - product version of product to be revoked: {productVersion}",
                    context.Id, telemetryActivationId.ToTelemetryString(), context.ProductsToRevoke[0].DisplayVersion);
                telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {activationId} - product id of product to be revoked: {productId}",
                    context.Id, telemetryActivationId.ToTelemetryString(), activationId.ToTelemetryString());
                telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {activationId} - license type of product to be revoked: {lockCriteria}",
                    context.Id, telemetryActivationId.ToTelemetryString(), context.ProductsToRevoke[0].LockCriteria);

                logger.LogInformation("Started revoke of products {productsToRevoke}", context.ProductsToRevoke.Select(id => id.Id));

                // Hardware-key products get no connector call: their content is the empty string,
                // so the check below turns them into the empty-content failure. Other lock
                // criteria call the one-step offline revocation with false and the product's
                // activation id.
                revocationRequest = context.ProductsToRevoke[0].LockCriteria != LicenseLockCriteria.HardwareKey ?
                    await swlConnectorWrapper.OfflineRevocateOneStepAsync(false, context.ProductsToRevoke[0].ActivationId).ConfigureAwait(false)
                    : string.Empty;

                logger.LogInformation("Finished revocation file content generation for products {productsToRevoke}", context.ProductsToRevoke.Select(id => id.Id));
                // Empty content is logged to both sinks and returns a failure response with the
                // empty-revocation key before any file or backup is written.
                if (string.IsNullOrEmpty(revocationRequest))
                {
                    logger.LogError("Generated export file content was empty");
                    telemetryLogger.LogError(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {activationId} - export of offline revocation information is failed - generated export file content was empty",
                        context.Id, telemetryActivationId.ToTelemetryString());
                    return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(
                        LocalizationKey.LicenseErrorEmptyRevocationFileContent));
                }
            }
            catch (Exception e)
            {
                // Any exception raised inside the try, including one from the connector, ends
                // here. The logger gets the full exception, telemetry gets only the exception type
                // name, and the caller gets the unexpected-revocation key.
                logger.LogError(e, "Failed to generate revocation file content {productsToRevoke}", context.ProductsToRevoke.Select(id => id.Id));
                telemetryLogger.LogError(TelemetryEventIds.LicenseOfflineRevocation, "{contextId} - {activationId} - export of offline revocation information is failed unexpectedly: {exception}",
                    context.Id, telemetryActivationId.ToTelemetryString(), e.GetType().ToString());
                return new LicenseExportResponse(false, string.Empty, string.Empty, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorRevocationRequestFileUnexpected));
            }

            // The export-directory write decides the returned response. The backup write that
            // follows runs whatever that result was and does not change it.
            LicenseExportResponse licenseExportResponse = WriteToFile(context.ExportDirectory, fileService, logger, revocationRequest,
                context.ProductsToRevoke.Select(id => id.Id), "RevocationRequest_{0:yyyyMMdd_HHmmss}.json");

            // The backup copy uses the same content and file name pattern, but in the
            // environment's revocation-files directory instead of the user-chosen export
            // directory.
            WriteRevocationBackupFile(context, fileService, directoryService, environmentService, logger, revocationRequest);

            telemetryLogger.LogInformation(TelemetryEventIds.LicenseOfflineRevocation,
                "{contextId} - {activationId} - export of offline revocation information and uninstallation of the license were successful", context.Id, telemetryActivationId.ToTelemetryString());

            // Stored activation information for the revoked product is removed after both writes,
            // even when the export write returned a failure response.
            LicenseActivatedInformationHelper.RemoveActivatedInformation(environmentService, directoryService, fileService, logger, context.ProductsToRevoke[0]);
            return licenseExportResponse;
        }

        private static void WriteRevocationBackupFile(IRevokeAndUninstallLicenseJobContext context, IFileServiceContract fileService, IDirectoryServiceContract directoryService, IEnvironmentServiceContract environmentService, ILogger logger, string fileContent)
        {
            // The backup directory comes from the environment service and is created when it does
            // not exist yet.
            string ebwRevocationDirectory = environmentService.RevocationFilesDirectory;
            if (!directoryService.Exists(ebwRevocationDirectory))
            {
                directoryService.CreateDirectory(ebwRevocationDirectory);
            }

            // Write errors are turned into a response by WriteToFile rather than thrown, so a
            // failed backup does not interrupt the revocation flow.
            LicenseExportResponse backupResponse = WriteToFile(ebwRevocationDirectory, fileService, logger, fileContent, context.ProductsToRevoke.Select(id => id.Id), "RevocationRequest_{0:yyyyMMdd_HHmmss}.json");

            // A failed backup is only logged, and the log entry includes the full revocation
            // request content.
            if (!backupResponse.IsSuccessful)
            {
                logger.LogError("The revocation file couldn't be written into the backup directory {revocationFilesDirectory}. Revocation file content '{fileContent}'", EnvironmentPaths.RevocationFilesDirectory, fileContent);
            }
        }

        private static LicenseExportResponse WriteToFile(string exportDirectory, IFileServiceContract fileService, ILogger logger, string fileContent, IEnumerable<string> activationIds, string filePattern)
        {
            try
            {
                // The file service receives the content, directory, name pattern and the current
                // local time, and returns the full path it wrote to.
                string fullPath = fileService.WriteFileContent(fileContent,
                    exportDirectory, filePattern, DateTime.Now);
                // Only the file name part of the full path goes into the response.
                string fileName = Path.GetFileName(fullPath);

                // A successful response carries the file name and content, with no localization
                // data.
                return new LicenseExportResponse(true, fileName, fileContent, null);
            }
            catch (PathTooLongException exception)
            {
                // PathTooLongException and DirectoryNotFoundException derive from IOException, so
                // they are caught before the IOException clause; C# rejects a catch already
                // covered by an earlier, more general one.
                logger.LogError(exception, "Destination path {path} too long", exportDirectory);
                // Every failure response still carries the file content, with an empty file name
                // and a key naming the kind of failure.
                return new LicenseExportResponse(false, string.Empty, fileContent, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorExportFilePathTooLong));
            }
            catch (DirectoryNotFoundException exception)
            {
                logger.LogError(exception, "Destination directory {path} not found", exportDirectory);
                return new LicenseExportResponse(false, string.Empty, fileContent, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorExportDirectoryNotFound));
            }
            catch (IOException exception)
            {
                // Any other I/O error not matched by the two more specific clauses above lands
                // here.
                logger.LogError(exception, "Could not write to destination path {path}", exportDirectory);
                return new LicenseExportResponse(false, string.Empty, fileContent, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorExportExportIO));
            }
            catch (UnauthorizedAccessException exception)
            {
                // UnauthorizedAccessException is not an IOException, so it needs its own clause to
                // get the access-rights key.
                logger.LogError(exception, "No access rights for the destination path {path}", exportDirectory);
                return new LicenseExportResponse(false, string.Empty, fileContent, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorExportIllegalAccess));
            }
            catch (Exception exception)
            {
                // Only this fallback logs the license ids; the method does not use them anywhere
                // else.
                logger.LogError(exception, "Failed to export to path {path}. Following licenses {licenses} not exported", exportDirectory,
                    activationIds);
                return new LicenseExportResponse(false, string.Empty, fileContent, new ResourcesLocalizationData(
                    LocalizationKey.LicenseErrorExportExportUnexpected));
            }
        }
    }
}
