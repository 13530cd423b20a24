namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides extension methods for working with software data collections, including helpers for checking major version
/// installations.
/// </summary>
public static class SoftwareDataHelpers
{
    /// <summary>
    /// Determines whether a software of the specified name and major version is installed in the collection.
    /// </summary>
    /// <param name="softwareList">The collection of software items to search for the specified software.</param>
    /// <param name="softwareName">The exact name of the software to check.</param>
    /// <param name="softwareMajorVersion">The major version of the software to check.</param>
    /// <returns>true if the specified software with the given name and major version is installed; otherwise, false.</returns>
    public static bool GetIsMajorVersionInstalled(this IEnumerable<ISoftware> softwareList, string softwareName, string softwareMajorVersion) => softwareList
        .Where(s => string.Equals(s.Name, softwareName, StringComparison.InvariantCulture)
            && string.Equals(s.MajorVersion, softwareMajorVersion, StringComparison.InvariantCulture))
        .Any(s => s.IsInstalled);
}
