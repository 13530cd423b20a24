using System.Text;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Reading of the UTF-8 text requests that clients send to <see cref="SslTcpServerService"/>.
/// </summary>
internal static class StreamReadExtensions
{
    private const int _BUFFER_SIZE = 4096;

    /// <summary>
    /// Reads until the received text ends with the end-of-file tag or the stream ends; the text may hold
    /// several requests, each closed by the tag.
    /// </summary>
    public static string ReadToString(this Stream stream)
    {
        var buffer = new byte[_BUFFER_SIZE];
        var decoder = Encoding.UTF8.GetDecoder();
        var text = new StringBuilder();
        int read;
        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            var chars = new char[decoder.GetCharCount(buffer, 0, read)];
            decoder.GetChars(buffer, 0, read, chars, 0);
            text.Append(chars);
            if (text.ToString().EndsWith(SslTcpServerService.END_OF_FILE_TAG, StringComparison.Ordinal))
            {
                break;
            }
        }

        return text.ToString();
    }
}
