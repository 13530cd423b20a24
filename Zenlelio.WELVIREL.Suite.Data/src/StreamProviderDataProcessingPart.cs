namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the stream provider data processing part.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct StreamProviderDataProcessingPart(
    IReadOnlyList<string> RelativePathArray,
    IReadOnlyList<(string, string, string)> RelativePathPartsArray,
    IReadOnlyList<IFileStreamProvider> StreamProvidersArray) :
    IStreamProviderDataProcessingPart;
