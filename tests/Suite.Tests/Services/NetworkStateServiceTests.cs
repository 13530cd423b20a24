/*
 * Starts a loopback HTTP server that answers 200 on /ok and 404 on any other path, then drives a
 * NetworkStateService against it through substituted HTTP and API-server contracts. The expected
 * results depend on whether the machine reports any network: with none, every answer is Offline,
 * even for the loopback server. When the test URL fails, the substituted API server's version
 * answer decides whether a service connection is still left. Clearing both the URL and the version
 * gives Offline.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services;

namespace Suite.Tests.Services;

public class NetworkStateServiceTests
{
    [Fact]
    public async Task UrlChecksAndStateFollowTheServersAnswers()
    {
        // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
        // HttpListener can take the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // Answers each request by its path until the listener stops. The task is never awaited.
        _ = Task.Run(async () =>
        {
            while (server.IsListening)
            {
                var context = await server.GetContextAsync();
                context.Response.StatusCode = context.Request.Url!.AbsolutePath == "/ok" ? 200 : 404;
                context.Response.Close();
            }
        });

        // The suite's HTTP service is Windows-bound; its clients are the suite's own SuiteHttpClient.
        var http = Substitute.For<IHttpServiceContract>();
        // Any client the service asks for, whatever its arguments, is this one SuiteHttpClient
        // over a plain HttpClient, so its requests reach the loopback server.
        http.CreateClient(Arg.Any<HttpClientType>(), Arg.Any<int>()).Returns(new SuiteHttpClient(new HttpClient(), NullLoggerFactory.Instance));
        var apiServer = Substitute.For<IApiServerServiceContract>();
        var service = new NetworkStateService(http, apiServer, NullLoggerFactory.Instance);
        // The expectations below branch on this value: with no network reported, every check is
        // expected to be Offline.
        bool network = NetworkInterface.GetIsNetworkAvailable();

        // A relative URI has no host, so the check is expected to return InvalidUrl rather than
        // attempt a request.
        Assert.Equal(ConnectionCheckResult.InvalidUrl, await service.IsUrlReachableAsync(new Uri("/ok", UriKind.Relative), true));
        Assert.Equal(network ? ConnectionCheckResult.Success : ConnectionCheckResult.Offline, await service.IsUrlReachableAsync(new Uri($"http://127.0.0.1:{port}/ok"), true));
        Assert.Equal(network ? ConnectionCheckResult.NotReachable : ConnectionCheckResult.Offline, await service.IsUrlReachableAsync(new Uri($"http://127.0.0.1:{port}/missing"), true));

        // The test url fails while the API server answers: only the service connection is left.
        var changed = new List<string>();
        // Records property names so the test can check that the state change was announced.
        service.PropertyChanged += (_, e) => changed.Add(e.PropertyName!);
        service.InternetTestUrl = new Uri($"http://127.0.0.1:{port}/missing");
        // A non-null version stands for an API server that answers.
        apiServer.GetVersionAsync().Returns("1.0");
        Assert.Equal(network ? NetworkState.ServiceConnectionOnly : NetworkState.Offline, await service.RefreshNetworkStateAsync());
        Assert.Equal(service.InternetConnectionState, network ? NetworkState.ServiceConnectionOnly : NetworkState.Offline);
        Assert.Contains(nameof(INetworkStateServiceContract.InternetConnectionState), changed);
        // The checking flag is expected to be cleared again once the refresh has completed.
        Assert.False(service.IsCheckingConnection);

        service.InternetTestUrl = new Uri($"http://127.0.0.1:{port}/ok");
        Assert.Equal(network ? NetworkState.Online : NetworkState.Offline, await service.RefreshNetworkStateAsync());

        service.InternetTestUrl = null;
        apiServer.GetVersionAsync().Returns((string)null!);
        // With no test URL and a null version, the state is Offline whether or not a network
        // exists.
        Assert.Equal(NetworkState.Offline, await service.RefreshNetworkStateAsync());
        server.Stop();
    }
}
