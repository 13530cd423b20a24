/*
 * Read-only record of one icon file for a given software name, major version and version. The
 * constructor stores every value as passed, without checks, and nothing can change them
 * afterwards. Equality goes through the object overload inherited from Data.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal class IconDataSet : Data, IEquatable<IconDataSet>
    {
        public IconDataSet(string softwareName, string majorVersion, string version, DateTime creationDate, string fileName, string rawContent)
        {
            SoftwareName = softwareName;
            MajorVersion = majorVersion;
            Version = version;
            CreationDate = creationDate;
            FileName = fileName;
            // Kept as text, unlike the byte content held for release notes.
            RawContent = rawContent;
        }

        public bool Equals(IconDataSet other) => Equals((object)other);

        public string SoftwareName { get; }

        public string MajorVersion { get; }

        public string Version { get; }

        public DateTime CreationDate { get; }

        public string FileName { get; }

        public string RawContent { get; }
    }
}
