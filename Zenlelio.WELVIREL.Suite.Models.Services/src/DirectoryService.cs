/*
 * Wraps System.IO directory operations behind IDirectoryServiceContract, so callers work against
 * an interface instead of static calls. Most members pass straight to Directory with at most a log
 * line around them. The GetFiles and GetDirectories overloads that take flags build an
 * EnumerationOptions that fixes simple wildcard matching and hides the . and .. entries.
 * ValidateDirectoryPath combines Exists, GetDirectoryInfo and a probe write in CanWrite into one
 * DirectoryValidationResult. The nested SuiteDirectoryInfo adapts DirectoryInfo to IDirectoryInfo
 * and wraps each directory it hands out in the same adapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IDirectoryServiceContract))]
internal class DirectoryService : IDirectoryServiceContract
{
    private readonly ILogger<DirectoryService> _Logger;

    [ImportingConstructor]
    public DirectoryService(
        [Import] ILoggerFactory loggerFactory)
    {
        // A null factory is rejected at construction, so _Logger is set for the lifetime of the
        // service.
        if (loggerFactory == null)
            throw new ArgumentNullException(nameof(loggerFactory));

        _Logger = new Logger<DirectoryService>(loggerFactory);

        _Logger.LogTrace("Service is started");
    }

    public bool Exists(string path)
    {
        return Directory.Exists(path);
    }

    public DirectoryInfo CreateDirectory(string path)
    {
        _Logger.LogTrace("Creating directory: '{path}'", path);
        return Directory.CreateDirectory(path);
    }

    /// <summary>
    /// A missing directory is ignored. The non-recursive Directory.Delete still throws for a
    /// directory that has entries.
    /// </summary>
    public void Delete(string path)
    {
        if (Exists(path))
        {
            Directory.Delete(path);
        }
    }

    /// <summary>
    /// With recursive set to true, the contents are removed as well. A missing path does nothing,
    /// as in the overload above.
    /// </summary>
    public void Delete(string path, bool recursive)
    {
        if (Exists(path))
        {
            Directory.Delete(path, recursive);
        }
    }

    /// <summary>
    /// Lists top-level files only, as full paths. The string array from Directory is returned as
    /// the read-only list.
    /// </summary>
    public IReadOnlyList<string> GetFiles(string path)
    {
        _Logger.LogDebug("Getting files from: '{path}'", path);

        return Directory.GetFiles(path);
    }

    public IReadOnlyList<string> GetFiles(string path, string pattern)
    {
        return Directory.GetFiles(path, pattern);
    }

    /// <summary>
    /// Runs one search per pattern and concatenates the results in pattern order without removing
    /// repeats. With *.txt and a*, the file a.txt appears twice. An empty patterns array gives an
    /// empty list.
    /// </summary>
    public IReadOnlyList<string> GetFiles(string path, params string[] patterns)
    {
        return patterns.SelectMany(pattern => Directory.GetFiles(path, pattern)).ToList();
    }

    public IReadOnlyList<string> GetFiles(string path,
                                           string pattern,
                                           bool ignoreInaccessible,
                                           bool recurseSubdirectories,
                                           bool caseSensitive)
    {
        // MatchType.Simple treats only * and ? as wildcards, without the legacy DOS matching
        // rules. ReturnSpecialDirectories set to false keeps . and .. out of the results.
        return Directory.GetFiles(
            path,
            pattern,
            new EnumerationOptions
            {
                IgnoreInaccessible = ignoreInaccessible,
                ReturnSpecialDirectories = false,
                RecurseSubdirectories = recurseSubdirectories,
                MatchCasing = caseSensitive ? MatchCasing.CaseSensitive : MatchCasing.CaseInsensitive,
                MatchType = MatchType.Simple
            });
    }

    public IReadOnlyList<string> GetFiles(string path,
                                           string pattern,
                                           bool ignoreInaccessible,
                                           bool recurseSubdirectories,
                                           bool caseSensitive,
                                           FileAttributes attributesToSkip)
    {
        // Same as the overload above, plus AttributesToSkip: entries carrying any of the given
        // attributes, such as Hidden or System, are left out.
        return Directory.GetFiles(
            path,
            pattern,
            new EnumerationOptions
            {
                IgnoreInaccessible = ignoreInaccessible,
                ReturnSpecialDirectories = false,
                RecurseSubdirectories = recurseSubdirectories,
                MatchCasing = caseSensitive ? MatchCasing.CaseSensitive : MatchCasing.CaseInsensitive,
                MatchType = MatchType.Simple,
                AttributesToSkip = attributesToSkip
            });
    }

    public IReadOnlyList<string> GetDirectories(string path)
    {
        return Directory.GetDirectories(path);
    }

    public IReadOnlyList<string> GetDirectories(string path, string pattern)
    {
        return Directory.GetDirectories(path, pattern);
    }

    public IReadOnlyList<string> GetDirectories(string path,
                                                 string pattern,
                                                 bool ignoreInaccessible,
                                                 bool recurseSubdirectories,
                                                 bool caseSensitive)
    {
        // Directory counterpart of the flagged GetFiles overload, with the same option choices for
        // wildcard matching, special entries and casing.
        return Directory.GetDirectories(
            path,
            pattern,
            new EnumerationOptions
            {
                IgnoreInaccessible = ignoreInaccessible,
                ReturnSpecialDirectories = false,
                RecurseSubdirectories = recurseSubdirectories,
                MatchCasing = caseSensitive ? MatchCasing.CaseSensitive : MatchCasing.CaseInsensitive,
                MatchType = MatchType.Simple
            });
    }

    public IReadOnlyList<string> GetDirectories(string path,
                                                 string pattern,
                                                 bool ignoreInaccessible,
                                                 bool recurseSubdirectories,
                                                 bool caseSensitive,
                                                 FileAttributes attributesToSkip)
    {
        return Directory.GetDirectories(
            path,
            pattern,
            new EnumerationOptions
            {
                IgnoreInaccessible = ignoreInaccessible,
                ReturnSpecialDirectories = false,
                RecurseSubdirectories = recurseSubdirectories,
                MatchCasing = caseSensitive ? MatchCasing.CaseSensitive : MatchCasing.CaseInsensitive,
                MatchType = MatchType.Simple,
                AttributesToSkip = attributesToSkip
            });
    }

    public void CopyDirectory(string sourceDirectory, string destinationDirectory, bool overwriteFiles)
    {
        DirectoryHelpers.CopyDirectory(sourceDirectory, destinationDirectory, overwriteFiles, "*.*");
    }

    public DirectoryInfo GetParent(string path)
    {
        return Directory.GetParent(path);
    }

    public string[] GetFileSystemEntries(string path)
    {
        return Directory.GetFileSystemEntries(path);
    }

    /// <summary>
    /// Makes no existence check. The DirectoryInfo describes the path even when nothing exists
    /// there, and its constructor throws for a null path.
    /// </summary>
    public IDirectoryInfo GetDirectoryInfo(string directoryPath)
    {
        return new SuiteDirectoryInfo(new DirectoryInfo(directoryPath));
    }

    [ExcludeFromCodeCoverage]
    public void Move(string sourceDirName, string destDirName)
    {
        Directory.Move(sourceDirName, destDirName);
    }

    /// <summary>
    /// Probes writability by creating an empty file in the directory and deleting it again. Any
    /// exception, including one from the delete, yields false instead of propagating.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public bool CanWrite(IDirectoryInfo directoryInfo)
    {
        try
        {
            // A fresh GUID name makes it unlikely that the probe overwrites an existing file.
            var fileName = Guid.NewGuid().ToString();
            var tempFile = Path.Combine(directoryInfo.FullName, fileName);

            File.WriteAllBytes(tempFile, []);
            File.Delete(tempFile);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Checks run in order: existence first, then write access. The first failing check decides the
    /// result, and Valid is returned only when both pass.
    /// </summary>
    public DirectoryValidationResult ValidateDirectoryPath(string directoryPath)
    {
        if (!Exists(directoryPath))
        {
            _Logger.LogWarning("The path does not exist: {path}", directoryPath);
            return DirectoryValidationResult.DoesNotExist;
        }

        // CanWrite catches its own exceptions, so these handlers receive exceptions raised while
        // building the directory info.
        try
        {
            var fileInfo = GetDirectoryInfo(directoryPath);

            if (!CanWrite(fileInfo))
            {
                _Logger.LogWarning("The user has no access rights to this path: {path}", directoryPath);
                return DirectoryValidationResult.NoWriteAccess;
            }
        }
        catch (PathTooLongException e)
        {
            _Logger.LogError(e, "The path is too long: {path}", directoryPath);
            return DirectoryValidationResult.PathTooLong;
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "General access error to path {path}", directoryPath);
            return DirectoryValidationResult.GeneralAccessError;
        }

        return DirectoryValidationResult.Valid;
    }

    /// <summary>
    /// Thin adapter around one DirectoryInfo. Each property reads the wrapped object, so values
    /// reflect its cached state until Refresh is called.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the DirectoryInfo class for mocking.")]
    private class SuiteDirectoryInfo : IDirectoryInfo
    {
        private readonly DirectoryInfo _DirectoryInfo;

        public SuiteDirectoryInfo(DirectoryInfo directoryInfo)
        {
            _DirectoryInfo = directoryInfo ?? throw new ArgumentNullException(nameof(directoryInfo));
        }

        public void Delete()
        {
            _DirectoryInfo.Delete();
        }

        public void MoveTo(string destFileName)
        {
            _DirectoryInfo.MoveTo(destFileName);
        }

        public void Refresh()
        {
            _DirectoryInfo.Refresh();
        }

        public void Create()
        {
            _DirectoryInfo.Create();
        }

        /// <summary>
        /// Select wraps lazily, so each SuiteFileInfo is created only as the caller enumerates.
        /// </summary>
        public IEnumerable<IFileInfo> EnumerateFiles()
        {
            return _DirectoryInfo.EnumerateFiles().Select(fileInfo => new SuiteFileInfo(fileInfo));
        }

        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern)
        {
            return _DirectoryInfo.EnumerateFiles(searchPattern).Select(fileInfo => new SuiteFileInfo(fileInfo));
        }

        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, SearchOption searchOption)
        {
            return _DirectoryInfo.EnumerateFiles(searchPattern, searchOption).Select(fileInfo => new SuiteFileInfo(fileInfo));
        }

        public IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, EnumerationOptions options)
        {
            return _DirectoryInfo.EnumerateFiles(searchPattern, options).Select(fileInfo => new SuiteFileInfo(fileInfo));
        }

        /// <summary>
        /// Child directories are wrapped in SuiteDirectoryInfo too, so a whole walk down the tree
        /// stays behind IDirectoryInfo.
        /// </summary>
        public IEnumerable<IDirectoryInfo> EnumerateDirectories()
        {
            return _DirectoryInfo.EnumerateDirectories().Select(directoryInfo => new SuiteDirectoryInfo(directoryInfo));
        }

        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern)
        {
            return _DirectoryInfo.EnumerateDirectories(searchPattern).Select(directoryInfo => new SuiteDirectoryInfo(directoryInfo));
        }

        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption)
        {
            return _DirectoryInfo.EnumerateDirectories(searchPattern, searchOption).Select(directoryInfo => new SuiteDirectoryInfo(directoryInfo));
        }

        public IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, EnumerationOptions options)
        {
            return _DirectoryInfo.EnumerateDirectories(searchPattern, options).Select(directoryInfo => new SuiteDirectoryInfo(directoryInfo));
        }

        public DateTime LastAccessTime => _DirectoryInfo.LastAccessTime;
        public DateTime LastAccessTimeUtc => _DirectoryInfo.LastAccessTimeUtc;
        public string Name => _DirectoryInfo.Name;
        public string FullName => _DirectoryInfo.FullName;
        public string LinkTarget => _DirectoryInfo.LinkTarget;
        public bool Exists => _DirectoryInfo.Exists;
        public FileAttributes Attributes => _DirectoryInfo.Attributes;
        public DateTime CreationTime => _DirectoryInfo.CreationTime;
        public DateTime LastWriteTime => _DirectoryInfo.LastWriteTime;
        public DateTime LastWriteTimeUtc => _DirectoryInfo.LastWriteTimeUtc;

        /// <summary>
        /// Parent is null for a root directory. It is passed on as null instead of being wrapped,
        /// because the constructor rejects null.
        /// </summary>
        public IDirectoryInfo Parent => _DirectoryInfo.Parent == null ? null : new SuiteDirectoryInfo(_DirectoryInfo.Parent);

        /// <summary>
        /// Root is wrapped without a null check, unlike Parent.
        /// </summary>
        public IDirectoryInfo Root => new SuiteDirectoryInfo(_DirectoryInfo.Root);
    }

}
