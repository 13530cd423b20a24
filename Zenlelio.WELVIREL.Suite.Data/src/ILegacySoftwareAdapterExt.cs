/*
 * Extends the legacy software adapter with an async call that takes a list of dependency entries
 * and returns a list of entries in its place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface ILegacySoftwareAdapterExt : ILegacySoftwareAdapter
    {
        Task<IReadOnlyList<DependenciesDataDependency>> UpdateDependenciesAsync(IReadOnlyList<DependenciesDataDependency> dependenciesData);
    }
}
