using System.Collections.Generic;
using System.IO;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines an abstraction of a zip archive.
/// </summary>
public interface ISuiteZipArchive : IDisposable
{
    /// <summary>
    /// Opens the entry with the specified name.
    /// </summary>
    /// <param name="entryName">The file's entry name.</param>
    Stream OpenEntry(String entryName);

    /// <summary>
    /// Gets the file names of all entries.
    /// </summary>
    IEnumerable<String> Entries { get; }
}
