/*
 * Builds normalized relative paths for files in the remote update source, laid out as software
 * name, major version and version folders under a root holding software-index.json. Each path
 * method with required parts checks them first and returns null when any is null, empty or
 * whitespace, then combines and normalizes them. Most members are virtual so other layouts can
 * override single lookups; the primary parameter file path cannot be overridden.
 */
using System;
using System.IO;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Provider implementation which contains the relative paths of files from the installer remote source
/// (new directory structure)
/// </summary>
internal class UpdateSourceRelativePathProvider : IRelativePathProvider
{
    /// <inheritdoc/>
    public virtual string GetSoftwareIndexFilePath()
    {
        // The software index sits at the root of the source, independent of any software.
        return PathHelpers.NormalizeRelativePath("software-index.json");
    }

    /// <inheritdoc/>
    public virtual string GetArchivePath(string archiveFileName)
    {
        // Archive names are used as given, only normalized; no folder prefix is added.
        return PathHelpers.NormalizeRelativePath(archiveFileName);
    }

    /// <inheritdoc />
    public string GetPrimarySoftwareParameterFilePath(string softwareParameterFileName)
    {
        return PathHelpers.NormalizeRelativePath(softwareParameterFileName);
    }

    /// <inheritdoc/>
    public virtual string GetIconFilePath(string iconName, string softwareName, string majorVersion)
    {
        if (string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion) || string.IsNullOrWhiteSpace(iconName))
        {
            return null;
        }

        // Icons sit at major-version level, shared by all versions: "App", "3" and "icon.svg"
        // combine into one path under the App, 3 folder.
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, iconName));
    }

    /// <inheritdoc/>
    public virtual string GetVersionIndexFilePath(string softwareName, string majorVersion)
    {
        if (string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion))
        {
            return null;
        }

        // The version index also sits at major-version level, beside the version folders.
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, "version-index.json"));
    }

    /// <inheritdoc/>
    public virtual string GetDependenciesFilePath(string softwareName, string majorVersion, string version)
    {
        if (string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion) || string.IsNullOrWhiteSpace(version))
        {
            return null;
        }
        // Unlike the local layout, the version is a folder here: "App", "3", "3.1" combine to App,
        // 3, 3.1, dependencies.json before normalization.
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, version, "dependencies.json"));
    }

    /// <inheritdoc/>
    public virtual string GetInstallationFilesPath(string softwareName, string majorVersion, string version)
    {
        if (string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion) || string.IsNullOrWhiteSpace(version))
        {
            return null;
        }
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, version, "installation-files.json"));
    }

    /// <inheritdoc/>
    public virtual string GetReleaseNotesFilePath(string releaseNotesName, string softwareName, string majorVersion, string version)
    {
        if (string.IsNullOrWhiteSpace(releaseNotesName) || string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion) || string.IsNullOrWhiteSpace(version))
        {
            return null;
        }

        // Trim runs after the blank check, so it cannot leave an empty name.
        releaseNotesName = releaseNotesName.Trim();

        if(releaseNotesName.StartsWith("http://",StringComparison.InvariantCultureIgnoreCase) || releaseNotesName.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
        {
            return null;
        }
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, version, releaseNotesName));
    }

    /// <inheritdoc/>
    public virtual string GetLegacyInfoFilePath(string majorVersion)
    {
        // The path climbs one level above the source root with ".." into a folder named by the
        // major version, so "5" gives .., 5, software-index.dat combined; unlike the other methods
        // it goes through the path-or-URL normalizer.
        return string.IsNullOrWhiteSpace(majorVersion)
                ? null
                : PathHelpers.NormalizePathOrUrl(Path.Combine("..",majorVersion,"software-index.dat"));
    }
}
