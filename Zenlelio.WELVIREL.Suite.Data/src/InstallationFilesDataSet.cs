/*
 * Read-only pairing of an installation settings object with the software and version it belongs
 * to. The constructor stores the references as passed, without null checks, and nothing can
 * reassign them afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal class InstallationFilesDataSet : Data, IEquatable<InstallationFilesDataSet>
    {
        public InstallationFilesDataSet(InstallationFilesDataInstallationFiles files, SoftwareData software, string version)
        {
            // Only the reference is stored, so later changes made to the settings object show
            // through here.
            Files = files;
            Software = software;
            Version = version;
        }

        public bool Equals(InstallationFilesDataSet other) => Equals((object)other);

        public InstallationFilesDataInstallationFiles Files { get; }

        public SoftwareData Software { get; }

        public string Version { get; }
    }
}
