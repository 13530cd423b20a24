/*
 * Opens ZIP archives for reading behind ISuiteZipArchive. Entries are either streamed from a live
 * archive or all file entries are held in memory. Both types key entries by the normalized,
 * upper-cased full name and apply the same change to lookups, so names match regardless of case.
 * The streaming type owns its ZipArchive and disposes it. The in-memory type reads all bytes up
 * front, so the source archive and stream are released at once.
 */
using System.IO.Compression;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IZipFileServiceContract))]
internal class ZipFileService : IZipFileServiceContract
{
    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the ZipFile class for mocking.")]
    public ISuiteZipArchive OpenRead(string zipFilePath) => new SuiteZipArchive(ZipFile.OpenRead(zipFilePath));

    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the ZipFile class for mocking.")]
    public ISuiteZipArchive OpenRead(Stream zipFileStream, bool leaveOpen = false) => new SuiteZipArchive(new ZipArchive(zipFileStream, ZipArchiveMode.Read, leaveOpen));

    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the ZipFile class for mocking.")]
    public ISuiteZipArchive OpenInTheMemory(Stream zipFileStream)
    {
        using ZipArchive zipArchive = new(zipFileStream, ZipArchiveMode.Read);
        // The archive is disposed when this method returns, which closes zipFileStream too. This
        // works because the constructor has already read every entry before returning.
        return new SuiteZipArchiveInMemory(zipArchive);
    }

    private sealed class SuiteZipArchive : ISuiteZipArchive
    {
        private ZipArchive _ZipArchive;
        private readonly Dictionary<string, ZipArchiveEntry> _Entries;

        public SuiteZipArchive(ZipArchive zipArchive)
        {
            _ZipArchive = zipArchive ?? throw new ArgumentNullException(nameof(zipArchive));
            // ToDictionary throws ArgumentException when two entries map to the same key, for
            // example names that differ only by case.
            _Entries = _ZipArchive.Entries.ToDictionary(entry => entry.FullName.NormalizeRelativePath().ToUpperInvariant(), entry => entry);
        }

        public void Dispose()
        {
            // A second or later Dispose call does nothing. After disposal Entries is empty and
            // OpenEntry throws ObjectDisposedException.
            if (_ZipArchive is not null)
            {
                _Entries.Clear();
                _ZipArchive.Dispose();
                _ZipArchive = null;
            }
        }

        public Stream OpenEntry(string entryName)
        {
            ObjectDisposedException.ThrowIf(_ZipArchive is null, typeof(ZipArchive));

            // An unknown name returns null rather than throwing.
            return _Entries.TryGetValue(entryName.NormalizeRelativePath().ToUpperInvariant(), out ZipArchiveEntry entry)
                ? entry.Open()
                : null;
        }

        /// <summary>
        /// Keys ending in '/', which are directory entries, are left out.
        /// </summary>
        public IEnumerable<string> Entries => _Entries.Keys.Where(path => !path.EndsWith('/'));
    }

    private sealed class SuiteZipArchiveInMemory : ISuiteZipArchive
    {
        private Dictionary<string, byte[]> _Entries;

        public SuiteZipArchiveInMemory(ZipArchive zipArchive)
        {
            ArgumentNullException.ThrowIfNull(zipArchive);

            _Entries = zipArchive.Entries
                .Select(entry => new
                {
                    Path = entry.FullName.NormalizeRelativePath().ToUpperInvariant(),
                    Entry = entry
                })
                .Where(pair => !pair.Path.EndsWith('/')) // ignore directory entries
                .ToDictionary(
                    pair => pair.Path,
                    pair =>
                    {
                        using Stream stream = pair.Entry.Open();
                        // Each entry is read in full while the archive is still open, so the
                        // archive's whole uncompressed file content ends up in memory.
                        return stream.ReadAllBytesAsync().Result;
                    });
        }

        public void Dispose()
        {
            if (_Entries is not null)
            {
                _Entries.Clear();
                _Entries = null;
            }
        }

        public Stream OpenEntry(string entryName)
        {
            ObjectDisposedException.ThrowIf(_Entries is null, typeof(SuiteZipArchiveInMemory));

            byte[] bytes = _Entries.GetValueOrDefault(entryName.NormalizeRelativePath().ToUpperInvariant());
            // Each call gets a new read-only stream over the same stored bytes. Streams keep
            // separate positions and cannot change the data.
            return bytes == null ? null : new MemoryStream(bytes, writable: false);
        }

        public IEnumerable<string> Entries => _Entries.Keys.Where(path => !path.EndsWith('/'));
    }
}
