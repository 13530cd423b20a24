/*
 * Maps software metadata to relative paths in the local installation layout, where files sit
 * directly under the software name and major version with no per-version folder. It reuses the
 * base class's icon and parameter-file paths, throws NotSupportedException for the software index,
 * archive, version index and legacy info lookups, and returns null instead of a path whenever a
 * required part is null, empty or whitespace.
 */
using System;
using System.IO;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Provider implementation which contains the relative paths of files from the installer local source
/// </summary>
internal class InstalledSoftwareRelativePathProvider : UpdateSourceRelativePathProvider
{
    /// <inheritdoc/>
    public override string GetSoftwareIndexFilePath()
    {
        throw new NotSupportedException();
    }

    public override string GetArchivePath(string archiveFileName)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public override string GetVersionIndexFilePath(string softwareName, string majorVersion)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public override string GetDependenciesFilePath(string softwareName, string majorVersion, string version)
    {
        if (string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion))
        {
            return null;
        }
        // The version argument is ignored: "App", "3" and any version combine to App, 3,
        // dependencies.json before normalization, so all versions of one major release share the
        // file.
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, "dependencies.json"));
    }

    /// <inheritdoc/>
    public override string GetInstallationFilesPath(string softwareName, string majorVersion, string version)
    {
        if (string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion))
        {
            return null;
        }
        // Same layout as dependencies: one installation-files.json per software and major version,
        // whatever version is passed.
        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, "installation-files.json"));
    }

    /// <inheritdoc/>
    public override string GetReleaseNotesFilePath(string releaseNotesName, string softwareName, string majorVersion, string version)
    {
        if (string.IsNullOrWhiteSpace(releaseNotesName) || string.IsNullOrWhiteSpace(softwareName) || string.IsNullOrWhiteSpace(majorVersion))
        {
            return null;
        }

        // Trimming happens after the blank check, so the trimmed name is never empty, and
        // surrounding spaces never reach the path.
        releaseNotesName = releaseNotesName.Trim();

        if (releaseNotesName.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || releaseNotesName.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
        {
            return null;
        }

        return PathHelpers.NormalizeRelativePath(Path.Combine(softwareName, majorVersion, releaseNotesName));
    }

    /// <inheritdoc/>
    public override string GetLegacyInfoFilePath(string majorVersion)
    {
        throw new NotSupportedException();
    }
}
