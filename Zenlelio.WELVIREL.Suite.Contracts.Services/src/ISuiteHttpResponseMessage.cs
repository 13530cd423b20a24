using System.Net;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines an abstraction over an <see cref="System.Net.Http.HttpResponseMessage"/>.
/// </summary>
public interface ISuiteHttpResponseMessage : IDisposable
{
    /// <summary>
    /// Gets the HTTP status code for the response.
    /// </summary>
    HttpStatusCode StatusCode { get; }

    /// <summary>
    /// Gets the content of the HTTP response.
    /// </summary>
    ISuiteHttpContent Content { get; }

    /// <summary>
    /// Gets the response header ETag tag.
    /// </summary>
    String? HeadersETagTag { get; }

    /// <summary>
    /// Gets the response reason phrase.
    /// </summary>
    String ReasonPhrase { get; }

    /// <summary>
    /// Gets a value indicating whether the response status code is within the range 200–299 (successful request).
    /// </summary>
    Boolean IsSuccessStatusCode { get; }

    /// <summary>
    /// Gets the response cache max age.
    /// </summary>
    TimeSpan? HeadersCacheControlMaxAge { get; }

    /// <summary>
    /// Gets the response cache control no store value.
    /// </summary>
    Boolean? HeadersCacheControlNoStore { get; }

    /// <summary>
    /// Gets the response cache control no cache value.
    /// </summary>
    Boolean? HeadersCacheControlNoCache { get; }

    /// <summary>
    /// Throws an exception if the response status code is not successful.
    /// </summary>
    void EnsureSuccessStatusCode();
}
