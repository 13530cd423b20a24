namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Class of default values which are used within the suite.
/// </summary>
public static class DefaultValues
{
    /// <summary>
    /// The 2 letter representation of the english language and the fallback language.
    /// </summary>
    public const string DEFAULT_CULTURE = "en";

    /// <summary>
    /// The full notation of english (UnitedStates).
    /// </summary>
    public const string DEFAULT_FULL_CULTURE = "en-us";

    /// <summary>
    /// The latest version of the onboarding document.
    /// </summary>
    public const string ONBOARDING_VERSION = "2026-05-04T00:00:00Z";

    /// <summary>
    /// The latest version of the framework agreement.
    /// </summary>
    public const string FRAMEWORK_AGREEMENT_VERSION = "2024-08-09T00:00:00Z";

    /// <summary>
    /// The List and CSV separator.
    /// </summary>
    public const string CSV_SEPARATOR = ";";

    /// <summary>
    /// The default license property content.
    /// </summary>
    public const string LICENSE_PROPERTY_DEFAULT_CONTENT = "~~~";
}
