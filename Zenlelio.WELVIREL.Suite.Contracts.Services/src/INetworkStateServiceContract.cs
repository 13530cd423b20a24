using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Keeps track of internet connectivity and exposes one-off reachability checks.
    /// </summary>
    public interface INetworkStateServiceContract : INotifyPropertyChanged
    {
        /// <summary>
        /// Refreshes the network state by checking connections asynchronously.
        /// </summary>
        Task<NetworkState> RefreshNetworkStateAsync();

        /// <summary>
        /// Asynchronously checks if a url is reachable.
        /// </summary>
        /// <param name="url">The tested Url.</param>
        /// <returns>The result of the connection check.</returns>
        Task<ConnectionCheckResult> IsUrlReachableAsync(Uri url, bool forceCheck = false);

        /// <summary>
        /// Asynchronously checks if a server can be pinged.
        /// </summary>
        /// <returns><see langword="true"/> if server could be pinged, <see langword="false"/> otherwise.</returns>
        Task<bool> IsServerReachableAsync(string server);

        /// <summary>
        /// Gets a value indicating whether the internet is connected.
        /// </summary>
        /// <value>One of the <see cref="NetworkState"/> values.</value>
        NetworkState InternetConnectionState
        {
            get;
        }

        /// <summary>
        /// True while a connection check is running.
        /// </summary>
        bool IsCheckingConnection
        {
            get;
        }
    }
}
