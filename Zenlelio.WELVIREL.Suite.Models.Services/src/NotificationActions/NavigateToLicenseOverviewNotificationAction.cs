using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

/// <summary>
/// Represents an action that navigates to the license overview.
/// </summary>
internal sealed class NavigateToLicenseOverviewNotificationAction
	: RegionNavigationNotificationAction
{
	#region Constructors
	/// <inheritdoc />
	public NavigateToLicenseOverviewNotificationAction()
		: base(@"\LicenseOverview")
	{
		// The path passed to the base is the region activated when the action runs; this sets only
		// the shown text.
		Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyNAVIGATE_TO_LICENSEOVERVIEW);
	}
	#endregion
}
