/*
 * Mirrors a subset of the .NET FileSystemInfo and DirectoryInfo members so that directory access
 * goes through an interface; enumerations yield IFileInfo and IDirectoryInfo wrappers instead of
 * the framework types.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IDirectoryInfo
    {
        // Only needed methods/properties are included

        // Methods/properties from FileSystemInfo
        System.DateTime LastAccessTime { get; }
        System.DateTime LastAccessTimeUtc { get; }
        string Name { get; }
        string FullName { get; }
        string LinkTarget { get; }
        bool Exists { get; }
        FileAttributes Attributes { get; }
        // Methods/properties from FileSystemInfo

        // Methods/properties from DirectoryInfo
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }
        DateTime LastWriteTimeUtc { get; }
        /// <summary>
        /// Parent and Root also return this interface, so navigating up the tree stays within the
        /// abstraction.
        /// </summary>
        IDirectoryInfo Parent { get; }
        IDirectoryInfo Root { get; }
        IEnumerable<IFileInfo> EnumerateFiles();
        IEnumerable<IFileInfo> EnumerateFiles(string searchPattern);
        /// <summary>
        /// These overloads match DirectoryInfo: SearchOption chooses a top-level or a recursive
        /// search, and EnumerationOptions gives finer control, such as skipping inaccessible
        /// entries or matching case.
        /// </summary>
        IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, SearchOption searchOption);
        IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, EnumerationOptions options);
        IEnumerable<IDirectoryInfo> EnumerateDirectories();
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern);
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption);
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, EnumerationOptions options);
        void Delete();
        void MoveTo(string destFileName);
        /// <summary>
        /// Mirrors FileSystemInfo.Refresh; with the framework type, cached values such as Exists or
        /// the timestamps update only after this is called.
        /// </summary>
        void Refresh();
        void Create();
        // Methods/properties from DirectoryInfo
    }
}
