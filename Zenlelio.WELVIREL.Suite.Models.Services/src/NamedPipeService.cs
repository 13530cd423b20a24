/*
 * Opens named pipe servers and clients and wraps each one in a private PipeStream, whose Stream
 * reads and writes strings through ProcessStreamData on the same pipe. Servers are built by
 * CreateServer, which on Windows attaches an access rule for one well-known SID and on other
 * systems creates a plain server stream. Both Create methods for servers return only after a
 * client has connected. Clients are returned unconnected and must call ConnectAsync before any
 * strings are exchanged, and disposing a wrapper disposes its pipe.
 */
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using Zenlelio.WELVIREL.Suite.Models.Helpers;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Creates the named pipe endpoints of the suite's helper processes; their strings travel in the
/// framing of <see cref="ProcessStreamData"/>.
/// </summary>
[Export(typeof(INamedPipeServiceContract))]
internal class NamedPipeService : INamedPipeServiceContract
{
    /// <summary>
    /// Blocks the calling thread until a client connects; by default, authenticated users get read
    /// and write access.
    /// </summary>
    public IPipeStream CreateAndConnectServer(string pipeName, PipeDirection direction = PipeDirection.InOut, int maxInstances = 1,
        PipeOptions options = PipeOptions.None, WellKnownSidType sidType = WellKnownSidType.AuthenticatedUserSid,
        PipeAccessRights accessRights = PipeAccessRights.ReadWrite, AccessControlType accessControlType = AccessControlType.Allow)
    {
        var server = CreateServer(pipeName, direction, maxInstances, options, sidType, accessRights, accessControlType);
        server.WaitForConnection();
        return new PipeStream(server);
    }

    public async Task<IPipeStream> CreateAndConnectServerAsync(string pipeName, CancellationToken cancellationToken, PipeDirection direction = PipeDirection.InOut,
        int maxInstances = 1, PipeOptions options = PipeOptions.None, WellKnownSidType sidType = WellKnownSidType.AuthenticatedUserSid,
        PipeAccessRights accessRights = PipeAccessRights.ReadWrite, AccessControlType accessControlType = AccessControlType.Allow)
    {
        // Asynchronous is added to whatever options the caller passes, so the wait for a
        // connection can run asynchronously and honour the token.
        var server = CreateServer(pipeName, direction, maxInstances, options | PipeOptions.Asynchronous, sidType, accessRights, accessControlType);
        await server.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
        return new PipeStream(server);
    }

    public IPipeStream CreateClient(string pipeName, PipeDirection direction = PipeDirection.InOut, PipeOptions options = PipeOptions.None,
        TokenImpersonationLevel tokenImpersonationLevel = TokenImpersonationLevel.Impersonation)
    {
        // "." names the local machine; the client comes back without a connection attempt.
        return new PipeStream(new NamedPipeClientStream(".", pipeName, direction, options, tokenImpersonationLevel));
    }

    private static NamedPipeServerStream CreateServer(string pipeName, PipeDirection direction, int maxInstances, PipeOptions options,
        WellKnownSidType sidType, PipeAccessRights accessRights, AccessControlType accessControlType)
    {
        // On other systems the SID type, access rights and access control type have no effect.
        if (!OperatingSystem.IsWindows())
        {
            return new NamedPipeServerStream(pipeName, direction, maxInstances, PipeTransmissionMode.Byte, options);
        }

        var pipeSecurity = new PipeSecurity();
        // The pipe gets a single rule for the given well-known SID; with the defaults,
        // authenticated users are allowed to read and write.
        pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(sidType, null), accessRights, accessControlType));
        return NamedPipeServerStreamAcl.Create(pipeName, direction, maxInstances, PipeTransmissionMode.Byte, options, 0, 0, pipeSecurity);
    }

    /// <summary>
    /// A connected (server) or connectable (client) pipe with its string stream.
    /// </summary>
    private sealed class PipeStream : IPipeStream
    {
        private readonly System.IO.Pipes.PipeStream _Pipe;

        public PipeStream(System.IO.Pipes.PipeStream pipe)
        {
            _Pipe = pipe;
            // The string stream is built over the pipe right away, even before a client has
            // connected.
            Stream = new StreamString(new ProcessStreamData(pipe));
        }

        public bool IsConnected => _Pipe.IsConnected;

        public IStreamString Stream { get; init; }

        /// <summary>
        /// For a client, timeout is the connect timeout in milliseconds; for a server, the wait is
        /// cancelled once that many milliseconds have passed.
        /// </summary>
        public Task ConnectAsync(int timeout)
        {
            return _Pipe is NamedPipeClientStream client
                ? client.ConnectAsync(timeout)
                : ((NamedPipeServerStream)_Pipe).WaitForConnectionAsync(new CancellationTokenSource(timeout).Token);
        }

        public void Dispose() => _Pipe.Dispose();
    }

    /// <summary>
    /// The async methods run the synchronous ReadString and WriteString on the thread pool; the
    /// token only stops a call that has not started yet and does not interrupt a read or write
    /// already in progress.
    /// </summary>
    private sealed class StreamString(ProcessStreamData streamData) : IStreamString
    {
        public string Read() => streamData.ReadString();

        public Task<string> ReadAsync(CancellationToken cancellationToken) => Task.Run(streamData.ReadString, cancellationToken);

        public int Write(string message) => streamData.WriteString(message);

        public Task<int> WriteAsync(string message, CancellationToken cancellationToken) => Task.Run(() => streamData.WriteString(message), cancellationToken);
    }
}
