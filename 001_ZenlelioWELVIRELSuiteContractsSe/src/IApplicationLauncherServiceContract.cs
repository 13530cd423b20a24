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
        /// Each entry pairs a type with a name, so two items of different types may share a name.
        /// </summary>
        IReadOnlyCollection<(string type, string name)> StartingSolutions { get; }
        IReadOnlyCollection<(string type, string name)> StartingConfigurations { get; }
    }
}
