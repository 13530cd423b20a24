/*
 * Describes a difference as a type plus a property name, with equality against other differences.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IDataDifference : IEquatable<IDataDifference>
    {
        Type Type { get; }
        String PropertyName { get; }
    }
}
