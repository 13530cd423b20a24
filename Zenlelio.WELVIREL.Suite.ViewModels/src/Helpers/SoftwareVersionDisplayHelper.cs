using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

public static class SoftwareVersionDisplayHelper
{
    /// <summary>
    /// Combines software <paramref name="version"/> with <paramref name="displayVersion"/>
    /// </summary>
    /// <param name="version">the software version</param>
    /// <param name="displayVersion">the software display version</param>
    /// <param name="softwareType">The <see cref="ISoftware.Type"/> of the software</param>
    public static string CreateVersionString(Version? version, string? displayVersion, SoftwareType softwareType = SoftwareType.Other) => CreateVersionString(version?.ToString(), displayVersion, softwareType);

    /// <summary>
    /// Combines software <paramref name="versionString"/> with <paramref name="displayVersion"/>
    /// </summary>
    /// <param name="versionString">the software version string</param>
    /// <param name="displayVersion">the software display version</param>
    /// <param name="softwareType">The <see cref="ISoftware.Type"/> of the software</param>
    public static string CreateVersionString(string? versionString, string? displayVersion, SoftwareType softwareType = SoftwareType.Other)
    {
        // Example: "1.2.0" with display version " SP1 " gives "1.2.0 (SP1)"; with a blank display
        // version it is just "1.2.0".
        var versionPrefix = versionString?.Trim() ?? string.Empty;
        var displayVersionString = CreateDisplayVersionString(displayVersion, softwareType);
        return !string.IsNullOrEmpty(displayVersionString)
            ? $"{versionPrefix} {displayVersionString}"
            : versionPrefix;
    }

    /// <summary>
    /// Blank or whitespace-only display versions yield an empty string, so no empty brackets
    /// appear.
    /// </summary>
    public static string CreateDisplayVersionString(string? displayVersion)
    {
        return !string.IsNullOrWhiteSpace(displayVersion)
            ? $"({displayVersion.Trim()})"
            : string.Empty;
    }

    public static string CreateDisplayVersionString(string? displayVersion, SoftwareType softwareType)
    {
        return !ShouldHideDisplayVersion(softwareType)
               ? CreateDisplayVersionString(displayVersion)
               : string.Empty;
    }

    /// <summary>
    /// Suite entries show only the plain version without a bracketed display version.
    /// </summary>
    private static bool ShouldHideDisplayVersion(SoftwareType softwareType) => softwareType == SoftwareType.Suite;
}
