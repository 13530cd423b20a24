/*
 * Constants for the offline tech guide: its start page, a separator, a name pattern, a URL segment
 * and a script function name.
 */
namespace Zenlelio.WELVIREL.Suite.Common;

public static class OfflineTechGuideConstants
{
    public const string OFFLINE_TECH_GUIDE_START_PAGE = "index.html";
    public const string OFFLINE_TECH_GUIDE_SEPARATOR = "#";
    /// <summary>
    /// The parentheses are escaped, so as a regex this matches the literal text "(Offline)".
    /// </summary>
    public const string OFFLINE_TECH_GUIDE_NAME_PATTERN = @"ZENLELIO Quality Tech Guide \(Offline\)";
    public const string OFFLINE_TECH_GUIDE_LOADED_URL_SEGMENT = @"__app_ready";
    public const string OFFLINE_TECH_GUIDE_ROLE_FUNCTION_NAME = "window.submitUserRoles";
}
