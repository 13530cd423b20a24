using System.Net.Http;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines a contract for a HTTP request.
/// </summary>
public interface ISuiteHttpRequestMessage : IDisposable
{
    /// <summary>
    /// The pipeline consumes this wrapper to transfer to the underlying <see cref="HttpRequestMessage"/>.
    /// </summary>
    ISuiteHttpRequestMessage Clone();

    /// <summary>
    /// Gets the request header values.
    /// </summary>
    /// <remarks>
    /// The client must copy the headers to the <see cref="HttpRequestMessage"/> itself, to prevent sealing exceptions.
    /// </remarks>
    IEnumerable<KeyValuePair<String, IEnumerable<String>>> Headers { get; }

    /// <summary>
    /// Sets the request version.
    /// </summary>
    void SetRequestVersion(Version version, HttpVersionPolicy versionPolicy);
}
