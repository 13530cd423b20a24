using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
///     Provides a service to create and manage elevated privilege jobs within the application.
/// </summary>
/// <remarks>
///     This service enables the creation of elevated jobs, manages the availability of the elevation service,
///     and ensures thread-safe operations for job creation and service checks. It is designed to handle
///     scenarios where elevated privileges are required for specific tasks while maintaining logging and
///     notification capabilities for availability changes.
/// </remarks>
[Export(typeof(IElevatedJobFactoryServiceContract))]
// ReSharper disable once RedundantNameQualifier
[Export(typeof(Contracts.Services.IElevationInfoServiceContract))]
internal class ElevatedJobFactoryService : NotifyPropertyChanged, IElevatedJobFactoryServiceContract
{
    /// <summary>
    /// Poll interval in milliseconds while another availability check is still running.
    /// </summary>
    private const int _UPDATE_SERVICE_AVAILABILITY_DELAY = 100;

    /// <summary>
    /// Kept as a long so it can be read and written with interlocked operations across threads.
    /// </summary>
    private long _IsRefreshing;

    #region Fields

    private readonly INotificationServiceContract _NotificationService;
    private readonly INamedPipeServiceContract _NamedPipeService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILoggerFactory _LoggerFactory;

    /// <summary>
    /// Null means no check has finished yet, so the first result sets the state without a
    /// notification.
    /// </summary>
    private bool? _IsServiceAvailable;

    private readonly ILogger<ElevatedJobFactoryService> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public ElevatedJobFactoryService(
        INotificationServiceContract notificationService,
        INamedPipeServiceContract namedPipeService,
        ISettingsServiceContract settingsService,
        ILoggerFactory loggerFactory)
    {
        _NotificationService = notificationService;
        _NamedPipeService = namedPipeService;
        _SettingsService = settingsService;
        _LoggerFactory = loggerFactory;
        _Logger = new Logger<ElevatedJobFactoryService>(loggerFactory);
        // Note: This syncs asynchronously in background without waiting for it to finish, thus we can't be sure the value is valid
        UpdateServiceAvailabilityAsync();
        _Logger.LogTrace("Service is started");
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    public async Task<IElevatedJob?> CreateElevatedJobAsync(string command, params string[] parameters)
    {
        // Every job creation checks again instead of trusting the cached value, so a service that
        // stopped since the last check yields null.
        if (!await UpdateServiceAvailabilityAsync().ConfigureAwait(false))
        {
            _Logger.LogError("Elevation service not available. Cannot create elevated jobs");
            return null;
        }

        _Logger.LogDebug("Created elevated job");
        return new ElevatedJob(_NotificationService, _NamedPipeService, _SettingsService, _LoggerFactory, command, parameters);
    }

    /// <inheritdoc />
    public async Task<bool> UpdateServiceAvailabilityAsync()
    {
        // A caller arriving during a running check waits for it and reuses its result instead of
        // opening a second pipe connection. The flag is tested and set in one step, so only one
        // caller starts a check.
        if (!SetPropertyInterlocked(ref _IsRefreshing, true, nameof(IsRefreshing)))
        {
            _Logger.LogInformation("Waiting for already running service availability check to finish");
            while (IsRefreshing)
            {
                await Task.Delay(_UPDATE_SERVICE_AVAILABILITY_DELAY).ConfigureAwait(false);
            }

            _Logger.LogInformation("Finished waiting for already running service availability check to finish");
            return IsServiceAvailable;
        }

        try
        {
            _Logger.LogDebug("Checking elevation service availability");
            using var client = new ElevationServiceClient(_NotificationService, _NamedPipeService, _SettingsService, _LoggerFactory);
            // onlySync tells the service to close the exchange after the hello, since no command
            // follows.
            IsServiceAvailable = await client.SynchronizeAsync(true).ConfigureAwait(false);
            _Logger.LogInformation("Elevation service is {availability}", IsServiceAvailable ? "available" : "not available");
            return IsServiceAvailable;
        }
        finally
        {
            // Cleared in finally so a failed check cannot leave later callers polling forever.
            IsRefreshing = false;
        }
    }

    #endregion

    /// <inheritdoc />
    public bool IsServiceAvailable
    {
        get => _IsServiceAvailable ?? false;
        private set
        {
            // Read before SetProperty replaces the null, so the first result counts as
            // initialization.
            var initializing = _IsServiceAvailable is null;
            // Notifies only when the value really changes after the first check, e.g. true to
            // false gives a warning.
            if (SetProperty(ref _IsServiceAvailable, value) && !initializing)
            {
                _NotificationService.AddNotification(new ExtendedNotificationData(
                    value ? NotificationType.Information : NotificationType.Warning,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Service),
                    new ResourcesSerializableLocalizationData(value ? LocalizationKey.ServiceAvailable : LocalizationKey.ServiceUnavailable),
                    NotificationContext.UI,
                    value ? NotificationReason.StateChanged : NotificationReason.ErrorOccurred,
                    null,
                    null,
                    false),
                    true);
            }
        }
    }

    internal bool IsRefreshing
    {
        get => GetPropertyInterlocked(ref _IsRefreshing);
        private set => SetPropertyInterlocked(ref _IsRefreshing, value);
    }
}
