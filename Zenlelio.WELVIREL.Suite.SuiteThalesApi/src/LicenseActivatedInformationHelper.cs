using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi;

/// <summary>
///     Helper class for handling license activation information to allow activation with dongle without having to fetch the dongle ID
///     or buying it during the activation.
/// </summary>
internal static class LicenseActivatedInformationHelper
{
    /// <summary>
    ///     Separator for activation id and dongle id in file name.
    /// </summary>
    internal const char ACTIVATION_FILE_NAME_PARTS_SEPARATOR = '_';

    /// <summary>
    ///     Default file extension for files with activation information.
    /// </summary>
    internal const string ACTIVATION_FILE_EXT = "zlic";

    internal const string UNKNOWN_DONGLE_ID = "UnknownDongle";

    /// <summary>
    ///     Validates activation information for new products and returns list of new products to store activated state.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <param name="initialProducts">Products before activation.</param>
    /// <param name="activations">
    ///     List of all activations for the activated products. Parts:
    ///     <list type="bullet">
    ///         <item>
    ///             <description>product id</description>
    ///         </item>
    ///         <item>
    ///             <description>activation id</description>
    ///         </item>
    ///         <item>
    ///             <description>activation string</description>
    ///         </item>
    ///     </list>
    /// </param>
    /// <param name="features">
    ///     All features provided by newly activated activations.
    /// </param>
    /// <returns>
    ///     New products to store activation information, where IsActivated and LicenseLockCriteria are filled with new
    ///     information.
    /// </returns>
    public static IReadOnlyList<(string productId, bool isActivated, LicenseLockCriteria OnlineLock)>? ValidateAndGetNewProducts(
        ILogger logger,
        IReadOnlyList<(string productId, bool isActivated, LicenseLockCriteria OnlineLock)>? initialProducts,
        IReadOnlyList<(
            string productId,
            string activationId,
            string activationString)>?
            activations,
        IReadOnlyList<(IThreadSafeSwlConnectorWrapper.IFeature feature, bool isActive)>? features)
    {
        ArgumentNullException.ThrowIfNull(logger);

        // Null inputs return null without logging, the same result as "nothing to store", so
        // callers cannot tell the two cases apart.
        if ((initialProducts == null) ||
            (activations == null))
        {
            return null;
        }

        if (activations.Count == 0)
        {
            logger.LogInformation("No activation information available to store");
            return null;
        }

        // Features are grouped by ActivationId and only the first entry of each group is kept, so
        // duplicate features of one activation yield a single product tuple. The activation id is
        // used as the product id from here on. A null features list gives an empty list, which
        // then returns null below.
        var featuresToActivate = features?
            .GroupBy(tuple => tuple.feature.ActivationId)
            .Select(tuples => tuples.Select(tuple
                => (tuple.feature.ActivationId,
                    tuple.isActive,
                    ThalesLicenseProductHelper.GetLockCriteria(tuple.feature.LockCriteria,
                        ThalesLicenseProductHelper.GetIsCloudLease(tuple.feature.LicenseMode))))
                .First())
            .ToList() ??
                                 [];
        // A product counts as new only if no initial product has the same id, compared
        // case-insensitively. Example: initial "ABC" with feature activation "abc" is not new.
        var newProducts = featuresToActivate.Where(tuple => initialProducts.Any(t
                => string.Equals(t.productId, tuple.ActivationId, StringComparison.InvariantCultureIgnoreCase)) == false)
            .ToList();

        if (newProducts.Count == 0)
        {
            logger.LogInformation("No new products are added - activation information will be not to stored");
            return null;
        }

        return newProducts;
    }

