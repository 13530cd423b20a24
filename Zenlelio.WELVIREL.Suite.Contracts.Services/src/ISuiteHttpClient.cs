using System.Net.Http;
using Polly;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines a contract for a HTTP client that supports resilience policies and cancellation.
/// </summary>
public interface ISuiteHttpClient
{
    /// <summary>
    /// Sends a HEAD request to the specified URI.
    /// </summary>
    /// <remarks>HEAD requests return HTTP response headers, which can be useful for checking the existence or
    /// metadata of a resource without downloading its content.</remarks>
    /// <param name="requestUri">The URI to which the HEAD request is sent. Must be an absolute URI.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the request.</param>
    /// <param name="policies">An optional set of asynchronous policies to apply to the request, such as retry or circuit breaker policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the response returned by the server.</returns>
    Task<ISuiteHttpResponseMessage> HeadAsync(String requestUri, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends an HTTP GET request to the specified URI.
    /// </summary>
    /// <param name="requestUri">The URI to which the HTTP GET request is sent. Must be an absolute URI.</param>
    /// <param name="policies">One or more polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the response.</returns>
    Task<ISuiteHttpResponseMessage> GetAsync(String requestUri, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends an HTTP GET request to the specified URI.
    /// </summary>
    /// <remarks>Use the completionOption parameter to optimize performance for large responses. Specifying
    /// HttpCompletionOption.ResponseHeadersRead allows processing of the response as it is received, which can improve
    /// memory usage and responsiveness.</remarks>
    /// <param name="requestUri">The URI to which the HTTP GET request is sent. Must be an absolute URI.</param>
    /// <param name="completionOption">A value that indicates when the operation should be considered completed. Specify HttpCompletionOption.ResponseHeadersRead
    /// to return after reading response headers, or HttpCompletionOption.ResponseContentRead to read the full response
    /// content before returning.</param>
    /// <param name="policies">One or more polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a value that represents the response.</returns>
    Task<ISuiteHttpResponseMessage> GetAsync(String requestUri, HttpCompletionOption completionOption, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends an HTTP GET request to the specified URI.
    /// </summary>
    /// <remarks>The caller is responsible for disposing the returned response when it is no longer needed.</remarks>
    /// <param name="requestUri">The URI to which the HTTP GET request is sent. Must be an absolute URI.</param>
    /// <param name="completionOption">A value that indicates when the operation should be considered completed. Specify HttpCompletionOption.ResponseHeadersRead
    /// to return after reading response headers, or HttpCompletionOption.ResponseContentRead to read the full response
    /// content before returning.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the request.</param>
    /// <param name="policies">One or more Polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the HTTP response.</returns>
    Task<ISuiteHttpResponseMessage> GetAsync(String requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends an HTTP GET request to the specified URI.
    /// </summary>
    /// <remarks>The caller is responsible for disposing the returned response when it is no longer needed.</remarks>
    /// <param name="requestUri">The URI to which the HTTP GET request is sent. Must be an absolute URI.</param>
    /// <param name="completionOption">A value that indicates when the operation should be considered completed. Specify HttpCompletionOption.ResponseHeadersRead
    /// to return after reading response headers, or HttpCompletionOption.ResponseContentRead to read the full response
    /// content before returning.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the request.</param>
    /// <param name="policies">One or more Polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the HTTP response.</returns>
    Task<ISuiteHttpResponseMessage> GetAsync(Uri requestUri, HttpCompletionOption completionOption, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends an HTTP POST request to the specified URI with the provided content.
    /// </summary>
    /// <param name="requestUri">The URI to which the HTTP POST request is sent. Must be an absolute URI.</param>
    /// <param name="content">The content to include in the HTTP POST request. Cannot be null.</param>
    /// <param name="policies">One or more Polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the HTTP response message returned from the specified URI.</returns>
    Task<ISuiteHttpResponseMessage> PostAsync(String requestUri, ISuiteHttpContent content, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends an HTTP POST request to the specified URI with the provided content.
    /// </summary>
    /// <param name="requestUri">The URI to which the HTTP POST request is sent. Must be an absolute URI.</param>
    /// <param name="content">The content to include in the HTTP POST request. Cannot be null.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the HTTP response message returned from the specified URI.</returns>
    Task<ISuiteHttpResponseMessage> PostAsync(String requestUri, HttpContent content);

    /// <summary>
    /// Sends the specified HTTP request message asynchronously and returns the corresponding response.
    /// </summary>
    /// <param name="request">The HTTP request message to send. Must not be null.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the request.</param>
    /// <param name="policies">One or more Polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the HTTP response message returned from the server.</returns>
    Task<ISuiteHttpResponseMessage> SendAsync(ISuiteHttpRequestMessage request, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies);

    /// <summary>
    /// Sends the specified HTTP request asynchronously and returns the corresponding response.
    /// </summary>
    /// <param name="request">The HTTP request message to send. Cannot be null.</param>
    /// <param name="completionOption">A value that indicates when the operation should be considered completed.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the request.</param>
    /// <param name="policies">One or more Polly policies to apply to the request, such as retry or timeout policies.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the HTTP response returned by the server.</returns>
    Task<ISuiteHttpResponseMessage> SendAsync(ISuiteHttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken, params IAsyncPolicy<HttpResponseMessage>[] policies);
}
