using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

/// <summary>
/// Represents an action that navigates to the support.
/// </summary>
internal sealed class NavigateToSupportNotificationAction
	: RegionNavigationNotificationAction
{
	#region Constructors
	/// <inheritdoc />
	public NavigateToSupportNotificationAction()
		: base(@"\Support")
	{
		// Activation goes through the region navigation service; only the path and label are
		// specific to this action.
		Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyNAVIGATE_TO_SUPPORT);
	}
	#endregion
}