    /// <summary>
    ///     Creates a file with activation information for preservation of activation details.
    /// </summary>
    /// <param name="environmentService">Environment provider.</param>
    /// <param name="directoryService">Directory service.</param>
    /// <param name="fileService">File service.</param>
    /// <param name="logger">Logger instance.</param>
    /// <param name="activationId">Activation ID associated with product</param>
    /// <param name="dongleId">Dongle ID, <see langword="null" /> if not connected by dongle.</param>
    /// <param name="licenseString">Activation string raw string.</param>
    /// <param name="activationsCount">
    ///     Number of activations to
    ///     activate.
    /// </param>
    /// <param name="newProducts">Products to be activated.</param>
    /// <param name="dongles">Dongle IDs or empty list if no dongle connected.</param>
    public static void PreserveActivatedInformation(IEnvironmentServiceContract environmentService,
        IDirectoryServiceContract directoryService,
        IFileServiceContract fileService,
        ILogger logger,
        string? activationId,
        string? dongleId,
        string licenseString,
        int activationsCount,
        IReadOnlyList<(string Id, bool isActivated, LicenseLockCriteria OnlineLock)> newProducts,
        IReadOnlyList<string> dongles)
    {
        ArgumentNullException.ThrowIfNull(environmentService);
        ArgumentNullException.ThrowIfNull(directoryService);
        ArgumentNullException.ThrowIfNull(fileService);
        ArgumentNullException.ThrowIfNull(logger);
        ArgumentNullException.ThrowIfNull(newProducts);
        ArgumentNullException.ThrowIfNull(dongles);
        ArgumentException.ThrowIfNullOrWhiteSpace(licenseString);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(activationsCount);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(newProducts.Count);

        bool isActivated;
        LicenseLockCriteria lockCriteria;
        if (activationId == null)
        {
            // Without an activation id, the product can only be inferred when exactly one new
            // product and exactly one activation exist; otherwise nothing is written.
            if ((newProducts.Count == 1) &&
                (activationsCount == 1))
            {
                (activationId, isActivated, lockCriteria) = newProducts.First();
                logger.LogInformation(
                    "Support-zlic import case with no information about ActivationId, but if exactly one new product is activated and available we can use it's {activationId} {isActive}",
                    activationId,
                    isActivated);
            }
            else
            {
                logger.LogInformation("ActivationId could not be identified, {newProductsCount} {activationsCount}", newProducts.Count, activationsCount);
                return;
            }
        }
        else
        {
            // SingleOrDefault throws if two new products share the id case-insensitively. That
            // exception is not caught here, unlike the file write below. When there is no match,
            // the default tuple has a null Id, which the next check treats as not found.
            var foundProduct = newProducts.SingleOrDefault(tuple
                => string.Equals(tuple.Id, activationId, StringComparison.InvariantCultureIgnoreCase));

            if (string.IsNullOrWhiteSpace(foundProduct.Id) == false)
            {
                (_, isActivated, lockCriteria) = foundProduct;
            }
            else
            {
                // This is the same single-product fallback as above. A non-matching activation id
                // is replaced by the only new product's id.
                if ((newProducts.Count == 1) &&
                    (activationsCount == 1))
                {
                    (activationId, isActivated, lockCriteria) = newProducts.First();
                    logger.LogInformation(
                        "File name consist no information about ActivationId, but if exactly one new product is activated and available we can use it's {activationId} {isActive}",
                        activationId,
                        isActivated);
                }
                else
                {
                    logger.LogInformation("{activationId} does not match to any of newly added products", activationId);
                    return;
                }
            }
        }

        // Only hardware-locked licenses get a stored file. The store happens after the product
        // lookup, because the lock criteria come from the chosen product.
        if (lockCriteria != LicenseLockCriteria.Hardware)
        {
            // no dongle, no need to store offline activation file
            logger.LogInformation("License lock criteria is not dongle, so no need to store offline activation file - {licenseLockCriteria}",
                lockCriteria);
            return;
        }

        // A supplied dongle id that is not among the connected dongles is discarded, so the file
        // is never named after a dongle that is absent. The comparison is case-sensitive.
        if ((string.IsNullOrWhiteSpace(dongleId) == false) &&
            (dongles.Contains(dongleId) == false))
        {
            dongleId = null;
        }

        if (string.IsNullOrWhiteSpace(dongleId))
        {
            // try to find dongle
            if (isActivated &&
                (dongles.Count == 1))
            {
                dongleId = dongles.First();

                logger.LogInformation(
                    "No DongleId is provided, but license is active and exactly one dongle is available at the moment - {dongleId}",
                    dongleId);
            }
            else
            {
                // cannot try to find dongle or no dongle connected
                dongleId = null;
            }
        }

        try
        {
            // By this point activationId is non-null, because every null path above either
            // assigned it from a product or returned. dongleId is passed by ref so that the log
            // below shows the UNKNOWN_DONGLE_ID substitution.
            var fileName = CheckDongleAndGetFileName(activationId!, ref dongleId);
            var destFile = Path.Combine(environmentService.SuiteLicenseFilesDirectory, fileName);

            logger.LogInformation(
                "Creating offline activation file for dongle {dongleId} at {filePath}",
                dongleId,
                destFile);

            // The directory is created before the write so that the first activation works on a
            // fresh install. WriteAllText replaces any file with the same activation and dongle.
            directoryService.CreateDirectory(environmentService.SuiteLicenseFilesDirectory);
            fileService.WriteAllText(destFile, licenseString);
        }
        catch (Exception ex)
        {
            // Failures are only logged. Activation still proceeds without the offline file.
            logger.LogError(ex, "Failed to create offline activation file for {dongleId}", dongleId);
        }
    }

