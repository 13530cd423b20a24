using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;


namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Service used to collect all the relevant support data
/// </summary>
[Export(typeof(ISupportDataCollectorServiceContract))]
internal class SupportDataCollectorService : NotifyPropertyChanged, ISupportDataCollectorServiceContract
{
    #region Fields

    private readonly INotificationServiceContract _NotificationService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly ILicenseServiceContract _LicenseService;

    private readonly IDataEncryptionServiceContract _DataEncryptionService;

    private readonly ILogger<SupportDataCollectorService> _Logger;

    private readonly AsyncRefreshSynchronizer _RefreshSynchronizer;

    #endregion  Fields

    #region Properties

    /// <inheritdoc/>
    public bool IsCollectingSupportData
    {
        get => _IsCollectingSupportData;
        private set => SetProperty(ref _IsCollectingSupportData, value);
    }

    private bool _IsCollectingSupportData;

    #endregion  Properties

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="SupportDataCollectorService"/>.
    /// </summary>
    /// <param name="loggerFactory">The <see cref="ILoggerFactory"/> instance used to create a logger instance.</param>
    /// <param name="notificationService">The service notifying the user about important information</param>
    /// <param name="softwareDataService">The service used to access all the existing software data</param>
    /// <param name="directoryService">The service used to create a directory</param>
    /// <param name="dataEncryptionService">The service to encrypt the support data.</param>
    [ImportingConstructor]
    public SupportDataCollectorService(
        [Import] ILoggerFactory loggerFactory,
        [Import] INotificationServiceContract notificationService,
        [Import] ISoftwareDataServiceContract softwareDataService,
        [Import] IDirectoryServiceContract directoryService,
        [Import] ILicenseServiceContract licenseService,
        [Import] IDataEncryptionServiceContract dataEncryptionService)
    {
        _NotificationService = notificationService;
        _SoftwareDataService = softwareDataService;
        _DirectoryService = directoryService;
        _LicenseService = licenseService;
        _DataEncryptionService = dataEncryptionService ?? throw new ArgumentNullException(nameof(dataEncryptionService));

        _Logger = new Logger<SupportDataCollectorService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        _RefreshSynchronizer = new AsyncRefreshSynchronizer(_Logger);

        _Logger.LogTrace("Service is started");
    }

    #endregion  Constructor

    #region Methods

    /// <inheritdoc/>
    public async Task<string> CollectDataAsync(string filePath, string descriptionText, IReadOnlyList<string> additionalFilesToSave)
    {
        // Only one collection runs at a time. The context is polled for every 100 ms and taken
        // afresh after waiting; it is disposed when the method ends, after the finally
        // block has reset the flag.
        using var refreshContext = await _RefreshSynchronizer.GetRefreshContextAsync(millisecondsDelay: 100, getFreshAccess: true);

        // The flag is set only after the context is held, so it stays false while waiting.
        IsCollectingSupportData = true;

        try
        {
            // The collectors are passed as delegates so the shared collector decides when to call
            // them and which temporary directory to use.
            return await SupportDataCollector.CollectDataAsync(
                    filePath,
                    descriptionText,
                    additionalFilesToSave,
                    CollectLegacySoftwareSupportDataAsync,
                    CollectProductLicenses,
                    CollectDongles,
                    _DataEncryptionService)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to collect support data");
            // Every failure is logged and reported as null instead of being thrown; callers must
            // treat null as "no file produced".
            return null;
        }
        finally
        {
            IsCollectingSupportData = false;
        }
    }
    
    /// <summary>
    /// A null product list becomes an empty list, so the support data is still written.
    /// </summary>
    private IReadOnlyList<string> CollectProductLicenses()
        => _LicenseService.Products?.ToCsvList() ?? [];

    /// <summary>
    /// The dongle list is copied to an array; a null list becomes empty.
    /// </summary>
    private IReadOnlyList<string> CollectDongles()
        => _LicenseService.Dongles?.ToArray() ?? [];

    private async Task CollectLegacySoftwareSupportDataAsync(string tempDirectory)
    {
        try
        {
            // Query the latest version of ZENLELIO-INSPECT.
            var software = _SoftwareDataService.SoftwareList.ToArray()
                .Where(s => s.IsInstalled && s.Name == "ZENLELIO-INSPECT")
                .MaxBy(s => s.Version);

            // No software installed
            if (software is null)
            {
                _Logger.LogInformation("Failed to collect files from legacy software. Dalnetro Software is not installed");
                return;
            }

            // No legacy adapter found
            if (software.SoftwareAdapter is not ILegacySoftwareAdapter legacy)
            {
                _Logger.LogInformation("Failed to collect files from legacy software. Software adapter is not available");
                return;
            }

            // Create zenlelio-inspect folder
            var softwareSupportDirectory = Path.Combine(tempDirectory, "ZENLELIO-INSPECT");
            // The folder is created before the adapter is asked to write its archive into it.
            _DirectoryService.CreateDirectory(softwareSupportDirectory);

            // Collect ZENLELIO-INSPECT support data
            var success = await legacy.CollectSupportDataAsync(Path.Combine(softwareSupportDirectory, "gomsic.tgz")).ConfigureAwait(false);
            // A false result is not treated as an error. It only informs the user, and collection
            // of the other data continues.
            if (!success)
            {
                // Notify the user
                _NotificationService.AddNotification(new ExtendedNotificationData(
                    NotificationType.Information,
                    new ResourcesSerializableLocalizationData(LocalizationKey.KEY_DALNETRO_SOFTWARE_NOT_RUNNING_NOTIFICATION_HEADER),
                    new ResourcesSerializableLocalizationData(LocalizationKey.KEY_DALNETRO_SOFTWARE_NOT_RUNNING_NOTIFICATION_DESCRIPTION)),
                    true);
            }
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to collect files from legacy software");

            // Notify the user
            _NotificationService.AddNotification(new ExtendedNotificationData(
                NotificationType.Information,
                new ResourcesSerializableLocalizationData(LocalizationKey.KEY_DALNETRO_SOFTWARE_NOT_RUNNING_NOTIFICATION_HEADER),
                new ResourcesSerializableLocalizationData(LocalizationKey.KEY_DALNETRO_SOFTWARE_NOT_RUNNING_NOTIFICATION_DESCRIPTION)),
                true);
        }
    }

    #endregion  Methods
}
