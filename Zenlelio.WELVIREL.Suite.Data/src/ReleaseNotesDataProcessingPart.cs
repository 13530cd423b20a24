namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the release notes data processing part.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct ReleaseNotesDataProcessingPart(
    IReadOnlyList<string> RelativePathArray,
    IReadOnlyList<(string, string, string)> RelativePathPartsArray,
    IReadOnlyList<byte[]> ReleaseNotesArray) :
    IReleaseNotesDataProcessingPart;
