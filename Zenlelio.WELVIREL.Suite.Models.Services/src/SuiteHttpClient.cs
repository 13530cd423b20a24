/*
 * Wraps an HttpClient so that each GET, HEAD, POST, send and discovery-document call can run under
 * zero, one or several Polly async policies, and hands HTTP responses back inside
 * SuiteHttpResponseMessage wrappers. The request methods funnel through ExecuteAsync, which
 * decides how to apply the policies. SendAsync rebuilds the request message inside the executed
 * delegate via CreateHttpRequestMessage. The wrapped client is state this object owns: after
 * Dispose it is null, and the other methods log an error and return null or default instead of
 * calling it.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using Duende.IdentityModel.Client;
using Microsoft.Extensions.Logging;
using Polly;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

[ExcludeFromCodeCoverage]
internal sealed class SuiteHttpClient : ISuiteHttpClientExt
{
    /// <summary>
    /// Not readonly because Dispose clears it, and a null value is how the other methods detect a
    /// disposed wrapper.
    /// </summary>
    private HttpClient _Client;
    private readonly ILogger<SuiteHttpClient> _Logger;

    public SuiteHttpClient(HttpClient client, ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(client);
        ArgumentNullException.ThrowIfNull(loggerFactory);

        _Client = client;
        // The logger category is taken from the SuiteHttpClient type.
        _Logger = new Logger<SuiteHttpClient>(loggerFactory);
    }

    public void Dispose()
    {
        // Repeated Dispose calls do nothing further because the field is cleared after the first
        // one.
        if (_Client != null)
        {
            _Client.Dispose();
            _Client = null;
        }
    }

    public async Task<ISuiteHttpResponseMessage> HeadAsync(string requestUri, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(requestUri);

        using var request = new SuiteHttpRequestMessage(HttpMethod.Head, requestUri);
        // ResponseHeadersRead lets the call complete as soon as headers arrive, which suits HEAD
        // since it has no body; the using disposes this request after SendAsync returns, and what
        // is actually sent is a clone made inside SendAsync.
        return await SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken, policies).ConfigureAwait(false);
    }

    public async Task<ISuiteHttpResponseMessage> GetAsync(string requestUri, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        // The delegate rather than a started task is passed, so a retry policy can call
        // _Client.GetAsync again for each attempt.
        return new SuiteHttpResponseMessage(await ExecuteAsync(() => _Client.GetAsync(requestUri), policies).ConfigureAwait(false));
    }

    public async Task<ISuiteHttpResponseMessage> GetAsync(string requestUri, HttpCompletionOption completionOption, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        return new SuiteHttpResponseMessage(await ExecuteAsync(() => _Client.GetAsync(requestUri, completionOption), policies).ConfigureAwait(false));
    }

    public async Task<ISuiteHttpResponseMessage> GetAsync(string requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        return new SuiteHttpResponseMessage(await ExecuteAsync(() => _Client.GetAsync(requestUri, completionOption, cancellationToken), policies).ConfigureAwait(false));
    }

    public async Task<ISuiteHttpResponseMessage> GetAsync(Uri requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        return new SuiteHttpResponseMessage(await ExecuteAsync(() => _Client.GetAsync(requestUri, completionOption, cancellationToken), policies).ConfigureAwait(false));
    }

    public async Task<ISuiteHttpResponseMessage> PostAsync(string requestUri, ISuiteHttpContent content, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        // Only the extended content interface exposes the underlying HttpContent, so other
        // implementations are rejected; the disposed check above runs first, so a disposed client
        // returns null even for unsupported content.
        if (content is not ISuiteHttpContentExt httpContent)
        {
            throw new NotSupportedException("Content is not a supported implementation.");
        }

        return new SuiteHttpResponseMessage(await ExecuteAsync(() => _Client.PostAsync(requestUri, httpContent.InnerObject), policies).ConfigureAwait(false));
    }

    public async Task<ISuiteHttpResponseMessage> PostAsync(string requestUri, HttpContent content)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        // Passes an empty policy array, so ExecuteIntAsync calls the client directly, once, with
        // no retry or other policy.
        return new SuiteHttpResponseMessage(await ExecuteAsync(() => _Client.PostAsync(requestUri, content), Array.Empty<IAsyncPolicy<HttpResponseMessage>>()).ConfigureAwait(false));
    }

    public async Task<ISuiteHttpResponseMessage> SendAsync(ISuiteHttpRequestMessage request, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        // Defaults to ResponseContentRead, so the task completes only after the body has been
        // buffered.
        return await SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken, policies).ConfigureAwait(false);
    }

    public async Task<ISuiteHttpResponseMessage> SendAsync(ISuiteHttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        return new SuiteHttpResponseMessage(await ExecuteAsync(async () =>
        {
            // A fresh clone is built on every attempt because HttpClient refuses to send the same
            // HttpRequestMessage twice; the clone takes the client's default version and version
            // policy and is disposed when that attempt ends.
            using var httpRequestMessage = this.CreateHttpRequestMessage(request);
            return await _Client.SendAsync(httpRequestMessage.InnerObject, completionOption, cancellationToken).ConfigureAwait(false);
        }, policies).ConfigureAwait(false));
    }

    public async Task<DiscoveryDocumentResponse> GetDiscoveryDocumentAsync(DiscoveryDocumentRequest request, CancellationToken cancellationToken, params IAsyncPolicy<DiscoveryDocumentResponse>[] policies)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return null;
        }

        // These policies are typed on DiscoveryDocumentResponse, so they act on the parsed
        // discovery result rather than on a raw HTTP response.
        return await ExecuteAsync(() => _Client.GetDiscoveryDocumentAsync(request, cancellationToken), policies).ConfigureAwait(false);
    }

    public TResult UsingHttpClient<TResult>(Func<HttpClient, TResult> func)
    {
        if (_Client == null)
        {
            _Logger.LogError("Try to access disposed object");
            return default;
        }

        // Gives the caller direct use of the wrapped client; on a disposed wrapper func is not
        // called and default(TResult) comes back, for example null for a reference type or 0 for
        // int.
        return func(_Client);
    }

    internal static Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> actionAsync, IAsyncPolicy<TResult>[] policies)
    {
        return ExecuteIntAsync(actionAsync, policies);
    }

    private static async Task<TResult> ExecuteIntAsync<TResult>(Func<Task<TResult>> actionAsync, IAsyncPolicy<TResult>[] policies)
    {
        // No policies, or a null array, means a single direct call.
        if (policies == null || policies.Length == 0)
        {
            return await actionAsync().ConfigureAwait(false);
        }

        if (policies.Length == 1)
        {
            return await policies[0].ExecuteAsync(actionAsync).ConfigureAwait(false);
        }
        else
        {
            // With several policies Policy.WrapAsync nests them with the first array entry
            // outermost; for example [retry, timeout] retries the whole timed attempt, so each
            // attempt gets its own timeout.
            return await Policy.WrapAsync(policies).ExecuteAsync(actionAsync).ConfigureAwait(false);
        }
    }

    private ISuiteHttpRequestMessageExt CreateHttpRequestMessage(ISuiteHttpRequestMessage request)
    {
        // Clone must produce the extended interface because only it offers SetRequestVersion and
        // InnerObject; any other result throws NotSupportedException.
        var httpRequestMessage = request.Clone() as ISuiteHttpRequestMessageExt;
        if (httpRequestMessage == null)
        {
            throw new NotSupportedException("Clone should return ISuiteHttpRequestMessageExt object");
        }
        // Replaces whatever version the clone copied from the caller's request with the client's
        // defaults.
        httpRequestMessage.SetRequestVersion(_Client.DefaultRequestVersion, _Client.DefaultVersionPolicy);
        return httpRequestMessage;
    }
}
