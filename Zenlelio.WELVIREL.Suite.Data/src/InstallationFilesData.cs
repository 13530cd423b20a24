/*
 * Model an installation-files document. The root carries schema, file version, timestamp and
 * signature, and wraps a settings object that lists the files, the installer, its command-line
 * options and the admin and download options. Copy constructors run top-down, rebuilding each
 * nested object and every listed file through its own copy constructor. The root copy keeps its
 * own schema and file version defaults rather than the source's, and does not take over the raw
 * file text.
 */
using Newtonsoft.Json;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class InstallationFilesData : FileData, System.IEquatable<InstallationFilesData>
    {
        /// <summary>
        /// Every new instance, each copy included, starts with this file version and schema
        /// address.
        /// </summary>
        public InstallationFilesData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example:84/docs/API/JsonSchema/Client/schemas/installation-files_schema.json";
        }

        /// <summary>
        /// A null source yields an instance with only the defaults and a null InstallationFiles.
        /// </summary>
        public InstallationFilesData(InstallationFilesData src) : this()
        {
            if (src == null)
            {
                return;
            }

            // Rebuilds the settings through their copy constructor, which in turn rebuilds each
            // file entry.
            InstallationFiles = src.InstallationFiles != null ? new(src.InstallationFiles) : null;
            Timestamp = src.Timestamp;
            Signature = src.Signature;
        }

        public bool Equals(InstallationFilesData other) => Equals((object)other);

        public InstallationFilesDataInstallationFiles InstallationFiles { get; set; }

        public string Timestamp { get; set; }

        public string Signature { get; set; }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class InstallationFilesDataFiles : Data, System.IEquatable<InstallationFilesDataFiles>
    {
        public InstallationFilesDataFiles()
        {
        }

        /// <summary>
        /// No chained constructor here; the parameterless one sets nothing, so a null source leaves
        /// every member at its default.
        /// </summary>
        public InstallationFilesDataFiles(InstallationFilesDataFiles src)
        {
            if (src == null)
            {
                return;
            }

            Name = src.Name;
            Hash = src.Hash;
            // Both legacy flags are ignored by JSON, so they survive a copy but are lost when the
            // data is saved and reloaded.
            IsLegacyThirdPartyDriver = src.IsLegacyThirdPartyDriver;
            IsLegacySoftware = src.IsLegacySoftware;
        }

        public bool Equals(InstallationFilesDataFiles other) => Equals((object)other);

        public string Name { get; set; }

        public string Hash { get; set; }

        [JsonIgnore]
        public bool IsLegacyThirdPartyDriver { get; set; }

        [JsonIgnore]
        public bool IsLegacySoftware { get; set; }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class InstallationFilesDataInstallationFiles : Data, System.IEquatable<InstallationFilesDataInstallationFiles>
    {
        /// <summary>
        /// Defaults to true and is copied from the source.
        /// </summary>
        public bool DeleteFilesAfterInstallation { get; set; } = true;
        public InstallationFilesDataInstallationFiles()
        {
            // A new instance starts with an empty file list, so callers can add files without a
            // null check.
            Files = new ListData<InstallationFilesDataFiles>();
        }

        public InstallationFilesDataInstallationFiles(InstallationFilesDataInstallationFiles src) : this()
        {
            if (src == null)
            {
                return;
            }

            // A null source list replaces the empty list from the parameterless constructor with
            // null.
            Files = src.Files != null ? new(src.Files.Select(item => new InstallationFilesDataFiles(item))) : null;
            Installer = src.Installer;
            InstallerCommandLineOptions = src.InstallerCommandLineOptions;
            UninstallerCommandLineOptions = src.UninstallerCommandLineOptions;
            InstallAsAdmin = src.InstallAsAdmin;
            DownloadLocation = src.DownloadLocation;
            DeleteFilesAfterInstallation = src.DeleteFilesAfterInstallation;

        }

        public bool Equals(InstallationFilesDataInstallationFiles other) => Equals((object)other);

        public ListData<InstallationFilesDataFiles> Files { get; set; }

        public string Installer { get; set; }

        public string InstallerCommandLineOptions { get; set; }

        public string UninstallerCommandLineOptions { get; set; }

        public bool InstallAsAdmin { get; set; }

        public string DownloadLocation { get; set; }
    }
}
