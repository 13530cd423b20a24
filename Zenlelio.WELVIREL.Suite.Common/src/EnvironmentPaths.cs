using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zenlelio.WELVIREL.Suite.Common;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Contains environment paths
/// </summary>
[ExcludeFromCodeCoverage]
internal static class EnvironmentPaths
{
	/// <summary>
	/// Folder name under the common application data root, kept apart from SUITE_PATH so the two
	/// suites never share a data directory.
	/// </summary>
	internal const string DALNETRO_SUITE_PATH = "dalnetro";
	/// <summary>
	/// Contains a backslash, so every path built from it nests two levels deep on Windows, for
	/// example "...\Zenlelio\QualitySuite".
	/// </summary>
	internal const string SUITE_PATH = @"Zenlelio\QualitySuite";
	internal const string LICENSE_PATH = @"Zenlelio\License";
	internal const string ELEVATION_SERVICE_PIPE_NAME = "zqs_updsrv";
	internal const string INSTALLED_SOFTWARE_DIR = "InstalledSoftware";
	internal const string INSTALLED_SOFTWARE_BACKUP_DIR = "InstalledSoftware_bckp";
	internal const string AVAILABLE_SOFTWARE_DIR = "AvailableSoftware";
	internal const string BASE_JSON_FILES_DIR = "Suite";
	internal const string CONFIGURATIONS_DIR = "Configurations";
	internal const string PROJECT_FILE_ASSOCIATION_DIR = "ProjectFileAssociations";
	/// <summary>
	/// Passed straight to SHGetKnownFolderPath as dwFlags; zero requests the default lookup with no
	/// extra options.
	/// </summary>
	internal const int KNOWN_FOLDER_FLAG = 0x00000000;
	internal const string REVOCATION_FILES_DIR = "RevocationFiles";
	internal const string LICENSES_FOLDER = "Licenses";
	internal const string NOTIFICATIONS_DIR = "Notifications";
	internal const string INSTALLATIONS_DIR = "Installations";
	internal const string DOWNLOAD_CACHE_DIR = "DownloadCache";
	/// <summary>
	/// Known folder id handed to the shell for the user's downloads folder; only
	/// GetUserDownloadFolder reads it.
	/// </summary>
	private static readonly Guid _DownloadsDirectoryGuid = new("374DE290-123F-4565-9164-39C4925E467B");

	/// <summary>
	/// Cache fields for the lazily built paths below. Each is filled on first read through ??= and
	/// then kept for the rest of the process, so a change to the environment after that first read
	/// is not seen.
	/// </summary>
	private static string _ProjectFileAssociationDirectory;
	private static string _AppLogDirectory;
	private static string _SuiteTempDirectory;
	private static string _SuiteUpdateSourceDownloadTempDirectory;
	private static string _SuiteUpdateSourceDownloadBaseTempDirectory;
	private static string _SuiteDownloadCacheDirectory;
	private static string _DalnetroSuiteAppDirectory;
	private static string _SuiteAppDirectory;
	private static string _SuiteAppUserDirectory;
	private static string _SuiteAppUserNotificationsDirectory;
	private static string _SuiteAppUserInstallationsDirectory;
	private static string _AvailableSoftwareDirectory;
	private static string _InstalledSoftwareDirectory;
	private static string _InstalledSoftwareBackupDirectory;
	private static string _ConfigurationsDirectory;
	private static string _RevocationFilesDirectory;
	private static string _SuiteLicensesFilesDirectory;
	private static string _ZenlelioLicenseDataDirectory;

