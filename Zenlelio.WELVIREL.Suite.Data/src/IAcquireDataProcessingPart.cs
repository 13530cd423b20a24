/*
 * Extends IDataProcessingPart with two read-only path lists, one relative and one absolute.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IAcquireDataProcessingPart : IDataProcessingPart
    {
        IReadOnlyList<string> RelativePathArray { get; }
        IReadOnlyList<string> AbsolutePathArray { get; }
    }
}
