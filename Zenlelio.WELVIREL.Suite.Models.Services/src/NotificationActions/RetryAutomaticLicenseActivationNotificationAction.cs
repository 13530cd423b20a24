/*
 * Notification action that retries automatic license activation using a stored license URI. On
 * execution, it first removes from the notification center the notification that carries this very
 * action, then passes the URI to the suite protocol service for parsing and execution. The
 * services are resolved before the try block, so a missing export raises ArgumentNullException to
 * the caller. Failures during the removal or the retry itself are only logged.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

/// <summary>
/// Represents an action that retries automatic license activation.
/// </summary>
internal sealed class RetryAutomaticLicenseActivationNotificationAction
    : NotificationAction
{
    #region Properties

    /// <summary>
    /// Gets the license URI to retry activation with.
    /// </summary>
    public string LicenseUri { get; init; } = string.Empty;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public RetryAutomaticLicenseActivationNotificationAction()
        : base()
    {
        // The parameterless path leaves LicenseUri as an empty string.
        Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyRETRY_AUTOMATIC_LICENSE_ACTIVATION);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RetryAutomaticLicenseActivationNotificationAction"/> class.
    /// </summary>
    /// <param name="uri">The license URI to retry activation with.</param>
    public RetryAutomaticLicenseActivationNotificationAction(string uri)
        : this()
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(uri);
        LicenseUri = uri;
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void Execute(ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        ArgumentNullException.ThrowIfNull(simpleComponentModelService);

        // A null export is reported as an ArgumentNullException naming
        // simpleComponentModelService, since the method cannot continue without each of these
        // services.
        ILoggerFactory loggerFactory = simpleComponentModelService.GetExportedValue<ILoggerFactory>() ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
        Logger<RetryAutomaticLicenseActivationNotificationAction> logger = new(loggerFactory);
        INotificationServiceExContract notificationService = simpleComponentModelService.GetExportedValue<INotificationServiceExContract>() ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
        ISuiteProtocolServiceContract suiteProtocolService = simpleComponentModelService.GetExportedValue<ISuiteProtocolServiceContract>() ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
        try
        {
	        logger.LogInformation("Executing {action}", nameof(RetryAutomaticLicenseActivationNotificationAction));
            // Finds the notification whose action list contains this instance, compared with ==.
            // Notifications with a null action list are skipped, because the null-conditional
            // result is then not equal to true.
            IExtendedNotification notification = notificationService.NotificationCenterItems.FirstOrDefault(n => n.NotificationActions?.Any(a => a == this) == true);
            if (notification is not null)
            {
                notificationService.RemoveNotificationCenterItem(notification.Id);
                logger.LogInformation("Removed activation-failed notification {id}", notification.Id);
            }
            else
            {
                logger.LogDebug("No matching activation-failed notification found to remove");
            }

            // Runs even when no matching notification was found, because the removal branch does
            // not return early.
            suiteProtocolService.ParseAndExecute(LicenseUri, true);
            logger.LogInformation("Retry for automatic license activation completed");
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed while retrying automatic license activation");
        }
    }

    #endregion
}
