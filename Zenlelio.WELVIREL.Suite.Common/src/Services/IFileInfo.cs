using System.IO;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Provides instance methods for the creation, copying, deletion, moving, and opening of files, and aids in the creation of <see cref="FileStream"/> objects.
    /// </summary>        
    public interface IFileInfo
    {
        /// <summary>
        /// Creates a copy of an existing file or directory to a new file or directory.
        /// </summary>
        /// <param name="destFileName">The path to copy the file to.</param>
        /// <returns>A copy of the source file or directory.</returns>
        IFileInfo CopyTo(string destFileName, bool overWrite = false);

        /// <summary>
        /// Deletes a file.
        /// </summary>
        void Delete();

        /// <summary>
        /// Moves a file.
        /// </summary>
        /// <param name="destFileName">The path to move the file to.</param>
        void MoveTo(string destFileName, bool overWrite = false);

        /// <summary>
        /// Refreshes the state of the <see cref="IFileInfo"/> object.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Opens a file.
        /// </summary>
        /// <param name="fileMode">A <see cref="FileMode"/> value that specifies the mode in which to open the file.</param>
        /// <param name="fileAccess">A <see cref="FileAccess"/> value that specifies the operations that can be performed on the file.</param>
        /// <param name="fileShare">A <see cref="FileShare"/> value specifying the type of access other <see cref="FileStream"/> objects have to this file.</param>
        /// <returns>A <see cref="FileStream"/> object opened in the specified mode and with read/write access and not shared.</returns>
        FileStream Open(FileMode fileMode, FileAccess fileAccess = FileAccess.ReadWrite, FileShare fileShare = FileShare.None);

        /// <summary>
        /// Creates a read-only <see cref="FileStream"/>.
        /// </summary>
        /// <returns>A new read-only <see cref="FileStream"/> object.</returns>
        FileStream OpenRead();

        /// <summary>
        /// Creates a write-only <see cref="FileStream"/>.
        /// </summary>
        /// <returns>A new write-only unshared <see cref="FileStream"/> object for a new or existing file.</returns>
        FileStream OpenWrite();

        /// <summary>
        /// Names and types match System.IO.FileInfo. Refresh is declared, so these values describe
        /// the file at the last refresh. Call Refresh after the file changes elsewhere.
        /// </summary>
        long Length { get; }
        /// <summary>
        /// Local and Utc pairs give the same instant. Compare Utc values, since local times shift
        /// with daylight saving. CreationTime has only a local form.
        /// </summary>
        DateTime LastAccessTime { get; }
        DateTime LastAccessTimeUtc { get; }
        string Name { get; }
        string DirectoryName { get; }
        string FullName { get; }
        string Extension { get; }
        string LinkTarget { get; }
        bool Exists { get; }
        FileAttributes Attributes { get; }
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }
        DateTime LastWriteTimeUtc { get; }
        /// <summary>
        /// Returns a concrete DirectoryInfo rather than an abstraction, so calls on it reach the
        /// real file system.
        /// </summary>
        DirectoryInfo Directory { get; }
    }
}
