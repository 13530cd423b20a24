/*
 * Imports license files named in a job context and installs them through the SWL connector
 * wrapper, recording one outcome per installed license or failure. A .zlic file is read and
 * installed directly, with its activation and dongle IDs parsed from the file name. A .json
 * activation file is handed to the wrapper: each license it yields is base64-decoded and
 * installed, and any invalid items it lists are reported. After each wrapper call the code reads
 * the wrapper's LastCallErrorMessage to decide success. The collected outcomes become the overall
 * result and the list of activation data returned to the caller.
 */
namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
    using System.Text;
    using System.Text.RegularExpressions;

    using Microsoft.Extensions.Logging;

    using Zenlelio.WELVIREL.Suite.Base;
    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Zenlelio.WELVIREL.Suite.Resources;
    using VelvoTro.TelemetryNetCommon;

    using static IThreadSafeSwlConnectorWrapper;

    /// <summary>
    /// A license importer.
    /// </summary>
    internal static partial class LicenseImporter
    {
        /// <summary>
        /// Imports a license and install async.
        /// </summary>
        /// <param name="context">Context of the license job.</param>
        /// <param name="progressDeltaPerItem">The progress increment to add (fraction).</param>
        /// <param name="swlConnectorWrapper">The Thales SWL connector wrapper.</param>
        /// <param name="fileService">The file service contract.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="telemetryLogger">The telemetry logger.</param>
        /// <returns>
        /// A Task&lt;(LicenseProcessingResult Result, IReadOnlyList&lt;(string Id, string DisplayName, string Content)&gt;)&gt;
        /// </returns>
        public static async Task<(LicenseProcessingResult Result, IReadOnlyList<(string Id, string DisplayName, string Content)> ActivationInformation)> ImportLicenseAndInstallAsync(IImportActivatedInformationAndInstallLicenseJobContext context, double progressDeltaPerItem, IThreadSafeSwlConnectorWrapper swlConnectorWrapper, IFileServiceContract fileService, ILogger logger, ITelemetryLogger telemetryLogger)
        {
            // Holds one entry per outcome, not per file. A .zlic file adds one. A .json file adds
            // one per processed license, plus one if it has invalid items. Each caught exception
            // adds one. The final result and the returned activation list are both built from this
            // list.
            var results = new List<(bool Success, string? ActivationIdToSelect, string? DongleId, string? ActivatedData)>();
            // The dialogId is written into every log entry made for this file, tying those entries
            // to it.
            foreach (var (dialogId, fileName) in context.ImportFileNames)
            {
                logger.LogInformation("Started import of file {file}", fileName);
                context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Information, new ResourcesLocalizationData(LocalizationKey.Thales_Import_StartImport)));

                try
                {
                    string content;

                    // Path.GetExtension returns the extension with its leading dot, and the
                    // comparison ignores case, so a name ending in .ZLIC also takes this branch.
                    // Any other extension falls through to the .json test and then to the
                    // unsupported-format branch.
                    if (string.Equals(Path.GetExtension(fileName), ".zlic", StringComparison.InvariantCultureIgnoreCase))
                    {
                        content = await fileService.ReadAllTextAsync(fileName).ConfigureAwait(false);
                        // This install call reports its outcome through the wrapper's
                        // LastCallErrorMessage, so the check below must stay directly after the
                        // call.
                        await swlConnectorWrapper.OfflineInstallLicenseStringAsync(false, content).ConfigureAwait(false);
                        if (!string.IsNullOrWhiteSpace(swlConnectorWrapper.LastCallErrorMessage))
                        {
                            context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ErrorInterface)));
                            logger.LogError("Error importing license file {file} with error {message}", fileName, swlConnectorWrapper.LastCallErrorMessage);
                            telemetryLogger.LogError(TelemetryEventIds.LicenseImport, "{contextId} - zlic-file offline installation is failed unexpectedly: {errorCode}", context.Id, swlConnectorWrapper.LastCallErrorMessage);

                            results.Add((false, null, null, null));
                        }
                        else
                        {
                            // The file name without its extension is split on underscores. For
                            // example, 'aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee_D01.zlic' gives the
                            // parts 'aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee' and 'D01'. Empty and
                            // blank parts are dropped, so a name made only of underscores yields
                            // no parts.
                            var keyParts = Path.GetFileNameWithoutExtension(fileName).Split('_', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                            // The first part counts as an activation ID only if it matches the
                            // hyphenated 8-4-4-4-12 shape. Otherwise, or when there are no parts,
                            // the ID is null and the import still counts as a success.
                            var activationId = keyParts.Length != 0 && ActivationIdRegexProvider().Match(keyParts[0]).Success ? keyParts[0] : null;
                            // The literal UnknownDongle in the second part means no dongle and
                            // becomes null. The telemetry call below writes UnknownDongle again
                            // when the value is null.
                            var dongleId = keyParts.Length > 1 && !string.Equals(keyParts[1], "UnknownDongle", StringComparison.InvariantCultureIgnoreCase) ? keyParts[1] : null;

                            // The file content is kept as activation data even when no activation
                            // ID was found, so it still appears in the returned list.
                            results.Add((true, activationId, dongleId, content));

                            if (!string.IsNullOrWhiteSpace(activationId))
                            {
                                telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - {activationId} - {dongleId} - dongle zlic-file is imported successfully", context.Id, activationId.ToTelemetryString(), dongleId?.ToTelemetryString() ?? "UnknownDongle");
                            }
                            else
                            {
                                telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - zlic-file is imported successfully", context.Id);
                            }

                            context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Success, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ActivationSuccess)));
                            logger.LogInformation("Finished import of file {file}", fileName);
                        }
                    }
                    else if (string.Equals(Path.GetExtension(fileName), ".json", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The wrapper parses the JSON file itself, and its response lists
                        // processed license files and invalid items.
                        var activationResponse = await swlConnectorWrapper.ProcessActivationFileAsync(fileName).ConfigureAwait(false);

                        if (!string.IsNullOrWhiteSpace(swlConnectorWrapper.LastCallErrorMessage))
                        {
                            context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ErrorInterface)));
                            logger.LogError("Error importing license file {file} with error {message}", fileName, swlConnectorWrapper.LastCallErrorMessage);
                            telemetryLogger.LogError(TelemetryEventIds.LicenseImport, "{contextId} - json-file import is failed unexpectedly: {errorCode}", context.Id, swlConnectorWrapper.LastCallErrorMessage);
                            results.Add((false, null, null, null));
                            // The continue skips the rest of this file but still runs the finally
                            // block, so progress is added.
                            continue;
                        }

                        telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - json-file valid items count: {validItemsCount}", context.Id, activationResponse.ProcessedFiles?.Count ?? 0);
                        telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - json-file invalid items count: {invalidItemsCount}", context.Id, activationResponse.InvalidItems?.Count ?? 0);

                        foreach (var licenseFile in activationResponse.ProcessedFiles)
                        {
                            // Extension is compared here without a leading dot, unlike the
                            // file-name test above. Each entry with any other extension adds a
                            // failure.
                            if (string.Equals(licenseFile.Extension, "zlic", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // LicenseString is base64 text that is decoded to bytes, read as
                                // UTF-8 and trimmed before install. Invalid base64 throws, and the
                                // catch below turns that into one more failure entry. Entries
                                // already added for earlier licenses of this file remain.
                                content = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(licenseFile.LicenseString)).Trim();
                                await swlConnectorWrapper.OfflineInstallLicenseStringAsync(false, content).ConfigureAwait(false);
                                if (!string.IsNullOrWhiteSpace(swlConnectorWrapper.LastCallErrorMessage))
                                {
                                    context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ErrorInterface)));
                                    logger.LogError("Error importing license file {file} with error {message}", fileName, swlConnectorWrapper.LastCallErrorMessage);
                                    telemetryLogger.LogError(TelemetryEventIds.LicenseImport, "{contextId} - json-file offline installation is failed unexpectedly: {errorCode}", context.Id, swlConnectorWrapper.LastCallErrorMessage);
                                    results.Add((false, null, null, null));
                                }
                                else
                                {
                                    // Each item inside the installed license gets telemetry and a
                                    // log line naming its product. Blank IDs are replaced with
                                    // empty strings before ToTelemetryString is called.
                                    foreach (var licenseItem in licenseFile.Items)
                                    {
                                        var entitlementId = string.IsNullOrWhiteSpace(licenseItem.EntitlementId) ? string.Empty : licenseItem.EntitlementId;
                                        var produktKeyId = string.IsNullOrWhiteSpace(licenseItem.ProductKeyId) ? string.Empty : licenseItem.ProductKeyId;
                                        var activationId = string.IsNullOrWhiteSpace(licenseItem.ActivationId) ? string.Empty : licenseItem.ActivationId;
                                        telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - {entitlementId} - {activationId} - product name of product to be imported: {productName}", context.Id, entitlementId.ToTelemetryString(), activationId.ToTelemetryString(), licenseItem.ProductName);
                                        telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - {entitlementId} - {activationId} - product version of product to be imported: {productVersion}", context.Id, entitlementId.ToTelemetryString(), activationId.ToTelemetryString(), licenseItem.ProductVersion);
                                        telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - {entitlementId} - {activationId} - product version of product to be imported: {productId}", context.Id, entitlementId.ToTelemetryString(), activationId.ToTelemetryString(), produktKeyId.ToTelemetryString());

                                        context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Information, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ActivationWithProduct, _ => licenseItem.ProductName)));
                                    }

                                    context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Information, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ActivationInfo2)));
                                    // Only a license with exactly one item yields an activation ID
                                    // and content. With two or more items the entry is a success
                                    // with null data, so it is left out of the returned activation
                                    // list. The dongle ID is always null on this path.
                                    results.Add(licenseFile.Items.Count == 1 ? (true, licenseFile.Items.First().ActivationId, null, content) : (true, null, null, null));
                                    logger.LogInformation("Finished import of file {file}", fileName);
                                }
                            }
                            else
                            {
                                context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_WrongFormat)));
                                logger.LogError("File format is not supported: {file}", fileName);
                                results.Add((false, null, null, null));
                            }

                        }

                        // Invalid items add a single failure entry for the whole file, however
                        // many there are, and each item's ID and reason are logged separately.
                        if (activationResponse.InvalidItems.Count > 0)
                        {
                            context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_InvalidItemsInFile)));
                            logger.LogError("Invalid items in file: {file}", fileName);
                            results.Add((false, null, null, null));

                            foreach (var invalidItem in activationResponse.InvalidItems)
                            {
                                context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new StringLocalizationData($"{invalidItem.ItemId}: {invalidItem.Reason}")));
                                logger.LogError("Invalid item: {item} - {reason}", invalidItem.ItemId, invalidItem.Reason);

                                var invalidItemId = !string.IsNullOrWhiteSpace(invalidItem.ItemId) ? invalidItem.ItemId : string.Empty;
                                var casReason = !string.IsNullOrWhiteSpace(invalidItem.Reason) ? invalidItem.Reason : string.Empty;

                                telemetryLogger.LogError(TelemetryEventIds.LicenseImport, "{contextId} {invalidItemId} - json-file import - invalid item failure reason: {reason}", context.Id, invalidItemId.ToTelemetryString(), casReason.ToTelemetryString());
                            }

                            // The continue skips the success branch below, so a file with invalid
                            // items never logs the file-level success entry.
                            continue;
                        }
                        else
                        {
                            // This check covers every entry collected so far, including entries
                            // from earlier files, before the file is logged as a success.
                            if (results.Any(tuple => tuple.Success))
                            {
                                telemetryLogger.LogInformation(TelemetryEventIds.LicenseImport, "{contextId} - json-file is imported successfully", context.Id);
                                context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Success, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ActivationSuccess)));
                            }
                        }
                    }
                    else
                    {
                        // Both the unknown extension and the logging here are reached for any file
                        // that is neither .zlic nor .json, and the file adds exactly one failure
                        // entry.
                        context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_WrongFormat)));
                        logger.LogError("File format is not supported: {file}", fileName);
                        telemetryLogger.LogError(TelemetryEventIds.LicenseImport, "{contextId} - json-file import failed because file format was not supported", context.Id);
                        results.Add((false, null, null, null));
                    }
                }
                catch (Exception e)
                {
                    context.Log.Add(new LicenseJobContextLogEntry(DateTime.Now, dialogId, LicenseJobState.Error, new ResourcesLocalizationData(LocalizationKey.Thales_Import_ErrorInterface)));
                    logger.LogError("Error importing license file {file} with error {message}", fileName, e.Message);
                    // Telemetry receives only the exception type name, while the exception message
                    // goes only to the ILogger.
                    telemetryLogger.LogError(TelemetryEventIds.LicenseImport, "{contextId} - json-file import is failed unexpectedly: {exception}", context.Id, e.GetType().ToString());
                    results.Add((false, null, null, null));
                }
                finally
                {
                    // This block runs for every file, whether it succeeded, failed, threw, or left
                    // early through continue.
                    context.Progress += progressDeltaPerItem;
                    progressDeltaPerItem = 0;
                }
            }

            var successCount = results.Count(tuple => tuple.Success);
            // No successes gives Failed, all successes gives Succeeded, anything else gives
            // Partially. Because a json file can add several entries (one per embedded license,
            // plus one for invalid items), a file with two good licenses and one invalid item
            // counts as two successes out of three, which is PartiallySucceeded. An empty ImportFileNames
            // leaves results empty, and zero successes yields Failed.
            var result = successCount == 0 ? LicenseProcessingResult.Failed : successCount == results.Count ? LicenseProcessingResult.Succeeded : LicenseProcessingResult.PartiallySucceeded;
            // Entries without activation data are dropped. The remaining ones map
            // ActivationIdToSelect, DongleId and ActivatedData onto the returned Id, DisplayName
            // and Content, so the dongle ID fills DisplayName, and both it and Id may be null.
            var activationInformation = results.Where(tuple => !string.IsNullOrWhiteSpace(tuple.ActivatedData)).Select(tuple => (tuple.ActivationIdToSelect, tuple.DongleId, tuple.ActivatedData!)).ToList();
            return (result, activationInformation);
        }

        /// <summary>
        /// The pattern matches five runs of non-hyphen characters, of lengths 8, 4, 4, 4 and 12,
        /// joined by hyphens and anchored at both ends. The characters themselves are not checked
        /// to be hexadecimal.
        /// </summary>
        [GeneratedRegex("^[^-]{8}-[^-]{4}-[^-]{4}-[^-]{4}-[^-]{12}$")]
        private static partial Regex ActivationIdRegexProvider();
    }
}