	/// <summary>
	/// PreserveSig = false makes the runtime turn a failing HRESULT into an exception and return
	/// the out string as the result, which is why the caller catches exceptions instead of checking
	/// a return code.
	/// </summary>
	[DllImport("shell32", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
	private static extern string SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, nint hToken = default);

	/// <summary>
	/// Returns null rather than throwing when the shell call fails, so callers of
	/// UserDownloadsDirectory must handle null. The result is not cached and the shell is asked on
	/// every read.
	/// </summary>
	private static string GetUserDownloadFolder()
	{
		try
		{
			return SHGetKnownFolderPath(_DownloadsDirectoryGuid, KNOWN_FOLDER_FLAG);
		}
		catch (Exception)
		{
			return null;
		}
	}


	/// <summary>
	/// Gets the Name of the user.
	/// </summary>
	public static string UserName => Environment.UserName;

	/// <summary>
	/// Gets the Name of the machine.
	/// </summary>
	public static string MachineName => Environment.MachineName;

	/// <summary>
	/// Gets the application base directory.
	/// </summary>
	public static string AppBaseDirectory => AppContext.BaseDirectory;

	/// <summary>
	/// Machine-wide data root shared by all users; most suite paths below hang off it.
	/// </summary>
	public static string CommonApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

	/// <summary>
	/// Per-user folder under the machine-wide suite directory. It is the same path as
	/// SuiteAppUserDirectory, built separately and cached in its own field.
	/// </summary>
	public static string AppLogDirectory => _AppLogDirectory ??= Path.Combine(CommonApplicationData, SUITE_PATH, UserName);

	/// <summary>
	/// Gets the suite temp directory.
	/// </summary>
	public static string SuiteTempDirectory => _SuiteTempDirectory ??= Path.Combine(Path.GetTempPath(), SUITE_PATH);

	/// <summary>
	/// Gets the suite download cache directory.
	/// </summary>
	public static string SuiteDownloadCacheDirectory => _SuiteDownloadCacheDirectory ??= Path.Combine(SuiteTempDirectory, DOWNLOAD_CACHE_DIR);

	/// <summary>
	/// Gets the suite update source download temp directory.
	/// </summary>
	public static string SuiteUpdateSourceDownloadBaseTempDirectory => _SuiteUpdateSourceDownloadBaseTempDirectory ??= Path.Combine(SuiteTempDirectory, AVAILABLE_SOFTWARE_DIR);

	/// <summary>
	/// Gets the suite update source download temp directory.
	/// </summary>
	public static string SuiteUpdateSourceDownloadTempDirectory => _SuiteUpdateSourceDownloadTempDirectory ??= Path.Combine(SuiteUpdateSourceDownloadBaseTempDirectory, BASE_JSON_FILES_DIR);


	/// <summary>
	/// Gets the suite application complete data directory.
	/// </summary>
	public static string SuiteAppDirectory => _SuiteAppDirectory ??= Path.Combine(CommonApplicationData, SUITE_PATH);

	/// <summary>
	/// Gets the suite application complete data directory.
	/// </summary>
	public static string DalnetroSuiteAppDirectory => _DalnetroSuiteAppDirectory ??= Path.Combine(CommonApplicationData, DALNETRO_SUITE_PATH);

	/// <summary>
	/// Gets the suite application user data directory.
	/// </summary>
	public static string SuiteAppUserDirectory => _SuiteAppUserDirectory ??= Path.Combine(SuiteAppDirectory, UserName);

	/// <summary>
	/// Gets the suite application user notification directory.
	/// </summary>
	public static string SuiteAppUserNotificationsDirectory => _SuiteAppUserNotificationsDirectory ??= Path.Combine(SuiteAppDirectory, UserName, NOTIFICATIONS_DIR);

	/// <summary>
	/// Gets the suite application user installations directory.
	/// </summary>
	public static string SuiteAppUserInstallationsDirectory => _SuiteAppUserInstallationsDirectory ??= Path.Combine(SuiteAppDirectory, UserName, INSTALLATIONS_DIR);

	/// <summary>
	/// Gets the elevation service Pipe name.
	/// </summary>
	public static string ElevationServicePipeName => ELEVATION_SERVICE_PIPE_NAME;

	/// <summary>
	/// Gets the available software directory.
	/// </summary>
	public static string AvailableSoftwareDirectory => _AvailableSoftwareDirectory ??= Path.Combine(SuiteAppDirectory, AVAILABLE_SOFTWARE_DIR);

	/// <summary>
	/// Gets the installed software directory.
	/// </summary>
	public static string InstalledSoftwareDirectory => _InstalledSoftwareDirectory ??= Path.Combine(SuiteAppDirectory, INSTALLED_SOFTWARE_DIR);

	/// <summary>
	/// Gets the installed software backup directory.
	/// </summary>
	public static string InstalledSoftwareBackupDirectory => _InstalledSoftwareBackupDirectory ??= Path.Combine(SuiteAppDirectory, INSTALLED_SOFTWARE_BACKUP_DIR);

	/// <summary>
	/// Gets the configurations directory.
	/// </summary>
	public static string ConfigurationsDirectory => _ConfigurationsDirectory ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SUITE_PATH, CONFIGURATIONS_DIR);

	/// <summary>
	/// Gets the users download folder.
	/// </summary>
	public static string UserDownloadsDirectory => GetUserDownloadFolder();

	/// <summary>
	/// Gets the revocation files directory.
	/// </summary>
	public static string RevocationFilesDirectory => _RevocationFilesDirectory ??= Path.Combine(SuiteAppDirectory, REVOCATION_FILES_DIR);

	/// <summary>
	/// Gets the licenses files directory
	/// </summary>
	public static string SuiteLicensesFilesDirectory => _SuiteLicensesFilesDirectory ??= Path.Combine(SuiteAppDirectory, LICENSES_FOLDER);

	/// <summary>
	/// Gets the Zenlelio license state data directory.
	/// </summary>
	public static string ZenlelioLicenseDataDirectory => _ZenlelioLicenseDataDirectory ??= Path.Combine(CommonApplicationData, LICENSE_PATH);

	/// <summary>
	/// Gets the project file association storage directory
	/// </summary>
	public static string ProjectFileAssociationDirectory => _ProjectFileAssociationDirectory ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), SUITE_PATH, PROJECT_FILE_ASSOCIATION_DIR);
}
