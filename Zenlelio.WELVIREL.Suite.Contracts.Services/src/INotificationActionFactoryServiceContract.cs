/*
 * Factory for notification actions: navigating to the proxy, license overview, support and update
 * settings, opening the license wizard, retrying automatic license activation for a URI, and
 * software-specific navigation or release notes.
 */
using System;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface INotificationActionFactoryServiceContract
    {
        NotificationAction CreateNavigateToProxySettingsNotificationAction();
        NotificationAction CreateNavigateToLicenseOverviewNotificationAction();
        NotificationAction CreateNavigateToSupportNotificationAction();
        NotificationAction CreateNavigateToUpdatesSettingsNotificationAction();
        NotificationAction CreateOpenLicenseWizardNotificationAction();
        NotificationAction CreateRetryAutomaticLicenseActivationNotificationAction(string uri);

        // Methods for generic notification actions for an installed suite software
        NotificationAction CreateSoftwareNavigationNotificationAction(string softwareName, Version version);
        /// <summary>
        /// Like the navigation action above, this takes a software name and a Version to point at
        /// one software's release notes.
        /// </summary>
        NotificationAction CreateOpenReleaseNotesNotificationAction(string softwareName, Version version);
    }
}
