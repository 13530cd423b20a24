namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    using System.IO;
    using System.Diagnostics.CodeAnalysis;

    using Zenlelio.WELVIREL.Suite.Common.Services;

    /// <summary>
    /// Implementation of <see cref="IFileInfo" /> to use the real implementation.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the FileInfo class for mocking.")]
    internal class SuiteFileInfo : IFileInfo
    {
        private readonly FileInfo _FileInfo;
           
        public SuiteFileInfo(FileInfo fileInfo)
        {
            // Null is rejected here so that every member below can use _FileInfo without further
            // checks.
            _FileInfo = fileInfo ?? throw new ArgumentNullException(nameof(fileInfo));
        }

        /// <summary>
        /// Copies the file to the specified location.
        /// </summary>
        /// <param name="destFileName">The destination file name.</param>
        /// <param name="overWrite">if set to <c>true</c> [over write].</param>
        /// <returns>The file copied to the specified location as <see cref="IFileInfo" />.</returns>
        [return:NotNull()]
        public IFileInfo CopyTo(string destFileName, bool overWrite = false)
        {
            // The result wraps the FileInfo returned for the copy, so it describes the
            // destination, not this file. If the destination exists and overWrite is false, the
            // copy throws.
            return new SuiteFileInfo(_FileInfo.CopyTo(destFileName, overWrite));
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        public void Delete()
        {
            // Deleting a file that does not exist does not throw.
            _FileInfo.Delete();
        }

        /// <summary>
        /// Moves the file to the specified location.
        /// </summary>
        /// <param name="destFileName">The destination file name.</param>
        /// <param name="overWrite">if set to <c>true</c> [over write].</param>
        public void MoveTo(string destFileName, bool overWrite = false)
        {
            // After the move the wrapped FileInfo points at the destination, so Name, FullName and
            // DirectoryName report the new location.
            _FileInfo.MoveTo(destFileName, overWrite);
        }

        /// <summary>
        /// Refreshes the file.
        /// </summary>
        public void Refresh()
        {
            // FileInfo caches Exists, Length, Attributes and the times once they are read. Without
            // a refresh, changes made to the file after that stay invisible.
            _FileInfo.Refresh();
        }

        /// <summary>
        /// Opens the file with the specified file mode and access.
        /// </summary>
        /// <param name="fileMode">The file mode.</param>
        /// <param name="fileAccess">The file access.</param>
        /// <param name="fileShare">The file share.</param>
        /// <returns>The opened file stream.</returns>
        [return: NotNull()]
        public FileStream Open(FileMode fileMode, FileAccess fileAccess = FileAccess.ReadWrite, FileShare fileShare = FileShare.None)
        {
            // By default the file opens read-write with FileShare.None, so other handles to it
            // fail while the stream is open. The caller owns the stream and must dispose it.
            return _FileInfo.Open(fileMode, fileAccess, fileShare);
        }

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        /// <returns>The opened file stream.</returns>
        [return: NotNull()]
        public FileStream OpenRead()
        {
            return _FileInfo.OpenRead();
        }


        /// <summary>
        /// Opens the file for writing.
        /// </summary>
        /// <returns>The opened file stream.</returns>
        [return: NotNull()]
        public FileStream OpenWrite()
        {
            // The stream opens without truncating, so writing shorter content than before leaves
            // the old trailing bytes in place.
            return _FileInfo.OpenWrite();
        }

        /// <summary>
        /// Gets the length of the file.
        /// </summary>
        public long Length => _FileInfo.Length;

        /// <summary>
        /// Gets the last access time of the file.
        /// </summary>
        public DateTime LastAccessTime => _FileInfo.LastAccessTime;

        /// <summary>
        /// Gets the last access time in UTC of the file.
        /// </summary>
        public DateTime LastAccessTimeUtc => _FileInfo.LastAccessTimeUtc;

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string Name => _FileInfo.Name;

        /// <summary>
        /// Gets the directory name of the file.
        /// </summary>
        public string? DirectoryName => _FileInfo.DirectoryName;

        /// <summary>
        /// Gets the full name of the file.
        /// </summary>
        public string FullName => _FileInfo.FullName;

        /// <summary>
        /// Gets the extension of the file.
        /// </summary>
        public string Extension => _FileInfo.Extension;

        /// <summary>
        /// Gets the full link target of the entry.
        /// </summary>
        public string? LinkTarget => _FileInfo.LinkTarget;

        /// <summary>
        /// Gets a value indicating whether the file exists.
        /// </summary>
        public bool Exists => _FileInfo.Exists;

        /// <summary>
        /// Gets the attributes of the file.
        /// </summary>
        public FileAttributes Attributes => _FileInfo.Attributes;

        /// <summary>
        /// Gets the creation time of the file.
        /// </summary>
        public DateTime CreationTime => _FileInfo.CreationTime;

        /// <summary>
        /// Gets the last write time of the file.
        /// </summary>
        public DateTime LastWriteTime => _FileInfo.LastWriteTime;

        /// <summary>
        /// Gets the last write time in UTC of the file.
        /// </summary>
        public DateTime LastWriteTimeUtc => _FileInfo.LastWriteTimeUtc;

        /// <summary>
        /// Gets the directory of the file.
        /// </summary>
        public DirectoryInfo Directory => _FileInfo.Directory;
    }
}
