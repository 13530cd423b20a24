namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the software data processing part.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct SoftwareDataProcessingPart(
    IReadOnlyList<string> RelativePathArray,
    IReadOnlyList<(string, string, string)> RelativePathPartsArray,
    IReadOnlyList<SoftwareData> DataArray) :
    ISoftwareDataProcessingPart;
