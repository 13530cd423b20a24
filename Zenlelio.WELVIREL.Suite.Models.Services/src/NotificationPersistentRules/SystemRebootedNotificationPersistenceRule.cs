/*
 * Persistence rule that keeps only notifications created after the last system boot, so
 * notifications from before a reboot are dropped.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationPersistentRules;

internal sealed class SystemRebootedNotificationPersistenceRule : NotificationPersistenceRule
{
	#region Methods

	/// <inheritdoc />
	public override bool ShouldPersist(IExtendedNotification notification, ISimpleComponentModelServiceContract simpleComponentModelService)
	{
		ArgumentNullException.ThrowIfNull(notification);
		ArgumentNullException.ThrowIfNull(simpleComponentModelService);

		if (_EnvironmentService is null)
		{
			_EnvironmentService = simpleComponentModelService.GetExportedValue<IEnvironmentServiceContract>();
		}

		// Boot time is now minus the tick count in milliseconds. For example, 7,200,000 ms at
		// 12:00 UTC gives a boot time of 10:00, so a notification stamped 09:30 is not kept.
		TimeSpan timeSinceBoot = TimeSpan.FromMilliseconds(_EnvironmentService.TickCount64);
		DateTime systemBootTime = DateTime.UtcNow - timeSinceBoot;
		return notification.Timestamp > systemBootTime;
	}

	#endregion

	#region Fields

	private IEnvironmentServiceContract _EnvironmentService;

	#endregion
}
