/*
 * Persistence rule that keeps every notification, returning true without looking at the
 * notification or the component model service.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationPersistentRules;

/// <summary>
/// Persistence rule that always persists notifications.
/// </summary>
internal sealed class PerpetualNotificationPersistenceRule : NotificationPersistenceRule
{
	#region Methods

	/// <inheritdoc />
	public override bool ShouldPersist(IExtendedNotification notification, ISimpleComponentModelServiceContract simpleComponentModelService)
	{
		return true;
	}

	#endregion
}
