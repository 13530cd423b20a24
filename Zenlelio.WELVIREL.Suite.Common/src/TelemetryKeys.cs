/*
 * Holds telemetry connection values: one instrumentation key for each of three deployment stages,
 * and one ID triple per component for its release, testing and beta channels. Every member is
 * static, so callers read a value directly, for example
 * TelemetryKeys.PiWebDesigner.BetaComponentID. No member chooses a stage or a channel; that choice
 * is left to the callers.
 */
namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Common telemetry connection information.
/// </summary>
public static class TelemetryKeys
{
	#region dev, staging, production keys
	/// <summary>
	/// These are public const values, so the compiler copies them into each assembly that
	/// references them. Changing a key therefore takes effect in a consumer only after that
	/// consumer is rebuilt.
	/// </summary>
	public const string DEV_INSTRUMENTATION_KEY = "<DEV_INSTRUMENTATION_KEY>";
	public const string STAGING_INSTRUMENTATION_KEY = "<STAGING_INSTRUMENTATION_KEY>";
	public const string PRODUCTION_INSTRUMENTATION_KEY = "<PRODUCTION_INSTRUMENTATION_KEY>";
	#endregion
	
	#region Suite & Suite Plugins
	/// <summary>
	/// A tuple can't be declared const, so each triple is a static readonly field instead. Because
	/// the field is readonly, the assignment TelemetryKeys.Suite.ComponentID = x fails to compile
	/// even though ValueTuple is a mutable struct.
	/// </summary>
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) Suite = new(
		"<SUITE_COMPONENT_ID>",
		"<SUITE_TESTING_COMPONENT_ID>",
		"<SUITE_BETA_COMPONENT_ID>");
	#endregion

	#region ZENLELIO Inspect
	/// <summary>
	/// This is the only triple whose TestingComponentID is string.Empty, so a caller that reads the
	/// testing slot for this entry gets an empty string.
	/// </summary>
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) ZenlelioInspect = new(
		"<INSPECT_COMPONENT_ID>",
		string.Empty,
		"<INSPECT_BETA_COMPONENT_ID>");
	#endregion

	#region PI-Web-* Family
	/// <summary>
	/// Every entry in this group uses the same (ComponentID, TestingComponentID, BetaComponentID)
	/// layout. A new component takes a new field of this tuple type with its three IDs in that
	/// order.
	/// </summary>
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebAutoImporter = new(
		"<PIWEB_AUTOIMPORTER_COMPONENT_ID>",
		"<PIWEB_AUTOIMPORTER_TESTING_COMPONENT_ID>",
		"<PIWEB_AUTOIMPORTER_BETA_COMPONENT_ID>");
	/// <summary>
	/// The positional constructor fills the slots by position, so swapping two arguments silently
	/// swaps channels without any compile error.
	/// </summary>
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebAutoImporterService = new(
		"<PIWEB_AUTOIMPORTER_SERVICE_COMPONENT_ID>",
		"<PIWEB_AUTOIMPORTER_SERVICE_TESTING_COMPONENT_ID>",
		"<PIWEB_AUTOIMPORTER_SERVICE_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebCalypsoImport = new(
		"<PIWEB_CALYPSO_IMPORT_COMPONENT_ID>",
		"<PIWEB_CALYPSO_IMPORT_TESTING_COMPONENT_ID>",
		"<PIWEB_CALYPSO_IMPORT_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebCmdMon = new(
		"<PIWEB_CMDMON_COMPONENT_ID>",
		"<PIWEB_CMDMON_TESTING_COMPONENT_ID>",
		"<PIWEB_CMDMON_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebConfigurator = new(
		"<PIWEB_CONFIGURATOR_COMPONENT_ID>",
		"<PIWEB_CONFIGURATOR_TESTING_COMPONENT_ID>",
		"<PIWEB_CONFIGURATOR_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebDesigner = new(
		"<PIWEB_DESIGNER_COMPONENT_ID>",
		"<PIWEB_DESIGNER_TESTING_COMPONENT_ID>",
		"<PIWEB_DESIGNER_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebGenerator = new(
		"<PIWEB_GENERATOR_COMPONENT_ID>",
		"<PIWEB_GENERATOR_TESTING_COMPONENT_ID>",
		"<PIWEB_GENERATOR_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebInlineCorrelation = new(
		"<PIWEB_INLINE_CORRELATION_COMPONENT_ID>",
		"<PIWEB_INLINE_CORRELATION_TESTING_COMPONENT_ID>",
		"<PIWEB_INLINE_CORRELATION_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebLogViewer = new(
		"<PIWEB_LOGVIEWER_COMPONENT_ID>",
		"<PIWEB_LOGVIEWER_TESTING_COMPONENT_ID>",
		"<PIWEB_LOGVIEWER_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebMibaGenerator = new(
		"<PIWEB_MIBA_GENERATOR_COMPONENT_ID>",
		"<PIWEB_MIBA_GENERATOR_TESTING_COMPONENT_ID>",
		"<PIWEB_MIBA_GENERATOR_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebMonitor = new(
		"<PIWEB_MONITOR_COMPONENT_ID>",
		"<PIWEB_MONITOR_TESTING_COMPONENT_ID>",
		"<PIWEB_MONITOR_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebPlanner = new(
		"<PIWEB_PLANNER_COMPONENT_ID>",
		"<PIWEB_PLANNER_TESTING_COMPONENT_ID>",
		"<PIWEB_PLANNER_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebReporting = new(
		"<PIWEB_REPORTING_COMPONENT_ID>",
		"<PIWEB_REPORTING_TESTING_COMPONENT_ID>",
		"<PIWEB_REPORTING_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebServer = new(
		"<PIWEB_SERVER_COMPONENT_ID>",
		"<PIWEB_SERVER_TESTING_COMPONENT_ID>",
		"<PIWEB_SERVER_BETA_COMPONENT_ID>");
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebSynchronization = new(
		"<PIWEB_SYNCHRONIZATION_COMPONENT_ID>",
		"<PIWEB_SYNCHRONIZATION_TESTING_COMPONENT_ID>",
		"<PIWEB_SYNCHRONIZATION_BETA_COMPONENT_ID>");
	/// <summary>
	/// This entry comes after PiWebSynchronization, so it breaks the alphabetical order that the
	/// earlier fields of the group follow.
	/// </summary>
	public static readonly (string ComponentID, string TestingComponentID, string BetaComponentID) PiWebNotifications = new(
		"<PIWEB_NOTIFICATIONS_COMPONENT_ID>",
		"<PIWEB_NOTIFICATIONS_TESTING_COMPONENT_ID>",
		"<PIWEB_NOTIFICATIONS_BETA_COMPONENT_ID>");
	#endregion
}
