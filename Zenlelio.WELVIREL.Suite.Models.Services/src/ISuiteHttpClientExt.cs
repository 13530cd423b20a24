/*
 * Extends the suite HTTP client so it can fetch an OpenID discovery document under optional Polly
 * policies and run a function against the inner HttpClient. ConfigurationManagerFactoryService
 * uses the latter to build configuration managers.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.Client;
using Polly;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface ISuiteHttpClientExt : ISuiteHttpClient
{
    Task<DiscoveryDocumentResponse> GetDiscoveryDocumentAsync(DiscoveryDocumentRequest request, CancellationToken cancellationToken, params IAsyncPolicy<DiscoveryDocumentResponse>[] policies);
    TResult? UsingHttpClient<TResult>(Func<HttpClient, TResult?> func);
}
