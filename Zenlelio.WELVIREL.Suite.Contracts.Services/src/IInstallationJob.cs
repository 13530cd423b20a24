/*
 * An installation job that runs asynchronously to a JobState, can be cancelled, and reports its
 * state.
 */
using System.ComponentModel;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IInstallationJob : INotifyPropertyChanged
    {
        Task<JobState> ExecuteAsync();
        void Cancel();
        JobState JobState { get; }
    }
}
