using System.ComponentModel;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Adapter interface - Not to be implemented by extensions
    /// </summary>
    public interface ILegacySoftwareAdapter : ISoftwareAdapter, INotifyPropertyChanged
    {
        /// <summary>
        /// Run the status check first; its AvailableFixes supply the value passed as
        /// selectedFixOption.
        /// </summary>
        Task<IMaintenanceSystemStatus> GetMaintenanceSystemStatusAsync();
        Task<ICorrectSystemResult> CorrectMaintenanceSystemAsync(string selectedFixOption);
        /// <summary>
        /// Returns whether the support data file was written to outputFilePath.
        /// </summary>
        Task<bool> CollectSupportDataAsync(string outputFilePath);
    }
}
