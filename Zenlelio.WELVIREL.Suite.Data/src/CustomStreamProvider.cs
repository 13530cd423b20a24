/*
 * Adapts a caller-supplied asynchronous delegate to IFileStreamProvider, so any stream source can
 * be plugged in; every stream request is forwarded to the delegate unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data;

internal class CustomStreamProvider : IFileStreamProvider
{
    private readonly Func<string, bool, Task<Stream>> _StreamProviderAsync;

    public CustomStreamProvider(Func<string, bool, Task<Stream>> streamProviderAsync)
    {
        _StreamProviderAsync = streamProviderAsync ?? throw new ArgumentNullException(nameof(streamProviderAsync));
    }

    /// <inheritdoc />
    public Task<Stream> GetStreamAsync(string fileRelativePath, bool isReadOnly)
    {
        // Path and read-only flag pass through untouched, so what a missing file or a write
        // request yields is whatever the delegate returns.
        return _StreamProviderAsync.Invoke(fileRelativePath, isReadOnly);
    }

    /// <inheritdoc />
    [ExcludeFromCodeCoverage(Justification = "Cannot be implemented yet")]
    public Task<IEnumerable<string>> GetRelativePathsAsync()
    {
        // The delegate offers no listing, so callers always receive an empty path set.
        return Task.FromResult<IEnumerable<string>>(Array.Empty<string>());
    }
}