    /// <summary>
    ///     Removes activated information by removing zlic file from folder with license files
    /// </summary>
    /// <param name="environmentService">Environment provider.</param>
    /// <param name="directoryService">Directory service.</param>
    /// <param name="fileService">File service.</param>
    /// <param name="logger">Logger instance.</param>
    /// <param name="product">Product for which to remove activation information</param>
    public static void RemoveActivatedInformation(IEnvironmentServiceContract environmentService,
        IDirectoryServiceContract directoryService,
        IFileServiceContract fileService,
        ILogger logger,
        ILicenseProduct product)
    {
        ArgumentNullException.ThrowIfNull(environmentService);
        ArgumentNullException.ThrowIfNull(directoryService);
        ArgumentNullException.ThrowIfNull(fileService);
        ArgumentNullException.ThrowIfNull(logger);

        try
        {
            // This throws inside the try, so a null product or an empty ActivationId is logged as
            // a failure and not thrown to the caller.
            ArgumentException.ThrowIfNullOrWhiteSpace(product?.ActivationId);
            logger.LogInformation("Deleting stored license files for product {product} - {activationId}",
                product.Name,
                product.ActivationId);

            // The pattern is a prefix match on the activation id. Example: id "AB" also matches
            // files of "ABC_..."; every matching file is deleted.
            foreach (var file in directoryService.GetFiles(environmentService.SuiteLicenseFilesDirectory,
                             product.ActivationId + "*")
                         .Where(fileService.Exists))
            {
                logger.LogInformation("Deleting license files {file}", file);
                fileService.Delete(file);
            }
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed to delete ");
        }
    }

