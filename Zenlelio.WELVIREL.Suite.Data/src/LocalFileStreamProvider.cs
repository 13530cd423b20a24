/*
 * Serves streams for files under a fixed base directory, with each existence check and open routed
 * through the injected file service; the work is synchronous and its results are wrapped in
 * completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Data;

internal class LocalFileStreamProvider : IFileStreamProvider
{
    private readonly string _BasePath;
    private readonly IFileServiceContract _FileService;

    public LocalFileStreamProvider(string basePath, IFileServiceContract fileService)
    {
        _BasePath = basePath ?? throw new ArgumentNullException(nameof(basePath));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
    }

    /// <inheritdoc />
    public Task<Stream> GetStreamAsync(string fileRelativePath, bool isReadOnly)
    {
        // A null relative path makes Path.Combine throw ArgumentNullException here.
        var completeFilePath = Path.Combine(_BasePath, fileRelativePath);

        if (!_FileService.Exists(completeFilePath))
        {
            // A missing file yields a completed task holding null instead of an exception, so
            // callers must test the stream.
            return Task.FromResult<Stream>(null);
        }

        // The flag selects OpenRead or OpenWrite; the stream is not kept here, so the caller owns
        // and disposes it.
        return Task.FromResult<Stream>(isReadOnly
                                ? _FileService.OpenRead(completeFilePath)
                                : _FileService.OpenWrite(completeFilePath));
    }

    /// <inheritdoc />
    [ExcludeFromCodeCoverage(Justification = "Cannot be implemented yet")]
    public Task<IEnumerable<string>> GetRelativePathsAsync()
    {
        return Task.FromResult<IEnumerable<string>>(Array.Empty<string>());
    }
}
