using System;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Provider implementation which contains the relative paths of files from the installer remote source
/// (new directory structure)
/// </summary>
internal class AvailableSoftwareRelativePathProvider : UpdateSourceRelativePathProvider
{
    /// <inheritdoc/>
    public override string GetLegacyInfoFilePath(string majorVersion)
    {
        // The new remote structure has no legacy per-major-version info file, so asking for one is
        // a caller error.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Archives are not addressed by relative path in this source; callers must not request one.
    /// </summary>
    public override string GetArchivePath(string archiveFileName)
    {
        throw new NotSupportedException();
    }
}
