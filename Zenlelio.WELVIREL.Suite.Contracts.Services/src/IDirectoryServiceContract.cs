using System.Collections.Generic;
using System.IO;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Directory operations behind an interface so that they can be replaced in tests.
    /// </summary>
    public interface IDirectoryServiceContract
    {
        bool Exists(string path);

        DirectoryInfo CreateDirectory(string path);

        void Delete(string path);

        /// <summary>
        /// When recursive is false, deleting a directory that is not empty fails.
        /// </summary>
        void Delete(string path, bool recursive);

        IReadOnlyList<string> GetFiles(string path);

        IReadOnlyList<string> GetFiles(string path, string pattern);

        /// <summary>
        /// ignoreInaccessible skips entries that cannot be read instead of failing the whole call.
        /// </summary>
        IReadOnlyList<string> GetFiles(string path, string pattern, bool ignoreInaccessible, bool recurseSubdirectories, bool caseSensitive);

        /// <summary>
        /// Entries that carry any of the attributes in attributesToSkip are left out.
        /// </summary>
        IReadOnlyList<string> GetFiles(string path, string pattern, bool ignoreInaccessible, bool recurseSubdirectories, bool caseSensitive, FileAttributes attributesToSkip);

        /// <summary>
        /// Returns files that match any one of the patterns.
        /// </summary>
        IReadOnlyList<string> GetFiles(string path, params string[] patterns);

        IReadOnlyList<string> GetDirectories(string path);

        IReadOnlyList<string> GetDirectories(string path, string pattern);

        IReadOnlyList<string> GetDirectories(string path, string pattern, bool ignoreInaccessible, bool recurseSubdirectories, bool caseSensitive);

        IReadOnlyList<string> GetDirectories(string path, string pattern, bool ignoreInaccessible, bool recurseSubdirectories, bool caseSensitive, FileAttributes attributesToSkip);

        /// <summary>
        /// When overwriteFiles is false, files that already exist at the destination are not
        /// replaced.
        /// </summary>
        void CopyDirectory(string sourceDirectory, string destinationDirectory, bool overwriteFiles);

        DirectoryInfo GetParent(string path);

        string[] GetFileSystemEntries(string path);

        IDirectoryInfo GetDirectoryInfo(string directoryPath);
        void Move(string sourceDirName, string destDirName);

        /// <summary>
        /// Gets a value indicating whether the current application can write to the specified directory.
        /// </summary>
        /// <param name="directoryInfo">The directory to check.</param>
        /// <returns>true if the current application can write to the directory; otherwise, false.</returns>
        bool CanWrite(IDirectoryInfo directoryInfo);

        /// <summary>
        /// Validates a directory path to ensure write access and proper user permissions (non-admin).
        /// </summary>
        /// <param name="directoryPath">The directory path to validate.</param>
        /// <returns>The directory validation result, including accessibility, elevation checks, and user information.</returns>
        DirectoryValidationResult ValidateDirectoryPath(string directoryPath);
    }
}
