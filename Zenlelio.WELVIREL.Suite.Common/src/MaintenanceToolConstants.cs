/*
 * String tokens for exchanging results with a maintenance tool. One marks a successful exit, and
 * the others name fix options in upper snake case.
 */
namespace Zenlelio.WELVIREL.Suite.Common;

public static class MaintenanceToolConstants
{
    public const string MAINTENANCE_TOOL_EXIT_SUCCESSFULLY = "OK";

    public const string MAINTENANCE_FIX_OPTION_NONE = "NONE";
    public const string MAINTENANCE_FIX_OPTION_CHECK_UPDATE = "CHECK_UPDATE";
    public const string MAINTENANCE_FIX_OPTION_RESET_USB = "RESET_USB";
    public const string MAINTENANCE_FIX_OPTION_RESET_CT_FIREWALL = "RESET_CT_FIREWALL";
}
