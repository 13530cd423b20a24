/*
 * Contracts for elevated jobs: a factory builds a job from a command and its parameters, and
 * running the job yields a success flag and the started process id.
 */
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface IElevatedJob
{
    Task<(bool isSuccessful, int PId)> ExecuteAndGetPidAsync();
}

internal interface IElevatedJobFactoryServiceContract : IElevationInfoServiceContract
{
    Task<IElevatedJob> CreateElevatedJobAsync(string command, params string[] parameters);
}
