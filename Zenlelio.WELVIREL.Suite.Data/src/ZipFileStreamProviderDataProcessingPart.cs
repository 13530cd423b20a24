namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the zip file stream provider data processing part.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct ZipFileStreamProviderDataProcessingPart(
    IReadOnlyList<string> RelativePathArray,
    IReadOnlyList<(string, string, string)> RelativePathPartsArray,
    IReadOnlyList<IFileStreamProvider> StreamProvidersArray) :
    IZipFileStreamProviderDataProcessingPart;
