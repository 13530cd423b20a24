/*
 * Reads files from a ZIP archive, opened from a path or a stream through the zip file service, and
 * exposes its entries as relative paths. The archive is held until Dispose, after which requests
 * return null streams and an empty entry list.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using System.IO;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data;

internal class ZipFileStreamProvider : IFileStreamProvider, IDisposable
{
    private ISuiteZipArchive _ZipFile;

    public ZipFileStreamProvider(string zipFilePath, IZipFileServiceContract zipFileService)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(zipFilePath);
        ArgumentNullException.ThrowIfNull(zipFileService);

        _ZipFile = zipFileService.OpenRead(zipFilePath);
    }

    public ZipFileStreamProvider(Stream zipFileStream, IZipFileServiceContract zipFileService, bool loadInTheMemory = false)
    {
        ArgumentNullException.ThrowIfNull(zipFileStream);
        ArgumentNullException.ThrowIfNull(zipFileService);

        // With the flag set the archive is opened through OpenInTheMemory; otherwise it is read
        // from the given stream.
        _ZipFile = loadInTheMemory
                        ? zipFileService.OpenInTheMemory(zipFileStream)
                        : zipFileService.OpenRead(zipFileStream, false);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        _ZipFile?.Dispose();
        _ZipFile = null;
    }

    /// <inheritdoc />
    public Task<Stream> GetStreamAsync(string relativePath, bool isReadOnly)
    {
        // Write requests fail before any archive access, even after disposal.
        if(!isReadOnly)
        {
            throw new NotSupportedException("Writing to ZIP file is not supported");
        }

        // The relative path is passed straight to the archive as an entry name.
        return Task.FromResult(_ZipFile?.OpenEntry(relativePath));
    }

    /// <inheritdoc />
    public Task<IEnumerable<string>> GetRelativePathsAsync()
    {
        return Task.FromResult(_ZipFile?.Entries ?? Enumerable.Empty<string>());
    }
}
