/*
 * Builds notification actions behind INotificationActionFactoryServiceContract and is registered
 * as one shared MEF part. Every method returns a new action instance, so callers never share
 * action state. Parameter checks happen in each action's constructor, so invalid arguments surface
 * as exceptions from the create call itself.
 */
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

/// <summary>
/// Factory service for creating notification actions.
/// </summary>
[Export(typeof(INotificationActionFactoryServiceContract))]
[PartCreationPolicy(CreationPolicy.Shared)]
internal sealed class NotificationActionFactoryService : INotificationActionFactoryServiceContract
{
	#region Methods

	/// <inheritdoc />
	public NotificationAction CreateNavigateToProxySettingsNotificationAction()
	{
		return new NavigateToProxySettingsNotificationAction();
	}

	/// <inheritdoc />
	public NotificationAction CreateNavigateToLicenseOverviewNotificationAction()
	{
		return new NavigateToLicenseOverviewNotificationAction();
	}

	/// <inheritdoc />
	public NotificationAction CreateNavigateToSupportNotificationAction()
	{
		return new NavigateToSupportNotificationAction();
	}

	/// <inheritdoc />
	public NotificationAction CreateNavigateToUpdatesSettingsNotificationAction()
	{
		return new NavigateToUpdatesSettingsNotificationAction();
	}

	public NotificationAction CreateOpenLicenseWizardNotificationAction()
	{
		return new OpenLicenseWizardNotificationAction();
	}

	/// <inheritdoc />
	public NotificationAction CreateRetryAutomaticLicenseActivationNotificationAction(string uri)
	{
		// A null, empty or whitespace uri throws ArgumentException here, raised by the action's
		// constructor.
		return new RetryAutomaticLicenseActivationNotificationAction(uri);
	}

	/// <inheritdoc />
	public NotificationAction CreateSoftwareNavigationNotificationAction(string softwareName, Version version)
	{
		// Only a null softwareName is rejected here, while
		// CreateOpenReleaseNotesNotificationAction also rejects empty or whitespace names.
		return new SoftwareNavigationNotificationAction(softwareName, version);
	}

	/// <inheritdoc />
	public NotificationAction CreateOpenReleaseNotesNotificationAction(string softwareName, Version version)
	{
		return new OpenReleaseNotesNotificationAction(softwareName, version);
	}

	#endregion
}
