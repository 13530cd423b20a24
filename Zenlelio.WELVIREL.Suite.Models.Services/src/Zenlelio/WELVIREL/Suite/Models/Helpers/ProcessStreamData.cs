/*
 * Reads and writes length-prefixed UTF-16 strings on a stream. Each message is two big-endian
 * length bytes followed by that many string bytes, and ReadString and WriteString use the same
 * layout so each can read what the other wrote.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace Zenlelio.WELVIREL.Suite.Models.Helpers;

[ExcludeFromCodeCoverage]
internal class ProcessStreamData
{
    private readonly Stream _PipeStream;
    /// <summary>
    /// Default UnicodeEncoding is little-endian UTF-16 and GetBytes writes no byte order mark, so a
    /// plain character takes two bytes.
    /// </summary>
    private readonly UnicodeEncoding _StreamEncoding;

    public ProcessStreamData(Stream pipeStream)
    {
        _PipeStream = pipeStream;
        _StreamEncoding = new UnicodeEncoding();
    }

    public string ReadString()
    {
        // Rebuilds the byte length as high byte times 256 plus low byte; bytes 0x01 and 0x2C give
        // 300 bytes, which is 150 characters.
        var length = _PipeStream.ReadByte() * 256;
        length += _PipeStream.ReadByte();

        var inBuffer = new byte[length];
        // Reads repeat until the buffer is full or the stream ends; any unfilled bytes stay zero and
        // decode as NUL characters.
        var totalRead = 0;
        while (totalRead < length)
        {
            var bytesRead = _PipeStream.Read(inBuffer, totalRead, length - totalRead);
            if (bytesRead == 0)
            {
                break;
            }

            totalRead += bytesRead;
        }

        return _StreamEncoding.GetString(inBuffer);
    }

    public int WriteString(string outString)
    {
        var outBuffer = _StreamEncoding.GetBytes(outString);
        var length = outBuffer.Length;
        // The prefix can carry at most 65535, so longer encodings are cut to that many bytes when
        // written.
        if (length > ushort.MaxValue)
        {
            length = ushort.MaxValue;
        }

        // "Hi" encodes to 4 bytes, which gives the prefix bytes 0 and 4; a length of 300 gives 1
        // and 44.
        _PipeStream.WriteByte((byte)(length / 256));
        _PipeStream.WriteByte((byte)(length & 255));
        _PipeStream.Write(outBuffer, 0, length);
        // Flushing pushes the whole message out at once, so a reader waiting on the stream
        // receives it without delay.
        _PipeStream.Flush();

        return outBuffer.Length + 2;
    }
}
