namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Static class of code meter related CONSTANTS.
/// </summary>
public static class CodeMeterConstants
{
    /// <summary>
    /// The regex for a code meter license.
    /// </summary>
    public const string KEY_REGEX = "^.{5}-.{5}-.{5}-.{5}-.{5}$";
}
