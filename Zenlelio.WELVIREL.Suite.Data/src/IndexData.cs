/*
 * Data classes for the two index files. A software index lists file names and has an optional zip
 * source; a version index lists version strings.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Represents the content of a software index JSON file: the software files of a folder.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareIndexData : FileData, IEquatable<SoftwareIndexData>
    {
        /// <summary>
        /// A new instance starts with this file version and schema, set on properties inherited
        /// from FileData.
        /// </summary>
        public SoftwareIndexData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example/docs/API/JsonSchema/Client/schemas/software-index_schema.json";
        }

        /// <summary>
        /// Typed equality delegates to the Equals(object) overload, so both overloads agree.
        /// </summary>
        public bool Equals(SoftwareIndexData other) => Equals((object)other);

        public ListData<SoftwareIndexDataIndex> Index { get; set; }

        public string ZipSource { get; set; }
    }

    /// <summary>
    /// One entry of a software index, naming a single file.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareIndexDataIndex : Data, IEquatable<SoftwareIndexDataIndex>
    {
        public bool Equals(SoftwareIndexDataIndex other) => Equals((object)other);

        public string FileName { get; set; }
    }

    /// <summary>
    /// Represents the content of a version index JSON file: the versions of one software.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class VersionIndexData : FileData, IEquatable<VersionIndexData>
    {
        /// <summary>
        /// Same defaults as the software index, but with the version index schema.
        /// </summary>
        public VersionIndexData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example:84/docs/API/JsonSchema/Client/schemas/version-index_schema.json";
        }

        public bool Equals(VersionIndexData other) => Equals((object)other);

        public ListData<VersionIndexDataIndex> Index { get; set; }
    }

    [ExcludeFromCodeCoverage]
    internal sealed class VersionIndexDataIndex : Data, IEquatable<VersionIndexDataIndex>
    {
        public bool Equals(VersionIndexDataIndex other) => Equals((object)other);

        /// <summary>
        /// Kept as a string; no parsing or ordering of versions happens here.
        /// </summary>
        public string Version { get; set; }
    }
}
