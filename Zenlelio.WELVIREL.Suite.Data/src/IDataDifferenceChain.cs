using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// A difference located by a chain of property names from the compared root down to the changed
    /// member.
    /// </summary>
    internal interface IDataDifferenceChain : IEquatable<IDataDifferenceChain>
    {
        String PropertiesChain { get; }
    }

    /// <summary>
    /// The differences of one chain in order from the compared root; PropertiesChain gives them as
    /// dotted text.
    /// </summary>
    internal interface IDataDifferenceChainList : IReadOnlyList<IDataDifference>, IDataDifferenceChain, IEquatable<IDataDifferenceChainList>
    {
    }
}
