using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Lists licenses for the given firm codes and watches dongles as they are plugged in and
    /// removed.
    /// </summary>
    public interface ICodeMeterLicenseManagerContract
    {
        /// <summary>
        /// event raised when the reported dongles has changed since the last call of dongle observation.
        /// </summary>
        event Action<IReadOnlyList<string>> DonglesChanged;

        /// <summary>
        /// When includeRemoteServers is true, licenses on network servers are listed as well as
        /// local ones.
        /// </summary>
        Task<IEnumerable<ICodeMeterLicense>> ListAllLicensesAsync(IEnumerable<uint> firmCodes, bool includeRemoteServers);

        /// <summary>
        /// Starts the observation of the dongle situation.
        /// </summary>
        /// <returns>A token to cancel the observation.</returns>
        CancellationTokenSource StartDongleObservation();

        bool CheckIfCodeMeterIsAvailable();
    }
}
