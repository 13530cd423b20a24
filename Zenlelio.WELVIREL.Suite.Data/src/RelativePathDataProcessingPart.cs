/*
 * Holds relative paths, three-string tuples and optionality flags as one immutable value that
 * serves two processing-part interfaces.
 */
using System.Diagnostics.CodeAnalysis;


namespace Zenlelio.WELVIREL.Suite.Data;

[ExcludeFromCodeCoverage]
internal readonly record struct RelativePathDataProcessingPart(IReadOnlyList<string> RelativePathArray, IReadOnlyList<(string, string, string)> RelativePathPartsArray, IReadOnlyList<bool> OptionalityFlagArray) : IRelativePathDataProcessingPart, IDataProcessingPart
{
}
