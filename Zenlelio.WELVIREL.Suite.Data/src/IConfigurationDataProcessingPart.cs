/*
 * Extends IDataProcessingPart with relative paths, a list of Parent, Name and Revision tuples, and
 * a list of ConfigurationData.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IConfigurationDataProcessingPart : IDataProcessingPart
    {
        IReadOnlyList<string> RelativePathArray { get; }
        IReadOnlyList<(string Parent, string Name, string Revision)> RelativePathPartsArray { get; }
        IReadOnlyList<ConfigurationData> DataArray { get; }
    }
}
