/*
 * Packs relative paths, three-string tuples and legacy data entries into one immutable value,
 * using the entry type nested in the interface it implements.
 */
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[ExcludeFromCodeCoverage]
internal readonly record struct LegacyInfoParsedDataProcessingPart(IReadOnlyList<string> RelativePathArray, IReadOnlyList<(string, string, string)> RelativePathPartsArray, IReadOnlyList<ILegacyInfoParsedDataProcessingPart.LegacyData> DataArray) : ILegacyInfoParsedDataProcessingPart;
