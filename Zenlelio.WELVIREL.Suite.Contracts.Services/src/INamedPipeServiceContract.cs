/*
 * Creates named pipe endpoints: servers that connect either synchronously or asynchronously with
 * cancellation, and clients; the defaults give one in-out instance that authenticated users can
 * access.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface INamedPipeServiceContract
    {
        /// <summary>
        /// sidType, accessRights and accessControlType together form one access rule; with the
        /// defaults, authenticated users are allowed read-write access to the pipe.
        /// </summary>
        IPipeStream CreateAndConnectServer(
            string pipeName,
            PipeDirection direction = PipeDirection.InOut,
            int maxInstances = 1,
            PipeOptions options = PipeOptions.None,
            WellKnownSidType sidType = WellKnownSidType.AuthenticatedUserSid,
            PipeAccessRights accessRights = PipeAccessRights.ReadWrite,
            AccessControlType accessControlType = AccessControlType.Allow);

        Task<IPipeStream> CreateAndConnectServerAsync(
            string pipeName,
            CancellationToken cancellationToken,
            PipeDirection direction = PipeDirection.InOut,
            int maxInstances = 1,
            PipeOptions options = PipeOptions.None,
            WellKnownSidType sidType = WellKnownSidType.AuthenticatedUserSid,
            PipeAccessRights accessRights = PipeAccessRights.ReadWrite,
            AccessControlType accessControlType = AccessControlType.Allow);

        /// <summary>
        /// Clients default to the Impersonation level, which lets the server act as the client's
        /// identity on the local system.
        /// </summary>
        IPipeStream CreateClient(
            string pipeName,
            PipeDirection direction = PipeDirection.InOut,
            PipeOptions options = PipeOptions.None,
            TokenImpersonationLevel tokenImpersonationLevel = TokenImpersonationLevel.Impersonation
            );
    }
}
