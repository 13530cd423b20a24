namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the version index data processing part.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct VersionIndexDataProcessingPart(
    IReadOnlyList<string> RelativePathArray,
    IReadOnlyList<(string, string, string)> RelativePathPartsArray,
    IReadOnlyList<VersionIndexData> DataArray) :
    IVersionIndexDataProcessingPart;
