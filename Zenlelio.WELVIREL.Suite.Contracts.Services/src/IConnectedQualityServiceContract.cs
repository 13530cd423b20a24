/*
 * Manages connections: login through a web browser with cancellation, token refresh, logout, URL
 * reachability checks, and storing, removing and listing connection entries, with events for
 * authentication requests and for added or removed connections.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IConnectedQualityServiceContract
    {
        event EventHandler<ConnectedQualityAuthenticationRequest> NewAuthenticationRequest;
        event EventHandler<ConnectedQualityEntryData> ConnectionAdded;
        event EventHandler<ConnectedQualityEntryData> ConnectionRemoved;

        Task<ConnectedQualityAuthenticationResponse> RequestAuthenticateConnectionAsync(Guid id);
        Task<ConnectedQualityRequestResult> LogoutAsync(Guid id);
        void ClearAuthenticationRequest();

        /// <summary>
        /// Login and token refresh return the entry together with a bool, so callers need to read
        /// both items of the tuple.
        /// </summary>
        Task<Tuple<ConnectedQualityEntryData, bool>> LoginAsync(IWebBrowser browser, ConnectedQualityEntryData entry);
        void CancelLogin();

        Task<Tuple<ConnectedQualityEntryData, bool>> RefreshAccessTokenAsync(ConnectedQualityEntryData entry);

        Task<ConnectionCheckResult> IsUrlReachableAsync(string url);

        Task SetConnectionAsync(ConnectedQualityEntryData entry);
        Task RemoveConnectionAsync(ConnectedQualityEntryData entry);

        Task<IReadOnlyList<ConnectedQualityEntryData>> GetConnectionsAsync();
    }
}
