/*
 * Tries to activate a license automatically from an activation id, which is first resolved through
 * the license service. If the id is unresolved, has any invalid entry, or has a valid entry with a
 * dongle-locked product, the attempt ends. It then adds a warning notification that offers the
 * license wizard, the license overview and support. Otherwise an information notification is added
 * and the automatic license dialog is shown for the id.
 */
using System.ComponentModel.Composition;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    [Export(typeof(IAutomaticLicenseActivationServiceContract))]
    internal class AutomaticLicenseActivationService : IAutomaticLicenseActivationServiceContract
    {
        private readonly INotificationServiceContract _NotificationService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly INotificationActionFactoryServiceContract _NotificationActionFactoryService;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly INotificationPersistenceRuleFactoryServiceContract _NotificationPersistenceRuleFactoryService;
        private readonly ILogger<AutomaticLicenseActivationService> _Logger;

        [ImportingConstructor]
        public AutomaticLicenseActivationService([Import] INotificationServiceContract notificationService, [Import] ILicenseServiceContract licenseService, [Import] INotificationActionFactoryServiceContract notificationActionFactoryService, [Import] ILoggerFactory loggerFactory, [Import] ISuiteDialogServiceContract suiteDialogService, [Import] INotificationPersistenceRuleFactoryServiceContract notificationPersistenceRuleFactoryService)
        {
            _NotificationService = notificationService;
            _LicenseService = licenseService;
            _NotificationActionFactoryService = notificationActionFactoryService;
            _SuiteDialogService = suiteDialogService;
            _NotificationPersistenceRuleFactoryService = notificationPersistenceRuleFactoryService;

            _Logger = loggerFactory.CreateLogger<AutomaticLicenseActivationService>();
            _Logger.LogTrace("Service is started");
        }

        public async Task ActivateAsync(string activationId, bool isRetry)
        {
            // The second argument is passed as false on every call from this service.
            var resolveActivatableIdResponse = await _LicenseService.ResolveActivatableIdAsync(activationId, false).ConfigureAwait(false);

            // Fails when Valid is null, or when Invalid holds at least one entry even if Valid is
            // present; a null Invalid with a non-null Valid passes. Example: Valid with two ids
            // and Invalid with one still fails.
            if (resolveActivatableIdResponse.Valid == null || (resolveActivatableIdResponse.Invalid != null && resolveActivatableIdResponse.Invalid.Any()))
            {
                _Logger.LogError("Activation id {activationId} couldn't be resolved", activationId);

                AddActivationFailedNotification(isRetry);

                return;
            }

            // One dongle-locked product on any valid id is enough to stop. Ids without
            // ExtendedInfo are skipped by the null check rather than throwing.
            if (resolveActivatableIdResponse.Valid.Any(validId => validId.ExtendedInfo != null && validId.ExtendedInfo.Products.Any(x => x.LockCriteria == LicenseLockCriteria.Dongle)))
            {
                _Logger.LogError("Activation id {activationId} couldn't be activated automatically because the it's dong´le bound", activationId);

                AddActivationFailedNotification(isRetry);

                return;
            }

            // The trailing true goes to AddNotification alongside the notification; the failure
            // path passes null or false in that position instead.
            _NotificationService.AddNotification(new NotificationData(NotificationType.Information, new ResourcesSerializableLocalizationData(LocalizationKey.IMTSCL93001_TimestampNotification), new ResourcesSerializableLocalizationData(LocalizationKey.IMTSCL93002_TimestampNotification), false), true);

            var dialog = _SuiteDialogService.CreateAutomaticLicenseDialog(activationId);
            // ShowDialog is called synchronously, so ActivateAsync does not complete until the
            // dialog returns.
            dialog.ShowDialog();
        }

        private void AddActivationFailedNotification(bool isRetry)
        {
            // The warning carries three actions and a perpetual persistence rule. The second
            // AddNotification argument is null on a retry and false on a first attempt; the
            // notification content is the same in both cases.
            _NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.IMTSCL93005_TimestampNotification), new ResourcesSerializableLocalizationData(LocalizationKey.IMTSCL93006_TimestampNotification), NotificationContext.LicenseWizard, NotificationReason.LicenseActivationFailed, [_NotificationActionFactoryService.CreateOpenLicenseWizardNotificationAction(), _NotificationActionFactoryService.CreateNavigateToLicenseOverviewNotificationAction(), _NotificationActionFactoryService.CreateNavigateToSupportNotificationAction()], _NotificationPersistenceRuleFactoryService.CreatePerpetualNotificationPersistentRule()), isRetry ? null : false);
        }
    }
}
