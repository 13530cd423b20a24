using System.IO;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines a contract for a HTTP content strategy.
/// </summary>
public interface ISuiteHttpContent : IDisposable
{
    /// <summary>
    /// Gets the response content length.
    /// </summary>
    Int64? HeadersContentLength { get; }

    /// <summary>
    /// Gets the response header last modification timestamp.
    /// </summary>
    DateTimeOffset? HeadersLastModified { get; }
    
    /// <summary>
    /// Asynchronously reads the content as a string.
    /// </summary>
    /// <remarks>The method does not change the encoding of the content if the content has an associated
    /// encoding that was already considered while reading the content.  The encoding used to read the content is based
    /// on the character set specified in the Content-Type header (if any).</remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous read operation. The task result contains the content as a string.</returns>
    Task<String> ReadAsStringAsync(CancellationToken? cancellationToken = null);
    
    /// <summary>
    /// Asynchronously reads and deserializes the content as an object of type T using JSON.
    /// </summary>
    /// <remarks>If the content is not valid JSON or cannot be deserialized to type T, an exception will be thrown. The method
    /// does not change the encoding of the content if the content has an associated encoding that was already
    /// considered while reading the content.  The encoding used to read the content is based on the character set
    /// specified in the Content-Type header (if any).</remarks>
    /// <typeparam name="T">The type of object to deserialize the content to.</typeparam>
    /// <param name="cancellationToken">The cancellation token to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous read operation. The task result contains the deserialized object of type T.</returns>
    Task<T?> ReadFromJsonAsync<T>(CancellationToken? cancellationToken = null);
    
    /// <summary>
    /// Asynchronously reads the content as a stream of bytes.
    /// </summary>
    /// <remarks>The stream is not automatically disposed. Use the returned stream in a <see langword="using"/>
    /// statement to ensure it is closed after reading. If the content has been disposed, the returned stream instead
    /// contains <see cref="int.MaxValue"/> amount of bytes.</remarks>
    /// <param name="cancellationToken">The cancellation token to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation, containing a <see cref="Stream"/> for reading the content.</returns>
    Task<Stream> ReadAsStreamAsync(CancellationToken? cancellationToken = null);
}
