using System.IO;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides methods for opening and managing ZIP archives from file paths or streams.
/// </summary>
/// <remarks>This interface enables operations on ZIP files, such as reading and writing archive entries,
/// whether
/// they are stored on disk or provided as a stream.</remarks>
public interface IZipFileServiceContract
{
    /// <summary>
    /// Opens the specified ZIP archive for reading and returns an instance providing access to its entries.
    /// </summary>
    /// <param name="zipFilePath">The full path to the ZIP archive file to open. Cannot be null or empty.</param>
    /// <returns>An <see cref="ISuiteZipArchive"/> instance that represents the opened ZIP archive.</returns>
    ISuiteZipArchive OpenRead(String zipFilePath);

    /// <summary>
    /// Opens a ZIP archive from the specified stream for reading entries.
    /// </summary>
    /// <param name="zipFileStream">The stream containing the ZIP archive to read. The stream must be readable and positioned at the start of the archive.</param>
    /// <param name="leaveOpen">true to leave the stream open after the archive is disposed; otherwise, false.</param>
    /// <returns>An ISuiteZipArchive instance that provides access to the entries in the ZIP archive.</returns>
    ISuiteZipArchive OpenRead(Stream zipFileStream, Boolean leaveOpen = false);

    /// <summary>
    /// Creates a ZIP archive in memory from the specified stream and returns it for reading.
    /// </summary>
    /// <remarks>The caller is responsible for disposing the returned ZIP archive and the input stream when
    /// access is no longer needed. The input stream is copied into memory, so the original stream remains unchanged
    /// after this method returns.</remarks>
    /// <param name="zipFileStream">The stream containing the ZIP file data to open. Must be a valid, readable ZIP archive.</param>
    /// <returns>An ISuiteZipArchive instance that provides access to the entries in the opened ZIP file, loaded entirely into memory.</returns>
    ISuiteZipArchive OpenInTheMemory(Stream zipFileStream);
}
