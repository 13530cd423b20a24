/*
 * Extends the HTTP service contract so it can create a client of a given type with a timeout in
 * milliseconds.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface IHttpServiceContractExt : IHttpServiceContract
{
    ISuiteHttpClientExt CreateClient(HttpClientType clientType, int timeoutMs);
}
