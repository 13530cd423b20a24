/*
 * Solution configuration template that also exposes its parent solution.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface ISolutionConfigurationTemplateExt : ISolutionConfigurationTemplate
{
    ISolutionExt ParentSolution { get; }
}
