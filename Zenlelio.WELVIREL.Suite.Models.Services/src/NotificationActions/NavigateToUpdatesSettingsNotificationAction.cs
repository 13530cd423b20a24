using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

/// <summary>
/// Represents an action that navigates to the updates settings.
/// </summary>
internal sealed class NavigateToUpdatesSettingsNotificationAction
	: RegionNavigationNotificationAction
{
	#region Constructors
	/// <inheritdoc />
	public NavigateToUpdatesSettingsNotificationAction()
		: base(@"\Settings\UpdateSource")
	{
		// The same path is used by SoftwareNavigationNotificationAction for suite apps, so keep
		// both in step when renaming.
		Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyNAVIGATE_TO_UPDATESETTINGS);
	}
	#endregion
}
