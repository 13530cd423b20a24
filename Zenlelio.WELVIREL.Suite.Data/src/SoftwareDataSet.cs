/*
 * Read-only bundle of what is known about one software version. It holds index entries, the
 * software and dependency documents, installation files and the creation date. It also holds
 * install state, install location, uninstall string, registry display name and whether the update
 * source offers it. The constructor stores each value as passed, without checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal class SoftwareDataSet : Data, IEquatable<SoftwareDataSet>
    {
        public SoftwareDataSet(SoftwareIndexDataIndex softwareIndex, SoftwareData software, VersionIndexDataIndex versionIndex, DependenciesData dependencies, InstallationFilesData installationFiles, DateTime creationDate, bool isInstalled, string installationLocation, bool isAvailableInUpdateSource, string uninstallString, string registryDisplayName)
        {
            SoftwareIndex = softwareIndex;
            Software = software;
            VersionIndex = versionIndex;
            Dependencies = dependencies;
            InstallationFiles = installationFiles;
            CreationDate = creationDate;
            IsInstalled = isInstalled;
            InstallationLocation = installationLocation;
            IsAvailableInUpdateSource = isAvailableInUpdateSource;
            UninstallString = uninstallString;
            RegistryDisplayName = registryDisplayName;
        }

        public bool Equals(SoftwareDataSet other) => Equals((object)other);

        /// <summary>
        /// Joins software name, major version and version with underscores; for example App, 2 and
        /// 2.1 give App_2_2.1. Software, its Software member and VersionIndex must all be non-null,
        /// or reading them throws NullReferenceException. This format differs from
        /// RootDataSet.GenerateKey, so the two cannot stand in for each other as keys.
        /// </summary>
        public string GetNameMajorVersionVersionId() => $"{Software.Software.Name}_{Software.Software.MajorVersion}_{VersionIndex.Version}";

        public SoftwareIndexDataIndex SoftwareIndex { get; }

        public SoftwareData Software { get; }

        public VersionIndexDataIndex VersionIndex { get; }

        public DependenciesData Dependencies { get; }

        public InstallationFilesData InstallationFiles { get; }

        public DateTime CreationDate { get; }

        public bool IsInstalled { get; }

        public string InstallationLocation { get; }

        public string UninstallString { get; }

        public string RegistryDisplayName { get; }

        public bool IsAvailableInUpdateSource { get; }
    }
}
