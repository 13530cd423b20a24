/*
 * Reports whether the elevation service is available and re-checks this asynchronously on request.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface IElevationInfoServiceContract : INotifyPropertyChanged
{
    bool IsServiceAvailable { get; }

    Task<bool> UpdateServiceAvailabilityAsync();
}