    /// <summary>
    ///     Copies product license activation file to a specified location
    /// </summary>
    /// <param name="context">
    ///     Export job context which holds information about export including <c>Export API</c>,
    ///     to be exported product and destination to write the file
    /// </param>
    /// <param name="fileService">File service.</param>
    /// <param name="directoryService">Directory service.</param>
    /// <param name="environmentService">Environment provider.</param>
    /// <param name="logger">Logger instance.</param>
    public static LicenseExportResponse ExportActivatedInformation(IExportActivatedInformationLicenseJobContext context,
        IFileServiceContract fileService,
        IDirectoryServiceContract directoryService,
        IEnvironmentServiceContract environmentService,
        ILogger logger)
    {
        try
        {
            if (directoryService.Exists(environmentService.SuiteLicenseFilesDirectory))
            {
                // Only the first file matching the activation id for any dongle is exported. If
                // several dongle files exist, which one is picked depends on GetFiles ordering.
                var filePath = CheckPathAndGetExistingFileName(context.ProductToExport.ActivationId,
                    directoryService,
                    environmentService);

                if (filePath != null)
                {
                    logger.LogInformation("Copy .zlic file from {sourcePath} to {destinationPath}",
                        filePath,
                        environmentService.SuiteLicenseFilesDirectory);
                    // The copy overwrites an existing file at the export path.
                    fileService.Copy(filePath, context.ExportFilePath, true);
                    return new LicenseExportResponse(true, string.Empty, string.Empty, null);
                }

                logger.LogError("There was no zlic file found for {productActivationId}", context.ProductToExport.ActivationId);
                return new LicenseExportResponse(false,
                    string.Empty,
                    string.Empty,
                    new ResourcesLocalizationData(LocalizationKey.ID_OFFLINE_LICENSE_FILE_MESSAGE));
            }

            logger.LogError("License files directory doesn't exist");

            return new LicenseExportResponse(false,
                string.Empty,
                string.Empty,
                new ResourcesLocalizationData(LocalizationKey.ID_OFFLINE_LICENSE_FILE_MESSAGE));
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to copy zlic file to {destinationPath}", context.ExportFilePath);

            return new LicenseExportResponse(false,
                string.Empty,
                string.Empty,
                new ResourcesLocalizationData(
                    LocalizationKey.ID_COULD_NOT_COPY_SELECTED_PRODUCT_ACTIVATION_FILE_TO_SELECTED_PATH_MESSAGE));
        }
    }

    /// <summary>
    /// Returns only the file name of the stored activation file for the product being exported. It
    /// returns null when no file exists or reading fails, and failures are logged.
    /// </summary>
    public static string? GetActivatedInformationFileName(IExportActivatedInformationLicenseJobContext context,
        IDirectoryServiceContract directoryService,
        IEnvironmentServiceContract environmentService,
        ILogger logger)
    {
        try
        {
            var filePath = CheckPathAndGetExistingFileName(context.ProductToExport.ActivationId,
                directoryService,
                environmentService);

            return filePath == null ? null : Path.GetFileName(filePath);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error occured while trying to read files from {licenseFilesDirectory}", environmentService.SuiteLicenseFilesDirectory);

            return null;
        }
    }

    /// <summary>
    /// Builds the name "&lt;activationId&gt;_&lt;dongleId&gt;.zlic". Example: "P1" and "D9" give
    /// "P1_D9.zlic"; passing "*" for the dongle id gives the search pattern "P1_*.zlic".
    /// </summary>
    internal static string GetFileName(string activationId, string dongleId) =>
        $"{activationId}{ACTIVATION_FILE_NAME_PARTS_SEPARATOR}{dongleId}.{ACTIVATION_FILE_EXT}";

    private static string? CheckPathAndGetExistingFileName(string? activationId,
        IDirectoryServiceContract directoryService,
        IEnvironmentServiceContract environmentService)
    {
        if (!directoryService.Exists(environmentService.SuiteLicenseFilesDirectory))
        {
            return null;
        }

        // Returns null if the directory is missing or no file matches.
        return directoryService.GetFiles(environmentService.SuiteLicenseFilesDirectory, GetFileName(activationId!, "*")).FirstOrDefault();
    }

    private static string CheckDongleAndGetFileName(string activationId, ref string? dongleId)
    {
        // An empty or null dongle id becomes UNKNOWN_DONGLE_ID, so a file name never ends with
        // "_.zlic".
        if (string.IsNullOrEmpty(dongleId))
        {
            dongleId = UNKNOWN_DONGLE_ID;
        }

        return GetFileName(activationId, dongleId);
    }
}
