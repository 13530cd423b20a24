using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

/// <summary>
/// Represents an action that navigates to the proxy settings.
/// </summary>
internal sealed class NavigateToProxySettingsNotificationAction
	: RegionNavigationNotificationAction
{
	#region Constructors
	/// <inheritdoc />
	public NavigateToProxySettingsNotificationAction()
		: base(@"\Settings\Proxy")
	{
		// Region path and localisation key must stay in step, or the button label will not match
		// the target screen.
		Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyS_PROXY_SETTING_);
	}
	#endregion
}
