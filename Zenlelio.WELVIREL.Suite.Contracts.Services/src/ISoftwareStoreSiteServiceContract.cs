using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides the address of the software store site and navigation to it.
/// </summary>
public interface ISoftwareStoreSiteServiceContract : ISiteService, INotifyPropertyChanged
{
}
