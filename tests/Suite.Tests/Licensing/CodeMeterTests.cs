/*
 * Composes the licence-manager assembly with only a logger factory supplied and checks how it
 * behaves with no licensing runtime. Listing and registration find nothing. The dongle watch loop
 * waits between failed passes and stops on cancellation. A gateway ticket request against a local
 * HTTP listener that answers with an error code ends as a client error. HttpServiceOver adapts a
 * plain HttpClient to the suite's HTTP contract for that request.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.LicenseManager;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Suite.Tests.Licensing;

// SuiteCodeMeterApi composed from its own assembly as the program does, over the refusing CodeMeter stand-in.
public class CodeMeterTests
{
    private static CompositionContainer Compose(ILoggerFactory loggerFactory)
    {
        // The catalog takes every export in the assembly; the logger factory is the only outside
        // part supplied.
        var container = new CompositionContainer(new AssemblyCatalog(typeof(CodeMeterLicenseManager).Assembly));
        container.ComposeExportedValue(loggerFactory);
        return container;
    }

    [Fact]
    public void ListingFindsNoContainerAndImportsNothing()
    {
        using var container = Compose(Substitute.For<ILoggerFactory>());
        var wrapper = container.GetExportedValue<ICodeMeterWrapperFactoryContract>().Create();

        Assert.False(container.GetExportedValue<ICodeMeterLicenseManagerContract>().CheckIfCodeMeterIsAvailable());
        // An empty filter string still lists no containers.
        Assert.Empty(wrapper.GetCmContainerList(""));
        // The payload is three arbitrary bytes in Base64; registration fails and leaves the serial
        // out parameter null.
        Assert.False(wrapper.RegisterCmActLicense(Convert.ToBase64String([1, 2, 3]), out string serial));
        Assert.Null(serial);
    }

    [Fact]
    public async Task DongleWatchWaitsBetweenFailedPassesAndStops()
    {
        var logger = Substitute.For<ILogger>();
        var loggerFactory = Substitute.For<ILoggerFactory>();
        loggerFactory.CreateLogger(Arg.Any<string>()).Returns(logger);
        using var container = Compose(loggerFactory);
        // The cast reaches the internal entry point that returns the watch task and its
        // cancellation source.
        var manager = (CodeMeterLicenseManager)container.GetExportedValue<ICodeMeterLicenseManagerContract>();

        var (task, cts) = manager.StartDongleObservationInt();
        await Task.Delay(1500);
        cts.Cancel();
        // The five-second limit makes the test fail with a timeout, rather than hang, if
        // cancellation does not end the loop.
        await task.WaitAsync(TimeSpan.FromSeconds(5));

        // Each pass fails (no runtime) and logs so once: about two passes in 1.5 s, not thousands.
        int passes = logger.ReceivedCalls().Count(call => call.GetArguments().Any(arg => arg?.ToString()?.Contains("monitor Dongle events failed") == true));
        // Any logger call whose arguments contain the failure text counts as one pass; the range
        // leaves room for timing.
        Assert.InRange(passes, 1, 3);
    }

    [Fact]
    public void TicketRequestRefusedByTheServerEndsInClientError()
    {
        // Binding to port 0 lets the system choose a free port. Stopping the listener releases it
        // for HttpListener.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var server = new HttpListener();
        // HttpListener prefixes must end with "/".
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        string path = null, body = null;
        // Serves exactly one request: it records the path and form body, then answers with a JSON
        // return code and the default status.
        Task serving = Task.Run(async () =>
        {
            var context = await server.GetContextAsync();
            path = context.Request.Url!.AbsolutePath;
            body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            // The HTTP status stays at the default, so the client-error result must come from the
            // return code in the body.
            byte[] refusal = Encoding.UTF8.GetBytes("{\"returnmessage\":{\"returncode\":\"18060016\",\"errortext\":\"ticket refused\"}}");
            await context.Response.OutputStream.WriteAsync(refusal);
            context.Response.Close();
        });

        var gateway = new CodeMeterGatewayWrapper(HttpServiceOver(new HttpClient()), $"http://127.0.0.1:{port}/", Substitute.For<ILoggerFactory>());
        JsonReturnType result = gateway.GetTicketInformation("ABC-123", out JsonTicketInformation info);
        // Waiting for the server task makes sure path and body are set before they are checked.
        serving.Wait(TimeSpan.FromSeconds(5));

        Assert.Equal(JsonReturnType.ClientError, result);
        Assert.Null(info);
        // The ticket request posts to this script with the id and a gateway mode in the form body.
        Assert.Equal("/doGetTicketInformation2.php", path);
        Assert.Contains("id=ABC-123", body);
        Assert.Contains("modus=gateway", body);
    }

    // The HTTP service contract over a plain HttpClient (the suite's own service is Windows-bound).
    private static IHttpServiceContract HttpServiceOver(HttpClient http)
    {
        // PostAsync forwards to the real HttpClient for any URL and content.
        var client = Substitute.For<ISuiteHttpClient>();
        client.PostAsync(Arg.Any<string>(), Arg.Any<HttpContent>()).Returns(async call =>
        {
            // The text is read before the using statement disposes the response, and only the text
            // is passed on.
            using var response = await http.PostAsync(call.ArgAt<string>(0), call.ArgAt<HttpContent>(1));
            string text = await response.Content.ReadAsStringAsync();
            var message = Substitute.For<ISuiteHttpResponseMessage>();
            // Answers for any token or none.
            message.Content.ReadAsStringAsync(Arg.Any<CancellationToken?>()).Returns(text);
            return message;
        });
        var service = Substitute.For<IHttpServiceContract>();
        // Every client type and int argument gets the same forwarding client.
        service.CreateClient(Arg.Any<HttpClientType>(), Arg.Any<int>()).Returns(client);
        return service;
    }
}
