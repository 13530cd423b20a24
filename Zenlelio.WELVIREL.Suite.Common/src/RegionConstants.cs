/*
 * Defines a fixed set of navigation regions as pairs of a short name and a backslash-rooted path,
 * then builds deeper paths for individual software entries from those roots. Each nested path is
 * its parent's path followed by a backslash and the child's name. The three builder methods reject
 * null or blank arguments, replace the dots in a version with underscores, and append the parts as
 * extra segments under either the available or the installed applications branch.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Common;

public static class RegionConstants
{
	#region MenuBar Regions
	public const string LOGIN_NAME = "Login";

	/// <summary>
	/// Every path starts at the root with one leading backslash, and its last segment equals the
	/// matching _NAME constant.
	/// </summary>
	public const string LOGIN_PATH = "\\Login";
	public const string SETTINGS_NAME = "Settings";

	public const string SETTINGS_PATH = "\\Settings";
	public const string GENERAL_NAME = "General";

	/// <summary>
	/// Nested paths repeat their parent's path, so SETTINGS_PATH plus "\" plus GENERAL_NAME gives
	/// this value; renaming a parent means editing every child path by hand.
	/// </summary>
	public const string GENERAL_PATH = @"\Settings\General";
	public const string LICENSE_SERVER_NAME = "LicenseServer";

	public const string LICENSE_SERVER_PATH = @"\Settings\LicenseServer";
	public const string PROXY_NAME = "Proxy";

	public const string PROXY_PATH = @"\Settings\Proxy";
	public const string UPDATE_SOURCE_NAME = "UpdateSource";

	public const string UPDATE_SOURCE_PATH = @"\Settings\UpdateSource";
	public const string CONNECTED_QUALITY_NAME = "ConnectedQuality";

	public const string CONNECTED_QUALITY_PATH = @"\Settings\ConnectedQuality";
	public const string ABOUT_NAME = "About";

	public const string ABOUT_PATH = @"\Settings\About";
	public const string PRIVACY_POLICY_NAME = "PrivacyPolicy";

	public const string PRIVACY_POLICY_PATH = @"\Settings\PrivacyPolicy";
	public const string ALL_APPLICATIONS_NAME = "AllApplications";

	public const string ALL_APPLICATIONS_PATH = @"\AllApplications";
	public const string MY_APPLICATIONS_NAME = "MyApplications";

	/// <summary>
	/// This path is the root for every path that CreateInstalledSoftwarePath and
	/// CreateInstalledDriverPath build.
	/// </summary>
	public const string MY_APPLICATIONS_PATH = @"\AllApplications\MyApplications";
	public const string AVAILABLE_APPLICATIONS_NAME = "AvailableApplications";

	public const string AVAILABLE_APPLICATIONS_PATH = @"\AllApplications\AvailableApplications";
	public const string FORUM_NAME = "Forum";

	public const string FORUM_PATH = "\\Forum";
	public const string TRAINING_NAME = "Training";

	public const string TRAINING_PATH = "\\Training";
	public const string TECHGUIDE_NAME = "TechGuide";

	public const string TECHGUIDE_PATH = "\\TechGuide";
	public const string SOFTWARE_STORE_NAME = "SoftwareStore";

	public const string SOFTWARE_STORE_PATH = "\\SoftwareStore";
	public const string LICENSE_MANAGEMENT_NAME = "LicenseManagement";

	public const string LICENSE_MANAGEMENT_PATH = "\\LicenseManagement";
	public const string LICENSE_OVERVIEW_NAME = "LicenseOverview";

	public const string LICENSE_OVERVIEW_PATH = "\\LicenseOverview";
	public const string EDIT_PROFILE_NAME = "EditProfile";

	public const string EDIT_PROFILE_PATH = "\\EditProfile";
	public const string SUPPORT_NAME = "Support";

	public const string SUPPORT_PATH = "\\Support";
	public const string PROJECT_FILES_ASSOCIATIONS_NAME = "ProjectFilesAssociations";

	public const string PROJECT_FILES_ASSOCIATIONS_PATH = "\\ProjectFilesAssociations";
	public const string NOTIFICATION_CENTER_NAME = "NotificationCenter";

	public const string NOTIFICATION_CENTER_PATH = "\\NotificationCenter";
	#endregion

	/// <summary>
	/// This prefix is placed before the driver name to form the last segment of an installed-driver
	/// path.
	/// </summary>
	public const string INSTALLED_DRIVER_PREFIX = "InstalledDriver_";

	/// <summary>
	/// For example, ("App", "7.2") gives @"\AllApplications\AvailableApplications\App\7_2".
	/// </summary>
	public static string CreateAvailableSoftwarePath(string softwareName, string majorVersion)
	{
		// majorVersion is checked before softwareName, so when both are blank the exception names
		// majorVersion. A null argument raises ArgumentNullException, and an empty or whitespace
		// one raises ArgumentException.
		ArgumentException.ThrowIfNullOrWhiteSpace(majorVersion, nameof(majorVersion));
		ArgumentException.ThrowIfNullOrWhiteSpace(softwareName, nameof(softwareName));

		// Only '.' is replaced; the software name and all other characters of the version are
		// inserted as given.
		return $"{AVAILABLE_APPLICATIONS_PATH}\\{softwareName}\\{majorVersion.Replace('.', '_')}";
	}

	/// <summary>
	/// Matches CreateAvailableSoftwarePath except for the MyApplications root, so the two paths for
	/// the same software differ only in that segment.
	/// </summary>
	public static string CreateInstalledSoftwarePath(string softwareName, string majorVersion)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(majorVersion, nameof(majorVersion));
		ArgumentException.ThrowIfNullOrWhiteSpace(softwareName, nameof(softwareName));

		return $"{MY_APPLICATIONS_PATH}\\{softwareName}\\{majorVersion.Replace('.', '_')}";
	}

	/// <summary>
	/// For example, ("App", "7.2", "Drv") gives
	/// @"\AllApplications\MyApplications\App\7_2\InstalledDriver_Drv", which is
	/// CreateInstalledSoftwarePath's result with one more segment.
	/// </summary>
	public static string CreateInstalledDriverPath(string softwareName, string softwareMajorVersion, string driverName)
	{
		// Unlike the two methods above, this one validates softwareName first.
		ArgumentException.ThrowIfNullOrWhiteSpace(softwareName, nameof(softwareName));
		ArgumentException.ThrowIfNullOrWhiteSpace(softwareMajorVersion, nameof(softwareMajorVersion));
		ArgumentException.ThrowIfNullOrWhiteSpace(driverName, nameof(driverName));

		return $"{MY_APPLICATIONS_PATH}\\{softwareName}\\{softwareMajorVersion.Replace('.', '_')}\\{INSTALLED_DRIVER_PREFIX}{driverName}";
	}
}
