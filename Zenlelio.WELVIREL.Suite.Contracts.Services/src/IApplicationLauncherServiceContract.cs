using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Starts solutions and configurations and reports which ones are currently starting, raising
    /// property change notifications.
    /// </summary>
    public interface IApplicationLauncherServiceContract : INotifyPropertyChanged
    {
        Task StartSolutionAsync(ISolution solution, string projectPath = null);
        Task StartConfigurationAsync(ISolutionConfiguration configuration, string projectPath = null);
        /// <summary>
        /// Each entry pairs the id of a starting solution (configuration) with the major version started.
        /// </summary>
        IReadOnlyCollection<(string SolutionId, string Version)> StartingSolutions { get; }
        IReadOnlyCollection<(string ConfigurationId, string Version)> StartingConfigurations { get; }
    }
}
