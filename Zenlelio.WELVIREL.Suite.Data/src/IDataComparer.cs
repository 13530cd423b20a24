/*
 * Compares two instances of the same IData class type and returns a read-only list of difference
 * chain lists.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IDataComparer
    {
        IReadOnlyList<IDataDifferenceChainList> Compare<TData>(TData primary, TData secondary) where TData : class, IData;
    }
}
