/*
 * Immutable positional record structs carrying what data processing parts produce: relative and
 * absolute path lists, split path parts, and loaded configuration or dependencies data. Their
 * generated value equality compares each list member with that list's own Equals.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal readonly record struct AcquireDataProcessingPart(
        IReadOnlyList<string> RelativePathArray,
        IReadOnlyList<string> AbsolutePathArray) : IAcquireDataProcessingPart;

    [ExcludeFromCodeCoverage]
    internal readonly record struct ConfigurationDataProcessingPart(
        IReadOnlyList<string> RelativePathArray,
        IReadOnlyList<(string Parent, string Name, string Revision)> RelativePathPartsArray,
        IReadOnlyList<ConfigurationData> DataArray) : IConfigurationDataProcessingPart;

    [ExcludeFromCodeCoverage]
    internal readonly record struct DependenciesDataProcessingPart(
        IReadOnlyList<string> RelativePathArray,
        IReadOnlyList<(string Folder, string FolderVersion, string FolderSubVersion)> RelativePathPartsArray,
        IReadOnlyList<DependenciesData> DataArray) : IDependenciesDataProcessingPart;
}
