/*
 * Exposes an HttpContent through the ISuiteHttpContentExt contract, forwarding reads and two
 * header values to the wrapped object, which this wrapper owns and disposes.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around HttpContent.")]
internal sealed class SuiteHttpContent : ISuiteHttpContentExt
{
    public SuiteHttpContent(HttpContent httpContent)
    {
        ArgumentNullException.ThrowIfNull(httpContent);

        this.InnerObject = httpContent;
    }

    public void Dispose()
    {
        // Disposing the wrapper disposes the wrapped content as well.
        this.InnerObject.Dispose();
    }

    public Task<string> ReadAsStringAsync(CancellationToken? cancellationToken = null)
    {
        // A null token selects the overload without a token; otherwise the token's value is
        // forwarded, and the JSON and stream reads below follow the same pattern.
        if (cancellationToken == null)
        {
            return this.InnerObject.ReadAsStringAsync();
        }

        return this.InnerObject.ReadAsStringAsync(cancellationToken.Value);
    }

    public Task<T> ReadFromJsonAsync<T>(CancellationToken? cancellationToken = null)
    {
        if (cancellationToken == null)
        {
            return InnerObject.ReadFromJsonAsync<T>();
        }

        return InnerObject.ReadFromJsonAsync<T>(cancellationToken.Value);
    }

    public Task<Stream> ReadAsStreamAsync(CancellationToken? cancellationToken = null)
    {
        if (cancellationToken == null)
        {
            return this.InnerObject.ReadAsStreamAsync();
        }

        return this.InnerObject.ReadAsStreamAsync(cancellationToken.Value);
    }

    public long? HeadersContentLength => this.InnerObject.Headers.ContentLength;

    public DateTimeOffset? HeadersLastModified => this.InnerObject.Headers.LastModified;

    /// <summary>
    /// Exposed so SuiteHttpClient.PostAsync can hand the raw content to HttpClient.
    /// </summary>
    public HttpContent InnerObject { get; }
}
