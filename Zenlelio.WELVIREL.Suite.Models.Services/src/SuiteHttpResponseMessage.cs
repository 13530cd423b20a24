/*
 * Wraps an HttpResponseMessage behind ISuiteHttpResponseMessage, passing status, success checks
 * and selected headers straight through to the wrapped response, which it disposes.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around HttpResponseMessage.")]
internal sealed class SuiteHttpResponseMessage : ISuiteHttpResponseMessage
{
    public SuiteHttpResponseMessage(HttpResponseMessage responseMessage)
    {
        ArgumentNullException.ThrowIfNull(responseMessage);

        this.InnerObject = responseMessage;
    }

    public void Dispose()
    {
        this.InnerObject.Dispose();
    }

    public void EnsureSuccessStatusCode()
    {
        this.InnerObject.EnsureSuccessStatusCode();
    }

    public HttpStatusCode StatusCode => this.InnerObject.StatusCode;

    /// <summary>
    /// Each access builds a new SuiteHttpContent over the same HttpContent, so disposing any one of
    /// them disposes the response's content.
    /// </summary>
    public ISuiteHttpContent Content => new SuiteHttpContent(this.InnerObject.Content);

    public string HeadersETagTag => this.InnerObject.Headers.ETag?.Tag;

    public string ReasonPhrase => this.InnerObject.ReasonPhrase;

    public bool IsSuccessStatusCode => this.InnerObject.IsSuccessStatusCode;

    /// <summary>
    /// The cache-control properties return null when the response has no Cache-Control header, as
    /// HeadersETagTag does when there is no ETag.
    /// </summary>
    public TimeSpan? HeadersCacheControlMaxAge => this.InnerObject.Headers.CacheControl?.MaxAge;

    public bool? HeadersCacheControlNoStore => this.InnerObject.Headers.CacheControl?.NoStore;

    public bool? HeadersCacheControlNoCache => this.InnerObject.Headers.CacheControl?.NoCache;

    private HttpResponseMessage InnerObject { get; }
}
