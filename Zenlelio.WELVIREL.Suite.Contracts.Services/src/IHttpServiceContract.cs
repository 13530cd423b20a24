/*
 * Creates HTTP clients for a given client type and millisecond timeout, and exposes the proxy
 * settings.
 */
using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IHttpServiceContract : INotifyPropertyChanged
    {
        ISuiteHttpClient CreateClient(HttpClientType clientType, int timeoutMs);

        ProxySettings ProxySettings { get; }
    }
}
