using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Reads a stream from its current position to the end; gives a text as a seekable UTF-8 stream.
    /// </summary>
    public static class StreamExtensions
    {
        public static Stream ToStream(this string value) => new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value ?? string.Empty));

        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(stream);

            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream, cancellationToken).ConfigureAwait(false);
            return memoryStream.ToArray();
        }
    }
}
