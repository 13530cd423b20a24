/*
 * One stage of an installation: it runs asynchronously to a JobState, can be cancelled, and
 * reports its progress, state and execution condition.
 */
using System.ComponentModel;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IInstallationStage : INotifyPropertyChanged
    {
        Task<JobState> ExecuteAsync();
        void Cancel();
        double Progress { get; }
        InstallationState State { get; }
        StageExecution ExecutionCondition { get; }
    }
}
