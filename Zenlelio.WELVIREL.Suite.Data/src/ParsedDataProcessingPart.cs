/*
 * Holds relative paths, three-string tuples and parsed file data as one immutable record struct
 * value.
 */
using System.Diagnostics.CodeAnalysis;


namespace Zenlelio.WELVIREL.Suite.Data;

[ExcludeFromCodeCoverage]
internal readonly record struct ParsedDataProcessingPart(IReadOnlyList<string> RelativePathArray, IReadOnlyList<(string, string, string)> RelativePathPartsArray, IReadOnlyList<IFileData> DataArray) : IParsedDataProcessingPart
{
}
