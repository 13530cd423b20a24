/*
 * Pairs relative paths and three-string tuples with file data parsers in one immutable value,
 * without checking that the list lengths match.
 */
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[ExcludeFromCodeCoverage]
internal readonly record struct ParserDataProcessingPart(IReadOnlyList<string> RelativePathArray, IReadOnlyList<(string, string, string)> RelativePathPartsArray, IReadOnlyList<IFileDataParser> ParsersArray) : IParserDataProcessingPart;
