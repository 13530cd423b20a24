/*
 * Read-only pairing of one installation file with the software and version it belongs to and the
 * place it is downloaded to. Every value is stored as passed, without null checks, and cannot
 * change afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal class InstallationFileDataSet : Data, IEquatable<InstallationFileDataSet>
    {
        public InstallationFileDataSet(InstallationFilesDataFiles file, SoftwareData software, string version, string downloadLocation)
        {
            // This DownloadLocation is passed in on its own and is not taken from File.
            DownloadLocation = downloadLocation;
            File = file;
            Software = software;
            Version = version;
        }

        public bool Equals(InstallationFileDataSet other) => Equals((object)other);

        public string DownloadLocation { get; }

        public InstallationFilesDataFiles File { get; }

        public SoftwareData Software { get; }

        public string Version { get; }
    }
}
