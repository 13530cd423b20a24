/*
 * Holds one release notes file for a software version, with a fallback. When the constructor gets
 * no real content, it stores the fallback bytes, or none, and marks the set as waiting for
 * content. UpdateRawContent can then swap in real bytes once, after which the flag clears and
 * further updates are refused.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal class LocalReleaseNotesDataSet : Data, IEquatable<LocalReleaseNotesDataSet>
    {
        public LocalReleaseNotesDataSet(string softwareName, string majorVersion, string version, DateTime creationDate, string fileName, byte[] rawContent, byte[] fallbackRawContent = null)
        {
            SoftwareName = softwareName;
            MajorVersion = majorVersion;
            Version = version;
            CreationDate = creationDate;
            FileName = fileName;
            // Null and zero-length content both count as missing.
            if ((rawContent != null) && (rawContent.Length > 0))
            {
                RawContent = new EquatableList<byte>(rawContent);
                ShouldUpdateRawContent = false;
            }
            else
            {
                // Example: null content with a three-byte fallback stores those three bytes and
                // sets the flag; with no fallback the list is empty.
                RawContent = new EquatableList<byte>(fallbackRawContent ?? []);
                ShouldUpdateRawContent = true;
            }
        }

        public bool Equals(LocalReleaseNotesDataSet other) => Equals((object)other);

        /// <summary>
        /// Returns true only when it replaced the content. Example: after the fallback case above,
        /// passing five bytes returns true and clears the flag. A second call, or a call with null
        /// or empty bytes, returns false and leaves the content as it was.
        /// </summary>
        public bool UpdateRawContent(byte[] rawContent)
        {
            if (ShouldUpdateRawContent && (rawContent != null) && (rawContent.Length > 0))
            {
                RawContent = new EquatableList<byte>(rawContent);
                ShouldUpdateRawContent = false;
                return true;
            }

            return false;
        }

        public string SoftwareName { get; }

        public string MajorVersion { get; }

        public string Version { get; }

        public DateTime CreationDate { get; }

        public string FileName { get; }

        public EquatableList<byte> RawContent { get; private set; }

        public bool ShouldUpdateRawContent { get; private set; }
    }
}
