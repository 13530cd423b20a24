/*
 * Groups relative paths, three-string tuples and icon strings into one immutable value that serves
 * two processing-part interfaces.
 */
using System.Diagnostics.CodeAnalysis;


namespace Zenlelio.WELVIREL.Suite.Data;

[ExcludeFromCodeCoverage]
internal readonly record struct IconDataProcessingPart(IReadOnlyList<string> RelativePathArray, IReadOnlyList<(string, string, string)> RelativePathPartsArray, IReadOnlyList<string> IconsArray) : IIconDataProcessingPart, IDataProcessingPart
{
}
