using System;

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
}
