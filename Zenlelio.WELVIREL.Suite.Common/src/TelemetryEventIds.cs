using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Provides common event IDs for the ApplicationInsights telemetry.
/// </summary>
public static class TelemetryEventIds
{
	/// <summary>
	/// Gets an event id for application start.
	/// </summary>
	public static EventId ApplicationStartId { get; } = new(1, "Application started");

	/// <summary>
	/// Gets an event id for application exit.
	/// </summary>
	public static EventId ApplicationStartStoppedId { get; } = new(2, "Application stopped");

	/// <summary>
	/// Gets an event id for unhandled exceptions.
	/// </summary>
	public static EventId UnhandledExceptionId { get; } = new(3, "Unhandled exception");

	/// <summary>
	/// Gets an event id for user authentication changed.
	/// </summary>
	public static EventId UserAuthenticationId { get; } = new(4, "User authentication changed");

	/// <summary>
	/// Gets an event id for favorites changed.
	/// </summary>
	public static EventId FavoritesChangedId { get; } = new(6, "Favorites changed");

	/// <summary>
	/// Gets an event id for favorites state at start.
	/// </summary>
	public static EventId FavoritesStateAtStartId { get; } = new(7, "Favorites state at the start");
	
	/// <summary>
	/// Gets an event id for favorites state at end.
	/// </summary>
	public static EventId FavoritesStateAtEndId { get; } = new(8, "Favorites state at the end");
	
	/// <summary>
	/// Gets an event id for favorites state at login.
	/// </summary>
	public static EventId FavoritesStateAtLoginId { get; } = new(9, "Favorites state at the login");
	
	/// <summary>
	/// Gets an event id for favorites state at logout.
	/// </summary>
	public static EventId FavoritesStateAtLogoutId { get; } = new(10, "Favorites state at the logout");

	/// <summary>
	/// Gets an event id for menu bar expanded state at start.
	/// </summary>
	public static EventId MenuBarIsExpandedStateAtStartId { get; } = new(11, "Menu bar expanded state at start.");

	/// <summary>
	/// Gets an event id for menu bar expanded state changed.
	/// </summary>
	public static EventId MenuBarIsExpandedChangedId { get; } = new(12, "Menu bar expanded state changed.");

	/// <summary>
	/// Gets an event id for last visited region changed.
	/// </summary>
	public static EventId LastVisitedRegionPathId { get; } = new(13, "Last visited region changed.");

	/// <summary>
	/// Gets an event id for initial update source
	/// </summary>
	public static EventId UpdateSourceInit { get; } = new(14, "Initial Update Source");

	/// <summary>
	/// Gets an event id for update source changed
	/// </summary>
	public static EventId UpdateSourceChanged { get; } = new(15, "Update Source changed");

	/// <summary>
	/// Gets an event id for the clicked menu bar item.
	/// </summary>
	public static EventId MenuBarSelectedItemClick { get; } = new(16, "The selected menu bar item was clicked.");

	/// <summary>
	/// Gets an event id for a corrupt file in InstallSoftware.
	/// </summary>
	public static EventId CorruptFileInInstallSoftware { get; } = new(17, "There is a corrupt file in InstallSoftware.");

	/// <summary>
	/// Gets an event id for uninstalling software.
	/// </summary>
	public static EventId UninstallSoftware { get; } = new(18, "Uninstalled software.");

	/// <summary>
	/// Gets an event id for an unavailable WMI service.
	/// </summary>
	public static EventId WmiServiceNotAvailable { get; } = new(19, "The WMI service is not available.");

	/// <summary>
	/// Gets an event id for the online license activation.
	/// </summary>
	public static EventId LicenseOnlineActivation { get; } = new(20, "Online license activation");

	/// <summary>
	/// Gets an event id for the license import.
	/// </summary>
	public static EventId LicenseImport { get; } = new(21, "Import of Licenses");

	/// <summary>
	/// Gets an event id for the offline license activation.
	/// </summary>
	public static EventId LicenseOfflineActivation { get; } = new(22, "Offline license activation");

	/// <summary>
	/// Gets an event id for the online license revocation.
	/// </summary>
	public static EventId LicenseOnlineRevocation { get; } = new(23, "Online license revocation");

	/// <summary>
	/// Gets an event id for the offline license revocation.
	/// </summary>
	public static EventId LicenseOfflineRevocation { get; } = new(24, "Offline license revocation");

	/// <summary>
	/// Gets an event id for the initial autostart.
	/// </summary>
	public static EventId AutostartInit { get; } = new(25, "Initial Autostart");

	/// <summary>
	/// Gets an event id for changes in the autostart configuration.
	/// </summary>
	public static EventId AutostartChanged { get; } = new(26, "Update Autostart");

	/// <summary>
	/// Gets an event id for starting software.
	/// </summary>
	public static EventId StartingSoftware { get; } = new(27, "Starting Software");

	/// <summary>
	/// Gets an event id for checking if an application with license enforcement was executed with elevated user rights. 
	/// </summary>
	public static EventId ApplicationLicenseEnforcementPersistent { get; } = new(28, "Check License Enforcement persistence.");

	/// <summary>
	/// Gets an event id for using the refresh button in the application bar.
	/// </summary>
	public static EventId RefreshAllStartedId { get; } = new(29, "The Refresh Button in the Application Bar was used.");

	/// <summary>
	/// Gets an event id for closing the application.
	/// </summary>
	public static EventId ApplicationExitId { get; } = new(30, "The Application closed.");
	
	/// <summary>
	/// Gets an event id for creating a new product shortcut.
	/// </summary>
	public static EventId ProductShortcutCreated { get; } = new(31, "A new product shortcut was created.");
	
	/// <summary>
	/// Gets an event id for the encryption process.
	/// </summary>
	public static EventId DataEncryptionId { get; } = new(32, "Encryption or decryption was executed.");
	
	/// <summary>
	/// Gets an event id for the number of thales license servers on application start.
	/// </summary>
	public static EventId ThalesLicenseServerAtStartId { get; } = new(33, "Numbers of thales server on start.");

	/// <summary>
	/// Gets an event id for the number of outdated zqs version.
	/// </summary>
	public static EventId OutdatedZqsOnInstallationId { get; } = new(34, "Outdated ZQS on installation or uninstallation.");
	
	/// <summary>
	/// Gets an event id for opening a product from Suite with a project file url command line parameter.
	/// </summary>
	public static EventId OpenProjectFileId { get; } = new(35, "Open project file url command line parameter.");

	/// <summary>
	/// Gets an event id for the legacy file verification state at startup.
	/// </summary>
	public static EventId LegacyFileVerificationStateAtStartId { get; } = new(36, "Legacy file verification state at startup");
	
	/// <summary>
	/// Gets an event id for indicating that a file was detected as legacy.
	/// </summary>
	public static EventId LegacyFileVerificationUsedId { get; } = new(37, "Legacy file verification used");

	/// <summary>
	/// Gets an event id for indicating that a file was rejected by Suite when legacy files would be enabled.
	/// </summary>
	public static EventId LegacyFileVerificationWouldBeNecessaryId { get; } = new(38, "Legacy file verification would be necessary");
}
