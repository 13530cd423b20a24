using System;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Adds a settable test URL; changing it affects later connectivity checks.
    /// </summary>
    public interface INetworkStateServiceExContract : INetworkStateServiceContract
    {
        /// <summary>
        /// Gets or sets the Uri used to check the internet connection.
        /// </summary>
        Uri InternetTestUrl { get; set; }
    }
}
