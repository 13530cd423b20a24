using System.Globalization;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers;

/// <summary>
/// Class of version helpers.
/// </summary>
internal static class VersionHelpers
{
    /// <summary>
    /// Checks and converts a version string into a valid <see cref="Version" />.
    /// </summary>
    /// <param name="version">The raw version string.</param>
    /// <returns>The valid version number. Returns Version(0, 0) if the version string is invalid.</returns>
    public static Version VersionStringToVersion(string version)
    {
        if (string.IsNullOrEmpty(version))
        {
            // A null or empty string maps to 0.0 rather than throwing.
            return new Version(0, 0);
        }

        int invalidCharIndex = FindIndexOfInvalidCharacterInVersion(version);
        if (invalidCharIndex >= 0)
        {
            // Remove any non-numeric suffix or prefix (f.e. "1.2.3d")
            version = version.Substring(0, invalidCharIndex);
        }

        if (version.Contains('.'))
        {
            // Version.TryParse needs two to four components, so "1." or "1.2.3.4.5" fall back to
            // 0.0.
            if (Version.TryParse(version, out Version? parsedVersion))
            {
                return parsedVersion;
            }

            return new Version(0, 0);
        }
        else
        {
            // A bare number such as "7" becomes 7.0; an empty remainder or an int overflow becomes
            // 0.0.
            if (int.TryParse(version, CultureInfo.InvariantCulture, out int majorVersion))
            {
                return new Version(majorVersion, 0);
            }

            return new Version(0, 0);
        }
    }

    /// <summary>
    /// Finds the index of the first invalid character in a version string.
    /// </summary>
    /// <param name="version">The raw version string.</param>
    /// <returns>
    /// The index of the first non-numeric character in <paramref name="version"/>.
    /// Returns <c>-1</c> if no invalid characters are found.
    /// </returns>
    /// <example>
    /// <code language="cs">
    /// int index = FindIndexOfInvalidCharacterInVersion("1.2.3abc");
    /// // index = 5
    /// </code>
    /// </example>
    private static int FindIndexOfInvalidCharacterInVersion(string version)
    {
        for (int i = 0; i < version.Length; ++i)
        {
            // char.IsDigit also accepts non-ASCII Unicode decimal digits, which then reach the
            // parsers.
            if (!char.IsDigit(version[i]) && version[i] != '.')
            {
                return i;
            }
        }

        return -1;
    }
}
