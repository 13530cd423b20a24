/*
 * Contract that opens a stream for a relative path, read-only or writable, and lists the relative
 * paths it has.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IFileStreamProvider
{
    Task<Stream> GetStreamAsync(String relativePath, Boolean isReadOnly);
    Task<IEnumerable<String>> GetRelativePathsAsync();
}
