/*
 * Wraps an HttpRequestMessage built from a method, a URI and optional content and Authorization
 * header, and can clone itself so that SuiteHttpClient sends a fresh message on each attempt.
 * Clone and then SetRequestVersion are the two steps the client runs on this type before every
 * send.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around HttpRequestMessage.")]
internal sealed class SuiteHttpRequestMessage : ISuiteHttpRequestMessageExt
{
    public SuiteHttpRequestMessage(HttpMethod method, [StringSyntax("Uri")] string requestUri, HttpContent content = null, AuthenticationHeaderValue authenticationHeader = null)
    {
        ArgumentNullException.ThrowIfNull(method);
        // Empty or whitespace URIs throw here, before any HttpRequestMessage is created.
        ArgumentException.ThrowIfNullOrWhiteSpace(requestUri);

        InnerObject = new HttpRequestMessage(method, requestUri);
        if (content != null)
        {
            InnerObject.Content = content;
        }
        if (authenticationHeader != null)
        {
            InnerObject.Headers.Authorization = authenticationHeader;
        }
    }

    public void Dispose()
    {
        InnerObject.Dispose();
    }

    public ISuiteHttpRequestMessage Clone()
    {
        // The clone gets the same content object, not a copy of its bytes, and receives the
        // Authorization header through the constructor.
        SuiteHttpRequestMessage clone = new SuiteHttpRequestMessage(InnerObject.Method, InnerObject.RequestUri.ToString(), InnerObject.Content, InnerObject.Headers.Authorization);

        clone.InnerObject.Version = InnerObject.Version;
        clone.InnerObject.VersionPolicy = InnerObject.VersionPolicy;

        // Copy the request's headers from another HttpRequestMessage.
        foreach (KeyValuePair<string, IEnumerable<string>> header in InnerObject.Headers)
        {
            // Authorization is already set by the constructor, so keys the clone already holds are
            // skipped to avoid adding their values twice.
            if (!clone.InnerObject.Headers.Contains(header.Key))
            {
                clone.InnerObject.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        return clone;
    }

    public void SetRequestVersion(Version version, HttpVersionPolicy versionPolicy)
    {
        InnerObject.Version = version;
        InnerObject.VersionPolicy = versionPolicy;
    }

    public IEnumerable<KeyValuePair<string, IEnumerable<string>>> Headers => InnerObject.Headers;

    public HttpRequestMessage InnerObject { get; }
}
