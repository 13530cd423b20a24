using System.IO;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Reading a whole stream into memory.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream, CancellationToken cancellationToken = default)
        {
            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream, cancellationToken).ConfigureAwait(false);
            return memoryStream.ToArray();
        }
    }
}
