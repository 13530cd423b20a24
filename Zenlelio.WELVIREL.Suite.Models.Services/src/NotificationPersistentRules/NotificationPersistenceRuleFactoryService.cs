/*
 * Creates notification persistence rules behind INotificationPersistenceRuleFactoryServiceContract
 * and is registered as one shared MEF part. Every call returns a new rule instance.
 */
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationPersistentRules;

/// <summary>
/// Factory service for creating notification persistence rules.
/// </summary>
[Export(typeof(INotificationPersistenceRuleFactoryServiceContract))]
[PartCreationPolicy(CreationPolicy.Shared)]
internal sealed class NotificationPersistenceRuleFactoryService : INotificationPersistenceRuleFactoryServiceContract
{
	#region Methods

	/// <inheritdoc />
	public NotificationPersistenceRule CreatePerpetualNotificationPersistentRule()
	{
		return new PerpetualNotificationPersistenceRule();
	}

	public NotificationPersistenceRule CreateSystemRebootedNotificationPersistenceRule()
	{
		return new SystemRebootedNotificationPersistenceRule();
	}

	public NotificationPersistenceRule CreateSecurityUpdatePersistenceRule(string softwareName, string majorVersion, Version targetVersion)
	{
		// The three values are packed into Data as a tuple and are not validated here;
		// SecurityUpdatePersistenceRule checks and unpacks them when ShouldPersist runs.
		return new SecurityUpdatePersistenceRule { Data = (softwareName, majorVersion, targetVersion) };
	}

	#endregion
}
